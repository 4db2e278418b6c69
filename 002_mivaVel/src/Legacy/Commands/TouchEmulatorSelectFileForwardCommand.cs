using mivaVel.Legacy.Events;
using mivaVel.Legacy.Model;

namespace mivaVel.Legacy.Commands
{
    public class TouchEmulatorSelectFileForwardCommand : ICommand
    {
        public void Execute(MappedEventBase e)
        {
            // Moves the touch emulator model's file selection one step forward.
            TouchEmulatorModel.Instance.SelectFileForward();
        }
    }
}
