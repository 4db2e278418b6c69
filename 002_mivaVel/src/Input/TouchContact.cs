using System.Windows;
using mivaVel.Table;

namespace mivaVel.Input
{
    /// <summary>
    /// TouchContactUndetermined is 0, the default for an unset state.
    /// </summary>
    public enum TouchContactState { TouchContactUndetermined, TouchContactDown, TouchContactMove, TouchContactUp }
    public enum TouchContactCaptureMode { None, Element, SubTree }

    /// <summary>
    /// One finger, mouse or emulated point as its device reports it. Position is in root control
    /// coordinates; TimeStampTicks holds milliseconds from ContactTimeController.
    /// </summary>
    public class TouchContact
    {
        private TouchDeviceBase m_device;
        private int m_id;
        private long m_timeStampTicks;
        private TouchContactState m_state = TouchContactState.TouchContactUndetermined;
        private Point m_position;
        private Point m_velocity;
        private Size m_size;
        private Size m_axisAlignedSize;
        private double m_angle;
        private double m_intensity;

        // Kept as WindowsBase's DependencyObject, so a contact can be built and serialized where
        // the presentation assemblies are not loaded. Only UIElements are ever stored.
        private DependencyObject m_capturedElement = null;
        private TouchContactCaptureMode m_captureMode = TouchContactCaptureMode.None;

        /// <summary>
        /// The device may be null for contacts that are only records, such as those of the test
        /// recorder.
        /// </summary>
        public TouchContact(TouchDeviceBase device, int id)
        {
            m_device = device;
            m_id = id;
        }

        public int ID
        {
            get { return m_id; }
        }

        public long TimeStampTicks
        {
            get { return m_timeStampTicks; }
            set { m_timeStampTicks = value; }
        }

        public TouchContactState State
        {
            get { return m_state; }
            set { m_state = value; }
        }

        public Point Position
        {
            get { return m_position; }
            set { m_position = value; }
        }

        public Point Velocity
        {
            get { return m_velocity; }
            set { m_velocity = value; }
        }

        public Size Size
        {
            get { return m_size; }
            set { m_size = value; }
        }

        public Size AxisAlignedSize
        {
            get { return m_axisAlignedSize; }
            set { m_axisAlignedSize = value; }
        }

        public double Angle
        {
            get { return m_angle; }
            set { m_angle = value; }
        }

        public double Intensity
        {
            get { return m_intensity; }
            set { m_intensity = value; }
        }

        public UIElement CapturedElement
        {
            get { return m_capturedElement as UIElement; }
        }

        /// <summary>
        /// None while the contact is not captured.
        /// </summary>
        public TouchContactCaptureMode CaptureMode
        {
            get { return m_captureMode; }
        }

        public bool Capture(UIElement element)
        {
            return Capture(element, TouchContactCaptureMode.Element);
        }

        /// <summary>
        /// Fails, changing nothing, while another element holds the contact; callers Release first
        /// to take it over. A null element or mode None releases. TouchContactCaptured is raised on
        /// the element when it takes the contact, not when it captures again.
        /// </summary>
        public bool Capture(UIElement element, TouchContactCaptureMode captureMode)
        {
            if (null == element || TouchContactCaptureMode.None == captureMode)
            {
                Release();
                return true;
            }

            if (null != m_capturedElement && element != m_capturedElement)
            {
                return false;
            }

            bool isNewCapture = (null == m_capturedElement);
            m_capturedElement = element;
            m_captureMode = captureMode;
            if (isNewCapture)
            {
                element.RaiseEvent(new TouchContactEventArgs(TouchInputManager.TouchContactCapturedEvent, this));
            }
            return true;
        }

        /// <summary>
        /// Raises TouchContactCaptureLost on the element that held the contact; does nothing when
        /// it is not captured.
        /// </summary>
        public void Release()
        {
            UIElement oldElement = m_capturedElement as UIElement;
            if (null == oldElement)
            {
                return;
            }

            // Cleared before raising, so handlers already see the contact as free.
            m_capturedElement = null;
            m_captureMode = TouchContactCaptureMode.None;
            oldElement.RaiseEvent(new TouchContactEventArgs(TouchInputManager.TouchContactCaptureLostEvent, this));
        }

        /// <summary>
        /// Position relative to the element; the root control's position for null.
        /// </summary>
        public Point GetPosition(UIElement relativeTo)
        {
            if (null == relativeTo)
            {
                return m_position;
            }
            return TableManager.RootControl.TranslatePoint(m_position, relativeTo);
        }
    }
}
