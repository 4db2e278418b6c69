using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using QUAVEDEXComWrapperLib;

namespace mivaVel.Legacy
{
    public partial class MultitouchHandler
    {
        /// <summary>
        /// The name of the window message the board SDK sends when it has contact data waiting.
        /// </summary>
        private const string QuavedexMessageName = "QUAVEDEX_DATA_MESSAGE";

        /// <summary>
        /// Runs once the window has its handle and myParent is in the tree: joins the board's
        /// message and contact event, and adds the background image and the instruction control
        /// to myParent's canvas.
        /// </summary>
        void ActiveWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // With a board connected, the SDK posts the registered message to the window. WndProc
            // answers it with QUAVEDEXProcessData, which raises OnMultiPointContact with the
            // contact count.
            if (m_use_binary_protocol)
            {
                m_quavedex_message_G = RegisterWindowMessageA(QuavedexMessageName);
                HwndSource source = (HwndSource)PresentationSource.FromVisual(m_ActiveWindow);
                source.AddHook(new HwndSourceHook(WndProc));

                QuavedexEvents = (_ISBSDKBaseClass2_2Events_Event)Quavedex;
                QuavedexEvents.OnMultiPointContact += new _ISBSDKBaseClass2_2Events_OnMultiPointContactEventHandler(OnMultiPointContact);
            }

            // Hidden until SetCanvasBackground gives it a source. It goes first, under every other
            // child of the canvas, and out of hit testing, so a contact on it still hits myParent.
            m_BackgroundImage = new Image();
            m_BackgroundImage.IsHitTestVisible = false;
            m_BackgroundImage.Visibility = Visibility.Hidden;
            m_VisualInstruction = new VisualInstruction();
            m_VisualInstruction.Visibility = Visibility.Hidden;
            Canvas canvas = myParent as Canvas;
            if (null != canvas)
            {
                canvas.Children.Insert(0, m_BackgroundImage);
                canvas.Children.Add(m_VisualInstruction);
            }
        }
    }
}
