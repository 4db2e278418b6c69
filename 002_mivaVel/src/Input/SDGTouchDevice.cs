using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using mivaVel.Table;
using Sdgt;
using System.Collections.ObjectModel;

namespace mivaVel.Input
{
    /// <summary>
    /// The SDGTouchDevice enables multi-cursor input by housing an SDG manager (SdgManager)
    /// API and Exposing its information in a touch device framework.
    /// </summary>
    sealed class SDGTouchDevice : TouchDeviceBase
    {
        #region Fields
        /// <summary>
        /// the multi-cursor API manager
        /// </summary>
        SdgManager m_sdg = null;
        /// <summary>
        /// a list of mice that have been detected and activated already
        /// </summary>
        List<int> m_ActiveMice = null;
        /// <summary>
        /// whether to rotate new mouse cursors by dividing the circle into equal slices
        /// </summary>
        bool m_bRotateCursors = false;
        /// <summary>
        /// total number of mice
        /// </summary>
        int m_iMiceCount = 0;
        /// <summary>
        /// this dictionary of current contacts matches the touch contact framework
        /// </summary>
        Dictionary<int, TouchContact> m_touchContacts = new Dictionary<int, TouchContact>();
        /// <summary>
        /// whether the SDGTouchDevice is initialized and working
        /// </summary>
        bool m_bIsInitialized = false;
        /// <summary>
        /// whether the device input is enabled
        /// </summary>
        bool m_bIsEnabled = true;
        /// <summary>
        /// keep track of (0-255) mouse pressure values
        /// </summary>
        int[] m_MousePressure = null;
        #endregion

        #region Construction
        /// <summary>
        /// constructor for the SDGTouchDevice class
        /// </summary>
        /// <param name="framework"></param>
        public SDGTouchDevice(InputFrameworkBase framework)
            : base(framework)
        {
            // RootControl must be a Window. Otherwise the cast yields null and the IsLoaded check
            // throws.
            var window = TableManager.RootControl as Window;

            // Start multi-cursor processing when the application's main window is loaded.
            if (window.IsLoaded)
            {
                if (null == m_sdg)
                {
                    this.m_bIsInitialized = this.InitializeSDG();
                }
            }
            else
            {
                window.Loaded += new RoutedEventHandler(this.Window_Loaded);
            }

            // Disposes the SDG manager when the window closes, so its handlers stop firing.
            window.Closed += new EventHandler(this.Window_Closed);
        }

        #endregion

        #region Properties
        /// <summary>
        /// provides the current touch points currently tracked by this device
        /// </summary>
        public override ReadOnlyCollection<TouchContact> TouchContacts
        {
            get
            {
                // Returns a snapshot, so later mouse events do not change a collection a caller is
                // enumerating.
                List<TouchContact> contacts = new List<TouchContact>(m_touchContacts.Count);
                foreach (TouchContact contact in m_touchContacts.Values)
                {
                    contacts.Add(contact);
                }
                return contacts.AsReadOnly();
            }
        }

        /// <summary>
        /// provides whether to rotate new mouse cursors by dividing the circle into equal slices
        /// </summary>
        public override bool RotateCursors
        {
            get { return this.m_bRotateCursors; }
            set
            {
                this.m_bRotateCursors = value;
            }
        }

        public override bool IsInitialized
        {
            get { return this.m_bIsInitialized; }
        }

        public override bool IsEnabled
        {
            get { return m_bIsEnabled; }
            set
            {
                // Only a real change of state disposes or restarts the manager.
                if (m_bIsEnabled != value)
                {
                    m_bIsEnabled = value;
                    // if we need to re-enable, fine
                    if (value)
                    {
                        // if we're re-initializing, make sure all contacts are up
                        m_touchContacts.Clear();

                        if (TableManager.RootControl.IsLoaded)
                        {
                            // the root element may have been loaded, so try initializing again
                            m_bIsInitialized = InitializeSDG();
                        }

                    }
                    else
                    {
                        // if we're here, we need to disable
                        if (m_bIsInitialized)
                        {
                            // Disposing discards active mice and pressure values. Re-enabling
                            // starts again at 127 per mouse.
                            m_sdg.Dispose();
                            m_sdg = null;
                            m_bIsInitialized = false;
                        }
                    }
                }
            }
        }


        public override int MaxTouchCount
        {
            get
            {
                // Set before the two-mouse check, so it keeps the detected count (e.g. 1) even
                // when initialization failed.
                return m_iMiceCount;
            }
        }


        #endregion

        #region SDG Mouse Events

        /// <summary>
        /// (Event Handler) - Window is loaded.  Confirm that SDG has been initialized.
        /// </summary>
        /// <param name="sender">Loaded window</param>
        /// <param name="e">Event Information</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.m_bIsInitialized = InitializeSDG();
        }

        /// <summary>
        /// (Event Handler) - Window is closed.  Shut down SDG Input.
        /// </summary>
        /// <param name="sender">Closed window</param>
        /// <param name="e">Event Information</param>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (m_bIsInitialized)
            {
                m_sdg.Dispose();
                m_sdg = null;
                m_bIsInitialized = false;
            }
        }

        /// <summary>
        /// (Event Handler) - Mouse button is pressed.
        /// </summary>
        /// <param name="sender">SdgManager sending mouse event</param>
        /// <param name="e">Mouse event information</param>
        private void SDG_MouseDown(object sender, SdgMouseEventArgs e)
        {
            if (!m_bIsEnabled)
                return; // ignore input

            // Ignore right and middle mouse events
            if (System.Windows.Forms.MouseButtons.Left != e.Button)
            {
                return;
            }

            // see if that mouse has already been activated
            if (!m_ActiveMice.Contains(e.ID))
            {
                m_ActiveMice.Add(e.ID);
                // A newly seen mouse changes the slice size, so every active cursor is rotated
                // again.
                ReorientMice();
            }

            TouchContact contact;

            // we've previously added this contact, so just update it.
            if (this.m_touchContacts.ContainsKey(0 - e.ID))
            {
                contact = this.m_touchContacts[0 - e.ID];
            }
            else // this is a brand new contact, add it
            {
                contact = new TouchContact(this, 0 - e.ID);
                this.m_touchContacts.Add(0 - e.ID, contact);
            }

            if (null != m_MousePressure && e.ID < m_iMiceCount)
                contact.Intensity = m_MousePressure[e.ID];
            contact.Angle = 0;

            // The angle stays 0 when the manager is gone or the ID is outside its mouse list.
            if (null != m_sdg && m_sdg.Mice.Count > e.ID)
                contact.Angle = m_sdg.Mice[e.ID].DegreeRotation;

            contact.Position = new Point(e.X, e.Y);
            contact.Velocity = new Point(0, 0);
            // Every mouse contact reports the same fixed 25x20 footprint.
            contact.Size = new Size(25, 20);
            contact.AxisAlignedSize = new Size(25, 20);
            contact.State = TouchContactState.TouchContactDown;

            this.RaiseTouchContactEvent(contact);
        }

        private void ReorientMice()
        {
            // Turning RotateCursors on later has no effect until another new mouse appears.
            if (m_bRotateCursors
                && m_ActiveMice != null
                && m_ActiveMice.Count > 0)
            {
                var activeMouseCount = m_ActiveMice.Count;
                var counter = 0;

                // Sorting ties each cursor's angle to its ID rather than to the order the mice
                // were first used.
                m_ActiveMice.Sort();

                // make sure we relabel all of them, since going from 2 cursors to three, we need to resort
                foreach (var mouseId in m_ActiveMice)
                {
                    // Three mice with IDs 1, 4, 7 get 240, 120 and 0 degrees. The division is
                    // integer, so seven mice get 51-degree steps that leave a 54-degree gap.
                    m_sdg.Mice[mouseId].DegreeRotation = (activeMouseCount - 1 - counter) * (360 / activeMouseCount);
                    counter++;
                }
            }
        }

        /// <summary>
        /// (Event Handler) - Mouse pointer is moved.
        /// </summary>
        /// <param name="sender">SdgManager sending mouse event</param>
        /// <param name="e">Mouse event information</param>
        private void SDG_MouseMove(object sender, SdgMouseEventArgs e)
        {
            if (!m_bIsEnabled)
                return; // ignore input

            // see if that mouse has already been activated
            if (!m_ActiveMice.Contains(e.ID))
            {
                m_ActiveMice.Add(e.ID);
                ReorientMice();
            }

            // Ignore right and middle mouse events
            if (System.Windows.Forms.MouseButtons.Left != e.Button)
            {
                return;
            }

            // see if we can find out this touch contact previously
            if (this.m_touchContacts.ContainsKey(0 - e.ID))
            {
                if (null != m_MousePressure && e.ID < m_iMiceCount)
                    this.m_touchContacts[0 - e.ID].Intensity = m_MousePressure[e.ID];

                this.m_touchContacts[0 - e.ID].Position = new Point(e.X, e.Y);
                this.m_touchContacts[0 - e.ID].State = TouchContactState.TouchContactMove;

                this.RaiseTouchContactEvent(this.m_touchContacts[0 - e.ID]);
            }
        }

        /// <summary>
        /// (Event Handler) - Mouse button is released.
        /// </summary>
        /// <param name="sender">SdgManager sending mouse event</param>
        /// <param name="e">Mouse event information</param>
        private void SDG_MouseUp(object sender, SdgMouseEventArgs e)
        {
            if (!m_bIsEnabled)
                return; // ignore input

            // Ignore right and middle mouse events
            if (System.Windows.Forms.MouseButtons.Left != e.Button)
            {
                return;
            }

            // The contact stays in the dictionary in the Up state. TouchContacts still lists it,
            // and the next MouseDown reuses it.
            if (this.m_touchContacts.ContainsKey(0 - e.ID))
            {
                if (null != m_MousePressure && e.ID < m_iMiceCount)
                    this.m_touchContacts[0 - e.ID].Intensity = m_MousePressure[e.ID];

                this.m_touchContacts[0 - e.ID].Position = new Point(e.X, e.Y);
                this.m_touchContacts[0 - e.ID].State = TouchContactState.TouchContactUp;

                this.RaiseTouchContactEvent(this.m_touchContacts[0 - e.ID]);
            }
        }

        #endregion

        /// <summary>
        /// Start the SDG manager API and register event handlers.
        /// </summary>
        private bool InitializeSDG()
        {
            // A repeat call keeps the current manager, active mice and pressures.
            if (m_bIsInitialized)
                return true;

            m_ActiveMice = new List<int>();

            this.m_sdg = new SdgManager();
            this.m_sdg.StartSdgManager();

            m_iMiceCount = this.m_sdg.Mice.Count;
            // With fewer than two mice the manager is discarded and the device stays
            // uninitialized.
            if (!m_bIsEnabled || m_iMiceCount < 2)
            {
                m_sdg.Dispose();
                m_sdg = null;
                return false;
            }

            m_MousePressure = new int[m_iMiceCount];
            for (var i = 0; i < m_iMiceCount; i++)
            {
                // Pressure starts mid-range and is then changed only by the wheel.
                m_MousePressure[i] = 127;
                this.m_sdg.Mice[i].Cursor = Cursors.Hand;
            }

            this.m_sdg.MouseDown += new SdgMouseEventHandler(this.SDG_MouseDown);
            this.m_sdg.MouseMove += new SdgMouseEventHandler(this.SDG_MouseMove);
            this.m_sdg.MouseUp += new SdgMouseEventHandler(this.SDG_MouseUp);
            this.m_sdg.MouseWheel += new SdgMouseEventHandler(this.m_sdg_MouseWheel);

            return true;
        }

        void m_sdg_MouseWheel(object sender, SdgMouseEventArgs e)
        {
            if (null != m_MousePressure && m_iMiceCount > e.ID
                && null != m_sdg)
            {
                // Each 120-unit wheel notch moves pressure by 15: 127 plus two notches is 157.
                // Integer division makes a 60-unit delta add nothing. The result is clamped to 45
                // through 255.
                m_MousePressure[e.ID] += (e.Delta / 120) * 15;
                if (m_MousePressure[e.ID] > 255)
                    m_MousePressure[e.ID] = 255;
                if (m_MousePressure[e.ID] < 45)
                    m_MousePressure[e.ID] = 45;
            }
        }
    }
}
