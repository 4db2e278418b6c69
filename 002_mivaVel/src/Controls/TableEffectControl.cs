/*
 * Shows queued instruction and compliment messages on all four edges of a panel, holds each one
 * for a while, then fades it out, optionally with a sound or spoken text. The Play methods build a
 * TableEffect and enqueue it, and start it at once only when the queue was empty, so the effect at
 * the head stays queued while it shows. PlayEffect sets the text, font and background, then
 * decides when the shared fade storyboard begins: after a delay based on text length, after speech
 * ends, or after the sound's length. The storyboard's Completed handler dequeues the head and
 * raises TableEffectCompleted. It then either starts the next effect or, once the queue is empty,
 * raises AllTableEffectsCompleted, while m_bIsPlayingEffect lets timer and media callbacks skip
 * starting a fade that has already begun.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Media.TextFormatting;
using System.Windows.Threading;

using mivaVel.Extensions;
using mivaVel.Resources;
using mivaVel.Table;
using mivaVel.TextToSpeech;

namespace mivaVel.Controls
{
	/// <summary>
	/// Effect controller for the table interface. Will manage transistions
	/// between various effects.
	/// </summary>
	public class TableEffectControl : UserControl
	{
       #region Constants
        /// <summary>
        /// Length of the opacity fade in milliseconds; it runs after each effect's hold delay, so
        /// an effect stays on screen for that delay plus 2 s.
        /// </summary>
        private const double FadeOutDuration = 2000;
        /// <summary>
        /// Values compared with AudioMode: kNone turns compliment speech off, kSpeak makes
        /// instructions spoken before they fade, and kSpeak is also the mode passed when a
        /// compliment is spoken.
        /// </summary>
        private const string kNone = "none";
        private const string kSpeak = "speak";
        private const string kSpell = "spell";
        private const string kFile = "file";
        #endregion
        
		#region Public Events
        /// <summary>
        /// Raised from the storyboard Completed handler once per finished effect, after it has left
        /// the queue, with that effect in the event args.
        /// </summary>
        public event TableEffectEventHandler TableEffectCompleted;
        /// <summary>
        /// Raised when the last queued effect finishes, carrying that effect;
        /// PlayCompliment(Action) may clear it and attach a one-shot wrapper.
        /// </summary>
        public event TableEffectEventHandler AllTableEffectsCompleted;
        #endregion
        
        #region Accessors
        /// <summary>
        /// Read by PlayEffect for every effect: null or "none" skips compliment speech, "speak"
        /// routes instructions through the speech handler, and the value is handed on to
        /// HandleAudio.
        /// </summary>
        public string AudioMode
        {
            get { return m_audioMode; }
            set { m_audioMode = value; }
        }
        /// <summary>
        /// PlayEffect overwrites this with each effect's text, and the delayed speech tick reads it
        /// when it fires, so a value set from outside lasts only until the next effect starts.
        /// </summary>
        public string AudioContent
        {
			get { return m_audioContent; }
			set { m_audioContent = value; }
		}
		#endregion

		#region Private Fields

        /// <summary>
        /// Panel whose Opacity the fade animates; its four text blocks, docked one per edge, all
        /// show the same text.
        /// </summary>
        private EdgeDockPanel m_effectPanel = new EdgeDockPanel();
        private TextBlock m_leftTextBlock = new TextBlock();
        private TextBlock m_bottomTextBlock = new TextBlock();
        private TextBlock m_rightTextBlock = new TextBlock();
        private TextBlock m_topTextBlock = new TextBlock();
        /// <summary>
        /// One storyboard is shared by every effect; each PlayEffect path sets its BeginTime to
        /// choose how long the text holds before the fade.
        /// </summary>
        private Storyboard m_effectStoryBoard = new Storyboard();
        private DoubleAnimation m_fadeOutAnimation = new DoubleAnimation();
        /// <summary>
        /// The head of the queue is the effect now showing; it is removed only when its fade
        /// completes, which is why the Play methods start playback only when Count becomes 1.
        /// </summary>
        private Queue<TableEffect> m_effectQueue = new Queue<TableEffect>();    
        /// <summary>
        /// Set once a fade has been begun for the current effect; timer and media callbacks check
        /// it so the storyboard is begun once, and the Completed handler clears it before the next
        /// effect.
        /// </summary>
        private bool m_bIsPlayingEffect = false;
        private TextToSpeechHandler m_SpeechHandler;
        private string m_audioMode;
        private string m_audioContent;

        #endregion Private Fields


		#region Constructors

        /// <summary>
        /// Initializes a new instance of the TableEffectControl class.
        /// </summary>
        public TableEffectControl()
        {
            //localize screen positions....
            m_leftTextBlock.FontSize = 35;
            m_bottomTextBlock.FontSize = 35;
            m_rightTextBlock.FontSize = 35;
            m_topTextBlock.FontSize = 35;
            m_leftTextBlock.Padding = new Thickness(0, 0, 0, 5);
            m_topTextBlock.Padding = new Thickness(0, 0, 0, 5);
            m_rightTextBlock.Padding = new Thickness(0, 0, 0, 5);
            m_bottomTextBlock.Padding = new Thickness(0, 0, 0, 5);

            // For any UI language other than English the text shrinks to 65 percent (35 becomes
            // 22.75) and gets 15 instead of 5 of bottom padding.
            if (System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName != "en")
            {
                m_leftTextBlock.FontSize = m_leftTextBlock.FontSize * 0.65;
                m_bottomTextBlock.FontSize = m_bottomTextBlock.FontSize * 0.65;
                m_rightTextBlock.FontSize = m_rightTextBlock.FontSize * 0.65;
                m_topTextBlock.FontSize = m_topTextBlock.FontSize * 0.65;
                m_leftTextBlock.Padding = new Thickness(0, 0, 0, 15);
                m_bottomTextBlock.Padding = new Thickness(0, 0, 0, 15);
                m_rightTextBlock.Padding = new Thickness(0, 0, 0, 15);
                m_topTextBlock.Padding = new Thickness(0, 0, 0, 15);
            }

            m_effectPanel.Children.Add( m_leftTextBlock );
            m_effectPanel.Children.Add( m_bottomTextBlock );
            m_effectPanel.Children.Add( m_rightTextBlock );
            m_effectPanel.Children.Add( m_topTextBlock );

            // Attached values telling the EdgeDockPanel which edge each block sits on.
            EdgeDockPanel.SetEdgeDock(m_leftTextBlock, EdgeDock.LeftEdge);
            EdgeDockPanel.SetEdgeDock(m_bottomTextBlock, EdgeDock.BottomEdge);
            EdgeDockPanel.SetEdgeDock(m_rightTextBlock, EdgeDock.RightEdge);
            EdgeDockPanel.SetEdgeDock(m_topTextBlock, EdgeDock.TopEdge);

            // Opacity goes from 1 to 0; PlayEffect and the Completed handler reuse From and To as
            // the shown and hidden opacity values.
            m_fadeOutAnimation.From = 1.0;
            m_fadeOutAnimation.To = 0.0;
            m_fadeOutAnimation.Duration = TimeSpan.FromMilliseconds( FadeOutDuration );
            // With Stop the animated value is released when the storyboard ends and Opacity falls
            // back to its local value, so the Completed handler sets 0 itself.
            m_fadeOutAnimation.FillBehavior = FillBehavior.Stop;
            Storyboard.SetTarget(m_fadeOutAnimation, m_effectPanel);
            Storyboard.SetTargetProperty( m_fadeOutAnimation, new PropertyPath( OpacityProperty ) );
            m_effectStoryBoard.Children.Add( m_fadeOutAnimation );
            // The queue advances only from this handler, so each effect must end with this
            // storyboard completing before the next one shows.
            m_effectStoryBoard.Completed += new EventHandler(EffectStoryBoard_Completed);

            Content = m_effectPanel;

            //set the effect control to not process events so effects can play "translucently"
            IsHitTestVisible = false;
            
            // Used both to speak compliment text directly and to speak instructions with a
            // completion callback that begins the fade.
            m_SpeechHandler = new TextToSpeechHandler();
        }

		#endregion Constructors

		#region Accessors

		/// <summary>
		/// True from the moment a fade is begun until the Completed handler moves on; false while a
		/// speech or sound-loading delay is still pending.
		/// </summary>
		public bool IsPlayingEffect
        {
            get { return m_bIsPlayingEffect; }
        }

		#endregion Accessors

		#region Public Methods

        /// <summary>
        /// Method for playing an instructional spot effect on a table.
        /// </summary>
        /// <param name="text">Text that should appear on the effect spot image.</param>
        /// <param name="sound">Sound that should be played with the spot effect.</param>
        /// <param name="image">Image that should be used for the spot effect.</param>
        public void PlayInstruction(string text, MediaElement sound, BitmapImage image)
        {
            // A null image leaves image_brush null, and PlayEffect then keeps whatever background
            // the panel already had.
            ImageBrush image_brush = null;
            if (null != image)
            {
                image_brush = new ImageBrush();
                image_brush.ImageSource = image;
            }

			TableEffect effect = 
				new TableEffect(TableEffectType.Instruction, text, sound, image_brush);
			m_effectQueue.Enqueue(effect);
			// Count is 1 only when the queue was empty before this call; otherwise the effect
			// waits until earlier ones finish and the Completed handler peeks it.
			if (1 == m_effectQueue.Count)
			{
                PlayEffect(effect);
 			}
        }

        public void PlayInstruction(string text, MediaElement sound)
        {
            // Without an image argument a random border from ResourceHelper becomes the
            // background; if that is null, no new background is set.
            BitmapImage image = ResourceHelper.GetRandomBorder();

            ImageBrush image_brush = null;
            if (null != image)
            {
                image_brush = new ImageBrush();
                image_brush.ImageSource = image;
            }

			TableEffect effect = 
				new TableEffect(TableEffectType.Instruction, text, sound, image_brush);
			m_effectQueue.Enqueue(effect);
			if (1 == m_effectQueue.Count)
			{
                PlayEffect(effect);
 			}
        }

        public void PlayInstruction(string text)
        {
            BitmapImage image = ResourceHelper.GetRandomBorder();

            ImageBrush image_brush = null;
            if (null != image)
            {
                image_brush = new ImageBrush();
                image_brush.ImageSource = image;
            }

			// No sound is passed, so PlayEffect takes the silent path whose hold time depends on
			// the text length.
			TableEffect effect = 
				new TableEffect(TableEffectType.Instruction, text, null, image_brush);
			m_effectQueue.Enqueue(effect);
			if (1 == m_effectQueue.Count)
			{
                PlayEffect(effect);
 			}
        }

        /// <summary>
        /// Method for playing a compliment spot effect on a table.
        /// </summary>
        /// <param name="text">Text that should appear on the effect spot image.</param>
        /// <param name="sound">Sound that should be played with the spot effect.</param>
        /// <param name="image">Image that should be used for the spot effect.</param>
        public void PlayCompliment(string text, MediaElement sound, BitmapImage image)
        {
            ImageBrush image_brush = null;
            if (null != image)
            {
                image_brush = new ImageBrush();
                image_brush.ImageSource = image;
            }

			TableEffect effect = 
				new TableEffect( TableEffectType.Compliment, text, sound, image_brush );
			m_effectQueue.Enqueue( effect );
			if (1 == m_effectQueue.Count)
			{
                PlayEffect(effect);
 			}
        }

        public void PlayCompliment(string text, MediaElement sound)
        {
            BitmapImage image = ResourceHelper.GetRandomBorder();

            ImageBrush image_brush = null;
            if (null != image)
            {
                image_brush = new ImageBrush();
                image_brush.ImageSource = image;
            }

			TableEffect effect = 
				new TableEffect(TableEffectType.Compliment, text, sound, image_brush );
			m_effectQueue.Enqueue( effect );
			if (1 == m_effectQueue.Count)
			{
                PlayEffect(effect);
 			}
        }

        public void PlayCompliment(string text)
        {
             // Passes a null sound to the overload above, so the compliment gets a random border
             // and the silent, text-length-timed path.
             PlayCompliment( text, null );
        }

        /// Plays a random compliment.
        public void PlayCompliment( Action callback )
        {
            BitmapImage image = ResourceHelper.GetRandomBorder();

            ImageBrush image_brush = null;
            if (null != image)
            {
                image_brush = new ImageBrush();
                image_brush.ImageSource = image;
            }

            // The display text comes from the sound's Tag; if the sound or its Tag is null, or the
            // Tag gives an empty string, the fixed fallback in Webdings is used.
            MediaElement sound = ResourceHelper.GetRandomCompliment();
            string compliment_text = "";
            FontFamily compliment_font = new FontFamily("Comic Sans MS");

            if ((null != sound) && (null != sound.Tag))
            {
                compliment_text = sound.Tag.ToString();
            }
            if ((null == compliment_text) || (compliment_text == ""))
            {
                // Hacky but just means that we need to setup alternate text
                // so something displays.
                compliment_text = "% % % % %";
                // PlayEffect checks this font name and does not speak the fallback text.
                compliment_font = new FontFamily("Webdings");
            }
            
            TableEffect effect = 
                new TableEffect(TableEffectType.Compliment, compliment_text, sound, image_brush );
                // Font is set after construction; PlayEffect reads it both for the text blocks and
                // for the Webdings check.
                effect.Font = compliment_font;
            // When nothing is queued, every handler on AllTableEffectsCompleted is dropped,
            // including ones added by other code, so the next drain fires only handlers attached
            // from here on.
            if (0 == m_effectQueue.Count) AllTableEffectsCompleted = null;
            
            if( callback != null ) {
                // The wrapper drops the event arguments, because the callback takes none, and
                // removes itself so that a later drain does not run the callback again.
                TableEffectEventHandler callbackWrapper = null;
                callbackWrapper = (s, e) => { AllTableEffectsCompleted -= callbackWrapper; callback(); };
                AllTableEffectsCompleted += callbackWrapper;
            }
            
            
            // The callback fires when the whole queue drains, which includes any effects enqueued
            // after this one before it empties.
            m_effectQueue.Enqueue( effect );
			if (1 == m_effectQueue.Count)
			{
                PlayEffect(effect);
 			}
        }

		#endregion Public Methods

		#region Private Methods

        private void EffectStoryBoard_Completed(object sender, EventArgs e)
        {
            // Keeps the panel hidden after the released animation would otherwise restore opacity
            // 1.
            m_effectPanel.Opacity = (double)m_fadeOutAnimation.To;

            if (m_effectQueue.Count > 0)
            {
                TableEffect effect = m_effectQueue.Dequeue();
                // The finished effect is already out of the queue when subscribers see it.
                if (null != TableEffectCompleted)
                {
                    TableEffectCompleted(this, new TableEffectEventArgs(effect));
                }

                if (m_effectQueue.Count > 0)
                {
                    // Play the next effect, whose fade has not been started yet...
                    m_bIsPlayingEffect = false;
                    PlayEffect(m_effectQueue.Peek());
                }
                else
                {
                    // Only when the queue empties does the control stop taking hit tests, after
                    // each effect made it hit-testable.
                    this.IsHitTestVisible = false;
                    m_bIsPlayingEffect = false;
                    if (null != AllTableEffectsCompleted)
                    {
                        // Passes the effect just removed, which is the last one shown.
                        AllTableEffectsCompleted(this, new TableEffectEventArgs(effect));
                    }
               }
            }
        }

        /// <summary>
        /// Shows an effect and picks when its fade starts, on one of three paths: no sound or a
        /// sound with no parent, a sound whose media has not loaded yet, or a loaded sound.
        /// </summary>
        private void PlayEffect(TableEffect effect)
        {
            // Do some audio manipulation...
            m_audioContent = effect.Text;

            // Compliments are spoken at once when an audio mode other than none is set; this runs
            // alongside the visual path below, not instead of it.
            if (null != m_audioMode && kNone != m_audioMode)
            {
            	if (TableEffectType.Compliment == effect.Type)
                {
                    // Play the text-to-speech if we're dealing with a Compliment...
                    if( effect.Font.Source != "Webdings" )
                        m_SpeechHandler.HandleAudio(this, true, kSpeak, m_audioContent, null);
				}
			}
            
            // First path: there is no sound, or the sound element has no parent, so timing comes
            // from text or speech.
            if( null == effect.Sound || null == effect.Sound.Parent )
            {
                // Made hit-testable while an effect shows; set back to false only when the queue
                // empties.
                this.IsHitTestVisible = true;

                // a sound isn't being used
                m_effectPanel.Opacity = (double)m_fadeOutAnimation.From;
                
                // A null Background leaves the previous effect's brush on the panel.
                if( null != effect.Background )
                    m_effectPanel.Background = effect.Background;

                if (null != effect.Text)
                {
                    // A null Font likewise leaves the previous font on all four blocks.
                    if (null != effect.Font)
                    {
                        m_leftTextBlock.FontFamily = effect.Font;
                        m_bottomTextBlock.FontFamily = effect.Font;
                        m_rightTextBlock.FontFamily = effect.Font;
                        m_topTextBlock.FontFamily = effect.Font;
                    }

                    m_leftTextBlock.Text = effect.Text;
                    m_bottomTextBlock.Text = effect.Text;
                    m_rightTextBlock.Text = effect.Text;
                    m_topTextBlock.Text = effect.Text;

                    // Spoken instructions hold the text until speech ends instead of using the
                    // length-based delay, but only when the speech handler is enabled.
                    if (kSpeak == m_audioMode &&
                        TableEffectType.Instruction == effect.Type)
                    {
                        if (m_SpeechHandler.IsEnabled)
                        {
                            // Pre-set the opacity and background
                            m_effectPanel.Opacity = (double)m_fadeOutAnimation.From;
                            if (null != effect.Background)
                                m_effectPanel.Background = effect.Background;

                            // Set a timer
                            DispatcherTimer speechDelayTimer = new DispatcherTimer();
                            // A one-second pause before speaking; the tick stops its own timer so
                            // it fires once.
                            speechDelayTimer.Interval = TimeSpan.FromMilliseconds(1000);
                            speechDelayTimer.Tick += delegate(object sender, EventArgs e)
                            {
                                speechDelayTimer.Stop();
                                // Speech is not started if a fade has already begun for this
                                // control in the meantime.
                                if (!m_bIsPlayingEffect)
                                {
                                    if (null != m_audioContent)
                                    {
                                       // Start the audio and hold the delayed start...
                                        m_SpeechHandler.HandleAudio(this, true,
                                                                m_audioMode, m_audioContent,
                                                                new EventHandler
                                                                    <
                                                                        System.Speech.Synthesis.SpeakCompletedEventArgs
                                                                        >
                                                                    (m_SpeechHandler_SpeechCompleted));
                                    }
                                 }
                            };
                            // The method returns without beginning the storyboard;
                            // m_SpeechHandler_SpeechCompleted begins it with no delay, and the
                            // flag stays false until then.
                            speechDelayTimer.Start();

                            // Done...
                            return;
                        }
                    }

                    // 10 letters = .5 sec...
                    string[] words = effect.Text.Split(' ');
                    // For "Good job", Split gives 2 words and Length is 8, so letters = 8 - 2/2 =
                    // 7 and BeginTime = 1000 * (2 + 0.35) = 2350 ms; the integer division means 3
                    // words also subtract just 1.
                    int letters = effect.Text.Length - words.Length / 2;
                    m_effectStoryBoard.BeginTime = TimeSpan.FromMilliseconds(1000 * (words.Length + letters * 0.05));
                }

                m_effectStoryBoard.Begin();

                // Set after Begin so later timer or media callbacks for this effect skip starting
                // the fade again.
                m_bIsPlayingEffect = true;
            }
            else if( Duration.Automatic == effect.Sound.NaturalDuration ||
                     TimeSpan.Zero == effect.Sound.NaturalDuration )
            {
                // the sound hasn't been loaded yet, wait until it has to start audio and visuals...
                this.IsHitTestVisible = true;

                // Second path: the media is not opened yet (NaturalDuration is Automatic or zero),
                // so the text shows now while the audio loads.
                m_effectPanel.Opacity = (double)m_fadeOutAnimation.From;
                if( null != effect.Background )
                    m_effectPanel.Background = effect.Background;

                if (null != effect.Text)
                {
                    if (null != effect.Font)
                    {
                        m_leftTextBlock.FontFamily = effect.Font;
                        m_bottomTextBlock.FontFamily = effect.Font;
                        m_rightTextBlock.FontFamily = effect.Font;
                        m_topTextBlock.FontFamily = effect.Font;
                    }

                    m_leftTextBlock.Text = effect.Text;
                    m_bottomTextBlock.Text = effect.Text;
                    m_rightTextBlock.Text = effect.Text;
                    m_topTextBlock.Text = effect.Text;
                }


                // Set a timer to begin audio...
                DispatcherTimer soundLoadingTimer = new DispatcherTimer();
                // Fallback: if the media neither opens nor fails within 5 s, the fade starts with
                // no further hold.
                soundLoadingTimer.Interval = TimeSpan.FromMilliseconds(5000);
                soundLoadingTimer.Tick += delegate( object sender, EventArgs e )
                    {
                        soundLoadingTimer.Stop();
                        if (!m_bIsPlayingEffect)
                            {
                                m_bIsPlayingEffect = true;
                                m_effectStoryBoard.BeginTime = TimeSpan.Zero;
                                m_effectStoryBoard.Begin( );
                                    
                            }
                 
                    };

                soundLoadingTimer.Start();

                // Set up the sound...
                effect.Sound.SetManualPlayback(true);
                effect.Sound.Position = TimeSpan.Zero;
                // When the media opens, the fallback timer is cancelled, the sound plays and the
                // fade waits one sound length; a 1.5 s clip holds the text 1.5 s, then fades over
                // 2 s.
                effect.Sound.MediaOpened += delegate(object sender, RoutedEventArgs e)
                {
                    soundLoadingTimer.Stop();
                    effect.Sound.Play();
                    
                    if (!m_bIsPlayingEffect)
                    {
                     m_effectStoryBoard.BeginTime = effect.Sound.NaturalDuration.TimeSpan;
                     m_effectStoryBoard.Begin();
                     m_bIsPlayingEffect = true;
                    }
                };

                // On a media failure the fade begins at once, unless the timer or the opened
                // handler already began it.
                effect.Sound.MediaFailed += delegate(object sender,
                                                     ExceptionRoutedEventArgs e)
                {
                    if (!m_bIsPlayingEffect)
                    {
                        soundLoadingTimer.Stop();
                        m_effectStoryBoard.BeginTime = TimeSpan.Zero;
                        m_effectStoryBoard.Begin();
                        m_bIsPlayingEffect = true;
                    }
                };

                // Handlers are attached before Play so they are in place when the media opens or
                // fails.
                effect.Sound.Play();
            }
            else
            {
                this.IsHitTestVisible = true;

                // Third path: the sound is already loaded, so its length is known now.
                m_effectPanel.Opacity = (double)m_fadeOutAnimation.From;
                if( null != effect.Background )
                    m_effectPanel.Background = effect.Background;

                if (null != effect.Text)
                {
                    if (null != effect.Font)
                    {
                        m_leftTextBlock.FontFamily = effect.Font;
                        m_bottomTextBlock.FontFamily = effect.Font;
                        m_rightTextBlock.FontFamily = effect.Font;
                        m_topTextBlock.FontFamily = effect.Font;
                    }

                    m_leftTextBlock.Text = effect.Text;
                    m_bottomTextBlock.Text = effect.Text;
                    m_rightTextBlock.Text = effect.Text;
                    m_topTextBlock.Text = effect.Text;
                }

                effect.Sound.SetManualPlayback(true);
                effect.Sound.Position = TimeSpan.Zero;
                effect.Sound.Play();
                // The fade waits exactly the sound's NaturalDuration, so the text starts fading as
                // the sound ends.
                m_effectStoryBoard.BeginTime = effect.Sound.NaturalDuration.TimeSpan;
                m_effectStoryBoard.Begin();

                m_bIsPlayingEffect = true;
               
            }
        }

        /// <summary>
        /// Callback passed to HandleAudio for spoken instructions; it begins the fade with no delay
        /// and marks the effect as playing.
        /// </summary>
        private void m_SpeechHandler_SpeechCompleted(object sender, EventArgs e)
        {
            // Start the effect
            m_effectStoryBoard.BeginTime = TimeSpan.Zero;
            m_effectStoryBoard.Begin();
            m_bIsPlayingEffect = true;
        }

        #endregion Private Methods
	}
}
