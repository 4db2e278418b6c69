/*
 * Adds a springy scale-up-and-settle animation to an element when a touch contact goes down and
 * comes back up. OnAttached prepends a ScaleTransform to the element's RenderTransform inside a
 * TransformGroup, subscribes to contact down and up through TouchInputManager, and builds two
 * storyboards that target that ScaleTransform's ScaleX and ScaleY. Contact down plays the grow
 * storyboard and contact up plays the settle storyboard. OnDetaching takes the ScaleTransform back
 * out and unsubscribes the handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Interactivity;

using mivaVel.Input;
using mivaVel.Extensions;

namespace mivaVel.Behaviors
{
    /// <summary>
    /// Each contact down restarts the down storyboard and each contact up restarts the up
    /// storyboard; the two storyboards never run together unless down and up arrive inside one
    /// animation's span.
    /// </summary>
    public class TouchBounceBehavior : Behavior<InteractiveUIElement>
    {
        // Animation properties
        private UIElement m_element;

        // Drag
        private ScaleTransform m_bounceTransform;
        /// <summary>
        /// X and Y are driven by separate animations built from the same key frame array, so the
        /// scale stays uniform.
        /// </summary>
        private DoubleAnimationUsingKeyFrames m_xTouchDownAnimation = new DoubleAnimationUsingKeyFrames();
        private DoubleAnimationUsingKeyFrames m_yTouchDownAnimation = new DoubleAnimationUsingKeyFrames();
        /// <summary>
        /// Holds both down animations so a single Begin starts them together.
        /// </summary>
        private Storyboard m_touchDownStoryboard = new Storyboard();

        // Bounce
        private DoubleAnimationUsingKeyFrames m_xTouchUpAnimation = new DoubleAnimationUsingKeyFrames();
        /// <summary>
        /// Mirrors the down pair: same frames for X and Y, grouped under one storyboard.
        /// </summary>
        private DoubleAnimationUsingKeyFrames m_yTouchUpAnimation = new DoubleAnimationUsingKeyFrames();
        private Storyboard m_touchUpStoryboard = new Storyboard();

        /// <summary>
        /// Builds everything once per attach; the storyboards are reused on every touch.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            // Cached so OnDetaching can undo the transform change and unsubscribe from the same
            // element.
            m_element = base.AssociatedObject.UIElement;

            // Create new group
            TransformGroup transformGroup = new TransformGroup();

            // Create our transform and add to current transforms
            m_bounceTransform = new ScaleTransform();
            // Added first so it sits at Children[0], which is the index the property paths below
            // address.
            transformGroup.Children.Add(m_bounceTransform);

            // Check for existing transform
            if (null != m_element.RenderTransform)
            {
                // The existing transform is kept after the bounce scale, so any previous scaling,
                // rotation or offset still applies.
                transformGroup.Children.Add(m_element.RenderTransform);
            }

            // Set render transform for our element
            m_element.RenderTransform = transformGroup;

            // Wire up events
            TouchInputManager.AddTouchContactDownHandler(m_element, UIElement_TouchContactDown);
            // Both handlers are added to the element itself, so only contacts reported on this
            // element trigger the bounce.
            TouchInputManager.AddTouchContactUpHandler(m_element, UIElement_TouchContactUp);

            // Create and define animations

            // Touch Down Animation
            Extensions.Extensions.KeyFramePair[] downQuarterEase = new Extensions.Extensions.KeyFramePair[]{
                    new Extensions.Extensions.KeyFramePair(1.217, 200.0), // Bounce
                    new Extensions.Extensions.KeyFramePair(1.14, 300.0), // Reshrink
                    new Extensions.Extensions.KeyFramePair(1.199, 400.0)}; // Bounce

            // The down frames start at no fixed time zero, so the first frame eases from whatever
            // scale is current, up to 1.217 at 200, back to 1.14 at 300 and 1.199 at 400.
            Extensions.Extensions.BuildFrames<SplineDoubleKeyFrame>(m_xTouchDownAnimation.KeyFrames, downQuarterEase);
            Extensions.Extensions.BuildFrames<SplineDoubleKeyFrame>(m_yTouchDownAnimation.KeyFrames, downQuarterEase);

            // The up frames begin at 1.199 at time 0, the value the down frames end on, so a
            // release after the down animation finishes continues smoothly; the path then dips to
            // 0.951, rises to 1.1 and rests at 1.0.
            m_touchDownStoryboard.Children.Add(m_xTouchDownAnimation);
            m_touchDownStoryboard.Children.Add(m_yTouchDownAnimation);

            // Touch Up Animation
            // Create Key Frames
            Extensions.Extensions.KeyFramePair[] upFullEase = new Extensions.Extensions.KeyFramePair[]{
                    new Extensions.Extensions.KeyFramePair(1.199, 0.0), 
                    new Extensions.Extensions.KeyFramePair(0.951, 200.0), // Bounce down
                    new Extensions.Extensions.KeyFramePair(1.1, 300.0), // Bounce up
                    new Extensions.Extensions.KeyFramePair(1.0, 500.0)}; // Restablize

            // The final frame of 1.0 returns the element to its normal size once the up animation
            // completes.
            Extensions.Extensions.BuildFrames<SplineDoubleKeyFrame>(m_xTouchUpAnimation.KeyFrames, upFullEase);
            Extensions.Extensions.BuildFrames<SplineDoubleKeyFrame>(m_yTouchUpAnimation.KeyFrames, upFullEase);

            m_touchUpStoryboard.Children.Add(m_xTouchUpAnimation);
            m_touchUpStoryboard.Children.Add(m_yTouchUpAnimation);

            // Assign targets and properties
            // Down Animation
            Storyboard.SetTarget(m_xTouchDownAnimation, m_element);
            // Both animations target the element and not the transform directly, so the property
            // path must walk through RenderTransform to reach the scale.
            Storyboard.SetTarget(m_yTouchDownAnimation, m_element);

            // Children[0] depends on the bounce transform staying first in the group built above.
            Storyboard.SetTargetProperty(m_xTouchDownAnimation, new PropertyPath("(UIElement.RenderTransform).Children[0].ScaleX"));
            Storyboard.SetTargetProperty(m_yTouchDownAnimation, new PropertyPath("(UIElement.RenderTransform).Children[0].ScaleY"));

            // Up Animation
            Storyboard.SetTarget(m_xTouchUpAnimation, m_element);
            Storyboard.SetTarget(m_yTouchUpAnimation, m_element);

            Storyboard.SetTargetProperty(m_xTouchUpAnimation, new PropertyPath("(UIElement.RenderTransform).Children[0].ScaleX"));
            Storyboard.SetTargetProperty(m_yTouchUpAnimation, new PropertyPath("(UIElement.RenderTransform).Children[0].ScaleY"));
        }

        /// <summary>
        /// Removes the bounce transform only if the element still holds the group containing it, so
        /// a transform replaced since attaching is left alone.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();

            // Remove bounce transform if it's still there
            TransformGroup group = m_element.RenderTransform as TransformGroup;
            if (null != group && group.Children.Contains(m_bounceTransform))
            {
                group.Children.Remove(m_bounceTransform);

                // Re-assign original render transform
                if (1 == group.Children.Count)
                {
                    // With only the original transform left, it is restored in place of the group;
                    // if other children remain, the group stays.
                    m_element.RenderTransform = group.Children[0];
                }
            }

            // Detach events handlers
            TouchInputManager.RemoveTouchContactDownHandler(m_element, UIElement_TouchContactDown);
            TouchInputManager.RemoveTouchContactUpHandler(m_element, UIElement_TouchContactUp);
        }

        /// <summary>
        /// Begin restarts the down storyboard from its start on every contact down.
        /// </summary>
        private void UIElement_TouchContactDown(object sender, TouchContactEventArgs e)
        {
            // Begin animation
            m_touchDownStoryboard.Begin();

            return;
        }

        /// <summary>
        /// Starts the settle animation; its first frame jumps to 1.199 even if the down animation
        /// had not reached it.
        /// </summary>
        private void UIElement_TouchContactUp(object sender, TouchContactEventArgs e)
        {
            // Begin animation
            m_touchUpStoryboard.Begin();
        }
    }

}
