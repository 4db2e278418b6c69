using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using mivaVel.Input;

namespace mivaVel.Controls
{
    public class TouchButton:Button
    {
        private bool bAutoRepeat;
        private DispatcherTimer repeatTimer;
        private DispatcherTimer startRepeatTimer;
        
        public TouchButton():base()
        {
            // Touch contacts are handled here in addition to Button's own mouse input.
            TouchInputManager.AddTouchContactDownHandler(this, TouchButton_TouchContactDown);
            TouchInputManager.AddTouchContactUpHandler(this, TouchButton_TouchContactUp);
            
            repeatTimer = new DispatcherTimer();
            // After a 0.5 s hold the button clicks every 50 ms, about 20 times a second.
            repeatTimer.Interval = TimeSpan.FromSeconds(0.05);
            repeatTimer.Tick += repeatTimer_Tick;

            startRepeatTimer = new DispatcherTimer();
            startRepeatTimer.Interval = TimeSpan.FromSeconds(.5);
            startRepeatTimer.Tick += startRepeatTimer_Tick;
            
            // Auto-repeat is off by default, so a press yields one click on release.
            AutoRepeat = false;
        }
        
        #region Timer Methods
        private void startRepeatTimer_Tick(object sender, EventArgs e)
        {
            // Stopped so the delay applies only once per press.
            startRepeatTimer.Stop();
            repeatTimer.Start();
        }

        /// <summary>
        /// Timer handler for repeating a click
        /// </summary>
    	private void repeatTimer_Tick(object sender, EventArgs e)
    	{
    		// A repeat timer still running after release adds no clicks, because IsPressed is then
    		// false.
    		if(IsPressed)
    		{
    			OnClick();
    		}
    	}
        #endregion
        
        /// <summary>
        /// Handler for a touch contact down within this element
        /// Captures the contact and makes the button appear pressed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TouchButton_TouchContactDown(object sender, TouchContactEventArgs e)
		{
			// Capture sends the matching up event to this button even if the finger has moved off
			// it.
			e.TouchContact.Capture(this);
			IsPressed = true;
			if(AutoRepeat)
			{
			    startRepeatTimer.Start();
			}
		}
		
		/// <summary>
		/// Handler for a captured touch contact up
		/// </summary>
		/// <param name="sender"></param>
        /// <param name="e"></param>
		private void TouchButton_TouchContactUp(object sender, TouchContactEventArgs e)
		{// Only want to perform if this was the control that captured!
			if(e.TouchContact.CapturedElement == this)
			{
				IsPressed = false;
				// A click is raised on every release, including after auto-repeat clicks and when
				// released outside the button.
				OnClick();
				e.TouchContact.Release();
				// Timers are stopped here only while AutoRepeat is true. Switching it off stops
				// them at once, so no repeat carries into a later press.
				if(AutoRepeat)
				{
				    startRepeatTimer.Stop();
                    repeatTimer.Stop();
				}
			}
		}
		
		#region Properties
		/// <summary>
		/// True if the button should keep clicking while it is held down
		/// </summary>
		public bool AutoRepeat
		{
			get
			{
                return this.bAutoRepeat;
			}
			set
			{
                this.bAutoRepeat = value;
                if (!value)
                {
                    startRepeatTimer.Stop();
                    repeatTimer.Stop();
                }
			}
		}
		#endregion
    }
}
