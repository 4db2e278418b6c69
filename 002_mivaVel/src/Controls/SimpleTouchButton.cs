namespace mivaVel.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media;
    using System.Windows.Media.Media3D;
    using System.Windows.Shapes;
    using System.Windows.Interactivity;

    using mivaVel.Input;

    /// <summary>
    /// Represents a touch button when there isn't something else already designed
    /// Consists of a canvas with a transparent rectangle on top (to capture touch) and a clickhandler event
    /// </summary>
    public class SimpleTouchButton : Canvas
    {
        #region event delegate
        public delegate void ClickHandler(object sender, EventArgs e);
        #endregion

        #region private members
        /// <summary>
        /// Event for click
        /// </summary>
        private ClickHandler clickHandler;
        private System.Windows.Shapes.Rectangle pressedShape;
        private static System.Windows.Media.Brush pressedBrush;
        #endregion

        #region public event declarations
        public event ClickHandler Click
        {
            add { clickHandler += value; }
            remove { clickHandler -= value; }
        }
        #endregion

        /// <summary>
        /// Default constructor for touch button class
        /// </summary>
        public SimpleTouchButton()
            : base()
        {
            if (null == SimpleTouchButton.pressedBrush)
            {
                // One half-transparent grey brush (alpha 128 of 255) is created by the first
                // instance and shared by every button after it.
                pressedBrush = new SolidColorBrush(Color.FromArgb(128, 192, 192, 192));
            }

            this.pressedShape = new Rectangle();
            this.pressedShape.Fill = pressedBrush;
            TouchInputManager.AddTouchContactDownHandler(this, TouchContactDown);
            TouchInputManager.AddTouchContactUpHandler(this, TouchContactUp);
        }

        /// <summary>
        /// Handles the touch contact down event
        /// </summary>
        /// <param name="sender">object that sent the event</param>
        /// <param name="e">contains the touch contact infoformation</param>
        private void TouchContactDown(object sender, mivaVel.Input.TouchContactEventArgs e)
        {
            // Capturing the contact makes its up event reach this button even if the finger slides
            // off it, so the overlay can be removed.
            e.TouchContact.Capture(this);

            // A second finger finds the overlay already shown.
            if (!this.Children.Contains(this.pressedShape))
                this.Children.Add(this.pressedShape);

            // The overlay covers the whole button from its top-left corner, sized at the moment of
            // the press.
            this.pressedShape.Width = this.Width;
            this.pressedShape.Height = this.Height;
            Canvas.SetLeft(this.pressedShape, 0);
            Canvas.SetTop(this.pressedShape, 0);
        }

        /// <summary>
        /// Handles the touch contact up event
        /// </summary>
        /// <param name="sender">object that sent the event</param>
        /// <param name="e">contains the touch contact infoformation</param>
        private void TouchContactUp(object sender, mivaVel.Input.TouchContactEventArgs e)
        {
            // Only a contact captured by this button counts as a click; a contact that went down
            // elsewhere and lifts here is ignored.
            if (e.TouchContact.CapturedElement == this)
            {
                this.Children.Remove(this.pressedShape);
                // Button has been clicked
                OnClick();
                // Released only after the Click handlers have run, so the contact stays captured
                // while they execute.
                e.TouchContact.Release();
            }
        }

        /// <summary>
        /// Click handler
        /// </summary>
        protected void OnClick()
        {
            // With no subscribers nothing is raised.
            if (clickHandler != null) clickHandler(this, new EventArgs());
        }

        #region private methods
        /// <summary>
        /// Setting the size through these keeps the press overlay matching the button; being
        /// private, they replace the base properties only inside this class.
        /// </summary>
        private double Width { get { return base.Width; } set { this.pressedShape.Width = value; base.Width = value; } }
        private double Height { get { return base.Height; } set { this.pressedShape.Height = value; base.Height = value; } }
        #endregion
    }
}
