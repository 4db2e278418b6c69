/*
 * Shows a praise caption in four text blocks over a bordered background image, fading the control
 * in and out around a randomly picked audio clip. Play picks an .mp3 from the compliments folder
 * and maps its file name to a border image, a text color and a caption. It then starts an 800 ms
 * opacity fade-in and starts the clip. When the clip ends, MediaEnded starts a fade-out whose
 * completion hides the control, closes the player, clears the playing flag and raises Completed. A
 * one-shot timer sized by the caption's word count can drive the fade-out instead when no audio is
 * flagged, and it hands back to the UI thread through the Dispatcher.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Threading;
using System.Windows.Threading;

namespace mivaVel.Legacy
{
    /// <summary>
    /// Interaction logic for VisualEffect.xaml
    /// </summary>
    public partial class VisualEffect : UserControl
    {
        /// <summary>
        /// Parameterless delegate type, so BeginDecay can be handed to Dispatcher.BeginInvoke.
        /// </summary>
        private delegate void VoidDelegate();

        #region Constants
        /// <summary>
        /// Opacity the fade-in ends at. FadeIn_Completed writes it as the local value because the
        /// animation does not keep its end value.
        /// </summary>
        private const double m_FinalOpacity = 1.0;
        /// <summary>
        /// Length of each fade in either direction. With the ratios set in DefaultAnimation, it
        /// splits into 80 ms of speeding up and 720 ms of slowing down.
        /// </summary>
        private const int m_AnimationDurationMs = 800;
        #endregion // Constants

        #region Private Data Members
        /// <summary>
        /// Re-entry guard. Play sets it, and it is cleared only in FadeOut_Completed or in Play's
        /// catch, so a Play call made while a run is going does nothing.
        /// </summary>
        private bool m_fPlaying = false;
        /// <summary>
        /// Holds the top, left, right and bottom blocks, filled in Initialize. Text, TextBackground
        /// and TextForeground write to all four and read back from index 0.
        /// </summary>
        private TextBlock[] m_EffectTextBlocks;
        private string m_EffectText;
        /// <summary>
        /// One player per control, reused for every Play. Its MediaEnded handler is attached once
        /// in Initialize.
        /// </summary>
        private System.Windows.Media.MediaPlayer m_MediaPlayer;
        /// <summary>
        /// When set, FadeIn_Completed calls Play on the player and FadeOut_Completed closes it.
        /// Play sets it on each run.
        /// </summary>
        private bool m_fHasAudioInstructions;
        /// <summary>
        /// When set, the end of the clip starts the fade-out. Without audio, this flag instead arms
        /// the word-count timer.
        /// </summary>
        private bool m_fHasVisualInstructions;
        /// <summary>
        /// One-shot timer for the text-only path. FadeIn_Completed replaces it, and DispatchFadeOut
        /// disposes it once it fires.
        /// </summary>
        private Timer m_Timer;
        private ImageSource m_BackgroundImage;
        #endregion //Private Data Members

        #region Event Handlers
        /// <summary>
        /// Raised once per finished run in one of two forms. FadeOut_Completed passes this as
        /// sender with null args, and Play's catch passes a null sender with fresh args, so
        /// handlers must cope with both.
        /// </summary>
        public event RoutedEventHandler Completed;
        #endregion

        /// <summary>
        /// The given text fills all four blocks. The control is made visible right away, overriding
        /// the Hidden that Initialize sets.
        /// </summary>
        public VisualEffect(string instructions)
        {
            this.InitializeComponent();

            // Must follow InitializeComponent, since the txt fields it gathers are created when
            // the XAML loads.
            Initialize();

            Text = instructions;
            this.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Stays hidden until Play's fade-in makes it visible.
        /// </summary>
        public VisualEffect()
        {
            this.InitializeComponent();
            Initialize();
        }

        /// <summary>
        /// Initializes the visual display item.
        /// </summary>
        private void Initialize()
        {
            // Default caption, which the setter and Play replace.
            m_EffectText = "Visual Effect";

            // Initialize a collection of each of the text blocks displayed
            m_EffectTextBlocks = new System.Windows.Controls.TextBlock[4];
            m_EffectTextBlocks[0] = this.txtTop;
            m_EffectTextBlocks[1] = this.txtLeft;
            m_EffectTextBlocks[2] = this.txtRight;
            m_EffectTextBlocks[3] = this.txtBottom;

            // Starts hidden; FadeIn or the instructions constructor makes it visible.
            this.Visibility = System.Windows.Visibility.Hidden;

            m_MediaPlayer = new System.Windows.Media.MediaPlayer();
            // Attached once here, so every clip played by this player reports its end to the same
            // handler.
            m_MediaPlayer.MediaEnded += new EventHandler(InstructionAudioCompleted);
        }

        /// <summary>
        /// Sets the text for each text block.
        /// </summary>
        public string Text
        {
            get
            {
                return m_EffectText;
            }
            set
            {
                m_EffectText = value;
                // The same string goes to every block, so each side shows the same caption.
                foreach (TextBlock txtBlock in m_EffectTextBlocks)
                {
                    txtBlock.Text = m_EffectText;                    
                }
            }
        }

        /// <summary>
        /// Change the textblock background color
        /// </summary>
        public Color TextBackground
        {
            get
            {
                // Reads only the top block, since all four are set together. Without a prior
                // SolidColorBrush background, brush is null here and reads as transparent.
                SolidColorBrush brush = m_EffectTextBlocks[0].Background as SolidColorBrush;
                return brush == null ? Colors.Transparent : brush.Color;
            }
            set
            {
                foreach (TextBlock txtBlock in m_EffectTextBlocks)
                {
                    // Each block gets its own new brush of the same color.
                    txtBlock.Background = new SolidColorBrush(value);
                }
            }
        }

        /// <summary>
        /// Change the control background image
        /// </summary>
        public ImageSource ImageBackground
        {
            get
            {
                return m_BackgroundImage;
            }
            set
            {
                m_BackgroundImage = value;
                // Wraps the image in an ImageBrush and sets it as the control's own Background, so
                // the getter returns the source while the control shows the brush.
                this.Background = new ImageBrush(m_BackgroundImage);                
            }
        }

        

        /// <summary>
        /// Change the textblock foreground color
        /// </summary>
        public Color TextForeground
        {
            get
            {
                // Reads only the top block, since the setter writes the same color to all four.
                SolidColorBrush brush = m_EffectTextBlocks[0].Foreground as SolidColorBrush;
                return brush.Color;
            }
            set
            {
                foreach (TextBlock txtBlock in m_EffectTextBlocks)
                {
                    txtBlock.Foreground = new SolidColorBrush(value);
                }
            }
        }

        
        /// <summary>
        /// Play the visual display item.
        /// A visual display item shows a randomly chosen praise message
        /// along with its matching audio clip.
        /// </summary>
        public void Play()
        {
            try
            {
                // A call made while a run is in progress skips everything, including the catch's
                // Completed event.
                if (!m_fPlaying)
                {
                    // Start playback
                    m_fPlaying = true;

                    // Pick a random compliment clip
                    string[] files = Directory.GetFiles(DorreLin.SharedResourcesDirectory + "Complements\\");
                    // Random index into files. If the folder holds no files, indexing files below
                    // throws, which lands in the catch and ends the run at once.
                    int choice = Table.TableManager.Random.Next(0, files.Length);

                    // Stop and Close release the previous clip before the next one is opened on
                    // the same player.
                    m_MediaPlayer.Stop();
                    m_MediaPlayer.Close();
                    m_MediaPlayer.Open(new Uri(files[choice]));

                    // Strip whole directory and/or file extension from file path
                    int startFilename = files[choice].LastIndexOf('\\') + 1;
                    int endFilename = files[choice].IndexOf(".mp3");
                    // Each known clip name picks a border image, a text color and a caption. Names
                    // sharing a caption share a case, and any unmatched name falls to the default
                    // "Brilliant!" on the green border.
                    switch (files[choice].Substring(startFilename, endFilename - startFilename))
                    {
                        case "A man says alright_Nightingale Music Productions":
                            ImageBackground = new BitmapImage(new Uri(DorreLin.SharedResourcesDirectory + "Resources\\Pictures\\green2_border.png"));
                            this.TextForeground = System.Windows.Media.Colors.White;
                            this.Text = "All Right!";
                            break;
                        case "A woman says insanely well done -excited- _Nightingale Music Productions_13635":
                            ImageBackground = new BitmapImage(new Uri(DorreLin.SharedResourcesDirectory + "Resources\\Pictures\\orange_border.png"));
                            this.TextForeground = System.Windows.Media.Colors.White;
                            this.Text = "Well Done!";
                            break;
                        case "Girl says alright_Nightingale Music Productions_13127":
                            ImageBackground = new BitmapImage(new Uri(DorreLin.SharedResourcesDirectory + "Resources\\Pictures\\crimson_border.png"));
                            this.TextForeground = System.Windows.Media.Colors.Black;
                            this.Text = "All Right!";
                            break;
                        case "Girl says awesome_BLASTWAVEFX_25285":
                        case "Seven year old boy says awesome_BLASTWAVEFX_04280":
                        case "Young woman says awesome_BLASTWAVEFX_04108":
                            ImageBackground = new BitmapImage(new Uri(DorreLin.SharedResourcesDirectory + "Resources\\Pictures\\violet_border.png"));
                            this.TextForeground = System.Windows.Media.Colors.White;
                            this.Text = "Awesome!";
                            break;
                        case "Girl says nice_BLASTWAVEFX_25362":
                        case "Young woman says nice_BLASTWAVEFX_04238":
                            ImageBackground = new BitmapImage(new Uri(DorreLin.SharedResourcesDirectory + "Resources\\Pictures\\seafoam_border.png"));
                            this.TextForeground = System.Windows.Media.Colors.Black;
                            this.Text = "Nice!";
                            break;
                        case "HUMAN ELEMENT MALE EXCITED LETS GO 01":
                            ImageBackground = new BitmapImage(new Uri(DorreLin.SharedResourcesDirectory + "Resources\\Pictures\\sandybrown_border.png"));
                            this.TextForeground = System.Windows.Media.Colors.White;
                            this.Text = "Let's Go!";
                            break;
                        case "HUMAN VOICE CLIP MALE HOORAY EXCITED 01":
                        case "Young woman says hooray_BLASTWAVEFX_13802":
                            ImageBackground = new BitmapImage(new Uri(DorreLin.SharedResourcesDirectory + "Resources\\Pictures\\yellow_border.png"));
                            this.TextForeground = System.Windows.Media.Colors.Blue;
                            this.Text = "Hooray!";
                            break;
                        case "HUMAN VOICE CLIP MALE YIPPIE EXCITED 01":
                            ImageBackground = new BitmapImage(new Uri(DorreLin.SharedResourcesDirectory + "Resources\\Pictures\\lightblue_border.png"));
                            this.TextForeground = System.Windows.Media.Colors.Black;
                            this.Text = "Yippie!";
                            break;
                        case "HUMAN VOICE CLIPS EXCLAMATIONS MALE COOL 01":
                        case "Male pre schooler says cool_BLASTWAVEFX_13360":
                            ImageBackground = new BitmapImage(new Uri(DorreLin.SharedResourcesDirectory + "Resources\\Pictures\\blue_border.png"));
                            this.TextForeground = System.Windows.Media.Colors.White;
                            this.Text = "Cool!";
                            break;
                        case "HUMAN VOICE CLIPS MALE YOUNG BOY TEN EXCLAMATIONS YES EXCITED 01":
                        case "HUMAN VOICE CROWD SCREAM YES 01":
                        case "Studio crowd scream yes multiple loud celebration clap cheer_BLASTWAVEFX_25150":
                            ImageBackground = new BitmapImage(new Uri(DorreLin.SharedResourcesDirectory + "Resources\\Pictures\\goldenrod_border.png"));
                            this.TextForeground = System.Windows.Media.Colors.Black;
                            this.Text = "Yes!";
                            break;
                        case "HUMANS VOICE BOY 7 SUPER GENIUS 01":
                            ImageBackground = new BitmapImage(new Uri(DorreLin.SharedResourcesDirectory + "Resources\\Pictures\\green_border.png"));
                            this.TextForeground = System.Windows.Media.Colors.White;
                            this.Text = "Super Genius!";
                            break;
                        case "Amazing":
                            ImageBackground = new BitmapImage(new Uri(DorreLin.SharedResourcesDirectory + "Resources\\Pictures\\turquoise_border.png"));
                            this.TextForeground = System.Windows.Media.Colors.Black;
                            this.Text = "Amazing!";
                            break;
                        case "GreatJob":
                            ImageBackground = new BitmapImage(new Uri(DorreLin.SharedResourcesDirectory + "Resources\\Pictures\\lightgreen_border.png"));
                            this.TextForeground = System.Windows.Media.Colors.Black;
                            this.Text = "Great Job!";
                            break;
                        case "Outstanding":
                            ImageBackground = new BitmapImage(new Uri(DorreLin.SharedResourcesDirectory + "Resources\\Pictures\\violet_border.png"));
                            this.TextForeground = System.Windows.Media.Colors.White;
                            this.Text = "Outstanding!";
                            break;
                        case "SmartAnswer":
                            ImageBackground = new BitmapImage(new Uri(DorreLin.SharedResourcesDirectory + "Resources\\Pictures\\yellow_border.png"));
                            this.TextForeground = System.Windows.Media.Colors.Black;
                            this.Text = "Smart Answer!";
                            break;
                        case "Fantastic":
                            ImageBackground = new BitmapImage(new Uri(DorreLin.SharedResourcesDirectory + "Resources\\Pictures\\green_border.png"));
                            this.TextForeground = System.Windows.Media.Colors.White;
                            this.Text = "Fantastic!";
                            break;
                        case "Marvelous":
                            ImageBackground = new BitmapImage(new Uri(DorreLin.SharedResourcesDirectory + "Resources\\Pictures\\turquoise_border.png"));
                            this.TextForeground = System.Windows.Media.Colors.Black;
                            this.Text = "Marvelous!";
                            break;
                        case "Spectacular":
                            ImageBackground = new BitmapImage(new Uri(DorreLin.SharedResourcesDirectory + "Resources\\Pictures\\lightgreen_border.png"));
                            this.TextForeground = System.Windows.Media.Colors.Black;
                            this.Text = "Spectacular!";
                            break;
                        case "Terrific":
                            ImageBackground = new BitmapImage(new Uri(DorreLin.SharedResourcesDirectory + "Resources\\Pictures\\violet_border.png"));
                            this.TextForeground = System.Windows.Media.Colors.White;
                            this.Text = "Terrific!";
                            break;
                        case "Wonderful":
                            ImageBackground = new BitmapImage(new Uri(DorreLin.SharedResourcesDirectory + "Resources\\Pictures\\yellow_border.png"));
                            this.TextForeground = System.Windows.Media.Colors.Black;
                            this.Text = "Wonderful!";
                            break;
                        default:
                            ImageBackground = new BitmapImage(new Uri(DorreLin.SharedResourcesDirectory + "Resources\\Pictures\\green_border.png"));
                            this.TextForeground = System.Windows.Media.Colors.White;
                            this.Text = "Brilliant!";
                            break;
                    }

                    // Both flags are set here, so the clip's end drives the fade-out and the
                    // word-count timer in FadeIn_Completed is not armed.
                    m_fHasAudioInstructions = true;
                    m_fHasVisualInstructions = true;

                    // Prepare display for playback

                    this.FadeIn();

                    // Play audio feedback

                    m_MediaPlayer.Play();
                }
            }
            catch (Exception)
            {
                // Clearing the flag lets a later Play try again. Completed still fires, so a
                // caller waiting on the effect is not left waiting.
                m_fPlaying = false;
                if (null != Completed) Completed(null, new RoutedEventArgs());
            }
        }


        /// <summary>
        /// Audio playback is complete.
        /// </summary>
        private void InstructionAudioCompleted(object sender, EventArgs e)
        {
            // Runs when the player raises MediaEnded. Fading out only when the visual flag is set;
            // FadeOut_Completed then finishes the run.
            if (m_fHasVisualInstructions)
            {
                this.FadeOut();
            }
        }

        #region Visual Playback

        /// <summary>
        /// Fade the display element to view.
        /// </summary>
        private void FadeIn()
        {
            // Made visible before the animation starts; the animation itself starts from opacity
            // 0, so there is no flash at full strength.
            this.Visibility = System.Windows.Visibility.Visible;

            // Animate Opacity
            DoubleAnimation animation = DefaultAnimation(0.0, m_FinalOpacity);
            // The Completed handler hands control to FadeIn_Completed, which either restarts
            // playback or arms the timer.
            animation.Completed += new EventHandler(FadeIn_Completed);
            this.BeginAnimation(UIElement.OpacityProperty, animation);
        }

        /// <summary>
        /// Fade the display element from view.
        /// </summary>
        private void FadeOut()
        {
            // Set visible again so the fade-out shows even if the control was hidden when it
            // began.
            this.Visibility = System.Windows.Visibility.Visible;
            DoubleAnimation animation = DefaultAnimation(1.0, 0.0);
            animation.Completed += new EventHandler(FadeOut_Completed);
            this.BeginAnimation(UIElement.OpacityProperty, animation);
        }

        /// <summary>
        /// When the fade out animation completes, hide the control and cleanup.
        /// </summary>
        private void FadeOut_Completed(object sender, EventArgs e)
        {
            // Switch visibility
            this.Visibility = System.Windows.Visibility.Hidden;
            // Once the animation is released, opacity would fall back to its local value. Writing
            // 0 keeps the control transparent until the next fade-in animates it from 0 again.
            this.Opacity = 0.0;

            // Closing the player frees the clip. Play opens a fresh file on the next run.
            if (m_fHasAudioInstructions)
            {
                m_MediaPlayer.Close();
            }

            // Flag that this effect no longer playing
            m_fPlaying = false;

            // Fire completed event
            if (null != Completed) Completed(this, null);
        }

        /// <summary>
        /// Transition animation is complete.
        /// </summary>
        private void FadeIn_Completed(object sender, EventArgs e)
        {
            // DefaultAnimation uses FillBehavior.Stop, so the animated 1.0 is dropped at
            // completion. Writing the local value keeps the control fully shown.
            this.Opacity = m_FinalOpacity;

            // If audio instructions are present, begin playback
            if (m_fHasAudioInstructions)
            {
                // With audio flagged, Play is called on the player again here, after the call Play
                // made as the fade began.
                m_MediaPlayer.Play();
            }
            // Otherwise add a timer based on the length of the text string
            else if (m_fHasVisualInstructions)
            {
                char[] split = { ' ' };
                string[] phraseList = m_EffectText.Split(split);
                // Two seconds per space-separated piece, so "Great Job!" gives 2 pieces and 4000
                // ms. Consecutive spaces add empty pieces that count too, and an empty caption
                // still yields one piece and 2000 ms.
                int millisecondsToWait = phraseList.Length * 2000;

                // Any earlier pending timer is disposed first, so only one fade-out is scheduled.
                if (m_Timer != null)
                {
                    m_Timer.Dispose();
                    m_Timer = null;
                }
                // A period of -1 makes the timer fire once after the delay. Its callback runs on a
                // thread-pool thread, not the UI thread.
                m_Timer = new System.Threading.Timer(DispatchFadeOut, null, millisecondsToWait, -1);
            }
        }

        /// <summary>
        /// Called on new thread to dispatch back to UI thread for decay animation.
        /// </summary>
        /// <param name="sender"></param>
        private void DispatchFadeOut(object sender)
        {
            // The timer's single tick is done, so it is released here before the fade is queued.
            if (null != m_Timer)
            {
                m_Timer.Dispose();
                m_Timer = null;
            }
            // Animations must begin on the thread that owns the control, so the fade-out is queued
            // onto the control's Dispatcher.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new VoidDelegate(this.BeginDecay));
        }

        /// <summary>
        /// Called on the UI thread to fade out.
        /// </summary>
        private void BeginDecay()
        {
            // Runs on the UI thread via the Dispatcher and starts the same fade-out the audio path
            // uses.
            FadeOut();
        }

        /// <summary>
        /// Builds the opacity animation shared by both fades. FillBehavior.Stop releases the
        /// property at the end, which is why both completed handlers write Opacity themselves. The
        /// ratios 0.1 and 0.9 sum to 1, so there is no constant-speed stretch.
        /// </summary>
        private DoubleAnimation DefaultAnimation(double StartValue, double EndValue)
        {
            // Animate Opacity
            return new DoubleAnimation()
            {
                From = StartValue,
                To = EndValue,
                Duration = TimeSpan.FromMilliseconds(m_AnimationDurationMs),
                FillBehavior = FillBehavior.Stop,
                AccelerationRatio = 0.1,
                DecelerationRatio = 0.9
            };
        }
        #endregion // Visual Playback
    }
}
