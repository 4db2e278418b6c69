/*
 * Turns a multi-click button into an application quit control: once its multi-click completes, the
 * whole application shuts down unless QuitAfterClicked was set to false, and the close image is
 * loaded when the control loads.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace mivaVel.Legacy
{
	/// <summary>
	/// This is the close button object
	/// </summary>
	public class MPCloseButton:MultiClickButton
	{
		private bool m_fClose = true;		// will this button actually close the application

		public MPCloseButton():base()
		{
			Initialize();
			
			MultiClickComplete += new EventHandler(MPCloseButton_Click);
			Loaded += new RoutedEventHandler(MPCloseButton_Loaded);
		}
		public bool QuitAfterClicked
		{
			get { return m_fClose; }
			set { m_fClose = value; }
		}
		
		private void MPCloseButton_Loaded(object sender, RoutedEventArgs e)
		{
			// Plain concatenation adds no separator, so SharedResourcesDirectory must end with one
			// for this absolute URI to name the image.
			ButtonImage.Source = new BitmapImage(new Uri(DorreLin.SharedResourcesDirectory + @"Resources\Pictures\close_btn.png", UriKind.Absolute));
		}

		private void MPCloseButton_Click(object sender, EventArgs e)
		{
			if(m_fClose)
				Application.Current.Shutdown();
		}
	}
}
