/*
 * Moves an element by following a single touch contact. OnAttached takes the element, its
 * TranslateTransform and the captured-contacts dictionary from the associated
 * InteractiveFrameworkElement, then hooks touch move and capture-lost handlers. The first move
 * seen captures and tracks a contact. Later moves of that contact add their position change to the
 * transform. Losing capture clears the tracking and the baseline, so the next move starts fresh.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Media;
using mivaVel.Input;

namespace mivaVel.Behaviors
{
    /**
     * <summary>
     * This behavior allows an element to be dragged using Touch Input.
     * </summary>
     */
    public class DragBehavior : Behavior<InteractiveFrameworkElement>
    {
        private FrameworkElement m_element;
        /// <summary>
        /// Taken from AssociatedObject in OnAttached; dragging runs only while this dictionary
        /// holds exactly one entry.
        /// </summary>
        private Dictionary<int, TouchContact> m_capturedTouchContacts;
        private TranslateTransform m_dragTransform;

        protected override void OnAttached()
        {
            base.OnAttached();

            m_element = AssociatedObject.FrameworkElement;
            m_dragTransform = AssociatedObject.TranslateTransform;
            m_capturedTouchContacts = AssociatedObject.CapturedTouchContacts;

            // The handlers are attached to the stored element so that OnDetaching removes the same
            // pair from the same element.
            TouchInputManager.AddTouchContactMoveHandler(m_element, FrameworkElement_TouchContactMove);
            TouchInputManager.AddTouchContactCaptureLostHandler(m_element, FrameworkElement_TouchContactCaptureLost);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            TouchInputManager.RemoveTouchContactMoveHandler(m_element, FrameworkElement_TouchContactMove);
            TouchInputManager.RemoveTouchContactCaptureLostHandler(m_element, FrameworkElement_TouchContactCaptureLost);
        }

        private void FrameworkElement_TouchContactMove(object sender, TouchContactEventArgs e)
        {
            // With no tracked contact, this move only captures and registers the contact and
            // clears the baseline; no translation happens until a later move sets the baseline and
            // the one after uses it.
            if (null == m_touchContact)
            {
                if (e.TouchContact.CapturedElement != m_element)
                {
                    e.TouchContact.Release();
                    e.TouchContact.Capture(m_element);
                }

                if (!m_capturedTouchContacts.ContainsKey(e.TouchContact.ID))
                {
                    m_capturedTouchContacts.Add(e.TouchContact.ID, e.TouchContact);
                }

                m_touchContact = e.TouchContact;
                m_dPreviousPositionX = null;
                m_dPreviousPositionY = null;
                m_previousParent = null;
            }
            else
            {
                // A second captured contact, or a move from a contact other than the tracked one,
                // pauses dragging without touching the baseline.
                if (1 != m_capturedTouchContacts.Count || e.TouchContact != m_touchContact)
                {
                    return;
                }

                UIElement parent = m_element.Parent as UIElement;
                if (null != m_previousParent && (parent != m_previousParent))
                {
                    // A new parent skips this move and drops the baseline taken in the old
                    // parent's coordinates.
                    m_previousParent = parent;
                    parent = null;
                    m_dPreviousPositionX = null;
                    m_dPreviousPositionY = null;
                }
                // A null parent leaves the transform untouched and keeps the baseline cleared.
                // This happens when the element has no UIElement parent, or just after a parent
                // change.
                if (null == parent)
                {
                    return;
                }
                m_previousParent = parent;

                Point p = e.TouchContact.GetPosition(parent);

                // The translation is the change since the last move in parent coordinates: a
                // previous position of (100, 50) and a current one of (110, 45) add 10 to X and -5
                // to Y.
                if (m_dPreviousPositionX.HasValue && m_dPreviousPositionY.HasValue)
                {
                    m_dragTransform.X += (p.X - m_dPreviousPositionX.Value);
                    m_dragTransform.Y += (p.Y - m_dPreviousPositionY.Value);

                    AssociatedObject.NotifyTranslateTransformUpdated();
                }

                m_dPreviousPositionX = p.X;
                m_dPreviousPositionY = p.Y;
            }
        }

        private void FrameworkElement_TouchContactCaptureLost(object sender, TouchContactEventArgs e)
        {
            if (m_capturedTouchContacts.ContainsKey(e.TouchContact.ID))
            {
                m_capturedTouchContacts.Remove(e.TouchContact.ID);
            }

            if (e.TouchContact == m_touchContact)
            {
                m_touchContact = null;
            }

            // The baseline is cleared on every capture loss, even of a contact other than the
            // tracked one, so a resumed drag re-seeds from its next move.
            m_dPreviousPositionX = null;
            m_dPreviousPositionY = null;
            m_previousParent = null;
        }

        /// <summary>
        /// The contact currently driving the drag; it stays null until a move arrives while none is
        /// tracked.
        /// </summary>
        private TouchContact m_touchContact = null;
        private double? m_dPreviousPositionX = null;
        private double? m_dPreviousPositionY = null;
        private UIElement m_previousParent = null;
    }
}
