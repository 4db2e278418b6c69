using System;
using System.Windows;
using System.Collections.Generic;

using mivaVel.Controls;
using mivaVel.Input;

namespace mivaVel.Behaviors
{
    /// <summary>
    /// Provides a behavior that causes a Draggable element to presenation scale
    /// when is high enough and is no longer being scaled/rotated/translated by the user
    /// </summary>
    public class PresentationScalingBehavior : System.Windows.Interactivity.Behavior<InteractiveFrameworkElement>
    {
        /// <summary>
        /// Determines how fast the IFE should get to MaxScale
        /// </summary>
        // Can still go up to higher scales, can make go up really quick
        private const double AccelerationRatio = 0.1;

        /// <summary>
        /// Determines how fast the IFE should slow down upon approaching the max scale
        /// </summary>
        // must be less than 1 but greater than than the acceleration ratio
        private const double DecelerationRatio = 0.9; 
        
        /// <summary>
        /// The duration of the animation
        /// </summary>
        private const double AnimationDuration = 400; //in milliseconds

        // Determines how high the scale needs to be to automatically be scaled to the presentation size
        private const double MaxScaleOffset = 0.1;

        /// <summary>
        /// Dictionary of captured touch contacts for the associated object
        /// </summary>
        private System.Collections.Generic.Dictionary<int, Input.TouchContact> m_capturedTouchContacts;

        /// <summary>
        /// A reference to the associated object's frameworkelement
        /// </summary>
        private System.Windows.FrameworkElement m_element;

        /// <summary>
        /// When the behavior has been attached to an Draggable object,
        /// add the needed event listeners
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            m_element = AssociatedObject.FrameworkElement;
            m_capturedTouchContacts = AssociatedObject.CapturedTouchContacts;

            TouchInputManager.AddTouchContactUpHandler(m_element, new TouchContactEventHandler(FrameworkElement_TouchContactUp));
        }

        /// <summary>
        /// When the behavior has been detached to an Draggable object,
        /// remove all the listener setup in OnAttached
        /// </summary>
        protected override void OnDetaching()
        {
            // A new delegate for the same method and target compares equal, so this removes the
            // handler added in OnAttached.
            TouchInputManager.RemoveTouchContactUpHandler(m_element, new TouchContactEventHandler(FrameworkElement_TouchContactUp));
        }

        /// <summary>
        /// When the IFE has a touch contact up event trigger
        /// check if the IFE should be scaled to fit in the area of the Board
        /// </summary>
        private void FrameworkElement_TouchContactUp(object sender, TouchContactEventArgs e)
        {
            //Check if there are more than one touch contacts on the object; if so, do not do anything
            if (m_capturedTouchContacts.Count > 1)
                return;

            // The snap happens when either axis is at or above MaxScale minus MaxScaleOffset; for
            // example, MaxScale 2 triggers from 1.9.
            double scaleX = AssociatedObject.ScaleTransform.ScaleX;
            double scaleY = AssociatedObject.ScaleTransform.ScaleY;

            //Do not scale up the element if its scale is not high enough.
            if (scaleX < AssociatedObject.MaxScale - MaxScaleOffset && scaleY < AssociatedObject.MaxScale - MaxScaleOffset)
                return;

            //Does the element provided a parence? If it has no parece DO NOT DO ANYTHING
            System.Windows.FrameworkElement parent = m_element.Parent as System.Windows.FrameworkElement;
            if (parent == null)
                return;

            //Calculate scale to be presentation size based on the area in the parent uielement      
            //Calculate the angle to rotate the object to
            double angle = AssociatedObject.RotateTransform.Angle % 360;

            // C# % keeps the sign of the dividend, so the remainder lies in (-360, 360). These
            // steps bring it into -90..90, the offset from the nearest multiple of 180. Example:
            // 200 becomes -160, then 20; -200 becomes 160, then -20.
            if (angle > 180)
                angle = angle - 360;
            else if (angle < -180)
                angle = angle + 360;

            if (angle > 90)
                angle = -180 + angle;
            else if (angle < -90)
                angle = 180 + angle;

            // Subtracting the offset keeps whole turns, so the target is a multiple of 180. For
            // example, 200 targets 180, 370 targets 360 and -200 targets -180, leaving the element
            // upright or upside down.
            angle = AssociatedObject.RotateTransform.Angle - angle;
            //END calculate the angle to rotate the object to

            //find the scale factor
            double scale = Math.Min(parent.ActualWidth / m_element.ActualWidth, parent.ActualHeight / m_element.ActualHeight);

            //find the translate
            double translateX = parent.ActualWidth / 2 - m_element.ActualWidth / 2;
            // The offsets center the element using its untransformed ActualWidth and ActualHeight.
            double translateY = parent.ActualHeight / 2 - m_element.ActualHeight / 2;

            // The scale is the largest that fits both parent dimensions. For example, parent
            // 1920x1080 and element 400x300 give min(4.8, 3.6) = 3.6.
            AssociatedObject.AnimateRotateScaleTranslate(angle, scale, scale, translateX, translateY, AccelerationRatio, DecelerationRatio, TimeSpan.FromMilliseconds(AnimationDuration));
            //END Calculate scale to be presentation size based on the area in the parent uielement
        }
    }
}
