/*
 * Commands implement Execute, which receives the mapped event they act on.
 */
using mivaVel.Legacy.Events;

namespace mivaVel.Legacy.Commands {
    public interface ICommand {
        void Execute(MappedEventBase e);
    }
}
