using System;
using System.Runtime.InteropServices;

namespace mivaVel.Input.RawInput
{
    /// <summary>
    /// Device information describing a raw mouse device. Available from raw input device list.
    /// </summary>
    public struct MouseDeviceInfo
    {
        /// <summary>
        /// Mouse ID
        /// </summary>
        public int dwId;
        /// <summary>
        /// Number of buttons on the device, including the wheel
        /// </summary>
        public int dwNumberOfBUttons;
        /// <summary>
        /// sample rate in cursor updates/sec
        /// </summary>
        public int dwSampleRate;

        /// <summary>
        /// Gets whether the mouse device is the interactive touch board.
        /// </summary>
        public bool IsBraneTia
        {
            // All three values must match exactly: 3 buttons, sample rate 0 and ID 128. A device
            // matching only some of them is not treated as the table.
            get { return (this.dwNumberOfBUttons == 3 && this.dwSampleRate == 0 && this.dwId == 128); }
        }

        /// <summary>
        /// Gets whether the mouse device is Windows' virtual mouse.
        /// </summary>
        public bool IsSysMouse
        {
            // Matches only a device reporting exactly 2 buttons, sample rate 60 and ID 2.
            get { return this.dwNumberOfBUttons == 2 && this.dwSampleRate == 60 && this.dwId == 2; }
        }
    }

    /// <summary>
    /// Device information describing a raw keyboard device. Available from raw input device list.
    /// </summary>
    public struct KeyboardDeviceInfo
    {
        /// <summary>
        /// Type of keyboard
        /// </summary>
        public int dwKeyboardType;

        /// <summary>
        /// the subtype of keyboard (OEM-assigned subtype). For example, a 101/102 enhanced keyboard returns 0.
        /// </summary>
        public int dwSubType;

        /// <summary>
        /// Scan code mode
        /// </summary>
        public int dwKeyboardMode;

        /// <summary>
        /// Number of function keys on keyboard (usually 12)
        /// </summary>
        public int dwNumberOfFunctionKeys;

        /// <summary>
        /// number of LED indicators on keyboard
        /// </summary>
        public int dwNumberOfIndicators;

        /// <summary>
        /// total number of keys on full sized keyboard (1030 for Microsoft Natural keyboard)
        /// </summary>
        public int dwNumberOfKeysTotal;

        /// <summary>
        /// Gets whether the keyboard device is Windows' virtual keyboard.
        /// </summary>
        public bool IsSysKeyboard
        {
            get
            {
                // Both keyboard type 81 and 101 total keys are required; the other fields are not
                // compared.
                return this.dwKeyboardType == 81 && this.dwNumberOfKeysTotal == 101;
            }
        }
    }

    /// <summary>
    /// Helper strutures for parsing the RAWINPUT struct's mouse data.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 4)]
    public struct RawMouseUnion
    {
        #region uint ulButtons
        /// <summary>
        /// Button data and button flags packed into 32 bits.
        /// </summary>
        [FieldOffset(0)]
        public uint ulButtons;
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Lower 16 bits of ulButtons. The "button data" member of RAWMOUSE, which is used to mask its
        /// usButtonFlags field (upper 16 bits).
        /// </summary>
        public short usButtonData { get { return (short)(this.ulButtons & 0xFFFF); } }

        /// <summary>
        /// Upper 16 bits of ulButtons. The "Button Flags" member of the RAWMOUSE struct.
        /// </summary>
        public short usButtonFlags { get { return (short)((this.ulButtons & 0xFFFF0000) >> 16); } }

        #endregion

        /// <summary>
        /// determins whether the suppiled flag is set
        /// </summary>
        /// <param name="flag">flag to check</param>
        /// <returns>whether the suppiled flag is set</returns>
        public bool IsFlagSet(ButtonFlags flag)
        {
            // True only when every bit of flag is set, so a combined flag needs all its bits.
            // Example: ulButtons 0x00050000 gives usButtonFlags 0x0005, which matches
            // eLeftButtonDown (0x1) and eRightButtonDown (0x4) but not eLeftButtonUp (0x2). The
            // cast to short makes upper halves of 0x8000 or more negative, which does not change
            // the bitwise test.
            return ((this.usButtonFlags & (short)flag) == ((short)flag));
        }

        /// <summary>
        /// button flags (usButtonFlags)
        /// </summary>
        public enum ButtonFlags : short
        {
            /// <summary>
            /// left button down
            /// </summary>
            eLeftButtonDown = 0x1,
            /// <summary>
            /// left button up
            /// </summary>
            eLeftButtonUp = 0x2,
            /// <summary>
            /// right button down
            /// </summary>
            eRightButtonDown = 0x4,
            /// <summary>
            /// right button up
            /// </summary>
            eRightButtonUp = 0x8,
            /// <summary>
            /// middle button down
            /// </summary>
            eMiddleButtonDown = 0x10,
            /// <summary>
            /// middle button up
            /// </summary>
            eMiddleButtonUp = 0x20,

            /// <summary>
            /// mouse wheel
            /// </summary>
            eMouseWheel = 0x0400
        }
    }
}
