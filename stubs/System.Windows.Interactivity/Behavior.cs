// Stand-in for Blend's System.Windows.Interactivity (not served by any package registry here):
// only the part of Behavior<T> the program uses. A behavior is attached to one object at a time.
namespace System.Windows.Interactivity
{
    public abstract class Behavior<T> where T : DependencyObject
    {
        private T m_associatedObject;

        protected T AssociatedObject
        {
            get { return m_associatedObject; }
        }

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == m_associatedObject)
            {
                return;
            }
            if (null != m_associatedObject)
            {
                throw new InvalidOperationException("The behavior is already attached to another object.");
            }
            m_associatedObject = (T)dependencyObject;
            OnAttached();
        }

        /// <summary>
        /// OnDetaching still sees AssociatedObject; it is cleared afterwards.
        /// </summary>
        public void Detach()
        {
            OnDetaching();
            m_associatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}
