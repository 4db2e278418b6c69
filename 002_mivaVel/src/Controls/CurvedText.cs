/*
 * Renders a text label into a bitmap, bends it with CurvedEffect, and returns a double-height
 * image. That image holds the curved text with a blurred shadow halo on top and a copy rotated 180
 * degrees beneath it. RenderText and RenderCurve each rasterise to a bitmap Size wide and half as
 * tall, and RenderCurvedText chains them before building the pair.
 */
using System.Xml.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using System.Windows.Media.Effects;

using mivaVel.Extensions;
using mivaVel.Effects;

namespace mivaVel.Controls
{
    public class CurvedText
    {
        /// <summary>
        /// Stored at twice the public FontSize: setting FontSize to 20 keeps 40 here, and the
        /// TextBlock is drawn at 40.
        /// </summary>
        private double m_fontSize = 25.0;
        private int m_shadowSize = 100;
        private int m_width = 256;
        private int m_height = 128;

        private Color m_fontColor = Colors.White;
        private Color m_shadowColor = Colors.Black;

        public CurvedText()
        {
        }


        public int ShadowSize
        {
            get { return m_shadowSize; }
            set { m_shadowSize = value; }
        }

        public double FontSize
        {
            get { return m_fontSize / 2.0; }
            set { m_fontSize = value * 2.0; }
        }

        public Color FontColor
        {
            get { return m_fontColor; }
            set { m_fontColor = value; }
        }

        public Color ShadowColor
        {
            get { return m_shadowColor; }
            set { m_shadowColor = value; }
        }

        /// <summary>
        /// Setting Size fixes the width and makes the height half of it with integer division, so
        /// 257 gives 257 by 128.
        /// </summary>
        public int Size
        {
            get { return m_width; }
            set
            {
                m_width = value;
                m_height = value / 2;
            }
        }


        protected BitmapSource RenderText(string label_text)
        {
            TextBlock tb = new TextBlock();
            tb.Text = label_text;
            tb.FontSize = m_fontSize;
            tb.Foreground = new SolidColorBrush(m_fontColor);

            double width = tb.GetProbableWidth();
            double height = tb.GetProbableHeight() + 2;

            //position it..
            TranslateTransform trans = new TranslateTransform();
            // Centres the text horizontally and puts its bottom one pixel above the bitmap's
            // bottom edge. A block measured 100 wide and 30 tall in 256 by 128 gives X = 78 and Y
            // = 128 - 32 - 1 = 95, since two pixels are added to the measured height.
            trans.X = (this.m_width - width) / 2;
            trans.Y = this.m_height - height - 1;

            ScaleTransform stretch = new ScaleTransform();
            stretch.ScaleY = 2;

            TransformGroup group = new TransformGroup();
            group.Children.Add(stretch);
            group.Children.Add(trans);
            tb.RenderTransform = trans;

            return tb.GetBitmap(m_width, m_height, trans);
        }

        protected BitmapSource RenderCurve(BitmapSource bmpIn)
        {
            // The effect is applied through an Image sized to the bitmap and rasterised at that
            // same size.
            CurvedEffect effect = new CurvedEffect();

            Image img = new Image
            {
                Width = m_width,
                Height = m_height,
                Effect = effect,
                Source = bmpIn
            };

            return img.GetBitmap(m_width, m_height);
        }


        public BitmapSource RenderCurvedText(string label_text)
        {
            //make the text texture.
            BitmapSource sourceBmpTxt = RenderText(label_text);
            BitmapSource sourceBmpCurved = RenderCurve(sourceBmpTxt);


            //rotate it for the smudge...
            RotateTransform rotate = new RotateTransform();
            rotate.Angle = 180;
            // Pivoting on the midpoint of the bottom edge flips the copy into the area directly
            // below the upright image, which the double-height grid leaves room for.
            rotate.CenterX = this.m_width / 2;
            rotate.CenterY = this.m_height;

            //compute our shadow..
            m_shadowSize = 12;

            DropShadowEffect shadowEffect = new DropShadowEffect();
            // Zero direction and depth centre the blur around the glyphs instead of offsetting it,
            // giving a halo with a 12-pixel blur radius.
            shadowEffect.Direction = 0;
            shadowEffect.ShadowDepth = 0;
            shadowEffect.BlurRadius = m_shadowSize;
            shadowEffect.Color = m_shadowColor;
            shadowEffect.Opacity = 0.99;

            //our images..
            Image topImage = new Image
            {
                Width = m_width,
                Height = m_height,
                Source = sourceBmpCurved,
                Effect = shadowEffect
            };

            Image bottomImage = new Image
            {
                Width = m_width,
                Height = m_height,
                Source = sourceBmpCurved,
                Effect = shadowEffect,
                RenderTransform = rotate                
            };

            Grid dualDisplayGrid = new Grid
            {
                Width = m_width,
                Height = m_height * 2
            };

            RowDefinition topRow = new RowDefinition();
            RowDefinition bottomRow = new RowDefinition();
            topRow.Height = GridLength.Auto;
            bottomRow.Height = GridLength.Auto;

            dualDisplayGrid.Children.Add(topImage);
            dualDisplayGrid.Children.Add(bottomImage);

            Grid.SetColumn(topImage, 0);
            Grid.SetColumn(bottomImage, 1);

            dualDisplayGrid.RowDefinitions.Add(topRow);
            dualDisplayGrid.RowDefinitions.Add(bottomRow);
            // The result is Size wide and twice the stored height tall, for example 256 by 256
            // with the defaults.
            return dualDisplayGrid.GetBitmap(m_width, m_height * 2);
        }
    }
}
