using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using mivaVel.Table;

namespace mivaVel.Input
{
    /// <summary>
    /// The system mouse as a single touch contact: pressing the left button puts it down, moving
    /// drags it and releasing lifts it.
    /// </summary>
    public sealed class MouseTouchDevice : TouchDeviceBase
    {
        const int kDefaultIntensity = 127;
        Size kDefaultTouchSize = new Size(20.0, 25.0);

        bool m_bIsEnabled = true;
        bool m_bRotateCursors = false;
        /// <summary>
        /// The contact while the left button is held, otherwise null.
        /// </summary>
        TouchContact m_touchContact = null;

        public MouseTouchDevice(InputFrameworkBase framework)
            : base(framework)
        {
            // The root control must be a Window; otherwise root is null and the first subscription
            // throws.
            Window root = TableManager.RootControl as Window;
            root.MouseDown += new MouseButtonEventHandler(m_RootControl_MouseDown);
            root.MouseMove += new MouseEventHandler(m_RootControl_MouseMove);
            root.MouseUp += new MouseButtonEventHandler(m_RootControl_MouseUp);
        }

        private void m_RootControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a new press goes down while the device is enabled. Moves and the release of a
            // contact already down still follow, so every down gets its up.
            if (!m_bIsEnabled || MouseButton.Left != e.ChangedButton || null != m_touchContact)
            {
                return;
            }

            TouchContact contact = new TouchContact(this, DeviceIDManager.Instance.AssignID());
            contact.Intensity = kDefaultIntensity;
            contact.Size = kDefaultTouchSize;
            contact.AxisAlignedSize = contact.Size;
            m_touchContact = contact;
            UpdateTouchContact(contact, TouchContactState.TouchContactDown, e.GetPosition(TableManager.RootControl));
        }

        private void m_RootControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (null != m_touchContact)
            {
                UpdateTouchContact(m_touchContact, TouchContactState.TouchContactMove, e.GetPosition(TableManager.RootControl));
            }
        }

        private void m_RootControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (MouseButton.Left != e.ChangedButton || null == m_touchContact)
            {
                return;
            }

            // The contact leaves the device before the up is raised; its ID is released after,
            // so listeners still see it.
            TouchContact contact = m_touchContact;
            m_touchContact = null;
            UpdateTouchContact(contact, TouchContactState.TouchContactUp, e.GetPosition(TableManager.RootControl));
            DeviceIDManager.Instance.DeleteID(contact.ID);
        }

        void UpdateTouchContact(TouchContact contact, TouchContactState state, Point position)
        {
            Point delta = position;
            delta.X -= contact.Position.X;
            delta.Y -= contact.Position.Y;
            contact.Velocity = (TouchContactState.TouchContactDown == state) ? new Point(0, 0) : delta;
            contact.Position = position;
            contact.State = state;
            contact.TimeStampTicks = ContactTimeController.Instance.GetCurrentTime();
            RaiseTouchContactEvent(contact);
        }

        #region Public Properties

        public override ReadOnlyCollection<TouchContact> TouchContacts
        {
            get
            {
                List<TouchContact> contacts = new List<TouchContact>(1);
                if (null != m_touchContact)
                {
                    contacts.Add(m_touchContact);
                }
                return contacts.AsReadOnly();
            }
        }

        public override bool IsInitialized
        {
            get { return true; }
        }

        public override bool IsEnabled
        {
            get { return m_bIsEnabled; }
            set { m_bIsEnabled = value; }
        }

        public override bool RotateCursors
        {
            get { return m_bRotateCursors; }
            set { m_bRotateCursors = value; }
        }

        public override int MaxTouchCount
        {
            get { return 1; }
        }

        #endregion
    }
}
