/*
 * Declares integer limits: mouse buttons (5), mice and keyboards (50 each), widgets (1000) and
 * keys (256).
 */
namespace Sdgt
{
	internal class Constants
	{
		#region General
		public const int MAXMOUSEBUTTONS = 5;
		public const int MAXMICE = 50;
		public const int MAXKEYBOARDS = 50;
		public const int MAXWIDGETS = 1000;
		#endregion

		#region Virtual Keyboard Device
		public const int MAXKEYS = 256;
		#endregion
		public Constants()
		{
		}
	}
}
