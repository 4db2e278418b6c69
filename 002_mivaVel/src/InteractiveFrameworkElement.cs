using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace mivaVel
{
    /// <summary>
    /// An InteractiveUIElement over a FrameworkElement, which takes the framework-element behaviors
    /// and can be brought in front of its siblings.
    /// </summary>
    public class InteractiveFrameworkElement : InteractiveUIElement, IInteractiveFrameworkElement
    {
        // Shared by every element, so the last one brought up is in front of all the others.
        private static int m_nextZIndex = 0;

        private FrameworkElement m_frameworkElement;

        public InteractiveFrameworkElement(FrameworkElement frameworkElement)
            : base(frameworkElement)
        {
            m_frameworkElement = frameworkElement;
        }

        InteractiveFrameworkElement IInteractiveFrameworkElement.InteractiveFrameworkElement
        {
            get { return this; }
        }

        public FrameworkElement FrameworkElement
        {
            get { return m_frameworkElement; }
        }

        public void Attach(Behavior<InteractiveFrameworkElement> behavior)
        {
            behavior.Attach(this);
        }

        public void Detach(Behavior<InteractiveFrameworkElement> behavior)
        {
            behavior.Detach();
        }

        public void AssignNextZIndex()
        {
            Panel.SetZIndex(m_frameworkElement, ++m_nextZIndex);
        }
    }
}
