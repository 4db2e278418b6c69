using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Interactivity;

using mivaVel.Input;

namespace mivaVel.Behaviors
{
	/// <summary>
	/// Behavior to allow InteractiveFrameworkElement to be only slightly stay within its parent, similar to Zune
	/// </summary>
	public class StayInboundsBehavior : Behavior<InteractiveFrameworkElement>
	{
		/// <summary>
		/// The animation speeds up over its first 10% and slows down over its last 90%.
		/// </summary>
		private const double AccelerationRatio = 0.1;
		private const double DecelerationRatio = 0.9;
		/// <summary>
		/// The center is pulled this far inside the parent edge, not just back onto it.
		/// </summary>
		private const double BoundaryOffset = 20;
		private const double AnimationDuration = 200;

		#region Private
		private FrameworkElement m_element;
		private Dictionary<int, TouchContact> m_capturedTouchContacts;

		#endregion	//Private

		#region override
		protected override void OnAttached()
		{
			base.OnAttached();
			m_element = AssociatedObject.FrameworkElement;
			m_capturedTouchContacts = AssociatedObject.CapturedTouchContacts;

			AssociatedObject.InteractiveTransformAnimated += new EventHandler(InteractiveFrameworkElement_InteractiveTransformAnimated);
			TouchInputManager.AddTouchContactUpHandler(m_element, FrameworkElement_TouchContactUp);
		}
		protected override void OnDetaching()
		{
			base.OnDetaching();
			AssociatedObject.InteractiveTransformAnimated -= new EventHandler(InteractiveFrameworkElement_InteractiveTransformAnimated);
			TouchInputManager.RemoveTouchContactUpHandler(m_element, FrameworkElement_TouchContactUp);
		}
		#endregion	//Override


		#region Private methods

		/// <summary>
		/// Called when animation done, need to to it again to make sure we're inbound
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void InteractiveFrameworkElement_InteractiveTransformAnimated(object sender, EventArgs e)
		{
			// Bounds are rechecked only once the animation has finished, so a running animation is
			// not restarted.
			if (!AssociatedObject.IsAnimating)
			{
				EnforceBounds();
			}
		}

		private void FrameworkElement_TouchContactUp(object sender, TouchContactEventArgs e)
		{
			// if we're in multi touch
			if (m_capturedTouchContacts.Count > 1)
			{
				// Other contacts are still down, so the element is still being handled and is left
				// where it is.
				return;
			}

			if (!AssociatedObject.IsAnimating)
			{
				EnforceBounds();
			}
		}

		/// <summary>
		/// This will make the element a little bit stay within it's parent, if the element is out of it's parent bound
		/// else, it will do nothing.
		/// </summary>
		void EnforceBounds()
		{
			FrameworkElement parent = m_element.Parent as FrameworkElement;
			// Without a FrameworkElement parent there is no size to check against.
			if (null == parent)
			{
				return;
			}

			// we use the center element
			Point elementCenter = new Point(m_element.ActualWidth / 2, m_element.ActualHeight / 2);
			// The center is taken in parent coordinates, so the rotate, scale and translate
			// transforms already count.
			elementCenter = m_element.TranslatePoint(elementCenter, parent);

			double dTransformedX = AssociatedObject.TranslateTransform.X;
			double dTransformedY = AssociatedObject.TranslateTransform.Y;

			// calculate X
			if (elementCenter.X < 0)
			{
				// Example: a center at X = -30 moves by 30 + 20 = 50 and lands at X = 20.
				dTransformedX += -elementCenter.X + BoundaryOffset;
			}
			else if (elementCenter.X > parent.ActualWidth)
			{
				// Example: with a parent width of 800 and a center at 850, the shift is 800 - 850
				// - 20 = -70, so the center lands at 780.
				dTransformedX += parent.ActualWidth - elementCenter.X - BoundaryOffset;
			}

			// calculate Y
			if (elementCenter.Y < 0)
			{
				dTransformedY += -elementCenter.Y + BoundaryOffset;
			}
			else if (elementCenter.Y > parent.ActualHeight)
			{
				dTransformedY += parent.ActualHeight - elementCenter.Y - BoundaryOffset;
			}

			// animate only if we move
			if (dTransformedX != AssociatedObject.TranslateTransform.X ||
				dTransformedY != AssociatedObject.TranslateTransform.Y)
			{
				// Animating only on a real change ends the loop, because the end of an animation
				// calls this method again.
				AssociatedObject.AnimateTranslate(dTransformedX, dTransformedY, AccelerationRatio, DecelerationRatio, TimeSpan.FromMilliseconds(AnimationDuration));
			}
		}
		#endregion	// Private methods
	}
}
