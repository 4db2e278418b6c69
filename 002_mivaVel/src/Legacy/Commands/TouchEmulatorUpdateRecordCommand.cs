/*
 * Passes a touch emulator event's record time and contact records to the shared TouchEmulatorModel
 * instance.
 */
using mivaVel.Legacy.Events;
using mivaVel.Legacy.Model;

namespace mivaVel.Legacy.Commands
{
    public class TouchEmulatorUpdateRecordCommand : ICommand
    {
        public void Execute(MappedEventBase e)
        {
            // The cast throws InvalidCastException for any other event type.
            TouchEmulatorEvent touchEmulatorEvent = (TouchEmulatorEvent)e;
            TouchEmulatorModel.Instance.UpdateRecord(touchEmulatorEvent.RecordTime, touchEmulatorEvent.ContactRecords);
        }
    }
}
