using mivaVel.Controls;
using mivaVel.Table;
using Microsoft.Win32;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.IO;
using mivaVel.Legacy;
using System.Windows.Media.Animation;
using System.Threading;
using System.Globalization;

namespace LicenseManager
{
    /// <summary>
    /// Interaction logic for LicenseWindow.xaml
    /// </summary>
    public partial class LicenseWindow : Window
    {
        /// <summary>
        /// Declare delegate for license disagree event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private delegate void AgreedDelegate(object sender, RoutedEventArgs e);

        /// <summary>
        /// Delegate to handle license disagree event
        /// </summary>
        public delegate void LicenseDisagreeDelegate();

        #region Fields
        /// <summary>
        /// The half-second turn spends its first 20% speeding up and its last 10% slowing down.
        /// </summary>
        private const double ACCEL_RATIO = .2;
        private const double DECEL_RATIO = .1;
        private const double DURATION = .5;
        private const string DEFAULT_LOCALE = "en-US";
        private const string ARABIC_LOCALE = "ar";


        private int m_CurrentLicense;
        private string m_CurrentLocale;
        /// <summary>
        /// This stays null unless a folder named after the locale is found.
        /// </summary>
        private string[] m_LicensesToShow;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public LicenseWindow()
        {
            InitializeComponent();
            try
            {
                //Setup table specific functionality
                TableManager.Initialize(this, mainCanvas);
                mainCanvas.Children.Add(new TouchEffectCanvas());

                m_CurrentLocale = DorreLin.TableLocale;

                // This is set before any StringLibrary text is read, so the messages and button
                // labels use the table's language. An unknown culture name throws, and the catch
                // below handles it.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(m_CurrentLocale);

                // Set license directory
                string licenseDir = AppDomain.CurrentDomain.BaseDirectory + "Licenses";

                GetLicenses(licenseDir);

                if (m_LicensesToShow != null)
                {
                    AddButtons();
                    DisplayNextLicense();

                    SizeChanged += new SizeChangedEventHandler(License_SizeChanged);
                }
                else
                {
                    // No folder matched the locale, or the license directory could not be listed.
                    Application.Current.Shutdown(1);
                }
            }
            catch (Exception)
            {
                // Any setup failure ends the process with the same error code as disagreeing.
                Application.Current.Shutdown(1);
            }
        }

        /// <summary>
        /// Event handler for size change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void License_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // This is a uniform scale that keeps the 1024x768 layout's aspect. At 1920x1080,
            // scaleX is 1.875 and scaleY is 1.40625, so 1.40625 is used.
            double scaleX = ActualWidth / mainCanvas.Width;
            double scaleY = ActualHeight / mainCanvas.Height;
            double scale = Math.Min(scaleX, scaleY);
            mainCanvasScaleTransform.ScaleX = scale;
            mainCanvasScaleTransform.ScaleY = scale;
        }

        /// <summary>
        /// Gets the licences applicable to the current locale id
        /// </summary>
        /// <param name="licenseDir">Location of valid license files</param>
        private void GetLicenses(string licenseDir)
        {
            try
            {
                string[] directories = Directory.GetDirectories(licenseDir);

                foreach (string directory in directories)
                {
                    // This compares the folder's last path segment exactly, case-sensitively, with
                    // the table locale, for example "en-US". The first matching folder wins.
                    if (System.IO.Path.GetFileNameWithoutExtension(directory).Equals(m_CurrentLocale))
                    {
                        // Every file in the folder is shown in the order GetFiles returns them,
                        // and each is loaded as RTF. An empty folder gives a zero-length array, so
                        // DisplayNextLicense exits with code 0 at once.
                        m_LicensesToShow = Directory.GetFiles(directory);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                // On failure m_LicensesToShow stays null, and the constructor then exits with code
                // 1.
                Console.WriteLine(e.Message);
            }
        }

        #endregion
        #region Methods
        /// <summary>
        /// Displays next license; exits app if all licenses were viewed
        /// </summary>
        public void DisplayNextLicense()
        {
            // m_CurrentLicense starts at 0 and only grows through OnAgree.
            if (m_CurrentLicense < m_LicensesToShow.Length)
            {
                DisplayLicense(m_LicensesToShow[m_CurrentLicense]);
            }
            else
            {
                Application.Current.Shutdown(0);
            }
        }

        /// <summary>
        /// Displays current License
        /// </summary>
        /// <param name="licensePath">Location of license to display</param>
        private void DisplayLicense(string licensePath)
        {
            // This undoes every visibility change made by OnDisagree, so returning from the
            // confirmation restores the license page.
            DisagreeText.Visibility = Visibility.Collapsed;
            MessageText.Visibility = Visibility.Visible;
            LicenseBody.Visibility = Visibility.Visible;
            Agree.Visibility = Visibility.Visible;
            Disagree.Visibility = Visibility.Visible;
            YesShutdown.Visibility = Visibility.Collapsed;
            NoShutdown.Visibility = Visibility.Collapsed;
            //Acknowledgemnt text
            if (m_CurrentLocale.Contains(ARABIC_LOCALE))
            {
                MessageText.Text = "("+(m_CurrentLicense + 1)+"/"+m_LicensesToShow.Length+") "+LicenseManager.Resources.StringLibrary.PleaseReadEULA + "\r\n"
                                   + LicenseManager.Resources.StringLibrary.PressAndDragScroll;
            }
            else
            {
                MessageText.Text = LicenseManager.Resources.StringLibrary.PleaseReadEULA + " ("+ (m_CurrentLicense+1) + "/"+m_LicensesToShow.Length+"):\r\n"
                                   + LicenseManager.Resources.StringLibrary.PressAndDragScroll;
            }

            // The range spans the whole document, so Load replaces the previous license's text.
            TextRange range = new TextRange(LicenseBody.Document.ContentStart, LicenseBody.Document.ContentEnd);
            // A missing file throws here, outside the inner try, so the exception reaches the
            // caller.
            using (FileStream stream = new FileStream(licensePath, FileMode.Open))
            {
                try
                {
                    range.Load(stream, DataFormats.Rtf);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
        }

        /// <summary>
        /// Actions to take when license is agreed to
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAgree(object sender, RoutedEventArgs e)
        {
            // The index moves on before display. Past the last license, DisplayNextLicense exits
            // with code 0.
            m_CurrentLicense++;
            DisplayNextLicense();
        }

        /// <summary>
        /// Event handler to show a confirmation dialog when User disagrees
        /// with the license.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDisagree(object sender, RoutedEventArgs e)
        {
            DisagreeText.Text = LicenseManager.Resources.StringLibrary.AreYouSureDisagree1;
            DisagreeText.Visibility = Visibility.Visible;
            MessageText.Visibility = Visibility.Collapsed;
            LicenseBody.Visibility = Visibility.Collapsed;
            Agree.Visibility = Visibility.Collapsed;
            Disagree.Visibility = Visibility.Collapsed;
            YesShutdown.Visibility = Visibility.Visible;
            NoShutdown.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Dismisses disagree page, going back to current license.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDismissDisagree(object sender, RoutedEventArgs e)
        {
            // The index is unchanged, so the same license is reloaded from its file.
            DisplayLicense(m_LicensesToShow[m_CurrentLicense]);
        }

        /// <summary>
        /// Final disagree page, which kills the app when the user clicks Yes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnFinalDisagree(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown(1);
        }

        /// <summary>
        /// Sets up the agree and disagree buttons of the license.
        /// Set proper fonts for buttons as well.
        /// </summary>
        public void AddButtons()
        {
            //Setting the buttons
            Agree.Tag = new AgreedDelegate(OnAgree);
            Agree.Content = LicenseManager.Resources.StringLibrary.Agree;
            // All four buttons share one Click handler, and the Tag decides the action.
            Agree.Click += new RoutedEventHandler(aDialogButton_Click);
            Agree.Height = 68;
            Agree.FontSize = 35;
            Agree.MinWidth = 220;
            Agree.Margin = new Thickness(10);
            Disagree.Tag = new AgreedDelegate(OnDisagree);
            Disagree.Content = LicenseManager.Resources.StringLibrary.Disagree;
            Disagree.Click += new RoutedEventHandler(aDialogButton_Click);
            Disagree.Height = 68;
            Disagree.FontSize = 35;
            Disagree.MinWidth = 220;
            Disagree.Margin = new Thickness(10);
            YesShutdown.Tag = new AgreedDelegate(OnFinalDisagree);
            YesShutdown.Content = LicenseManager.Resources.StringLibrary.YesDisagree;
            YesShutdown.Click += new RoutedEventHandler(aDialogButton_Click);
            YesShutdown.Height = 68;
            YesShutdown.FontSize = 35;
            YesShutdown.MinWidth = 220;
            YesShutdown.Margin = new Thickness(10);
            NoShutdown.Tag = new AgreedDelegate(OnDismissDisagree);
            NoShutdown.Content = LicenseManager.Resources.StringLibrary.No;
            NoShutdown.Click += new RoutedEventHandler(aDialogButton_Click);
            NoShutdown.Height = 68;
            NoShutdown.FontSize = 35;
            NoShutdown.MinWidth = 220;
            NoShutdown.Margin = new Thickness(10);
        }

        /// <summary>
        /// Event handler for buttons.  Uses an event with the Tag property.
        /// This way, button click handling does not have to be configured
        /// differently for each button (such as when testing for null tags)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void aDialogButton_Click(object sender, RoutedEventArgs e)
        {
            // Every button wired to this handler gets an AgreedDelegate in its Tag in AddButtons.
            Delegate callback = (sender as Button).Tag as Delegate;

            // The order must match the AgreedDelegate signature: sender first, then event args.
            object[] parameters = new object[2] { sender, e };

            try
            {

                callback.DynamicInvoke(parameters);
            } //try
            catch (System.Exception ex)
            {
                throw new System.Exception(ex.Message);
            } //catch
        } //aDialogButton_Click

        /// <summary>
        /// Rotate button event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rotateButton_Handler(object sender, RoutedEventArgs e)
        {
            DoubleAnimation animation = new DoubleAnimation();
            animation.AccelerationRatio = ACCEL_RATIO;
            animation.DecelerationRatio = DECEL_RATIO;
            animation.Duration = new Duration(TimeSpan.FromSeconds(DURATION));
            animation.From = DialogCanvasTransform.Angle;
            // Adding 180 modulo 360 flips between 0 and 180 only: 0 becomes 180, and 180 becomes
            // 360 % 360 = 0.
            double to = (DialogCanvasTransform.Angle + 180) % 360;
            animation.To = to;
            // The base Angle is set to the target before the animation starts, so the next click
            // reads the new resting angle.
            if (to == 0)
            {
                DialogCanvasTransform.Angle = 0;
            }
            else
            {
                DialogCanvasTransform.Angle = to;
            }
            DialogCanvasTransform.BeginAnimation(RotateTransform.AngleProperty, animation);
            
            //Setting the downrotation
            TouchWrapper.IsRotated = (TouchWrapper.IsRotated ? false : true);
        } //rotateButton_Handler
        #endregion Methods
    }
}
