/*
 * Gives a UserControl the library's keyboard-widget contract, so composite controls built from it
 * can receive the library's mouse and key args through public On methods and re-raise them as .NET
 * events. Mouse methods hit-test the event point against direct children and name the hit child,
 * or the control itself, as sender; key methods always name the control.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace Sdgt
{
	[System.ComponentModel.DefaultEvent("SdgMouseDown")]
	[System.ComponentModel.Description("A Base sdg User Control Class.  This provides all of the base sdgWidget Functionality")]
	public class SdgUserControl : System.Windows.Forms.UserControl, ISdgKeyboardWidget
	{
		/// <summary>
		/// Disables drop targeting, leaves mouse capture off, and keeps focus arriving here from
		/// triggering validation of other controls.
		/// </summary>
		public SdgUserControl()
		{
			this.AllowDrop = false;
			this.Capture = false;
			this.CausesValidation = false;
		}

		/// <summary>
		/// Walks the direct children in collection order and returns the first whose Bounds, in
		/// this control's client coordinates, contain the point; nested children are not searched.
		/// Example: children A at (0, 0, 100, 100) and B at (50, 50, 20, 20) both hold (60, 60),
		/// and A wins if it sits at index 0.
		/// </summary>
		private object DetermineSender( Point p )
		{
			for ( int i = 0; i < this.Controls.Count; ++i )
			{
				System.Windows.Forms.Control c = this.Controls[i];
				if ( c.Bounds.Contains( p ) ==true )
				{
					return this.Controls[i];
				}
			}

			// The fallback when no child contains the point, which is always the case with an
			// empty Controls collection.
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
			// A null event means no subscribers, and the call returns without hit-testing.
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
				// Click uses the same point-based sender as move, down and up.
				SdgMouseClick( this.DetermineSender( new Point( e.X, e.Y ) ), e );
			}
		}

		[System.ComponentModel.Description("Method fired whenever this widget has mouse focus and the a keyboard mapped to that mouse is pressed")]
		public void OnSdgKeyPress(SdgKeyPressEventArgs e)
		{
			if ( SdgKeyPress != null )
			{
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
				// As with press and down, the sender is always this control, whatever child is
				// under the mouse.
				SdgKeyUp( this, e );
			}
		}
		#endregion
	}
}
