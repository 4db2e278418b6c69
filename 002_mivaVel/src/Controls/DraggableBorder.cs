/*
 * Gives the control one bool property per behavior kind. Turning a property from false to true
 * creates its behavior and attaches it through the base class's Attach. Turning it from true to
 * false detaches the behavior and drops it. A property reads as true exactly while its field holds
 * a behavior, so no separate flag can fall out of step. The flick flag alone is only stored and
 * read back.
 */
using mivaVel.Behaviors;

namespace mivaVel.Controls
{
    /// <summary>
    /// An interactive control whose flags attach or detach the matching behaviors.
    /// </summary>
    public class DraggableBorder : InteractiveControl
    {
        // Null while the matching flag is off.
        private MoveToTopOnTouchBehavior m_moveToTopOnTouchBehavior = null;
        private RNTBehavior m_rntBehavior = null;
        private RSTBehavior m_rstBehavior = null;
        private PresentationScalingBehavior m_presentationScalingBehavior = null;

        // No flick behavior exists, so this flag is only kept.
        private bool m_bIsFlickEnabled = false;

        /// <summary>
        /// Setting the value a property already has does nothing, so a behavior is never attached
        /// twice. Turning it off and on again attaches a new instance, not the earlier one.
        /// </summary>
        public bool IsMoveToTopOnTouchEnabled
        {
            get { return null != m_moveToTopOnTouchBehavior; }
            set
            {
                if (value && null == m_moveToTopOnTouchBehavior)
                {
                    m_moveToTopOnTouchBehavior = new MoveToTopOnTouchBehavior();
                    // The base class has Attach overloads for behaviors of InteractiveUIElement
                    // and of InteractiveFrameworkElement. The compiler picks one from the
                    // behavior's declared type.
                    Attach(m_moveToTopOnTouchBehavior);
                }
                else if (!value && null != m_moveToTopOnTouchBehavior)
                {
                    // Detach receives the same instance that was attached, before the field lets
                    // go of it.
                    Detach(m_moveToTopOnTouchBehavior);
                    m_moveToTopOnTouchBehavior = null;
                }
            }
        }

        public bool IsRNTEnabled
        {
            get { return null != m_rntBehavior; }
            set
            {
                if (value && null == m_rntBehavior)
                {
                    m_rntBehavior = new RNTBehavior();
                    Attach(m_rntBehavior);
                }
                else if (!value && null != m_rntBehavior)
                {
                    Detach(m_rntBehavior);
                    m_rntBehavior = null;
                }
            }
        }

        public bool IsRSTEnabled
        {
            get { return null != m_rstBehavior; }
            set
            {
                if (value && null == m_rstBehavior)
                {
                    m_rstBehavior = new RSTBehavior();
                    Attach(m_rstBehavior);
                }
                else if (!value && null != m_rstBehavior)
                {
                    Detach(m_rstBehavior);
                    m_rstBehavior = null;
                }
            }
        }

        /// <summary>
        /// This follows the same create-attach and detach-drop pattern as the three properties
        /// above.
        /// </summary>
        public bool IsPresentationScalingEnabled
        {
            get { return null != m_presentationScalingBehavior; }
            set
            {
                if (value && null == m_presentationScalingBehavior)
                {
                    m_presentationScalingBehavior = new PresentationScalingBehavior();
                    Attach(m_presentationScalingBehavior);
                }
                else if (!value && null != m_presentationScalingBehavior)
                {
                    Detach(m_presentationScalingBehavior);
                    m_presentationScalingBehavior = null;
                }
            }
        }

        public bool IsFlickEnabled
        {
            get { return m_bIsFlickEnabled; }
            set { m_bIsFlickEnabled = value; }
        }
    }
}
