/*
 * Builds a maximized, borderless WPF window whose Canvas content is handed to
 * TableManager.Initialize before any child is added. It then places a DraggableImage loaded from a
 * pack resource and a TouchButton. The button's Click handler toggles the image between visible
 * and hidden and swaps its own label to match.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using mivaVel.Controls;
using mivaVel.Table;

namespace TableExample
{
    /// <summary>
    /// A table window started the way table applications start: TableManager.Initialize with the
    /// root window and its layout panel, then content. It shows one DraggableImage and one
    /// TouchButton that hides and shows the image.
    /// </summary>
    public class TableWindow : Window
    {
        private Canvas m_LayoutRoot;
        private DraggableImage m_Image;

        public TableWindow()
        {
            Title = "TableExample";
            WindowState = WindowState.Maximized;
            WindowStyle = WindowStyle.None;
            Background = Brushes.Black;

            m_LayoutRoot = new Canvas();
            Content = m_LayoutRoot;

            // The canvas is already the window's content when it is passed here, and the image and
            // button are added only afterwards.
            TableManager.Initialize(this, m_LayoutRoot);

            BitmapImage picture = new BitmapImage(new Uri("pack://application:,,,/Picture.png"));
            m_Image = new DraggableImage(new Point(300, 200), new Size(300, 300), 10, picture, false, 0.5, 2.0);
            m_LayoutRoot.Children.Add(m_Image);

            TouchButton button = new TouchButton();
            button.Content = "Hide picture";
            button.FontSize = 24;
            button.Padding = new Thickness(10);
            Canvas.SetLeft(button, 40);
            Canvas.SetTop(button, 40);
            button.Click += new RoutedEventHandler(button_Click);
            m_LayoutRoot.Children.Add(button);
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            // The cast holds because this handler is wired only to the one TouchButton.
            TouchButton button = (TouchButton)sender;
            // Hidden keeps the image's layout space, unlike Collapsed. Any state other than
            // Visible, Collapsed included, makes the next click show the image again.
            if (m_Image.Visibility == Visibility.Visible)
            {
                m_Image.Visibility = Visibility.Hidden;
                button.Content = "Show picture";
            }
            else
            {
                m_Image.Visibility = Visibility.Visible;
                button.Content = "Hide picture";
            }
        }

        [STAThread]
        public static void Main()
        {
            // Run shows the window and returns only once the application shuts down.
            Application app = new Application();
            app.Run(new TableWindow());
        }
    }
}
