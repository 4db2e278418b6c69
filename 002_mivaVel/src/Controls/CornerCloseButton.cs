/*
 * Shows a 64-pixel corner button that closes the table only after enough presses. The count starts
 * at the number of learners, and each completed press while the corner dock is open uses one up.
 * After each such press the button moves to another corner. Touch down captures the contact, and
 * touch up acts only while that capture is still held.
 */
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Resources;
using System.Resources;
using System.Text.RegularExpressions;

using mivaVel.Extensions;
using mivaVel.Input;
using mivaVel.Resources;
using mivaVel.Effects;
using mivaVel.Table;

namespace mivaVel.Controls
{
    public sealed class CornerCloseButton : UserControl
    {
        /// <summary>
        /// Starts at TableManager.TotalLearners, and reaching zero or below calls
        /// TableManager.Close, so with 0 or 1 learners the first counted press closes the table.
        /// </summary>
        private int m_iPressesRemainingToClose;
        private int m_iCornerDockIncrement;
        private CornerDockDirection m_direction = CornerDockDirection.CounterClockwise;

        public CornerCloseButton()
        {
            m_iPressesRemainingToClose = TableManager.TotalLearners;
            // With exactly two learners the button moves two steps around the four CornerDock
            // values per press; with any other count it moves one step.
            switch (m_iPressesRemainingToClose)
            {
                case 2:
                    m_iCornerDockIncrement = 2;
                    break;
                default:
                    m_iCornerDockIncrement = 1;
                    break;
            }


            System.Windows.Media.Imaging.BitmapImage img = new System.Windows.Media.Imaging.BitmapImage();
            img.SetSource(ImageLibrary.Corner_Close_Button);
            ImageBrush background = new ImageBrush();
            background.ImageSource = img;

            Border border = new Border();
            border.Width = 64d;
            border.Height = 64d;

            border.Background = background;
            this.Content = border;

            TouchInputManager.AddTouchContactDownHandler(this, new TouchContactEventHandler(CornerCloseButton_TouchContactDown));
            TouchInputManager.AddTouchContactUpHandler(this, new TouchContactEventHandler(CornerCloseButton_TouchContactUp));

            CornerDockPanel.SetCornerDock(this, CornerDock.TopRightCorner, false);
        }

        #region Touch Event Handlers
        private void CornerCloseButton_TouchContactDown(object sender, TouchContactEventArgs e)
        {
            e.TouchContact.Capture(this);
        }

        private void CornerCloseButton_TouchContactUp(object sender, TouchContactEventArgs e)
        {
            if (this == e.TouchContact.CapturedElement)
            {
                CornerDockState cornerDockState = CornerDockPanel.GetCornerDockState(this);
                // A press counts only while the dock reports the open state; in other states the
                // contact is still released below.
                if (CornerDockState.CornerDockOpen == cornerDockState)
                {
                    m_iPressesRemainingToClose--;
                    if (0 >= m_iPressesRemainingToClose)
                    {
                        TableManager.Close();
                    }

                    int cornerDockValue = (int)CornerDockPanel.GetCornerDock(this);
                    switch (m_direction)
                    {
                        case CornerDockDirection.CounterClockwise:
                            // Adding 4 before % 4 keeps the result in 0..3 even when the clockwise
                            // branch subtracts, because C# % keeps the sign. For example, value 0
                            // with increment 2 gives (0 - 2 + 4) % 4 = 2, and value 3 with
                            // increment 1 counter-clockwise gives 8 % 4 = 0.
                            CornerDockPanel.SetCornerDock(this, (CornerDock)((cornerDockValue + m_iCornerDockIncrement + 4) % 4), true);
                            break;
                        case CornerDockDirection.Clockwise:
                            CornerDockPanel.SetCornerDock(this, (CornerDock)((cornerDockValue - m_iCornerDockIncrement + 4) % 4), true);
                            break;
                    }
                }
                e.TouchContact.Release();
            }
        }
        #endregion
    }
}
