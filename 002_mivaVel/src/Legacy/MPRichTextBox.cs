using System.Windows;
using System.Windows.Controls;

namespace mivaVel.Legacy
{
    /// <summary>
    /// A RichTextBox driven by multipoint pointers. MultitouchHandler gives it the contacts that land
    /// on its document text (see AddMPRichTextBox); the first pointer's vertical drag scrolls it.
    /// </summary>
    public class MPRichTextBox : RichTextBox, MultiTouchClient
    {
        private int m_pointerid = -1;
        private Point m_ptLast;

        public PointerType OnPointerDown(int ID, Point pt)
        {
            if (m_pointerid == -1)
            {
                m_pointerid = ID;
                m_ptLast = pt;
            }
            return PointerType.PT_DEFAULT;
        }

        public PointerType OnPointerMove(int ID, Point pt, bool bStillInControl)
        {
            if (ID != m_pointerid)
                return PointerType.PT_IGNORED;

            // A finger moving up scrolls further down the text.
            ScrollToVerticalOffset(VerticalOffset + (m_ptLast.Y - pt.Y));
            m_ptLast = pt;
            return PointerType.PT_DEFAULT;
        }

        public void OnPointerUp(int ID, Point pt, bool bStillInControl)
        {
            if (ID == m_pointerid)
                m_pointerid = -1;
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
