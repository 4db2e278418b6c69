using mivaVel.Legacy.Events;
using mivaVel.Legacy.Model;

namespace mivaVel.Legacy.Commands
{
    /// <summary>
    /// Command that tells the TouchEmulatorModel to stop play a sequence
    /// </summary>
    public class TouchEmulatorStopPlayCommand : ICommand
    {
        #region ICommand Members

        /// <summary>
        /// Execution of the command: stops playing the current sequence.
        /// </summary>
        /// <param name="e">Does not play any role because his play is not depend on 
        /// any event or condition this method is only called just to stop plaing the sequence
        /// </param>
        public void Execute(MappedEventBase e)
        {
            // e is never read, so any argument, including null, works. Playback stops on the
            // shared TouchEmulatorModel.Instance.
            TouchEmulatorModel.Instance.StopPlay();
        }

        #endregion
    }
}
