using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Interactivity;

using mivaVel.Input;

namespace mivaVel.Behaviors
{
	/// <summary>
	/// Behavior to allow InteractiveFrameworkElement to rotate, scale and translate.
	/// </summary>
	public class RNTBehavior : Behavior<InteractiveFrameworkElement>
	{
		#region Public properties
		public bool IsRotateEnabled
		{
			get
			{
				return m_bIsRotateEnabled;
			}
			set
			{
				m_bIsRotateEnabled = value;
			}
		}
		public bool IsTranslateEnabled
		{
			get
			{
				return m_bIsTranslateEnabled;
			}
			set
			{
				m_bIsTranslateEnabled = value;
			}
		}
		#endregion	// Public properties

		#region Private Fields

		private FrameworkElement m_element;
		private Dictionary<int, TouchContact> m_capturedTouchContacts;
		private RotateTransform m_rotateTransform;
		private ScaleTransform m_scaleTransform;
		private TranslateTransform m_translateTransform;

		// rotate and translate is enabled?
		private bool m_bIsRotateEnabled = true;
		private bool m_bIsTranslateEnabled = true;

		// current touch
		private TouchContact m_touchContact = null;

		// to calculate the transform
		private double? m_dPreviousPositionX = null;
		private double? m_dPreviousPositionY = null;
		private UIElement m_previousParent = null;
		#endregion	//Private Fields

		#region Override
		protected override void OnAttached()
		{
			base.OnAttached();

			m_element = AssociatedObject.FrameworkElement;
			m_rotateTransform = AssociatedObject.RotateTransform;
			m_scaleTransform = AssociatedObject.ScaleTransform;
			m_translateTransform = AssociatedObject.TranslateTransform;
			m_capturedTouchContacts = AssociatedObject.CapturedTouchContacts;

			TouchInputManager.AddTouchContactMoveHandler(m_element, FrameworkElement_TouchContactMove);
			TouchInputManager.AddTouchContactCaptureLostHandler(m_element, FrameworkElement_TouchContactCaptureLost);
		}
		protected override void OnDetaching()
		{
			base.OnDetaching();
			TouchInputManager.RemoveTouchContactMoveHandler(m_element, FrameworkElement_TouchContactMove);
			TouchInputManager.RemoveTouchContactCaptureLostHandler(m_element, FrameworkElement_TouchContactCaptureLost);
		}
		#endregion	// Override

		#region Private methods

		/// <summary>
		/// Add the contat in the captured touch contact
		/// Will use the first touch contat in the captured touch contact, and we do the calculation for each touch contact
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void FrameworkElement_TouchContactMove(object sender, TouchContactEventArgs e)
		{

			// The first move only captures and hooks the contact. No transform is applied until
			// the next move.
			if (null == m_touchContact)
			{
				// no capture, test to see if the touchcontact actually inside
				if (null == e.TouchContact.CapturedElement)
				{
					// A contact already captured by another element is left alone and ignored
					// below.
					e.TouchContact.Capture(m_element);
				}

				// not inside, forget it
				if (e.TouchContact.CapturedElement != m_element)
				{
					return;
				}

				if (!m_capturedTouchContacts.ContainsKey(e.TouchContact.ID))
				{
					m_capturedTouchContacts.Add(e.TouchContact.ID, e.TouchContact);
				}

				// we have no touchcontact, hook to this touchcontact an process it the next touch
				m_touchContact = e.TouchContact;
				m_dPreviousPositionX = null;
				m_dPreviousPositionY = null;
				m_previousParent = null;
				return;
			}

			// Only a single contact that is the hooked one drives this behavior. Extra fingers
			// stop rotation and translation.
			if (1 != m_capturedTouchContacts.Count || e.TouchContact.ID != m_touchContact.ID)
			{
				return;
			}

			// check the parent, since it may change
			UIElement parent = m_element.Parent as UIElement;
			if (null != m_previousParent && parent != m_previousParent)
			{
				m_previousParent = parent;
				parent = null;	// not compatible, can't calculate
				m_dPreviousPositionX = null;
				m_dPreviousPositionY = null;
			}

			if (null == parent)
			{
				return;
			}
			m_previousParent = parent;

			// we continue processing the touchcontact, process this touch contact


			Point point = e.TouchContact.GetPosition(parent);

			// The first move after hooking only records the position, because there is no previous
			// point to measure from.
			if (null != m_dPreviousPositionX && null != m_dPreviousPositionY)
			{
				// calculation here

				// some precalculation, calculate the center
				Point center = new Point();
				center.X = m_element.ActualWidth / 2;
				center.Y = m_element.ActualHeight / 2;
				// The rotation pivot is the element's center, in the same parent coordinates as
				// the touch point.
				center = m_element.TranslatePoint(center, parent);

				// calculate the vector
				double dOriginalVectorX = ((double)m_dPreviousPositionX - center.X);
				double dOriginalVectorY = ((double)m_dPreviousPositionY - center.Y);
				double dNewVectorX = point.X - center.X;
				double dNewVectorY = point.Y - center.Y;

				double dOriginalDistance = Math.Sqrt(dOriginalVectorX * dOriginalVectorX + dOriginalVectorY * dOriginalVectorY);
				double dNewDistance = Math.Sqrt(dNewVectorX * dNewVectorX + dNewVectorY * dNewVectorY);

				// normalize so we can calculate the dot product
				dOriginalVectorX = dOriginalVectorX / dOriginalDistance;
				dOriginalVectorY = dOriginalVectorY / dOriginalDistance;
				dNewVectorX = dNewVectorX / dNewDistance;
				dNewVectorY = dNewVectorY / dNewDistance;

				double dotProduct = dOriginalVectorX * dNewVectorX + dOriginalVectorY * dNewVectorY;
				// this is the cross product
				double crossProduct = dOriginalVectorX * dNewVectorY - dNewVectorX * dOriginalVectorY;

				// Acos returns 0 to 180 degrees without a sign, so the cross product decides the
				// direction.
				double radAngleChange = Math.Acos(dotProduct);
				double angleChange = radAngleChange * 180 / Math.PI;

				// when is this rotation is not allowed?
				// when 45% of the contact length outside the widget 
				double dRotateLength = Math.Min(m_element.ActualWidth * m_scaleTransform.ScaleX * 0.45, m_element.ActualHeight * m_scaleTransform.ScaleY * 0.45);

				if (m_bIsRotateEnabled && dNewDistance > dRotateLength)
				{
					// A zero angle skips the update and its notification.
					if (angleChange > 0 && angleChange <= 180)
					{
						// Y points down in WPF, so a positive cross product is a clockwise turn on
						// screen. That matches a positive RotateTransform angle.
						if (crossProduct > 0)	// original cross new are < 180
						{
							m_rotateTransform.Angle += angleChange;
						}
						else // original cross new > 180
						{
							m_rotateTransform.Angle -= angleChange;
						}

						// let's notify
						AssociatedObject.NotifyRotateTransformUpdated();

						// and also the translation because we're trying to move the center to the touch contact point
						if (m_bIsTranslateEnabled)
						{
							// The change in distance from the center is applied along the new
							// direction, so the element is pulled after the finger. Example: going
							// from 100 to 110 moves it 10 toward the touch.
							double changeInDistance = dNewDistance - dOriginalDistance;
							m_translateTransform.X += dNewVectorX * changeInDistance;
							m_translateTransform.Y += dNewVectorY * changeInDistance;
							AssociatedObject.NotifyTranslateTransformUpdated();
						}
					}
				}
				else
				{
					// can't rotate, we try to just translate

					if (m_bIsTranslateEnabled)
					{
						// This is a plain drag by the movement since the last point.
						m_translateTransform.X += point.X - (double)m_dPreviousPositionX;
						m_translateTransform.Y += point.Y - (double)m_dPreviousPositionY;
						AssociatedObject.NotifyTranslateTransformUpdated();
					}
				}
			}

			// let's update the last x and y
			m_dPreviousPositionX = point.X;
			m_dPreviousPositionY = point.Y;

		}

		void FrameworkElement_TouchContactCaptureLost(object sender, TouchContactEventArgs e)
		{
			// Losing capture clears the tracking, so the next move hooks a contact afresh.
			if (m_capturedTouchContacts.ContainsKey(e.TouchContact.ID))
			{
				m_capturedTouchContacts.Remove(e.TouchContact.ID);
			}

			if (null != m_touchContact && e.TouchContact.ID == m_touchContact.ID)
			{
				m_touchContact = null;
			}

			// The reset keeps the next contact from jumping by the distance to an old position.
			m_dPreviousPositionX = null;
			m_dPreviousPositionY = null;
			m_previousParent = null;
		}
		#endregion	// Private methods
	}
}
