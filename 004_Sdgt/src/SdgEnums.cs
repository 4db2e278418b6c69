/*
 * Declares three small enumerations used as settings: cursor rotation presets, the coordinate mode
 * of mouse events, and how the system mouse is emulated.
 */
using System.ComponentModel;

namespace Sdgt
{
	#region CardinalDirectionsEnum
	[System.ComponentModel.Description("The cardinal directions enumeration is useful for rotating the cursor in specific directions.  It assumes a default cursor rotation")]
	public enum CardinalDirections
	{
		Normal = 0,
		/// <summary>
		/// Evaluates to 25; each later direction adds 45, through West at 295.
		/// </summary>
		North = 360 - 335,
		NorthEast = 70,
		East = 115,
		SouthEast = 160,
		South = 205,
		SouthWest = 250,
		West = 295,
		/// <summary>
		/// At -20, NorthWest sits 45 below North rather than at 340, so the values do not run in
		/// one ascending order; Normal at 0 is outside the 45 step.
		/// </summary>
		NorthWest = -20
	};
	#endregion

	#region ScaleModeEnum
	[System.ComponentModel.Description("The different types of coordinates provided in each mouse event")]
	public enum ScaleModes
	{
		[System.ComponentModel.Description("All coordinates are absolute, and can be made relative to a form through the RelativeTo property")]
		Pixel = 0,
		[System.ComponentModel.Description("All coordinates are relative to the last set of coordinates.  The programmer works with delta values")]
		PixelDelta = 1
	};
	#endregion

	#region SystemMouseModes
	[System.ComponentModel.Description("The different types of System Mouse Emulation Modes")]
	public enum EmulateSystemMouseModes
	{
		[System.ComponentModel.Description("Park the system mouse at the location specified by SystemMouseParkLocation")]
		Park = 0,
		[System.ComponentModel.Description("Follow the mouse specified by the MouseToFollow property")]
		FollowMouse = 1
	};
	#endregion
} //End of Namespace
