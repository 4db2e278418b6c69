// Stand-in for the table's WCF service (a host that runs on a table, not on these machines).
// A plain ServiceHost on 127.0.0.1 over basicHttpBinding that holds the shutdown countdown, the
// volume, the mute flag, the power state and the hardware tags it is started with.
// Run alone: TableService.exe [port] [tag ...]  (stops on Enter).
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace TableService
{
    /// <summary>
    /// The table service's contract as its clients see it (same name, namespace, operations and
    /// parameter names as the program's service reference).
    /// </summary>
    [ServiceContract(Name = "ITableWCFService", Namespace = "http://tempuri.org/")]
    public interface ITableWCFService
    {
        [OperationContract] void SetPwrLED(bool bLedOn, int iOnTime, int iOffTime);
        [OperationContract] double GetVolume();
        [OperationContract] void SetVolume(double dVolume);
        [OperationContract] bool GetMute();
        [OperationContract] void SetMute(bool bMute);
        [OperationContract] void GetPowerStatus(ref bool bACPower, ref bool bLowBattery, ref bool bBatteryFault);
        [OperationContract] string HardwareGetInfo(string tag);
        [OperationContract] bool HardwareTagExists(string tag);
        [OperationContract] void TurnOnProjector();
        [OperationContract] void TurnOffProjector();
        [OperationContract] void StartShutdownCountdown();
        [OperationContract] void StopShutdownCountdown();
        [OperationContract] int GetShutdownCountdown();
        [OperationContract] bool IsRestartRequired();
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    public class TableWCFService : ITableWCFService
    {
        private readonly List<string> m_HardwareTags;
        private readonly int m_CountdownSeconds;
        private DateTime? m_ShutdownAt = null;
        private double m_Volume = 0.5;
        private bool m_Mute = false;
        private bool m_ACPower = true;
        private bool m_LowBattery = false;
        private bool m_BatteryFault = false;
        private bool m_ProjectorOn = true;
        private bool m_PowerLedOn = true;

        public TableWCFService(int countdownSeconds, IEnumerable<string> hardwareTags)
        {
            m_CountdownSeconds = countdownSeconds;
            m_HardwareTags = new List<string>(hardwareTags);
        }

        public void SetPwrLED(bool bLedOn, int iOnTime, int iOffTime) { m_PowerLedOn = bLedOn; }
        public double GetVolume() { return m_Volume; }
        public void SetVolume(double dVolume) { m_Volume = dVolume; }
        public bool GetMute() { return m_Mute; }
        public void SetMute(bool bMute) { m_Mute = bMute; }

        public void GetPowerStatus(ref bool bACPower, ref bool bLowBattery, ref bool bBatteryFault)
        {
            bACPower = m_ACPower;
            bLowBattery = m_LowBattery;
            bBatteryFault = m_BatteryFault;
        }

        /// <summary>
        /// The tag itself when the table has it, else an empty string.
        /// </summary>
        public string HardwareGetInfo(string tag) { return HardwareTagExists(tag) ? tag : ""; }
        public bool HardwareTagExists(string tag) { return m_HardwareTags.Contains(tag); }
        public void TurnOnProjector() { m_ProjectorOn = true; }
        public void TurnOffProjector() { m_ProjectorOn = false; }

        public void StartShutdownCountdown()
        {
            m_ShutdownAt = DateTime.UtcNow.AddSeconds(m_CountdownSeconds);
        }

        public void StopShutdownCountdown()
        {
            m_ShutdownAt = null;
        }

        /// <summary>
        /// Whole seconds left before the table shuts down, 0 once it is due; -1 when no countdown
        /// runs.
        /// </summary>
        public int GetShutdownCountdown()
        {
            if (null == m_ShutdownAt)
                return -1;
            return Math.Max(0, (int)Math.Ceiling((m_ShutdownAt.Value - DateTime.UtcNow).TotalSeconds));
        }

        public bool IsRestartRequired() { return false; }
    }

    /// <summary>
    /// Hosts one TableWCFService at http://127.0.0.1:port/ until disposed.
    /// </summary>
    public class TableServiceHost : IDisposable
    {
        public const int DefaultCountdownSeconds = 60;

        private readonly ServiceHost m_Host;

        public TableServiceHost(int port, params string[] hardwareTags)
        {
            Service = new TableWCFService(DefaultCountdownSeconds, hardwareTags);
            m_Host = new ServiceHost(Service, new Uri("http://127.0.0.1:" + port + "/"));
            m_Host.AddServiceEndpoint(typeof(ITableWCFService), new BasicHttpBinding(), "");
            m_Host.Open();
        }

        public TableWCFService Service { get; private set; }

        public void Dispose()
        {
            m_Host.Close();
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8733;
            List<string> tags = new List<string>(args);
            if (tags.Count > 0)
                tags.RemoveAt(0);
            using (new TableServiceHost(port, tags.ToArray()))
            {
                Console.WriteLine("Table service stand-in on http://127.0.0.1:" + port + "/");
                Console.ReadLine();
            }
        }
    }
}
