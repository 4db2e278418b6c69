namespace mivaVel.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    using mivaVel.Extensions;

    /// <summary>
    /// Two-state button. One constructor supplies background images, the other texts; the pair not
    /// supplied stays null and is skipped on every state change, so that appearance is left
    /// untouched.
    /// </summary>
    public class ToggleTouchButton : TouchButton
    {
        #region Members
        private bool isOn;
        /// <summary>
        /// text for "on" state
        /// </summary>
        private string mTextOn;
        /// <summary>
        /// text for "off" state
        /// </summary>
        private string mTextOff;
        protected System.Windows.Media.Brush mBGOffBrush;
        protected System.Windows.Media.Brush mBGOnBrush;
        #endregion

        #region Constructors
        public ToggleTouchButton(
            byte[] bgOff,
            byte[] bgOn)
            : base()
        {
            //Default to the 'off' state
            this.isOn = false;

            // Instantiate each state's Background.
            this.mBGOffBrush = Extensions.BrushFromBitmap(bgOff);
            this.mBGOnBrush = Extensions.BrushFromBitmap(bgOn);
            
            //Set Background to 'off' state
            this.Background = mBGOffBrush;
        }

        public ToggleTouchButton(
            string textOff,
            string textOn)
            : base()
        {
            //Default to the 'off' state
            this.isOn = false;

            // Instantiate each state's text.
            this.mTextOff = textOff;
            this.mTextOn = textOn;
            
            //Set text to 'off' state
            this.Content = mTextOff;
        }
        #endregion

        #region Overrides
        #region Events
        protected override void OnClick()
        {
            // Toggle the 'isOn' property, then fire the event
            this.isOn = !this.isOn;
            // State is flipped before the handlers run, so they read the new IsOn; background and
            // text change only after they return.
            base.OnClick();

            if (this.isOn)
            {
                if (this.mBGOnBrush != null) { this.Background = this.mBGOnBrush; }
                // A null or empty text leaves the current Content in place.
                if (!String.IsNullOrEmpty(this.mTextOn)) { this.Content = this.mTextOn; }
            }
            else
            {
                if (this.mBGOffBrush != null) { this.Background = this.mBGOffBrush; }
                if (!String.IsNullOrEmpty(this.mTextOff)) { this.Content = this.mTextOff; }
            }
        }
        #endregion
        #endregion

        #region Properties
        /// <summary>
        /// Current state of the ToggleButton
        /// </summary>
        public bool IsOn
        {
            get { return this.isOn; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Resets button to its initial state
        /// </summary>
        public void Reset()
        {
            // Returns to the off state without raising Click.
            this.isOn = false;
            if (this.mBGOffBrush != null) { this.Background = this.mBGOffBrush; }
            if (!String.IsNullOrEmpty(this.mTextOff)) { this.Content = this.mTextOff; }
        }
        #endregion
    }
}
