/*
 * Turns touch contacts into ink strokes on an InkCanvas, one stroke per contact. A dictionary
 * keyed by the contact ID links each contact to its stroke. Contact down creates the stroke, move
 * adds points to it, and up adds the final point and drops the ID. Several contacts can therefore
 * draw at the same time, and an ID that comes up can start a new stroke later.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using mivaVel.Input;

namespace mivaVel.Controls
{
    public class TouchInkCanvas : InkCanvas
    {
        #region Members

        /// <summary>
        /// Holds only contacts that are down; entries are added on down and removed on up.
        /// </summary>
        Dictionary<int, Stroke> m_strokes = new Dictionary<int, Stroke>();

        /// <summary>
        /// Read when each stroke is created, so a change affects strokes started afterwards.
        /// </summary>
        DrawingAttributes m_strokeAttributes = new DrawingAttributes();

        #endregion

        #region Constructor
        public TouchInkCanvas()
        {
            TouchInputManager.AddTouchContactDownHandler(this, TouchInkCanvas_TouchContactDown);
            TouchInputManager.AddTouchContactMoveHandler(this, TouchInkCanvas_TouchContactMove);
            TouchInputManager.AddTouchContactUpHandler(this, TouchInkCanvas_TouchContactUp);

        }
        #endregion

        #region Properties

        public DrawingAttributes StrokeAttributes
        {
            get
            {
                return m_strokeAttributes;
            }
            set
            {
                m_strokeAttributes = value;
            }
        }

        #endregion


        #region TouchContact Event Handlers

        /// <summary>
        /// A repeated down for an ID already drawing is ignored, so that stroke keeps going rather
        /// than being split.
        /// </summary>
        void TouchInkCanvas_TouchContactDown(object sender, TouchContactEventArgs e)
        {
            // Ignore if TouchContact already tracked
            if (m_strokes.ContainsKey(e.TouchContact.ID))
                return;
            // The position is taken relative to this canvas, so stroke points use canvas
            // coordinates.
            Point pt = e.TouchContact.GetPosition(this);
            StylusPointCollection stylusPoints = new StylusPointCollection();
            stylusPoints.Add(new StylusPoint(pt.X, pt.Y));
            Stroke stroke = new Stroke(stylusPoints, m_strokeAttributes);
            m_strokes.Add(e.TouchContact.ID, stroke);
            // Adding the stroke to Strokes right away makes the first point visible before any
            // move arrives.
            this.Strokes.Add(stroke);
        }

        /// <summary>
        /// Moves from contacts that never went down on this canvas are dropped.
        /// </summary>
        void TouchInkCanvas_TouchContactMove(object sender, TouchContactEventArgs e)
        {
            // Ignore unless TouchContact was tracked
            if (!m_strokes.ContainsKey(e.TouchContact.ID))
                return;
            Point pt = e.TouchContact.GetPosition(this);
            // Appends to the live stroke already in Strokes, so the ink grows as the contact
            // moves.
            m_strokes[e.TouchContact.ID].StylusPoints.Add(new StylusPoint(pt.X, pt.Y));
        }

        /// <summary>
        /// Contacts that were never tracked are dropped, just like moves.
        /// </summary>
        void TouchInkCanvas_TouchContactUp(object sender, TouchContactEventArgs e)
        {
            // Ignore unless TouchContact was tracked
            if (!m_strokes.ContainsKey(e.TouchContact.ID))
                return;
            Point pt = e.TouchContact.GetPosition(this);
            m_strokes[e.TouchContact.ID].StylusPoints.Add(new StylusPoint(pt.X, pt.Y));
            // The stroke stays in Strokes; only the ID link is dropped, freeing the ID for a new
            // stroke.
            m_strokes.Remove(e.TouchContact.ID);
        }

        #endregion
    }
}
