/*
 * Turns multi-touch moves on the element of an InteractiveFrameworkElement into rotate, scale and
 * translate changes on that object's own transforms. OnAttached caches the element, its three
 * transforms and its captured-contact dictionary, then hooks the move and capture-lost handlers. A
 * contact's first move captures it and makes it the key contact. With two or more captured
 * contacts, each later move finds the centroid, the mean distance to it and the key contact's
 * position in the parent's coordinates, and compares them with the values kept from the previous
 * move. Losing a contact drops those values, so the next move only records new ones instead of
 * jumping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Interactivity;
using System.Windows.Media;
using mivaVel.Input;
using System.Windows;
using System.Windows.Threading;

namespace mivaVel.Behaviors
{
    public class RSTBehavior : Behavior<InteractiveFrameworkElement>
    {
        private bool m_bIsRotateEnabled = true;
        private bool m_bIsScaleEnabled = true;
        private bool m_bIsTranslateEnabled = true;
        /// <summary>
        /// Off by default; when on, losing the key contact animates the scale back to
        /// m_originalScale.
        /// </summary>
        private bool m_bIsZoomSnapBackEnabled = false;
        /// <summary>
        /// The contact whose direction from the centroid measures rotation; it is the contact that
        /// most recently joined the gesture, or a replacement picked when it is lost.
        /// </summary>
        private TouchContact m_keyTouchContact = null;
        /// <summary>
        /// Values from the previous processed move, all in parent coordinates: the key contact
        /// position, the centroid and the mean contact distance. Null means no value yet, and then
        /// the next move only records values.
        /// </summary>
        private double? m_dPreviousKeyPositionX = null;
        private double? m_dPreviousKeyPositionY = null;
        private double? m_dPreviousPositionX = null;
        private double? m_dPreviousPositionY = null;
        private double? m_dPreviousDistance = null;

        private FrameworkElement m_element;
        /// <summary>
        /// Taken from the associated object's CapturedTouchContacts at attach time and keyed by
        /// contact ID.
        /// </summary>
        private Dictionary<int, TouchContact> m_capturedTouchContacts;
        private RotateTransform m_rotateTransform;
        private ScaleTransform m_scaleTransform;
        private TranslateTransform m_translateTransform;
        /// <summary>
        /// Scale at attach time; the target of the snap-back animation.
        /// </summary>
        private Point m_originalScale;
        /// <summary>
        /// Parent seen on the previous move; a different parent means the stored values are in old
        /// coordinates.
        /// </summary>
        private UIElement m_previousParent = null;

        /// <summary>
        /// The flags are read on every move, so changing one mid-gesture takes effect on the next
        /// move.
        /// </summary>
        public bool IsRotateEnabled
        {
            get { return m_bIsRotateEnabled; }
            set { m_bIsRotateEnabled = value; }
        }

        public bool IsScaleEnabled
        {
            get { return m_bIsScaleEnabled; }
            set { m_bIsScaleEnabled = value; }
        }

        public bool IsTranslateEnabled
        {
            get { return m_bIsTranslateEnabled; }
            set { m_bIsTranslateEnabled = value; }
        }

        public bool IsZoomSnapBackEnabled
        {
            get { return m_bIsZoomSnapBackEnabled; }
            set { m_bIsZoomSnapBackEnabled = value; }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            this.m_element = base.AssociatedObject.FrameworkElement;
            this.m_rotateTransform = base.AssociatedObject.RotateTransform;
            this.m_scaleTransform = base.AssociatedObject.ScaleTransform;
            this.m_translateTransform = base.AssociatedObject.TranslateTransform;
            this.m_capturedTouchContacts = base.AssociatedObject.CapturedTouchContacts;
            // Recorded once here; later scale changes don't update it, so snap back aims for the
            // scale the element had when the behavior attached.
            m_originalScale = new Point(m_scaleTransform.ScaleX, m_scaleTransform.ScaleY);
            TouchInputManager.AddTouchContactMoveHandler(this.m_element, new TouchContactEventHandler(FrameworkElement_TouchContactMove));
            TouchInputManager.AddTouchContactCaptureLostHandler(this.m_element, new TouchContactEventHandler(FrameworkElement_TouchContactCaptureLost));
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Removal works with a fresh delegate because delegates to the same method on the same
            // instance compare equal.
            TouchInputManager.RemoveTouchContactMoveHandler(this.m_element, new TouchContactEventHandler(FrameworkElement_TouchContactMove));
            TouchInputManager.RemoveTouchContactCaptureLostHandler(this.m_element, new TouchContactEventHandler(FrameworkElement_TouchContactCaptureLost));
        }

        private void FrameworkElement_TouchContactMove(object sender, TouchContactEventArgs e)
        {
            // A contact not yet in the dictionary only joins the gesture on this move; no
            // transform changes.
            if (!this.m_capturedTouchContacts.ContainsKey(e.TouchContact.ID))
            {
                // An uncaptured contact is taken by this element; a contact captured by another
                // element is ignored.
                if (e.TouchContact.CapturedElement == null)
                {
                    e.TouchContact.Capture(this.m_element);
                }

                if (e.TouchContact.CapturedElement != this.m_element)
                {
                    return;
                }

                if (!this.m_capturedTouchContacts.ContainsKey(e.TouchContact.ID))
                {
                    this.m_capturedTouchContacts.Add(e.TouchContact.ID, e.TouchContact);
                }

                // The newest contact becomes the key, and all stored values are cleared because
                // the centroid and mean distance shift as soon as the contact count changes.
                this.m_keyTouchContact = e.TouchContact;
                this.m_dPreviousKeyPositionX = null;
                this.m_dPreviousKeyPositionY = null;
                this.m_dPreviousPositionX = null;
                this.m_dPreviousPositionY = null;
                this.m_dPreviousDistance = null;
                m_previousParent = null;
            }
            else
            {
                // A single contact neither moves nor scales the element; the gesture needs two.
                if (this.m_capturedTouchContacts.Count < 2)
                {
                    return;
                }
                UIElement parent = base.AssociatedObject.FrameworkElement.Parent as UIElement;

                if (m_previousParent != null && parent != m_previousParent)
                {
                    // A new parent skips this move and drops the baselines taken in the old
                    // parent's coordinates.
                    m_previousParent = parent;

                    parent = null;
                    this.m_dPreviousKeyPositionX = null;
                    this.m_dPreviousKeyPositionY = null;
                    this.m_dPreviousPositionX = null;
                    this.m_dPreviousPositionY = null;
                    this.m_dPreviousDistance = null;
                }

                // Also returns when the element has no UIElement parent, since every measure is
                // taken in the parent's coordinates.
                if (null == parent)
                {
                    return;
                }
                m_previousParent = parent;

                // The centroid is averaged in element coordinates and then mapped to the parent;
                // the same element point is mapped again after scaling to keep it under the
                // fingers.
                Point centroid_Element = new Point(0.0, 0.0);

                foreach (TouchContact touchContact in this.m_capturedTouchContacts.Values)
                {
                    Point position = touchContact.GetPosition(this.m_element);
                    
                    centroid_Element.X += position.X;
                    
                    centroid_Element.Y += position.Y;
                }

                centroid_Element.X /= this.m_capturedTouchContacts.Count;
                centroid_Element.Y /= this.m_capturedTouchContacts.Count;

                Point centroid_Parent = this.m_element.TranslatePoint(centroid_Element, parent);

                // Mean distance of the contacts from the centroid, in parent coordinates, so it
                // grows when the fingers spread on screen. E.g. contacts at (0,0) and (100,0):
                // centroid (50,0), distance (50+50)/2 = 50.
                double distance = 0.0;

                foreach (TouchContact touchContact in this.m_capturedTouchContacts.Values)
                {
                    Point point = touchContact.GetPosition(parent);

                    distance += Math.Sqrt((point.X - centroid_Parent.X) * (point.X - centroid_Parent.X) + (point.Y - centroid_Parent.Y) * (point.Y - centroid_Parent.Y));
                }

                distance /= this.m_capturedTouchContacts.Count;

                Point keyPoint = m_keyTouchContact.GetPosition(parent);

                // Rotation compares the vector from the key contact to the centroid now with the
                // previous one. The dot product of the unit vectors gives the angle, and the sign
                // of the cross product gives the direction. E.g. previous (1,0), now (0,1): dot 0,
                // cross 1, so Angle grows by 90.
                if (this.m_dPreviousPositionX != null && this.m_dPreviousPositionY != null && this.m_dPreviousKeyPositionX != null && this.m_dPreviousKeyPositionY != null && this.m_capturedTouchContacts.Count >= 2)
                {
                    double v1x = this.m_dPreviousPositionX.Value - this.m_dPreviousKeyPositionX.Value;
                    double v1y = this.m_dPreviousPositionY.Value - this.m_dPreviousKeyPositionY.Value;
                    double v2x = centroid_Parent.X - keyPoint.X;
                    double v2y = centroid_Parent.Y - keyPoint.Y;
                    double previous_norm = Math.Sqrt(v1x * v1x + v1y * v1y);
                    double norm = Math.Sqrt(v2x * v2x + v2y * v2y);

                    v1x /= previous_norm;
                    v1y /= previous_norm;

                    v2x /= norm;
                    v2y /= norm;

                    double product = v1x * v2x + v1y * v2y;
                    double cross = v1x * v2y - v2x * v1y;
                    double angle = Math.Acos(product) * 180 / Math.PI;

                    // A zero-length vector, or rounding that pushes the dot product past 1, makes
                    // Acos return NaN; NaN fails the angle test, so no rotation is applied for
                    // that move.
                    if (this.m_bIsRotateEnabled && angle > 0 && angle <= 180)
                    {
                        if (cross > 0)
                        {
                            this.m_rotateTransform.Angle += angle;
                        }
                        else
                        {
                            this.m_rotateTransform.Angle -= angle;
                        }

                        base.AssociatedObject.NotifyRotateTransformUpdated();
                    }
                }

                // The key position is stored even when rotation is off, so turning rotation on
                // later measures from the latest move.
                this.m_dPreviousKeyPositionX = keyPoint.X;
                this.m_dPreviousKeyPositionY = keyPoint.Y;
                if (this.m_bIsScaleEnabled && this.m_dPreviousDistance != null)
                {
                    // Ratio of the spread now to the spread on the previous move: e.g. 60 / 50 =
                    // 1.2 multiplies both scales by 1.2. A shrink that would drop either axis
                    // below MinScale sets both axes to MinScale, and a growth that would pass
                    // MaxScale sets both to MaxScale.
                    double scale = distance / this.m_dPreviousDistance.Value;

                    if ((this.m_scaleTransform.ScaleX * scale < base.AssociatedObject.MinScale || this.m_scaleTransform.ScaleY * scale < base.AssociatedObject.MinScale) && scale < 1.0)
                    {
                        m_scaleTransform.ScaleX = base.AssociatedObject.MinScale;
                        m_scaleTransform.ScaleY = base.AssociatedObject.MinScale;
                    }
                    else if ((this.m_scaleTransform.ScaleX * scale > base.AssociatedObject.MaxScale || this.m_scaleTransform.ScaleY * scale > base.AssociatedObject.MaxScale) && scale > 1.0)
                    {
                        m_scaleTransform.ScaleX = base.AssociatedObject.MaxScale;
                        m_scaleTransform.ScaleY = base.AssociatedObject.MaxScale;
                    }
                    else
                    {
                        this.m_scaleTransform.ScaleX *= scale;
                        this.m_scaleTransform.ScaleY *= scale;
                    }

                    // The element point that sat under the centroid is mapped again after scaling,
                    // and the translation is shifted by the difference, so that point stays where
                    // it was in the parent.
                    Point newCentroid_Parent = this.m_element.TranslatePoint(centroid_Element, parent);
                    this.m_translateTransform.X += centroid_Parent.X - newCentroid_Parent.X;
                    this.m_translateTransform.Y += centroid_Parent.Y - newCentroid_Parent.Y;

                    base.AssociatedObject.NotifyScaleTransformUpdated();
                }

                this.m_dPreviousDistance = distance;

                // Translation follows the centroid's movement in parent coordinates, e.g. a move
                // from (50,0) to (60,5) adds (10,5).
                if (this.m_bIsTranslateEnabled && this.m_dPreviousPositionX != null && this.m_dPreviousPositionY != null)
                {
                    this.m_translateTransform.X += centroid_Parent.X - this.m_dPreviousPositionX.Value;
                    this.m_translateTransform.Y += centroid_Parent.Y - this.m_dPreviousPositionY.Value;

                    base.AssociatedObject.NotifyTranslateTransformUpdated();
                }

                // Stored only after the translation step has used the previous centroid.
                this.m_dPreviousPositionX = centroid_Parent.X;
                this.m_dPreviousPositionY = centroid_Parent.Y;
            }
        }

        private void FrameworkElement_TouchContactCaptureLost(object sender, TouchContactEventArgs e)
        {
            // Removes the lost contact; an ID not in the dictionary is ignored.
            if (this.m_capturedTouchContacts.ContainsKey(e.TouchContact.ID))
            {
                this.m_capturedTouchContacts.Remove(e.TouchContact.ID);
            }

            // When the key contact goes, the last entry the dictionary enumerates takes its place,
            // or null when no contacts remain. Snap back runs only in this case, not when another
            // contact is lost.
            if (m_keyTouchContact != null && e.TouchContact.ID == m_keyTouchContact.ID)
            {
                if (m_capturedTouchContacts.Count > 0)
                {
                    m_keyTouchContact = m_capturedTouchContacts.Last().Value;
                }
                else
                {
                    m_keyTouchContact = null;
                }

                if (IsZoomSnapBackEnabled)
                    base.AssociatedObject.AnimateScale(m_originalScale.X, m_originalScale.Y, 0, 0, TimeSpan.FromSeconds(0.5));
            }



            // Any loss clears every stored value because the contact set changed; the next move
            // with two contacts only records new values.
            this.m_dPreviousKeyPositionX = null;
            this.m_dPreviousKeyPositionY = null;
            this.m_dPreviousPositionX = null;
            this.m_dPreviousPositionY = null;
            this.m_dPreviousDistance = null;
            m_previousParent = null;
        }
    }
}
