using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Threading;
using mivaVel.Input;

namespace mivaVel.Legacy
{
	/// <summary>
	/// MPDocumentCameraButton provides an appropriate action when clicked.
	/// Whatever class listens to the ButtonClick event needs to provide the action
	/// </summary>
	public class MPDocumentCameraButton:MultiClickButton
	{
		#region Delegates and Event Methods
		/// <summary>
		/// The handler is invoked when the ButtonClick event is called
		/// </summary>
		private MPDocumentCameraButtonClickHandler m_ButtonClick;
		/// <summary>
		/// The add and remove accessors swap the handler field with Interlocked.CompareExchange, so
		/// subscribers on different threads cannot overwrite each other's change.
		/// </summary>
		public event MPDocumentCameraButtonClickHandler ButtonClick
		{
			add
			{
				// this code makes sure to add events synchronously so that no delegates are possibly overwritten
                MPDocumentCameraButtonClickHandler original;
                MPDocumentCameraButtonClickHandler combination;
                // Delegate.Combine returns a new delegate and never alters the one read. If
                // another thread changed m_ButtonClick between the read and the exchange, the exchange fails
                // and the loop retries with the fresh value.
                do
                {
                    original = m_ButtonClick;
                    combination = (MPDocumentCameraButtonClickHandler)Delegate.Combine(original, value);
                }
                while (original != Interlocked.CompareExchange(ref m_ButtonClick, combination, original));
			}
			remove
			{
				// make sure to remove events synchronously as well
                MPDocumentCameraButtonClickHandler original;
                MPDocumentCameraButtonClickHandler combination;
                do
                {
                    original = m_ButtonClick;
                    // Removing a handler that is not subscribed leaves the list unchanged.
                    // Removing the last one sets m_ButtonClick to null.
                    combination = (MPDocumentCameraButtonClickHandler)Delegate.Remove(original, value);
                }
                while (original != Interlocked.CompareExchange(ref m_ButtonClick, combination, original));
			}
		}
		#endregion
		public MPDocumentCameraButton(double parentWidth, double parentHeight):base()
		{
			DestinationAngle = 180;
			Initialize();
			// Places the button in the parent's bottom-right corner. A parent of 1024x768 and a
			// 100x100 button gives (924, 668). Width and Height must have values by now, since an
			// unset WPF Width is NaN.
			myPosition.X = parentWidth - this.Width;
			myPosition.Y = parentHeight - this.Height;
			ImageRotation.Angle = 0;
			this.Visibility = Visibility.Visible;
			IsSingleTouch = true;
			
			MultiClickComplete += new EventHandler(MPDocumentCameraButton_Click);
			
			Loaded += new RoutedEventHandler(MPDocumentCameraButton_Loaded);
		}
		
		private void MPDocumentCameraButton_Loaded(object sender, RoutedEventArgs e)
		{
			ButtonImage.Source = new BitmapImage(new Uri("pack://application:,,,/Images/doc_cam_btn.png"));
		}
		
		/// <summary>
		/// Handler for the MultiClickComplete event
		/// calls our generic handler to invoke the more specific delegate which is the event
		/// </summary>
		/// <param name="sender"></param>
        /// <param name="e"></param>
		private void MPDocumentCameraButton_Click(object sender, EventArgs e)
		{
			// Copy the field first so that a concurrent unsubscribe cannot null it between the
			// check and the call.
			MPDocumentCameraButtonClickHandler handler = m_ButtonClick;
			if (handler != null)
				handler.Invoke(this);
		}
		
		public void Show()
		{
			// Used as both the delay and the length, so the slide starts after 30 ms and runs for
			// 30 ms.
			int animateTime = 30;
			DestinationAngle = 180;
			
			DoubleAnimation myDoubleAnimationX = new DoubleAnimation();
			myDoubleAnimationX.From = myPosition.X + Width;
			// Slides the button in from one full size right and down, from (1024, 768) to (924, 668)
			// in the example above. FillBehavior.Stop returns the transform to its base value, the
			// end point, when the animation ends.
			myDoubleAnimationX.To = myPosition.X;
			myDoubleAnimationX.BeginTime = TimeSpan.FromMilliseconds(animateTime);
			myDoubleAnimationX.Duration = TimeSpan.FromMilliseconds(animateTime);
			myDoubleAnimationX.FillBehavior = FillBehavior.Stop;
			// The acceleration and deceleration ratios must sum to at most 1, or WPF throws.
			myDoubleAnimationX.AccelerationRatio = 0.1;
			myDoubleAnimationX.DecelerationRatio = 0.9;
			
			myPosition.BeginAnimation(TranslateTransform.XProperty, myDoubleAnimationX);
			
			DoubleAnimation myDoubleAnimationY = new DoubleAnimation();
			myDoubleAnimationY.From = myPosition.Y + Height;
			myDoubleAnimationY.To = myPosition.Y;
			myDoubleAnimationY.BeginTime = TimeSpan.FromMilliseconds(animateTime);
			myDoubleAnimationY.Duration = TimeSpan.FromMilliseconds(animateTime);
			myDoubleAnimationY.FillBehavior = FillBehavior.Stop;
			myDoubleAnimationY.AccelerationRatio = 0.1;
			myDoubleAnimationY.DecelerationRatio = 0.9;
			// Only the Y animation reports completion. It shares the X timing, so both finish
			// together.
			myDoubleAnimationY.Completed += new EventHandler(MoveShow_Complete);
			
			myPosition.BeginAnimation(TranslateTransform.YProperty, myDoubleAnimationY);
		}
		
		private void MoveShow_Complete(object sender, EventArgs e)
		{
			this.Visibility = Visibility.Visible;
		}
	}
}
