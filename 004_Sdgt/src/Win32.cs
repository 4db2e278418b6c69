/*
 * Declares the user32 entry points, flag values and structure layouts that the Sdg manager uses
 * for raw mouse input. With them it lists the raw-input devices, reads each device's name,
 * registers a hidden window for mouse input and decodes each WM_INPUT record. The structures are
 * filled with Marshal.PtrToStructure over buffers the caller allocates, so their field order and
 * offsets must match the native layouts.
 */
using System;
using System.Runtime.InteropServices;

namespace Sdgt
{
    /// <summary>
    /// The user32 calls and structures used for the drawn cursors and for raw mouse input.
    /// </summary>
    internal class Win32
    {
        public const int WM_INPUT = 0x00FF;
        public const uint RID_INPUT = 0x10000003;
        public const uint RIDI_DEVICENAME = 0x20000007;
        public const uint RIM_TYPEMOUSE = 0;
        public const uint RIDEV_REMOVE = 0x00000001;
        /// <summary>
        /// With this flag the target window gets input even when it is not in the foreground.
        /// </summary>
        public const uint RIDEV_INPUTSINK = 0x00000100;
        public const ushort MOUSE_MOVE_ABSOLUTE = 0x0001;
        public const ushort RI_MOUSE_WHEEL = 0x0400;

        [StructLayout(LayoutKind.Sequential)]
        public struct ICONINFO
        {
            public bool fIcon;
            public int xHotspot;
            public int yHotspot;
            public IntPtr hbmMask;
            public IntPtr hbmColor;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RAWINPUTDEVICELIST
        {
            public IntPtr hDevice;
            public uint dwType;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RAWINPUTDEVICE
        {
            public ushort usUsagePage;
            public ushort usUsage;
            public uint dwFlags;
            public IntPtr hwndTarget;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RAWINPUTHEADER
        {
            public uint dwType;
            public uint dwSize;
            public IntPtr hDevice;
            public IntPtr wParam;
        }

        [StructLayout(LayoutKind.Explicit)]
        public struct RAWMOUSE
        {
            [FieldOffset(0)]
            public ushort usFlags;
            /// <summary>
            /// ulButtons overlaps usButtonFlags and usButtonData at offset 4, since usFlags takes
            /// two bytes and two bytes of padding follow it. The low half holds the down/up flag
            /// pairs, and the high half holds the wheel delta, which callers read as a signed
            /// short.
            /// </summary>
            [FieldOffset(4)]
            public uint ulButtons;
            [FieldOffset(4)]
            public ushort usButtonFlags;
            [FieldOffset(6)]
            public ushort usButtonData;
            [FieldOffset(8)]
            public uint ulRawButtons;
            /// <summary>
            /// These are deltas unless usFlags has MOUSE_MOVE_ABSOLUTE set.
            /// </summary>
            [FieldOffset(12)]
            public int lLastX;
            [FieldOffset(16)]
            public int lLastY;
            [FieldOffset(20)]
            public uint ulExtraInformation;
        }

        /// <summary>
        /// Only the mouse member of RAWINPUT's union is read here.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RAWINPUT
        {
            /// <summary>
            /// The header holds IntPtr fields, so its size, and with it the offset of mouse,
            /// depends on the process's pointer size.
            /// </summary>
            public RAWINPUTHEADER header;
            public RAWMOUSE mouse;
        }

        [DllImport("user32.dll")]
        public static extern bool GetIconInfo(IntPtr hIcon, ref ICONINFO piconinfo);

        [DllImport("user32.dll")]
        public static extern int ShowCursor(bool bShow);

        [DllImport("user32.dll")]
        public static extern bool SetCursorPos(int X, int Y);

        /// <summary>
        /// It is called twice: first with a null buffer to get the device count, then to fill the
        /// buffer, returning how many entries were written.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern uint GetRawInputDeviceList(IntPtr pRawInputDeviceList, ref uint puiNumDevices, uint cbSize);

        /// <summary>
        /// For RIDI_DEVICENAME, pcbSize counts characters, not bytes, so the caller allocates twice
        /// that many bytes and reads the result as a Unicode string.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetRawInputDeviceInfoW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern uint GetRawInputDeviceInfo(IntPtr hDevice, uint uiCommand, IntPtr pData, ref uint pcbSize);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool RegisterRawInputDevices(RAWINPUTDEVICE[] pRawInputDevices, uint uiNumDevices, uint cbSize);

        /// <summary>
        /// It returns the number of bytes copied, which the caller checks against the size reported
        /// by the first call.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern uint GetRawInputData(IntPtr hRawInput, uint uiCommand, IntPtr pData, ref uint pcbSize, uint cbSizeHeader);
    }
}
