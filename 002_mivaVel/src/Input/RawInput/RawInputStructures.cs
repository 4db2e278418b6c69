/*
 * Declares managed layouts of the Win32 raw input structures and the flag and command values
 * passed with them, so raw mouse, keyboard and HID data can be marshaled. Sequential structs
 * follow field order, while explicit ones fix byte offsets so that RawInputData and DeviceInfo
 * overlay device-specific views at one offset. The header's dwType or DeviceInfo's eType tells
 * which of those overlaid views holds the data.
 */
using System;
using System.Runtime.InteropServices;

namespace mivaVel.Input.RawInput
{
    // http://msdn.microsoft.com/en-us/library/ms645578.aspx
    // http://www.codeproject.com/KB/system/globalkeyboardmouse_hook.aspx

	// Header
	// See Also: RAWINPUT structure
	//			AllocateRawInputBuffer function
	//			DefRawInputProc function	

	public enum RawInputDeviceFlag
	{
		/// <summary>
		/// Flags are bits that OR together; NoLegacy equals Exclude | PageOnly (0x10 | 0x20 =
		/// 0x30), and ExModeMask picks out those mode bits.
		/// </summary>
		None		    = 0x00000000,
		Remove		    = 0x00000001,
		Exclude		    = 0x00000010,
		PageOnly		= 0x00000020,
		NoLegacy		= 0x00000030,
		InputSink		= 0x00000100,	// receive input when not in the foreground
		AppKeys		    = 0x00000400,	// keyboard only
		/// <summary>
		/// CaptureMouse and NoHotkeys share 0x200, so enum formatting cannot tell them apart; the
		/// device type decides the meaning.
		/// </summary>
		CaptureMouse	= 0x00000200,	// mouse only
		NoHotkeys		= 0x00000200,	// keyboard only
		ExModeMask		= 0x000000F0
	}

    [StructLayout(LayoutKind.Sequential)]
	public struct RawInputDevice
	{
		public Int16 usUsagePage;
		public Int16 usUsage;
		[MarshalAs(UnmanagedType.I4)]
		public RawInputDeviceFlag dwFlags;
		public IntPtr hwndTarget;
	}

	internal enum RawInputCommand
	{
		Input	= 0x10000003,
		Header	= 0x10000005
	}

	public enum RawMouseFlags: short
	{
		/// <summary>
		/// MoveRelative is zero, the absence of MoveAbsolute, so HasFlag(MoveRelative) is always
		/// true; test it with equality.
		/// </summary>
		MoveRelative		= 0,
		MoveAbsolute		= 1,
		VirtualDesktop		= 0x02,
		AttributesChanged	= 0x04
	}

	public enum DeviceType
	{
		eMouse,
		eKeyboard,
		eHID
	}

	public struct RawInputHeader
	{
		public DeviceType dwType;
		public Int32 dwSize;
		public IntPtr hDevice;
		public IntPtr wParam;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct RawKeyboard
	{
		public Int16 MakeCode;
		public Int16 Flags;
		public Int16 Reserved;
		public Int16 VKey;

		public int Message;
		public int ExtraInformation;
	}

    [StructLayout(LayoutKind.Explicit, Size = 24)]
	public struct RawMouse
	{
		[FieldOffset(0)]
		public Int16 usFlags;
		[FieldOffset(2)]
		public RawMouseUnion mouseUnion;

		[FieldOffset(8)]
		public int ulRawButtons;

		[FieldOffset(12)]
		public Int32 lLastX;
		[FieldOffset(16)]
		public Int32 lLastY;

		[FieldOffset(20)]
		public Int32 ulExtraInformation;
	}

	[StructLayout(LayoutKind.Explicit)]
	public struct RawInputData
	{
		/// <summary>
		/// Both views start at offset zero; read mouse or keyboard according to header.dwType.
		/// </summary>
		[FieldOffset(0)]
        public RawMouse mouse;
		[FieldOffset(0)]
        public RawKeyboard keyboard;
	}

    [StructLayout(LayoutKind.Explicit, Size = 32)]
	public struct DeviceInfo
	{
		[FieldOffset(0)]
		public Int32 cbSize;
		[FieldOffset(4)]
		public DeviceType eType;

		[FieldOffset(8)]
		public MouseDeviceInfo mouse;

		[FieldOffset(8)]
		public KeyboardDeviceInfo keyboard;

		[FieldOffset(8)]
		public HIDInfo HID;
	}

	internal enum RawInputDeviceInfoCommand
	{
		ePreparseData = 0x20000005,
		eDeviceName = 0x20000007,
		eDeviceInfo = 0x2000000b
	}

	public struct HIDInfo
	{
		public Int32 dwVendorId;
		public Int32 dwProductId;
		public Int32 dwVersionNumber;
		public UInt16 usUsagePage;
		public UInt16 usUsage;
	}

    public struct RawInput
    {
        public RawInputHeader header;

        public RawInputData data;
    }

	public struct DeviceBaseInfo
	{
		public IntPtr hDevice;
		public DeviceType eType;
	}
}
