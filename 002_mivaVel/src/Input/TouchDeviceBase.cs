using System.Collections.ObjectModel;
using System.Windows.Forms;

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
    /// Base for input sources; subclasses report contacts through RaiseTouchContactEvent.
    /// </summary>
    public abstract class TouchDeviceBase
    {
        public abstract ReadOnlyCollection<TouchContact> TouchContacts
        {
            get;
        }

        public abstract bool IsInitialized
        {
            get;
        }

        public abstract bool IsEnabled
        {
            get;
            set;
        }

        public abstract int MaxTouchCount
        {
            get;
        }

        public abstract bool RotateCursors
        {
            get;
            set;
        }

        public event DeviceInput OnDeviceInput;

        public delegate void DeviceInput(TouchContact record);

        private InputFrameworkBase m_framework;

        public TouchDeviceBase(InputFrameworkBase framework)
        {
            m_framework = framework;
        }

        /// <summary>
        /// raise touch contact event
        /// </summary>
        /// <param name="touchContact">touch contact</param>
        protected bool RaiseTouchContactEvent(TouchContact touchContact)
        {
            // Only Down, Move and Up reach OnDeviceInput subscribers such as the emulator. Every
            // contact still goes to the framework, and its result is returned.
            if (null != OnDeviceInput)
            {
                switch (touchContact.State)
                {
                    case TouchContactState.TouchContactDown:
                    case TouchContactState.TouchContactMove:
                    case TouchContactState.TouchContactUp:
                        OnDeviceInput(touchContact);
                        break;

                    default:
                        break;
                }
            }
            return m_framework.RaiseTouchContactEvent(touchContact);
        }
    }
}
