/*
 * Adapts a plain Windows Forms control to the library's keyboard-widget contract: public On
 * methods accept mouse and key args and re-raise them as .NET events. Mouse methods hit-test the
 * event point against direct children and report the child found, or the control itself, as
 * sender; key methods always report the control itself.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace Sdgt
{
	[System.ComponentModel.DefaultEvent("SdgMouseDown")]
	[System.ComponentModel.Description("A Base sdg Control Class.  This provides all of the base sdgWidget Functionality")]
	
	public class SdgControl : System.Windows.Forms.Control, ISdgKeyboardWidget
	{
		/// <summary>
		/// Turns off drop targeting, leaves mouse capture off, and stops focus moving onto this
		/// control from triggering validation.
		/// </summary>
		public SdgControl()
		{
			this.AllowDrop = false;
			this.Capture = false;
			this.CausesValidation = false;
		}


		/// <summary>
		/// Compares the point with each direct child's Bounds, which are in this control's client
		/// coordinates, and returns the first match; grandchildren are never reached. Example: with
		/// one child at Bounds (10, 10, 50, 20), point (15, 12) returns that child and (100, 100)
		/// returns this.
		/// </summary>
		private object DetermineSender( Point p )
		{
			for ( int i = 0; i < this.Controls.Count; ++i )
			{
				Control c = this.Controls[i];
				// Overlaps resolve to the lowest index, the top of the z-order; Contains counts
				// the left and top edges but not the right and bottom ones.
				if ( c.Bounds.Contains( p ) ==true )
				{
					return this.Controls[i];
				}
			}

			// Reached when nothing matched or there are no children.
			return this;
		}

		#region Events
		[System.ComponentModel.Description("Event fired whenever this widget has mouse focus and the a keyboard mapped to that mouse is released")]
		public event SdgKeyEventHandler SdgKeyUp;

		[System.ComponentModel.Description("Event fired whenever this widget has mouse focus and the a keyboard mapped to that mouse is pressed")]
		public event SdgKeyEventHandler SdgKeyDown;

		[System.ComponentModel.Description("Event fired whenever this widget has mouse focus and the a keyboard mapped to that mouse is pressed")]
		public event SdgKeyPressEventHandler SdgKeyPress;

		[System.ComponentModel.Description("Event fired when any mouse button has been released over this widget")]
		public event SdgMouseEventHandler SdgMouseClick;

		[System.ComponentModel.Description("Event fired when any mouse event occurs")]
		public event SdgMouseEventHandler SdgMouseMove;

		[System.ComponentModel.Description("Event fired when any mouse button has been pressed")]
		public event SdgMouseEventHandler SdgMouseDown;

		[System.ComponentModel.Description("Event fired when any mouse button has been released after pressing on this widget")]
		public event SdgMouseEventHandler SdgMouseUp;
		#endregion
		//----------------------------------------------

		#region Event Methods
		[System.ComponentModel.Description("Method fired whenever a mouse is moved over this widget")]
		public void OnSdgMouseMove( SdgMouseEventArgs e )
		{
			// With no subscribers the event is null and nothing runs, not even the hit test.
			if ( SdgMouseMove != null )
			{
				SdgMouseMove( this.DetermineSender( new Point( e.X, e.Y ) ), e );
			}
		}

		[System.ComponentModel.Description("Method fired whenever a mouse button is pressed over this widget")]
		public void OnSdgMouseDown( SdgMouseEventArgs e )
		{
			if ( SdgMouseDown != null )
			{
				SdgMouseDown( this.DetermineSender( new Point( e.X, e.Y ) ), e );
			}
		}

		[System.ComponentModel.Description("Method fired whenever a mouse button is released after pressing on this widget")]
		public void OnSdgMouseUp( SdgMouseEventArgs e )
		{
			if ( SdgMouseUp != null )
			{
				SdgMouseUp( this.DetermineSender( new Point( e.X, e.Y ) ), e );
			}
		}

		[System.ComponentModel.Description("Method fired whenever a mouse button is released over this widget")]
		public void OnSdgMouseClick( SdgMouseEventArgs e )
		{
			if ( SdgMouseClick != null )
			{
				SdgMouseClick( this.DetermineSender( new Point( e.X, e.Y ) ), e );
			}
		}

		[System.ComponentModel.Description("Method fired whenever this widget has mouse focus and the a keyboard mapped to that mouse is pressed")]
		public void OnSdgKeyPress(SdgKeyPressEventArgs e)
		{
			if ( SdgKeyPress != null )
			{
				// Key events skip the hit test and always name this control as sender.
				SdgKeyPress( this, e );
			}
		}

		[System.ComponentModel.Description("Method fired whenever this widget has mouse focus and the a keyboard mapped to that mouse is pressed")]
		public void OnSdgKeyDown(SdgKeyEventArgs e)
		{
			if ( SdgKeyDown != null )
			{
				SdgKeyDown( this, e );
			}
		}

		[System.ComponentModel.Description("Method fired whenever this widget has mouse focus and the a keyboard mapped to that mouse is released")]
		public void OnSdgKeyUp(SdgKeyEventArgs e)
		{
			if ( SdgKeyUp != null )
			{
				SdgKeyUp( this, e );
			}
		}
		#endregion
	}
}
