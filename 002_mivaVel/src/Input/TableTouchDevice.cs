using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Windows;
using mivaVel.Interop;
using mivaVel.Table;
using QUAVEDEXComWrapperLib;

namespace mivaVel.Input
{
    /// <summary>
    /// The table's touch driver. The board's SDK announces data with a registered window message;
    /// answering it with QUAVEDEXProcessData makes the SDK report the frame's contact count, and
    /// each contact is then read by index. With no board connected the device stays uninitialized.
    /// </summary>
    public sealed class TableTouchDevice : TouchDeviceBase
    {
        /// <summary>
        /// The name of the window message the board SDK sends when it has contact data waiting.
        /// </summary>
        private const string BOARD_MSG_STRING = "QUAVEDEX_DATA_MESSAGE";

        [DllImport("user32.dll")]
        private static extern int RegisterWindowMessage(string lpString);

        ISBSDKBaseClass2_2 m_board = null;
        int m_boardMessage = 0;
        /// <summary>
        /// Contacts on the board, by contact ID. DeviceIDManager maps the SDK's tracking IDs to
        /// these IDs.
        /// </summary>
        Dictionary<int, TouchContact> m_touchContacts = new Dictionary<int, TouchContact>();
        bool m_bIsInitialized = false;
        bool m_bIsEnabled = true;
        bool m_bRotateCursors = false;

        public TableTouchDevice(InputFrameworkBase framework)
            : base(framework)
        {
            try
            {
                m_board = new QUAVEDEXBaseClass2_2Class();
                if (m_board.QUAVEDEXGetConnectedBoardCount() > 0)
                {
                    ((_ISBSDKBaseClass2_2Events_Event)m_board).OnMultiPointContact += new _ISBSDKBaseClass2_2Events_OnMultiPointContactEventHandler(Board_MultiPointContact);
                    m_boardMessage = RegisterWindowMessage(BOARD_MSG_STRING);
                    MessageHandler.OnMessage += new MessageHandler.WndProcHandler(WndProc);
                    m_bIsInitialized = true;
                }
            }
            catch (Exception)
            {
                // No SDK on this machine; the framework falls back to the mouse.
                System.Diagnostics.Debug.WriteLine("Table board initialization failed.");
            }
        }

        #region Properties

        public override ReadOnlyCollection<TouchContact> TouchContacts
        {
            get
            {
                // A snapshot, so a frame being processed does not change a collection in use.
                return new List<TouchContact>(m_touchContacts.Values).AsReadOnly();
            }
        }

        public override bool IsInitialized
        {
            get { return m_bIsInitialized; }
        }

        public override bool IsEnabled
        {
            get { return m_bIsEnabled; }
            set
            {
                // Contacts held when the device was turned off are dropped when it is turned on
                // again; a finger still on the board then comes back as a new down.
                if (!m_bIsEnabled && value)
                {
                    foreach (TouchContact contact in m_touchContacts.Values)
                    {
                        DeviceIDManager.Instance.DeleteID(contact.ID);
                    }
                    m_touchContacts.Clear();
                }
                m_bIsEnabled = value;
            }
        }

        public override int MaxTouchCount
        {
            // The SDK names no limit.
            get { return 999; }
        }

        public override bool RotateCursors
        {
            get { return m_bRotateCursors; }
            set { m_bRotateCursors = value; }
        }

        #endregion

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // The SDK raises OnMultiPointContact from inside QUAVEDEXProcessData, so contacts are
            // raised on the window's thread.
            if (msg == m_boardMessage)
            {
                m_board.QUAVEDEXProcessData();
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// A frame lists every contact still on the board. A contact reported UP, or missing
        /// from the frame, has been lifted.
        /// </summary>
        private void Board_MultiPointContact(int iCount)
        {
            if (!m_bIsEnabled)
                return; // ignore input

            List<int> contactsInFrame = new List<int>();
            for (int index = 0; index < iCount; index++)
            {
                int tid; // Tracking ID
                _SBCSDK_CONTACT_STATE state;
                int tick, type;
                float x, y, dx, dy, w, h, orientation, intensity, pw, ph;
                m_board.QUAVEDEXGetContactData(index, out tid, out state, out tick, out type, out x, out y, out dx, out dy, out w, out h, out orientation, out intensity, out pw, out ph);
                if (state == _SBCSDK_CONTACT_STATE.SBCSDK_CONTACT_UP)
                {
                    continue;
                }

                TouchContact contact;
                if (DeviceIDManager.Instance.DoesIDExist(tid))
                {
                    contact = m_touchContacts[DeviceIDManager.Instance.GetID(tid)];
                    contact.State = TouchContactState.TouchContactMove;
                }
                else
                {
                    contact = new TouchContact(this, DeviceIDManager.Instance.AssignID(tid));
                    m_touchContacts.Add(contact.ID, contact);
                    contact.State = TouchContactState.TouchContactDown;
                }
                contactsInFrame.Add(contact.ID);

                // The SDK reports screen coordinates; W and H bound the contact along the axes,
                // PW and PH measure it along its principal axes, turned by the orientation.
                contact.TimeStampTicks = ContactTimeController.Instance.GetCurrentTime();
                contact.Position = TableManager.RootControl.PointFromScreen(new Point(x, y));
                contact.Velocity = new Point(dx, dy);
                contact.Size = new Size(pw, ph);
                contact.AxisAlignedSize = new Size(w, h);
                contact.Angle = orientation;
                contact.Intensity = intensity;
                RaiseTouchContactEvent(contact);
            }

            List<TouchContact> liftedContacts = new List<TouchContact>();
            foreach (TouchContact contact in m_touchContacts.Values)
            {
                if (!contactsInFrame.Contains(contact.ID))
                {
                    liftedContacts.Add(contact);
                }
            }
            foreach (TouchContact contact in liftedContacts)
            {
                // The contact leaves the device before its up is raised; its ID, and the tracking
                // ID's mapping, are released after.
                m_touchContacts.Remove(contact.ID);
                contact.State = TouchContactState.TouchContactUp;
                contact.TimeStampTicks = ContactTimeController.Instance.GetCurrentTime();
                RaiseTouchContactEvent(contact);
                DeviceIDManager.Instance.DeleteID(contact.ID);
            }
        }
    }
}
