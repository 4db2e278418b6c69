using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Documents;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using System.IO;
using System.Xml;
using System.Threading;
using QUAVEDEXComWrapperLib;
using mivaVel.Legacy.Controller;
using mivaVel.Legacy.Events;
using mivaVel.Legacy.Model;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Xml.Serialization;
using System.Windows.Media.Animation;
using System.Timers;
using Sdgt;

using mivaVel;

namespace mivaVel.Legacy
{
    public partial class MultitouchHandler
    {
        #region Dll Imports That Register Windows Messages
        /// <summary>
        /// The same string gives the same message id in every process.
        /// </summary>
        [DllImport("User32.dll")]
        public static extern Int32 RegisterWindowMessageA(String lpString);

        [DllImport("user32.dll", SetLastError = true)]
        static extern bool SetCursorPos(int X, int Y);
        #endregion

        #region Define Member Variables
        static ISBSDKBaseClass2_2 Quavedex = null;
        static _ISBSDKBaseClass2_2Events_Event QuavedexEvents = null;
        private static int m_quavedex_message_G = 0;

        /// <summary>
        /// Must equal the number of entries in TouchColors, which GetColor indexes modulo this
        /// value.
        /// </summary>
        private const int TotalTouchColors = 10;
        /// <summary>
        /// Matches the fixed size SetCanvasBackground gives the background image.
        /// </summary>
        public const int kScreenWidth = 1024;
        public const int kScreenHeight = 768;

        private UIElement myParent;
        private Window m_ActiveWindow;
        private Image m_BackgroundImage;
        private FileStream m_LogFile;
        private string m_LogExecutableName;
        private DebugTextBlock m_DebugWindow;
        private MediaPlayer m_MediaPlayer;
        private SdgManager m_SdgManager;

        // We draw rectangles on the screen to look like little cursors, these are the colors for these cursors.
        private static Color[] TouchColors = {
                                        Colors.DarkRed,
                                        Colors.DarkBlue,
                                        Colors.DarkGreen,
                                        Colors.Tan,
                                        Colors.DarkMagenta,
                                        Colors.DarkCyan,
                                        Colors.Gray,
                                        Colors.DarkViolet,
                                        Colors.DarkSalmon,
                                        Colors.DarkKhaki
                                     };
        private int m_iTotalLearners = 2;
        #endregion

        #region Constructor Code
        public MultitouchHandler(Window ActiveWindow, UIElement parent)
        {
            // Activate the Software Development Kit that allows you to get messages. 
            for (int iAttempts = 0; iAttempts < 20; iAttempts++)
            {
                // Reset on every pass, so IsTableInputAvailable is true only when a connected
                // board was found.
                m_use_binary_protocol = false;
                try
                {
                    Quavedex = new QUAVEDEXBaseClass2_2Class();

                    if (null != Quavedex && Quavedex.QUAVEDEXGetConnectedBoardCount() > 0)
                    {
                        m_use_binary_protocol = true;
                        iAttempts = 50;
                        break;
                    }
                }
                catch (Exception)
                {
                    System.Console.WriteLine(" QUAVEDEX initialization failed");
                }
                if (Environment.CommandLine.EndsWith("-first") || Environment.CommandLine.EndsWith("-boot"))
                    Thread.Sleep(500);
                else
                {
                    break;
                }
            }

            m_ActiveWindow = ActiveWindow;
            myParent = parent;
            // Create a timer that triggers every 5 ms. This timer takes the latest packet of information that was gotten from the table.
            myTimer = new DispatcherTimer();
            myTimer.Interval = new TimeSpan(0, 0, 0, 0, 5);
            myTimer.Tick += new EventHandler(ProcessQueuedMessage);
            // Ticks run on the dispatcher thread, so queued messages are handled between window
            // input events, never alongside them.
            myTimer.IsEnabled = true;

            // For mouse forwarding to the table.
            m_ActiveWindow.Loaded += new RoutedEventHandler(m_ActiveWindow_Loaded);

            // Check to see whether or not logging was enabled.
            m_fLogData = DorreLin.EnableLogging;
            if (m_fLogData)
            {

                // Get the name of the executable.
                string[] sArgs = Environment.GetCommandLineArgs();
                m_LogExecutableName = System.IO.Path.GetFileName(sArgs[0]);



                // We find the number of logs that are already in that folder...
                string sMyDirectory = DorreLin.BaseContentDirectory.Substring(0, DorreLin.BaseContentDirectory.IndexOf("\\Content")) + "\\Logs\\";
                // BaseContentDirectory must contain "\Content". Logs is placed beside it, e.g.
                // "C:\App\Content\X" gives "C:\App\Logs\". Without it, IndexOf returns -1 and
                // Substring throws.
                if (!Directory.Exists(sMyDirectory))
                    Directory.CreateDirectory(sMyDirectory);
                DirectoryInfo di = new DirectoryInfo(sMyDirectory);
                // The name starts with the count of files already in the folder, e.g. 3 files and
                // "App.exe" give "3 App.exe.csv". CreateNew throws if that name already exists.
                m_LogFile = File.Open(sMyDirectory + (di.GetFiles()).Length + " " + m_LogExecutableName + ".csv", FileMode.CreateNew);

                // Get the current date and time.
                m_LogString = System.DateTime.Now.ToString() + "\r\n";

                // Define the format for this log.
                m_LogString += "PointerTotal,ID,X,Y,W,H,A,I\r\n";
            }

            // Base for the relative times written to the log and to recordings.
            m_iStartTick = Environment.TickCount;

            ActiveWindow.KeyUp += new KeyEventHandler(ActiveWindow_KeyUp);
            ActiveWindow.MouseDown += new MouseButtonEventHandler(ActiveWindow_MouseDown);
            ActiveWindow.MouseMove += new MouseEventHandler(ActiveWindow_MouseMove);
            ActiveWindow.MouseUp += new MouseButtonEventHandler(ActiveWindow_MouseUp);
            ActiveWindow.Loaded += new RoutedEventHandler(ActiveWindow_Loaded);
            ActiveWindow.Closed += new EventHandler(ActiveWindow_Closed);
            m_MediaPlayer = new MediaPlayer();
        }
        #endregion

        void ActiveWindow_Closed(object sender, EventArgs e)
        {
            // The whole log is kept in memory and written only here, as ASCII, where characters
            // outside ASCII become '?'. Nothing is saved if the window never closes.
            if (m_fLogData && null != m_LogFile)
            {
                ASCIIEncoding asciiEncode = new ASCIIEncoding();   

                byte []byteArray = asciiEncode.GetBytes(m_LogString);
                m_LogFile.Write(byteArray, 0, byteArray.Length);
                m_LogFile.Close();
            }

            // Sent even when no recording was started.
            StopTouchRecording();
        }

        #region Accessors
        public bool IsTableInputAvailable
        {
            get { return m_use_binary_protocol; }
        }

        public void MoveCursorToCorner()
        {
            // Moves the cursor to the bottom-left corner. PrimaryScreenHeight is in
            // device-independent units.
            SetCursorPos(0, (int)SystemParameters.PrimaryScreenHeight);
        }

        void m_tableEffectControl_AllTableEffectsCompleted(object sender, mivaVel.Table.TableEffectEventArgs e)
        {
            // Only Compliment effects raise VisualEffectCompleted.
            if (e.TableEffect.Type == mivaVel.Table.TableEffectType.Compliment)
            {
                if (null != VisualEffectCompleted)
                    VisualEffectCompleted(sender, new RoutedEventArgs());
            }
        }

        void m_VisualEffect_Completed(object sender, RoutedEventArgs e)
        {
            if (null != VisualEffectCompleted)
                VisualEffectCompleted(sender, e);
        }
        
        public bool TouchDebuggingEnabled
        {
            get { return m_fTouchDebugging; }
            set
            {
                m_fTouchDebugging = value;
                // myParent must be a Canvas for the debug text to attach.
                if (m_fTouchDebugging)
                {
                    m_DebugWindow = new DebugTextBlock();
                    m_DebugWindow.AttachToCanvas(myParent as Canvas);
                }
                else
                {
                    if (null != m_DebugWindow)
                    {
                        m_DebugWindow.DetachFromCanvas();
                        m_DebugWindow.Dispose();
                    }
                }
            }
        }

        public event RoutedEventHandler VisualEffectCompleted;

        public bool EnableSdg
        {
            get { return m_bSdgEnabled; }
            set
            {
                // if the thing is not enabled, and we're supposed to enable it, let's do it here.
                if (false == m_bSdgEnabled && true == value)
                {
                    InitializeSdg();
                }

                // If this is on, but we're supposed to turn it off, let's do that here.
                else if (true == m_bSdgEnabled && false == value)
                {
                    DisposeSdg();
                }

                // Either way, set the value.
                m_bSdgEnabled = value;
            }
        }


        #region Accessors for Software Development Kit (SDK)
        public int TotalMice
        {
            get
            {
                // Check to see if the QUAVEDEX has enumerated the mice, this will be used, even if there are no mice plugged in.
                if (false == m_bSdgEnabled)
                    return 1;
                if (null != m_SdgManager && null != m_SdgManager.Mice)
                    return m_SdgManager.Mice.Count;
                else
                    return 1;
            }
        }
        #endregion

        #region Logic for Multiple Mice Controlling Tabletops
        public bool EnableSdgForTabletop
        {
            get { return m_bSdgEnabled; }
            set
            {
                // Turning this on always builds a new SdgManager. Regular SDG is disposed first.
                if (true == value)
                {
                    // Turn off regular SDG ("SDG" Input Orientation Normal).
                    if (EnableSdg)
                        EnableSdg = false;

                    //Turn on Tabletop SDG..
                    InitializeSdg();

                    // With 2 mice, mouse 0 turns 180 degrees. With 3, mice 0 and 1 get 120 and
                    // 240. With 4, the first three get 90, 180 and 270. The last mouse keeps its
                    // rotation, and any other count changes nothing.
                    if (2 == m_SdgManager.Mice.Count)
                    {
                        m_SdgManager.Mice[0].DegreeRotation = 180;
                    }
                    else if (3 == m_SdgManager.Mice.Count)
                    {
                        m_SdgManager.Mice[0].DegreeRotation = 120;
                        m_SdgManager.Mice[1].DegreeRotation = 240;
                    }
                    else if (4 == m_SdgManager.Mice.Count)
                    {
                        m_SdgManager.Mice[0].DegreeRotation = 90;
                        m_SdgManager.Mice[1].DegreeRotation = 180;
                        m_SdgManager.Mice[2].DegreeRotation = 270;
                    }
                }

                // If this is on, but we're supposed to turn it off, let's do that here.
                else if (true == m_bSdgEnabled && false == value)
                {
                    DisposeSdg();
                }

                // Either way, set the value.
                m_bSdgEnabled = value;
            }
        }
        #endregion

        void m_ActiveWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // SDG that was switched on before the window loaded is started here, unless its
            // setter already made the manager.
            if (m_bSdgEnabled && null == m_SdgManager)
            {
                InitializeSdg();
            }

            // Get the Total Number of Learners in this software.
            Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\FTIR");
            // CreateSubKey creates HKCU\Software\FTIR if missing. The (int) cast needs a DWORD
            // value. When the value is absent, the default of 2 stays.
            object learnersValue = registryKey.GetValue("Learners", null);
            if (null != learnersValue)
                m_iTotalLearners = (int)learnersValue;
        }
        #endregion

        #region Mouse Based Methods For SDG
        private void InitializeSdg()
        {
            m_SdgManager = new SdgManager();
            m_SdgManager.StartSdgManager();

            m_SdgManager.MouseMove += new SdgMouseEventHandler(m_SdgManager_MouseMove);
            m_SdgManager.MouseDown += new SdgMouseEventHandler(m_SdgManager_MouseDown);
            m_SdgManager.MouseUp += new SdgMouseEventHandler(m_SdgManager_MouseUp);

            if (null != m_SdgManager && null != m_SdgManager.Mice && m_SdgManager.Mice.Count > 0)
            {
                // Indexed by mouse ID, with one slot more than there are mice. (-1,-1) marks a
                // mouse with no left button held.
                SdgLocations = new Point[m_SdgManager.Mice.Count + 1];

                // Customize the mouse cursor so that the user knows that the driver is installed correctly.
                for (int iCount = 0; iCount < m_SdgManager.Mice.Count; iCount++)
                {
                    // Set cursor to a hand
                    m_SdgManager.Mice[iCount].Cursor = System.Windows.Forms.Cursors.Hand;

                    SdgLocations[iCount] = new Point(-1, -1);


                }
                SdgLocations[m_SdgManager.Mice.Count] = new Point(-1, -1);
            }
        }
        private void DisposeSdg()
        {
            if (null != m_SdgManager && null != m_SdgManager.Mice && m_SdgManager.Mice.Count > 0)
            {
                // The manager is disposed only when it has mice, but SdgLocations is cleared in
                // every case.
                m_SdgManager.Dispose();
                m_SdgManager = null;
            }
            SdgLocations = null;

        }
        void m_SdgManager_MouseUp(object sender, SdgMouseEventArgs e)
        {
            if (m_bSdgEnabled && SdgLocations != null)
            {
                if (SdgLocations.Length >= e.ID)
                {
                    if (System.Windows.Forms.MouseButtons.Left != e.Button)
                        return;

                    // Keeps the counter from going negative when an up arrives without a matching
                    // down.
                    if (TotalSdgActive <= 0)
                        return;

                    TotalSdgActive--;
                    SdgLocations[e.ID] = new Point(-1, -1);

                    // Once the last button is released, the empty message makes
                    // OnEndProcessContacts lift every pointer.
                    if (TotalSdgActive == 0)
                    {
                        LastSdgActive = -1;
                        QueueIncomingMessage("<contacts></contacts>");
                    }
                    else
                    {
                        // If the released mouse was the one sending messages, the highest index
                        // still held takes over.
                        if (e.ID == LastSdgActive)
                        {
                            for (int iIndex = SdgLocations.Length - 1; iIndex >= 0; iIndex--)
                            {
                                if ((SdgLocations[iIndex].X != -1 &&
                                        SdgLocations[iIndex].Y != -1))
                                {
                                    LastSdgActive = iIndex;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        Point[] SdgLocations;

        void m_SdgManager_MouseDown(object sender, SdgMouseEventArgs e)
        {
            if (m_bSdgEnabled)
            {
                if (System.Windows.Forms.MouseButtons.Left != e.Button)
                    return;

                // TotalSdgActive is never raised past the array length.
                if (TotalSdgActive < SdgLocations.Length)
                {
                    TotalSdgActive++;

                    SdgLocations[e.ID] = new Point((int)e.X, (int)e.Y);
                    if (e.ID > LastSdgActive)
                        LastSdgActive = e.ID;


                    // The down is replayed as a move, so a message goes out at once when this
                    // mouse is LastSdgActive.
                    m_SdgManager_MouseMove(this, new SdgMouseEventArgs(e.ID, e.Button, e.X, e.Y, e.Delta));
                }
            }
        }


        void m_SdgManager_MouseMove(object sender, SdgMouseEventArgs e)
        {
            if (m_bSdgEnabled)
            {
                // Only mice whose slot is not (-1,-1), that is, with the left button held, are
                // tracked. Moves with no button down are ignored.
                if (SdgLocations != null && SdgLocations.Length > 1 &&
                    SdgLocations[e.ID].X != -1 &&
                    SdgLocations[e.ID].Y != -1)
                {
                    SdgLocations[e.ID] = new Point((int)e.X, (int)e.Y);

                    // Only moves of the highest-numbered held mouse send a message. Other held
                    // mice are reported at their stored positions when that mouse next moves.
                    if (e.ID == LastSdgActive)
                    {
                        // Lists every mouse whose button is held, with a fixed size of 10x10,
                        // intensity 90 and T="1". Positions were cast to int, so Convert.ToInt32
                        // on the receiving side can parse them.
                        String sMessage = "<contacts>";
                        for (int iCount = 0; iCount < SdgLocations.Length; iCount++)
                        {
                            if ((SdgLocations[iCount].X != -1 &&
                                    SdgLocations[iCount].Y != -1))
                            {
                                sMessage += "<pointer tick=\"" + System.Environment.TickCount + "\" " +
                                            "id=\"" + iCount + "\" " +
                                            "X=\"" + SdgLocations[iCount].X + "\" " +
                                            "Y=\"" + SdgLocations[iCount].Y + "\" " +
                                            "DX=\"0\" " +
                                            "DY=\"0\" " +
                                            "W=\"10\" " +
                                            "H=\"10\" " +
                                            "O=\"0\" " +
                                            "I=\"90\" " +
                                            "PW=\"10\" " +
                                            "PH=\"10\" " +
                                            "T=\"1\" />";
                            }
                        }

                        sMessage += "</contacts>";

                        this.QueueIncomingMessage(sMessage);
                    }
                }
            }
        }

        #region Classes for Sdg Input
        public class PointerAdorner : System.Windows.Documents.Adorner
        {
            Point pt;
            Size sz;
            Pen myPen;
            SolidColorBrush myBrush;
            PointerType m_ptrType;

            public static Color GetColor(int id)
            {
                // -2 and -1 have fixed colours, and -1 is the window mouse. Other ids cycle
                // through the ten colours, e.g. 13 % 10 = 3 gives Tan. Ids below -2 would give a
                // negative index.
                if (-2 == id)
                    return Colors.LightGreen;
                else if (-1 == id)
                    return Colors.White;
                else
                    return TouchColors[id % TotalTouchColors];
            }

            public PointerAdorner(UIElement adornedElement, Color c)
                : base(adornedElement)
            {
                myPen = new Pen(new SolidColorBrush(c), 2);
                myBrush = new SolidColorBrush(c);

                // Keeps the marker out of hit testing, so InputHitTest on myParent finds the
                // control beneath it.
                IsHitTestVisible = false;
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                switch (m_ptrType)
                {
                    case PointerType.PT_DEFAULT:
                        // The size is used as radii, so a 10x10 contact draws a 20x20 ellipse.
                        drawingContext.DrawEllipse(myBrush, myPen, pt, sz.Width, sz.Height);
                        break;
                    case PointerType.PT_GESTURE:
                        drawingContext.DrawEllipse(myBrush, myPen, pt, sz.Width, sz.Height);
                        break;
                    case PointerType.PT_NONE:
                        break;
                    case PointerType.PT_IGNORED:
                        drawingContext.DrawEllipse(myBrush, myPen, pt, sz.Width, sz.Height);
                        break;
                    case PointerType.PT_NOTARGET:
                        // Half the size on each side, so the cross spans exactly the contact size.
                        double width = sz.Width / 2;
                        double height = sz.Height / 2;
                        drawingContext.DrawLine(myPen, new Point(this.pt.X - width, this.pt.Y - height), new Point(this.pt.X + width, this.pt.Y + height));
                        drawingContext.DrawLine(myPen, new Point(this.pt.X + width, this.pt.Y - height), new Point(this.pt.X - width, this.pt.Y + height));
                        break;
                }
            }

            public void SetPosition(Point inPoint, Size size, int Angle, PointerType ptrType)
            {
                pt = inPoint;
                sz = size;
                m_ptrType = ptrType;
                InvalidateVisual();
            }
        }
        #endregion
        #endregion

        #region Public Methods
        public void LoadBackground(string BackgroundDirectory)
        {
            if (!Directory.Exists(BackgroundDirectory))
                return;

            string CanvasBackgroundFileName = "";

            // The first match wins, in the order bmp, png, jpg, gif. If none exists, the
            // background stays unchanged.
            if (File.Exists(BackgroundDirectory + "\\background.bmp"))
                CanvasBackgroundFileName = BackgroundDirectory + "\\background.bmp";
            else if (File.Exists(BackgroundDirectory + "\\background.png"))
                CanvasBackgroundFileName = BackgroundDirectory + "\\background.png";
            else if (File.Exists(BackgroundDirectory + "\\background.jpg"))
                CanvasBackgroundFileName = BackgroundDirectory + "\\background.jpg";
            else if (File.Exists(BackgroundDirectory + "\\background.gif"))
                CanvasBackgroundFileName = BackgroundDirectory + "\\background.gif";

            if (string.Empty != CanvasBackgroundFileName)
            {
                SetCanvasBackground(CanvasBackgroundFileName);
            }
        }


        public void ClearBackground()
        {
            if (null != m_BackgroundImage &&
                    null != m_BackgroundImage.Source)
            {
                m_BackgroundImage.Visibility = Visibility.Hidden;
                m_BackgroundImage.Source = null;
                // Forces a collection so the released bitmap's memory is returned now.
                GC.Collect();
            }
}

        public void PlayVisualEffect()
        {
            this.StopSounds();
            Table.TableManager.PlayCompliment(delegate() { if (null != VisualEffectCompleted) VisualEffectCompleted(this, new RoutedEventArgs()); });
        }

        public void PlayClickSound()
        {
            this.StopSounds();
            this.m_MediaPlayer.Open(new Uri(
                DorreLin.SharedResourcesDirectory + "Resources\\Sounds\\Toy wood building block stack click_BLASTWAVEFX_12865.wav"));
            m_MediaPlayer.Play();
        }

        public void StopSounds()
        {
            // Stops and closes only when something was opened. Every Play method calls this first,
            // so only one sound plays at a time.
            if (null != this.m_MediaPlayer.Source)
            {
                this.m_MediaPlayer.Stop();
                this.m_MediaPlayer.Close();
            }
            this.m_VisualInstruction.Visibility = Visibility.Hidden; 
        }

        public void PlayVisualInstruction(string ContentDirectory)
        {
            this.StopSounds();
            m_VisualInstruction.Play(ContentDirectory);
        }

        public void PlaySound(string fileName)
        {
            this.StopSounds();
            m_MediaPlayer.Open(new Uri(fileName));
            m_MediaPlayer.Play();
        }

        public void PlayIntroSound(string ContentDirectory)
        {
            // The wav file wins over the mp3. If neither exists, the current sound keeps playing.
            if (File.Exists(ContentDirectory + "\\intro.wav"))
            {
                this.StopSounds();
                m_MediaPlayer.Open(new Uri(ContentDirectory + "\\intro.wav"));
                m_MediaPlayer.Play();
            }
            else if (File.Exists(ContentDirectory + "\\intro.mp3"))
            {
                this.StopSounds();
                m_MediaPlayer.Open(new Uri(ContentDirectory + "\\intro.mp3"));
                m_MediaPlayer.Play();
            }
        }


        // We will put the member function in the paper UIElement.
        public void SetCanvasBackground(string FileName)
        {
            // Any failure, such as a parent that is not a Canvas or an unreadable image, is
            // swallowed, and whatever was set before the failure stays.
            try
            {
                Canvas myCanvas = (myParent as Canvas);

                myCanvas.Background = Brushes.White;

                // Create an image that will be sized to fit the entire width/height of the
                // Table Top Template...
                BitmapImage bi = new BitmapImage();
                bi.BeginInit();
                bi.UriSource = new Uri(FileName);
                // OnLoad decodes at EndInit and lets go of the file. IgnoreImageCache makes a file
                // replaced under the same path be read again.
                bi.CacheOption = BitmapCacheOption.OnLoad;
                bi.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                bi.EndInit();
                m_BackgroundImage.Source = bi;

                m_BackgroundImage.Width = kScreenWidth;
                m_BackgroundImage.Height = kScreenHeight;
                m_BackgroundImage.Visibility = Visibility.Visible;
                m_BackgroundImage.Stretch = Stretch.Fill;
                Canvas.SetLeft(m_BackgroundImage, 0);
                Canvas.SetTop(m_BackgroundImage, 0);
            }
            catch (Exception)
            {
            }
        }
        #endregion
        #region Handling Activities for CG User
        void ActiveWindow_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Moves and ups are forwarded only between a left-button down and its up. Other
            // buttons do nothing.
            if (m_ActiveWindowLeftButtonDown)
            {
                this.HandleMouseUpEvent(m_ActiveWindow.PointToScreen(e.GetPosition(m_ActiveWindow)));
                m_ActiveWindowLeftButtonDown = false;
            }
        }

        void ActiveWindow_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_ActiveWindowLeftButtonDown)
            {
                this.HandleMouseMoveEvent(m_ActiveWindow.PointToScreen(e.GetPosition(m_ActiveWindow)));
            }
        }

        void ActiveWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                this.HandleMouseDownEvent(m_ActiveWindow.PointToScreen(e.GetPosition(m_ActiveWindow)));
                m_ActiveWindowLeftButtonDown = true;
            }
        }

        void StartTouchRecording()
        {
            TouchEmulatorEvent tev = new TouchEmulatorEvent(TouchEmulatorEvent.TOUCH_EMULATOR_SETUP_RECORD);
            tev.StartTick = Environment.TickCount;
            TouchEmulatorController.Instance.DispatchEvent(tev);
        }
        void StopTouchRecording()
        {
            TouchEmulatorEvent tev = new TouchEmulatorEvent(TouchEmulatorEvent.TOUCH_EMULATOR_END_RECORD);
            TouchEmulatorController.Instance.DispatchEvent(tev);
        }

        private bool m_ActiveWindowLeftButtonDown = false;
        private int m_iStartTick = 0;
        private bool m_fLogData = false;
        private string m_LogString = "";
        void ActiveWindow_KeyUp(object sender, KeyEventArgs e)
        {
            // Debug keys act only while touch debugging is on. F1 toggles help, F3/F4 start and
            // stop recording, F5/F6 step through files, F7 plays one back, F8 stops playback, F9
            // builds statistics, F12 shows or hides the debug text.
            if (e.Key == Key.F1)
            {
                if (m_fTouchDebugging)
                {
                    m_DebugWindow.ToggleHelpMenu();
                }
            }

            if (e.Key == Key.F3)
            {
                if (m_fTouchDebugging)
                {
                    StartTouchRecording();
                }
            }

            if (e.Key == Key.F4)
            {
                if (m_fTouchDebugging)
                {
                    StopTouchRecording();
                }
            }

            if (e.Key == Key.F5)
            {
                if (m_fTouchDebugging)
                {
                    TouchEmulatorEvent tev = new TouchEmulatorEvent(TouchEmulatorEvent.TOUCH_EMULATOR_SELECT_FILE_BACKWARD);
                    TouchEmulatorController.Instance.DispatchEvent(tev);
                }
            }
            if (e.Key == Key.F6)
            {
                if (m_fTouchDebugging)
                {
                    TouchEmulatorEvent tev = new TouchEmulatorEvent(TouchEmulatorEvent.TOUCH_EMULATOR_SELECT_FILE_FORWARD);
                    TouchEmulatorController.Instance.DispatchEvent(tev);
                }
            }

            if (e.Key == Key.F7)
            {
                if (m_fTouchDebugging)
                {
                    TouchEmulatorEvent tev = new TouchEmulatorEvent(TouchEmulatorEvent.TOUCH_EMULATOR_PLAYBACK_FILE);
                    tev.MultiTouchHandlerInstance = this;
                    TouchEmulatorController.Instance.DispatchEvent(tev);
                }
            }

            if (e.Key == Key.F8)
            {
                if (m_fTouchDebugging)
                {
                    TouchEmulatorEvent tev = new TouchEmulatorEvent(TouchEmulatorEvent.TOUCH_EMULATOR_STOP_PLAY);
                    TouchEmulatorController.Instance.DispatchEvent(tev);
                }
            }

            if (e.Key == Key.F9)
            {
                if (m_fTouchDebugging)
                {
                    TouchEmulatorEvent tev = new TouchEmulatorEvent(TouchEmulatorEvent.TOUCH_EMULATOR_GENERATE_STATISTICS);
                    TouchEmulatorController.Instance.DispatchEvent(tev);
                }
            }

            if (e.Key == Key.F12)
            {
                if (m_fTouchDebugging)
                {
                    m_DebugWindow.ToggleVisibility();
                }
            }
        }

        /// <summary>
        ///  For disabling of multitouch input during tutorials
        /// </summary>
        public bool Enable
        {
            get { return m_fEnabled; }
            set { m_fEnabled = value; }
        }
        private bool m_fEnabled = true;


        List<ContextMenu> m_ContextMenus = new List<ContextMenu>();
        /// <summary>
        /// Menus are kept for hit testing. They are never removed, and the same menu can be added
        /// twice.
        /// </summary>
        public void RegisterContextMenu(System.Windows.Controls.ContextMenu menu)
        {
            m_ContextMenus.Add(menu);
        }


        /// <summary>
        /// Member Variables
        /// </summary>
        /// 
        DispatcherTimer myTimer = new DispatcherTimer();
        private bool m_fTouchDebugging = false;
        /// <summary>
        /// Overwritten in the constructor before first use.
        /// </summary>
        bool m_use_binary_protocol = true;

        #region Mice Contact State Recorder
        VisualInstruction m_VisualInstruction = null;
        private mivaVel.Controls.TableEffectControl m_tableEffectControl = new mivaVel.Controls.TableEffectControl();
        Dictionary<int, PointerInfo> PointerMap = new Dictionary<int, PointerInfo>();
        List<string> myMessages = new List<string>();

        // Mouse emulation for SDG controls.
        private bool m_bSdgEnabled = false;
        private int TotalSdgActive = 0;
        private int LastSdgActive = -1;
        bool m_fAcceptInputWhenNotInFocus = false;

        ///////////////////////////////////////////////////////////////////////////////////////////
        // PointerInfo
        //
        // Holds information about a single multipoint pointer.
        private class PointerInfo
        {
            private Point location;

            private int angle = 0;
            public int id;
            public MultiTouchClient HandledBy = null;
            public bool bHandledThisTime = false;
            public bool bClickedDirectly = false;
            private MultitouchHandler m_MultiTouchHandler = null;

            private Size size = new Size(10, 10);

            public Point GetLocation()
            {
                return location;
            }

            private MultitouchHandler.PointerAdorner myAdorner = null;

            //
            // Constructor
            //
            public PointerInfo(int idNew, Point pt, Size sz, int Angle, MultitouchHandler mth)
            {
                angle = Angle;
                id = idNew;

                // Record location of multipoint pointer
                location = pt;
                size = sz;
                m_MultiTouchHandler = mth;
            }

            public void ShowAdorner(PointerType pt)
            {
                // In the case where we are resetting the pointer, remove the old adorner and create a new one.
                if (null != myAdorner)
                {
                    // The old marker is moved to the current position and removed, then a new one
                    // is made in the colour for this id.
                    myAdorner.SetPosition(location, size, angle, pt);
                    HideAdorner();
                }

                // Create an adorner for the pointer.
                myAdorner = new MultitouchHandler.PointerAdorner(m_MultiTouchHandler.myParent, MultitouchHandler.PointerAdorner.GetColor(id));

                AdornerLayer aLayer = AdornerLayer.GetAdornerLayer(m_MultiTouchHandler.myParent);
                aLayer.Add(myAdorner);

                myAdorner.SetPosition(location, size, angle, pt);
            }

            public void HideAdorner()
            {
                AdornerLayer aLayer = AdornerLayer.GetAdornerLayer(m_MultiTouchHandler.myParent);

                if (null != myAdorner)
                    aLayer.Remove(myAdorner);
            }

            public void Move(Point ptNew, Size sz, int Angle, PointerType type)
            {
                location = ptNew;
                size = sz;
                angle = Angle;
                // ShowAdorner must have run first, since this uses myAdorner.
                myAdorner.SetPosition(ptNew, sz, angle, type);
            }
        }
        #endregion
        #region Multipoint Timing Control
        // This timer does the actual work of processing queued messages. 
        // Whenever new messages arrive, they get stuck in a queue for processing.
        // This timer with a resolution of 5  ms processes the queued messages. Only the most recent message 
        // gets processed.
        // 
        // NOTE: This timer runs on the MainThread..... the same one that the user's input lands on and is processed.
        //
        private void ProcessQueuedMessage(object sender, EventArgs e)
        {
            string sMessage;
            // Producers may call QueueIncomingMessage from other threads, so the read and the
            // clear share its lock. Only the newest message is handled and older ones are dropped.
            // Each message is taken as the full set of contacts down, so dropping older ones loses
            // in-between positions, not contacts.
            lock (myMessages)
            {
                if (myMessages.Count == 0)
                {
                    return;
                }
                sMessage = myMessages[myMessages.Count - 1];
                myMessages.Clear();
            }

            if(null != this.m_SdgManager)
            {
                int count = 0;
                for (int iCount = 0; iCount < m_SdgManager.Mice.Count; iCount++)
                {
                    if (m_SdgManager.Mice[iCount].Button == System.Windows.Forms.MouseButtons.Left)
                    {
                        count++;
                    }
                }
                // Recounted from live button state on every tick, overriding the increments and
                // decrements made in the SDG handlers.
                TotalSdgActive = count;
            }

            HandleIncomingMessage(sMessage);
        }

        public void HandleMouseDownEvent(Point pt)
        {
            // Only do this if SDG is not turned on....
            if (false == m_bSdgEnabled)
            {
                // While SDG is on, mice arrive through the message queue instead, so window mouse
                // events are ignored.
                Point ptRel = myParent.PointFromScreen(pt);
                HandleContactDown(-1, ptRel, new Size(10, 10), 0);
            }
        }

        public void HandleMouseUpEvent(Point pt)
        {
            // Only do this if SDG is not turned on....
            if (false == m_bSdgEnabled)
            {
                Point ptRel = myParent.PointFromScreen(pt);
                HandleContactUp(-1, ptRel, new Size(10, 10), 0);
                // HandleContactUp keeps the entry, and OnEndProcessContacts skips negative ids, so
                // the mouse pointer is removed here.
                PointerMap.Remove(-1);
            }
        }

        public void HandleMouseMoveEvent(Point pt)
        {
            // Only do this if SDG is not turned on....
            if (false == m_bSdgEnabled)
            {
                Point ptRel = myParent.PointFromScreen(pt);
                HandleContactMove(-1, ptRel, new Size(10, 10), 0);
            }
        }

        /// <summary>
        /// This registers any incoming messages as being part of a queue.
        /// </summary>
        /// <param name="sMessage"></param>
        public void QueueIncomingMessage(string sMessage)
        {
            lock (myMessages)
            {
                myMessages.Add(sMessage);
            }
        }
        /// <summary>
        /// In the case where it is actively processing a multitouch window
        /// the user might not wish it to be in focus so that Windows will
        /// provide mouse messages which can be converted into multitouch
        /// messages.  
        /// </summary>
        public bool AcceptInputWhenNotInFocus
        {
            get { return m_fAcceptInputWhenNotInFocus; }
            set { m_fAcceptInputWhenNotInFocus = value; }
        }


        /// <summary>
        /// Whenever this class is waiting for the user to clear up any multipoint pointers that are
        /// currently active before switching to a new mode, it will call this property.  When there
        /// are no pointers remaining it sets the flag appropriately.  This was done so that when 
        /// showing instructions to the user on how to clear the screen, we can keep waiting until
        /// no contacts remain on the input surface.
        /// </summary>
        public bool IsClearOfContacts
        {
            // Counts the window mouse pointer (-1) while its button is held.
            get { return (PointerMap.Count == 0) ? true : false; }
        }

        /// <summary>
        /// The number of multipoint pointers that are currently active.
        /// </summary>
        public int LastNumberOfContacts
        {
            get { return PointerMap.Count; }
        }


        /// <summary>
        /// Emulates each recorded contact.
        /// Everything is bookended because it wants the same algorithm as an actual multipoint message
        /// = where each OnBegin is paired with an OnEnd.
        /// </summary>
        /// <param name="contactRecords"></param>
        public void EmulateContact(List<ContactRecord> contactRecords)
        {
            // Begin clears every handled flag and End lifts every pointer not seen in between. A
            // recorded frame must therefore list every contact still down.
            OnBeginProcessContacts();
            ContactEventArgs[] contacts = null;
            if (contactRecords.Count > 0)
            {
                //Create our own bookkeeping and pass it on to the application.
                contacts = new ContactEventArgs[contactRecords.Count];
                int ContactIndex = 0;
                // Every record is fed once per record in the list. Repeats find the id already
                // present at the same point and only mark it handled again. The contacts entries
                // are left null here.
                for (int iCount = 0; iCount < contactRecords.Count; iCount++)
                {
                    // When the user is emulating a file, we process each contact and add the context to our local emulation variable.

                    foreach (ContactRecord cr in contactRecords)
                    {
                        EmulateTouchContact(cr.ID, (int)cr.X, (int)cr.Y, (int)cr.Width, (int)cr.Height, (int)cr.PCAWidth, (int)cr.PCAHeight, (int)cr.VelocityX, (int)cr.VelocityY, (int)cr.Intensity, 0, (int)cr.PCAAngle);
                    }

                    ++ContactIndex;
                }
            }
            OnEndProcessContacts(contacts);
        }

        private void OnMultiPointContact(int iCount)
        {
            OnBeginProcessContacts();
            ContactEventArgs[] contacts = null;
            TouchEmulatorEvent tev = new TouchEmulatorEvent(TouchEmulatorEvent.TOUCH_EMULATOR_UPDATE_RECORD);
            if (iCount > 0)
            {
                contacts = new ContactEventArgs[iCount];
                int contactIndex = 0;

                int tid; // Tracking ID
                _SBCSDK_CONTACT_STATE state;
                int tick;
                int type;
                float x;
                float y;
                float DX;
                float DY;
                float W;
                float H;
                float O_;
                float I;
                float PW;
                float PH;

                if (m_fLogData)
                {
                    // Writes one line with the contact count and the milliseconds since start,
                    // then one line per contact beginning with a comma.
                    m_LogString += iCount.ToString() + "," + (Environment.TickCount - m_iStartTick) + "\r\n";
                }

                if (m_fTouchDebugging)
                {
                    tev.RecordTime = Environment.TickCount - m_iStartTick;
                }


                // Lifted (UP) contacts are not passed on but are recorded as UP. Each one leaves a
                // null entry at the end of contacts.
                for (int lcv = 0; lcv < iCount; lcv++)
                {
                    Quavedex.QUAVEDEXGetContactData(lcv, out tid, out state, out tick, out type, out x, out y, out DX, out DY, out W, out H, out O_, out I, out PW, out PH);
                    if (state != _SBCSDK_CONTACT_STATE.SBCSDK_CONTACT_UP)
                    {
                        ProcessContact(contacts, contactIndex, tid, tick, (int)x, (int)y, (int)W, (int)H, (int)PW, (int)PH, (int)DX, (int)DY, (int)I, type, (int)O_);
                        ++contactIndex;
                        if (m_fTouchDebugging)
                        {
                            if (state == _SBCSDK_CONTACT_STATE.SBCSDK_CONTACT_DOWN)
                            {
                                tev.ContactRecords.Add(new ContactRecord(tid, ContactState.DOWN, x, y, DX, DY, W, H, O_, I, PW, PH));
                            }
                            else if (state == _SBCSDK_CONTACT_STATE.SBCSDK_CONTACT_MOVE)
                            {
                                tev.ContactRecords.Add(new ContactRecord(tid, ContactState.MOVE, x, y, DX, DY, W, H, O_, I, PW, PH));
                            }
                        }
                    }
                    else
                    {
                        if (m_fTouchDebugging)
                        {
                            tev.ContactRecords.Add(new ContactRecord(tid, ContactState.UP, x, y, DX, DY, W, H, O_, I, PW, PH));
                        }
                    }

                    if (m_fLogData)
                    {
                        m_LogString += "," + tid + "," + x + "," + y + "," + H + "," + W + "," + O_ + "," + I + "\r\n";
                    }
                }
            }

            // Raised with this batch before lifting. OnEndProcessContacts raises it again with
            // null once no pointer remains.
            if (null != CompositeContactEvent)
                CompositeContactEvent( contacts );

            if (m_fTouchDebugging)
            {
                TouchEmulatorController.Instance.DispatchEvent(tev);
            }

            OnEndProcessContacts(contacts);
        }


        ////////////////////////////////////////////////////////////////////////////////////////
        // HandleIncomingMessage
        //
        // Parses a complete message of multipoint pointers and contacts.
        // NOTE: This is run on the main thread.
        private void HandleIncomingMessage(string sMessage)
        {
            XmlDocument dom = new XmlDocument();
            // With no resolver, DTDs and external entities named in the message are not fetched.
            dom.XmlResolver = null;

            try
            {
                dom.LoadXml(sMessage);
            }
            catch (Exception)
            {
                // Malformed XML is dropped before OnBeginProcessContacts, so pointer state stays
                // exactly as it was.
                return;
            }

            OnBeginProcessContacts();

            // "<contacts></contacts>" yields no nodes, so OnEndProcessContacts lifts every pointer
            // with an id of 0 or more. The SDG mouse-up path relies on this.
            XmlNodeList contactList = dom.SelectNodes("/contacts/pointer");

            if (m_fLogData && contactList.Count > 0)
                m_LogString += contactList.Count + ",";
            //Create our own bookkeeping and pass it on to the application.
            ContactEventArgs[] contacts = new ContactEventArgs[contactList.Count];
            int contactIndex = 0;

            // Every attribute must be present and a whole number. GetAttribute returns an empty
            // string for a missing one, and Convert.ToInt32 then throws, which is not caught here,
            // unlike the LoadXml failure above.
            foreach (XmlElement xmlContact in contactList)
            {
                // get attributes
                int tick = Convert.ToInt32(xmlContact.GetAttribute("tick"));
                int id = Convert.ToInt32(xmlContact.GetAttribute("id"));
                int X = Convert.ToInt32(xmlContact.GetAttribute("X"));
                int Y = Convert.ToInt32(xmlContact.GetAttribute("Y"));
                int VX = Convert.ToInt32(xmlContact.GetAttribute("DX"));
                int VY = Convert.ToInt32(xmlContact.GetAttribute("DY"));
                int W = Convert.ToInt32(xmlContact.GetAttribute("W"));
                int H = Convert.ToInt32(xmlContact.GetAttribute("H"));
                int PW = Convert.ToInt32(xmlContact.GetAttribute("PW"));
                int PH = Convert.ToInt32(xmlContact.GetAttribute("PH"));
                int I = Convert.ToInt32(xmlContact.GetAttribute("I"));
                int O = Convert.ToInt32(xmlContact.GetAttribute("O"));
                int type = Convert.ToInt32(xmlContact.GetAttribute("T"));


                // Accept Input While Not in Focus is an ivar that determines whether or not we are going to reject touch messages when
                // this window is NOT in input focus.
                if (!(m_ActiveWindow).IsActive
                        && type == 0
                        && false == m_fAcceptInputWhenNotInFocus)
                {
                    // Returning here skips OnEndProcessContacts, so this message lifts no pointer,
                    // while contacts listed before this one in the same message have already been
                    // applied. Only type 0 is filtered. SDG messages carry T="1", so they pass
                    // even when the window is not active.
                    return;
                }

                if (m_fLogData)
                    m_LogString += (tick - m_iStartTick) + "," + id + "," + X + "," + Y + "," + W + "," + H + "," + I + ",";
                ProcessContact(contacts, contactIndex, id, tick, X, Y, W, H, PW, PH, VX, VY, I, type, O);
                ++contactIndex;
            }

            OnEndProcessContacts(contacts);
        }
        #endregion

        private void OnBeginProcessContacts()
        {
            foreach (PointerInfo pi in PointerMap.Values)
            {
                pi.bHandledThisTime = false;
            }
        }
        private void OnEndProcessContacts(ContactEventArgs[] contacts)
        {
            // When Enable is false no pointer is lifted, yet CompositeContactEvent(null) below
            // still fires if the map is already empty.
            if (Enable)
            {
                // figure out whether contacts were removed and handle it
                List<int> PtrsToBeRemoved = new List<int>();   // so we don't modify the list while we're iterating through it.
                foreach (PointerInfo pi in PointerMap.Values)
                {
                    if (!pi.bHandledThisTime)
                    {
                        // Negative ids are never lifted here. The window mouse uses -1 and is
                        // removed by HandleMouseUpEvent, so it survives batches that do not
                        // mention it.
                        if (pi.id >= 0)
                        {
                            // Once this multipoint pointer has been identified as being up on the screen, remove all actions taken on the adorner layer.

                            HandleContactUp(pi.id, pi.GetLocation(), new Size(0, 0), 0);

                            // Also remove this item from the window maanger.
                            if (null != ContactUp)
                                ContactUp(this, pi.id, myParent.PointToScreen(pi.GetLocation()), false);

                            PtrsToBeRemoved.Add(pi.id);
                        }
                    }
                }
                foreach (int nTouch in PtrsToBeRemoved)
                {

                    PointerMap.Remove(nTouch);
                }

            }

            // Let the caller know that a compositecontact event just happened so that we can play a touch alert.
            if (null != CompositeContactEvent && 0 == PointerMap.Count)
                CompositeContactEvent( null );
        }

        /// <summary>
        /// Feeds a single emulated contact, in screen coordinates, into the pointer handling.
        /// </summary>
        public void EmulateTouchContact(int id, int X, int Y, int W, int H, int PW, int PH, int VX, int VY, int intensity, int type, int angle)
        {
            Point absolutePoint = new Point(X, Y);
            Point relativePoint = myParent.PointFromScreen(absolutePoint);
            Size sz = new Size(W, H);
            // With Enable false nothing is created or moved. A contact that was already down is
            // taken as a down in the first batch after Enable turns true.
            if (Enable)
            {
                // Handle cases where a new pointer has arrived.
                if (!PointerMap.ContainsKey(id))
                {
                    HandleContactDown(id, relativePoint, sz, angle);

                    // Also inform the window manager.
                    if (null != ContactDown)
                        ContactDown(this, id, absolutePoint, false);

                    PointerMap[id].bHandledThisTime = true;
                }
                else  // handle cases where the pointer moved
                {
                    Point ptPrev = PointerMap[id].GetLocation();
                    // A move is reported only when the position changed. An unchanged contact is
                    // just marked as handled.
                    if (ptPrev != relativePoint)
                    {
                        HandleContactMove(id, relativePoint, sz, angle);

                        // Also inform the window manager.
                        if (null != ContactMove)
                            ContactMove(this, id, absolutePoint, false);

                    }
                    PointerMap[id].bHandledThisTime = true;
                }
            }
        }

        /// <summary>
        /// Records a single contact in the contact list and feeds it into the pointer handling.
        /// </summary>
        public void ProcessContact(ContactEventArgs[] contacts, int ContactIndex, int id, int tick, int X, int Y, int W, int H, int PW, int PH, int VX, int VY, int intensity, int type, int angle)
        {
            // X and Y are screen coordinates. They are converted to myParent coordinates for hit
            // testing, and the ContactEventArgs entry is filled even when Enable is false.
            Point absolutePoint = new Point(X, Y);
            Point relativePoint = myParent.PointFromScreen(absolutePoint);
            Size sz = new Size(W, H);

            // Add contact to contact list for capturetouch, recordtouch, and 
            // colliding shapes applications 
            // (don't keep contacts during up and ignored contacts)
            contacts[ContactIndex] = new ContactEventArgs(
            /* Defined unique ID if it is down, or move */
                                    /* up event detetion of contact without point is used */
                                    id,

                    /* Contact location, in screen coordinates */
                                    new Point(X, Y),

                    /* Contact dimension - x and y */
                                    new Size(W, H),

                    /* Contact intensity   from 40 - 200 */
                                    intensity,

                    /* Contact type   0 - finger, 1 - eraser, 2 - palm */
                                    type,

                    /* Contact angle  from 0 - 180 in degree */
                                    angle,

                    /* Principle axis diemnsion - x and y */
                                    new Size(PW, PH),
                                    tick,

                    /* Contact speed in x and y */
                                    new Point(VX, VY));

            if (Enable)
            {
                // Handle cases where a new pointer has arrived.
                if (!PointerMap.ContainsKey(id))
                {
                    HandleContactDown(id, relativePoint, sz, angle);
                    if (null != ContactDown)
                        ContactDown(this, id, absolutePoint, false);

                    PointerMap[id].bHandledThisTime = true;
                }
                else  // handle cases where the pointer moved
                {
                    Point ptPrev = PointerMap[id].GetLocation();
                    if (ptPrev != relativePoint)
                    {
                        HandleContactMove(id, relativePoint, sz, angle);
                        if (null != ContactMove)
                            ContactMove(this, id, absolutePoint, false);
                    }
                    PointerMap[id].bHandledThisTime = true;
                }
            }
        }
        #endregion

        #region Touch Handling Routines
        private MultiTouchClient CheckIfClickInComboBoxOrMenu(Point pt)
        {
            // The first pointer whose client reports a popup under the point wins.
            foreach (PointerInfo pi in PointerMap.Values)
            {
                if (null != pi.HandledBy)
                {
                    if (pi.HandledBy.IsContactOnPopup(myParent.PointToScreen(pt)))
                    {
                        return pi.HandledBy;
                    }
                }
            }
            return null;
        }

        private UIElement CheckForHitOnContextMenus(Point ptScreen)
        {
            foreach (var contextMenu in m_ContextMenus)
            {
                // Only registered menus that are open count. The menu itself is returned, not the
                // item under the contact.
                if (contextMenu.IsOpen)
                {
                    var itemHitTestPt = contextMenu.PointFromScreen(ptScreen);
                    var itemHit = contextMenu.InputHitTest(itemHitTestPt) as UIElement;
                    if (null != itemHit)
                        return contextMenu;
                }
            }

            return null;
        }
        
        /// <summary>
        /// Searches the map of contacts for an instance of a multitouch client that
        /// has made the control of this item.
        /// </summary>
        /// <param name="itemHit"></param>
        /// <returns></returns>
        private MultiTouchClient SearchForExistingHandler(UIElement itemHit)
        {
            if (null == itemHit) return null;
            // The first pointer whose client claims the element wins, so a second contact on an
            // already handled control joins the same client.
            foreach (PointerInfo pi in PointerMap.Values)
            {
                if (null != pi.HandledBy)
                {
                    if (pi.HandledBy.HandlesElement(itemHit))
                    {
                        return pi.HandledBy;
                    }
                }
            }

            return null;
        }
        

        #region TouchEvents to Subscribe To
        // dispatch events for window manager
        public event TouchEventHandler ContactDown;
        public event TouchEventHandler ContactUp;
        public event TouchEventHandler ContactMove;
        #endregion

        #region Composite Touch Event to Announce that a Multi-Touch Event Occurred
        public event CompositeContactEventHandler CompositeContactEvent;
        #endregion

        #region POWERPOINT VIEWER
        public void AddMPRichTextBox(MPRichTextBox rtb)
        {
            // We can only have one (for now)
            m_RichTextBoxes.Clear();
            m_RichTextBoxes.Add(rtb);
        }

        public void RemoveMPRichTextBox(MPRichTextBox rtb)
        {
            m_RichTextBoxes.Remove(rtb);
        }

        List<MPRichTextBox> m_RichTextBoxes = new List<MPRichTextBox>();
        private MPRichTextBox FindRichTextBox()
        {
            for (int i = 0; i < m_RichTextBoxes.Count; i++)
            {
                if (null != m_RichTextBoxes[i])
                {
                    return m_RichTextBoxes[i];
                }
            }
            return null;
        }
        #endregion

        /// <summary>
        /// These are all internal methods for handling the raw data at the lowest technical level.
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="pt"></param>
        /// <param name="sz"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        private bool HandleContactDown(int ID, Point pt, Size sz, int angle)
        {
            // Create object for and store a multipoint pointer when one arrives.
            PointerInfo p = new PointerInfo(ID, pt, sz, angle, this);
            // The map entry is written before hit testing, so the pointer exists even when no
            // target is found. It stays in PointerMap until an up removes it.
            PointerMap[ID] = p;

            // Popups open in their own windows, outside myParent's hit testing. A contact on a
            // popup opened through another pointer's client goes to that client.
            MultiTouchClient mtc = CheckIfClickInComboBoxOrMenu(pt);
            if (null == mtc)
            {
                UIElement itemHit = CheckForHitOnContextMenus(myParent.PointToScreen(pt));
                if (null == itemHit)
                    itemHit = myParent.InputHitTest(pt)
                            as UIElement;
                if( null == itemHit )
                {
                    // InputHitTest returns an IInputElement. TextElement and FlowDocument are not
                    // UIElements, so the cast above gives null for them, and the registered rich
                    // text box takes the contact instead.
                    TextElement txtHit = myParent.InputHitTest(pt) as TextElement;
                    FlowDocument fdHit = myParent.InputHitTest(pt) as FlowDocument;
                    if (null != txtHit || null != fdHit)
                    {
                        try
                        {
                            itemHit = FindRichTextBox();
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }

                // A Grid holding exactly RepeatButton, Track, RepeatButton is redirected to its
                // Track.
                Grid repeatButtonGrid = itemHit as Grid;
                if (null != repeatButtonGrid)
                {
                    if (repeatButtonGrid.Children.Count == 3)
                    {
                        if (repeatButtonGrid.Children[0] is RepeatButton && repeatButtonGrid.Children[1] is Track && (repeatButtonGrid.Children[2] as RepeatButton) != null)
                        {
                            itemHit = repeatButtonGrid.Children[1];
                        }
                    }
                }
                //
                // We have notices that sometimes when you are braodcasting into IE the itemHit == myParent.....
                //   in those cases we want to look deeper what is happening...
                if (myParent == itemHit)
                {
                    // Hover list boxes will return mParent as the hit control, but we want to make sure that, that still happens here...
                    Point searchPoint = new Point(pt.X - (sz.Width / 2), pt.Y - (sz.Height / 2));
                    // When only myParent is hit, the corners of the contact rectangle are probed
                    // in turn until one hits something else. Example: pt (100,100) with size 10x10
                    // probes (95,95), (105,95), (95,105), then (105,105). A null hit ends the
                    // probing with no target.
                    itemHit = myParent.InputHitTest(searchPoint)
                            as UIElement;
                    if (myParent == itemHit)
                    {
                        searchPoint.X += sz.Width;
                        itemHit = myParent.InputHitTest(searchPoint)
                         as UIElement;
                    }
                    if (myParent == itemHit)
                    {
                        searchPoint.X -= sz.Width;
                        searchPoint.Y += sz.Height;
                        itemHit = myParent.InputHitTest(searchPoint)
                           as UIElement;
                    }
                    if (myParent == itemHit)
                    {
                        searchPoint.X += sz.Width;
                        itemHit = myParent.InputHitTest(searchPoint)
                                   as UIElement;
                    }
                }

                // If we have already set a handler for this item, there is no need to search for the
                // most relevant handler.
                mtc = SearchForExistingHandler(itemHit);

                //See if we should do a hit test to most relevant multiclient
                if (null == mtc)
                {
                    // Check for any options that the developer made to short cut the searching of the appropriate 
                    // multipoint handler.

                    // For widgets that would work in Multitouch if it weren't for the fact that they 
                    // exist inside of other windows widgets, it is easier to simply tell the multitouch
                    // handler what to do with those already existed widgets instead:
                    //
                    // Upon a MultiTouch Down... just create a MouseLeftButtonDown Event... and send that..
                    if (PrimitiveOverrides.HandleClickDirectly(itemHit))
                    {
                        // The pointer keeps the default marker but HandledBy stays null, so its
                        // moves go through the no-handler path in HandleContactMove, which does
                        // not restart it, so the click is sent once.
                        p.bClickedDirectly = true;
                        p.ShowAdorner(PointerType.PT_DEFAULT);
                        return true;
                    }
                    mtc = PrimitiveOverrides.GetMultipointHandlerForPrimitive(itemHit);
                }
            }

            // If we've previously found both a type and a contact point that is available to use
            // for handling the multipoint touch down.. then clear forward:
            if (null != mtc)
            {
                // all co-ordinates are handled relatively...
                Point pf = myParent.TranslatePoint(pt, mtc.GetRelatedUIElement());
                // The client receives the point in its own element's coordinates, and its return
                // value picks the marker style.
                PointerType prt = mtc.OnPointerDown(ID, pf);
                p.ShowAdorner(prt);
                p.HandledBy = mtc;
                return true;
            }
            else
            {
                // With no target the pointer keeps a cross and no handler. A later move onto a
                // control restarts it as a down.
                p.ShowAdorner(PointerType.PT_NOTARGET);
                return false;
            }
        }

        public void SetPointerNow(int id, PointerType pt)
        {
            // id must already be in PointerMap.
            PointerMap[id].ShowAdorner(pt);
        }



        private bool PointStillInControl(UIElement el, Point pt)
        {
            UIElement itemHit = myParent.InputHitTest(pt) as UIElement;


            // A hit on nothing counts as having left the control.
            if (null == itemHit)
                return false;

            // If the below statement returns a true, we are still on target with the item that is being controlled by
            // the multipoint client.
            return itemHit.IsDescendantOf(el) || itemHit == el;
        }

        private void HandleContactMove(int ID, Point pt, Size sz, int angle)
        {
            PointerType prType = PointerType.PT_NOTARGET;

            // If there is already a MultiTouchClient Handler for this Gesture, or the Handler has already
            // acquired rights to the UIElement under this multipoint gesture, then track the movement inside of it.
            if (PointerMap[ID].HandledBy != null)
            {
                Point pf = myParent.TranslatePoint(pt, PointerMap[ID].HandledBy.GetRelatedUIElement());
                // The client is told whether the contact is still over its element or a
                // descendant.
                prType = PointerMap[ID].HandledBy.OnPointerMove(ID, pf, PointStillInControl(PointerMap[ID].HandledBy.GetRelatedUIElement(), pt));

            }
            else// If no handler is associated with this pointer
            {
                UIElement itemHit = CheckForHitOnContextMenus(myParent.PointToScreen(pt));
                if(null == itemHit)
                    itemHit = myParent.InputHitTest(pt)
                            as UIElement;

                // A pointer with no handler that slides onto a control other than myParent is
                // restarted there, unless its down was a direct click. The old entry is released
                // and a fresh PointerInfo replaces it under the same id. ContactUp and ContactDown
                // are not raised for this.
                if (null != itemHit && myParent != itemHit && !PointerMap[ID].bClickedDirectly)
                {
                    HandleContactUp(ID, pt, sz, angle);
                    HandleContactDown(ID, pt, sz, angle);

                }
            }
            // ID must already be in PointerMap or this throws. After a restart this moves the
            // entry HandleContactDown just created.
            PointerMap[ID].Move(pt, sz, angle, prType);
        }

        private void HandleContactUp(int ID, Point pt, Size sz, int angle)
        {
            // Only hides the marker and tells the client. Removing the entry from PointerMap is
            // the caller's job.
            PointerMap[ID].HideAdorner();

            // If there is already a MultiTouchClient Handler for this Gesture, or the Handler has already
            // acquired rights to the UIElement under this multipoint gesture, then track the movement inside of it.
            if (PointerMap[ID].HandledBy != null)
            {
                Point pf = myParent.TranslatePoint(pt, PointerMap[ID].HandledBy.GetRelatedUIElement());
                PointerMap[ID].HandledBy.OnPointerUp(ID, pf, PointStillInControl(PointerMap[ID].HandledBy.GetRelatedUIElement(), pt));
            }
        }
        #endregion
        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Static, so it works through the static Quavedex whenever the registered SDK message
            // arrives.
            if (msg == m_quavedex_message_G)
            {
                Quavedex.QUAVEDEXProcessData();
            }

            // handled is left false, so other hooks still see the message.
            return IntPtr.Zero;
        }
    }
}
