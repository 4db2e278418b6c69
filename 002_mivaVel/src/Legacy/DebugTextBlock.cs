/*
 * Shows the touch emulator model's state and latest message as an overlay on a canvas, with the
 * debug key list appended on request. AttachToCanvas places it at the origin above its siblings
 * and subscribes to two events of the model singleton. Each handler stores its string and rebuilds
 * Text through UpdateText. DetachFromCanvas only removes the block from the canvas; Dispose is
 * what drops the subscriptions.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using mivaVel.Legacy.Model;

namespace mivaVel.Legacy
{
    /// <summary>
    /// Touch debugging text in the top-left corner of the handler's canvas: the touch emulator's
    /// state and last message, and on F1 the list of debug keys.
    /// </summary>
    public class DebugTextBlock : TextBlock, IDisposable
    {
        /// <summary>
        /// Appended after a blank line only while m_fShowHelp is set.
        /// </summary>
        private const string HelpText =
            "F1  Help\n" +
            "F3  Start recording\n" +
            "F4  Stop recording\n" +
            "F5  Select previous file\n" +
            "F6  Select next file\n" +
            "F7  Play selected file\n" +
            "F8  Stop playing\n" +
            "F9  Generate statistics\n" +
            "F12 Show or hide this text";

        private Canvas m_Canvas;
        private string m_State = "Idle...";
        /// <summary>
        /// Empty means UpdateText adds no message line.
        /// </summary>
        private string m_Message = "";
        private bool m_fShowHelp = false;

        public DebugTextBlock()
        {
            Foreground = Brushes.Yellow;
            // Alpha 0x80 makes the black backing about half transparent, so the canvas stays
            // visible under the text.
            Background = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0));
            FontSize = 14;
            // Never takes a contact from the controls beneath it.
            IsHitTestVisible = false;
            // So the block reads "Idle..." before the first model event arrives.
            UpdateText();
        }

        public void AttachToCanvas(Canvas canvas)
        {
            m_Canvas = canvas;
            Canvas.SetLeft(this, 0);
            Canvas.SetTop(this, 0);
            // It is then added as the last child, so it also wins a tie at int.MaxValue until a
            // later child is added.
            Panel.SetZIndex(this, int.MaxValue);
            m_Canvas.Children.Add(this);

            // Each call subscribes again, and Dispose removes one of each; the singleton keeps the
            // block referenced until then.
            TouchEmulatorModel.Instance.StateChanged += new TouchEmulatorModel.ChangedDebugMessageHandler(Model_StateChanged);
            TouchEmulatorModel.Instance.StateMessageChanged += new TouchEmulatorModel.ChangedDebugMessageHandler(Model_StateMessageChanged);
        }

        public void DetachFromCanvas()
        {
            if (null != m_Canvas)
            {
                m_Canvas.Children.Remove(this);
                m_Canvas = null;
            }
        }

        public void Dispose()
        {
            // A new delegate over the same target and method is equal to the one added, so -=
            // removes it.
            TouchEmulatorModel.Instance.StateChanged -= new TouchEmulatorModel.ChangedDebugMessageHandler(Model_StateChanged);
            TouchEmulatorModel.Instance.StateMessageChanged -= new TouchEmulatorModel.ChangedDebugMessageHandler(Model_StateMessageChanged);
        }

        public void ToggleHelpMenu()
        {
            m_fShowHelp = !m_fShowHelp;
            UpdateText();
        }

        public void ToggleVisibility()
        {
            // Hidden, not Collapsed, so it keeps its layout size while invisible.
            Visibility = (Visibility == Visibility.Visible) ? Visibility.Hidden : Visibility.Visible;
        }

        private void Model_StateChanged(string message)
        {
            m_State = message;
            UpdateText();
        }

        private void Model_StateMessageChanged(string message)
        {
            m_Message = message;
            UpdateText();
        }

        private void UpdateText()
        {
            // For state "Idle...", an empty message and help off, Text is just "Idle..."; with a
            // message and help on, it is state, newline, message, blank line, then HelpText.
            string text = m_State;
            if (m_Message.Length > 0)
                text += "\n" + m_Message;
            if (m_fShowHelp)
                text += "\n\n" + HelpText;
            Text = text;
        }
    }
}
