/*
 * Declares the WCF contract a client uses to drive the table's hardware: the power LED, volume and
 * mute, power status, tagged hardware info, the projector, a shutdown countdown and a restart
 * check. No operation is marked one-way, so every call waits for the service's reply, even one
 * returning void. Warning 1591, about missing XML comments, is turned off here and turned back on
 * after the namespace.
 */
#pragma warning disable 1591

namespace mivaVel.TableWCFServiceReference {
    
    /// <summary>
    /// ConfigurationName is the contract name an endpoint in the application configuration must
    /// give to be matched to this interface, so changing it breaks that lookup.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(ConfigurationName="TableWCFServiceReference.ITableWCFService")]
    public interface ITableWCFService {
        
        /// <summary>
        /// Each Action and ReplyAction is set explicitly, so renaming a C# method leaves the
        /// message names as they are. They must stay equal to the service's names or the calls will
        /// not reach the matching operation.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITableWCFService/SetPwrLED", ReplyAction="http://tempuri.org/ITableWCFService/SetPwrLEDResponse")]
        void SetPwrLED(bool bLedOn, int iOnTime, int iOffTime);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITableWCFService/GetVolume", ReplyAction="http://tempuri.org/ITableWCFService/GetVolumeResponse")]
        double GetVolume();
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITableWCFService/SetVolume", ReplyAction="http://tempuri.org/ITableWCFService/SetVolumeResponse")]
        void SetVolume(double dVolume);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITableWCFService/GetMute", ReplyAction="http://tempuri.org/ITableWCFService/GetMuteResponse")]
        bool GetMute();
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITableWCFService/SetMute", ReplyAction="http://tempuri.org/ITableWCFService/SetMuteResponse")]
        void SetMute(bool bMute);
        
        /// <summary>
        /// The three ref flags go to the service and come back in the reply, and the caller's
        /// variables then hold the values the service returned.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITableWCFService/GetPowerStatus", ReplyAction="http://tempuri.org/ITableWCFService/GetPowerStatusResponse")]
        void GetPowerStatus(ref bool bACPower, ref bool bLowBattery, ref bool bBatteryFault);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITableWCFService/HardwareGetInfo", ReplyAction="http://tempuri.org/ITableWCFService/HardwareGetInfoResponse")]
        string HardwareGetInfo(string tag);
        
        /// <summary>
        /// Takes the same tag string as HardwareGetInfo but replies with only a bool.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITableWCFService/HardwareTagExists", ReplyAction="http://tempuri.org/ITableWCFService/HardwareTagExistsResponse")]
        bool HardwareTagExists(string tag);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITableWCFService/TurnOnProjector", ReplyAction="http://tempuri.org/ITableWCFService/TurnOnProjectorResponse")]
        void TurnOnProjector();
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITableWCFService/TurnOffProjector", ReplyAction="http://tempuri.org/ITableWCFService/TurnOffProjectorResponse")]
        void TurnOffProjector();
        
        /// <summary>
        /// Starting, stopping and reading the shutdown countdown are separate calls, and
        /// GetShutdownCountdown returns the countdown as an int.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITableWCFService/StartShutdownCountdown", ReplyAction="http://tempuri.org/ITableWCFService/StartShutdownCountdownResponse")]
        void StartShutdownCountdown();
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITableWCFService/StopShutdownCountdown", ReplyAction="http://tempuri.org/ITableWCFService/StopShutdownCountdownResponse")]
        void StopShutdownCountdown();
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITableWCFService/GetShutdownCountdown", ReplyAction="http://tempuri.org/ITableWCFService/GetShutdownCountdownResponse")]
        int GetShutdownCountdown();
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITableWCFService/IsRestartRequired", ReplyAction="http://tempuri.org/ITableWCFService/IsRestartRequiredResponse")]
        bool IsRestartRequired();
    }
}

#pragma warning restore 1591
