using System.Windows.Forms;

namespace Sdgt
{
	/// <summary>
	/// A mouse event from one of the Sdg mice. ID is the mouse's index in SdgManager.Mice. On down
	/// and up Button is the button that changed, on move the buttons held; Delta is 120 per wheel
	/// notch.
	/// </summary>
	public class SdgMouseEventArgs : MouseEventArgs
	{
		private int m_ID;

		public SdgMouseEventArgs( int id, MouseButtons button, int x, int y, int delta )
			: base( button, 0, x, y, delta )
		{
			m_ID = id;
		}

		public int ID
		{
			get { return m_ID; }
		}
	}

	/// <summary>
	/// Key down and key up events sent to an ISdgKeyboardWidget.
	/// </summary>
	public class SdgKeyEventArgs : KeyEventArgs
	{
		public SdgKeyEventArgs( Keys keyData )
			: base( keyData )
		{
		}
	}

	/// <summary>
	/// Key press events sent to an ISdgKeyboardWidget.
	/// </summary>
	public class SdgKeyPressEventArgs : KeyPressEventArgs
	{
		public SdgKeyPressEventArgs( char keyChar )
			: base( keyChar )
		{
		}
	}
}
