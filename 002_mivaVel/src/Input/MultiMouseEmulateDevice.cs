/*
 * Emulates a multi-touch device from mouse input on the root window. Right-click adds or removes a
 * contact at the cursor. A left press picks a TransformMode from the keys held and the point hit,
 * and each later mouse move passes the position change to that mode's handler, which moves one
 * contact, moves all contacts, or rotates all of them about their centroid. The wheel scales all
 * contacts about the centroid or changes a hovered contact's intensity. Every change sets the
 * contact's state and time stamp and raises a touch event, and mouse up returns to the idle mode.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using mivaVel.Table;

namespace mivaVel.Input
{
    public class MultiMouseEmulateDevice : TouchDeviceBase
    {
        const int kDefaultIntensity = 127;
        /// <summary>
        /// Size is a struct and cannot be const, so the default contact footprint is an instance
        /// field copied into each new contact.
        /// </summary>
        Size kDefaultTouchSize = new Size(20.0, 25.0);

        bool bEnabled;
        List<TouchContact> mTouchContacts;
        /// <summary>
        /// Centroid of the contacts and the pivot for rotation and wheel scaling; it is
        /// recalculated after a contact is added, removed or moved singly, and shifted by the same
        /// delta when all contacts move.
        /// </summary>
        Point center;

        /* Add Cursors in mouse mode
         * 
         * Right click to toggle touches
         * 
         * Touch + drag to move one contact
         * Shift + drag to move all
         * Ctrl + drag to rotate all
         * Wheel to scale all
         */

        class TransformMode
        {
            /// <summary>
            /// A mode holds optional Move and MouseUp events plus the contact it works on; the idle
            /// mode subscribes to nothing, so moves and releases in it do nothing beyond hover
            /// tracking.
            /// </summary>
            public delegate void OnMoveHandler(object sender, Point delta);
            public delegate void OnMouseUpHandler(object sender, Point position);
            public event OnMoveHandler Move;
            public event OnMouseUpHandler MouseUp;
            EmulatedTouchContact mContact;
        
            public void OnMove(Point delta)
            {
                if (null != Move)
                    Move(this, delta);
            }

            public void OnMouseUp(Point position)
            {
                if (null != MouseUp)
                    MouseUp(this, position);
            }

            public EmulatedTouchContact Contact
            {
                get { return mContact; }
                set { mContact = value; }
            }
        }

        /// <summary>
        /// mouseMode is the active mode and is only ever set to the idle, translate-one,
        /// translate-all, rotate or temporary-contact instance.
        /// </summary>
        TransformMode mouseMode, mTranslateOneMode, mTranslateAllMode, mIdleMode, mRotateMode, mTemporaryContactMode;

        public MultiMouseEmulateDevice(InputFrameworkBase framework)
            : base(framework)
        {
            // RootControl must be a Window at this point; all handlers below read mouse positions
            // relative to it.
            Window root = TableManager.RootControl as Window;            
            root.Loaded += new RoutedEventHandler(m_RootControl_Loaded);
            root.MouseDown += new MouseButtonEventHandler(m_RootControl_MouseDown);
            root.MouseMove += new MouseEventHandler(m_RootControl_MouseMove);
            root.MouseUp += new MouseButtonEventHandler(m_RootControl_MouseUp);
            root.MouseWheel += new MouseWheelEventHandler(m_RootControl_MouseWheel);            
            bEnabled = false;

            mTouchContacts = new List<TouchContact>();
            mIdleMode = new TransformMode();

            mTranslateOneMode = new TransformMode();
            mTranslateOneMode.Move += new TransformMode.OnMoveHandler(mTranslateOneMode_Move);
            
            mTranslateAllMode = new TransformMode();
            mTranslateAllMode.Move += new TransformMode.OnMoveHandler(mTranslateAllMode_Move);

            mRotateMode = new TransformMode();
            mRotateMode.Move += new TransformMode.OnMoveHandler(mRotateMode_Move);

            mTemporaryContactMode = new TransformMode();
            mTemporaryContactMode.Move += new TransformMode.OnMoveHandler(mTemporaryContactMode_Move);
            mTemporaryContactMode.MouseUp += new TransformMode.OnMouseUpHandler(mTemporaryContactMode_MouseUp);

            mouseMode = mIdleMode;

            mHoverOver = null;

            center = new Point();
        }

        /// <summary>
        /// Runs while mouseMode is still the temporary mode, because MouseUp calls OnMouseUp before
        /// resetting to idle; the contact created on the left press is lifted and the centroid is
        /// recomputed.
        /// </summary>
        void mTemporaryContactMode_MouseUp(object sender, Point position)
        {
            if (null != mouseMode.Contact)
            {
                RemoveContact(mouseMode.Contact);
                mouseMode.Contact = null;
                CalculateCenter();
            }
        }

        void mTemporaryContactMode_Move(object sender, Point delta)
        {
            if (null != mouseMode.Contact)
            {
                MoveTouchContact(mouseMode.Contact, delta);
                CalculateCenter();
            }
        }

        void mTranslateOneMode_Move(object sender, Point delta)
        {
            if (null != mouseMode.Contact)
            {
                MoveTouchContact(mouseMode.Contact, delta);
                CalculateCenter();
            }
        }

        void mRotateMode_Move(object sender, Point delta)
        {
            foreach (EmulatedTouchContact contact in mTouchContacts)
            {
                RotateContact(contact, delta);
            }
        }

        /// <summary>
        /// Rotates a contact about center by delta.X degrees, so each unit of horizontal mouse
        /// movement turns the contacts by one degree. Acos gives an angle in 0..π, and a negative Y
        /// offset maps it into π..2π: offset (0, -10) has length 10, and Acos(0) = π/2 becomes
        /// 3π/2. Contacts within 1 unit of the center are left in place.
        /// </summary>
        void RotateContact(EmulatedTouchContact contact, Point delta)
        {
            Point offset = contact.Position;
            offset.X -= center.X;
            offset.Y -= center.Y;
            double fLength = Math.Sqrt(offset.X * offset.X + offset.Y * offset.Y);
            if (fLength >= 1)
            {
                double angle = Math.Acos(offset.X / fLength);
                if (offset.Y < 0)
                {
                    angle = 2 * Math.PI - angle;
                }
                angle += Math.PI * delta.X / 180.0;

                Point newOffset = new Point();
                newOffset.X = Math.Cos(angle) * fLength;
                newOffset.Y = Math.Sin(angle) * fLength;

                newOffset.Offset(center.X, center.Y);
                contact.Position = newOffset;
                contact.State = TouchContactState.TouchContactMove;
                contact.TimeStampTicks = ContactTimeController.Instance.GetCurrentTime();
                RaiseTouchContactEvent(contact);
            }
        }

        void mTranslateAllMode_Move(object sender, Point delta)
        {
            foreach (EmulatedTouchContact contact in mTouchContacts)
            {
                MoveTouchContact(contact, delta);
            }
            // Translating every contact by delta moves their centroid by the same delta, so no
            // recount is needed.
            center.Offset(delta.X, delta.Y);
        }

        /// <summary>
        /// Shared by every mode that moves contacts: it shifts the position, marks the contact as
        /// moving with a fresh time stamp and raises the event.
        /// </summary>
        void MoveTouchContact(EmulatedTouchContact contact, Point delta)
        {
            contact.State = TouchContactState.TouchContactMove;
            Point newPosition = contact.Position;
            newPosition.Offset(delta.X, delta.Y);
            contact.Position = newPosition;
            contact.TimeStampTicks = ContactTimeController.Instance.GetCurrentTime();
            RaiseTouchContactEvent(contact);
        }

        private void m_RootControl_MouseWheel(object sender, MouseWheelEventArgs e)
        {            
            // Over a contact, the wheel changes its intensity by Delta / 60 in integer steps (a
            // notch of 120 adds 2), kept within 0 to 127.
            if (null != mHoverOver)
            {
                mHoverOver.Intensity += e.Delta / 60;
                mHoverOver.Intensity = Math.Min(mHoverOver.Intensity, kDefaultIntensity);
                mHoverOver.Intensity = Math.Max(mHoverOver.Intensity, 0.0);
            }
            else if (mTouchContacts.Count > 0)
            {
                // Otherwise all contacts scale about the centroid: one notch of 120 gives 1.01² =
                // 1.0201, so an offset of 100 becomes 102.01, and negative deltas shrink the
                // spread.
                double scale = Math.Pow(1.01, e.Delta / 60.0);
                foreach (TouchContact contact in mTouchContacts)
                {
                    Point offset = contact.Position;
                    offset.X -= center.X;
                    offset.Y -= center.Y;
                    offset.X *= scale;
                    offset.Y *= scale;
                    Point newOffset = center;
                    newOffset.Offset(offset.X, offset.Y);

                    contact.Position = newOffset;
                    contact.State = TouchContactState.TouchContactMove;
                    contact.TimeStampTicks = ContactTimeController.Instance.GetCurrentTime();
                    RaiseTouchContactEvent(contact);
                }
            }

        }

        private void m_RootControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Point position = e.GetPosition(TableManager.RootControl);
            // The mode's MouseUp handler runs before the switch to idle, so it can still reach the
            // mode's contact.
            mouseMode.OnMouseUp(position);
            mouseMode = mIdleMode;
        }

        private void m_RootControl_MouseMove(object sender, MouseEventArgs e)
        {
            Point position = e.GetPosition(TableManager.RootControl);
            // The hovered contact is refreshed on every move and decides what the wheel does.
            mHoverOver = FindContactAt(position);
            // The delta is measured from the last recorded mouse position, which then advances by
            // the same amount.
            Point delta = position;
            delta.X -= mLastPos.X;
            delta.Y -= mLastPos.Y;
            mouseMode.OnMove(delta);
            mLastPos.X += delta.X;
            mLastPos.Y += delta.Y;
        }

        private void m_RootControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            switch (e.ChangedButton)
            {
                case MouseButton.Right:
                    ToggleTouchContact(e);
                    break;
                case MouseButton.Left:
                    StartTransformingContacts(e);
                    break;
            }
        }

        void StartTransformingContacts(MouseButtonEventArgs e)
        {
            Point mousePos = e.GetPosition(TableManager.RootControl);
            EmulatedTouchContact contact = FindContactAt(mousePos);

            // Shift takes precedence over Ctrl. With neither held, a press on a contact drags that
            // contact, and a press on empty space creates a temporary contact that lasts until
            // mouse up.
            if (Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) || Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift))
            {
                mouseMode = mTranslateAllMode;
            }
            else if (Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) || Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl))
            {
                mouseMode = mRotateMode;
            }
            else
            {
                if (null != contact)
                {
                    mouseMode = mTranslateOneMode;
                }
                else
                {
                    mouseMode = mTemporaryContactMode;
                    contact = AddNewContact(mousePos);
                }
            }

            // The translate-all and rotate handlers never read the contact stored here.
            mouseMode.Contact = contact;
        }

        /// <summary>
        /// The centroid is the plain average of the contact positions: contacts at (0, 0) and (10,
        /// 20) give (5, 10).
        /// </summary>
        void CalculateCenter()
        {
            // Calculate the new center
            center = new Point(0.0, 0.0);
            foreach (TouchContact contact in mTouchContacts)
            {
                center.Offset(contact.Position.X, contact.Position.Y);
            }
            center.X /= mTouchContacts.Count;
            center.Y /= mTouchContacts.Count;
        }

        /// <summary>
        /// Right-click removes the first contact near the cursor or adds a new one there, then
        /// recomputes the centroid.
        /// </summary>
        void ToggleTouchContact(MouseButtonEventArgs e)
        {
            Point mousePos = e.GetPosition(TableManager.RootControl);
            EmulatedTouchContact contact = FindContactAt(mousePos);
            if (null != contact)
            {
                RemoveContact(contact);
            }
            else
            {
                contact = AddNewContact(mousePos);
            }
            CalculateCenter();
        }

        /// <summary>
        /// The contact leaves the list before its up event is raised, and its ID goes back to
        /// DeviceIDManager only after that event.
        /// </summary>
        void RemoveContact(EmulatedTouchContact contact)
        {
            contact.State = TouchContactState.TouchContactUp;
            contact.TimeStampTicks = ContactTimeController.Instance.GetCurrentTime();
            mTouchContacts.Remove(contact);
            RaiseTouchContactEvent(contact);
            DeviceIDManager.Instance.DeleteID(contact.ID);            
        }

        /// <summary>
        /// New contacts get an ID from DeviceIDManager plus the default intensity and size, and
        /// join the list before their down event is raised; the two zero-length moves below follow
        /// as move events at the same position.
        /// </summary>
        EmulatedTouchContact AddNewContact(Point position)
        {
            EmulatedTouchContact contact = new EmulatedTouchContact(this, DeviceIDManager.Instance.AssignID());
            contact.Intensity = kDefaultIntensity;
            contact.Size = kDefaultTouchSize;
            contact.AxisAlignedSize = contact.Size;
            contact.State = TouchContactState.TouchContactDown;
            contact.Position = position;
            contact.TimeStampTicks = ContactTimeController.Instance.GetCurrentTime();
            mTouchContacts.Add(contact);
            RaiseTouchContactEvent(contact);

            // Alleviates the problem where newly-created touch contacts are not updated propoerly...
            MoveTouchContact(contact, new Point(0.0, 0.0));
            MoveTouchContact(contact, new Point(0.0, 0.0));

            return contact;
        }

        /// <summary>
        /// Returns the first contact in list order whose IsCloseTo accepts the point, or null if
        /// none does.
        /// </summary>
        EmulatedTouchContact FindContactAt(Point point)
        {
            foreach (EmulatedTouchContact contact in mTouchContacts)
            {
                if (contact.IsCloseTo(point))
                {
                    return contact;
                }
            }
            return null;
        }

        
        #region Public Properties

        public override ReadOnlyCollection<TouchContact> TouchContacts
        {
            // Callers get a read-only view over the live list rather than a copy.
            get { return mTouchContacts.AsReadOnly(); }
        }

        public override bool IsInitialized
        {
            get { return true; }
        }

        public override bool IsEnabled
        {
            get
            {
                return bEnabled;
            }
            set
            {
                bEnabled = value;
            }
        }

        public override bool RotateCursors
        {
            get
            {
                return mbRotateCursors;
            }
            set
            {
                mbRotateCursors = value;
            }
        }

        public override int MaxTouchCount
        {
            // Reports 999 as the limit; nothing in this class caps how many contacts can be added.
            get { return 999; }
        }

        #endregion

        #region Handlers

        private void m_RootControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Captures the mouse on the root window once it has loaded, so moves and releases keep
            // reaching these handlers.
            TableManager.RootControl.CaptureMouse();
        }

        # endregion

        bool mbRotateCursors;
        Point mLastPos;
        TouchContact mHoverOver;
    }
}
