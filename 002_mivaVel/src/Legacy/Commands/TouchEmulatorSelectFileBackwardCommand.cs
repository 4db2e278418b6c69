/*
 * Running this command asks the shared touch emulator model to step its file selection backward.
 */
using mivaVel.Legacy.Events;
using mivaVel.Legacy.Model;

namespace mivaVel.Legacy.Commands
{
    public class TouchEmulatorSelectFileBackwardCommand : ICommand
    {
        public void Execute(MappedEventBase e)
        {
            TouchEmulatorModel.Instance.SelectFileBackward();
        }
    }
}
