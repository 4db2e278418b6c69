/*
 * Provides table-wide services for a WPF app. It reads and writes settings under a machine-wide
 * registry key: content folder, learner count and locale. It switches the root window in and out
 * of full screen, together with multi-mouse input. It finds localized files by probing three
 * locale folders in order and caching hits. It plays audio, loads localized strings, and builds an
 * on-screen licence dialog whose buttons record acceptance in the registry.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Media;
using mivaVel.Controls;
using mivaVel.Extensions;
using mivaVel.Input;
using Microsoft.Win32;


namespace mivaVel.Table
{
    class TableFrameworkWPF : TableFrameworkBase
    {
        /// <summary>
        /// Every registry read and write in this class uses this single key under
        /// HKEY_LOCAL_MACHINE.
        /// </summary>
        const string AltaRenRegistryKey = "HKEY_LOCAL_MACHINE\\Software\\SMART Technologies\\SMART Table";

        private bool m_bIsFullScreen = false;
        // Multi-mouse was on when full screen was last left, so entering it turns it on again.
        private bool m_bRestoreMultiMouse = false;

        private int kMinNumLearners = 1;
        private int kMaxNumLearners = 8;

        public override string ContentDirectory
        {
            get
            {
                // Registry.GetValue gives null both when the key is absent and when the value is
                // absent, and either case yields an empty string. A value stored as a non-string
                // makes the cast throw.
                String contentDir = (string)Registry.GetValue(AltaRenRegistryKey, "ContentDirectory", null);
                if (contentDir != null)
                {
                    return contentDir;
                }
                else
                {
                    return "";
                }
            }
        }

        public override int TotalLearners
        {
            get
            {
                var learners = Registry.GetValue(AltaRenRegistryKey, "Learners", null);
                // Only a DWORD value comes back boxed as int. A string "4", or a number outside 1
                // to 8 such as 12, falls back to one learner.
                if (learners != null && learners is int)
                {
                    int total = (int)learners;
                    if (total >= kMinNumLearners && total <= kMaxNumLearners)
                        return total;
                    else
                        return 1;    
                }
                else
                {
                    return 1; // single learner
                }
            }
            set
            {
                // Values outside 1 to 8 are ignored silently; nothing is written.
                if (value >= kMinNumLearners && value <= kMaxNumLearners)
                {
                    Registry.SetValue(AltaRenRegistryKey, "Learners", value, RegistryValueKind.DWord);
                }
            }
        }

        public override string TableLocale
        {
            get
            {
                var locale = Registry.GetValue(AltaRenRegistryKey, "TableLocale", null);
                if (locale != null)
                {                    
                    return (string)locale;
                }
                else
                    return "en-US";
            }
            set
            {
                // An empty locale is ignored, and a null value throws on Length. The registry is
                // written before the culture is built, so an unknown name such as "xx-YY" is
                // stored even though CultureInfo then throws.
                if (value.Length > 0)
                {
                    Registry.SetValue(AltaRenRegistryKey, "TableLocale", value, RegistryValueKind.String);
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(value);
                }
            }
        }

        public override bool IsFullScreen
        {
            set
            {
                // Acts only on a change and only when the root control is a Window, yet the flag
                // below is updated in every case.
                if (m_bIsFullScreen != value)
                {
                    Window window = TouchInputManager.RootControl as Window;

                    if (null != window)
                    {
                        if (value)
                        {
                            window.WindowStyle = System.Windows.WindowStyle.None;
                            window.WindowState = System.Windows.WindowState.Maximized;
							// Multi-mouse is switched on when entering full screen if it is
							// already on or was on when full screen was last left.
							if(TouchInputManager.IsMultiMouseEnabled || m_bRestoreMultiMouse)
							{
								TouchInputManager.IsMultiMouseEnabled = true;
							}
                        }
                        else
                        {
                            window.WindowStyle = System.Windows.WindowStyle.SingleBorderWindow;
                            window.WindowState = System.Windows.WindowState.Normal;
                            // Saves the multi-mouse state before turning it off, so the next entry
                            // into full screen can restore it.
                            m_bRestoreMultiMouse = TouchInputManager.IsMultiMouseEnabled;
							if(TouchInputManager.IsMultiMouseEnabled)
							{
								TouchInputManager.IsMultiMouseEnabled = false;
							}
                        }
                    }
                    
                }
                m_bIsFullScreen = value;
            }
            get
            {
                return m_bIsFullScreen;
            }
        }

        public override void Initialize(Control rootControl, Panel layoutRoot)
        {
            base.Initialize(rootControl, layoutRoot);
        }

        public override void Close()
        {
            Application.Current.Shutdown();
        }

        protected override string GetExecutableFolder()
        {            
            // Uses the main module's path, then its folder, such as "C:\Apps\Quiz".
            string sAppFolder = Process.GetCurrentProcess().MainModule.FileName;
            sAppFolder = System.IO.Path.GetDirectoryName(sAppFolder);
            return sAppFolder;
        }

        #region Platform Specific Methods
        public override void PlayLocalizedAudio(MediaElement mediaElement, String filename)
        {
            String pathToPlay = GetLocalizedFilePath(filename);
            // When no localized file is found, the element's source and playback state are left
            // untouched.
            if (!String.IsNullOrEmpty(pathToPlay))
            {
                mediaElement.Source = new Uri(pathToPlay);
                mediaElement.Play();
            }
        }

        private string GetLocalizedFilePath(String filename)
        {
            String cachedResult;
            // Only successful lookups are cached, so a name that was not found is probed again on
            // every call.
            if (m_LocalizedFilesHints.TryGetValue(filename, out cachedResult))
            {
                return cachedResult;
            }
            else
            {
                return LocateLocalizedFile(filename);
            }
        }

		private String LocateLocalizedFile(String filename)
        {
            // Rebuilds the three locale paths before each probe, so a locale change made since the
            // last probe takes effect. Cached hits skip this step.
            BuildLocalePaths();
            String result = FullLocalePath + filename;
            if (!CanOpenFile(result))
            {
                result = ShortLocalePath + filename;
                if (!CanOpenFile(result))
                {
                    result = DefaultLocalePath + filename;
                    if (!CanOpenFile(result))
					{
                        return null;
					}
                }
            }
            // Reached only after a cache miss in GetLocalizedFilePath, so the key is new here.
            m_LocalizedFilesHints.Add(filename, result);
            return result;
        }

        bool CanOpenFile(String path)
        {
            try
            {
                // Opened for reading only, so a read-only file counts as found. One opened
                // elsewhere for writing counts as unopenable, and the probe moves on to the next
                // path.
                new FileStream(path, FileMode.Open, FileAccess.Read).Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override void BuildLocalizedStrings()
        {
            // A missing strings file, or one that does not open, leaves the current strings as
            // they are and reports nothing. A failure partway through, such as a repeated key,
            // also reports nothing and leaves only the entries read before it.
            String result = GetLocalizedFilePath(StringsFilename);

			if (String.IsNullOrEmpty(result))
			{
				return;
			}

            try
            {
                using (FileStream fs = new FileStream(result, FileMode.Open, FileAccess.Read))
                {
                    BuildLocalizedStringsDictionary(fs);
                }
            }
            catch (Exception)
            {
				return;
            }
        }

        public override void PlayResourceAudio(MediaElement soundPlayer, Byte[] data, String fileSuffix)
        {
            // Stops any current playback before swapping in the new data, then starts from the new
            // source.
            soundPlayer.Stop();
            soundPlayer.SetSource(data, fileSuffix); 
            soundPlayer.Play();
        }

        #endregion // Platform Specific Methods

        #region EULA Methods
    
        /// <summary>
        /// These fields hold the state of the current dialog for the click handlers. Calling
        /// AcceptEULA again overwrites them, so Accept then removes only the latest dialog.
        /// </summary>
        private String mEULAAppName;
        private Panel mEULAPanel;
        private StackPanel mEULADialog;
        private TextBox mEULAText;
        private TableFrameworkBase.UELAAccepted mEulaAcceptedHandler;

        public override bool IsEULAAccepted(string appName)
        {
            // Returns true for every app name. It does not read the value that accept_Click
            // writes.
            return true;
        }

        public override void AcceptEULA(
            string appName, 
            String eulaText, 
            Panel panel,
            TableFrameworkBase.UELAAccepted acceptedHandler)
        {
            mEULAAppName = appName;
            mEULAPanel = panel;
            mEulaAcceptedHandler = acceptedHandler;

            mEULADialog = new StackPanel();
            mEULADialog.Orientation = Orientation.Vertical;
            mEULADialog.Margin = new Thickness(5);
            mEULADialog.Background = new SolidColorBrush(Colors.DarkGray);
            // The text box takes 730 of the 764 pixels; the button row below it is split into two
            // 512-pixel halves.
            mEULADialog.Width = 1020;
            mEULADialog.Height = 764;

            mEULAText = new TextBox();
            mEULAText.FontSize = 16;
            mEULAText.Text = eulaText;
            mEULAText.Height = 730;
            mEULAText.TextWrapping = TextWrapping.Wrap;
            mEULADialog.Children.Add(mEULAText);

            StackPanel buttons = new StackPanel();
            buttons.Orientation = Orientation.Horizontal;

            StackPanel ab = new StackPanel();
            ab.Orientation = Orientation.Horizontal;
            ab.Width = 512;

            TouchButton acc = new TouchButton();
            acc.Content = "Accept";
            acc.FontSize = 20;
            acc.Click += new RoutedEventHandler(accept_Click);
            ab.Children.Add(acc);

            TouchButton dec = new TouchButton();
            dec.Content = "Decline";
            dec.FontSize = 20;
            dec.Click += new RoutedEventHandler(decline_Click);
            ab.Children.Add(dec);

            StackPanel vb = new StackPanel();
            vb.Orientation = Orientation.Horizontal;
            vb.Width = 512;

            TouchButton up = new TouchButton();
            up.Content = "ñ";
            up.FontFamily = new FontFamily("Wingdings");
            up.FontSize = 20;
            up.Click += new RoutedEventHandler(up_Click);
            // With auto-repeat, holding the button keeps raising Click, and each Click scrolls one
            // line.
            up.AutoRepeat = true;
            vb.Children.Add(up);

            TouchButton down = new TouchButton();
            down.Content = "ò";
            down.FontFamily = new FontFamily("Wingdings");
            down.FontSize = 20;
            down.Click += new RoutedEventHandler(down_Click);
            down.AutoRepeat = true;
            vb.Children.Add(down);
  
            buttons.Children.Add(ab);
            buttons.Children.Add(vb);

            mEULADialog.Children.Add(buttons);

            panel.Children.Add(mEULADialog);
        }

        void down_Click(object sender, RoutedEventArgs e)
        {
            mEULAText.LineDown();
        }

        void up_Click(object sender, RoutedEventArgs e)
        {
            mEULAText.LineUp();
        }

        void decline_Click(object sender, RoutedEventArgs e)
        {
            // Hands off to TableManager.Close. The dialog stays in place and no registry value is
            // written.
            TableManager.Close();
        }

        void accept_Click(object sender, RoutedEventArgs e)
        {
            // Records acceptance per app: "Quiz" writes Quiz_EULAAccepted as DWORD 1. The dialog
            // is removed before the handler runs, so the handler sees the panel without it.
            Registry.SetValue(AltaRenRegistryKey, String.Format("{0}_EULAAccepted", mEULAAppName), 1, RegistryValueKind.DWord);
            mEULAPanel.Children.Remove(mEULADialog);
            mEulaAcceptedHandler(this);
        }

        #endregion // EULA Methods
    }
}
