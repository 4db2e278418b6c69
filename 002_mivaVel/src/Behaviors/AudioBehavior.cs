/*
 * Detects a tap on the attached element and asks TableManager to play the configured audio.
 * OnAttached registers touch down and up handlers with TouchInputManager. The down handler stores
 * the position and tick count, and the up handler calls PlayAudio only for a short, nearly
 * stationary touch. m_Playing blocks new requests until the completion callback clears it.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;
using mivaVel.Input;
using mivaVel.Overlay;
using mivaVel.Table;

namespace mivaVel.Behaviors
{
    /// <summary>
    /// Plays audio when the element is tapped.
    /// </summary>
    public class AudioBehavior : Behavior<InteractiveFrameworkElement>
    {
        /// <summary>
        /// A touch counts as a tap only if it is released within TAP_TIME milliseconds of the press
        /// and within TAP_RADIUS units of the press point.
        /// </summary>
        private const int TAP_TIME      = 500;
        private const int TAP_RADIUS    = 10;

        private AudioMode m_AudioMode;
        private string m_AudioContent;
        private FrameworkElement m_Element;
        private int m_StartTime;
        private bool m_Playing;
        private Point m_Position;

        public AudioMode AudioMode
        {
            get { return m_AudioMode; }
            set { m_AudioMode = value; }
        }

        public string AudioContent
        {
            get { return m_AudioContent; }
            set { m_AudioContent = value; }
        }

        /// <summary>
        /// Called before/after the behavior is attached to an AssociatedObject
        /// </summary>
        /// <remarks>Override this to hook up functionality to the AssociatedObject</remarks>
        protected override void OnAttached()
        {
            base.OnAttached();
            // Kept so OnDetaching can remove the handlers from the same element they were added
            // to.
            m_Element = AssociatedObject.FrameworkElement;
            m_StartTime = -1;
            m_Playing = false;

            TouchInputManager.AddTouchContactDownHandler(m_Element, AudioBehavior_ContactDown);
            TouchInputManager.AddTouchContactUpHandler(m_Element, AudioBehavior_ContactUp);
        }

        /// <summary>
        /// Called when behavior is going to be detached
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            TouchInputManager.RemoveTouchContactDownHandler(m_Element, AudioBehavior_ContactDown);
            TouchInputManager.RemoveTouchContactUpHandler(m_Element, AudioBehavior_ContactUp);
        }

        private void AudioBehavior_ContactDown(object sender, TouchContactEventArgs e)
        {
            m_Position = e.TouchContact.Position;
            m_StartTime = System.Environment.TickCount;
        }

        private void AudioBehavior_ContactUp(object sender, TouchContactEventArgs e)
        {
            // Example: pressed at tick 1000 and released at 1400 gives 400, below 500, so it may
            // be a tap; a release at 1600 gives 600 and is ignored.
            int elapsed = System.Environment.TickCount - m_StartTime;
            if (elapsed < TAP_TIME)
            {
                Point pos = e.TouchContact.Position;
                // Straight-line distance between press and release. For a press at (0,0) and a
                // release at (6,8) it is exactly 10, which is not below 10, so no audio plays.
                if (Math.Sqrt(Math.Pow(m_Position.X - pos.X, 2.0) + Math.Pow(m_Position.Y - pos.Y, 2.0)) < TAP_RADIUS)
                {
                    PlayAudio();
                }
            }
            m_StartTime = -1;
        }

        private void PlayAudio()
        {
            if (m_AudioMode == AudioMode.None)
                return;
            if (m_AudioContent == null)
                return;

            // Ignore clicks while playing
            if (m_Playing)
                return;

            // m_Playing takes the returned value, so a false result lets the next tap try again
            // without waiting for PlayAudioFinished.
            m_Playing = TableManager.PlayAudio(
                    m_AudioMode,
                    m_AudioContent,
                    PlayAudioFinished);
        }

        private void PlayAudioFinished()
        {
            m_Playing = false;
        }

    }
}
