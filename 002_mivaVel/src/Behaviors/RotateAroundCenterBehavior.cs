/*
 * Rotates an interactive element in response to the touch contacts it has captured, by comparing
 * the direction of a vector between two frames and adding the difference to the element's
 * RotateTransform. A move event either registers a contact that is not yet tracked or, when it
 * comes from the key contact, computes the centroid of all tracked contacts in the parent's
 * coordinates and rotates from it. With one contact the vector runs from the element's centre to
 * the contact; with several it runs from the key contact to the centroid. Losing capture removes
 * the contact, chooses a new key contact and clears the stored history.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

using System.Windows.Interactivity;

using mivaVel.Input;

namespace mivaVel.Behaviors
{
    public class RotateAroundCenterBehavior : Behavior<InteractiveFrameworkElement>
    {
        /// <summary>
        /// When false, ComputeAngleDifference still runs but leaves the angle unchanged and sends
        /// no update notification.
        /// </summary>
        private bool m_bIsRotateEnabled = true;
        public bool IsRotateEnabled
        {
            get { return m_bIsRotateEnabled; }
            set { m_bIsRotateEnabled = value; }
        }

        private FrameworkElement m_element;
        /// <summary>
        /// Tracked contacts keyed by contact ID, taken from the associated object on attach; the
        /// centroid is averaged over all of them.
        /// </summary>
        private Dictionary<int, TouchContact> m_capturedTouchContacts;
        private RotateTransform m_rotateTransform;

        /// <summary>
        /// Only move events from this contact trigger a rotation step, so the rotation is computed
        /// on this contact's moves and not on moves of the other tracked contacts.
        /// </summary>
        private TouchContact m_keyTouchContact = null;
        /// <summary>
        /// Key contact position from the previous rotation step, in the parent's coordinates; null
        /// means there is no prior reading, so the next step only records positions.
        /// </summary>
        private double? m_dPreviousKeyPositionX = null;
        private double? m_dPreviousKeyPositionY = null;

        /// <summary>
        /// Centroid of all tracked contacts from the previous step, in the same coordinates as the
        /// key position.
        /// </summary>
        private double? m_dPreviousPositionX = null;
        private double? m_dPreviousPositionY = null;

        /// <summary>
        /// Parent seen on the previous step; a change means the stored positions belong to another
        /// coordinate system.
        /// </summary>
        private UIElement m_previousParent = null;

        protected override void OnAttached()
        {
            base.OnAttached();

            m_element = this.AssociatedObject.FrameworkElement;
            m_rotateTransform = this.AssociatedObject.RotateTransform;
            m_capturedTouchContacts = AssociatedObject.CapturedTouchContacts;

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
            // A contact that is not yet tracked is captured and registered, becomes the key
            // contact, and the history is discarded, since the centroid now includes a new point
            // and old and new vectors would not be comparable.
            if (false == m_capturedTouchContacts.ContainsKey(e.TouchContact.ID))
            {
                // NOTE: Need to attach FrameworkElement to touch point when DraggableObjectBorder
                //       has mutated since last TouchDown - this can happen when a page is swiped out
                //       of the way then back again (If page is completely off-screen (not partially 
                //       off-screen), then FrameworkElement gets removed from visual tree and recreated
                if (e.TouchContact.CapturedElement != m_element)
                {
                    // Releasing before capturing moves the contact's capture onto the current
                    // element.
                    e.TouchContact.Release();
                    e.TouchContact.Capture(m_element);
                }

                if (false == m_capturedTouchContacts.ContainsKey(e.TouchContact.ID))
                {
                    m_capturedTouchContacts.Add(e.TouchContact.ID, e.TouchContact);
                }

                // The most recently registered contact becomes the key contact.
                m_keyTouchContact = e.TouchContact;

                m_dPreviousKeyPositionX = null;
                m_dPreviousKeyPositionY = null;

                m_dPreviousPositionX = null;
                m_dPreviousPositionY = null;

                m_previousParent = null;
            }
            else if (e.TouchContact == m_keyTouchContact)
            {
                UIElement parent = this.AssociatedObject.FrameworkElement.Parent as UIElement;

                // Only a change away from a known parent triggers the reset; the first step after
                // a reset just records the parent.
                if (m_previousParent != null && parent != m_previousParent)
                {
                    // We just changed Parent, that means our
                    // AssociatedObject MoveTransform is transitioning to
                    // new coordinate system
                    // ... so skip this frame 
                    // and clear the history, which is in the old parent's coordinates
                    m_previousParent = parent;
                    parent = null;
                    m_dPreviousKeyPositionX = null;
                    m_dPreviousKeyPositionY = null;
                    m_dPreviousPositionX = null;
                    m_dPreviousPositionY = null;
                }

                // Returns both when the element has no UIElement parent and on the frame where the
                // parent changed, so no positions are recorded for that frame.
                if (null == parent)
                {
                    return;
                }
                m_previousParent = parent;

                // 1. Calculate center of mass of all touch contacts - CenterOfMass
                Point centerOfMass = new Point(0, 0);
                Point positionRelativeToParent;
                foreach (TouchContact tc in m_capturedTouchContacts.Values)
                {
                    // Calculate 'current' total (x,y)
                    positionRelativeToParent = tc.GetPosition(parent);
                    centerOfMass.X += positionRelativeToParent.X;
                    centerOfMass.Y += positionRelativeToParent.Y;
                }
                // Divide to find average centre of mass
                centerOfMass.X /= m_capturedTouchContacts.Count;
                // Count cannot be zero here, because this branch is reached only for a contact
                // whose ID is in the dictionary.
                centerOfMass.Y /= m_capturedTouchContacts.Count;

                // 2. Calculate KeyPosition, and use keyTouchContact if it exists
                Point keyPosition = m_keyTouchContact.GetPosition(parent);

                // If we have a reading from the past
                if (m_dPreviousPositionX != null &&
                   m_dPreviousPositionY != null &&
                   m_dPreviousKeyPositionX != null &&
                   m_dPreviousKeyPositionY != null)
                {
                    #region Calculate rotation vectors
                    // With one contact the centroid is that contact's own position, so a
                    // key-to-centroid vector would be zero; the element's centre is used as the
                    // pivot instead.
                    if (m_capturedTouchContacts.Count == 1)
                    {
                        // Treat center (0.5,0.5) of rotating object as point
                        // of rotation if 1 touch contact
                        Point center = new Point();
                        center.X = m_element.ActualWidth / 2;
                        center.Y = m_element.ActualHeight / 2;
                        // Half of ActualWidth and ActualHeight is the centre in the element's own
                        // coordinates; TranslatePoint converts it into the parent's coordinates so
                        // it can be compared with the contact positions.
                        center = m_element.TranslatePoint(center, parent);

                        double preVectorX = m_dPreviousPositionX.Value - center.X;
                        double preVectorY = m_dPreviousPositionY.Value - center.Y;

                        double activeVectorX = centerOfMass.X - center.X;
                        double activeVectorY = centerOfMass.Y - center.Y;

                        ComputeAngleDifference(preVectorX, preVectorY,
                                                activeVectorX, activeVectorY);
                    }
                    else
                    {
                        // We have more than one touch contact, find angle difference, add transform
                        double preVectorX = m_dPreviousPositionX.Value - m_dPreviousKeyPositionX.Value;
                        double preVectorY = m_dPreviousPositionY.Value - m_dPreviousKeyPositionY.Value;

                        // The vector from the key contact to the centroid turns as the fingers
                        // twist around each other, and moving all contacts by the same offset
                        // leaves it unchanged, so only twisting produces rotation.
                        double activeVectorX = centerOfMass.X - keyPosition.X;
                        double activeVectorY = centerOfMass.Y - keyPosition.Y;

                        ComputeAngleDifference(preVectorX, preVectorY,
                                                activeVectorX, activeVectorY);
                    }
                    #endregion
                }

                // 3. Set prev centre of mass and key.
                m_dPreviousKeyPositionX = keyPosition.X;
                // Recorded after any rotation so the next step measures only the change since this
                // one.
                m_dPreviousKeyPositionY = keyPosition.Y;

                m_dPreviousPositionX = centerOfMass.X;
                m_dPreviousPositionY = centerOfMass.Y;
            }
        }

        /// <summary>
        /// Turns two vectors into a signed angle in degrees and applies it to the rotate transform.
        /// Both vectors are normalised; their dot product is the cosine and their 2D cross product
        /// the sine of the angle between them. Acos gives a magnitude from 0 to 180 and the sign of
        /// the sine picks the direction. Example: previous (1,0) and active (0,1) give cosine 0 and
        /// sine 1, so 90 degrees is added; active (0,-1) gives sine -1, so 90 is subtracted.
        /// </summary>
        private void ComputeAngleDifference(double preVectorX, double preVectorY,
                                            double activeVectorX, double activeVectorY)
        {
            double prevVectorLength = Math.Sqrt(preVectorX * preVectorX + preVectorY * preVectorY);
            double activeVectorLength = Math.Sqrt(activeVectorX * activeVectorX + activeVectorY * activeVectorY);

            // A zero-length vector gives NaN here, as does a cosine rounded just past 1 in Acos;
            // NaN fails the range test below, so such a step leaves the angle unchanged.
            preVectorX /= prevVectorLength;
            preVectorY /= prevVectorLength;

            activeVectorX /= activeVectorLength;
            activeVectorY /= activeVectorLength;

            double cosineAngle = preVectorX * activeVectorX + preVectorY * activeVectorY;
            double sineAngle = preVectorX * activeVectorY - activeVectorX * preVectorY;

            double angleDifference = Math.Acos(cosineAngle) * 180 / Math.PI;

            // The sign of the sine gives the direction of rotation
            if (m_bIsRotateEnabled && angleDifference > 0 && angleDifference <= 180)
            {
                if (sineAngle > 0)
                {
                    m_rotateTransform.Angle += angleDifference;
                }
                else
                {
                    m_rotateTransform.Angle -= angleDifference;
                }

                // Reached only when the angle has actually been changed.
                this.AssociatedObject.NotifyRotateTransformUpdated();
            }
        }

        private void FrameworkElement_TouchContactCaptureLost(object sender, TouchContactEventArgs e)
        {
            // Removes the lost contact; a contact that was never tracked is ignored.
            if (true == m_capturedTouchContacts.ContainsKey(e.TouchContact.ID))
            {
                m_capturedTouchContacts.Remove(e.TouchContact.ID);
            }

            if (e.TouchContact == m_keyTouchContact)
            {
                // If the key contact was lost, the last entry in the dictionary's enumeration
                // takes over; with none left, no move counts as a key move until a new contact
                // registers.
                if (m_capturedTouchContacts.Count > 0)
                {
                    m_keyTouchContact = m_capturedTouchContacts.Last().Value;
                }
                else
                {
                    m_keyTouchContact = null;
                }
            }

            // History is cleared on every capture loss, because the set of contacts behind the
            // centroid has changed and the next key move must start from fresh readings.
            m_dPreviousKeyPositionX = null;
            m_dPreviousKeyPositionY = null;

            m_dPreviousPositionX = null;
            m_dPreviousPositionY = null;

            m_previousParent = null;
        }
    }
}
