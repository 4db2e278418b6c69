using System;
using WF = System.Windows.Forms;

namespace mivaVel.Input.RawInput
{
    /// <summary>
    /// A windows control that receives global input messages.
    /// </summary>
    public class InputSink : WF::Control
    {
        /// <summary>
        /// Raw input mouse event handler delegate.
        /// </summary>
        public delegate void RawMouseInputHandler(object sender, RawInputMouseEventArgs args);

        private RawMouseInputHandler mouseDelegate;

        /// <summary>
        /// <c>Event</c> triggered when the control receives raw input mouse data.
        /// </summary>
        public event RawMouseInputHandler mouseInput
        {
            add { mouseDelegate += value; }
            remove { mouseDelegate -= value; }
        }

        /// <summary>
        /// Enumeration of window manager messages we are interested in.
        /// </summary>
        private enum WindowMessage
        {
            /// <summary>
            /// Only WM_INPUT is intercepted in WndProc; every other message goes to the base
            /// handler.
            /// </summary>
            WM_INPUT = 0xFF,
            WM_SYSKEYDOWN = 260,
            WM_SYSKEYUP = 261,
            WM_CREATE = 0x0001,
            WM_KEYFIRST = 0x0100,
            WM_KEYDOWN = 0x0100,
            WM_KEYUP = 0x0101,
            WM_KEYLAST = 0x0109,
        }

        /// <summary>
        /// Initializes a new instance of an <c>InputSink</c>.
        /// </summary>
        public InputSink()
        {
            // Creating the handle here gives the control a window to receive messages without
            // being shown or placed in a form.
            this.CreateHandle();
        }

        /// <summary>
        /// Overridden windows message handler.
        /// </summary>
        /// <param name="msg">Windows message.</param>
        protected override void WndProc(ref WF::Message msg)
        {
            WindowMessage m = (WindowMessage)msg.Msg;
            switch (m)
            {
                case WindowMessage.WM_INPUT:
                    HandleRawInput(msg);
                    break;
                default:
                    base.WndProc(ref msg);
                    break;
            }
        }

        /// <summary>
        /// Registers our message handler with the windows raw input interface.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            // Raw mouse input is registered against this control's own window, which becomes the
            // target of WM_INPUT.
            RegisterRawInput(this.Handle);
        }

        /// <summary>
        /// Convert raw input data returned.
        /// </summary>
        /// <param name="msg">Window message, expecting <c>WindowMessage.WM_INPUT</c></param>
        private void HandleRawInput(WF::Message msg)
        {
            // retrieve raw input structure using the handle we received.
            RawInput rawData = Device.GetInputData(msg.LParam);

            // Only mouse records are raised; keyboard and other device records are read and
            // dropped.
            if (rawData.header.dwType == DeviceType.eMouse)
                HandleMouseInput(rawData);
        }

        /// <summary>
        /// Callback for processing mouse events.
        /// </summary>
        /// <param name="data">Structure containing mouse event information.</param>
        private void HandleMouseInput(RawInput data)
        {
            // With no subscribers nothing is raised, though the data has already been read.
            if (mouseDelegate == null)
                return;
            // hDevice tells several mice apart; it can be matched against the handles from
            // Device.GetInfo to find which physical device produced the input.
            mouseDelegate(this, new RawInputMouseEventArgs(data.header.hDevice, data.data.mouse));
        }

        /// <summary>
        /// Registers the window to receive raw input.
        /// </summary>
        /// <param name="hWnd">HWND of the window to register.</param>
        private void RegisterRawInput(IntPtr hWnd)
        {
            RawInputDevice[] devices = new RawInputDevice[]
            {
                new RawInputDevice()
                {
                    // HID usage page 1 (generic desktop) with usage 2 selects mice only. The sink
                    // window is never in the foreground, so it takes input in the background.
                    usUsagePage = 1,
                    usUsage = 2,
                    dwFlags = RawInputDeviceFlag.InputSink,
                    hwndTarget = hWnd
                }
            };

            // RegisterInput takes the structure size from the first element, so the array must not
            // be empty.
            Device.RegisterInput(devices);
        }

        /// <summary>
        /// Wraps mouse raw input data within an EventArgs.
        /// Also adds a handle to the mouse device, made available
        /// through the <c>Device.GetInfo</c> call.
        /// </summary>
        public class RawInputMouseEventArgs : EventArgs
        {
            /// <summary>
            /// Handle to the mouse device.
            /// </summary>
            public IntPtr hMouse;

            /// <summary>
            /// A parsed native raw mouse input structure.
            /// </summary>
            public RawMouse data;

            /// <summary>
            /// Initializes a new instance of a <c>RawInputMouseEventArgs</c>.
            /// </summary>
            /// <param name="mouse">Handle to the mouse device.</param>
            /// <param name="mouseData">Raw mouse input structure.</param>
            public RawInputMouseEventArgs(IntPtr mouse, RawMouse mouseData)
            {
                hMouse = mouse;
                data = mouseData;
            }

            /// <summary>
            /// Relative distance moved on X.
            /// </summary>
            public int X { get { return data.lLastX; } }

            /// <summary>
            /// Relative distance moved on Y.
            /// </summary>
            public int Y { get { return data.lLastY; } }

            /// <summary>
            /// Whether the left button is down.
            /// </summary>
            public bool IsLButtonDown { get { return data.mouseUnion.IsFlagSet(RawMouseUnion.ButtonFlags.eLeftButtonDown); } }

            /// <summary>
            /// Whether the left button is up.
            /// </summary>
            public bool IsLButtonUp { get { return data.mouseUnion.IsFlagSet(RawMouseUnion.ButtonFlags.eLeftButtonUp); } }
        }
    }
}
