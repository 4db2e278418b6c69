namespace mivaVel.Table
{
    using mivaVel.Interop;
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Management;

    /// <summary>
    /// Shows the hand cursor on the table's root control while any pointing device is reported and
    /// hides it otherwise, re-checking on each device change.
    /// </summary>
    public class TableMouseFilter
    {
        const int WM_DEVICECHANGE = 0x0219;

        const string MOUSE_QUERY = "SELECT * FROM Win32_PointingDevice";
        private static Cursor MOUSE_CURSOR = Cursors.Hand;
        private static Cursor NO_MOUSE_CURSOR = Cursors.None;
        static bool m_Busy = false;
        static bool m_Initialized = false;

        #region static methods
        public static void Initialize()
        {
            // A second call logs and returns, so WndProc is never subscribed twice.
            if (m_Initialized)
            {
                System.Diagnostics.Debug.WriteLine("TableMouseFilter already initialized.");
                return;
            }

            m_Initialized = true;
            MessageHandler.OnMessage += new MessageHandler.WndProcHandler(WndProc);
            // The first check runs on the calling thread; TableManager.RootControl must already
            // exist, as CheckMouse uses its Dispatcher.
            CheckMouse();
        }

        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            //Respond to the OnMessage event.
            if (msg == WM_DEVICECHANGE)
            {
                // Device changes arriving while a check is pending are dropped, so a burst of
                // messages triggers one query.
                if (!m_Busy)
                {
                    m_Busy = true;
                    // This needs to be in a new thread because when we get this event the mouse have not yet been closed.
                    // When CheckMouse is executed it checks for a mouse existing. Because the mouse still exists it is not
                    // removed. Then without this thread call the update is not pass to the window. Only when the user
                    // plugs in a mouse then is the hotplug called at all.
                    new Action(CheckMouse).BeginInvoke(null, null);
                }
            }
            // The message is never marked handled, so other listeners still see it.
            handled = false;
            return IntPtr.Zero;
        }

        private static void CheckMouse()
        {
            // The flag is cleared however the check ends, so a failed query does not leave every
            // later device change ignored.
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(MOUSE_QUERY))
                using (ManagementObjectCollection mouseList = searcher.Get())
                {
                    if (mouseList.Count > 0)
                    {
                        // CheckMouse may run on a pool thread, so the cursor is changed through
                        // the root control's Dispatcher.
                        TableManager.RootControl.Dispatcher.BeginInvoke(new Action(CursorOn));
                    }
                    else
                    {
                        TableManager.RootControl.Dispatcher.BeginInvoke(new Action(CursorOff));
                    }
                }
            }
            finally
            {
                m_Busy = false;
            }
        }

        private static void CursorOn()
        {
            TableManager.RootControl.Cursor = MOUSE_CURSOR;
        }

        private static void CursorOff()
        {
            TableManager.RootControl.Cursor = NO_MOUSE_CURSOR;
        }
        #endregion
    }
}
