/*
 * Turns touch contacts on a wrapped UIElement into events of this object and holds state that its
 * behaviors share. The constructor registers three handlers with TouchInputManager on the element.
 * Each handler passes the TouchContactEventArgs on unchanged through TouchDown, TouchMove or
 * TouchUp, with this object as sender. Behaviors attach through Attach and use the one
 * CapturedTouchContacts dictionary, keyed by int. The six-argument AnimateRotateTranslate calls
 * the seven-argument one, which this class does not declare.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interactivity;
using mivaVel.Input;

namespace mivaVel
{
    /// <summary>
    /// A TransformableObject that takes touch: it re-raises the element's touch contact events and
    /// holds the captured contacts its behaviors share.
    /// </summary>
    public class InteractiveUIElement : TransformableObject, IInteractiveUIElement
    {
        public event TouchContactEventHandler TouchDown;
        public event TouchContactEventHandler TouchMove;
        public event TouchContactEventHandler TouchUp;

        // One dictionary for every behavior attached to this element.
        private Dictionary<int, TouchContact> m_capturedTouchContacts = new Dictionary<int, TouchContact>();

        // No limits until they are set.
        private double m_minScale = 0.0;
        private double m_maxScale = double.PositiveInfinity;

        public InteractiveUIElement(UIElement element)
            : base(element)
        {
            // base(element) has already run, so the transform state exists before any of these
            // handlers can fire.
            TouchInputManager.AddTouchContactDownHandler(element, UIElement_TouchContactDown);
            TouchInputManager.AddTouchContactMoveHandler(element, UIElement_TouchContactMove);
            TouchInputManager.AddTouchContactUpHandler(element, UIElement_TouchContactUp);
        }

        InteractiveUIElement IInteractiveUIElement.InteractiveUIElement
        {
            get { return this; }
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so an entry one behavior adds or removes is
        /// seen by every other behavior.
        /// </summary>
        public Dictionary<int, TouchContact> CapturedTouchContacts
        {
            get { return m_capturedTouchContacts; }
        }

        public double MinScale
        {
            get { return m_minScale; }
            // Stored as given; it is not compared with MaxScale.
            set { m_minScale = value; }
        }

        public double MaxScale
        {
            get { return m_maxScale; }
            set { m_maxScale = value; }
        }

        public void Attach(Behavior<InteractiveUIElement> behavior)
        {
            // Attach makes this element the behavior's AssociatedObject, which is why Detach needs
            // no element argument.
            behavior.Attach(this);
        }

        public void Detach(Behavior<InteractiveUIElement> behavior)
        {
            behavior.Detach();
        }

        public void AnimateRotateTranslate(double angle, double translateX,
            double translateY, double acceleration, double deceleration,
            TimeSpan duration)
        {
            // TimeSpan.Zero fills the seventh argument.
            AnimateRotateTranslate(angle, translateX, translateY, acceleration, deceleration, duration, TimeSpan.Zero);
        }

        private void UIElement_TouchContactDown(object sender, TouchContactEventArgs e)
        {
            // Skips raising when nothing has subscribed; the sender becomes this wrapper, not the
            // UIElement.
            if (null != this.TouchDown)
            {
                this.TouchDown(this, e);
            }
        }

        private void UIElement_TouchContactMove(object sender, TouchContactEventArgs e)
        {
            if (null != this.TouchMove)
            {
                this.TouchMove(this, e);
            }
        }

        private void UIElement_TouchContactUp(object sender, TouchContactEventArgs e)
        {
            if (null != this.TouchUp)
            {
                this.TouchUp(this, e);
            }
        }
    }
}
