using System;
using System.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;

// Input
// 
// Provides classes to handle input from hardware and other means
// Each input device instantiates a touch device class and informs
// the touch device manager
//
//   TouchDeviceManager <>---> TouchDeviceBase
//                                   ^ 
//                                   |
//                                   |
//                          (one of many device
//                            implementations)

namespace mivaVel.Input
{
    /// <summary>
    /// Feeds contacts replayed by TouchContactEmulator into the input framework as if they came
    /// from hardware.
    /// </summary>
    public sealed class EmulateTouchDevice : TouchDeviceBase
    {
        //holder to store all the touch contacts
        private Dictionary<int, TouchContact> m_TouchContacts = new Dictionary<int, TouchContact>();

        //indicates if the device is initialized
        private bool m_bIsInitialized = false;

        //indicates if the device is enabled
        private bool m_bIsEnabled = true;

        private bool mbRotateCursor = false;

        /// <summary>
        /// Constructor
        /// </summary>
        public EmulateTouchDevice(InputFrameworkBase framework) : base(framework)
        {
            // start initialized
            m_bIsInitialized = true;
            // Constructing the device makes it the test manager's playback target; a later
            // instance replaces an earlier one.
            mivaVel.Table.TableManager.TestManager.SetEmulateTouchDevice(this);
        }

        /// <summary>
        /// Accessor for touch contacts
        /// </summary>
        public override ReadOnlyCollection<TouchContact> TouchContacts
        {
            // Returns a copy, so later additions or removals do not show in a collection already
            // handed out.
            get
            {
                //Retrieve touch contacts as an IEnumerable
                List<TouchContact> newTouchContacts = new List<TouchContact>(m_TouchContacts.Count);

                lock(this)
                    foreach (TouchContact touchContact in m_TouchContacts.Values)
                    {
                        newTouchContacts.Add(touchContact);
                    }

                //Return as a read-only collection to prevent modifications outside of the device
                return newTouchContacts.AsReadOnly();
            }
        }

        /// <summary>
        /// Accessor to check if the device has been initialized
        /// </summary>
        public override bool IsInitialized
        {
            get
            {
                return m_bIsInitialized;
            }
        }

        /// <summary>
        /// Accessor to set if the device is enabled
        /// </summary>
        public override bool IsEnabled
        {
            get
            {
                return m_bIsEnabled;
            }

            set
            {
                //Clear all points held if the touch device is being re-enabled
                if (!m_bIsEnabled && m_bIsEnabled != value)
                    m_TouchContacts.Clear();

                // Contacts are cleared only on a change from disabled to enabled; other
                // assignments keep them.
                m_bIsEnabled = value;
            }
        }

        public void EmulateContact(TouchContact src)
        {
            TouchContact touchContact;
            
            lock(this)
            {
                // The dictionary is keyed by the recorded ID, but replayed contacts carry IDs
                // assigned by DeviceIDManager rather than the recorded ones.
                if (m_TouchContacts.ContainsKey(src.ID))
                {
                    touchContact = m_TouchContacts[src.ID];
                }
                else
                {
                    touchContact = new TouchContact(this, DeviceIDManager.Instance.AssignID());
                    m_TouchContacts.Add(src.ID, touchContact);
                }
            }

            // Field updates happen outside the lock; only the dictionary is guarded.
            touchContact.TimeStampTicks = src.TimeStampTicks;
            touchContact.State = src.State;
            touchContact.Position = src.Position;
            touchContact.Velocity = src.Velocity;
            touchContact.Size = src.Size;
            touchContact.Angle = src.Angle;
            touchContact.Intensity = src.Intensity;
            touchContact.AxisAlignedSize = src.AxisAlignedSize;

            //We've done adding info, raise touch contact events
            RaiseTouchContactEvent(touchContact);

            // The event is raised before removal, so handlers still see the Up contact. Afterwards
            // the assigned ID is released, and a recorded ID seen again maps to a new contact.
            if (touchContact.State == TouchContactState.TouchContactUp)
            {                 
                //remove the touch contact
                lock(this)
                    m_TouchContacts.Remove(src.ID);
                
                DeviceIDManager.Instance.DeleteID(touchContact.ID);
            }
        }

        public override bool RotateCursors
        {
            get
            {
                return mbRotateCursor;
            }
            set
            {
                mbRotateCursor = value;
            }
        }

        public override int MaxTouchCount
        {
            get
            {
                return 999;
            }
        }
    }
}
