using System.Runtime.InteropServices;

namespace mivaVel.Input.RawInput
{
    #region Device class
    /// <summary>
    /// Used to get and parse device information
    /// </summary>
    public class Device
    {
        #region Win32 API declarations
        [DllImport(
            "user32.dll",
            SetLastError = true)]
        private static extern int GetRawInputDeviceList(
            System.IntPtr intptrZero,
            [In, Out] ref int puiNumDevices,
            int cbSize);

        [DllImport(
            "user32.dll",
            SetLastError = true)]
        private static extern int GetRawInputDeviceList(
            [Out] DeviceBaseInfo[] pRawInputDeviceList,
            [In, Out] ref int puiNumDevices,
            int cbSize);

        [DllImport(
            "user32.dll",
            SetLastError = true)]
        private static extern int GetRawInputDeviceInfo(     // Get information on a Raw Input Device
            System.IntPtr hDevice,                           // HANDLE to the Raw Input Device. This comes from the WM_INPUT message or from GetRawInputDeviceList. (IN).
            int uiCommand,                                  // Type of device info to be returned. (IN)
            [In, Out] ref DeviceInfo pData,                  // RAWMOUSE, RAWKEYBOARD, RAWHID or DeviceName. (IN/OUT)
            [In, Out] ref int pcbSize);

        [DllImport(
            "user32.dll",
            SetLastError = true)]
        private static extern int RegisterRawInputDevices(
            RawInputDevice[] pRawInputDevices,
            int uiNumDevices, int cbSize);

        [DllImport(
            "user32.dll",
            SetLastError = true)]
        private static extern int GetRawInputData(
            System.IntPtr hRawInput,
            int uiCommand,
            [In, Out] ref RawInput pData,
            [In, Out] ref int pcbSize,
            int cbSizeHeader);
        #endregion

        #region Static methods
        #region GetInfo
        public static DeviceBaseInfo[] GetInfo()
        {
            /*
             * Obtains raw input data from the specified message and stores it in the specified buffer
             * Syntax: UINT GetRawInputDeviceList(
             *            PRAWINPUTDEVICELIST pRawInputDeviceList,     // array buffer
             *            PUINT puiNumDevices,                         // size of array buffer
             *            UINT cbSize );                               // size of RAWINPUTDEVICELIST structure
             */
            int count = 0;

            /*
             * The first call provides the count of raw input dvices.
             */
            GetRawInputDeviceList(
                System.IntPtr.Zero, ref count,
                Marshal.SizeOf(typeof(DeviceBaseInfo)));

            DeviceBaseInfo[] deviceList = new DeviceBaseInfo[count];

            /*
             * The second call fills the supplied buffer with the requested data.
             */
            GetRawInputDeviceList(deviceList, ref count,
            Marshal.SizeOf(typeof(DeviceBaseInfo)));

            return deviceList;
        }
        #endregion

        #region GetRawInputDeviceInfo
        public static DeviceInfo GetInfo(DeviceBaseInfo baseInfo)
        {
            /*
             * Gets the device information, mouse or keyboard for the specified handle.
             * Syntax: UINT GetRawInputDeviceInfo(
             *             HANDLE hDevice,                              // handle to a mouse or keyboard
             *             UINT uiCommand,                              // RaWINPUTDEVICE_INFO_COMMAND type is specified
             *             LPVOID pData,                                // buffer
             *             PUINT pcbSize );                             // buffer size
             */

            DeviceInfo deviceInfo = new DeviceInfo();

            deviceInfo.cbSize = Marshal.SizeOf(deviceInfo);
            int sizeData = deviceInfo.cbSize;

            GetRawInputDeviceInfo(
                baseInfo.hDevice, (int)RawInputDeviceInfoCommand.eDeviceInfo,
                ref deviceInfo, ref sizeData);

            return deviceInfo;
        }
        #endregion

        #region RegisterRawInputDevices
        public static void RegisterInput(RawInputDevice[] devices)
        {
            /// <summary>
            /// Registers the input.
            /// </summary>
            /// <remarks>
            /// Sysntax: UINT RegisterRawInputDevices(
            ///             PCRAWINPUTDEVICE pRawInputDevices,         // array buffer
            ///             UINT uiNumDevices,                         // number of structures in array buffer
            ///             UINT cbSize );                             // size of structure
            /// </remarks>
            /// <param name="devices">The devices.</param>

            RegisterRawInputDevices(devices, devices.Length,
            Marshal.SizeOf(devices[0]));
        }
        #endregion

        #region GetRawInputData
        public static RawInput GetInputData(System.IntPtr intPtr)
        {
            RawInput rawInput = new RawInput();

            // Since we don't know much data is suppiled for first
            // call to GetRawInputData, send maximum size
            int size = Marshal.SizeOf(rawInput);
          
            /// WM_INPUT message: The lParam is a handle to the raw input structure.
            rawInput.header.dwSize = Marshal.SizeOf(rawInput.header);
            int result = GetRawInputData(intPtr, (int)RawInputCommand.Input, ref rawInput, ref size, Marshal.SizeOf(rawInput.header));
            if (result == -1)
            {
                int lastWin32Err = Marshal.GetLastWin32Error();
#if DEBUG
                System.Diagnostics.Trace.WriteLine("Failed to convert mouse interface input: WIN " + lastWin32Err);
#endif
            }

            return rawInput;
        }
        #endregion
        #endregion
    }
    #endregion
}
