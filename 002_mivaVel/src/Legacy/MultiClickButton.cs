using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace mivaVel.Legacy
{
    /// <summary>
    /// Base of the MP buttons: an image button driven by multipoint pointers. MultiClickComplete
    /// is raised once per press when enough pointers are down on it at the same time: one for a
    /// single-touch button, otherwise two, so a stray touch cannot close or shut down the table.
    /// Subclasses call Initialize before using ButtonImage, myPosition or ImageRotation.
    /// </summary>
    public class MultiClickButton : UserControl, MultiTouchClient
    {
        private const int kButtonSize = 100;
        private const int kMultiTouchCount = 2;
        private const int kAnimationMs = 500;

        protected Image ButtonImage;
        protected TranslateTransform myPosition;
        protected RotateTransform ImageRotation;

        private double m_DestinationAngle = 0;
        private bool m_fSingleTouch = false;
        private bool m_fCompleted = false;
        private List<int> m_Pointers = new List<int>();

        public event EventHandler MultiClickComplete;

        /// <summary>
        /// The angle the image turns to in AnimateToPosition.
        /// </summary>
        public double DestinationAngle
        {
            get { return m_DestinationAngle; }
            set { m_DestinationAngle = value; }
        }

        public bool IsSingleTouch
        {
            get { return m_fSingleTouch; }
            set { m_fSingleTouch = value; }
        }

        protected void Initialize()
        {
            Width = kButtonSize;
            Height = kButtonSize;

            ImageRotation = new RotateTransform(m_DestinationAngle, kButtonSize / 2, kButtonSize / 2);
            ButtonImage = new Image();
            ButtonImage.Stretch = Stretch.Fill;
            ButtonImage.RenderTransform = ImageRotation;
            Content = ButtonImage;

            myPosition = new TranslateTransform();
            RenderTransform = myPosition;
        }

        /// <summary>
        /// Slides the button to (x, y) and turns its image to DestinationAngle.
        /// </summary>
        public void AnimateToPosition(double x, double y)
        {
            myPosition.BeginAnimation(TranslateTransform.XProperty, NewAnimation(myPosition.X, x));
            myPosition.BeginAnimation(TranslateTransform.YProperty, NewAnimation(myPosition.Y, y));
            ImageRotation.BeginAnimation(RotateTransform.AngleProperty, NewAnimation(ImageRotation.Angle, m_DestinationAngle));
        }

        private DoubleAnimation NewAnimation(double from, double to)
        {
            // HoldEnd keeps the end value once the animation is over.
            DoubleAnimation animation = DorreLin.GetDefaultAnimation(from, to, TimeSpan.FromMilliseconds(kAnimationMs));
            animation.FillBehavior = FillBehavior.HoldEnd;
            return animation;
        }

        public PointerType OnPointerDown(int ID, Point pt)
        {
            if (!m_Pointers.Contains(ID))
                m_Pointers.Add(ID);

            if (!m_fCompleted && m_Pointers.Count >= (m_fSingleTouch ? 1 : kMultiTouchCount))
            {
                m_fCompleted = true;
                if (null != MultiClickComplete)
                    MultiClickComplete(this, EventArgs.Empty);
            }
            return PointerType.PT_DEFAULT;
        }

        public PointerType OnPointerMove(int ID, Point pt, bool bStillInControl)
        {
            return PointerType.PT_DEFAULT;
        }

        public void OnPointerUp(int ID, Point pt, bool bStillInControl)
        {
            m_Pointers.Remove(ID);
            // The next press may complete again once every pointer is off.
            if (0 == m_Pointers.Count)
                m_fCompleted = false;
        }

        public UIElement GetRelatedUIElement()
        {
            return this;
        }

        public bool IsContactOnPopup(Point ptScreen)
        {
            return false;
        }

        public bool HandlesElement(UIElement el)
        {
            return el == this || IsAncestorOf(el);
        }
    }
}
