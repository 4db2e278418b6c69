using System;
using System.Windows.Controls;
using mivaVel.Input;
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace mivaVel.Controls
{
	/// <summary>
	/// Represents an image button that can be pressed using any valid input.
	/// </summary>
	/// <remarks>
	/// Listen either for the <see cref="ButtonUpHandler"/>, <see cref="ButtonDownHandler"/>, or <see cref="ButtonClickHandler"/> for event notifications.
	/// </remarks>
	public class TouchImageButton : UserControl
	{
        /// <summary>
        /// Delegate to notify listener of button state
        /// </summary>
        /// <param name="source">The source button</param>
        public delegate void TouchImageButtonHandler(object source);

        #region Private Members

        #region Events
        // notification of a button change
        protected event TouchImageButtonHandler m_buttonUpHandler = null;
        private event TouchImageButtonHandler m_buttonDownHandler = null;
        #endregion

        private bool m_pressed = false;

        // border for sizing
        private Border m_border = null;

        #region Images
        private ImageBrush m_brush = null;
        private BitmapImage m_imageUp = null;
        private BitmapImage m_imageDown = null;
        #endregion

        // rotation
        private RotateTransform m_rotation = null;
        #endregion

        #region Constructors
        /// <summary>
        /// Construct a new <see cref="TouchImageButton" /> with the specified image used for both the up and down states. This button's <see cref="DownImage"/> will not change
        /// the button's appearance when pressed.
        /// </summary>
        /// <param name="image">The actual image</param>
        public TouchImageButton(BitmapImage image)
        {
            // Initialize must run first because the image setters write to the brush and border it
            // creates.
            Initialize();

            // assign image
            UpImage = image;

            // set sizing
            m_border.Width = m_imageUp.PixelWidth;
            m_border.Height = m_imageUp.PixelHeight;
        }

        /// <summary>
        /// Construct a new <see cref="TouchImageButton" /> with the specified image used for both the up and down states and the specified size. This button's <see cref="DownImage"/> will not change
        /// the button's appearance when pressed.
        /// </summary>
        /// <param name="image">The actual image</param>
        /// <param name="width">The width of the button</param>
        /// <param name="height">The height of the button</param>
        public TouchImageButton(BitmapImage image, double width, double height)
        {
            Initialize();

            // assign image
            UpImage = image;

            // set sizing
            m_border.Width = width;
            m_border.Height = height;
            this.Width = width;
            this.Height = height;
        }

        /// <summary>
        /// Construct a new <see cref="TouchImageButton" /> with the specified up and down images. This button's <see cref="DownImage"/> will change
        /// the button's appearance when pressed.
        /// </summary>
        /// <param name="up">The actual image for the up state</param>
        /// <param name="down">The actual image for the down state</param>
        public TouchImageButton(BitmapImage up, BitmapImage down)
        {
            Initialize();

            // assign images
            UpImage = up;
            // The button is not pressed yet, so this only stores the down image and leaves the
            // brush and size unchanged.
            DownImage = down;

            // set sizing
            m_border.Width = m_imageUp.PixelWidth;
            m_border.Height = m_imageUp.PixelHeight;
        }

        /// <summary>
        /// Construct a new <see cref="TouchImageButton" /> with the specified up and down images and the specified size. This button's <see cref="DownImage"/> will change
        /// the button's appearance when pressed.
        /// </summary>
        /// <param name="up">The actual image for the up state</param>
        /// <param name="down">The actual image for the down state</param>
        /// <param name="width">The width of the button</param>
        /// <param name="height">The height of the button</param>
        public TouchImageButton(BitmapImage up, BitmapImage down, double width, double height)
        {
            Initialize();

            // assign images
            UpImage = up;
            DownImage = down;

            // set sizing
            m_border.Width = width;
            m_border.Height = height;
            this.Width = width;
            this.Height = height;
        }
        #endregion

        /// <summary>
        /// Set default parameters for button
        /// </summary>
        protected void Initialize()
        {
            m_rotation = new RotateTransform();
            m_brush = new ImageBrush();
            m_border = new Border();

            this.Content = m_border;

            TouchInputManager.AddTouchContactDownHandler(this, this.TouchImageButton_TouchContactDown);
            TouchInputManager.AddTouchContactUpHandler(this, this.TouchImageButton_TouchContactUp);
        }

        #region Private Event Handlers

        /// <summary>
        /// Capturing the contact routes its later up event here even if the finger slides off the
        /// button, which the up handler below relies on.
        /// </summary>
        private void TouchImageButton_TouchContactDown(object sender, TouchContactEventArgs e)
        {
            e.TouchContact.Capture(this);

            // pressed is now true
            m_pressed = true;

            // notify listener of the event
            if (m_buttonDownHandler != null)
                m_buttonDownHandler(this);

            // With no down image the brush keeps the up image, so a single-image button looks the
            // same while pressed.
            if (m_imageDown != null)
            {
                m_brush.ImageSource = m_imageDown;
            }
        }

        private void TouchImageButton_TouchContactUp(object sender, TouchContactEventArgs e)
        {
            // Only a contact captured by this button counts as a release, so a finger pressed
            // elsewhere and lifted here fires nothing.
            if (object.ReferenceEquals(this, e.TouchContact.CapturedElement))
            {
                // pressed is now false
                m_pressed = false;

                e.TouchContact.Release();

                // notify listener of the event
                if (m_buttonUpHandler != null)
                    m_buttonUpHandler(this);

                // The up image is always restored on release, whether or not a down image was
                // shown.
                m_brush.ImageSource = m_imageUp;
            }
        }
        #endregion

        #region Public Interface

        #region Events

        /// <summary>
        /// Called when the button is released.
        /// </summary>
        public TouchImageButtonHandler ButtonClickHandler
        {
            // ButtonClickHandler and ButtonUpHandler share one field, so setting either replaces
            // the other. Assignment replaces any earlier listener instead of adding one.
            get { return m_buttonUpHandler; }
            set { m_buttonUpHandler = value; }
        }

        /// <summary>
        /// Called when the button is released.
        /// </summary>
        public TouchImageButtonHandler ButtonUpHandler
        {
            get { return m_buttonUpHandler; }
            set { m_buttonUpHandler = value; }
        }

        /// <summary>
        /// Called when the button is pressed.
        /// </summary>
        public TouchImageButtonHandler ButtonDownHandler
        {
            get { return m_buttonDownHandler; }
            set { m_buttonDownHandler = value; }
        }
        #endregion

        /// <summary>
        /// Tells whether or not this button is currently being pressed.
        /// </summary>
        public bool IsPressed
        {
            get { return m_pressed; }
            // Setting this does not change the displayed image, and it decides which image the
            // next UpImage or DownImage assignment shows.
            set { m_pressed = value; }
        }

        /// <summary>
        /// The image that is displayed on the button when the button is not being pressed.
        /// </summary>
        public BitmapImage UpImage
        {
            get { return m_imageUp; }
            set
            {
                // set the image
                m_imageUp = value;

                // update the image if not pressed
                if (!this.m_pressed)
                {
                    // When not pressed, value must not be null, because its pixel size is read to
                    // size the border.
                    m_brush.ImageSource = m_imageUp;
                    m_border.Width = m_imageUp.PixelWidth;
                    m_border.Height = m_imageUp.PixelHeight;
                    m_border.Background = m_brush;
                }
            }
        }

        /// <summary>
        /// The image that is displayed on the button when the button is being pressed.
        /// </summary>
        public BitmapImage DownImage
        {
            get { return m_imageDown; }
            set
            {
                // set the image
                m_imageDown = value;

                // update the image if pressed
                if (m_pressed)
                {
                    // When pressed, value must not be null, because its pixel size is read to size
                    // the border.
                    m_brush.ImageSource = m_imageDown;
                    m_border.Width = m_imageDown.PixelWidth;
                    m_border.Height = m_imageDown.PixelHeight;
                    m_border.Background = m_brush;
                }
            }
        }
        #endregion
	}
}
