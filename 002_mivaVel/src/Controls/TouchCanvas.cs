/*
 * Keeps a live table of the touch contacts this canvas has captured, keyed by contact ID, and
 * tells listeners each time the table changes. The constructor gives the canvas a transparent
 * background and subscribes to the bubbling down and move events and the direct capture-lost event
 * through TouchInputManager. A down or move from an unrecorded contact tries a subtree capture,
 * and only a successful capture adds the contact and raises CapturedTouchContactsUpdated. Capture
 * loss removes the entry and raises the same event.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using mivaVel.Input;
using System.Windows.Media;

namespace mivaVel.Controls
{
    public class TouchCanvas : Canvas
    {
        public TouchCanvas()
        {
            // A null background would leave empty areas out of hit testing, so contacts over blank
            // canvas would never reach these handlers.
            this.Background = new SolidColorBrush(Colors.Transparent);

            TouchInputManager.AddTouchContactDownHandler(this, TouchCanvas_TouchContactDown);
            TouchInputManager.AddTouchContactMoveHandler(this, TouchCanvas_TouchContactMove);
            TouchInputManager.AddTouchContactCaptureLostHandler(this, TouchCanvas_TouchContactCaptureLost);
        }

        /// <summary>
        /// Holds at most one entry per ID. An entry is added only after Capture returns true and is
        /// removed only on capture loss.
        /// </summary>
        private Dictionary<Int32,TouchContact> m_capturedTouchContacts = new Dictionary<Int32,TouchContact>();

        public Dictionary<Int32, TouchContact> CapturedTouchContacts
        {
            get { return m_capturedTouchContacts; }
        }

        public event EventHandler CapturedTouchContactsUpdated;

        private void TouchCanvas_TouchContactDown(object sender, TouchContactEventArgs e)
        {
            if (!this.m_capturedTouchContacts.ContainsKey(e.TouchContact.ID))
            {
                if (e.TouchContact.Capture(this, TouchContactCaptureMode.SubTree))
                {
                    this.m_capturedTouchContacts.Add(e.TouchContact.ID, e.TouchContact);
                    if (null != CapturedTouchContactsUpdated)
                    {
                        CapturedTouchContactsUpdated(this, new EventArgs());
                    }
                }
            }
        }

        private void TouchCanvas_TouchContactMove(object sender, TouchContactEventArgs e)
        {
            // Move also tries to capture, so a contact that did not go down on this canvas is
            // taken over when it moves across it. The ID check stops a capture attempt on every
            // later move.
            if (!this.m_capturedTouchContacts.ContainsKey(e.TouchContact.ID))
            {
                if (e.TouchContact.Capture(this, TouchContactCaptureMode.SubTree))
                {
                    this.m_capturedTouchContacts.Add(e.TouchContact.ID, e.TouchContact);
                    if (null != CapturedTouchContactsUpdated)
                    {
                        CapturedTouchContactsUpdated(this, new EventArgs());
                    }
                }
            }
        }

        private void TouchCanvas_TouchContactCaptureLost(object sender, TouchContactEventArgs e)
        {
            // Capture loss for a contact never recorded here is ignored, so no update event fires
            // for it.
            if (this.m_capturedTouchContacts.ContainsKey(e.TouchContact.ID))
            {
                this.m_capturedTouchContacts.Remove(e.TouchContact.ID);
                if (null != CapturedTouchContactsUpdated)
                {
                    CapturedTouchContactsUpdated(this, new EventArgs());
                }
            }
        }
    }
}
