using System.Windows.Forms;
using System.ComponentModel;

namespace Sdgt
{
	/// <summary>
	/// The default handler for all sdg mouse events
	/// </summary>
	[System.ComponentModel.Description("The default handler for all sdg mouse events")]
	public delegate void SdgMouseEventHandler( object sender, SdgMouseEventArgs e );

	/// <summary>
	/// Keyboard event handler for key press events
	/// </summary>
	[System.ComponentModel.Description("Keyboard event handler for key press events")]
	public delegate void SdgKeyPressEventHandler(object sender, SdgKeyPressEventArgs e);

	/// <summary>
	/// Keyboard event handler for key up and key down events
	/// </summary>
	[System.ComponentModel.Description("Keyboard event handler for key up and key down events")]
	public delegate void SdgKeyEventHandler(object sender, SdgKeyEventArgs e);
}
