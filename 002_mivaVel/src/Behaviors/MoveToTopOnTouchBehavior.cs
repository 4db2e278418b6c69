/*
 * Raises the associated element to the top of the stacking order whenever a touch contact goes
 * down on it or is captured by it. Attaching subscribes both touch handlers on the wrapped
 * FrameworkElement through TouchInputManager, detaching removes them from the same stored element,
 * and each handler asks the associated object for the next Z-index.
 */
using System.Windows;

using System.Windows.Interactivity;

using mivaVel.Input;

namespace mivaVel.Behaviors
{
    public class MoveToTopOnTouchBehavior : Behavior<InteractiveFrameworkElement>
    {
        private FrameworkElement m_element;

        protected override void OnAttached()
        {
            base.OnAttached();

            // Kept in a field so OnDetaching unsubscribes from the same element that OnAttached
            // subscribed to.
            m_element = this.AssociatedObject.FrameworkElement;

            TouchInputManager.AddTouchContactDownHandler(m_element, FrameworkElement_TouchContactDown);
            TouchInputManager.AddTouchContactCapturedHandler(m_element, FrameworkElement_TouchContactCaptured);
        }

        protected override void OnDetaching()
        {
            TouchInputManager.RemoveTouchContactDownHandler(m_element, FrameworkElement_TouchContactDown);
            TouchInputManager.RemoveTouchContactCapturedHandler(m_element, FrameworkElement_TouchContactCaptured);
        }

        private void FrameworkElement_TouchContactDown(object sender, TouchContactEventArgs e)
        {
            this.AssociatedObject.AssignNextZIndex();
        }

        private void FrameworkElement_TouchContactCaptured(object sender, TouchContactEventArgs e)
        {
            this.AssociatedObject.AssignNextZIndex();
        }
    }
}
