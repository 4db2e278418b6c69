/*
 * Routes raw touch contacts from several device drivers into WPF routed events, aimed at the
 * element under the contact or at the element that captured it. InitializeTouchDevices starts the
 * contact timer and stores the root. It creates devices right away if the root has loaded, and
 * otherwise waits for Loaded, and only a Window root gets devices. Devices are created in a fixed
 * order, then the stored enable flags are passed back through their setters so that values set
 * before loading reach the new devices. While suppression is on, down events are dropped and their
 * IDs kept so the matching up events are dropped too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using mivaVel.Interop;
using mivaVel.Table;
using Microsoft.Win32;

namespace mivaVel.Input
{
    /// <summary>
    /// WPF-specific input framework
    /// </summary>
    public sealed class InputFrameworkWPF : InputFrameworkBase
    {
        /// <summary>
        /// Chooses the driver CreateMultiMouseDevice builds. Undefined and None both build none.
        /// </summary>
        public enum PreferredMultiMouse
        {
            SDG,
            MultiMouse,
            Emulate,
            Undefined,
            None
        }
        private const string SMART_REG_KEYS = @"HKEY_LOCAL_MACHINE\Software\SMART Technologies\SMART Table";
        private const string ENABLE_LOGGING = "EnableLogging";

        /// <summary>
        /// Public and static, and read only when devices attach, so it must be set before
        /// AttachInputDevices runs to have any effect.
        /// </summary>
        public static PreferredMultiMouse multiMouse = PreferredMultiMouse.None;

        HashSet<Int32> m_TouchDownEvents;

        // Suppress input events
        public override Boolean SupressInputEvents
        {
            get 
            { 
                return m_supressInputEvents; 
            }
            set 
            { 
                m_supressInputEvents = value; 
                // Clearing when suppression ends means an up arriving afterwards is routed
                // normally, even if its down was dropped.
                if (!m_supressInputEvents)
                {
                    m_TouchDownEvents.Clear();
                }
            }
        }

        List<TouchDeviceBase> m_touchDevices = null;
        /// <summary>
        /// These device references stay null until AttachInputDevices runs, which is why each
        /// setter checks them before use.
        /// </summary>
        TableTouchDevice m_tableTouchDevice = null;
        MouseTouchDevice m_mouseTouchDevice = null;
        EmulateTouchDevice m_emulateTouchDevice = null;
        TouchDeviceBase m_multiMouseDevice = null;
        Control m_rootControl = null;
        /// <summary>
        /// Defaults are touch on, mouse emulation on, multi-mouse off and not yet explicitly set.
        /// m_bIsMultiMouseDefined decides whether attachment keeps the stored multi-mouse flag or
        /// chooses a value itself.
        /// </summary>
        Boolean m_bIsTouchEnabled = true;
        Boolean m_bIsMouseTouchEmulationEnabled = true;
        Boolean m_bIsMultiMouseEnabled = false;
        Boolean m_bIsMultiMouseDefined = false;
        Boolean m_supressInputEvents = false;

        public InputFrameworkWPF()
        {
            // An Undefined value present at construction becomes None.
            if (multiMouse == PreferredMultiMouse.Undefined) multiMouse = PreferredMultiMouse.None;
            m_TouchDownEvents = new HashSet<int>();
        }

        public override List<TouchDeviceBase> TouchDevices
        {
            get { return m_touchDevices; }
        }

        public override Control RootControl
        {
            get { return m_rootControl; }
        }

        public override Boolean IsTouchEnabled
        {
            get { return m_bIsTouchEnabled; }
            set
            {
                // Before devices exist the value is only stored, and AttachInputDevices later
                // pushes it to the table device.
                if (null != m_tableTouchDevice)
                {
                    m_tableTouchDevice.IsEnabled = value;
                }
                m_bIsTouchEnabled = value;
            }
        }

        public override Boolean IsMouseTouchEmulationEnabled
        {
            get { return m_bIsMouseTouchEmulationEnabled; }
            set
            {
                if (value == true)
                {
                    if (m_bIsMultiMouseEnabled)
                    {
                        m_bIsMultiMouseEnabled = true;
                    }
                    else
                    {

                        m_bIsMultiMouseEnabled = false;
                    }
                }
                else
                {
                    // Turning emulation off disables whichever mouse-based devices exist.
                    if (null != m_multiMouseDevice)
                    {
                        m_multiMouseDevice.IsEnabled = false;
                    }
                    if (null != m_mouseTouchDevice)
                    {
                        m_mouseTouchDevice.IsEnabled = false;
                    }
                }
                m_bIsMouseTouchEmulationEnabled = value;                
            }
        }

        public override Boolean IsMultiMouseEnabled
        {
            get { return m_bIsMultiMouseEnabled; }
            set
            {
                // Devices change only while mouse emulation is on. Otherwise the flag is just
                // stored and marked as defined.
                if (m_bIsMouseTouchEmulationEnabled == true)
                {
                    if (value == true)
                    {
                        Window window = m_rootControl as Window;
                        // The multi-mouse device is enabled only when the root is a maximized
                        // Window. In any other state the flag is stored but no device changes.
                        if (null != window && WindowState.Maximized == window.WindowState)
                        {
                            if (null != m_multiMouseDevice)
                            {
                                m_multiMouseDevice.IsEnabled = true;
                                // The single-mouse device is turned off only when the multi-mouse
                                // device can carry more than one touch. A MaxTouchCount of 1
                                // leaves both enabled.
                                if (m_mouseTouchDevice != null && m_multiMouseDevice.MaxTouchCount > 1)
                                {
                                    m_mouseTouchDevice.IsEnabled = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Turning multi-mouse off gives mouse input back to the single-mouse
                        // device, if one was created.
                        if (null != m_multiMouseDevice)
                        {
                            m_multiMouseDevice.IsEnabled = false;
                        }
                        if (null != m_mouseTouchDevice)
                        {
                            m_mouseTouchDevice.IsEnabled = true;
                        }
                    }
                }                
                m_bIsMultiMouseEnabled = value;
                // Any explicit assignment, true or false, marks the flag as defined, so
                // AttachInputDevices will not choose its own value.
                m_bIsMultiMouseDefined = true;
            }
        }

        public override Boolean OrientMultiMouseAroundTable
        {
            // Needs a multi-mouse device; m_multiMouseDevice stays null when multiMouse is None or before
            // the root loads.
            get { return m_multiMouseDevice.RotateCursors; }
            set { m_multiMouseDevice.RotateCursors = value; }
        }

        /// <summary>
        /// TouchDevices stays null until this runs, so call it before any contact is routed.
        /// Calling it again starts a new, empty device list.
        /// </summary>
        public override void InitializeTouchDevices(Control rootControl)
        {
            // The contact timer starts even if the root never loads or is not a Window.
            ContactTimeController.Instance.StartTimer();

            m_rootControl = rootControl;
            m_touchDevices = new List<TouchDeviceBase>();

            if (m_rootControl.IsLoaded)
            {
                AttachInputDevices();
            }
            else
            {
                m_rootControl.Loaded += new RoutedEventHandler(RootControl_Loaded);
            }
        }

        private void AttachInputDevices()
        {
            // A root that is not a Window gets no devices, which leaves TouchDevices empty.
            Window window = m_rootControl as Window;
            if (null != window)
            {
                // Attach the Table driver first so that it attaches the device object model
                // required for other drivers
                m_tableTouchDevice = new TableTouchDevice(this);
                // Table first, so base-class helpers walk this device before the others.
                m_touchDevices.Add(m_tableTouchDevice);
                TableManager.TestManager.AttachTouchDevice(m_tableTouchDevice);
                CreateMultiMouseDevice(window);
                // The single-mouse device is created only when no multi-mouse driver was chosen,
                // so the two are never both created here.
                if (null == m_multiMouseDevice)
                {
                    m_mouseTouchDevice = new MouseTouchDevice(this);
                    m_touchDevices.Add(m_mouseTouchDevice);
                    TableManager.TestManager.AttachTouchDevice(m_mouseTouchDevice);
                }
                // The emulate device is always added, and none of the flags here enable or disable
                // it.
                m_emulateTouchDevice = new EmulateTouchDevice(this);
                m_touchDevices.Add(m_emulateTouchDevice);

                // The if/else passes the stored value back through the setter, which applies
                // values set before loading to the newly created devices.
                if (m_bIsTouchEnabled)
                {
                    IsTouchEnabled = true;
                }
                else
                {
                    IsTouchEnabled = false;
                }

                if (m_bIsMouseTouchEmulationEnabled)
                {
                    IsMouseTouchEmulationEnabled = true;
                }
                else
                {
                    IsMouseTouchEmulationEnabled = false;
                }

                // If multi-mouse was never set explicitly, it is turned on only when the table
                // device reports it is not initialized. Otherwise it stays off.
                if (m_bIsMultiMouseDefined)
                {
                    if(IsMultiMouseEnabled)
                        IsMultiMouseEnabled = true;
                    else
                        IsMultiMouseEnabled = false;
                }
                else
                {
                    if (!m_tableTouchDevice.IsInitialized)
                    {
                        this.IsMultiMouseEnabled = true;
                    }
                }
            }
        }

        private void CreateMultiMouseDevice(Window window)
        {
            // Undefined and None fall through and leave m_multiMouseDevice null.
            switch (multiMouse)
            {
                case PreferredMultiMouse.Emulate:
                    m_multiMouseDevice = new MultiMouseEmulateDevice(this);
                    break;
                case PreferredMultiMouse.MultiMouse:
                    m_multiMouseDevice = new MultiMouseTouchDevice(this);
                    break;
                case PreferredMultiMouse.SDG:
                    m_multiMouseDevice = new SDGTouchDevice(this);
                    break;
            }
            // Only a driver that was actually created joins the device list.
            if (null != m_multiMouseDevice)
            {
                m_touchDevices.Add(m_multiMouseDevice);
            }
        }

        /// <summary>
        /// Returns true when a down, move or up event was raised on an element. Returns false when
        /// the event was suppressed, no target element was found, or the capture mode or state is
        /// not recognized.
        /// </summary>
        public override Boolean RaiseTouchContactEvent(TouchContact touchContact)
        {
            if (m_supressInputEvents)
            {
                // Under suppression, moves and other states are dropped outright. An up is routed
                // only if its down was not dropped, for example for a contact that went down
                // before suppression began.
                switch (touchContact.State)
                {
                    case TouchContactState.TouchContactDown:
                        m_TouchDownEvents.Add(touchContact.ID);
                        return false;
                    case TouchContactState.TouchContactUp:
                        if (!m_TouchDownEvents.Contains(touchContact.ID))
                        {
                            // It is not an up event corresponding to a down we cancelled
                            break;
                        }
                        return false;
                    default:
                        return false;
                }
            }

            // Determine where to route the event
            UIElement element = null;
            // Hit tests run against TableManager.RootControl, not the root passed to
            // InitializeTouchDevices.
            Control rootControl = TableManager.RootControl;
            switch (touchContact.CaptureMode)
            {
                case TouchContactCaptureMode.None:
                    element = rootControl.InputHitTest(touchContact.Position) as UIElement;
                    break;
                case TouchContactCaptureMode.Element:
                    // Element capture sends every event to the captured element while it is
                    // visible. A missing or hidden capture falls back to a hit test, as if the
                    // contact were not captured.
                    if (null != touchContact.CapturedElement && touchContact.CapturedElement.IsVisible)
                    {
                        element = touchContact.CapturedElement;
                    }
                    else
                    {
                        element = rootControl.InputHitTest(touchContact.Position) as UIElement;
                    }
                    break;
                case TouchContactCaptureMode.SubTree:
                    if (null != touchContact.CapturedElement && touchContact.CapturedElement.IsVisible)
                    {
                        // Subtree capture hit tests inside the captured element, using the
                        // position relative to it, so its children get the event. If that finds
                        // nothing visible, the capturing element itself receives it.
                        element = touchContact.CapturedElement.InputHitTest(touchContact.GetPosition(touchContact.CapturedElement)) as UIElement;
                        if(null == element || false == element.IsVisible)
                        {
                            element = touchContact.CapturedElement;
                        }
                    }
                    else
                    {
                        element = rootControl.InputHitTest(touchContact.Position) as UIElement;
                    }
                    break;
                default:
                    return false;
            }

            // A hit test that finds nothing, or finds an element that is not a UIElement, drops
            // the event.
            if (null == element)
            {
                return false;
            }

            // Raise the event
            TouchContactEventArgs e = new TouchContactEventArgs(touchContact);
            Boolean touchEventHandled = false;

            // Each state raises the tunneling preview event first, and raises the bubbling event
            // only if no preview handler set Handled.
            switch (touchContact.State)
            {
                case TouchContactState.TouchContactDown:
                    e.RoutedEvent = TouchInputManager.PreviewTouchContactDownEvent;
                    element.RaiseEvent(e);
                    if (!e.Handled)
                    {
                        e.RoutedEvent = TouchInputManager.TouchContactDownEvent;
                        element.RaiseEvent(e);
                    }
                    touchEventHandled = true;
                    break;
                case TouchContactState.TouchContactMove:
                    e.RoutedEvent = TouchInputManager.PreviewTouchContactMoveEvent;
                    element.RaiseEvent(e);
                    if (!e.Handled)
                    {
                        e.RoutedEvent = TouchInputManager.TouchContactMoveEvent;
                        element.RaiseEvent(e);
                    }
                    touchEventHandled = true;
                    break;
                case TouchContactState.TouchContactUp:
                    e.RoutedEvent = TouchInputManager.PreviewTouchContactUpEvent;
                    element.RaiseEvent(e);
                    if (!e.Handled)
                    {
                        e.RoutedEvent = TouchInputManager.TouchContactUpEvent;
                        element.RaiseEvent(e);
                    }
                    // An up releases the contact only after both events have run, so handlers
                    // still see it as captured.
                    touchContact.Release();
                    touchEventHandled = true;
                    break;
                default:
                    break;
            }

            return touchEventHandled;
        }

        private void RootControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Reached when InitializeTouchDevices was called before the root had loaded.
            AttachInputDevices();
        }
    }
}
