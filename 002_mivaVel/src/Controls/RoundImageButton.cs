/*
 * Builds a round touch button from layered images on a Canvas: a glow, the icon, a glass overlay
 * and a curved-text label on top. The glass and glow brushes are static and are loaded once for
 * every instance. Only the icon takes touch input: contact down captures the contact and swaps in
 * the pressed brushes. Contact up on the captured icon restores the brushes, plays a yellow
 * outer-glow fade and raises Click. Size changes rescale every layer and request a label redraw.
 * Redrawing waits until Loaded, with m_invalid remembering a request made before that.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using mivaVel.Input;
using mivaVel.Resources;
using mivaVel.Extensions;

namespace mivaVel.Controls
{
    public class RoundImageButton : UserControl
    {
        #region Constants

        /// <summary>
        /// Glow and glass rectangles take 0.85 of the button size and the icon takes 0.7, all
        /// centred.
        /// </summary>
        private const double glowSize = 0.85;
        private const double iconSize = 0.7;

        private const double blurSize = 5.0; // Blurriness of icon drop shadow for mouse feedback

        /// <summary>
        /// The three glow times add to 2.0 seconds and are turned into key times by multiplying by
        /// 1000.
        /// </summary>
        private const double blurInTime = 0.5; // Time over which icon blurriness is increased
        private const double blurRemainTime = 1.0; // Time over which icon blurriness is constant
        private const double blurOutTime = 0.5; // Time over which icon blurriness is decreased

        /// <summary>
        /// Radius given to OuterGlowBitmapEffect.GlowSize.
        /// </summary>
        private const double glowEffectSize = 18.0; // Size of glow effect

        #endregion

        #region Events

        /// <summary>
        /// Raised only from contact up when the contact is captured by the icon.
        /// </summary>
        public event TouchContactEventHandler Click;

        #endregion

        #region Members

        /// <summary>
        /// Static brushes are shared by all buttons; InitializeResources fills each one only while
        /// it is still null.
        /// </summary>
        private static ImageBrush m_brushMask = null;

        private static ImageBrush m_brushGlassUp = null;
        private static ImageBrush m_brushGlassDown = null;

        private static ImageBrush m_brushGlowUp = null;
        private static ImageBrush m_brushGlowDown = null;

        // Glow Effect
        private OuterGlowBitmapEffect m_OuterGlowEffect = null;
        /// <summary>
        /// Animates the glow effect's opacity; built once in BuildEffect and replayed on every
        /// click.
        /// </summary>
        private DoubleAnimationUsingKeyFrames m_GlowAnimation = null;

        // Rendered elements
        private Canvas m_canvas = new Canvas();

        private Rectangle m_glow = new Rectangle();
        private Rectangle m_glass = new Rectangle();
        private Image m_icon = new Image();
        /// <summary>
        /// Receives the bitmap from m_curve.RenderCurvedText and is stretched over the whole
        /// button.
        /// </summary>
        private Image m_label = new Image(); // Label we'll generate from our curved text

        // Curved Text
        private CurvedText m_curve = new CurvedText();

        // Member properties backers
        private String m_text = "";

        /// <summary>
        /// Set when a label redraw is requested before Loaded, so Loaded can perform it.
        /// </summary>
        private bool m_invalid = false;
        /// <summary>
        /// Once true, label changes render immediately instead of being deferred.
        /// </summary>
        private bool m_loaded = false;

        #endregion

        #region Constructors
        /// <summary>
        /// Resources are initialised before components because InitializeComponents assigns the
        /// static up brushes and would otherwise assign null.
        /// </summary>
        public RoundImageButton()
        {
            TouchInputManager.AddTouchContactDownHandler(m_icon, RoundImageButton_TouchContactDown);
            TouchInputManager.AddTouchContactUpHandler(m_icon, RoundImageButton_TouchContactUp);

            // Subscribe to size changed
            this.SizeChanged += new SizeChangedEventHandler(RoundImageButton_SizeChanged);
            this.Loaded += new RoutedEventHandler(RoundImageButton_Loaded);

            InitializeResources();
            InitializeComponents();
        }

        /// <summary>
        /// Rendering waits for Loaded so the curve size computed in SizeChanged is available.
        /// </summary>
        void RoundImageButton_Loaded(object sender, RoutedEventArgs e)
        {
            // Render our curved label now that our dimensions are complete
            if (m_invalid)
                RenderCurvedLabel();

            m_loaded = true;
        }
        #endregion

        #region Size Changed Event Handler

        /// <summary>
        /// Every layer is laid out from the new size. Example for 100x100: glow and glass sit at
        /// 7.5 with size 85, the icon at 15 with size 70, and the curve size becomes 200.
        /// </summary>
        void RoundImageButton_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Writes the measured size back as the explicit Width and Height.
            this.Width = e.NewSize.Width;
            this.Height = e.NewSize.Height;

            m_canvas.Width = this.Width;
            m_canvas.Height = this.Height;

            m_label.Width = this.Width;
            m_label.Height = this.Height;

            // Glow Position
            Canvas.SetLeft(m_glow, ((this.Width * (1.0 - glowSize)) / 2));
            Canvas.SetTop(m_glow, (this.Height * (1.0 - glowSize)) / 2);

            // Glow Size
            m_glow.Width = this.Width * glowSize;
            m_glow.Height = this.Height * glowSize;

            // Ellipse Position
            Canvas.SetLeft(m_glass, ((this.Width * (1.0 - glowSize)) / 2));
            Canvas.SetTop(m_glass, (this.Height * (1.0 - glowSize)) / 2);

            // Ellipse Size
            m_glass.Width = this.Width * glowSize;
            m_glass.Height = this.Height * glowSize;

            // Icon Position
            Canvas.SetLeft(m_icon, ((this.Width * (1.0 - iconSize)) / 2));
            Canvas.SetTop(m_icon, (this.Height * (1.0 - iconSize)) / 2);

            // Icon Size
            m_icon.Width = this.Width * iconSize;
            m_icon.Height = this.Height * iconSize;

            // Update curvitude properties to create higher resolution image
            m_curve.Size = (int)(2 * Math.Max(this.Width, this.Height));
            // A FontSize set on the button is kept; otherwise the font follows the size.
            m_curve.FontSize = ReadLocalValue(FontSizeProperty) == DependencyProperty.UnsetValue ? m_curve.Size / 24 : FontSize;

            // The shadow size follows the curve size, so it also grows with the button.
            m_curve.ShadowSize = m_curve.Size;

            // Rerender label
            InvalidateCurvedLabel();
        }

        #endregion

        #region Setup
        /// <summary>
        /// Canvas child order sets drawing order: glow at the back, then icon, glass over the icon,
        /// and the label on top.
        /// </summary>
        private void InitializeComponents()
        {
            // The effect is built first; it sits on the whole control with opacity 0 until a click
            // animates it.
            BuildEffect();

            // Setup Icon clip brush
            BitmapImage bi = new BitmapImage();
            // The icon mask is read from the same colour_mask bytes as the static mask brush, but
            // this instance builds its own ImageBrush.
            bi.SetSource(new System.IO.MemoryStream(ImageLibrary.colour_mask));

            ImageBrush ib = new ImageBrush();
            ib.ImageSource = bi;

            // Setup image
            m_icon.Stretch = Stretch.Fill;
            m_icon.OpacityMask = ib;

            // Setup glow
            m_glow.Stretch = Stretch.UniformToFill;
            m_glow.Fill = m_brushGlowUp;
            // The glow, glass and label are not hit-testable, so touches on top of the icon reach
            // the icon, which owns the handlers.
            m_glow.IsHitTestVisible = false;

            // Setup ellipse
            m_glass.Stretch = Stretch.UniformToFill;
            m_glass.Fill = m_brushGlassUp;
            m_glass.IsHitTestVisible = false;

            // Setup label
            m_label.Stretch = Stretch.UniformToFill;
            m_label.IsHitTestVisible = false;

            // Assemble all elements
            m_canvas.Children.Add(m_glow);
            m_canvas.Children.Add(m_icon);
            m_canvas.Children.Add(m_glass);
            m_canvas.Children.Add(m_label);

            // The canvas becomes the control's single content.
            this.Content = m_canvas;
        }

        /// <summary>
        /// Key frames run linearly: opacity 0 at 0, 1 at 500, held until 1500, then back to 0 at
        /// 2000.
        /// </summary>
        private void BuildEffect()
        {
            m_OuterGlowEffect = new OuterGlowBitmapEffect();
            m_OuterGlowEffect.GlowColor = Colors.Yellow;
            m_OuterGlowEffect.GlowSize = glowEffectSize;
            m_OuterGlowEffect.Opacity = 0.0;

            // Applied to the whole control, so the glow outlines every layer.
            this.BitmapEffect = m_OuterGlowEffect;

            m_GlowAnimation = new DoubleAnimationUsingKeyFrames();

            Extensions.Extensions.KeyFramePair[] frames = new Extensions.Extensions.KeyFramePair[]
            {
                new Extensions.Extensions.KeyFramePair(0, 0.0),
                new Extensions.Extensions.KeyFramePair(1.0, blurInTime * 1000),
                new Extensions.Extensions.KeyFramePair(1.0, (blurInTime  + blurRemainTime) * 1000),
                new Extensions.Extensions.KeyFramePair(0, (blurInTime + blurRemainTime + blurOutTime) * 1000)
            };

            Extensions.Extensions.BuildFrames<LinearDoubleKeyFrame>(m_GlowAnimation.KeyFrames, frames);
        }

        /// <summary>
        /// Each brush is filled independently, so any brush still null is created on the next
        /// construction.
        /// </summary>
        private void InitializeResources()
        {
            // Initialize Resources
            if (null == m_brushMask) // Init mask
            {
                BitmapImage bi = new BitmapImage();
                bi.SetSource(ImageLibrary.colour_mask);

                m_brushMask = new ImageBrush();
                m_brushMask.ImageSource = bi;
                m_brushMask.Stretch = Stretch.Fill;
            }

            if (null == m_brushGlassUp) // Init glass
            {
                BitmapImage bi = new BitmapImage();
                bi.SetSource(ImageLibrary.glass_overlay);

                m_brushGlassUp = new ImageBrush();
                m_brushGlassUp.ImageSource = bi;
                m_brushGlassUp.Stretch = Stretch.Fill;
            }

            if (null == m_brushGlassDown) // Init glass
            {
                BitmapImage bi = new BitmapImage();
                bi.SetSource(ImageLibrary.glass_overlay_down);

                m_brushGlassDown = new ImageBrush();
                m_brushGlassDown.ImageSource = bi;
                m_brushGlassDown.Stretch = Stretch.Fill;
            }

            if (null == m_brushGlowUp) // Initialize glow
            {
                BitmapImage bi = new BitmapImage();
                bi.SetSource(ImageLibrary.outer_glow);

                m_brushGlowUp = new ImageBrush();
                m_brushGlowUp.ImageSource = bi;
                m_brushGlowUp.Stretch = Stretch.Fill;
            }

            if (null == m_brushGlowDown) // Initialize glow
            {
                BitmapImage bi = new BitmapImage();
                bi.SetSource(ImageLibrary.outer_glow_down);

                m_brushGlowDown = new ImageBrush();
                m_brushGlowDown.ImageSource = bi;
                m_brushGlowDown.Stretch = Stretch.Fill;
            }
        }

        #endregion

        #region Touch Contact

        /// <summary>
        /// Capture ties the contact to the icon, so contact up can tell that the press began there.
        /// </summary>
        void RoundImageButton_TouchContactDown(object sender, TouchContactEventArgs e)
        {
            e.TouchContact.Capture(m_icon);

            // Change Glass
            m_glass.Fill = m_brushGlassDown;
            m_glow.Fill = m_brushGlowDown;

            return;
        }

        /// <summary>
        /// A contact whose captured element is not the icon raises no Click and leaves the brushes
        /// unchanged.
        /// </summary>
        void RoundImageButton_TouchContactUp(object sender, TouchContactEventArgs e)
        {
            // Check if contact was on icon (considered a click)
            if (e.TouchContact.CapturedElement == m_icon)
            {
                // Change glass
                m_glass.Fill = m_brushGlassUp;
                m_glow.Fill = m_brushGlowUp;

                // Blur outer glow a moment then degrade
                m_OuterGlowEffect.BeginAnimation(OuterGlowBitmapEffect.OpacityProperty, m_GlowAnimation);

                if (null != Click)
                {
                    // Click is raised before Release, so handlers can still see the contact
                    // captured by the icon.
                    Click(this, e);
                }

                e.TouchContact.Release();
            }
            return;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The icon image is drawn through the colour mask set in InitializeComponents.
        /// </summary>
        public ImageSource Source
        {
            get
            {
                return m_icon.Source;
            }
            set
            {
                m_icon.Source = value;
            }
        }

        /// <summary>
        /// Every assignment requests a label redraw, deferred until Loaded if needed.
        /// </summary>
        public String Text
        {
            get
            {
                return m_text;
            }
            set
            {
                m_text = value;
                InvalidateCurvedLabel();
            }
        }

        /// <summary>
        /// Hides the inherited FontSize so each change also reaches the curved text and redraws the
        /// label; the value set here also counts as local, so later size changes keep it.
        /// </summary>
        public new double FontSize
        {
            get
            {
                return base.FontSize;
            }
            set
            {
                base.FontSize = value;
                m_curve.FontSize = value;
                InvalidateCurvedLabel();
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The single entry point for label updates from Text, FontSize and SizeChanged.
        /// </summary>
        private void InvalidateCurvedLabel()
        {
            if (m_loaded)
                RenderCurvedLabel();
            else
                m_invalid = true;
        }

        private void RenderCurvedLabel()
        {
            // Empty text skips rendering and clears the label.
            if (m_text != string.Empty)
            {
                m_label.Source = m_curve.RenderCurvedText(m_text);
            }
            else
                m_label.Source = null;
        }

        #endregion
    }

}
