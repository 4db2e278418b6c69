using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Sdgt
{
    /// <summary>
    /// Finds the raw-input mice, draws a cursor for each, and turns each mouse's raw input into
    /// that Mouse's events, the manager's events and calls on the Sdg widget under its cursor.
    /// </summary>
    [Description("Finds every mouse attached, gives each its own cursor and raises per-mouse events")]
    [DefaultEvent("MouseMove")]
    public class SdgManager : IDisposable
    {
        private Mouse.MouseCollection m_Mice = new Mouse.MouseCollection(new ArrayList());
        private InputWindow m_Window = null;

        /// <summary>
        /// Gets the mice found by StartSdgManager; a mouse's index is the ID of its events
        /// </summary>
        [Description("Gets the mice found by StartSdgManager; a mouse's index is the ID of its events")]
        public Mouse.MouseCollection Mice
        {
            get { return m_Mice; }
        }

        [Description("Event fired when any mouse moves")]
        public event SdgMouseEventHandler MouseMove;

        [Description("Event fired when any mouse button has been pressed")]
        public event SdgMouseEventHandler MouseDown;

        [Description("Event fired when any mouse button has been released")]
        public event SdgMouseEventHandler MouseUp;

        [Description("Event fired when any mouse wheel has been moved")]
        public event SdgMouseEventHandler MouseWheel;

        /// <summary>
        /// Makes one Mouse per raw-input mouse (at most Constants.MAXMICE), starting at the centre
        /// of the primary screen, and registers for raw mouse input on a hidden window.
        /// </summary>
        public void StartSdgManager()
        {
            ArrayList mice = new ArrayList();
            uint count = 0;
            uint size = (uint)Marshal.SizeOf(typeof(Win32.RAWINPUTDEVICELIST));
            Win32.GetRawInputDeviceList(IntPtr.Zero, ref count, size);
            IntPtr list = Marshal.AllocHGlobal((int)(count * size));
            try
            {
                count = Win32.GetRawInputDeviceList(list, ref count, size);
                Point centre = new Point(Screen.PrimaryScreen.Bounds.Left + Screen.PrimaryScreen.Bounds.Width / 2,
                    Screen.PrimaryScreen.Bounds.Top + Screen.PrimaryScreen.Bounds.Height / 2);
                for (int i = 0; i < (int)count && mice.Count < Constants.MAXMICE; i++)
                {
                    Win32.RAWINPUTDEVICELIST device = (Win32.RAWINPUTDEVICELIST)Marshal.PtrToStructure(
                        new IntPtr(list.ToInt64() + i * size), typeof(Win32.RAWINPUTDEVICELIST));
                    // The terminal services mouse is listed as a root device and never moves.
                    if (device.dwType != Win32.RIM_TYPEMOUSE || GetDeviceName(device.hDevice).ToUpper().Contains("ROOT#RDP_MOU"))
                        continue;
                    mice.Add(new Mouse(device.hDevice, centre.X, centre.Y));
                }
            }
            finally
            {
                Marshal.FreeHGlobal(list);
            }
            m_Mice = new Mouse.MouseCollection(mice);

            m_Window = new InputWindow(this);
            Win32.RAWINPUTDEVICE[] rid = new Win32.RAWINPUTDEVICE[1];
            rid[0].usUsagePage = 0x01;
            rid[0].usUsage = 0x02;
            rid[0].dwFlags = Win32.RIDEV_INPUTSINK;
            rid[0].hwndTarget = m_Window.Handle;
            Win32.RegisterRawInputDevices(rid, 1, (uint)Marshal.SizeOf(typeof(Win32.RAWINPUTDEVICE)));
        }

        private static string GetDeviceName(IntPtr hDevice)
        {
            uint chars = 0;
            Win32.GetRawInputDeviceInfo(hDevice, Win32.RIDI_DEVICENAME, IntPtr.Zero, ref chars);
            if (chars == 0)
                return "";
            IntPtr name = Marshal.AllocHGlobal((int)chars * 2);
            try
            {
                Win32.GetRawInputDeviceInfo(hDevice, Win32.RIDI_DEVICENAME, name, ref chars);
                return Marshal.PtrToStringUni(name) ?? "";
            }
            finally
            {
                Marshal.FreeHGlobal(name);
            }
        }

        /// <summary>
        /// Reads one WM_INPUT record and applies it to the mouse it came from: the move first,
        /// then each button change, then the wheel.
        /// </summary>
        private void ProcessRawInput(IntPtr hRawInput)
        {
            uint headerSize = (uint)Marshal.SizeOf(typeof(Win32.RAWINPUTHEADER));
            uint size = 0;
            Win32.GetRawInputData(hRawInput, Win32.RID_INPUT, IntPtr.Zero, ref size, headerSize);
            if (size == 0)
                return;
            IntPtr buffer = Marshal.AllocHGlobal((int)size);
            Win32.RAWINPUT raw;
            try
            {
                if (Win32.GetRawInputData(hRawInput, Win32.RID_INPUT, buffer, ref size, headerSize) != size)
                    return;
                raw = (Win32.RAWINPUT)Marshal.PtrToStructure(buffer, typeof(Win32.RAWINPUT));
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
            if (raw.header.dwType != Win32.RIM_TYPEMOUSE)
                return;

            int id = -1;
            for (int i = 0; i < m_Mice.Count; i++)
            {
                if (m_Mice[i].impl.m_hDevice == raw.header.hDevice)
                    id = i;
            }
            if (id < 0)
                return;
            Mouse mouse = m_Mice[id];

            // Absolute devices report positions, not deltas; only relative motion moves a cursor.
            if ((raw.mouse.usFlags & Win32.MOUSE_MOVE_ABSOLUTE) == 0 && (raw.mouse.lLastX != 0 || raw.mouse.lLastY != 0))
            {
                mouse.impl.ChangeXY(raw.mouse.lLastX, raw.mouse.lLastY);
                SdgMouseEventArgs e = new SdgMouseEventArgs(id, mouse.Button, mouse.X, mouse.Y, 0);
                mouse.OnMouseMove(e);
                if (MouseMove != null)
                    MouseMove(this, e);
                Control control;
                ISdgMouseWidget widget = WidgetAt(mouse, out control);
                if (widget != null)
                    widget.OnSdgMouseMove(ToClient(control, mouse, id, mouse.Button, 0));
            }

            // Button flags come in pairs, down then up, in the order Left, Right, Middle,
            // XButton1, XButton2, the same order as the Mouse's button state.
            MouseButtons[] buttons = new MouseButtons[] { MouseButtons.Left, MouseButtons.Right, MouseButtons.Middle, MouseButtons.XButton1, MouseButtons.XButton2 };
            for (int i = 0; i < buttons.Length; i++)
            {
                if ((raw.mouse.usButtonFlags & (1 << (2 * i))) != 0)
                {
                    mouse.setButtonState(i, true);
                    ButtonDown(mouse, id, buttons[i]);
                }
                if ((raw.mouse.usButtonFlags & (1 << (2 * i + 1))) != 0)
                {
                    mouse.setButtonState(i, false);
                    ButtonUp(mouse, id, buttons[i]);
                }
            }

            if ((raw.mouse.usButtonFlags & Win32.RI_MOUSE_WHEEL) != 0)
            {
                SdgMouseEventArgs e = new SdgMouseEventArgs(id, mouse.Button, mouse.X, mouse.Y, (short)raw.mouse.usButtonData);
                mouse.OnMouseWheel(e);
                if (MouseWheel != null)
                    MouseWheel(this, e);
            }
        }

        /// <summary>
        /// The first press on a widget makes it the mouse's focus; it keeps getting the presses
        /// until all buttons pressed on it are released.
        /// </summary>
        private void ButtonDown(Mouse mouse, int id, MouseButtons button)
        {
            SdgMouseEventArgs e = new SdgMouseEventArgs(id, button, mouse.X, mouse.Y, 0);
            mouse.OnMouseDown(e);
            if (MouseDown != null)
                MouseDown(this, e);

            if (mouse.MouseButtonsOnWidget == 0)
            {
                Control control;
                mouse.Focus = WidgetAt(mouse, out control);
                mouse.ControlFocus = control;
            }
            if (mouse.Focus != null)
            {
                mouse.MouseButtonsOnWidget |= (int)button;
                mouse.Focus.OnSdgMouseDown(ToClient(mouse.ControlFocus, mouse, id, button, 0));
            }
        }

        /// <summary>
        /// The release of a button pressed on the widget goes to it as a mouse up; any release goes
        /// to the widget under the pointer as a click.
        /// </summary>
        private void ButtonUp(Mouse mouse, int id, MouseButtons button)
        {
            SdgMouseEventArgs e = new SdgMouseEventArgs(id, button, mouse.X, mouse.Y, 0);
            mouse.OnMouseUp(e);
            if (MouseUp != null)
                MouseUp(this, e);

            if (mouse.Focus != null && (mouse.MouseButtonsOnWidget & (int)button) != 0)
            {
                mouse.MouseButtonsOnWidget &= ~(int)button;
                mouse.Focus.OnSdgMouseUp(ToClient(mouse.ControlFocus, mouse, id, button, 0));
            }
            Control control;
            ISdgMouseWidget widget = WidgetAt(mouse, out control);
            if (widget != null)
                widget.OnSdgMouseClick(ToClient(control, mouse, id, button, 0));
        }

        private static SdgMouseEventArgs ToClient(Control control, Mouse mouse, int id, MouseButtons button, int delta)
        {
            Point p = control.PointToClient(mouse.LocationAbs);
            return new SdgMouseEventArgs(id, button, p.X, p.Y, delta);
        }

        /// <summary>
        /// The innermost visible control under the mouse's tip, among the open forms from the
        /// most recently opened, and from there up to the first Sdg widget.
        /// </summary>
        private ISdgMouseWidget WidgetAt(Mouse mouse, out Control widgetControl)
        {
            Point p = mouse.LocationAbs;
            widgetControl = null;
            for (int i = Application.OpenForms.Count - 1; i >= 0; i--)
            {
                Form form = Application.OpenForms[i];
                if (form is Mouse.MouseImpl || !form.Visible || !form.Bounds.Contains(p))
                    continue;
                Control control = form;
                Control child = control.GetChildAtPoint(control.PointToClient(p), GetChildAtPointSkip.Invisible);
                while (child != null)
                {
                    control = child;
                    child = control.GetChildAtPoint(control.PointToClient(p), GetChildAtPointSkip.Invisible);
                }
                for (; control != null; control = control.Parent)
                {
                    if (control is ISdgMouseWidget)
                    {
                        widgetControl = control;
                        return (ISdgMouseWidget)control;
                    }
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Closes the cursor windows and stops their timers, shows the system cursor again and
        /// unregisters raw mouse input.
        /// </summary>
        public void Dispose()
        {
            for (int i = 0; i < m_Mice.Count; i++)
            {
                Mouse.MouseImpl impl = m_Mice[i].impl;
                if (impl.IsDisposed)
                    continue;
                if (impl.m_BoundsTimer != null)
                {
                    impl.m_BoundsTimer.Dispose();
                    impl.m_BoundsTimer = null;
                }
                impl.Close();
                impl.Dispose();
                // Each cursor window hid the system cursor once when it was made.
                Win32.ShowCursor(true);
            }

            if (m_Window != null)
            {
                Win32.RAWINPUTDEVICE[] rid = new Win32.RAWINPUTDEVICE[1];
                rid[0].usUsagePage = 0x01;
                rid[0].usUsage = 0x02;
                rid[0].dwFlags = Win32.RIDEV_REMOVE;
                rid[0].hwndTarget = IntPtr.Zero;
                Win32.RegisterRawInputDevices(rid, 1, (uint)Marshal.SizeOf(typeof(Win32.RAWINPUTDEVICE)));
                m_Window.Dispose();
                m_Window = null;
            }
        }

        /// <summary>
        /// The hidden window that receives WM_INPUT for all mice.
        /// </summary>
        private class InputWindow : Form
        {
            private SdgManager m_Manager;

            public InputWindow(SdgManager manager)
            {
                m_Manager = manager;
                ShowInTaskbar = false;
                CreateHandle();
            }

            protected override void WndProc(ref Message m)
            {
                if (m.Msg == Win32.WM_INPUT)
                    m_Manager.ProcessRawInput(m.LParam);
                base.WndProc(ref m);
            }
        }
    }
}
