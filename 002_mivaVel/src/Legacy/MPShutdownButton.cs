/*
 * A multi-click button that shuts down the whole application when its multi-click completes,
 * unless QuitAfterClicked is false; its shutdown image is set once the control has loaded.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace mivaVel.Legacy
{
	/// <summary>
	/// This is the MPShutdownButton object
	/// </summary>
	public class MPShutdownButton:MultiClickButton
	{
		private bool m_fClose = true;		// if this button actually closes the app

		public MPShutdownButton():base()
		{
			Initialize();
			
			MultiClickComplete += new EventHandler(MPShutdownButton_MultiClickComplete);
			Loaded += new RoutedEventHandler(MPShutdownButton_Loaded);
		}
		public bool QuitAfterClicked
		{
			get { return m_fClose; }
			set { m_fClose = value; }
		}

		private void MPShutdownButton_MultiClickComplete(object sender, EventArgs e)
		{
			if(m_fClose)
				Application.Current.Shutdown();
		}
		
		private void MPShutdownButton_Loaded(object sender, RoutedEventArgs e)
		{
			// The one-argument Uri constructor rejects relative strings, so
			// SharedResourcesDirectory must be an absolute path ending in a separator.
			ButtonImage.Source = new BitmapImage(new Uri(DorreLin.SharedResourcesDirectory + @"Resources\Pictures\shutdown_btn.png"));
		}
	}
}
