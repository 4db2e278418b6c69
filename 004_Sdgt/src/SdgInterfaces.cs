/*
 * Defines the two contracts widgets implement: a mouse widget receives move, down, up and click
 * notifications, and a keyboard widget adds key press, down and up on top of them. Each method
 * takes the library's own event args rather than Windows Forms ones.
 */
using System.Windows.Forms;
using System.ComponentModel;

namespace Sdgt
{
	[System.ComponentModel.Description("This is the required interface for all sdg Mouse Widgets, it provides all of the required functionality that any sdg mouse widget would need")]
	public interface ISdgMouseWidget
	{
		[System.ComponentModel.Description("Method fired whenever a mouse is moved over this widget")]
		void OnSdgMouseMove( SdgMouseEventArgs e );

		[System.ComponentModel.Description("Method fired whenever a mouse button is pressed over this widget")]
		void OnSdgMouseDown( SdgMouseEventArgs e );

		[System.ComponentModel.Description("Method fired whenever a mouse button is released after pressing the widget")]
		void OnSdgMouseUp( SdgMouseEventArgs e );

		/// <summary>
		/// Unlike the other three members, this one carries no Description attribute.
		/// </summary>
		void OnSdgMouseClick( SdgMouseEventArgs e );
	}

	[System.ComponentModel.Description("This is the required interface for sdg Keyboard Widgets, it provides all of the required functionality that any sdg keyboard enabled widget would need")]
	public interface ISdgKeyboardWidget : ISdgMouseWidget
	{
		[System.ComponentModel.Description("Method fired whenever a keyboard event is pressed and the current widget is focused by that mouse")]
		void OnSdgKeyPress( SdgKeyPressEventArgs e );

		[System.ComponentModel.Description("Method fired whenever a keyboard event is pressed and the current widget is focused by that mouse")]
		void OnSdgKeyDown( SdgKeyEventArgs e );

		[System.ComponentModel.Description("Method fired whenever a keyboard event is released and the current widget is focused by that mouse")]
		void OnSdgKeyUp( SdgKeyEventArgs e ); 
	}
}
