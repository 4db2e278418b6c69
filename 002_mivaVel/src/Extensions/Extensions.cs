using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace mivaVel.Extensions
{
    public static class Extensions
    {
        #region Animation

        /// <summary>
        /// A key frame's value and its time in milliseconds from the start of the animation.
        /// </summary>
        public class KeyFramePair
        {
            private double m_value;
            private double m_milliseconds;

            public KeyFramePair(double value, double milliseconds)
            {
                m_value = value;
                m_milliseconds = milliseconds;
            }

            public double Value
            {
                get { return m_value; }
            }

            public double Milliseconds
            {
                get { return m_milliseconds; }
            }
        }

        /// <summary>
        /// Adds one key frame of type T per pair, in the order given.
        /// </summary>
        public static void BuildFrames<T>(DoubleKeyFrameCollection keyFrames, KeyFramePair[] pairs) where T : DoubleKeyFrame, new()
        {
            foreach (KeyFramePair pair in pairs)
            {
                T keyFrame = new T();
                keyFrame.Value = pair.Value;
                keyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(pair.Milliseconds));
                keyFrames.Add(keyFrame);
            }
        }

        #endregion

        #region BitmapImage

        /// <summary>
        /// bitmapData is encoded image data, as the image library holds it.
        /// </summary>
        public static void SetSource(this BitmapImage bitmapImage, byte[] bitmapData)
        {
            bitmapImage.SetSource(new MemoryStream(bitmapData));
        }

        public static Brush BrushFromBitmap(byte[] bitmapData)
        {
            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.SetSource(bitmapData);
            return new ImageBrush(bitmapImage);
        }

        #endregion

        #region FrameworkElement

        /// <summary>
        /// Elements not yet laid out have no ActualWidth: Width is used then, and without one the
        /// width the element measures to.
        /// </summary>
        public static double GetProbableWidth(this FrameworkElement frameworkElement)
        {
            if (0 < frameworkElement.ActualWidth)
            {
                return frameworkElement.ActualWidth;
            }
            if (!double.IsNaN(frameworkElement.Width))
            {
                return frameworkElement.Width;
            }
            frameworkElement.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return frameworkElement.DesiredSize.Width;
        }

        public static double GetProbableHeight(this FrameworkElement frameworkElement)
        {
            if (0 < frameworkElement.ActualHeight)
            {
                return frameworkElement.ActualHeight;
            }
            if (!double.IsNaN(frameworkElement.Height))
            {
                return frameworkElement.Height;
            }
            frameworkElement.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return frameworkElement.DesiredSize.Height;
        }

        /// <summary>
        /// The element's own bounds, in its own coordinates.
        /// </summary>
        public static Rect GetBoundingRect(this FrameworkElement frameworkElement)
        {
            return new Rect(0, 0, frameworkElement.GetProbableWidth(), frameworkElement.GetProbableHeight());
        }

        #endregion
    }
}
