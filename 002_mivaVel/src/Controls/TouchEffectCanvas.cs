/*
 * Mirrors each contact with an ellipse kept in a dictionary by contact ID. A preview down creates
 * and places its mark, preview moves re-centre it, and a preview up removes it. Handlers go onto
 * the visual root when the canvas loads, with handled events included. On unload they are removed
 * along with every mark.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using mivaVel.Input;

namespace mivaVel.Controls
{
    /// <summary>
    /// The topmost layer, showing a mark under each touch contact from its down to its up. It takes
    /// no hits, as it covers every button; it sees the contacts on their way down from the root.
    /// </summary>
    public class TouchEffectCanvas : Canvas
    {
        /// <summary>
        /// Serves as the mark's width, its height, and twice the offset that centres it; 40 gives
        /// an offset of 20.
        /// </summary>
        private const double MarkSize = 40;

        // One mark per contact ID.
        private Dictionary<int, Ellipse> m_marks = new Dictionary<int, Ellipse>();

        // The root of the tree this canvas is in, which every contact event tunnels through.
        private UIElement m_root = null;

        public TouchEffectCanvas()
        {
            this.IsHitTestVisible = false;

            this.Loaded += new RoutedEventHandler(TouchEffectCanvas_Loaded);
            this.Unloaded += new RoutedEventHandler(TouchEffectCanvas_Unloaded);
        }

        private void TouchEffectCanvas_Loaded(object sender, RoutedEventArgs e)
        {
            // Walks up the visual tree until an element has no parent; for a canvas inside a WPF
            // Window this is normally the Window.
            DependencyObject root = this;
            while (null != VisualTreeHelper.GetParent(root))
            {
                root = VisualTreeHelper.GetParent(root);
            }
            // If the top element is not a UIElement, no handlers are added and the canvas shows no
            // marks.
            m_root = root as UIElement;

            if (null != m_root)
            {
                // The final true also asks for events already marked handled, so a mark still
                // appears when a control under the contact handles the event.
                m_root.AddHandler(TouchInputManager.PreviewTouchContactDownEvent, new TouchContactEventHandler(Root_PreviewTouchContactDown), true);
                m_root.AddHandler(TouchInputManager.PreviewTouchContactMoveEvent, new TouchContactEventHandler(Root_PreviewTouchContactMove), true);
                m_root.AddHandler(TouchInputManager.PreviewTouchContactUpEvent, new TouchContactEventHandler(Root_PreviewTouchContactUp), true);
            }
        }

        private void TouchEffectCanvas_Unloaded(object sender, RoutedEventArgs e)
        {
            if (null != m_root)
            {
                // A new delegate over the same method and instance compares equal, so it removes
                // the handler added on load.
                m_root.RemoveHandler(TouchInputManager.PreviewTouchContactDownEvent, new TouchContactEventHandler(Root_PreviewTouchContactDown));
                m_root.RemoveHandler(TouchInputManager.PreviewTouchContactMoveEvent, new TouchContactEventHandler(Root_PreviewTouchContactMove));
                m_root.RemoveHandler(TouchInputManager.PreviewTouchContactUpEvent, new TouchContactEventHandler(Root_PreviewTouchContactUp));
                m_root = null;
            }

            // This clears every child of the canvas, not only the marks, so a later load starts
            // empty.
            this.Children.Clear();
            m_marks.Clear();
        }

        private void Root_PreviewTouchContactDown(object sender, TouchContactEventArgs e)
        {
            // A second down for an ID that already has a mark reuses that mark instead of stacking
            // another.
            if (!m_marks.ContainsKey(e.TouchContact.ID))
            {
                Ellipse mark = new Ellipse();
                mark.Width = MarkSize;
                mark.Height = MarkSize;
                mark.Fill = new SolidColorBrush(Color.FromArgb(0x60, 0xFF, 0xFF, 0xFF));
                mark.Stroke = new SolidColorBrush(Color.FromArgb(0xC0, 0xFF, 0xFF, 0xFF));
                mark.StrokeThickness = 2;
                m_marks.Add(e.TouchContact.ID, mark);
                this.Children.Add(mark);
            }

            PlaceMark(e.TouchContact);
        }

        private void Root_PreviewTouchContactMove(object sender, TouchContactEventArgs e)
        {
            PlaceMark(e.TouchContact);
        }

        private void Root_PreviewTouchContactUp(object sender, TouchContactEventArgs e)
        {
            Ellipse mark;
            // An up for an ID with no mark is ignored.
            if (m_marks.TryGetValue(e.TouchContact.ID, out mark))
            {
                m_marks.Remove(e.TouchContact.ID);
                this.Children.Remove(mark);
            }
        }

        // Centres the contact's mark on the contact; contacts that went down before this canvas
        // was loaded have none.
        private void PlaceMark(TouchContact touchContact)
        {
            Ellipse mark;
            if (m_marks.TryGetValue(touchContact.ID, out mark))
            {
                // For example, a contact at (100, 60) in this canvas's coordinates puts the mark's
                // top-left corner at (80, 40).
                Point position = touchContact.GetPosition(this);
                Canvas.SetLeft(mark, position.X - MarkSize / 2);
                Canvas.SetTop(mark, position.Y - MarkSize / 2);
            }
        }
    }
}
