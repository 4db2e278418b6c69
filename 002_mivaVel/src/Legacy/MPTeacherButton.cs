using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace mivaVel.Legacy
{
	/// <summary>
	/// MPTeacherButton is a single-touch button placed in the corner of the screen that can be shown or hidden
	/// </summary>
	public class MPTeacherButton:MultiClickButton
	{
		public MPTeacherButton():base()
		{
			Initialize();
			// The corner is computed against a fixed 1024x768 area, not the parent. A 100x100
			// button lands at (924, 668).
			DestinationAngle = 0;
			// Set the teacher button to be in the bottom right corner of the screen
			AnimateToPosition(MultitouchHandler.kScreenWidth-Width, MultitouchHandler.kScreenHeight-Height);
			IsSingleTouch = true;
			
			Loaded += new RoutedEventHandler(MPTeacherButton_Loaded);
		}
		
		public void Hide()
		{
			// Collapsed takes no layout space and receives no input, unlike Hidden.
			Visibility = Visibility.Collapsed;
		}
		public void Show()
		{
			Visibility = Visibility.Visible;
		}
		
		private void MPTeacherButton_Loaded(object sender, RoutedEventArgs e)
		{
			ButtonImage.Source = new BitmapImage(new Uri(DorreLin.SharedResourcesDirectory + @"Resources\Pictures\teacher_btn.png"));
		}
	}
}
