/*
 * Defines the contract for an element moved by touch contacts: it exposes contact events, the
 * contacts it has captured, and a transform group split into rotate, scale and translate parts.
 * Each part has an Updated event and a Notify method of matching name, beside an animated event
 * and an IsAnimating flag. Animate methods take target values first, then acceleration,
 * deceleration and duration.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Media;
using mivaVel.Input;

namespace mivaVel
{
    public interface IInteractiveUIElement
    {
        event TouchContactEventHandler TouchDown;
        event TouchContactEventHandler TouchMove;
        event TouchContactEventHandler TouchUp;

        event EventHandler RestPositionReached;

        event EventHandler RotateTransformUpdated;
        event EventHandler ScaleTransformUpdated;
        event EventHandler TranslateTransformUpdated;
        event EventHandler InteractiveTransformAnimated;

        /// <summary>
        /// Gives the concrete element, the type that behaviors passed to Attach and Detach are
        /// typed on.
        /// </summary>
        InteractiveUIElement InteractiveUIElement { get; }

        TransformGroup InteractiveTransform { get; }

        RotateTransform RotateTransform { get; }

        ScaleTransform ScaleTransform { get; }

        TranslateTransform TranslateTransform { get; }

        Dictionary<int, TouchContact> CapturedTouchContacts { get; }

        Boolean IsAnimating { get; }

        Double MinScale { get; set; }

        Double MaxScale { get; set; }

        void Attach(Behavior<InteractiveUIElement> behavior);

        void Detach(Behavior<InteractiveUIElement> behavior);

        void NotifyRotateTransformUpdated();
        void NotifyScaleTransformUpdated();
        void NotifyTranslateTransformUpdated();
        void NotifyInteractiveTransformAnimated();

        /// <summary>
        /// Combined variants take each part's targets in the order their name lists the parts, e.g.
        /// AnimateScaleTranslate takes scale x and y before translate x and y, then the shared
        /// timing.
        /// </summary>
        void AnimateRotate(Double angle, Double acceleration, Double deceleration, TimeSpan duration);

        void AnimateScale(Double scaleX, Double scaleY, Double acceleration, Double deceleration, TimeSpan duration);

        void AnimateTranslate(Double translateX, Double translateY, Double acceleration, Double deceleration, TimeSpan duration);

        void AnimateRotateScale(Double angle, Double scaleX, Double scaleY, Double acceleration, Double deceleration, TimeSpan duration);

        void AnimateScaleTranslate(Double scaleX, Double scaleY, Double translateX, Double translateY, Double acceleration, Double deceleration, TimeSpan duration);

        void AnimateRotateTranslate(Double angle, Double translateX, Double translateY, Double acceleration, Double deceleration, TimeSpan duration);

        void AnimateRotateScaleTranslate(Double angle, Double scaleX, Double scaleY, Double translateX, Double translateY, Double acceleration, Double deceleration, TimeSpan duration);
    }
}
