using System.Windows.Ink;
using System.Windows;
using mivaVel.Legacy.Events;
using mivaVel.Legacy.Model;

namespace mivaVel.Legacy.Commands
{
	/// <summary>
	/// Sets up for recording of a new event
	/// </summary>
	public class TouchEmulatorSetupRecordCommand: ICommand
	{
		/// <summary>
		/// Setups the TouchEmulator so that it is ready to record events into an
		/// EventSequence
		/// </summary>
		/// <param name="e">A TouchEmulatorEvent that has the time that the record was set
		/// up</param>
		public void Execute(MappedEventBase e)
		{
			// A direct cast: any other MappedEventBase subtype throws InvalidCastException. A null
			// event passes the cast and then fails on StartTick.
			TouchEmulatorEvent myTouchEmulatorEvent = (TouchEmulatorEvent)e;
			TouchEmulatorModel.Instance.SetupRecord(myTouchEmulatorEvent.StartTick);
		}
	}
}
