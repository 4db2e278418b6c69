/*
 * Builds a touch image element with move-to-top, the two manipulation modes, flicking and optional
 * presentation scaling turned on, sizes it from the bitmap's pixel dimensions, then places,
 * rotates and clamps its starting scale between MinScale and MaxScale.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using mivaVel.Behaviors;
using System.Windows.Controls;

namespace mivaVel.Controls
{
    /// <summary>
    /// Provides the a class for imported images
    /// </summary>
    public class DraggableImage : DraggableBorder
    {
        /// <summary>
        /// Instantiates a draggable image
        /// </summary>
        public DraggableImage(Point position, Size targetSize, double angle, BitmapImage bmpImg, bool presentation, double minScale, double maxScale) 
        {
            IsMoveToTopOnTouchEnabled = true;
            IsRNTEnabled = true;
            IsRSTEnabled = true;
            IsFlickEnabled = true;
            IsPresentationScalingEnabled = presentation;
            MaxScale = maxScale;
            MinScale = minScale;

            // With presentation scaling on, equal limits would give the element no scale range, so
            // MaxScale is lifted 0.2 above MinScale; for example 1.0 and 1.0 become 1.0 and 1.2.
            if((MaxScale == MinScale) && (IsPresentationScalingEnabled))
                MaxScale = MinScale + 0.2;

            Image img = new Image();
            img.Source = bmpImg;
            this.Content = img;

            Size scale = GetImageScale(bmpImg.PixelWidth, bmpImg.PixelHeight, targetSize.Width, targetSize.Height);

            this.Width = scale.Width;
            this.Height = scale.Height;

            TranslateTransform.X = position.X;
            TranslateTransform.Y = position.Y;
            RotateTransform.Angle = angle;

            // If either axis is below MinScale, both axes are set to it; only otherwise is either
            // axis checked against MaxScale, which again sets both.
            if (ScaleTransform.ScaleX < MinScale || ScaleTransform.ScaleY < MinScale)
            {
                ScaleTransform.ScaleX = MinScale;
                ScaleTransform.ScaleY = MinScale;
            }
            else if (ScaleTransform.ScaleX > MaxScale || ScaleTransform.ScaleY > MaxScale)
            {
                ScaleTransform.ScaleX = MaxScale;
                ScaleTransform.ScaleY = MaxScale;
            }
        }

        /// <summary>
        /// The longer pixel side sets the ratio, with width used on ties: 800x600 into a 400x400
        /// target gives ratio 0.5 and a 400x300 size.
        /// </summary>
        private Size GetImageScale(double srcWidth, double srcHeight, double targetWidth, double targetHeight)
        {
            double ratio = 0;
            if (srcHeight > srcWidth)
            {
                ratio = targetHeight / srcHeight;
            }
            else
            {
                ratio = targetWidth / srcWidth;
            }
            return new Size(srcWidth * ratio, srcHeight * ratio);
        }
    }
}
