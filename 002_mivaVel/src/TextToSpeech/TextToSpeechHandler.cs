/*
 * Speaks text, spelled text or audio files for many callers at once, each caller identified by the
 * object it passes. Text and .wav prompts go to a fixed pool of SpeechSynthesizer objects handed
 * out round-robin. m_callerList maps a pool slot to the caller speaking in it, so a repeated call
 * from the same caller restarts its own slot and CancelSpeechSynth can find it. A synthesizer that
 * finishes or is cancelled is replaced by a fresh one. .mp3 files bypass the pool and play through
 * one MediaElement per caller, tracked in m_AudioCallersList and m_AudioElementsList.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using mivaVel.Table;
using mivaVel.Testing;
using mivaVel.Resources;
using System.Speech.Synthesis;

namespace mivaVel.TextToSpeech
{
    public class TextToSpeechHandler
    {

        /// <summary>
        /// Maps a pool slot index to the caller currently using that slot. Callers are matched by
        /// reference, and each slot has at most one entry.
        /// </summary>
        private Dictionary<int, object> m_callerList = null;
        private List<SpeechSynthesizer> m_SpeechSynthesizerList = null;
        private ReadOnlyCollection<InstalledVoice> m_voiceList = null;
        /// <summary>
        /// The slot the next new caller gets. It is -1 until the pool is built, then cycles from 0
        /// to NUM_SYNTHESIZERS - 1.
        /// </summary>
        private int m_synthToBeUsed = -1;
        private const int NUM_SYNTHESIZERS = 8;

        private bool m_IsEnabled;
        public bool IsEnabled
        {
            get
            {
                return m_IsEnabled;
            }
        }


        /// <summary>
        /// Callers that have an .mp3 player, kept in step with m_AudioElementsList:
        /// HandleUnsupportedAudio adds an entry to both lists, and sound_MediaEnded removes it from
        /// both.
        /// </summary>
        private List<object> m_AudioCallersList;
        private List<AudioElement> m_AudioElementsList;
        

        public TextToSpeechHandler() 
        {
            // When no voice exists, the pool and the caller lists stay null; every public method
            // tests m_IsEnabled before touching them.
            if (!CheckCorrectLocaleAvailable())
            {
                m_IsEnabled = false;
            }
            else
            {
                m_IsEnabled = true;

                m_SpeechSynthesizerList = new List<SpeechSynthesizer>();
                for (int i = 0; i < NUM_SYNTHESIZERS; i++)
                {
                    SpeechSynthesizer synth = new SpeechSynthesizer();
                    InitSynth(synth);

                    m_SpeechSynthesizerList.Add(synth);
                }

                if (m_SpeechSynthesizerList.Count > 0)
                {
                    m_synthToBeUsed = 0;
                }

                m_callerList = new Dictionary<int, object>();
                m_AudioCallersList = new List<object>();
                m_AudioElementsList = new List<AudioElement>();
            }
        }


        //Returns true if a voice was found for the locale, false otherwise
        private CultureInfo m_currentLocale;
        /// <summary>
        /// Asks a throwaway synthesizer for voices in the table locale and keeps the list in
        /// m_voiceList for InitSynth. An unknown culture name, or any other exception from the
        /// speech engine, lands in the catch and counts as no voice.
        /// </summary>
        private bool CheckCorrectLocaleAvailable()
        { 
            SpeechSynthesizer synthesizer = new SpeechSynthesizer();

            try
            {
                string locale = TableManager.TableLocale;
                
                m_voiceList = synthesizer.GetInstalledVoices(new CultureInfo(locale, false));
                if (m_voiceList.Count > 0)
                {
                    m_currentLocale = new CultureInfo(locale, false);
                    return true;
                }
            }
            catch (Exception)
            {
              // Voice not loaded for the current locale; false is returned below
            }
            finally
            {
                synthesizer.Dispose();
            }
            return false;
        }


        private void InitSynth(SpeechSynthesizer synth)
        {
            // Every synthesizer uses the first installed voice for the locale, so all slots sound
            // alike.
            synth.SelectVoice(m_voiceList[0].VoiceInfo.Name);
            // Each synthesizer frees its slot on completion through item_SpeakCompleted. This is
            // subscribed before any caller handler, so it runs first.
            synth.SpeakCompleted += new EventHandler<SpeakCompletedEventArgs>(item_SpeakCompleted);
        }


        void item_SpeakCompleted (object sender, SpeakCompletedEventArgs e)
        {
            // A synthesizer already swapped out by DoSpeak or CancelSpeechSynth is no longer in
            // the list, so the lookup gives -1 and the event is ignored.
            int index = m_SpeechSynthesizerList.IndexOf(sender as SpeechSynthesizer);
            if (index < 0 || index >= m_SpeechSynthesizerList.Count)
            {
                return;
            }

            if (m_callerList.ContainsKey(index) && m_callerList[index] != null)
            {
                m_callerList.Remove(index);
            }

            // Replacing the finished synthesizer leaves behind the caller handlers attached to it,
            // so each handler passed to DoSpeak is tied to a single prompt.
            m_SpeechSynthesizerList[index] = new SpeechSynthesizer();
            InitSynth(m_SpeechSynthesizerList[index]);
        }

        public void Speak(object sender, string text, EventHandler<SpeakCompletedEventArgs> handler)
        {
            if (m_IsEnabled)
            {
                PromptBuilder prompt = new PromptBuilder(m_currentLocale);
                prompt.AppendText(text);
                DoSpeak(sender, prompt, handler, false);
            }
        }

        public void SpeakAsync(object sender, string text, EventHandler<SpeakCompletedEventArgs> handler)
        {
            if (m_IsEnabled)
            {
                PromptBuilder prompt = new PromptBuilder(m_currentLocale);
                prompt.AppendText(text);
                DoSpeak(sender, prompt, handler, true);
            }
        }

        public void HandleAudio(Object sender, bool isAsync, string mode, string content, EventHandler<SpeakCompletedEventArgs> handler)
        {
            if (m_IsEnabled)
            {
                // Null or empty content, or a null mode, does nothing and calls no handler.
                if (null != content && "" != content && null != mode)
                {
                    PromptBuilder prompt = new PromptBuilder(m_currentLocale);
                    Milestone audioMilestone = new Milestone("Handle-Audio");

                    switch (mode)
                    {
                        case "speak":
                            prompt.AppendText(content);
                            break;
                        case "spell":
                            prompt.AppendTextWithHint(content, SayAs.SpellOut);
                            break;
                        case "file":
                            string contentDirectory = TableManager.ContentDirectory;
							// The application folder is the text of Application.Current up to its
							// last dot. For "Game.App" this gives "Game", and the file is looked
							// up as ContentDirectory\Game\content.
							string applicationFolder = Application.Current.ToString().Substring(0,Application.Current.ToString().LastIndexOf('.'));
							
							string fullPath = contentDirectory + @"\" + applicationFolder + @"\" + content;
                            // The extension test is exact, so ".WAV" or any other extension falls
                            // through to the return below.
                            if (".wav" == Path.GetExtension(content))
                            {
                                prompt.AppendAudio(fullPath);
                                audioMilestone.Attach(new MilestoneProperty("File-extension", ".wav"));
                            }
                            else if (".mp3" == Path.GetExtension(content))
                            {
                                // An .mp3 file goes to a MediaElement instead of the synthesizer.
                                // The return skips ProcessMilestone, so the test manager records
                                // only speak, spell and .wav requests.
                                HandleUnsupportedAudio(sender, fullPath, handler);
                                audioMilestone.Attach(new MilestoneProperty("File-extension", ".mp3"));
                                return;
                            }
                            else
                            {
                                return;
                            }
                            break;
                        default:
                            return;
                    }

                    audioMilestone.Attach(new MilestoneProperty("Audio-mode", mode));
                    TableManager.TestManager.ProcessMilestone(audioMilestone);
                    DoSpeak(sender, prompt, handler, isAsync);
                } 
            }
        }

        /// <summary>
        /// Runs both when playback ends and from StopPlaying; removing the caller lets its next
        /// .mp3 request build a new player.
        /// </summary>
        void sound_MediaEnded(object sender, RoutedEventArgs e)
        {
            AudioElement audioElement = sender as AudioElement;
            m_AudioCallersList.Remove(audioElement.Sender);
            m_AudioElementsList.Remove(audioElement);
        }

        private void HandleUnsupportedAudio(Object sender, string content, EventHandler<SpeakCompletedEventArgs> handler)
        {
            // A caller that already has a player restarts it from the beginning instead of getting
            // a second player; the new path and handler are not used in that case.
            if (m_AudioCallersList.Contains(sender))
            {
                for (int i = 0; i < m_AudioElementsList.Count; i++)
                {
                    if (m_AudioElementsList[i].Sender == sender)
                    {
                        m_AudioElementsList[i].ReplayAudio();
                        break;
                    }
                }
            }
            else
            {
                m_AudioCallersList.Add(sender);
                MediaElement soundPlayer = new MediaElement();

                // Manual lets Play, Stop and Pause drive the element directly, since it is not
                // placed in any visual tree.
                soundPlayer.LoadedBehavior = MediaState.Manual;

                
                soundPlayer.Source = new Uri(content);  
				soundPlayer.Play();

                //Register this media element to not get collected
                ResourceHelper.RegisterSound(soundPlayer);

                AudioElement audioElement = new AudioElement(sender, soundPlayer, handler);
                audioElement.MediaEnded += new RoutedEventHandler(sound_MediaEnded);
                m_AudioElementsList.Add(audioElement);
            }

        }

        private void IncrementSynthIndex()
        {
            // Round-robin: with eight synthesizers, slot 7 is followed by slot 0.
            m_synthToBeUsed ++; 
            if (m_synthToBeUsed >= m_SpeechSynthesizerList.Count)
            {
                m_synthToBeUsed = 0;
            }
        }

        /// <summary>
        /// A caller that already owns a slot keeps it: its prompt is cancelled and a fresh
        /// synthesizer takes the slot with this call's handler. A new caller takes the slot at
        /// m_synthToBeUsed, and if that slot is busy its owner loses it. At most NUM_SYNTHESIZERS callers are speaking at once.
        /// </summary>
        private void DoSpeak(Object sender, PromptBuilder prompt, EventHandler<SpeakCompletedEventArgs> handler, bool async)
        {
            // Without a pool, the call ends without speaking.
            if (m_SpeechSynthesizerList == null
                || m_SpeechSynthesizerList.Count == 0) 
            {
                return;
            }
            
            if (m_SpeechSynthesizerList[m_synthToBeUsed] == null)
            {
                return;
            }


            // Linear scan for a slot this caller already owns. Matching is by reference, so two
            // equal-valued objects count as different callers.
            int index = -1;
            foreach (KeyValuePair<int, object> kvp in m_callerList)
            {
                if (kvp.Value == sender)
                {
                    index = kvp.Key;
                    break;
                }
            }

            if (index >= 0)
            {
                if (index < m_SpeechSynthesizerList.Count)
                {
                    m_SpeechSynthesizerList[index].SpeakAsyncCancelAll();
                    // A fresh synthesizer takes the slot, so the cancelled prompt's completion no
                    // longer maps to it and cannot remove this caller or swap the new prompt away.
                    m_SpeechSynthesizerList[index] = new SpeechSynthesizer();
                    InitSynth(m_SpeechSynthesizerList[index]);
                    if (null != handler)
                    {
                        m_SpeechSynthesizerList[index].SpeakCompleted += handler;
                    }

                    if (async)
                    {
                        m_SpeechSynthesizerList[index].SpeakAsync(prompt);
                    }
                    else
                    {
                        // Speak blocks the calling thread until the prompt finishes.
                        m_SpeechSynthesizerList[index].Speak(prompt);
                    }
                }
            }
            else
            {
                // A busy slot is taken over: its owner's entry is dropped and its prompt
                // cancelled, so that owner's next call is treated as new.
                if (SynthesizerState.Ready != m_SpeechSynthesizerList[m_synthToBeUsed].State)
                {
                    m_callerList.Remove(m_synthToBeUsed);
                    m_SpeechSynthesizerList[m_synthToBeUsed].SpeakAsyncCancelAll();
                    m_SpeechSynthesizerList[m_synthToBeUsed] = new SpeechSynthesizer();

                    InitSynth(m_SpeechSynthesizerList[m_synthToBeUsed]);
                }

                // Dictionary.Add needs the slot to have no entry; a finished prompt has already
                // removed it through item_SpeakCompleted.
                m_callerList.Add(m_synthToBeUsed, sender);
                if (null != handler)
                {
                    m_SpeechSynthesizerList[m_synthToBeUsed].SpeakCompleted += handler;
                }

                if (async)
                {
                    m_SpeechSynthesizerList[m_synthToBeUsed].SpeakAsync(prompt);
                }
                else
                {
                    m_SpeechSynthesizerList[m_synthToBeUsed].Speak(prompt);
                }

                // Only a new caller advances the rotation; a caller restarting its own slot leaves
                // the rotation as it was.
                IncrementSynthIndex();
            }

        }

        /// <summary>
        /// Toggles one slot: it pauses a speaking synthesizer, resumes a paused one, and speaks the
        /// given prompt again on a ready one.
        /// </summary>
        private void PauseSpeechSynthesizer(int index, bool async, PromptBuilder prompt)
        {
            if (SynthesizerState.Speaking == m_SpeechSynthesizerList[index].State)
            {
                m_SpeechSynthesizerList[index].Pause();
            }
            else if (SynthesizerState.Paused == m_SpeechSynthesizerList[index].State)
            {
                m_SpeechSynthesizerList[index].Resume();
            }
            else if (SynthesizerState.Ready == m_SpeechSynthesizerList[index].State)
            {
                //Start speaking again
                
                if (async)
                {
                    m_SpeechSynthesizerList[index].SpeakAsync(prompt);
                }
                else
                {
                    m_SpeechSynthesizerList[index].Speak(prompt);
                }
            }
        }

        public void CancelSpeechSynth(object sender)
        {
            if (m_IsEnabled)
            {
                // .mp3 callers are checked first. StopPlaying raises MediaEnded, which removes the
                // player through sound_MediaEnded, but it does not call the caller's completion
                // handler.
                if (m_AudioCallersList.Contains(sender))
                {
                    for (int i = 0; i < m_AudioElementsList.Count; i++)
                    {
                        if (m_AudioElementsList[i].Sender == sender)
                        {
                            m_AudioElementsList[i].StopPlaying();
                            break;
                        }
                    }
                }
                else
                {
                    int index = -1;
                    foreach (KeyValuePair<int, object> kvp in m_callerList)
                    {
                        if (kvp.Value == sender)
                        {
                            index = kvp.Key;
                            break;
                        }
                    }

                    if (index >= 0)
                    {
                        if (index < m_SpeechSynthesizerList.Count)
                        {
                            // A Ready slot stays mapped to its caller. Only a speaking or paused
                            // slot is unmapped, cancelled and given a fresh synthesizer.
                            if (SynthesizerState.Ready != m_SpeechSynthesizerList[index].State)
                            {
                                if (m_callerList.ContainsKey(index) && m_callerList[index] != null)
                                {
                                    m_callerList.Remove(index);
                                }

                                m_SpeechSynthesizerList[index].SpeakAsyncCancelAll();

                                m_SpeechSynthesizerList[index] = new SpeechSynthesizer();
                                InitSynth(m_SpeechSynthesizerList[index]);

                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Pairs a caller with the MediaElement playing its .mp3 file and passes on the end of
        /// playback.
        /// </summary>
        class AudioElement
        {
            private object m_sender;
            private bool m_isPaused;
            private MediaElement m_element;
            private EventHandler<SpeakCompletedEventArgs> m_handler;

            public event RoutedEventHandler MediaEnded;

            public AudioElement(Object aSender, MediaElement anElement, EventHandler<SpeakCompletedEventArgs> aHandler)
            {
                m_sender = aSender;
                m_element = anElement;
                m_isPaused = false;
                m_handler = aHandler;
                m_element.MediaEnded += new RoutedEventHandler(element_MediaEnded);
            }

            /// <summary>
            /// MediaEnded is raised first so the handler's lists drop this element. Then the
            /// caller's handler runs with this element as sender and null event args, since there
            /// is no speech event to pass.
            /// </summary>
            void element_MediaEnded(object elementSender, RoutedEventArgs e)
            {
                if (null != MediaEnded)
                {
                    MediaEnded(this, e);
                }

                if (null != m_handler)
                {
                    m_handler(this, null);
                }
            }

            public void ReplayAudio()
            {
                m_element.Stop();
                m_element.Play();
            }

            /// <summary>
            /// Tracks the pause state itself rather than reading it from the element, so the first
            /// call pauses and the next resumes.
            /// </summary>
            public void PauseOrResumeState()
            {
                if (m_isPaused)
                {
                    m_isPaused = false;
                    m_element.Play();
                }
                else
                {
                    m_isPaused = true;
                    m_element.Pause();
                }
            }

            public void StopPlaying()
            {
                m_element.Stop();
                if (null != MediaEnded)
                {
                    MediaEnded(this, null);
                }
            }

            public Object Sender { get { return m_sender; } }
            
        }
    }
}
