/*
 * Lets a WPF UserControl serve wherever an IInteractiveUIElement is expected by handing every
 * event, property and method to one InteractiveFrameworkElement created in the constructor. Event
 * subscriptions are added to and removed from that element's events. Transform, scale-limit and
 * captured-contact reads and writes go to it, and behaviors attach to it rather than to the
 * control. Apart from that element the class keeps no state, so code that reaches the element
 * through InteractiveUIElement or InteractiveFrameworkElement sees the same transforms and events
 * as callers of this control.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;
using mivaVel.Input;

namespace mivaVel.Controls
{
    /// <summary>
    /// A control that is its own InteractiveFrameworkElement: every member is passed to the one
    /// built over this control, whose transforms the control renders.
    /// </summary>
    public class InteractiveControl : UserControl, IInteractiveFrameworkElement
    {
        /// <summary>
        /// Set only in the constructor within this class, so every forwarding member reaches the
        /// same element.
        /// </summary>
        private InteractiveFrameworkElement m_interactiveFrameworkElement;

        public InteractiveControl()
        {
            // Created here, before any forwarding member can be used; a derived class's
            // constructor body already finds it set.
            m_interactiveFrameworkElement = new InteractiveFrameworkElement(this);
        }

        // UIElement has touch events of these names, so the interface's are implemented explicitly.
        event TouchContactEventHandler IInteractiveUIElement.TouchDown
        {
            add { m_interactiveFrameworkElement.TouchDown += value; }
            remove { m_interactiveFrameworkElement.TouchDown -= value; }
        }

        event TouchContactEventHandler IInteractiveUIElement.TouchMove
        {
            add { m_interactiveFrameworkElement.TouchMove += value; }
            remove { m_interactiveFrameworkElement.TouchMove -= value; }
        }

        event TouchContactEventHandler IInteractiveUIElement.TouchUp
        {
            add { m_interactiveFrameworkElement.TouchUp += value; }
            remove { m_interactiveFrameworkElement.TouchUp -= value; }
        }

        /// <summary>
        /// Handlers live on the wrapped element's event, so one added here can also be removed
        /// through the wrapped element, and the reverse.
        /// </summary>
        public event EventHandler RestPositionReached
        {
            add { m_interactiveFrameworkElement.RestPositionReached += value; }
            remove { m_interactiveFrameworkElement.RestPositionReached -= value; }
        }

        public event EventHandler RotateTransformUpdated
        {
            add { m_interactiveFrameworkElement.RotateTransformUpdated += value; }
            remove { m_interactiveFrameworkElement.RotateTransformUpdated -= value; }
        }

        public event EventHandler ScaleTransformUpdated
        {
            add { m_interactiveFrameworkElement.ScaleTransformUpdated += value; }
            remove { m_interactiveFrameworkElement.ScaleTransformUpdated -= value; }
        }

        public event EventHandler TranslateTransformUpdated
        {
            add { m_interactiveFrameworkElement.TranslateTransformUpdated += value; }
            remove { m_interactiveFrameworkElement.TranslateTransformUpdated -= value; }
        }

        public event EventHandler InteractiveTransformAnimated
        {
            add { m_interactiveFrameworkElement.InteractiveTransformAnimated += value; }
            remove { m_interactiveFrameworkElement.InteractiveTransformAnimated -= value; }
        }

        /// <summary>
        /// Returns the wrapped element at its InteractiveUIElement type; the next property returns
        /// the same field at its full type.
        /// </summary>
        public InteractiveUIElement InteractiveUIElement
        {
            get { return m_interactiveFrameworkElement; }
        }

        public InteractiveFrameworkElement InteractiveFrameworkElement
        {
            get { return m_interactiveFrameworkElement; }
        }

        /// <summary>
        /// Each of these getters returns whatever the wrapped element's matching property returns;
        /// nothing is cached here.
        /// </summary>
        public TransformGroup InteractiveTransform
        {
            get { return m_interactiveFrameworkElement.InteractiveTransform; }
        }

        public RotateTransform RotateTransform
        {
            get { return m_interactiveFrameworkElement.RotateTransform; }
        }

        public ScaleTransform ScaleTransform
        {
            get { return m_interactiveFrameworkElement.ScaleTransform; }
        }

        public TranslateTransform TranslateTransform
        {
            get { return m_interactiveFrameworkElement.TranslateTransform; }
        }

        /// <summary>
        /// Handed out as the wrapped element returns it; this class makes no copy.
        /// </summary>
        public Dictionary<int, TouchContact> CapturedTouchContacts
        {
            get { return m_interactiveFrameworkElement.CapturedTouchContacts; }
        }

        public bool IsAnimating
        {
            get { return m_interactiveFrameworkElement.IsAnimating; }
        }

        /// <summary>
        /// Neither setter checks its value or compares MinScale with MaxScale here; both values
        /// pass to the wrapped element unchanged.
        /// </summary>
        public double MinScale
        {
            get { return m_interactiveFrameworkElement.MinScale; }
            set { m_interactiveFrameworkElement.MinScale = value; }
        }

        public double MaxScale
        {
            get { return m_interactiveFrameworkElement.MaxScale; }
            set { m_interactiveFrameworkElement.MaxScale = value; }
        }

        /// <summary>
        /// The two Attach/Detach pairs accept behaviors written against either InteractiveUIElement
        /// or InteractiveFrameworkElement. C# picks the pair from the behavior's compile-time type.
        /// </summary>
        public void Attach(Behavior<InteractiveUIElement> behavior)
        {
            m_interactiveFrameworkElement.Attach(behavior);
        }

        public void Detach(Behavior<InteractiveUIElement> behavior)
        {
            m_interactiveFrameworkElement.Detach(behavior);
        }

        public void Attach(Behavior<InteractiveFrameworkElement> behavior)
        {
            m_interactiveFrameworkElement.Attach(behavior);
        }

        public void Detach(Behavior<InteractiveFrameworkElement> behavior)
        {
            m_interactiveFrameworkElement.Detach(behavior);
        }

        public void AssignNextZIndex()
        {
            m_interactiveFrameworkElement.AssignNextZIndex();
        }

        /// <summary>
        /// Each Notify method goes to the wrapped element, which is the same object whose matching
        /// Updated event holds the handlers added through this control.
        /// </summary>
        public void NotifyRotateTransformUpdated()
        {
            m_interactiveFrameworkElement.NotifyRotateTransformUpdated();
        }

        public void NotifyScaleTransformUpdated()
        {
            m_interactiveFrameworkElement.NotifyScaleTransformUpdated();
        }

        public void NotifyTranslateTransformUpdated()
        {
            m_interactiveFrameworkElement.NotifyTranslateTransformUpdated();
        }

        public void NotifyInteractiveTransformAnimated()
        {
            m_interactiveFrameworkElement.NotifyInteractiveTransformAnimated();
        }

        /// <summary>
        /// Every Animate method passes all its arguments through unchanged, so the wrapped element
        /// interprets angles, scales, offsets, acceleration, deceleration and durations. No value
        /// is checked against MinScale or MaxScale here.
        /// </summary>
        public void AnimateRotate(double angle, double acceleration, double deceleration, TimeSpan duration)
        {
            m_interactiveFrameworkElement.AnimateRotate(angle, acceleration, deceleration, duration);
        }

        public void AnimateScale(double scaleX, double scaleY, double acceleration, double deceleration, TimeSpan duration)
        {
            m_interactiveFrameworkElement.AnimateScale(scaleX, scaleY, acceleration, deceleration, duration);
        }

        public void AnimateTranslate(double translateX, double translateY, double acceleration, double deceleration, TimeSpan duration)
        {
            m_interactiveFrameworkElement.AnimateTranslate(translateX, translateY, acceleration, deceleration, duration);
        }

        /// <summary>
        /// The combined forms animate two or three transforms in one call, with a single
        /// acceleration, deceleration and duration shared by all of them.
        /// </summary>
        public void AnimateRotateScale(double angle, double scaleX, double scaleY, double acceleration, double deceleration, TimeSpan duration)
        {
            m_interactiveFrameworkElement.AnimateRotateScale(angle, scaleX, scaleY, acceleration, deceleration, duration);
        }

        public void AnimateScaleTranslate(double scaleX, double scaleY, double translateX, double translateY, double acceleration, double deceleration, TimeSpan duration)
        {
            m_interactiveFrameworkElement.AnimateScaleTranslate(scaleX, scaleY, translateX, translateY, acceleration, deceleration, duration);
        }

        public void AnimateRotateTranslate(double angle, double translateX, double translateY, double acceleration, double deceleration, TimeSpan duration)
        {
            m_interactiveFrameworkElement.AnimateRotateTranslate(angle, translateX, translateY, acceleration, deceleration, duration);
        }

        public void AnimateRotateScaleTranslate(double angle, double scaleX, double scaleY, double translateX, double translateY, double acceleration, double deceleration, TimeSpan duration)
        {
            m_interactiveFrameworkElement.AnimateRotateScaleTranslate(angle, scaleX, scaleY, translateX, translateY, acceleration, deceleration, duration);
        }
    }
}
