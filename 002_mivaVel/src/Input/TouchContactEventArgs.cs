#region Using declarations

using System.Windows;

#endregion

namespace mivaVel.Input
{
    /// <summary>
    /// Event arguments for touch contact events
    /// </summary>
    public class TouchContactEventArgs : RoutedEventArgs
    {
        private TouchContact m_touchContact = null;

        /// <summary>
        /// RoutedEvent stays unset, and WPF's RaiseEvent rejects args without one, so callers set
        /// it first as RaiseTouchContactEvent does.
        /// </summary>
        public TouchContactEventArgs(TouchContact touchContact)
        {
            m_touchContact = touchContact;
        }

        public TouchContactEventArgs(RoutedEvent routedEvent, TouchContact touchContact)
        {
            this.RoutedEvent = routedEvent;
            this.m_touchContact = touchContact;
        }

        /// <summary>
        /// The touchContact contact associated with this event
        /// </summary>
        public TouchContact TouchContact
        {
            get
            {
                return m_touchContact;
            }
        }
    }
}
