/*
 * Turns one-finger vertical drags into scrolling of a RichTextBox by laying a near-invisible
 * canvas over it that captures touches. Only one contact is tracked at a time, and TouchPoint at
 * (0, 0) means no contact. Each move scrolls by the change in Y since the last move.
 */
using System;
using System.Xml.Linq;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using System.Text.RegularExpressions;

using mivaVel.Extensions;
using mivaVel.Input;
using mivaVel.Resources;

namespace mivaVel.Controls
{
    /// <summary>
    /// Lets a RichTextBox written as the element's content in XAML be assigned to the RichTextBox
    /// property.
    /// </summary>
    [ContentProperty("RichTextBox")]
    public class TouchRichTextBoxWrapper : Grid
    {
        Canvas m_Canvas;

        private Point m_touchPoint = new Point();
        private RichTextBox m_richTextBox;
        private bool m_isRotated;

        public Point TouchPoint
        {
            get
            {
                return this.m_touchPoint;
            }
            set
            {
                this.m_touchPoint = value;
            }
        }

        public RichTextBox RichTextBox
        {
            get
            {
                return this.m_richTextBox;
            }
            set
            {
                this.m_richTextBox = value;
            }
        }

        public bool IsRotated
        {
            get
            {
                return this.m_isRotated;
            }
            set
            {
                this.m_isRotated = value;
            }
        }

        public TouchRichTextBoxWrapper()
        {
            //Creates the embedded canvas for touch event handling
            m_Canvas = new Canvas();
            // Alpha 0x01 keeps the canvas practically invisible while its brush still makes it
            // hit-testable over its area.
            m_Canvas.Background = new SolidColorBrush(Color.FromArgb(0x01, 0x0, 0x0, 0x0));
            TouchInputManager.AddTouchContactDownHandler(m_Canvas, new TouchContactEventHandler(Canvas_TouchContactDown));
            TouchInputManager.AddTouchContactUpHandler(m_Canvas, new TouchContactEventHandler(Canvas_TouchContactUp));
            TouchInputManager.AddTouchContactMoveHandler(m_Canvas, new TouchContactEventHandler(Canvas_TouchContactMove));

            this.Loaded += new RoutedEventHandler(TouchRichTextBoxWrapper_Loaded);
        }

        /// <summary>
        /// Adds the RichTextBox before the canvas so the canvas is drawn above it and receives the
        /// touches. The Contains checks stop a second Loaded from adding them again.
        /// </summary>
        void TouchRichTextBoxWrapper_Loaded(object sender, RoutedEventArgs e)
        {
            if (!this.Children.Contains(this.RichTextBox))
                this.Children.Add(this.RichTextBox);
            if (!this.Children.Contains(m_Canvas))
                this.Children.Add(m_Canvas);
        }

        #region Touch Event Handlers

        private void Canvas_TouchContactDown(object sender, TouchContactEventArgs e)
        {
            // While a contact is stored, further contacts are ignored, so only the first finger
            // scrolls.
            if (TouchPoint == new Point(0, 0))
            {
                e.TouchContact.Capture(m_Canvas);
                this.TouchPoint = e.TouchContact.Position;
            }
        }

        private void Canvas_TouchContactUp(object sender, TouchContactEventArgs e)
        {
            if (e.TouchContact.CapturedElement == m_Canvas)
            {
                // Resetting to (0, 0) marks the wrapper free for the next contact.
                this.TouchPoint = new Point(0, 0);
                e.TouchContact.Release();
            }
        }

        private void Canvas_TouchContactMove(object sender, TouchContactEventArgs e)
        {
            if (e.TouchContact.CapturedElement == m_Canvas)
            {
                if (TouchPoint != new Point(0, 0))
                {
                    double previousY = this.TouchPoint.Y;
                    double currentY = e.TouchContact.Position.Y;
                    // Dragging up by 30 pixels gives +30, which is divided by 1.5 to raise the
                    // vertical offset by 20; IsRotated reverses the sign. Storing the new Y makes
                    // the next move use only the change since this one.
                    double difference = previousY - currentY;
                    if (this.IsRotated)
                    {
                        difference *= -1;
                    }
                    difference /= 1.5;
                    this.RichTextBox.ScrollToVerticalOffset(this.RichTextBox.VerticalOffset + difference);
                    this.TouchPoint = new Point(this.TouchPoint.X, currentY);
                }
            }
        }

        #endregion
    }
}
