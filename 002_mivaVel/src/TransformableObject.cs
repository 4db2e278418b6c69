using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace mivaVel
{
    /// <summary>
    /// This class defines how an element can be interacted with. It can be
    /// rotated, scaled or translated.
    /// </summary>
    public class TransformableObject : DependencyObject
    {
        // A dependency property to make this property a binding-compliant member.
        public static readonly DependencyProperty InteractiveTransformProperty = DependencyProperty.Register("InteractiveTransform", typeof(TransformGroup),
            typeof(TransformableObject), new PropertyMetadata(new TransformGroup()));

        // The transform group that is applied to the element passed in the constructor.
        public TransformGroup InteractiveTransform
        {
            // Animations resolve their paths through this property, while the element renders the
            // group assigned in the constructor. Both refer to the same group only as long as this
            // value is not replaced.
            get { return (TransformGroup)GetValue(InteractiveTransformProperty); }
            set { SetValue(InteractiveTransformProperty, value); }
        }

        // The element this class modifies.
        private UIElement m_element;

        // Defines a rotate transform for the UIElement this class modifies.
        private RotateTransform m_rotateTransform = new RotateTransform();

        // Defines a scale transform for the UIElement this class modifies.
        private ScaleTransform m_scaleTransform = new ScaleTransform();

        // Defines a translate transform for the UIElement this class modifies.
        private TranslateTransform m_translateTransform = new TranslateTransform();

        // Raised when no animation is active any more after an animation ends,
        // or when requested explicitly.
        public event EventHandler RestPositionReached;

        // Raised when the rotate transform has been updated.
        public event EventHandler RotateTransformUpdated;

        // Raised when the scale transform has been updated.
        public event EventHandler ScaleTransformUpdated;

        // Raised when the translate transform has been updated.
        public event EventHandler TranslateTransformUpdated;

        // Raised at the end of every animation of the interactive transform.
        public event EventHandler InteractiveTransformAnimated;

        // Constructor passing in an element to modify.
        public TransformableObject(UIElement element)
        {
            // A null element throws at the RenderTransform assignment below.
            this.m_element = element;

            // Set up the interactive transform with rotate, scale and translate.
            TransformGroup interactiveTransform = new TransformGroup();
            // The order of these three children fixes the indices every property path in this
            // class uses: Children[0] is the rotation, Children[1] the scale and Children[2] the
            // translation. Reordering or inserting a child makes the animations drive the wrong
            // transform or fail to resolve.
            interactiveTransform.Children.Add(m_rotateTransform);
            // Children are applied in order, so scaling happens after rotation along the screen
            // axes. With unequal ScaleX and ScaleY and a nonzero angle, the element stretches
            // along the screen axes rather than its own.
            interactiveTransform.Children.Add(m_scaleTransform);
            // Translation comes last, so X and Y are in parent units whatever the angle or scale.
            // For example, X = 100 always moves the element 100 units right on screen.
            interactiveTransform.Children.Add(m_translateTransform);
            this.InteractiveTransform = interactiveTransform;

            // Set the element's transform to the new composite one.
            m_element.RenderTransform = interactiveTransform;
            // Rotation and scaling pivot on the element's centre. For example, ScaleX = 2 grows
            // the element equally to the left and right.
            m_element.RenderTransformOrigin = new Point(0.5, 0.5);
        }

        /// <summary>
        /// This returns the element passed to the constructor, whose RenderTransform is the group
        /// built there.
        /// </summary>
        public UIElement UIElement
        {
            get { return m_element; }
        }

        // Get the rotate transform.
        public RotateTransform RotateTransform
        {
            // This is the live transform the element renders. Setting it directly raises no event,
            // so callers must use NotifyRotateTransformUpdated.
            get { return this.m_rotateTransform; }
        }

        // Get the scale transform.
        public ScaleTransform ScaleTransform
        {
            // This is the live transform the element renders. Setting it directly raises no event,
            // so callers must use NotifyScaleTransformUpdated.
            get { return this.m_scaleTransform; }
        }

        // Get the translate transform.
        public TranslateTransform TranslateTransform
        {
            // This is the live transform the element renders. Setting it directly raises no event,
            // so callers must use NotifyTranslateTransformUpdated.
            get { return this.m_translateTransform; }
        }

        // Use to determine whether this transform is currently animating or not.
        public bool IsAnimating
        {
            // This is true from the moment an Animate method returns until its storyboard's
            // Completed handler runs, including any BeginTime delay.
            get
            {
                // If there are active storyboards in progress, we are animating.
                if (0 == m_activeStoryboards.Count)
                {
                    // No active storyboards => not animating.
                    return false;
                }
                else
                {
                    // There are active storyboards => animating.
                    return true;
                }
            }
        }

        // Notify listeners that the rotate transform was updated.
        public void NotifyRotateTransformUpdated()
        {
            // If there's anything listening to this event, notify 'em.
            if (null != this.RotateTransformUpdated)
            {
                // Handlers run synchronously on the calling thread, which for the animation
                // callbacks is the dispatcher thread.
                this.RotateTransformUpdated(this, new EventArgs());
            }
        }

        // Notify listeners that the scale transform was updated.
        public void NotifyScaleTransformUpdated()
        {
            // If there's anything listening to this event, notify 'em.
            if (null != this.ScaleTransformUpdated)
            {
                this.ScaleTransformUpdated(this, new EventArgs());
            }
        }

        // Notify listeners that the translate transform was updated.
        public void NotifyTranslateTransformUpdated()
        {
            // If there's anything listening to this event, notify 'em.
            if (null != this.TranslateTransformUpdated)
            {
                this.TranslateTransformUpdated(this, new EventArgs());
            }
        }

        // Notify listeners that an animation of the interactive transform ended.
        public void NotifyInteractiveTransformAnimated()
        {
            // If there's a rest position reached event and we aren't animating any
            // more, fire the event.
            if ((null != this.RestPositionReached) && (false == this.IsAnimating))
            {
                // This is raised before InteractiveTransformAnimated, and only once no tracked
                // storyboard remains.
                this.RestPositionReached(this, new EventArgs());
            }

            // If there's anything listening to this event, notify 'em.
            if (null != this.InteractiveTransformAnimated)
            {
                this.InteractiveTransformAnimated(this, new EventArgs());
            }
        }

        /// <summary>
        /// Angle is in degrees, as RotateTransform uses. The turn goes straight from the current
        /// value to this one, so 350 to 10 travels 340 degrees backwards.
        /// </summary>
        public void AnimateRotate(double angle, double acceleration,
            double deceleration, TimeSpan duration)
        {
            // Create a new double animation which will animate the angle property
            // of the rotate transform.
            DoubleAnimation animation = new DoubleAnimation();
            // No From value is set, so the animation starts from the current value, including a
            // value still being animated. A new call made mid-animation therefore continues from
            // where the element is.
            animation.To = angle;
            animation.Duration = duration;
            // Each ratio must lie between 0 and 1 and their sum must not exceed 1, or WPF rejects
            // the timeline. For example, 0.2 and 0.3 over 1 s speed up during the first 0.2 s, run
            // steadily until 0.7 s and slow during the last 0.3 s.
            animation.AccelerationRatio = acceleration;
            animation.DecelerationRatio = deceleration;

            // Create a new storyboard to animate.
            Storyboard storyboard = new Storyboard();

            // Release the animated values when the animation ends; the completion
            // callback applies the target values.
            storyboard.FillBehavior = FillBehavior.Stop;

            // Apply the animation to the element's InteractiveTransform's Angle.
            Storyboard.SetTarget(animation, this);
            // Index 0 refers to the rotate transform added first in the constructor.
            Storyboard.SetTargetProperty(animation,
                new PropertyPath("InteractiveTransform.Children[0].Angle"));

            // Add the animation to the storyboard.
            storyboard.Children.Add(animation);

            // Assign a callback to the storyboard's completion event.
            storyboard.Completed += delegate(object sender, EventArgs e)
            {
                // Make sure the animation's final value has been applied.
                if (FillBehavior.Stop == storyboard.FillBehavior)
                {
                    // With FillBehavior.Stop the animated value is dropped at the end. Without
                    // this assignment, Angle would fall back to its value from before the
                    // animation.
                    this.m_rotateTransform.Angle = angle;
                }

                // This storyboard is no longer active.
                this.m_activeStoryboards.Remove(storyboard);

                // This must follow the Remove above. Otherwise IsAnimating still counts this
                // storyboard and RestPositionReached is not raised.
                NotifyInteractiveTransformAnimated();
                NotifyRotateTransformUpdated();
            };

            // Begin the storyboard.
            storyboard.Begin();

            // This is the only currently active storyboard for this animation.
            this.m_activeStoryboards.Clear();
            // Only the storyboard from the latest Animate call is tracked. One started earlier is
            // no longer counted by IsAnimating, and its own Remove later finds nothing.
            this.m_activeStoryboards.Add(storyboard);
        }

        /// <summary>
        /// Each axis gets its own animation, and both share the same timing so they finish
        /// together.
        /// </summary>
        public void AnimateScale(double scaleX, double scaleY, double acceleration,
            double deceleration, TimeSpan duration)
        {
            // Create new double animations which will animate the scale transform.
            DoubleAnimation animationX = new DoubleAnimation();
            DoubleAnimation animationY = new DoubleAnimation();
            animationX.To = scaleX;
            animationY.To = scaleY;
            animationX.Duration = duration;
            animationY.Duration = duration;
            animationX.AccelerationRatio = acceleration;
            animationX.DecelerationRatio = deceleration;
            animationY.AccelerationRatio = acceleration;
            animationY.DecelerationRatio = deceleration;

            // Create a new storyboard to animate.
            Storyboard storyboard = new Storyboard();

            // Release the animated values when the animation ends; the completion
            // callback applies the target values.
            storyboard.FillBehavior = FillBehavior.Stop;

            // Apply the animation to the element's InteractiveTransform's scale
            // in the x and y directions.
            Storyboard.SetTarget(animationX, this);
            Storyboard.SetTarget(animationY, this);
            // Index 1 refers to the scale transform added second in the constructor.
            Storyboard.SetTargetProperty(animationX,
                new PropertyPath("InteractiveTransform.Children[1].ScaleX"));
            Storyboard.SetTargetProperty(animationY,
                new PropertyPath("InteractiveTransform.Children[1].ScaleY"));

            // Add the animation to the storyboard.
            storyboard.Children.Add(animationX);
            storyboard.Children.Add(animationY);

            // Assign a callback to the storyboard's completion event.
            storyboard.Completed += delegate(object sender, EventArgs e)
            {
                // Make sure the animation's final value has been applied.
                if (FillBehavior.Stop == storyboard.FillBehavior)
                {
                    // Both axes are written here, otherwise Stop would restore the scale from
                    // before the animation.
                    this.m_scaleTransform.ScaleX = scaleX;
                    this.m_scaleTransform.ScaleY = scaleY;
                }

                // This storyboard is no longer active.
                this.m_activeStoryboards.Remove(storyboard);

                NotifyInteractiveTransformAnimated();
                NotifyScaleTransformUpdated();
            };

            // Begin the storyboard.
            storyboard.Begin();

            // This is the only currently active storyboard for this animation.
            this.m_activeStoryboards.Clear();
            this.m_activeStoryboards.Add(storyboard);
        }

        /// <summary>
        /// X and Y are absolute offsets in parent units, not distances added to the current
        /// position.
        /// </summary>
        public void AnimateTranslate(double translateX, double translateY,
            double acceleration, double deceleration, TimeSpan duration)
        {
            // Create a new double animation which will animate the translate transform.
            DoubleAnimation animationX = new DoubleAnimation();
            DoubleAnimation animationY = new DoubleAnimation();
            animationX.To = translateX;
            animationY.To = translateY;
            animationX.Duration = duration;
            animationY.Duration = duration;
            animationX.AccelerationRatio = acceleration;
            animationX.DecelerationRatio = deceleration;
            animationY.AccelerationRatio = acceleration;
            animationY.DecelerationRatio = deceleration;

            // Create a new storyboard to animate.
            Storyboard storyboard = new Storyboard();

            // Release the animated values when the animation ends; the completion
            // callback applies the target values.
            storyboard.FillBehavior = FillBehavior.Stop;

            // Apply the animation to the element's InteractiveTransform's translate
            // in the x and y directions.
            Storyboard.SetTarget(animationX, this);
            Storyboard.SetTarget(animationY, this);
            // Index 2 refers to the translate transform added last in the constructor.
            Storyboard.SetTargetProperty(animationX,
                new PropertyPath("InteractiveTransform.Children[2].X"));
            Storyboard.SetTargetProperty(animationY,
                new PropertyPath("InteractiveTransform.Children[2].Y"));

            // Add the animation to the storyboard.
            storyboard.Children.Add(animationX);
            storyboard.Children.Add(animationY);

            // Assign a callback to the storyboard's completion event.
            storyboard.Completed += delegate(object sender, EventArgs e)
            {
                // Make sure the animation's final value has been applied.
                if (FillBehavior.Stop == storyboard.FillBehavior)
                {
                    // Both offsets are written here, otherwise Stop would move the element back to
                    // where it started.
                    this.m_translateTransform.X = translateX;
                    this.m_translateTransform.Y = translateY;
                }

                // This storyboard is no longer active.
                this.m_activeStoryboards.Remove(storyboard);

                NotifyInteractiveTransformAnimated();
                NotifyTranslateTransformUpdated();
            };

            // Begin the storyboard.
            storyboard.Begin();

            // This is the only currently active storyboard for this animation.
            this.m_activeStoryboards.Clear();
            this.m_activeStoryboards.Add(storyboard);
        }

        /// <summary>
        /// All three animations share one storyboard and one timing, so rotation and scale finish
        /// at the same instant.
        /// </summary>
        public void AnimateRotateScale(double angle, double scaleX, double scaleY,
            double acceleration, double deceleration, TimeSpan duration)
        {
            // Create new double animations which will animate the rotate and
            // scale transform.
            DoubleAnimation animationA = new DoubleAnimation();
            DoubleAnimation animationX = new DoubleAnimation();
            DoubleAnimation animationY = new DoubleAnimation();
            animationA.To = angle;
            animationX.To = scaleX;
            animationY.To = scaleY;
            animationA.Duration = duration;
            animationX.Duration = duration;
            animationY.Duration = duration;
            animationA.AccelerationRatio = acceleration;
            animationA.DecelerationRatio = deceleration;
            animationX.AccelerationRatio = acceleration;
            animationX.DecelerationRatio = deceleration;
            animationY.AccelerationRatio = acceleration;
            animationY.DecelerationRatio = deceleration;

            // Create a new storyboard to animate.
            Storyboard storyboard = new Storyboard();

            // Release the animated values when the animation ends; the completion
            // callback applies the target values.
            storyboard.FillBehavior = FillBehavior.Stop;

            // Apply the animation to the element's InteractiveTransform's rotation
            // and scale in the x and y directions.
            Storyboard.SetTarget(animationA, this);
            Storyboard.SetTarget(animationX, this);
            Storyboard.SetTarget(animationY, this);
            Storyboard.SetTargetProperty(animationA,
                new PropertyPath("InteractiveTransform.Children[0].Angle"));
            Storyboard.SetTargetProperty(animationX,
                new PropertyPath("InteractiveTransform.Children[1].ScaleX"));
            Storyboard.SetTargetProperty(animationY,
                new PropertyPath("InteractiveTransform.Children[1].ScaleY"));

            // Add the animation to the storyboard.
            storyboard.Children.Add(animationA);
            storyboard.Children.Add(animationX);
            storyboard.Children.Add(animationY);

            // Assign a callback to the storyboard's completion event.
            storyboard.Completed += delegate(object sender, EventArgs e)
            {
                // Make sure the animation's final value has been applied.
                if (FillBehavior.Stop == storyboard.FillBehavior)
                {
                    // All three values are written before the notifications below, so listeners
                    // read the final values.
                    this.m_rotateTransform.Angle = angle;
                    this.m_scaleTransform.ScaleX = scaleX;
                    this.m_scaleTransform.ScaleY = scaleY;
                }

                // This storyboard is no longer active.
                this.m_activeStoryboards.Remove(storyboard);

                NotifyInteractiveTransformAnimated();
                NotifyRotateTransformUpdated();
                NotifyScaleTransformUpdated();
                NotifyTranslateTransformUpdated();
            };

            // Begin the storyboard
            storyboard.Begin();

            // This is the only currently active storyboard for this animation.
            this.m_activeStoryboards.Clear();
            this.m_activeStoryboards.Add(storyboard);
        }

        /// <summary>
        /// Scale and position share one storyboard, so the element reaches its final size and place
        /// together.
        /// </summary>
        public void AnimateScaleTranslate(double scaleX, double scaleY,
            double translateX, double translateY, double acceleration,
            double deceleration, TimeSpan duration)
        {
            // Create new double animations which will animate the scale and
            // translate transforms.
            DoubleAnimation animationSX = new DoubleAnimation();
            DoubleAnimation animationSY = new DoubleAnimation();
            DoubleAnimation animationTX = new DoubleAnimation();
            DoubleAnimation animationTY = new DoubleAnimation();
            animationSX.To = scaleX;
            animationSY.To = scaleY;
            animationTX.To = translateX;
            animationTY.To = translateY;
            animationSX.Duration = duration;
            animationSY.Duration = duration;
            animationTX.Duration = duration;
            animationTY.Duration = duration;
            animationSX.AccelerationRatio = acceleration;
            animationSX.DecelerationRatio = deceleration;
            animationSY.AccelerationRatio = acceleration;
            animationSY.DecelerationRatio = deceleration;
            animationTX.AccelerationRatio = acceleration;
            animationTX.DecelerationRatio = deceleration;
            animationTY.AccelerationRatio = acceleration;
            animationTY.DecelerationRatio = deceleration;

            // Create a new storyboard to animate.
            Storyboard storyboard = new Storyboard();

            // Release the animated values when the animation ends; the completion
            // callback applies the target values.
            storyboard.FillBehavior = FillBehavior.Stop;

            // Apply the animation to the element's InteractiveTransform's scale
            // and translate in the x and y directions.
            Storyboard.SetTarget(animationSX, this);
            Storyboard.SetTarget(animationSY, this);
            Storyboard.SetTarget(animationTX, this);
            Storyboard.SetTarget(animationTY, this);
            Storyboard.SetTargetProperty(animationSX,
                new PropertyPath("InteractiveTransform.Children[1].ScaleX"));
            Storyboard.SetTargetProperty(animationSY,
                new PropertyPath("InteractiveTransform.Children[1].ScaleY"));
            Storyboard.SetTargetProperty(animationTX,
                new PropertyPath("InteractiveTransform.Children[2].X"));
            Storyboard.SetTargetProperty(animationTY,
                new PropertyPath("InteractiveTransform.Children[2].Y"));

            // Add the animation to the storyboard.
            storyboard.Children.Add(animationSX);
            storyboard.Children.Add(animationSY);
            storyboard.Children.Add(animationTX);
            storyboard.Children.Add(animationTY);

            // Assign a callback to the storyboard's completion event.
            storyboard.Completed += delegate(object sender, EventArgs e)
            {
                // Make sure the animation's final value has been applied.
                if (FillBehavior.Stop == storyboard.FillBehavior)
                {
                    // All four values are written before the notifications below, so listeners
                    // read the final values.
                    this.m_scaleTransform.ScaleX = scaleX;
                    this.m_scaleTransform.ScaleY = scaleY;
                    this.m_translateTransform.X = translateX;
                    this.m_translateTransform.Y = translateY;
                }

                // This storyboard is no longer active.
                this.m_activeStoryboards.Remove(storyboard);

                NotifyInteractiveTransformAnimated();
                NotifyRotateTransformUpdated();
                NotifyScaleTransformUpdated();
                NotifyTranslateTransformUpdated();
            };

            // Begin the storyboard.
            storyboard.Begin();

            // This is the only currently active storyboard for this animation.
            this.m_activeStoryboards.Clear();
            this.m_activeStoryboards.Add(storyboard);
        }

        /// <summary>
        /// Unlike the other Animate methods, this one takes a delay. The storyboard completes only
        /// after delay plus duration, and IsAnimating stays true during the delay.
        /// </summary>
        public void AnimateRotateTranslate(double angle, double translateX,
            double translateY, double acceleration, double deceleration,
            TimeSpan duration, TimeSpan delay)
        {
            // Create new double animations which will animate the rotate and
            // translate transform.
            DoubleAnimation animationA = new DoubleAnimation();
            DoubleAnimation animationX = new DoubleAnimation();
            DoubleAnimation animationY = new DoubleAnimation();
            animationA.To = angle;
            animationX.To = translateX;
            animationY.To = translateY;
            animationA.Duration = duration;
            animationX.Duration = duration;
            animationY.Duration = duration;
            animationA.AccelerationRatio = acceleration;
            animationX.AccelerationRatio = acceleration;
            animationY.AccelerationRatio = acceleration;
            // During the delay the animations have not yet started, so the transforms keep their
            // current values.
            animationA.BeginTime = delay;
            animationX.BeginTime = delay;
            animationY.BeginTime = delay;
            animationA.DecelerationRatio = deceleration;
            animationX.DecelerationRatio = deceleration;
            animationY.DecelerationRatio = deceleration;

            // Create a new storyboard to animate.
            Storyboard storyboard = new Storyboard();

            // Release the animated values when the animation ends; the completion
            // callback applies the target values.
            storyboard.FillBehavior = FillBehavior.Stop;

            // Apply the animation to the element's InteractiveTransform's rotation
            // and translate in the x and y directions.
            Storyboard.SetTarget(animationA, this);
            Storyboard.SetTarget(animationX, this);
            Storyboard.SetTarget(animationY, this);
            Storyboard.SetTargetProperty(animationA,
                new PropertyPath("InteractiveTransform.Children[0].Angle"));
            Storyboard.SetTargetProperty(animationX,
                new PropertyPath("InteractiveTransform.Children[2].X"));
            Storyboard.SetTargetProperty(animationY,
                new PropertyPath("InteractiveTransform.Children[2].Y"));

            // Add the animation to the storyboard.
            storyboard.Children.Add(animationA);
            storyboard.Children.Add(animationX);
            storyboard.Children.Add(animationY);

            // Assign a callback to the storyboard's completion event.
            storyboard.Completed += delegate(object sender, EventArgs e)
            {
                // Make sure the animation's final value has been applied.
                if (FillBehavior.Stop == storyboard.FillBehavior)
                {
                    this.m_rotateTransform.Angle = angle;
                    this.m_translateTransform.X = translateX;
                    this.m_translateTransform.Y = translateY;
                }

                // This storyboard is no longer active.
                this.m_activeStoryboards.Remove(storyboard);

                NotifyInteractiveTransformAnimated();
                NotifyRotateTransformUpdated();
                NotifyTranslateTransformUpdated();
            };

            // Begin the storyboard.
            storyboard.Begin();

            // This is the only currently active storyboard for this animation.
            this.m_activeStoryboards.Clear();
            this.m_activeStoryboards.Add(storyboard);
        }

        /// <summary>
        /// The caller owns the storyboard and must begin it. This method neither tracks it in
        /// IsAnimating nor raises any event. Duration and delay are in seconds, with no
        /// acceleration or deceleration.
        /// </summary>
        public void BuildRotationAnimation(Storyboard storyboard, double angle,
            double duration, double delay)
        {
            // Create a new double animation which will animate the angle property
            // of the rotate transform.
            DoubleAnimation animation = new DoubleAnimation();
            animation.To = angle;
            // A duration of 0.25 gives 250 ms, and a delay of 1 starts the animation one second
            // after the storyboard begins.
            animation.Duration = TimeSpan.FromSeconds(duration);
            animation.BeginTime = TimeSpan.FromSeconds(delay);

            // Apply the animation to the element's InteractiveTransform's Angle.
            Storyboard.SetTarget(animation, this);
            Storyboard.SetTargetProperty(animation,
                new PropertyPath("InteractiveTransform.Children[0].Angle"));

            // Add the animation to the storyboard.
            storyboard.Children.Add(animation);

            // Assign a callback to the animation's completion event.
            animation.Completed += delegate(object sender, EventArgs e)
            {
                // Make sure the animation's final value has been applied.
                if (FillBehavior.Stop == storyboard.FillBehavior)
                {
                    // This runs only if the caller's storyboard uses FillBehavior.Stop. With
                    // HoldEnd, the animated value stays in effect and the base Angle is left as it
                    // was.
                    this.m_rotateTransform.Angle = angle;
                }
            };
        }

        /// <summary>
        /// One value drives both axes, so the element keeps its proportions.
        /// </summary>
        public void BuildScaleAnimation(Storyboard storyboard, double scale,
            double duration, double delay)
        {
            // Create a new double animation which will animate the scale transform.
            DoubleAnimation animationX = new DoubleAnimation();
            DoubleAnimation animationY = new DoubleAnimation();
            animationX.To = scale;
            animationY.To = scale;
            animationX.Duration = TimeSpan.FromSeconds(duration);
            animationY.Duration = TimeSpan.FromSeconds(duration);
            animationX.BeginTime = TimeSpan.FromSeconds(delay);
            animationY.BeginTime = TimeSpan.FromSeconds(delay);

            // Apply the animation to the element's InteractiveTransform's scale in
            // the x and y directions.
            Storyboard.SetTarget(animationX, this);
            Storyboard.SetTarget(animationY, this);
            Storyboard.SetTargetProperty(animationX,
                new PropertyPath("InteractiveTransform.Children[1].ScaleX"));
            Storyboard.SetTargetProperty(animationY,
                new PropertyPath("InteractiveTransform.Children[1].ScaleY"));

            // Add the animations to the storyboard.
            storyboard.Children.Add(animationX);
            storyboard.Children.Add(animationY);

            // Assign a callback to the animation's completion event.
            animationX.Completed += delegate(object sender, EventArgs e)
            {
                // Make sure the animation's final value has been applied.
                if (FillBehavior.Stop == storyboard.FillBehavior)
                {
                    // Only animationX has a handler, so both axes are set here. This holds because
                    // the X and Y animations share duration and delay.
                    this.m_scaleTransform.ScaleX = scale;
                    this.m_scaleTransform.ScaleY = scale;
                }
            };
        }

        /// <summary>
        /// Only the horizontal scale is animated; ScaleY keeps its value.
        /// </summary>
        public void BuildScaleXAnimation(Storyboard storyboard, double scaleX,
            double duration, double delay)
        {
            // Create a new double animation which will animate the scale transform.
            DoubleAnimation animationX = new DoubleAnimation();
            animationX.To = scaleX;
            animationX.Duration = TimeSpan.FromSeconds(duration);
            animationX.BeginTime = TimeSpan.FromSeconds(delay);

            // Apply the animation to the element's InteractiveTransform's scale in
            // the x direction.
            Storyboard.SetTarget(animationX, this);
            Storyboard.SetTargetProperty(animationX,
                new PropertyPath("InteractiveTransform.Children[1].ScaleX"));

            // Add the animation to the storyboard.
            storyboard.Children.Add(animationX);

            // Assign a callback to the animation's completion event.
            animationX.Completed += delegate(object sender, EventArgs e)
            {
                // Make sure the animation's final value has been applied.
                if (FillBehavior.Stop == storyboard.FillBehavior)
                {
                    // This is set only under FillBehavior.Stop. Otherwise the held animated value
                    // stands in for the base value.
                    this.m_scaleTransform.ScaleX = scaleX;
                }
            };
        }

        /// <summary>
        /// Only the vertical scale is animated; ScaleX keeps its value.
        /// </summary>
        public void BuildScaleYAnimation(Storyboard storyboard, double scaleY,
            double duration, double delay)
        {
            // Create a new double animation which will animate the scale transform.
            DoubleAnimation animationY = new DoubleAnimation();
            animationY.To = scaleY;
            animationY.Duration = TimeSpan.FromSeconds(duration);
            animationY.BeginTime = TimeSpan.FromSeconds(delay);

            // Apply the animation to the element's InteractiveTransform's scale in
            // the y direction.
            Storyboard.SetTarget(animationY, this);
            Storyboard.SetTargetProperty(animationY,
                new PropertyPath("InteractiveTransform.Children[1].ScaleY"));

            // Add the animation to the storyboard.
            storyboard.Children.Add(animationY);

            // Assign a callback to the animation's completion event.
            animationY.Completed += delegate(object sender, EventArgs e)
            {
                // Make sure the animation's final value has been applied.
                if (FillBehavior.Stop == storyboard.FillBehavior)
                {
                    // This is set only under FillBehavior.Stop. Otherwise the held animated value
                    // stands in for the base value.
                    this.m_scaleTransform.ScaleY = scaleY;
                }
            };
        }

        /// <summary>
        /// The target point is an absolute offset in parent units. Duration and delay are in
        /// seconds.
        /// </summary>
        public void BuildTranslateAnimation(Storyboard storyboard,
            Point targetPoint, double duration, double delay)
        {
            // Create a new double animation which will animate the translate transform.
            DoubleAnimation animationX = new DoubleAnimation();
            animationX.To = targetPoint.X;
            animationX.Duration = TimeSpan.FromSeconds(duration);
            animationX.BeginTime = TimeSpan.FromSeconds(delay);
            DoubleAnimation animationY = new DoubleAnimation();
            animationY.To = targetPoint.Y;
            animationY.Duration = TimeSpan.FromSeconds(duration);
            animationY.BeginTime = TimeSpan.FromSeconds(delay);

            // Apply the animation to the element's InteractiveTransform's translate
            // in the x and y directions.
            Storyboard.SetTarget(animationX, this);
            Storyboard.SetTargetProperty(animationX,
                new PropertyPath("InteractiveTransform.Children[2].X"));
            Storyboard.SetTarget(animationY, this);
            Storyboard.SetTargetProperty(animationY,
                new PropertyPath("InteractiveTransform.Children[2].Y"));

            // Add the animations to the storyboard.
            storyboard.Children.Add(animationX);
            storyboard.Children.Add(animationY);

            // One handler on animationX writes both axes, relying on both animations having the
            // same duration and delay.
            animationX.Completed += delegate(object sender, EventArgs e)
            {
                // Make sure the animation's final value has been applied.
                if (FillBehavior.Stop == storyboard.FillBehavior)
                {
                    this.m_translateTransform.X = targetPoint.X;
                    this.m_translateTransform.Y = targetPoint.Y;
                }
            };
        }

        /// <summary>
        /// All five animations share one storyboard and timing, so the element turns, resizes and
        /// moves as one motion.
        /// </summary>
        public void AnimateRotateScaleTranslate(double angle, double scaleX,
            double scaleY, double translateX, double translateY,
            double acceleration, double deceleration, TimeSpan duration)
        {
            // Create new double animations which will animate the rotate, scale
            // and translate transforms.
            DoubleAnimation animationA = new DoubleAnimation();
            DoubleAnimation animationSX = new DoubleAnimation();
            DoubleAnimation animationSY = new DoubleAnimation();
            DoubleAnimation animationTX = new DoubleAnimation();
            DoubleAnimation animationTY = new DoubleAnimation();
            animationA.To = angle;
            animationSX.To = scaleX;
            animationSY.To = scaleY;
            animationTX.To = translateX;
            animationTY.To = translateY;
            animationA.Duration = duration;
            animationSX.Duration = duration;
            animationSY.Duration = duration;
            animationTX.Duration = duration;
            animationTY.Duration = duration;
            animationA.AccelerationRatio = acceleration;
            animationA.DecelerationRatio = deceleration;
            animationSX.AccelerationRatio = acceleration;
            animationSX.DecelerationRatio = deceleration;
            animationSY.AccelerationRatio = acceleration;
            animationSY.DecelerationRatio = deceleration;
            animationTX.AccelerationRatio = acceleration;
            animationTX.DecelerationRatio = deceleration;
            animationTY.AccelerationRatio = acceleration;
            animationTY.DecelerationRatio = deceleration;

            // Create a new storyboard to animate.
            Storyboard storyboard = new Storyboard();

            // Release the animated values when the animation ends; the completion
            // callback applies the target values.
            storyboard.FillBehavior = FillBehavior.Stop;

            // Apply the animation to the element's InteractiveTransform's rotation,
            // scale and translate in the x and y directions.
            Storyboard.SetTarget(animationA, this);
            Storyboard.SetTarget(animationSX, this);
            Storyboard.SetTarget(animationSY, this);
            Storyboard.SetTarget(animationTX, this);
            Storyboard.SetTarget(animationTY, this);
            Storyboard.SetTargetProperty(animationA,
                new PropertyPath("InteractiveTransform.Children[0].Angle"));
            Storyboard.SetTargetProperty(animationSX,
                new PropertyPath("InteractiveTransform.Children[1].ScaleX"));
            Storyboard.SetTargetProperty(animationSY,
                new PropertyPath("InteractiveTransform.Children[1].ScaleY"));
            Storyboard.SetTargetProperty(animationTX,
                new PropertyPath("InteractiveTransform.Children[2].X"));
            Storyboard.SetTargetProperty(animationTY,
                new PropertyPath("InteractiveTransform.Children[2].Y"));

            // Add the animation to the storyboard.
            storyboard.Children.Add(animationA);
            storyboard.Children.Add(animationSX);
            storyboard.Children.Add(animationSY);
            storyboard.Children.Add(animationTX);
            storyboard.Children.Add(animationTY);

            // Assign a callback to the storyboard's completion event.
            storyboard.Completed += delegate(object sender, EventArgs e)
            {
                // Make sure the animation's final value has been applied.
                if (FillBehavior.Stop == storyboard.FillBehavior)
                {
                    // All five values are written before any listener is notified.
                    this.m_rotateTransform.Angle = angle;
                    this.m_scaleTransform.ScaleX = scaleX;
                    this.m_scaleTransform.ScaleY = scaleY;
                    this.m_translateTransform.X = translateX;
                    this.m_translateTransform.Y = translateY;
                }

                // This storyboard is no longer active.
                this.m_activeStoryboards.Remove(storyboard);

                NotifyInteractiveTransformAnimated();
                NotifyRotateTransformUpdated();
                NotifyScaleTransformUpdated();
                NotifyTranslateTransformUpdated();
            };

            // Begin the storyboard.
            storyboard.Begin();

            // This is the only currently active storyboard for this animation.
            this.m_activeStoryboards.Clear();
            this.m_activeStoryboards.Add(storyboard);
        }

        /// <summary>
        /// This brings Angle into the range -180 to 180 without changing the on-screen orientation.
        /// For example, 540 becomes 180, 190 becomes -170 and -190 becomes 170. Exactly 180 or -180
        /// is left unchanged.
        /// </summary>
        public void NormalizeRotation()
        {
            // After normalizing 350 to -10, animating to 10 turns 20 degrees instead of 340.
            double angle = this.m_rotateTransform.Angle;

            // Decrease angle until it's no more than 180 degrees. The real
            // orientation of an asset does not change, just the angle.
            while (angle > 180.0)
            {
                angle -= 360.0;
            }

            // Do the same as just explained for negative angles.
            while (angle < -180.0)
            {
                angle += 360.0;
            }

            // This sets the base value. While a storyboard animates Angle, the animated value
            // renders instead until it ends.
            this.m_rotateTransform.Angle = angle;
        }

        /// <summary>
        /// Unlike NotifyInteractiveTransformAnimated, this raises RestPositionReached whether or
        /// not a storyboard is active.
        /// </summary>
        public void OnRestPositionReached()
        {
            if (null != this.RestPositionReached)
            {
                this.RestPositionReached(this, new EventArgs());
            }
        }

        /// <summary>
        /// After any Animate call this holds at most one storyboard. Completed handlers remove it,
        /// and the Build methods never add to it.
        /// </summary>
        private List<Storyboard> m_activeStoryboards = new List<Storyboard>();
    }
}
