/*
 * Defines what a platform input layer must supply: touch devices, a root control, enable switches,
 * and an entry point that routes one TouchContact into the element tree. The shared helpers walk
 * every device's TouchContacts on each call and return a new read-only list, so a list already
 * returned does not pick up later changes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace mivaVel.Input
{    
    public abstract class InputFrameworkBase
    {
        // Suppress input events
        public abstract bool SupressInputEvents { get; set; }

        public abstract List<TouchDeviceBase> TouchDevices { get; }        
        public abstract Control RootControl { get; }
        public abstract Boolean IsTouchEnabled { get; set; }
        public abstract Boolean IsMouseTouchEmulationEnabled { get; set; }
        public abstract Boolean IsMultiMouseEnabled { get; set; }
        public abstract Boolean OrientMultiMouseAroundTable { get; set; }

        public abstract void InitializeTouchDevices(Control rootControl);
        public abstract Boolean RaiseTouchContactEvent(TouchContact touchContact);

        /// <summary>
        /// Matches by reference against CapturedElement, so an element holding no capture gets an
        /// empty collection. TouchDevices must be non-null, which in the WPF framework holds only
        /// after InitializeTouchDevices.
        /// </summary>
        public virtual ReadOnlyCollection<TouchContact> GetTouchContactsCaptured(UIElement element)
        {
            List<TouchContact> capturedTouchContacts = new List<TouchContact>();
            foreach (TouchDeviceBase device in TouchDevices)
            {
                foreach (TouchContact touchContact in device.TouchContacts)
                {
                    if (element == touchContact.CapturedElement)
                    {
                        capturedTouchContacts.Add(touchContact);
                    }
                }
            }
            return capturedTouchContacts.AsReadOnly();
        }

        public virtual ReadOnlyCollection<TouchContact> GetAllTouchContacts()
        {
            List<TouchContact> touchContacts = new List<TouchContact>();
            foreach (TouchDeviceBase device in TouchDevices)
            {
                touchContacts.AddRange(device.TouchContacts);
            }
            return touchContacts.AsReadOnly();
        }

        /// <summary>
        /// Calls Release on every contact of every device. What releasing does is left to
        /// TouchContact.
        /// </summary>
        public virtual void ReleaseAllTouchContacts()
        {
            foreach (TouchDeviceBase dev in TouchDevices)
            {
                foreach (TouchContact contact in dev.TouchContacts)
                {
                    contact.Release();
                }
            }
        }
    }
}
