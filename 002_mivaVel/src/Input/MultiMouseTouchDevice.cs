using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using mivaVel.Input.RawInput;
using mivaVel.Table;

namespace mivaVel.Input
{
    /// <summary>
    /// Several mice on one table, read through Windows raw input: each physical mouse keeps its own
    /// pointer inside the root control and is one touch contact while its left button is held.
    /// </summary>
    public sealed class MultiMouseTouchDevice : TouchDeviceBase
    {
        const int kDefaultIntensity = 127;
        Size kDefaultTouchSize = new Size(20.0, 25.0);

        /// <summary>
        /// The window that receives WM_INPUT for every mouse.
        /// </summary>
        InputSink m_inputSink = null;
        /// <summary>
        /// Each player's mouse by its raw input device handle, with its pointer in root control
        /// coordinates.
        /// </summary>
        Dictionary<IntPtr, Point> m_mousePositions = new Dictionary<IntPtr, Point>();
        /// <summary>
        /// Contacts by contact ID. DeviceIDManager maps each mouse's device handle to its contact's
        /// ID.
        /// </summary>
        Dictionary<int, TouchContact> m_touchContacts = new Dictionary<int, TouchContact>();
        bool m_bIsInitialized = false;
        bool m_bIsEnabled = false;
        bool m_bRotateCursors = false;

        public MultiMouseTouchDevice(InputFrameworkBase framework)
            : base(framework)
        {
            DeviceManager deviceManager = new DeviceManager();
            foreach (DeviceBaseInfo baseInfo in deviceManager.GetMiceBaseInfo())
            {
                // Windows' virtual mouse and the table's board are not players' mice.
                MouseDeviceInfo mouse = deviceManager.GetDeviceInfo(baseInfo).mouse;
                if (!mouse.IsSysMouse && !mouse.IsBraneTia)
                {
                    m_mousePositions[baseInfo.hDevice] = new Point();
                }
            }

            if (m_mousePositions.Count > 0)
            {
                m_inputSink = new InputSink();
                m_inputSink.mouseInput += new InputSink.RawMouseInputHandler(InputSink_MouseInput);
                // CreateControl runs OnCreateControl, which registers the sink's window for raw
                // mouse input.
                m_inputSink.CreateControl();
                m_bIsInitialized = true;
            }
        }

        #region Properties

        public override ReadOnlyCollection<TouchContact> TouchContacts
        {
            get { return new List<TouchContact>(m_touchContacts.Values).AsReadOnly(); }
        }

        public override bool IsInitialized
        {
            get { return m_bIsInitialized; }
        }

        /// <summary>
        /// While enabled the system pointer is hidden; every mouse starts again from the centre of
        /// the root control and contacts held before are dropped.
        /// </summary>
        public override bool IsEnabled
        {
            get { return m_bIsEnabled; }
            set
            {
                // Only a real change moves ShowCursor's display counter, so hides and shows stay
                // paired.
                if (m_bIsEnabled == value || !m_bIsInitialized)
                {
                    m_bIsEnabled = value;
                    return;
                }
                m_bIsEnabled = value;

                foreach (TouchContact contact in m_touchContacts.Values)
                {
                    DeviceIDManager.Instance.DeleteID(contact.ID);
                }
                m_touchContacts.Clear();

                if (value)
                {
                    Control root = TableManager.RootControl;
                    foreach (IntPtr hMouse in new List<IntPtr>(m_mousePositions.Keys))
                    {
                        m_mousePositions[hMouse] = new Point(root.ActualWidth / 2, root.ActualHeight / 2);
                    }
                }
                Aux.ShowCursor(!value);
            }
        }

        public override int MaxTouchCount
        {
            get { return m_mousePositions.Count; }
        }

        public override bool RotateCursors
        {
            get { return m_bRotateCursors; }
            set { m_bRotateCursors = value; }
        }

        #endregion

        private void InputSink_MouseInput(object sender, InputSink.RawInputMouseEventArgs args)
        {
            // Input from devices not found at construction, or injected without a device, is
            // ignored.
            if (!m_bIsEnabled || !m_mousePositions.ContainsKey(args.hMouse))
            {
                return;
            }

            // Raw input reports relative motion; each pointer is kept inside the root control.
            Control root = TableManager.RootControl;
            Point position = m_mousePositions[args.hMouse];
            position.X = Math.Max(0, Math.Min(position.X + args.X, root.ActualWidth - 1));
            position.Y = Math.Max(0, Math.Min(position.Y + args.Y, root.ActualHeight - 1));
            m_mousePositions[args.hMouse] = position;

            // Every mouse also moves the hidden system pointer. Holding it at the centre of the
            // root keeps it, and any click, on this window.
            Point centre = root.PointToScreen(new Point(root.ActualWidth / 2, root.ActualHeight / 2));
            Aux.SetCursorPos((int)centre.X, (int)centre.Y);

            int key = args.hMouse.ToInt32();
            TouchContact contact = null;
            if (DeviceIDManager.Instance.DoesIDExist(key))
            {
                contact = m_touchContacts[DeviceIDManager.Instance.GetID(key)];
            }

            if (null == contact)
            {
                if (!args.IsLButtonDown)
                {
                    return;
                }
                contact = new TouchContact(this, DeviceIDManager.Instance.AssignID(key));
                contact.Intensity = kDefaultIntensity;
                contact.Size = kDefaultTouchSize;
                contact.AxisAlignedSize = contact.Size;
                contact.State = TouchContactState.TouchContactDown;
                m_touchContacts.Add(contact.ID, contact);
            }
            else if (args.IsLButtonUp)
            {
                contact.State = TouchContactState.TouchContactUp;
                m_touchContacts.Remove(contact.ID);
            }
            else
            {
                contact.State = TouchContactState.TouchContactMove;
            }

            contact.Position = position;
            contact.Velocity = new Point(args.X, args.Y);
            contact.TimeStampTicks = ContactTimeController.Instance.GetCurrentTime();
            RaiseTouchContactEvent(contact);

            // The ID, and the mouse's mapping, are released only after the up is raised.
            if (TouchContactState.TouchContactUp == contact.State)
            {
                DeviceIDManager.Instance.DeleteID(contact.ID);
            }
        }
    }
}
