/*
 * Lays out children along the four edges of the panel, rotating each so its bottom faces that
 * edge. Each child is measured with the whole available size. During arrange the panel stores its
 * final size on each child through a private attached property. ArrangeElement then reads that
 * size, together with the child's desired size and its EdgeDock value, to choose a rotation and an
 * offset.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace mivaVel.Controls
{
    /// <summary>
    /// Children are not stacked or separated, so two children docked to the same edge are placed at
    /// the same spot.
    /// </summary>
    public class EdgeDockPanel : Panel
    {
        /// <summary>
        /// Public count constant; nothing in this class reads it.
        /// </summary>
        public const int EDGE_DOCK_COUNT = 4;

        /// <summary>
        /// Attached per child; children with no value set dock to the bottom edge.
        /// </summary>
        public static readonly DependencyProperty EdgeDockProperty =
            DependencyProperty.RegisterAttached("EdgeDock", typeof(EdgeDock), typeof(EdgeDockPanel), new PropertyMetadata(EdgeDock.BottomEdge));

        /// <summary>
        /// Written in ArrangeOverride just before ArrangeElement reads it, because ArrangeElement
        /// is static and has no access to the panel.
        /// </summary>
        static readonly DependencyProperty PanelSizeProperty =
            DependencyProperty.RegisterAttached("PanelSize", typeof(Size), typeof(EdgeDockPanel), new PropertyMetadata(new Size()));

        public static void SetEdgeDock(UIElement element, EdgeDock dock)
        {
            element.SetValue(EdgeDockProperty, dock);
        }

        public static EdgeDock GetEdgeDock(UIElement element)
        {
            return (EdgeDock)element.GetValue(EdgeDockProperty);
        }

        /// <summary>
        /// The rotation pivots on the element's own centre and the translation places the unrotated
        /// box so the rotated result lands on the edge. Example with a 200x50 element in an 800x600
        /// panel: LeftEdge gives X=-75, Y=275, so the centre is at (25,300) and the turned element
        /// spans x 0–50, y 200–400; RightEdge gives X=675, so it spans x 750–800.
        /// </summary>
        static void ArrangeElement(UIElement element, EdgeDock dock)
        {
            Size desiredSize = element.DesiredSize;
            Size panelSize = (Size)element.GetValue(PanelSizeProperty);
            Point translate = new Point();
            RotateTransform rotateTransform = new RotateTransform();
            rotateTransform.CenterX = desiredSize.Width / 2;
            rotateTransform.CenterY = desiredSize.Height / 2;

            // A dock value outside these four cases leaves angle 0 and offset (0,0), so the child
            // sits unrotated at the top-left.
            switch (dock)
            {
                case EdgeDock.LeftEdge:
                    rotateTransform.Angle = 90.0;
                    translate.X = -desiredSize.Width / 2 + desiredSize.Height / 2;
                    translate.Y = panelSize.Height / 2 - desiredSize.Height / 2;
                    break;
                case EdgeDock.BottomEdge:
                    rotateTransform.Angle = 0.0;
                    translate.X = panelSize.Width / 2 - desiredSize.Width / 2;
                    // Bottom is unrotated: horizontally centred and flush with the bottom.
                    translate.Y = panelSize.Height - desiredSize.Height;
                    break;
                case EdgeDock.RightEdge:
                    rotateTransform.Angle = 270.0;
                    translate.X = panelSize.Width - desiredSize.Width / 2 - desiredSize.Height / 2;
                    translate.Y = panelSize.Height / 2 - desiredSize.Height / 2;
                    break;
                case EdgeDock.TopEdge:
                    rotateTransform.Angle = 180.0;
                    translate.X = panelSize.Width / 2 - desiredSize.Width / 2;
                    // 180 degrees about the centre keeps the same footprint, so the element is
                    // centred at the top, upside down.
                    translate.Y = 0;
                    break;
            }

            // Replaces any RenderTransform the child already had.
            element.RenderTransform = rotateTransform;
            element.Arrange(new Rect(translate, desiredSize));
        }

        /// <summary>
        /// Measuring every child with the full size makes DesiredSize valid before ArrangeElement
        /// uses it.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (UIElement child in Children)
                child.Measure(availableSize);
            return base.MeasureOverride(availableSize);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement child in Children)
            {
                // Use attached dependency property to send panel size to children
                child.SetValue(PanelSizeProperty, finalSize);
                EdgeDock dock = GetEdgeDock(child);
                ArrangeElement(child, dock);
            }
            return finalSize;
        }

        /// <summary>
        /// Returns the same angles ArrangeElement applies, so other code can match a docked child's
        /// orientation; unknown values give 0.
        /// </summary>
        public static double GetRotation(EdgeDock dock)
        {
            switch (dock)
            {
                case EdgeDock.BottomEdge:
                    return 0.0;
                case EdgeDock.RightEdge:
                    return 270.0;
                case EdgeDock.TopEdge:
                    return 180.0;
                case EdgeDock.LeftEdge:
                    return 90;
                default:
                    return 0.0;
            }
        }
    }
}
