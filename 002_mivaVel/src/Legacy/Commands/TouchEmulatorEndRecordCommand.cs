/*
 * Stops recording on the shared touch emulator model; the event argument is not used.
 */
using mivaVel.Legacy.Events;
using mivaVel.Legacy.Model;
namespace mivaVel.Legacy.Commands
{
    public class TouchEmulatorEndRecordCommand : ICommand
    {
        public void Execute(MappedEventBase e)
        {
            TouchEmulatorModel.Instance.StopRecord();
        }
    }
}
