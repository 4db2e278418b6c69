/*
 * Loads spoken instructions for a content directory and hands them to
 * TableManager.PlayInstruction. Play first looks for an intro.wav or intro.mp3 file, then reads
 * config.xml, whose root audio attribute and Instructions element can replace that audio choice
 * and supply the instruction text. Each Play call resets the three instruction fields, so nothing
 * carries over between directories. Playback starts only from inside the Instructions branch of
 * config.xml.
 */
using mivaVel.Overlay;
using mivaVel.Table;
using System;
using System.Diagnostics;
using System.IO;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Xml;
using System.Xml.Serialization;

namespace mivaVel.Legacy
{
    /// <summary>
    /// Interaction logic for VisualInstruction.xaml
    /// </summary>
    public partial class VisualInstruction : UserControl
    {
        private const double m_FinalOpacity = 1.0;
        private const int m_AnimationDurationMs = 800;
        /// <summary>
        /// Attribute names read from the Instructions element of config.xml.
        /// </summary>
        private const string kAudioMode = "audioMode";
        private const string kAudioContent = "audioContent";
        /// <summary>
        /// Instruction text; Play resets it to an empty string before loading, so PlayInstructions
        /// can safely read its Length.
        /// </summary>
        private string m_InstructionText = null;
        private AudioMode m_AudioMode = AudioMode.None;
        private string m_AudioContent = null;


        /// <summary>
        /// ctor with parameter
        /// </summary>
        /// <param name="instructions">text string of instructions.</param>
        public VisualInstruction(string instructions)
        {
            InitializeComponent();
            Text = instructions;
            Visibility = Visibility.Visible;
        }

        /// <summary>
        /// No param version of ctor. Used by XAML.
        /// </summary>
        public VisualInstruction()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Text that will be used to create the spoken instructions.
        /// </summary>
        public string Text
        {
            get { return m_InstructionText; }
            set { m_InstructionText = value;}
        }

        public void Play()
        {
            // Uses the shared content directory from DorreLin.
            Play(DorreLin.ContentDirectory);
        }

        public void Play(string ContentDirectory)
        {
            // Reset first so values found for an earlier directory cannot leak into this one.
            m_AudioMode = AudioMode.None;
            m_AudioContent = null;
            m_InstructionText = "";

            // The .wav file wins when both intro files exist; neither is played unless config.xml
            // has an Instructions element.
            if (File.Exists(ContentDirectory + "\\intro.wav"))
            {
                m_AudioMode = AudioMode.File;
                m_AudioContent = "intro.wav";
            }
            else if (File.Exists(ContentDirectory + "\\intro.mp3"))
            {
                m_AudioMode = AudioMode.File;
                m_AudioContent = "intro.mp3";
            }

            if (File.Exists(ContentDirectory + "\\config.xml"))
            {
                try
                {
                    // Open and Load config.xml
                    XmlDocument tmpXmlDoc = new XmlDocument();
                    // A null resolver stops the loader from fetching external DTDs or entities
                    // named in the file.
                    tmpXmlDoc.XmlResolver = null;
                    tmpXmlDoc.Load(ContentDirectory + "\\config.xml");

                    // A non-empty root audio attribute overrides any intro file found above.
                    XmlNode tmpContentAudioNode = tmpXmlDoc.DocumentElement.Attributes["audio"];
                    if (null != tmpContentAudioNode && "" != tmpContentAudioNode.Value)
                    {
                        m_AudioMode = AudioMode.File;
                        m_AudioContent = tmpContentAudioNode.Value;
                    }


                    // Get the Instructions Node
                    XmlNode tmpInstructNode = tmpXmlDoc.DocumentElement.SelectSingleNode("Instructions");

                    // If instructions node exist (not zero) then set params
                    if (!(null == tmpInstructNode))
                    {
                        if (null != tmpInstructNode.Attributes && null != tmpInstructNode.Attributes[kAudioMode])
                        {
                            // Parsing ignores case, so audioMode="file" selects AudioMode.File;
                            // the audio content defaults to the element's text unless an
                            // audioContent attribute is present.
                            m_AudioMode = (AudioMode)Enum.Parse(typeof(AudioMode), tmpInstructNode.Attributes[kAudioMode].Value, true);
                            m_AudioContent = tmpInstructNode.InnerText;
                            if (null != tmpInstructNode.Attributes[kAudioContent])
                            {
                                m_AudioContent = tmpInstructNode.Attributes[kAudioContent].Value;
                            }
                        }

                        // Set text and then begin playing instructions.
                        m_InstructionText = tmpInstructNode.InnerText;

                        PlayInstructions();
                    }
                }
                catch (XmlException ex)
                {
                    // Malformed XML is only logged, and any audio chosen before the failure is not
                    // played.
                    Debug.WriteLine(ex.Message);
                }
            }
        }

        private void PlayInstructions()
        {
            // Skips the call when there is neither text nor audio, for example an empty
            // Instructions element with no intro file and no audio attribute.
            if (m_InstructionText.Length > 0 || m_AudioMode != AudioMode.None)
            {
                TableManager.PlayInstruction(m_InstructionText, m_AudioMode, m_AudioContent, null);
            }
        }
    }
}
