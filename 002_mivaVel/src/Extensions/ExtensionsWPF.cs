using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Shapes;

namespace mivaVel.Extensions
{
    public static class ExtensionsWPF
    {
        /// <summary>
        /// Default number of horizontal/vertical pixels checked between frameworkElements when determining whether two frameworkElements intersect.
        /// Higher numbers will result in faster intersect calculations, but less accurate results.
        /// Lower numbers will result in slower intersect calculations, but more accurate results.
        /// </summary>
        private const int DefaultIntersectPixelAccuracy = 32;
        #region BitmapImage

        /// <summary>
        /// EndInit decodes from the stream, so the stream must already be positioned at the image
        /// data and still be open.
        /// </summary>
        public static void SetSource(this BitmapImage bitmapImage, Stream streamSource)
        {
            bitmapImage.BeginInit();
            bitmapImage.StreamSource = streamSource;
            bitmapImage.EndInit();
        }

        #endregion

        #region MediaElement
         
        /// <summary>
        /// Raised on every call, so each clip in this process gets its own file name instead of
        /// overwriting one that may still be playing.
        /// </summary>
        static int m_mediaElementFileIndex = 0;

        public static void SetSource(this MediaElement mediaElement, byte[] streamSource)
        {
            SetSource(mediaElement, streamSource, ".mp3");
        }

        public static void SetSource(this MediaElement mediaElement, byte[] streamSource, string fileSuffix)
        {
            //write a temp file to the hard drive
            string tempMediaElementSource = Environment.GetEnvironmentVariable("TEMP") + "\\Media" + m_mediaElementFileIndex++ + fileSuffix;
            FileStream tempStream = new FileStream(tempMediaElementSource, FileMode.Create);
            tempStream.Write(streamSource, 0, streamSource.Length);
            // The stream is closed before Source is set so the player opens a complete file.
            tempStream.Close();

            mediaElement.Source = new Uri(tempMediaElementSource, UriKind.Absolute);
        }

        public static void SetManualPlayback(this MediaElement mediaElement, bool manualPlayback)
        {
            // Manual keeps the clip from starting on load; the caller has to call Play.
            if (manualPlayback)
                mediaElement.LoadedBehavior = MediaState.Manual;
            else
                mediaElement.LoadedBehavior = MediaState.Play;
        }
        #endregion

        #region FrameworkElement
        /// <summary>
        /// Rendering happens at 96 DPI, so one device-independent unit maps to one bitmap pixel.
        /// The size is truncated to whole pixels.
        /// </summary>
        public static BitmapSource GetBitmap(this FrameworkElement frameworkElement)
        {
            Size corrected = new Size(frameworkElement.GetProbableWidth(), frameworkElement.GetProbableHeight());
            // An element outside a live tree has no layout until Measure and Arrange run, and it
            // would render empty without them.
            frameworkElement.Measure(corrected);
            frameworkElement.Arrange(new Rect(corrected));

            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)corrected.Width, (int)corrected.Height, 96, 96, PixelFormats.Default);
            bitmap.Render(frameworkElement);

            return bitmap;
        }

        public static BitmapSource GetBitmap(this FrameworkElement frameworkElement, int width, int height)
        {
            Size corrected = new Size(width, height);
            frameworkElement.Measure(corrected);
            frameworkElement.Arrange(new Rect(corrected));

            RenderTargetBitmap bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Default);
            bitmap.Render(frameworkElement);

            return bitmap;
        }

        //Add a little more functionality as far as rendering with a transform is concerned.  
        //An encountered restriction making this class necessary is that elements derived from Shape
        //(polygons, ellipses, etc...) do not render onto the visual brys when a transform is applied to them.
        //Where as with regular elements, the transform is rendered regardless of the content (as you might expect)
        //HOWEVER this code is entirely dependant on the visual being rendered as the child of a both Grid and many levels deep.
        //If these levels do not exist, the visual will not be displayed on the returned BitmapSource.
        //The following works around this restriction by injecting a grid into the mix.
        public static BitmapSource GetBitmap(this FrameworkElement frameworkElement, int width, int height, System.Windows.Media.Transform transform)
        {
            Size corrected = new Size(width, height);
            frameworkElement.Measure(corrected);
            frameworkElement.Arrange(new Rect(corrected));
            frameworkElement.RenderTransform = transform;

            // Adding the element to the holder grid makes the grid its parent, so the element must
            // not already have one, and it stays in the grid afterwards.
            Grid shapeGridHolder = new Grid();
            shapeGridHolder.Children.Add(frameworkElement);


            // Pbgra32 keeps the alpha channel, so anything outside the shape stays transparent.
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)corrected.Width, (int)corrected.Height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(shapeGridHolder);

            return bitmap;
        }

        /// <summary>
        /// obj must be a byte[] of encoded image data; any other type fails the cast.
        /// </summary>
        public static void SetFill(this Rectangle rect, object obj, Size size)
        {
            #region create source
            Canvas background = new Canvas();
            System.Windows.Media.ImageBrush img = new System.Windows.Media.ImageBrush();
            System.Windows.Media.Imaging.BitmapImage bmp = new System.Windows.Media.Imaging.BitmapImage();
            bmp.SetSource((byte[])obj);
            img.ImageSource = bmp;
            background.Width = size.Width;
            background.Height = size.Height;
            Rectangle rct = new Rectangle();
            rct.Fill = img;

            rct.Width = background.Width;
            rct.Height = background.Height;
            background.Children.Add(rct);
            ImageBrush source = new ImageBrush();
            // Rendering through a canvas bakes the image into a bitmap of exactly the requested
            // size.
            source.ImageSource = background.GetBitmap((int)size.Width, (int)size.Height);
            #endregion

            rect.Fill = source;
            rect.Width = size.Width;
            rect.Height = size.Height;
        }
        #endregion

        #region Control
        public static void SetBackground(this System.Windows.Controls.Control control, byte[] bmp)
        {
            control.Background = Extensions.BrushFromBitmap(bmp);
        }
        #endregion

        /// <summary>
        /// Detects whether the bounds of two FrameworkElements are located anywhere on the other.
        /// For example, if half the width of two FrameworkElements is overlapping, the intersect operation detects an intersect and returns true.
        /// NOTE: Not viable on framework elements with transforms applied.
        /// </summary>
        /// <param name="thisFrameworkElement">The framework element to check with the other framework element with regards to screen intersection.</param>
        /// <param name="otherFrameworkElement">The framework element to check against with regards to screen intersection.</param>
        /// <returns>True or false as to whether one framework element intersects with the other.</returns>
        public static bool Intersects(this FrameworkElement thisFrameworkElement, FrameworkElement otherFrameworkElement)
        {
            return thisFrameworkElement.Intersects(otherFrameworkElement, 0);
        }

        /// <summary>
        /// Detects whether the bounds of two FrameworkElements are located anywhere on the other.
        /// However if the percentage of overlapping area remains below the defined areaRatio, the effects of an intersect operation are ignored and false is returned.
        /// NOTE: Not viable on framework elements with transforms applied.
        /// </summary>
        /// <param name="thisFrameworkElement">The framework element to check with the other framework element with regards to screen intersection.</param>
        /// <param name="otherFrameworkElement">The framework element to check against with regards to screen intersection.</param>
        /// <param name="areaRatio">The percentage of overlapping area needed in order to succeed the intersect test.</param>
        /// <returns>True or false as to whether one framework element intersects with the other.</returns>
        public static bool Intersects(this FrameworkElement thisFrameworkElement, FrameworkElement otherFrameworkElement, double areaRatio)
        {
            return thisFrameworkElement.Intersects(otherFrameworkElement, areaRatio, DefaultIntersectPixelAccuracy);
        }

        /// <summary>
        /// Detects whether the bounds of two FrameworkElements are located anywhere on the other.
        /// However if the percentage of overlapping area remains below the defined areaRatio, the effects of an intersect operation are ignored and false is returned.
        /// Higher pixel accuracy numbers will result in faster intersect calculations, but less accurate results.
        /// Lower numbers will result in slower intersect calculations, but more accurate results.
        /// NOTE: Not viable on framework elements with transforms applied.
        /// </summary>
        /// <param name="thisFrameworkElement">The framework element to check with the other framework element with regards to screen intersection.</param>
        /// <param name="otherFrameworkElement">The framework element to check against with regards to screen intersection.</param>
        /// <param name="areaRatio">The percentage of overlapping area needed in order to succeed the intersect test.</param>
        /// <param name="pixelAccuracy">Number of arithmetic horizontal/vertical pixels checked for a hit during an intersection test.</param>
        /// <returns>True or false as to whether one framework element intersects with the other.</returns>
        public static bool Intersects(this FrameworkElement thisFrameworkElement, FrameworkElement otherFrameworkElement, double areaRatio, int pixelAccuracy)
        {
            // Parent is the logical parent. Both elements must share that same direct parent,
            // otherwise the result is false even if they overlap on screen.
            UIElement parentOfThisFrame = thisFrameworkElement.Parent as UIElement;
            UIElement parentOfOtherFrame = otherFrameworkElement.Parent as UIElement;
            if (null == parentOfThisFrame ||
                null == parentOfOtherFrame ||
                parentOfThisFrame != parentOfOtherFrame)
                return false; // not in the same visual tree

            GeneralTransform thisFrameworkElementToParentTransform = thisFrameworkElement.TransformToVisual(parentOfThisFrame);
            GeneralTransform otherFrameworkElementToParentTransform = otherFrameworkElement.TransformToVisual(parentOfOtherFrame);
            Rect thisFrameworkElementBounds = thisFrameworkElementToParentTransform.TransformBounds(thisFrameworkElement.GetBoundingRect());
            Rect otherFrameworkElementBounds = otherFrameworkElementToParentTransform.TransformBounds(otherFrameworkElement.GetBoundingRect());

            Rect tempBounds = thisFrameworkElementBounds;
            tempBounds.Intersect(otherFrameworkElementBounds);
            // Intersect sets the rect to Empty when the bounds do not overlap at all, which skips
            // the sampling below.
            if (Rect.Empty == tempBounds)
                return false;

            //Select the framework element that has the smaller area for a better hit testing speed
            Rect smallerFrameworkElementBounds;
            if (thisFrameworkElementBounds.Width * thisFrameworkElementBounds.Height < otherFrameworkElementBounds.Width * otherFrameworkElementBounds.Height)
                smallerFrameworkElementBounds = thisFrameworkElementBounds;
            else
                smallerFrameworkElementBounds = otherFrameworkElementBounds;

            int actualArea = 0;
            Point currentPointInParentSpace = new Point();
            // Samples a grid with a spacing of pixelAccuracy over the smaller bounding box and
            // hit-tests each point against the other element. pixelAccuracy must be positive,
            // because zero would never advance either loop.
            for (int i = (int)smallerFrameworkElementBounds.X; i < (int)(smallerFrameworkElementBounds.X + smallerFrameworkElementBounds.Width); i += pixelAccuracy)
            {
                for (int j = (int)smallerFrameworkElementBounds.Y; j < (int)(smallerFrameworkElementBounds.Y + smallerFrameworkElementBounds.Height); j += pixelAccuracy)
                {
                    currentPointInParentSpace.X = i;
                    currentPointInParentSpace.Y = j;

                    // The sample is in the shared parent's coordinates and has to be moved into
                    // the other element's space before the hit test.
                    currentPointInParentSpace = parentOfThisFrame.TranslatePoint(currentPointInParentSpace, otherFrameworkElement);
                    HitTestResult hitResult = VisualTreeHelper.HitTest(otherFrameworkElement, currentPointInParentSpace);
                    if (null != hitResult)
                    {
                        // An areaRatio of zero means any single hit is enough, so sampling stops
                        // early.
                        if (0 == areaRatio) return true;
                        actualArea++;
                    }
                }
            }

            if (0 != areaRatio)
            {
                //Perform calculation to determine percentage of overlap
                double thisFrameworkElementArea = thisFrameworkElement.GetProbableWidth() * thisFrameworkElement.GetProbableHeight();

                //The actual area is multiplied by the pixel accuracy twice in order to get the actual area difference.
                //This stops asymmetrics between the results of different pixel accuracy results
                if (((actualArea * pixelAccuracy * pixelAccuracy) / thisFrameworkElementArea) >= areaRatio)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Detects whether the specified point is located anywhere on the visual target of the framework element.
        /// </summary>
        /// <param name="thisFrameworkElement">The framework element that is a possible intersection with the point specified.</param>
        /// <param name="root">The root visual occurence to transpose from.</param>
        /// <param name="point">The point at which to check for intersections.</param>
        /// <returns>True or false as to whether the framework element intersects with the point specified.</returns>
        public static bool IntersectsPoint(this FrameworkElement thisFrameworkElement, FrameworkElement root, Point point)
        {
            // The point is given in root's coordinates and is translated into this element's space
            // before the hit test.
            HitTestResult result = VisualTreeHelper.HitTest(thisFrameworkElement, root.TranslatePoint(point, thisFrameworkElement));
            return null != result;
        }
    }
}
