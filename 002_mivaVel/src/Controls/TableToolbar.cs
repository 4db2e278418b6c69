using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using mivaVel.Input;
using mivaVel.Resources;
using mivaVel.Extensions;
using System.Windows.Media.Imaging;
using mivaVel.Table;

namespace mivaVel.Controls
{
    /// <summary>
    /// Toolbar that allows user to go forward or back or to toggle full screen mode.
    /// </summary>
    public class TableToolbar : StackPanel
    {
        /// <summary>
        /// Event that gets fired when the toolbar’s next button is pressed.
        /// </summary>
        public event EventHandler NextButtonClick;
        /// <summary>
        /// Event that gets fired when the toolbar’s previous button is pressed.
        /// </summary>
        public event EventHandler PreviousButtonClick;

        #region private fields
        private Image m_topCap = new Image();
        private Image m_bottomCap = new Image();
        private StackPanel m_toolbar = new StackPanel();
        private Image m_nextButton = new Image();
        private Image m_previousButton = new Image();
        private Image m_fullScreenButton = new Image();

        private BitmapImage m_leftArrowImage = new BitmapImage();
        private BitmapImage m_rightArrowImage = new BitmapImage();
        private BitmapImage m_fullScreenImage = new BitmapImage();
        private BitmapImage m_normalScreenImage = new BitmapImage();

        private bool m_bIsEnabled = true;
        private bool m_bIsNextButtonEnabled = true;
        private bool m_bIsPreviousButtonEnabled = true;
        private bool m_bIsFullScreenButtonEnabled = true;
        #endregion

        /// <summary>
        /// Initializes a new instance of the TableToolbar class.
        /// </summary>
        public TableToolbar()
        {
            // set up toolbar caps
            BitmapImage toolbarCapSource = new BitmapImage();
            // One bitmap serves both caps, and the bottom cap is mirrored vertically by ScaleY -1.
            // The origin (0.5, 0.5) flips it about its own centre, so it stays in its slot instead
            // of being drawn above it.
            toolbarCapSource.SetSource(ImageLibrary.ToolbarCap);
            m_topCap.Source = toolbarCapSource;
            m_topCap.Stretch = System.Windows.Media.Stretch.None;
            m_bottomCap.Source = toolbarCapSource;
            m_bottomCap.Stretch = System.Windows.Media.Stretch.None;
            System.Windows.Media.ScaleTransform transform = new System.Windows.Media.ScaleTransform();
            transform.ScaleX = 1;
            transform.ScaleY = -1;
            m_bottomCap.RenderTransformOrigin = new Point(0.5, 0.5);
            m_bottomCap.RenderTransform = transform;

            // set up toolbar background
            BitmapImage backgroundImage = new BitmapImage();
            backgroundImage.SetSource(ImageLibrary.ToolbarBackground);
            System.Windows.Media.ImageBrush backgroundBrush = new System.Windows.Media.ImageBrush();
            backgroundBrush.ImageSource = backgroundImage;
            // The background brush fills only the inner button panel, not the caps.
            m_toolbar.Background = backgroundBrush;

            // create images for arrows
            m_leftArrowImage = new BitmapImage();
            // All four icons are loaded once here, so the full-screen button can swap its Source
            // without reloading.
            m_leftArrowImage.SetSource(ImageLibrary.ToolbarLeftArrow);
            m_rightArrowImage = new BitmapImage();
            m_rightArrowImage.SetSource(ImageLibrary.ToolbarRightArrow);
            m_fullScreenImage = new BitmapImage();
            m_fullScreenImage.SetSource(ImageLibrary.ToolbarFullScreen);
            m_normalScreenImage = new BitmapImage();
            m_normalScreenImage.SetSource(ImageLibrary.ToolbarNormalScreen);

            // set up next button
            m_nextButton.Source = m_rightArrowImage;
            m_nextButton.Stretch = System.Windows.Media.Stretch.None;
            m_nextButton.Margin = new Thickness(0, 5, 0, 5);
            // Each button registers a down and an up handler. A tap counts only when both land on
            // the same button; see the up handlers.
            TouchInputManager.AddTouchContactDownHandler(m_nextButton, new TouchContactEventHandler(NextButton_TouchContactDown));
            TouchInputManager.AddTouchContactUpHandler(m_nextButton, new TouchContactEventHandler(NextButton_TouchContactUp));

            // set up previous button
            m_previousButton.Source = m_leftArrowImage;
            m_previousButton.Stretch = System.Windows.Media.Stretch.None;
            m_previousButton.Margin = new Thickness(0, 5, 0, 5);
            TouchInputManager.AddTouchContactDownHandler(m_previousButton, new TouchContactEventHandler(PreviousButton_TouchContactDown));
            TouchInputManager.AddTouchContactUpHandler(m_previousButton, new TouchContactEventHandler(PreviousButton_TouchContactUp));

            //set up fullscreen button
            m_fullScreenButton.Source = m_fullScreenImage;
            m_fullScreenButton.Stretch = System.Windows.Media.Stretch.None;
            m_fullScreenButton.Margin = new Thickness(0, 5, 0, 5);
            TouchInputManager.AddTouchContactDownHandler(m_fullScreenButton, new TouchContactEventHandler(FullScreenButton_TouchContactDown));
            TouchInputManager.AddTouchContactUpHandler(m_fullScreenButton, new TouchContactEventHandler(FullScreenButton_TouchContactUp));
            // The icon follows TableManager's full-screen state, so a change made anywhere, not
            // only by this button, updates it.
            TableManager.FullScreenChanged += new EventHandler(TableManager_FullScreenChanged);

            // add all elements to visual tree
            m_toolbar.Children.Add(m_previousButton);
            m_toolbar.Children.Add(m_fullScreenButton);
            m_toolbar.Children.Add(m_nextButton);

            this.Children.Add(m_topCap);
            this.Children.Add(m_toolbar);
            this.Children.Add(m_bottomCap);

            // set alignment
            this.HorizontalAlignment = HorizontalAlignment.Left;
            this.VerticalAlignment = VerticalAlignment.Center;

            // Next and previous start hidden, while full screen starts visible. The owner must
            // enable the navigation buttons it wants.
            IsNextButtonEnabled = false;
            IsPreviousButtonEnabled = false;

        }

        /// <summary>
        /// Gets or sets if the toolbar is enabled.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return m_bIsEnabled;
            }
            set
            {
                // Disabling collapses the whole toolbar instead of greying it, so it gives up its
                // layout space. It does not touch WPF's enabled state.
                m_bIsEnabled = value;

                if (m_bIsEnabled)
                {
                    Visibility = Visibility.Visible;
                }
                else
                {
                    Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Gets or sets if the "Next" is enabled.
        /// </summary>
        public bool IsNextButtonEnabled
        {
            get
            {
                return m_bIsNextButtonEnabled;
            }
            set
            {
                // The button is Collapsed rather than Hidden, so the remaining buttons close the
                // gap in the stack. The other button properties work the same way.
                m_bIsNextButtonEnabled = value;

                if (m_bIsNextButtonEnabled)
                {
                    m_nextButton.Visibility = Visibility.Visible;
                }
                else
                {
                    m_nextButton.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Gets or sets if the "Back" button is enabled.
        /// </summary>
        public bool IsPreviousButtonEnabled
        {

            get
            {
                return m_bIsPreviousButtonEnabled;
            }
            set
            {
                m_bIsPreviousButtonEnabled = value;

                if (m_bIsPreviousButtonEnabled)
                {
                    m_previousButton.Visibility = Visibility.Visible;
                }
                else
                {
                    m_previousButton.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Gets or sets if the "Fullscreen" is enabled.
        /// </summary>
        public bool IsFullScreenButtonEnabled
        {
            get
            {
                return m_bIsFullScreenButtonEnabled;
            }
            set
            {
                m_bIsFullScreenButtonEnabled = value;

                if (m_bIsFullScreenButtonEnabled)
                {
                    m_fullScreenButton.Visibility = Visibility.Visible;
                }
                else
                {
                    m_fullScreenButton.Visibility = Visibility.Collapsed;
                }
            }
        }

        #region TouchEvents
        /// <summary>
        /// Occurs when a user presses a touch contact onto the interactive surface.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The contact event arguments including information about the contact that caused the event.</param>
        void NextButton_TouchContactDown(object sender, TouchContactEventArgs e)
        {
            // Capture keeps the contact tied to this button, so the up handler can tell the press
            // began here.
            e.TouchContact.Capture(m_nextButton);
        }

        /// <summary>
        /// Occurs when a user releases a touch contact from the interactive surface.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The contact event arguments including information about the contact that caused the event.</param>
        void NextButton_TouchContactUp(object sender, TouchContactEventArgs e)
        {
            // Fires only for a contact captured by this button on press. A contact that began
            // elsewhere and lifts here does not click.
            if (m_nextButton == e.TouchContact.CapturedElement)
            {
                
                    // With no subscribers the tap does nothing.
                    if (null != NextButtonClick)
                    {
                        NextButtonClick(this, new EventArgs());
                    }
            
            }
        }

        /// <summary>
        /// Occurs when a user presses a touch contact onto the interactive surface.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The contact event arguments including information about the contact that caused the event.</param>
        void PreviousButton_TouchContactDown(object sender, TouchContactEventArgs e)
        {
            e.TouchContact.Capture(m_previousButton);
        }

        /// <summary>
        /// Occurs when a user releases a touch contact from the interactive surface.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The contact event arguments including information about the contact that caused the event.</param>
        void PreviousButton_TouchContactUp(object sender, TouchContactEventArgs e)
        {
            // Same rule as the next button: only a press captured here can click.
            if (m_previousButton == e.TouchContact.CapturedElement)
            {
                
                    if (null != PreviousButtonClick)
                    {
                        PreviousButtonClick(this, new EventArgs());
                    }
                
            }
        }

        /// <summary>
        /// Occurs when a user presses a touch contact onto the interactive surface.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The contact event arguments including information about the contact that caused the event.</param>
        void FullScreenButton_TouchContactDown(object sender, TouchContactEventArgs e)
        {
            e.TouchContact.Capture(m_fullScreenButton);
        }

        /// <summary>
        /// Occurs when a user releases a touch contact from the interactive surface.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The contact event arguments including information about the contact that caused the event.</param>
        void FullScreenButton_TouchContactUp(object sender, TouchContactEventArgs e)
        {
            if (m_fullScreenButton == e.TouchContact.CapturedElement)
            {
                // This only toggles the state. The icon changes in TableManager_FullScreenChanged, not
                // here.
                TableManager.IsFullScreen = !TableManager.IsFullScreen;
            }
        }
        #endregion TouchEvents

        /// <summary>
        /// Occurs when the fullscreen mode has been changed.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        void TableManager_FullScreenChanged(object sender, EventArgs e)
        {
            // The button shows the mode a tap would switch to: the normal-screen icon while in
            // full screen, the full-screen icon otherwise.
            if (TableManager.IsFullScreen)
            {
                m_fullScreenButton.Source = m_normalScreenImage;
            }
            else
            {
                m_fullScreenButton.Source = m_fullScreenImage;
            }
        }

    }
}
