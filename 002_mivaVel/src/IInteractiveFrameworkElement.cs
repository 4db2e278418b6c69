/*
 * Extends the touch element contract with framework-element access, behaviors typed to that class,
 * and z-order assignment.
 */
using System.Windows.Interactivity;

namespace mivaVel
{
    public interface IInteractiveFrameworkElement : IInteractiveUIElement
    {
        InteractiveFrameworkElement InteractiveFrameworkElement { get; }
        void Attach(Behavior<InteractiveFrameworkElement> behavior);
        void Detach(Behavior<InteractiveFrameworkElement> behavior);
        void AssignNextZIndex();
    }
}
