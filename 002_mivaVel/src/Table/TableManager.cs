using System;
using System.Linq;
using System.Windows;
using System.Windows.Resources;
using System.Windows.Controls;
using mivaVel.Interop;
using mivaVel.Input;
using mivaVel.Testing;
using mivaVel.Overlay;
using mivaVel.TextToSpeech;

namespace mivaVel.Table
{
    /// <summary>
    /// Implements an interface for managing resources associated with the table application. This includes modules such as user settings,
    /// table environment, text-to-speech rendering engine, touch input, etc.
    /// </summary>
    public sealed class TableManager
    {
        private const String TESTING_DIR = "Testing\\";
        private const String ARGUMENT_PLAY = "-play";
        private const String ARGUMENT_RECORD = "-record";
        private const String ARGUMENT_UPDATE = "-update";
        
        private static Control m_RootControl;
        public static Control RootControl
        {
            get { return m_RootControl; }
        }

        private static Panel m_LayoutRoot;
        public static Panel LayoutRoot
        {
            get { return m_LayoutRoot; }
        }

        private static Random m_Random;
        public static Random Random
        {
            get { return m_Random; }
        }

        public static String TestingDirectory
        {
            get { return TESTING_DIR; }
        }

        /// <summary>
        /// Chosen by the -play, -record and -update command-line arguments.
        /// </summary>
        public enum TestState
        {
            None,
            Play,
            Record,
            Update
        }
        /// <summary>
        /// Stays None until RunTable or Initialize reads the command line.
        /// </summary>
        private static TestState m_TableTestState;
        public static TestState TableTestState
        {
            get { return m_TableTestState; }
        }
        
		private static TableFrameworkBase m_framework;
        /// <summary>
        /// Checked only by PlayAudio. Compliments and instructions play regardless of this flag.
        /// </summary>
        private static bool m_AudioEnabled;
        private static TestManager m_TestManager;
        public static TestManager TestManager
        {
            get { return m_TestManager; }
        }
        private static OverlayClient m_OverlayClient;

        /// <summary>
        /// m_Random starts unseeded here. RunTable or Initialize replaces it once the test mode is
        /// known.
        /// </summary>
        static TableManager()
        {
            m_Random = new Random();
            // Every settings property below forwards to this framework object.
            m_framework = new TableFrameworkWPF();
            m_OverlayClient = new OverlayClient();
            m_TestManager = new TestManager();
            m_AudioEnabled = true;
        }

        #region Public Interface (3.0)

        /// <summary>
        /// Returns a pointer to the content directory where the application resources should exist.
        /// </summary>
        public static string ContentDirectory
        {
            get
            {
                return m_framework.ContentDirectory;
            }
        }


        /// <summary>
        /// Gets or sets the number of users who can use the table.
        /// </summary>
        public static int TotalLearners
        {
            get
            {
                return m_framework.TotalLearners;
            }

            set
            {
                m_framework.TotalLearners = value;
            }
        }

        /// <summary>
        /// Returns a string representing the currently used locale on the table eg. "en-US"
        /// </summary>
        public static string TableLocale
        {
            get
            {
                // This locale is also what TextToSpeechHandler uses to pick its voice.
                return m_framework.TableLocale;
            }
        }

        /// <summary>
        /// Gets or sets whether the table is in fullscreen or windowed mode.
        /// </summary>
        public static bool IsFullScreen
        {
            get
            {
                return m_framework.IsFullScreen;
            }

            set
            {
                m_framework.IsFullScreen = value;
            }
        }

        /// <summary>
        /// Fullscreen unless the command line contains "-WINDOWED" exactly, matched
        /// case-sensitively. Where GetCommandLineArgs throws NotSupportedException, fullscreen is
        /// kept.
        /// </summary>
        public static void SetFullScreen()
        {
            bool isFullScreen = true;

            try
            {
                string[] commandLineArgs = Environment.GetCommandLineArgs();
                if (commandLineArgs.Contains("-WINDOWED"))
                    isFullScreen = false;
            }
            catch (NotSupportedException) { }

            IsFullScreen = isFullScreen;
        }

        /// <summary>
        /// Raised when the table is put into fullscreen or windowed mode.
        /// </summary>
        public static event EventHandler FullScreenChanged
        {
            add
            {
                m_framework.FullScreenChanged += value;
            }

            remove
            {
                m_framework.FullScreenChanged -= value;
            }
        }

        /// <summary>
        /// Gets or sets whether touch events are enabled or disabled on the table.
        /// </summary>
        public static bool IsTouchEnabled
        {
            get
            {
                return m_framework.IsTouchEnabled;
            }

            set
            {
                m_framework.IsTouchEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets whether mouse events are translated into touch events when the mouse moves.
        /// This allows an application to recieve touch events from a standard mouse press, and is
        /// useful for testing applications that do not have hardware touch support.
        /// </summary>
        public static bool IsMouseTouchEmulationEnabled
        {
            get
            {
                return m_framework.IsMouseTouchEmulationEnabled;
            }

            set
            {
                m_framework.IsMouseTouchEmulationEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets whether multiple standard HID mice are supported. By default this is disabled,
        /// and all HID mice events are merged in to one single set of mouse events that Microsoft can handle.
        /// </summary>
        public static bool IsMultiMouseEnabled
        {
            get
            {
                return m_framework.IsMultiMouseEnabled;

            }

            set
            {
                m_framework.IsMultiMouseEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets whether when IsMultiMouseEnabled is set that each mouse should be oriented towards its designated corner.
        /// </summary>
        public static bool OrientMultiMouseAroundTable
        {
            get
            {
                return m_framework.OrientMultiMouseAroundTable;
            }

            set
            {
                m_framework.OrientMultiMouseAroundTable = value;
            }
        }

        /// <summary>
        /// Common code for handling table application initialization when the root control and layout root have been created.
        /// </summary>
        /// <param name="rootControl">The root control that is handling InitializationComplete</param>
        /// <param name="layoutRoot">The layout root panel of the root control</param>
        public static void RunTable(Control rootControl, Panel layoutRoot)
        {
            // Older entry point. It reuses the TestManager built in the static constructor and,
            // unlike Initialize, does not call m_framework.Initialize.
            m_RootControl = rootControl;
            m_LayoutRoot = layoutRoot;

            // handle test options
            m_TableTestState = TestState.None;
            string[] commandLineArgs = Environment.GetCommandLineArgs();
            // Index 0 is the program path. Unknown arguments are ignored, and if several test
            // flags appear the last one wins.
            for (int i = 1; i < commandLineArgs.Length; i++)
            {
                switch (commandLineArgs[i])
                {
                    case ARGUMENT_PLAY:
                        m_TableTestState = TestState.Play;
                        break;
                    case ARGUMENT_RECORD:
                        m_TableTestState = TestState.Record;
                        break;
                    case ARGUMENT_UPDATE:
                        m_TableTestState = TestState.Update;
                        break;
                }
            }

            // initialize the random number generator
            switch (m_TableTestState)
            {
                case TestState.None:
                    m_Random = new Random();
                    break;
                case TestState.Play:
                case TestState.Record:
                case TestState.Update:
                    // Seed is read before m_TestManager.Initialize is called.
                    m_Random = new Random(m_TestManager.Seed);
                    break;
            }

            m_TestManager.Initialize();
            mivaVel.Interop.MessageHandler.Initialize();
            TableMouseFilter.Initialize();
        }

        #endregion

		#region Public Interface (3.5)

        /// <summary>
        /// Common code for handling table application initialization when the root control and layout root have been created.
        /// </summary>
        /// <param name="rootControl">The root control that is handling InitializationComplete</param>
        /// <param name="layoutRoot">The layout root panel of the root control</param>
        public static void Initialize(Control rootControl, Panel layoutRoot)
        {
            // Same command-line handling as RunTable, but it replaces the TestManager and finishes
            // by initializing the framework. Anything still holding the previous TestManager keeps
            // the old instance.
            m_RootControl = rootControl;
            m_LayoutRoot = layoutRoot;

            // handle test options
            m_TableTestState = TestState.None;
            string[] commandLineArgs = Environment.GetCommandLineArgs();
            for (int i = 1; i < commandLineArgs.Length; i++)
            {
                switch (commandLineArgs[i])
                {
                    case ARGUMENT_PLAY:
                        m_TableTestState = TestState.Play;
                        break;
                    case ARGUMENT_RECORD:
                        m_TableTestState = TestState.Record;
                        break;
                    case ARGUMENT_UPDATE:
                        m_TableTestState = TestState.Update;
                        break;
                }
            }
            
            // Created before seeding so Seed comes from this new instance.
            m_TestManager = new TestManager();

            // initialize the random number generator
            switch (m_TableTestState)
            {
                case TestState.None:
                    m_Random = new Random();
                    break;
                case TestState.Play:
                case TestState.Record:
                case TestState.Update:
                    m_Random = new Random(m_TestManager.Seed);
                    break;
            }

            m_TestManager.Initialize();
            mivaVel.Interop.MessageHandler.Initialize();
            TableMouseFilter.Initialize();

            // Framework setup runs last, after the test state, message handler and mouse filter
            // are in place.
            m_framework.Initialize(rootControl, layoutRoot);
        }

        /// <summary>
        /// Primarily for use on the table. Called during application initialization. This method loads resources and should be called before any visual interface is
        /// displayed.
        /// </summary>
        /// <param name="layoutRoot">The layout root panel being used</param>
        public static void InitializeResources(Panel layoutRoot)
        {
            m_framework.InitializeResources(layoutRoot);
        }

        /// <summary>
        /// Primarily for use on the table. Called late in application initialization. This method loads multi-touch devices
        /// and should be called when the root control has been created but before the visual interface is filled in.
        /// </summary>
        /// <param name="rootControl"></param>
        public static void InitializeTouchDevices(Control rootControl)
        {
            m_framework.InitializeTouchDevices(rootControl);
        }

        /// <summary>
        /// Called when the application is shutting down. Do not call it.
        /// </summary>
        public static void Close()
        {
            // The test manager closes before the framework.
            m_TestManager.Close();
            m_framework.Close();
        }

        /// <summary>
        /// Static access to the localization engine for single-string localizations.
        /// Use for getting better access performance when you will be accessing strings one at a time,
        /// since the localization engine currently requires loading the XML file into memory and you
        /// will not have to re-load that file.
        /// </summary>
        /// <param name="str">The English language string to translate</param>
        /// <returns>The passed in string translated to the current system locale</returns>
        public static string GetLocalizedString(string str)
        {
            return m_framework.GetLocalizedString(str);
        }

        /// <summary>
        /// Analogous to PlayResourceAudio but for localized non-resource
        /// wave files. You must pass the locale-independent file name (without the locale extension).
        /// </summary>
        /// <param name="mediaElement">The media element to pass the audio to</param>
        /// <param name="filename">The locale-indepedent file name (without locale extension)</param>
        public static void PlayLocalizedAudio(MediaElement mediaElement, string filename)
        {
            m_framework.PlayLocalizedAudio(mediaElement, filename);
        }

        public static void PlayAudio(AudioMode audioMode, string audioContent)
        {
            // The bool result telling whether audio was sent is dropped here.
            PlayAudio(audioMode, audioContent, null);
        }

        /// <summary>
        /// Plays an audio stream asynchronously if support by the overlay and available if speaker volume is on.
        /// </summary>
        /// <param name="audioMode">The type of audio being played like speak or spell.</param>
        /// <param name="audioContent">The data being spoken depending on the AudioMode.</param>
        public static bool PlayAudio(AudioMode audioMode, string audioContent, Action callback)
        {
            // When audio is disabled nothing plays and the callback is never invoked, so callers
            // waiting on it should check the return value.
            if (m_AudioEnabled)
            {
                m_OverlayClient.PlayAudio(audioMode, audioContent, callback);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Enables the playing of audio through the overlay client.
        /// </summary>
        public static void EnableAudio()
        {
            m_AudioEnabled = true;
        }

        /// <summary>
        /// Disables playing cues through the overlay client.
        /// </summary>
        public static void DisableAudio()
        {
            m_AudioEnabled = false;
        }

        public static void PlayCompliment()
        {
            PlayCompliment(null);
        }

        /// <summary>
        /// Tells the overlay to play a compliment cue.
        /// </summary>
        /// <param name="callback">Called when the compliment has finished playing.</param>
        public static void PlayCompliment(Action callback)
        {
            // Touch input stays suppressed until the overlay invokes the completion delegate.
            // Input is re-enabled before the caller's callback runs. If the overlay never calls
            // back, input stays off.
            TouchInputManager.SupressInputEvents = true;
            m_OverlayClient.PlayCompliment(delegate() { TouchInputManager.SupressInputEvents = false; if (callback != null) callback(); });
         }

        public static void PlayInstruction(string instruction, AudioMode audioMode, string audioContent)
        {
            PlayInstruction(instruction, audioMode, audioContent, null);
        }

        public static void PlayInstruction(string instruction, AudioMode audioMode, string audioContent, Action callback)
        {
            // Same suppression as PlayCompliment: input returns only when the overlay reports that
            // the instruction has finished.
            TouchInputManager.SupressInputEvents = true;
            m_OverlayClient.PlayInstruction(instruction, audioMode, audioContent, delegate() { TouchInputManager.SupressInputEvents = false; if (callback != null) callback(); });
        }

        public static void ReplayCompliment()
        {
            ReplayCompliment(null);
        }

        public static void ReplayCompliment(Action callback)
        {
            // Unlike PlayCompliment, touch input is not suppressed, and the callback, which the
            // overload above passes as null, goes straight to the overlay.
            m_OverlayClient.ReplayCompliment(callback);
        }

        /// <summary>
        /// Loads a default localization string XML file when the application does not supply one. This method just adds
        /// to the existing localization file and does not modify anything that is already there.
        /// </summary>
        public static void BuildLocalizedStrings()
        {
            m_framework.BuildLocalizedStrings();
        }

        /// <summary>
        /// Plays an audio clip embedded in the resources or optionally an external 
        /// wave file.
        /// </summary>
        /// <param name="soundPlayer">SoundPlayer object used to play the audio (required).</param>
        /// <param name="data">Audio resource data</param>
        /// <param name="fileSuffix">the first part of the file name from the resource ("soundfilen.wav","midifilen.mid", or "mediafilen.mp4")</param>
        public static void PlayResourceAudio(MediaElement soundPlayer, byte[] data, string fileSuffix)
        {
            m_framework.PlayResourceAudio(soundPlayer, data, fileSuffix);
        }

        /// <summary>
        /// Returns a boolean for whether the EULA file has been previously accepted by the user.
        /// </summary>
        /// <param name="appName">the name of the app, usually determined as "EULA" + appName + ".txt"</param>
        /// <returns>whether or not the EULA has been accepted</returns>
        public static bool IsEULAAccepted(string appName)
        {
            return m_framework.IsEULAAccepted(appName);
        }

        /// <summary>
        /// Shows the dialog for a user to accept the EULA. This is a blocking call which will halt the application.
        /// It will write someplace where the table has access to so that the user will not have to reaccept every time.
        /// You might want this to show every time off of a table. To do so, simply delete the file or folder you wrote to.
        /// </summary>
        /// <param name="appName">The name of the application being run. This name must also be in the internationalization resources</param>
        /// <param name="eulaText">The text of the EULA to seem.</param>
        /// <param name="panel">The panel to put the dialog inside of. Usually the Layout Root.</param>
        /// <param name="acceptedHandler">The event handler which is fired when the accepted is done. The App should check
        /// IsEULAAccepted(Action) when this is done. Otherwise, the app should shut down or not continue.</param>
        public static void AcceptEULA(string appName, string eulaText, Panel panel, TableFrameworkBase.UELAAccepted acceptedHandler)
        {
            m_framework.AcceptEULA(appName, eulaText, panel, acceptedHandler);
        }
		
        #endregion
    }
}
