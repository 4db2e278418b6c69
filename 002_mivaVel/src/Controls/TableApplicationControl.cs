using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using mivaVel.Extensions;

namespace mivaVel.Controls
{
	/// <summary>
	/// Basic Table application control. Use this class to get the common
	/// components of a table application...ie. corner close button, touch
	/// effects, table effects, etc...
	/// </summary>
	public class TableApplicationControl : UserControl
	{
		#region Private Fields
        /// <summary>
        /// Application content goes into the table layout root. Everything else is shared overlay.
        /// </summary>
        private Grid m_layoutRoot = new Grid( );
        private Grid m_tableLayoutRoot = new Grid( );
        private CornerDockPanel m_cornerDockPanel = new CornerDockPanel();
        private CornerCloseButton m_cornerCloseButton = new CornerCloseButton();
        private TouchEffectCanvas m_touchEffectCanvas = new TouchEffectCanvas( );
        private TableEffectControl m_tableEffectControl = new TableEffectControl( );
        private TableToolbar m_tableToolbar = new TableToolbar( );
		#endregion Private Fields

		#region Constructors

        /// <summary>
        /// Initializes a new instance of the TableApplicationControl class.
        /// </summary>
        public TableApplicationControl()
        {
            // The toolbar starts disabled. Enabling it is left to the caller.
            m_tableToolbar.IsEnabled = false;
            
            // Order sets z-order, and later children draw on top. Touch effects are topmost, then
            // the toolbar, table effects and close button, with application content at the bottom.
            m_layoutRoot.Children.Add( m_tableLayoutRoot );
            m_cornerDockPanel.Children.Add( m_cornerCloseButton );
            m_layoutRoot.Children.Add( m_cornerDockPanel );
            m_layoutRoot.Children.Add( m_tableEffectControl );
            m_layoutRoot.Children.Add( m_tableToolbar );
            m_layoutRoot.Children.Add( m_touchEffectCanvas );

            Content = m_layoutRoot;
        }

		#endregion Constructors

		#region Accessors
        /// <summary>
        /// Gets the table layout root grid where other controls should be
        /// injected into.
        /// </summary>
        public Grid TableLayoutRoot
        {
            get { return m_tableLayoutRoot; }
        }

        /// <summary>
        /// Gets the table effect control which handles the playback of 
        /// animations and audio. 
        /// </summary>
        public TableEffectControl TableEffectControl
        {
            get { return m_tableEffectControl; }
        }

        /// <summary>
        /// Gets the table toolbar used for background management.
        /// </summary>
        public TableToolbar TableToolbar
        {
            get { return m_tableToolbar; }
        }

        /// <summary>
        /// Sets or gets the background brush used on the table interface.
        /// </summary>
        public Brush Background
        {
            // This hides the inherited Background. Only the application area under the overlays
            // gets the brush.
            get { return m_tableLayoutRoot.Background; }
            set { m_tableLayoutRoot.Background = value; }
        }

		#endregion Accessors

		#region Public Methods
        /// <summary>
        /// Sets the custom application background image to be the
        /// selected bitmap. 
        /// </summary>
        /// <param name="bmp">Byte array of bitmap.</param>
        public void SetBackgroundImage( Byte[] bmp )
        {
            // This writes the same grid background as the Background setter, replacing any brush
            // set there.
            BitmapImage bitmap_image = new BitmapImage();
            bitmap_image.SetSource(bmp);
            ImageBrush image_brush = new ImageBrush();
            image_brush.ImageSource = bitmap_image;
            TableLayoutRoot.Background = image_brush;
        }
		#endregion Public Methods
	}
}
