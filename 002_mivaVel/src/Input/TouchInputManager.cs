/*
 * Static front over one input framework, which the static constructor creates as the WPF
 * implementation. It also registers the touch routed events and provides add and remove helpers
 * for them. Each property and method passes straight through to that instance, so flags and
 * initialization all go through here. Capture and capture-lost are direct events, unlike the down,
 * move and up pairs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace mivaVel.Input
{
    /// <summary>
    /// Touch input manager. Manages the creation of touch input devices and dispatches touch contact events.
    /// </summary>
    public sealed class TouchInputManager
    {
        // Touch routed events. A "tunneling" event PreviewTouchContactXXX which is raised first,
        // down through the logical tree of elements from the root, and a "bubbling" events
        // TouchContactXXX, which is raised for an element if the tunneling event is not handled,
        // back up the logical tree.
        public static readonly RoutedEvent PreviewTouchContactDownEvent = EventManager.RegisterRoutedEvent("PreviewTouchContactDown", RoutingStrategy.Tunnel, typeof(TouchContactEventHandler), typeof(TouchInputManager));
        public static readonly RoutedEvent PreviewTouchContactMoveEvent = EventManager.RegisterRoutedEvent("PreviewTouchContactMove", RoutingStrategy.Tunnel, typeof(TouchContactEventHandler), typeof(TouchInputManager));
        public static readonly RoutedEvent PreviewTouchContactUpEvent = EventManager.RegisterRoutedEvent("PreviewTouchContactUp", RoutingStrategy.Tunnel, typeof(TouchContactEventHandler), typeof(TouchInputManager));
        public static readonly RoutedEvent TouchContactDownEvent = EventManager.RegisterRoutedEvent("TouchContactDown", RoutingStrategy.Bubble, typeof(TouchContactEventHandler), typeof(TouchInputManager));
        public static readonly RoutedEvent TouchContactMoveEvent = EventManager.RegisterRoutedEvent("TouchContactMove", RoutingStrategy.Bubble, typeof(TouchContactEventHandler), typeof(TouchInputManager));
        public static readonly RoutedEvent TouchContactUpEvent = EventManager.RegisterRoutedEvent("TouchContactUp", RoutingStrategy.Bubble, typeof(TouchContactEventHandler), typeof(TouchInputManager));
        /// <summary>
        /// Direct routing runs only the handlers on the element the event is raised on, with no
        /// tunneling or bubbling. A capture-lost handler must therefore sit on the element that
        /// held the capture.
        /// </summary>
        public static readonly RoutedEvent TouchContactCapturedEvent = EventManager.RegisterRoutedEvent("TouchContactCaptured", RoutingStrategy.Direct, typeof(TouchContactEventHandler), typeof(TouchInputManager));
        public static readonly RoutedEvent TouchContactCaptureLostEvent = EventManager.RegisterRoutedEvent("TouchContactCaptureLost", RoutingStrategy.Direct, typeof(TouchContactEventHandler), typeof(TouchInputManager));


        /// <summary>
        /// Every add and remove helper accepts any DependencyObject but acts only on a UIElement.
        /// Anything else is ignored without error, and its handler never fires.
        /// </summary>
        public static void AddPreviewTouchContactDownHandler(DependencyObject element, TouchContactEventHandler handler)
        {
            UIElement uiElement = element as UIElement;
            if (null != uiElement)
            {
                uiElement.AddHandler(PreviewTouchContactDownEvent, handler);
            }
        }

        /// <summary>
        /// Removing a handler that was never added leaves the element unchanged.
        /// </summary>
        public static void RemovePreviewTouchContactDownHandler(DependencyObject element, TouchContactEventHandler handler)
        {
            UIElement uiElement = element as UIElement;
            if (null != uiElement)
            {
                uiElement.RemoveHandler(PreviewTouchContactDownEvent, handler);
            }
        }

        public static void AddPreviewTouchContactMoveHandler(DependencyObject element, TouchContactEventHandler handler)
        {
            UIElement uiElement = element as UIElement;
            if (null != uiElement)
            {
                uiElement.AddHandler(PreviewTouchContactMoveEvent, handler);
            }
        }

        public static void RemovePreviewTouchContactMoveHandler(DependencyObject element, TouchContactEventHandler handler)
        {
            UIElement uiElement = element as UIElement;
            if (null != uiElement)
            {
                uiElement.RemoveHandler(PreviewTouchContactMoveEvent, handler);
            }
        }

        public static void AddPreviewTouchContactUpHandler(DependencyObject element, TouchContactEventHandler handler)
        {
            UIElement uiElement = element as UIElement;
            if (null != uiElement)
            {
                uiElement.AddHandler(PreviewTouchContactUpEvent, handler);
            }
        }

        public static void RemovePreviewTouchContactUpHandler(DependencyObject element, TouchContactEventHandler handler)
        {
            UIElement uiElement = element as UIElement;
            if (null != uiElement)
            {
                uiElement.RemoveHandler(PreviewTouchContactUpEvent, handler);
            }
        }

        /// <summary>
        /// TouchCanvas registers through this helper and the move and capture-lost ones, so it sees
        /// down events only after every preview handler has left them unhandled.
        /// </summary>
        public static void AddTouchContactDownHandler(DependencyObject element, TouchContactEventHandler handler)
        {
            UIElement uiElement = element as UIElement;
            if (null != uiElement)
            {
                uiElement.AddHandler(TouchContactDownEvent, handler);
            }
        }

        public static void RemoveTouchContactDownHandler(DependencyObject element, TouchContactEventHandler handler)
        {
            UIElement uiElement = element as UIElement;
            if (null != uiElement)
            {
                uiElement.RemoveHandler(TouchContactDownEvent, handler);
            }
        }

        public static void AddTouchContactMoveHandler(DependencyObject element, TouchContactEventHandler handler)
        {
            UIElement uiElement = element as UIElement;
            if (null != uiElement)
            {
                uiElement.AddHandler(TouchContactMoveEvent, handler);
            }
        }

        public static void RemoveTouchContactMoveHandler(DependencyObject element, TouchContactEventHandler handler)
        {
            UIElement uiElement = element as UIElement;
            if (null != uiElement)
            {
                uiElement.RemoveHandler(TouchContactMoveEvent, handler);
            }
        }

        public static void AddTouchContactUpHandler(DependencyObject element, TouchContactEventHandler handler)
        {
            UIElement uiElement = element as UIElement;
            if (null != uiElement)
            {
                uiElement.AddHandler(TouchContactUpEvent, handler);
            }
        }

        public static void RemoveTouchContactUpHandler(DependencyObject element, TouchContactEventHandler handler)
        {
            UIElement uiElement = element as UIElement;
            if (null != uiElement)
            {
                uiElement.RemoveHandler(TouchContactUpEvent, handler);
            }
        }

        public static void AddTouchContactCapturedHandler(DependencyObject element, TouchContactEventHandler handler)
        {
            UIElement uiElement = element as UIElement;
            if (null != uiElement)
            {
                uiElement.AddHandler(TouchContactCapturedEvent, handler);
            }
        }

        public static void RemoveTouchContactCapturedHandler(DependencyObject element, TouchContactEventHandler handler)
        {
            UIElement uiElement = element as UIElement;
            if (null != uiElement)
            {
                uiElement.RemoveHandler(TouchContactCapturedEvent, handler);
            }
        }

        /// <summary>
        /// Pair this with the captured helper on the same element to track when it gains and loses
        /// a contact.
        /// </summary>
        public static void AddTouchContactCaptureLostHandler(DependencyObject element, TouchContactEventHandler handler)
        {
            UIElement uiElement = element as UIElement;
            if (null != uiElement)
            {
                uiElement.AddHandler(TouchContactCaptureLostEvent, handler);
            }
        }

        public static void RemoveTouchContactCaptureLostHandler(DependencyObject element, TouchContactEventHandler handler)
        {
            UIElement uiElement = element as UIElement;
            if (null != uiElement)
            {
                uiElement.RemoveHandler(TouchContactCaptureLostEvent, handler);
            }
        }

        /// <summary>
        /// Shared by every static member and never reassigned after the static constructor, so all
        /// callers see the same device list and flags.
        /// </summary>
        static InputFrameworkBase m_framework = null;

        /// <summary>
        /// Runs once before any static member is used, and creates the framework even if touch is
        /// never initialized.
        /// </summary>
        static TouchInputManager()
        {
            m_framework = new InputFrameworkWPF();
        }

        /// <summary>
        /// Null until InitializeTouchDevices has run.
        /// </summary>
        public static List<TouchDeviceBase> TouchDevices
        {
            get
            {
                return m_framework.TouchDevices;
            }
        }

        public static Control RootControl
        {
            get
            {
                return m_framework.RootControl;
            }
        }

        /// <summary>
        /// May be set before initialization. The framework stores the value and applies it when
        /// devices attach.
        /// </summary>
        public static Boolean IsTouchEnabled
        {
            get
            {
                return m_framework.IsTouchEnabled;
            }
            set
            {
                m_framework.IsTouchEnabled = value;
            }
        }

        public static Boolean IsMouseTouchEmulationEnabled
        {
            get
            {
                return m_framework.IsMouseTouchEmulationEnabled;
            }
            set
            {
                m_framework.IsMouseTouchEmulationEnabled = value;
            }
        }

        /// <summary>
        /// Whether setting this affects a device depends on mouse emulation being on and the root
        /// being a maximized Window.
        /// </summary>
        public static Boolean IsMultiMouseEnabled
        {
            get
            {
                return m_framework.IsMultiMouseEnabled;
            }
            set
            {
                m_framework.IsMultiMouseEnabled = value;
            }
        }

        /// <summary>
        /// Only usable once a multi-mouse device exists, because the framework reads it without a
        /// null check.
        /// </summary>
        public static Boolean OrientMultiMouseAroundTable
        {
            get
            {
                return m_framework.OrientMultiMouseAroundTable;
            }
            set
            {
                m_framework.OrientMultiMouseAroundTable = value;
            }
        }

        /// <summary>
        /// Call once with the application's root. If the root has not loaded yet, device creation
        /// waits for its Loaded event.
        /// </summary>
        public static void InitializeTouchDevices(Control rootControl)
        {
            m_framework.InitializeTouchDevices(rootControl);
        }

        /// <summary>
        /// Get the touch contacts captured by an element
        /// </summary>
        /// <param name="element">The element to check</param>
        /// <returns></returns>
        public static ReadOnlyCollection<TouchContact> GetTouchContactsCaptured(UIElement element)
        {
            // Scans every device's contacts on each call and returns a new snapshot.
            return m_framework.GetTouchContactsCaptured(element);
        }

        /// <summary>
        /// Get all unreleased touch contacts
        /// </summary>
        /// <returns></returns>
        public static ReadOnlyCollection<TouchContact> GetAllTouchContacts()
        {
            return m_framework.GetAllTouchContacts();
        }

        /// <summary>
        /// Release all touch contacts
        /// </summary>
        public static void ReleaseAllTouchContacts()
        {
            m_framework.ReleaseAllTouchContacts();
        }

        // Suppress input events
        public static Boolean SupressInputEvents
        {
            get { return m_framework.SupressInputEvents; }
            // Turning suppression off also clears the record of dropped downs.
            set { m_framework.SupressInputEvents = value; }
        }
    }
}
