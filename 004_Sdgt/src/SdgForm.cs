/*
 * Makes a borderless, always-on-top, half-transparent form that takes the library's mouse and key
 * args through public On methods and re-raises them as .NET events. Mouse methods first hit-test
 * the event point against the form's direct children and report the child found, or the form
 * itself, as sender; key methods always report the form. Only subscriber lists are held as state.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Sdgt
{
	[System.ComponentModel.DefaultEvent("SdgMouseDown")]
	[System.ComponentModel.Description("A Base Sdg Form Class.  Any active form must be registered with the SDG Manager in order to recieve events")]

	public class SdgForm : System.Windows.Forms.Form, ISdgKeyboardWidget
	{
		public SdgForm()
		{
			// Without a border there is no title bar or sizing edge, so users cannot drag or
			// resize the form through window chrome.
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			// Keeps the form above every window that is not also top-most.
			TopMost = true;
			// Half transparent: Form.Opacity runs from 0.0 to 1.0.
			Opacity = 0.5;
			// Starting size of 200 by 200 pixels; callers may change it afterwards.
			this.Size = new Size(200, 200);
		}

		#region Event Handling
		/// <summary>
		/// Returns the first direct child whose Bounds, in the form's client coordinates, contain
		/// the point, or the form itself when none does. Example: a button at Bounds (0, 0, 80, 30)
		/// matches (79, 29) but not (80, 30), because Contains excludes the right and bottom edges.
		/// </summary>
		private object DetermineSender( Point p )
		{
			for ( int i = 0; i < this.Controls.Count; ++i )
			{
				Control c = this.Controls[i];
				// Overlaps resolve to the lowest index, which Windows Forms treats as the top of
				// the z-order.
				if ( c.Bounds.Contains( p ) ==true )
				{
					return this.Controls[i];
				}
			}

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
			// Does nothing when no handler is attached, so the hit test is skipped too.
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
				// Key args are forwarded with the form as sender regardless of which child lies
				// under the mouse.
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
		#endregion
	} //End of SDGForm
}
