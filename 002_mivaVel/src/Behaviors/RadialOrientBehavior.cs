using System;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Interactivity;
using mivaVel.Input;
using mivaVel.Extensions;

namespace mivaVel.Behaviors
{
    /// <summary>
    /// Orients an element radially around the center of its parent.
    /// </summary>
    public class RadialOrientBehavior : Behavior<InteractiveFrameworkElement>
    {
        /// <summary>
        /// Ratio for acceleration.
        /// </summary>
        private const double AccelerationRatio = 0.1;
        /// <summary>
        /// Ratio for decceleration.
        /// </summary>
        private const double DecelerationRatio = 0.9;
        /// <summary>
        /// Animation duration.
        /// </summary>
        private const double AnimationDuration = 300;

        private FrameworkElement m_element;
        private Dictionary<int, TouchContact> m_capturedTouchContacts;


        /// <summary>
        /// Called before/after the behavior is attached to an AssociatedObject
        /// </summary>
        /// <remarks>Override this to hook up functionality to the AssociatedObject</remarks>
        protected override void OnAttached()
        {
            base.OnAttached();

            m_element = AssociatedObject.FrameworkElement;
            m_capturedTouchContacts = AssociatedObject.CapturedTouchContacts;

            AssociatedObject.TranslateTransformUpdated += new EventHandler(InteractiveFrameworkElement_TranslateTransformUpdated); 
        }

        /// <summary>
        /// Called when behavior is going to be detached
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.TranslateTransformUpdated -= new EventHandler(InteractiveFrameworkElement_TranslateTransformUpdated); 
        }

        /// <summary>
        /// Recomputes the rotation after every translation so the element's top edge points toward
        /// the parent's center. Without a FrameworkElement parent it does nothing.
        /// </summary>
        void InteractiveFrameworkElement_TranslateTransformUpdated(object sender, EventArgs e)
        {
            FrameworkElement dockingMat = m_element.Parent as FrameworkElement;
            const double refY = 0;
            const double refX = 1;

            if (null == dockingMat)
            {
                return;
            }

            double width = m_element.GetProbableWidth();
            double height = m_element.GetProbableHeight();

            // find the center in dockingMat's coord system
            Point center = new Point(width / 2, height / 2);
            center = m_element.TranslatePoint(center, dockingMat);

            double dx = center.X - dockingMat.ActualWidth / 2;
            double dy = (center.Y - dockingMat.ActualHeight / 2);

            // If the element's center sits exactly on the parent's center, len is 0 and the
            // division gives NaN. The range check below then fails and the rotation is left
            // unchanged.
            double len = Math.Sqrt(dx * dx + dy * dy);

            dx /= len;
            dy /= len;

            double cos = dx * refX + dy * refY;
            // With the reference (1, 0) this equals -dy, so cross < 0 means the element is below
            // the parent's center, because WPF's y grows downward.
            double cross = dx * refY - refX * dy;

            double angle = Math.Acos(cos) * 180 / Math.PI;
            // Examples: directly below gives 90 and becomes 0, directly right gives 0 and becomes
            // -90, and directly above gives 90 and becomes -180.
            if (angle >= 0 && angle <= 180)
            {
                if (cross < 0)
                {
                    angle -= 90;
                }
                else
                {
                    angle = -angle - 90;
                }

                AssociatedObject.RotateTransform.Angle =  angle;
            }
        }
    }
}
