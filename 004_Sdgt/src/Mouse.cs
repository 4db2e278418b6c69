using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;

#pragma warning disable 0618

namespace Sdgt
{
    /// <summary>
    /// An sdg mouse class, this class handles all mouse movements and fires events specific to this mouse
    /// </summary>
    [Description("An sdg mouse class, this class handles all mouse movements and fires events specific to this mouse")]
    [DefaultEvent("MouseMove")]
    public partial class Mouse
    {
        internal Mouse.MouseImpl impl;
        /// <summary>
        /// Public wrapper for one pointer. Each instance owns a MouseImpl window, created here and
        /// shown at once.
        /// </summary>
        public Mouse(IntPtr value, int x, int y)
        {
            //initialize a new moues implementation
            impl = new MouseImpl(value, x, y);
        }

        public Mouse(int x, int y)
        {
            //initialize a new moues implementation
            impl = new MouseImpl(IntPtr.Zero, x, y);
        }

        #region cursor image properties 
        /// <summary>
        /// Get or sets the Hotspot of the cursor.  The hotspot is the focal area of a cursor
        /// </summary>
        [Description("Get or sets the Hotspot of the cursor.  The hotspot is the focal area of a cursor")]
        public Point Hotspot
        {
            set
            {
                impl.myHotspot = value;
            }
            get
            {
                return impl.myHotspot;
            }
        }


        /// <summary>
        /// Gets or sets the rotation of the cursor image.  This does not affect the movement of the cursor
        /// </summary>
        [Description("Gets or sets the rotation of the cursor image.  This does not affect the movement of the cursor")]
        public int RotateCursorImageOnly
        {
            get
            {
                return impl.RotateCursorImageOnly;
            }
            set
            {
                impl.RotateCursorImageOnly = value;
            }
        }



        /// <summary>
        /// Gets or sets both the rotation of the cursor image and the rotation of the movement of the cursor.  For table top displays
        /// </summary>
        [Description("Gets or sets both the rotation of the cursor image and the rotation of the movement of the cursor.  For table top displays")]
        public int DegreeRotation
        {
            get
            {
                return impl.DegreeRotation;
            }
            set
            {
                impl.DegreeRotation = value;

            }
        }

        /// <summary>
        /// Gets or sets the visible property of the Mouse.  This is useful if you just want Mouse Events but you don't want to draw the Mouse on the screen
        /// </summary>
        [Description("Gets or sets the visible property of the Mouse.  This is useful if you just want Mouse Events but you don't want to draw the Mouse on the screen")]
        public bool Visible
        {
            get
            {
                return impl.m_fVisible;
            }
            set
            {
                impl.m_fVisible = value;
                impl.Visible = value;
            }
        }
        #endregion

        #region General functions
        /// <summary>
        /// Gets or sets the cursor image.  You can use one of the default System.Windows.Forms.Cursors
        /// </summary>
        [Description("Gets or sets the cursor image.  You can use one of the default System.Windows.Forms.Cursors")]
        public Cursor Cursor
        {
            set
            {
                impl.myCursor = value;
            }
            get
            {

                return impl.myCursor;
            }
        }

        /// <summary>
        /// Gets or sets the absolute X screen position of the current Mouse
        /// </summary>
        [Description("Gets or sets the absolute X screen position of the current Mouse")]
        public int Xabs
        {
            // Converts an absolute screen X into the coordinate system of RelativeTo before
            // calling X. With no RelativeTo, absolute and relative are the same.
            set
            {
                int newValue = value;
                // Xabs checks RelativeTo while Yabs below checks m_RelativeControl; both read the
                // same field.
                if (null != impl.RelativeTo)
                    newValue -= impl.myClientRect.Left;
                X = newValue;
            }
            get
            {
                // Inverse of the setter: adds the client-area offset back to get screen
                // coordinates.
                int retVal = X;
                if (null != impl.RelativeTo)
                    retVal += impl.myClientRect.Left;
                return retVal;
            }
        }

        /// <summary>
        /// Gets or sets the absolute Y screen position of the current Mouse
        /// </summary>
        [Description("Gets or sets the absolute Y screen position of the current Mouse")]
        public int Yabs
        {
            set
            {
                int newValue = value;
                if (null != impl.m_RelativeControl)
                    newValue -= impl.myClientRect.Top;
                Y = newValue;
            }
            get
            {
                int retVal = Y;
                if (null != impl.RelativeTo)
                    retVal += impl.myClientRect.Top;
                return retVal;

            }
        }

        /// <summary>
        /// Gets or sets the absolute screen position of the current Mouse
        /// </summary>
        [Description("Gets or sets the absolute screen position of the current Mouse")]
        public Point LocationAbs
        {
            set
            {
                // X and Y are applied one after another, so each axis is bounds-checked on its
                // own.
                Xabs = value.X;
                Yabs = value.Y;
            }
            get
            {
                return new Point(Xabs, Yabs);
            }
        }

        /// <summary>
        /// Gets or sets the X position of the cursor relative to the specified control
        /// </summary>
        [Description("Gets or sets the X position of the cursor relative to the specified control")]
        public int X
        {
            // Turns a tip position relative to the control into a window corner: subtract the
            // hotspot and rotation shift, then add the control's screen offset.
            set
            {
                // Example: value 100, hotspot X 5 and shift 0 with no RelativeTo give a window X
                // of 95.
                int x = value - impl.myHotspot.X - impl.myTranslation.X;
                if (null != impl.RelativeTo)
                    x += impl.myClientRect.Left;

                // Rotation is never 0 through DegreeRotation, which maps 0 to 360, so this branch
                // never runs from that setter.
                if (impl.DegreeRotation == 0)
                    x += impl.myHotspot.X;
                impl.X = x;
            }
            get
            {
                double rotatedHotspotX;
                // The getter rotates the hotspot while the setter subtracts it unrotated, so at
                // non-zero angles setting and then reading X may not give the same value back.
                rotatedHotspotX = impl.myHotspot.X * impl.m_dRotationMatrix[0] + impl.myHotspot.Y * impl.m_dRotationMatrix[2];
                int retval = impl.X + (int)rotatedHotspotX + impl.myTranslation.X;
                if (null != impl.RelativeTo)
                    retval -= impl.myClientRect.Left;
                if (impl.DegreeRotation == 0)
                    retval -= impl.myHotspot.X;

                return retval;
            }
        }

        /// <summary>
        /// Gets or sets the Y position of the cursor relative to the specified control
        /// </summary>
        [Description("Gets or sets the Y position of the cursor relative to the specified control")]
        public int Y
        {
            set
            {
                // Unlike X, Y has no zero-rotation branch.
                int y = value - impl.myHotspot.Y - impl.myTranslation.Y;
                if (null != impl.RelativeTo)
                    y += impl.myClientRect.Top;

                impl.Y = y;
            }
            get
            {
                double rotatedHotspotY;
                rotatedHotspotY = impl.myHotspot.X * impl.m_dRotationMatrix[1] + impl.myHotspot.Y * impl.m_dRotationMatrix[3];
                int retval = impl.Y + (int)rotatedHotspotY + impl.myTranslation.Y;
                if (null != impl.m_RelativeControl)
                    retval -= impl.myClientRect.Top;

                return retval;
            }
        }

        /// <summary>
        /// Gets or sets the position of the cursor relative to the specified control
        /// </summary>
        [Description("Gets or sets the position of the cursor relative to the specified control")]
        public Point Location
        {
            set
            {
                // Each axis goes through its own setter and bounds check, so a point outside the
                // screen can be applied to one axis only.
                X = value.X;
                Y = value.Y;
            }
            get
            {
                return new Point(X, Y);
            }
        }
        #endregion

        #region Render Properties
        /// <summary>
        /// Gets or sets the control that all of the X, Y and Location coordinates are relative to
        /// </summary>
        [Description("Gets or sets the control that all of the X, Y and Location coordinates are relative to")]
        public Control RelativeTo
        {
            // Moves the Resize subscription from the old control to the new one, so only one
            // handler is ever attached. Setting null drops the relative mode, but the last client
            // rect is kept.
            set
            {
                if (null != impl.RelativeTo)
                    impl.RelativeTo.Resize -= RelativeFormResized;
                impl.RelativeTo = value;
                if (null != impl.RelativeTo)
                {
                    impl.RelativeTo.Resize += RelativeFormResized;
                    // Caches the control's client origin in screen coordinates. The cache is
                    // refreshed on Resize only, so moving the control without resizing it leaves a
                    // stale origin.
                    Point clientOrigin = value.PointToScreen(new Point(0, 0));
                    impl.myClientRect = new Rectangle(clientOrigin, value.Size);
                }

            }
            get
            {
                return impl.RelativeTo;
            }
        }
        private void RelativeFormResized(object sender, EventArgs e)
        {
            // Recomputes the cached screen rectangle whenever the control is resized.
            Point clientOrigin = impl.RelativeTo.PointToScreen(new Point(0, 0));
            impl.myClientRect = new Rectangle(clientOrigin, impl.RelativeTo.Size);
        }
        /// <summary>
        /// Gets or sets the cursor caption.  The Default text location is the bottom left of the screen
        /// </summary>
        [Description("Gets or sets the cursor caption.  The Default text location is the bottom left of the screen")]
        public string Text
        {
            set
            {
                impl.myText = value;
            }
            get
            {
                return impl.myText;
            }
        }
        /// <summary>
        /// Gets or sets the cursor caption string format.  The default format is to draw all text in a left to right fashion moving right from TextLocation
        /// </summary>
        [Description("Gets or sets the cursor caption string format.  The default format is to draw all text in a left to right fashion moving right from TextLocation")]
        public StringFormat TextFormat
        {
            // Setting a format here is overwritten by the next TextCardinalPosition assignment. A
            // null value would make the next measure or draw fail.
            set
            {
                impl.m_TextFormat = value;
                impl.ResizeWindow();
                impl.Refresh();
            }
            get
            {
                return impl.m_TextFormat;
            }
        }
        /// <summary>
        /// Gets or sets the cursor caption brush.  This is useful for changing the colour of the text
        /// </summary>
        [Description("Gets or sets the cursor caption brush.  This is useful for changing the colour of the text")]
        public SolidBrush TextBrush
        {
            set
            {
                impl.m_Brush = value;
                // The brush changes only colour, but the window is still resized and repainted.
                impl.ResizeWindow();
                impl.Refresh();
            }
            get
            {
                return impl.m_Brush;
            }
        }
        /// <summary>
        /// Gets or sets the starting location of the text caption for this cursor.
        /// </summary>
        [Description("Gets or sets the starting location of the text caption for this cursor.")]
        public Point TextLocation
        {
            set
            {
                impl.m_TextLocation = value;
                impl.ResizeWindow();
                impl.Refresh();
            }
            get
            {
                return impl.m_TextLocation;
            }
        }
        /// <summary>
        /// Gets or sets the font of the text caption for this cursor.
        /// </summary>
        [Description("Gets or sets the font of the text caption for this cursor.")]
        public Font TextFont
        {
            set
            {
                impl.m_Font = value;
                impl.ResizeWindow();
                impl.Refresh();
            }
            get
            {
                return impl.m_Font;
            }
        }
        /// <summary>
        /// Gets or sets the position of the text caption based upon the Cardinal Direction enumeration.  Normal returns a value dead center of the cursor.
        /// </summary>
        [Description("Gets or sets the position of the text caption based upon the Cardinal Direction enumeration.  Normal returns a value dead center of the cursor.")]
        public CardinalDirections TextCardinalPosition
        {
            set
            {
                impl.myTextCardinalPosition = value;
            }
            get
            {
                return impl.myTextCardinalPosition;
            }
        }
        /// <summary>
        /// Gets or sets the opacity of the cursor.  A value of 1.0 represents full opacity and 0.0 represents completely transparent
        /// </summary>
        [Description("Gets or sets the opacity of the cursor.  A value of 1.0 represents full opacity and 0.0 represents completely transparent")]
        public double Opacity
        {
            set
            {
                // Applies to the whole window, caption included.
                impl.Opacity = value;
            }
            get
            {
                return impl.Opacity;
            }
        }

        #endregion

        #region Buttons
        /// <summary>
        /// Indexes outside 0-5 are silently ignored. Index 5 is stored but not reported by Button.
        /// </summary>
        internal void setButtonState(int index, bool value)
        {
            if (index < 0 || index > 5)
                return;
            impl.m_fButtonState[index] = value;
        }
        /// <summary>
        /// Gets an enumeration of all the mouse buttons currently pressed down
        /// </summary>
        [Description("Gets an enumeration of all the mouse buttons currently pressed down")]
        public MouseButtons Button
        {
            get
            {
                return impl.Button;
            }
        }
        #endregion

        #region Mouse Focus
        /// <summary>
        /// Gets or sets the current SDG widget that this mouse is focused on
        /// </summary>
        [Description("Gets or sets the current SDG widget that this mouse is focused on")]
        public ISdgMouseWidget Focus
        {
            set
            {
                impl.m_Widget = value;
            }
            get
            {
                return impl.m_Widget;
            }
        }

        /// <summary>
        /// Gets or sets the current Control that this mouse is focused on
        /// </summary>
        [Description("Gets or sets the current Control that this mouse is focused on")]
        public Control ControlFocus
        {
            set
            {
                impl.m_Control = value;
            }
            get
            {
                return impl.m_Control;
            }
        }
        internal int MouseButtonsOnWidget
        {
            get
            {
                return impl.m_MouseButtonsOnWidget;
            }
            set
            {
                impl.m_MouseButtonsOnWidget = value;
            }
        }
        #endregion

        #region Java-like MouseEvents


        private SdgMouseEventHandler MouseMoveMessage;

        /// <summary>
        /// Event fired when any mouse event occurs
        /// </summary>
        [Description("Event fired when any mouse event occurs")]
        public event SdgMouseEventHandler MouseMove
        {
            // Synchronized accessors lock on this instance, so handlers can be added and removed
            // from several threads.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                MouseMoveMessage += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                MouseMoveMessage -= value;
            }
        }

        private SdgMouseEventHandler MouseDownMessage;

        /// <summary>
        /// Event fired when any mouse button has been pressed
        /// </summary>
        [Description("Event fired when any mouse button has been pressed")]
        public event SdgMouseEventHandler MouseDown
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                MouseDownMessage += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                MouseDownMessage -= value;
            }
        }

        private SdgMouseEventHandler MouseUpMessage;

        /// <summary>
        /// Event fired when any mouse button has been released
        /// </summary>
        [Description("Event fired when any mouse button has been released")]
        public event SdgMouseEventHandler MouseUp
        {

            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                MouseUpMessage += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                MouseUpMessage -= value;
            }
        }

        private SdgMouseEventHandler MouseWheelMessage;


        /// <summary>
        /// Event fired when the mouse wheel has been moved
        /// </summary>
        [Description("Event fired when the mouse wheel has been moved")]
        public event SdgMouseEventHandler MouseWheel
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                MouseWheelMessage += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                MouseWheelMessage -= value;
            }
        }

        /// <summary>
        /// Raise methods read the delegate field without locking. A handler removed on another
        /// thread between the null check and the call could in theory still be invoked or leave
        /// null.
        /// </summary>
        internal void OnMouseMove(SdgMouseEventArgs e)
        {

            if (MouseMoveMessage != null)
                MouseMoveMessage(this, e);
        }
        internal void OnMouseDown(SdgMouseEventArgs e)
        {
            if (MouseDownMessage != null)
                MouseDownMessage(this, e);
        }
        internal void OnMouseUp(SdgMouseEventArgs e)
        {
            if (MouseUpMessage != null)
                MouseUpMessage(this, e);
        }
        internal void OnMouseWheel(SdgMouseEventArgs e)
        {
            if (MouseWheelMessage != null)
                MouseWheelMessage(this, e);
        }
        #endregion

        #region Mouse Collection
        /// <summary>
        /// A class which inherits from ReadOnlyCollection Base and represents a collection of mice
        /// </summary>
        [Description("A class which inherits from ReadOnlyCollection Base and represents a collection of mice")]
        public class MouseCollection : ReadOnlyCollectionBase
        {
            /// <summary>
            /// Gets or sets the mouse class specified by the index parameter
            /// </summary>
            [Description("Gets or sets the mouse class specified by the index parameter")]
            public Mouse this[int index]
            {
                get
                {
                    return (Mouse)InnerList[index];
                }
                set
                {
                    // Only index == Count appends. Any larger index throws from InnerList.
                    if (index == InnerList.Count)
                        InnerList.Add(value);
                    else
                        InnerList[index] = value;
                }
            }
            /// <summary>
            /// Copies the items into its own list, so later changes to the source list are not
            /// reflected. Items are not type-checked here; a non-Mouse fails only when it is read
            /// back.
            /// </summary>
            public MouseCollection(ArrayList value)
            {
                foreach (object item in value)
                    InnerList.Add(item);
            }
        }
        #endregion
    }
}
