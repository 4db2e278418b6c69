#pragma warning disable 1591

namespace mivaVel.TableWCFServiceReference {
    
    /// <summary>
    /// The channel the client talks through: the contract plus the client channel's own members.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public interface ITableWCFServiceChannel : mivaVel.TableWCFServiceReference.ITableWCFService, global::System.ServiceModel.IClientChannel {
    }
    
    /// <summary>
    /// The parameterless constructor takes the one client endpoint for the contract
    /// "TableWCFServiceReference.ITableWCFService" from the application's configuration.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public partial class TableWCFServiceClient : global::System.ServiceModel.ClientBase<mivaVel.TableWCFServiceReference.ITableWCFService>, mivaVel.TableWCFServiceReference.ITableWCFService {
        
        /// <summary>
        /// If configuration holds no endpoint for the contract, or more than one, ClientBase's
        /// constructor throws InvalidOperationException.
        /// </summary>
        public TableWCFServiceClient() {
        }
        
        /// <summary>
        /// iOnTime and iOffTime pass through with no check here; their meaning is set by the
        /// service.
        /// </summary>
        public void SetPwrLED(bool bLedOn, int iOnTime, int iOffTime) {
            base.Channel.SetPwrLED(bLedOn, iOnTime, iOffTime);
        }
        
        public double GetVolume() {
            return base.Channel.GetVolume();
        }
        
        /// <summary>
        /// The volume is sent as given, with no range check on this side.
        /// </summary>
        public void SetVolume(double dVolume) {
            base.Channel.SetVolume(dVolume);
        }
        
        public bool GetMute() {
            return base.Channel.GetMute();
        }
        
        public void SetMute(bool bMute) {
            base.Channel.SetMute(bMute);
        }
        
        /// <summary>
        /// The flags travel both ways: the caller's values are sent, and the service's replies
        /// overwrite them, so C# requires them to be assigned before the call.
        /// </summary>
        public void GetPowerStatus(ref bool bACPower, ref bool bLowBattery, ref bool bBatteryFault) {
            base.Channel.GetPowerStatus(ref bACPower, ref bLowBattery, ref bBatteryFault);
        }
        
        public string HardwareGetInfo(string tag) {
            return base.Channel.HardwareGetInfo(tag);
        }
        
        /// <summary>
        /// Answered by the service; the client keeps no cache of tags.
        /// </summary>
        public bool HardwareTagExists(string tag) {
            return base.Channel.HardwareTagExists(tag);
        }
        
        public void TurnOnProjector() {
            base.Channel.TurnOnProjector();
        }
        
        public void TurnOffProjector() {
            base.Channel.TurnOffProjector();
        }
        
        public void StartShutdownCountdown() {
            base.Channel.StartShutdownCountdown();
        }
        
        public void StopShutdownCountdown() {
            base.Channel.StopShutdownCountdown();
        }
        
        /// <summary>
        /// Each countdown method is its own round trip, so the value read may already have changed
        /// by the time it arrives.
        /// </summary>
        public int GetShutdownCountdown() {
            return base.Channel.GetShutdownCountdown();
        }
        
        public bool IsRestartRequired() {
            return base.Channel.IsRestartRequired();
        }
    }
}

#pragma warning restore 1591
