/*
 * Starts playback on the shared TouchEmulatorModel for the event's handler; an event that isn't a
 * TouchEmulatorEvent throws InvalidCastException.
 */
using mivaVel.Legacy.Events;
using mivaVel.Legacy.Model;

namespace mivaVel.Legacy.Commands
{
    public class TouchEmulatorPlayBackFileCommand : ICommand
    {
        public void Execute(MappedEventBase e)
        {
            TouchEmulatorEvent touchEmulatorEvent = (TouchEmulatorEvent)(e);

            TouchEmulatorModel.Instance.PlayBack(touchEmulatorEvent.MultiTouchHandlerInstance);
        }
    }
}
