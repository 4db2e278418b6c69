using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace mivaVel.Legacy
{
    /// <summary>
    /// A Border that one multipoint pointer drags around its parent. TouchDown reports the pointer
    /// in the parent's coordinates, TouchUp in the border's own (AudioHandler maps it into the
    /// parent's before comparing the two).
    /// </summary>
    public class DraggableObjectBorder : Border, MultiTouchClient
    {
        private TranslateTransform m_Position = new TranslateTransform();
        private int m_pointerid = -1;
        private Point m_ptGrab;

        public new event TouchEventHandler TouchDown;
        public new event TouchEventHandler TouchUp;

        public DraggableObjectBorder()
        {
            RenderTransform = m_Position;
        }

        public PointerType OnPointerDown(int ID, Point pt)
        {
            if (m_pointerid == -1)
            {
                m_pointerid = ID;
                m_ptGrab = pt;
                if (null != TouchDown)
                    TouchDown(this, ID, ((UIElement)Parent).PointFromScreen(PointToScreen(pt)), true);
            }
            return PointerType.PT_DEFAULT;
        }

        public PointerType OnPointerMove(int ID, Point pt, bool bStillInControl)
        {
            if (ID != m_pointerid)
                return PointerType.PT_IGNORED;

            // pt is in this border's coordinates, so the grabbed point is kept under the pointer.
            m_Position.X += pt.X - m_ptGrab.X;
            m_Position.Y += pt.Y - m_ptGrab.Y;
            return PointerType.PT_DEFAULT;
        }

        public void OnPointerUp(int ID, Point pt, bool bStillInControl)
        {
            if (ID != m_pointerid)
                return;

            m_pointerid = -1;
            if (null != TouchUp)
                TouchUp(this, ID, pt, bStillInControl);
        }

        public UIElement GetRelatedUIElement()
        {
            return this;
        }

        public bool IsContactOnPopup(Point ptScreen)
        {
            return false;
        }

        public bool HandlesElement(UIElement el)
        {
            return el == this || IsAncestorOf(el);
        }
    }
}
