/*
 * Detects a tap on a draggable border and raises DraggableNeedsAudio for it. Touch down stores the
 * point and starts a half-second timer whose first tick only stops it. Touch up counts as a tap
 * when the timer is still running and the release point lies within 10 pixels of the stored point.
 * The timer is stopped on every touch up, so each tap needs its own touch down.
 */
using System;
using System.Windows.Threading;
using System.Windows;

namespace mivaVel.Legacy
{
    public class AudioHandler
    {
        public delegate void DraggableNeedsAudioEventHandler();

        private const double TAP_TIME = 500; // half a second
        private const int TAP_RADIUS = 10; // 10 pixels of movement allowed

        public event DraggableNeedsAudioEventHandler DraggableNeedsAudio;

        DraggableObjectBorder _parent;
        DispatcherTimer m_timer;
        Point m_touchDownPosition;

        public AudioHandler(DraggableObjectBorder parent)
        {
            _parent = parent;
            m_timer = new DispatcherTimer();
            m_timer.Interval = TimeSpan.FromMilliseconds(TAP_TIME);
            m_timer.Tick += new EventHandler(m_timer_Tick);
        }

        private void NotifyDraggableNeedsAudio()
        {
            // With no subscribers the notification is skipped.
            if (DraggableNeedsAudio == null)
                return;
            DraggableNeedsAudio();
        }
        private void m_timer_Tick(object sender, EventArgs e)
        {
            m_timer.Stop();
        }

        public void DraggableObjectBorder_TouchUp(object sender, int ID, Point p, bool inCentre)
        {
            // The release point is converted from the border's coordinates to screen coordinates
            // and then into the coordinates of the border's parent.
            Point upPoint = ((UIElement)this._parent.Parent).PointFromScreen(this._parent.PointToScreen(p));
            if (this.m_timer.IsEnabled)
            {
                // Example: down at (100,100) and up at (106,108) are exactly 10 pixels apart,
                // which is not a tap, since the test is strictly less than.
                if (Math.Sqrt(Math.Pow(this.m_touchDownPosition.X - upPoint.X, 2) + Math.Pow(this.m_touchDownPosition.Y - upPoint.Y, 2)) < TAP_RADIUS)
                {
                    this.NotifyDraggableNeedsAudio();
                }
            }

            this.m_timer.Stop();
        }

        public void DraggableObjectBorder_TouchDown(object sender, int ID, Point p, bool inCentre)
        {
            this.m_touchDownPosition = new Point(p.X, p.Y);
            this.m_timer.Start();
        }
    }
}
