using System.Collections.Generic;
using System.Windows.Input;
using System.Xml;
using System.Xml.Linq;
using System.IO;

using mivaVel.Input;
using mivaVel.Table;


// TestManager:
//
// Provides functionality needed for automatic regression testing
//
// Modes of operation:
//
// TouchContactEmulator allows touch contact data to be recorded into a file for playback
// at any point in time.
//
// Milestones allow events in the application to generate "snapshots" of the application
// state to allow comparison with a previous sequence generated during a milestone record
//
// Built in command line switches:
//
// -test: utilize configured test mode playback, record, or update
// -testpath: set location of input, output, milestone files
// -touchlog: set alternate input/output touchlog file
// -milestones: set alternate input/output milestones file
//
namespace mivaVel.Testing
{
    /// <summary>
    /// Drives regression runs. Play replays the touch log and compares milestones, Update replays
    /// it and re-records milestones, and Record captures both. Results go to the console and the
    /// exit code.
    /// </summary>
    public class TestManager
    {
        // define emulator operation modes
        private enum EmulatorMode
        {
            None,
            Playback,
            Record,
        }

        // define milestone operation modes
        private enum MilestoneMode
        {
            None,
            Playback,
            Record,
        }

        // key to abort when testing
        private const Key EXIT_APPLICATION = Key.F8;

        // command line switches
        private const string TESTING_DIRECTORY_ARGUMENT = "-testpath";
        private const string TOUCH_LOG_FILE_ARGUMENT = "-touchlog";
        private const string MILESTONES_FILE_ARGUMENT = "-milestones";

        // testing input/output filenames
        private const string TOUCH_LOG_FILE = "touchlog.csv";
        private const string MILESTONES_FILE = "milestones.xml";

        // milestone xml file
        private const string ROOT = "root";
        private const string PROPERTIES = "Properties";
        private const string SEED = "Seed";
        private const string MILESTONES = "Milestones";

        /// <summary>
        /// Acccessor to get seed
        /// </summary>
        public int Seed { get { return m_Seed; } }

        // core components
        private EmulatorMode m_EmulatorMode;
        private MilestoneMode m_MilestoneMode;
        private string m_TestingPath;
        private string m_TouchLogFile;
        private string m_MilestonesFile;

        // utilities
        private TouchContactEmulator m_TouchContactEmulator;
        private Queue<Milestone> m_Milestones;
        private int m_NumberFailed;
        private int m_Seed;

        /// <summary>
        /// Constructor. Store desired state and command line options.
        /// </summary>
        public TestManager()
        {
            m_EmulatorMode = EmulatorMode.None;
            m_MilestoneMode = MilestoneMode.None;
            m_TouchContactEmulator = new TouchContactEmulator();
            m_TouchContactEmulator.PlaybackFinished += TouchContactEmulator_PlaybackFinished;
            m_TestingPath = TableManager.TestingDirectory;
            m_TouchLogFile = TOUCH_LOG_FILE;
            m_MilestonesFile = MILESTONES_FILE;
            m_Milestones = new Queue<Milestone>();
            m_NumberFailed = 0;
            // The seed defaults to the start-up time; in Play and Update, Deserialize replaces it
            // with the stored seed.
            m_Seed = System.Environment.TickCount;

            // don't do anymore work if we don't have a valid test state
            if (TableManager.TableTestState != TableManager.TestState.None)
            {
                // process command line arguments
                string[] arguments = System.Environment.GetCommandLineArgs();
                // Index 0 is the program path. Each switch takes the next argument as its value; a
                // switch given last has no value and is ignored.
                for (int i = 1; i < arguments.Length; ++i)
                {
                    switch (arguments[i])
                    {
                        case TESTING_DIRECTORY_ARGUMENT:
                            if (i + 1 < arguments.Length)
                                m_TestingPath = arguments[i + 1];
                            break;
                        case TOUCH_LOG_FILE_ARGUMENT:
                            if (i + 1 < arguments.Length)
                                m_TouchLogFile = arguments[i + 1];
                            break;
                        case MILESTONES_FILE_ARGUMENT:
                            if (i + 1 < arguments.Length)
                                m_MilestonesFile = arguments[i + 1];
                            break;
                    }
                }
            }

            //just to make sure directory exists before launching
            if (!Directory.Exists(m_TestingPath))
                return;

            // When the testing directory is missing, both modes stay None, so Close, the exit key
            // and ProcessMilestone do nothing.
            switch (TableManager.TableTestState)
            {
                case TableManager.TestState.Play:
                    m_EmulatorMode = EmulatorMode.Playback;
                    m_MilestoneMode = MilestoneMode.Playback;
                    // Milestones load before playback starts, so early milestones have
                    // expectations to compare against.
                    Deserialize(m_TestingPath + "\\" + m_MilestonesFile);
                    m_TouchContactEmulator.StartPlayback(m_TestingPath + "\\" + m_TouchLogFile);
                    break;

                case TableManager.TestState.Update:
                    m_EmulatorMode = EmulatorMode.Playback;
                    m_MilestoneMode = MilestoneMode.Record;
                    Deserialize(m_TestingPath + "\\" + m_MilestonesFile);
                    // Only the seed from the file is kept. Expected milestones are dropped,
                    // recorded again, and written with that seed on Close.
                    m_Milestones.Clear();
                    m_TouchContactEmulator.StartPlayback(m_TestingPath + "\\" + m_TouchLogFile);
                    break;

                case TableManager.TestState.Record:
                    m_EmulatorMode = EmulatorMode.Record;
                    m_MilestoneMode = MilestoneMode.Record;
                    // Record never reads the milestones file; Close overwrites it.
                    m_TouchContactEmulator.StartRecord(m_TestingPath + "\\" + m_TouchLogFile);
                    break;
            }
        }


        /// <summary>
        /// Perform remaining setup. This must come after the TouchContactEmulator
        /// devices are attached.
        /// </summary>
        public void Initialize()
        {
            TableManager.RootControl.KeyUp += TestManager_KeyUp;
        }

        /// <summary>
        /// Perform shutdown tasks.
        /// </summary>
        public void Close()
        {
            switch (m_EmulatorMode)
            {
                case EmulatorMode.None:
                    break;

                case EmulatorMode.Playback:
                case EmulatorMode.Record:
                    // When recording, Stop writes the touch log; for playback it only returns the
                    // emulator to Idle.
                    m_TouchContactEmulator.Stop();
                    break;
            }

            switch (m_MilestoneMode)
            {
                case MilestoneMode.None:
                    break;

                case MilestoneMode.Playback:
                    // A null milestone reports every expectation that was never reached.
                    MilestoneCheck(null);
                    // The failure count becomes the exit code only if nothing else has set one; 0
                    // means every milestone matched.
                    if (System.Environment.ExitCode == 0)
                        System.Environment.ExitCode = m_NumberFailed;
                    break;

                case MilestoneMode.Record:
                    Serialize(m_TestingPath + "\\" + m_MilestonesFile);
                    break;
            }
        }

        private void TestManager_KeyUp(object sender, KeyEventArgs e)
        {
            // F8 exits only while both the emulator and milestones are active.
            if(m_EmulatorMode == EmulatorMode.None || m_MilestoneMode == MilestoneMode.None)
                return;

            if (e.Key == EXIT_APPLICATION)
            {
                TableManager.Close();
            }
        }

        private void TouchContactEmulator_PlaybackFinished(object sender, System.EventArgs e)
        {
            // The end of the replayed touch log closes the application.
            TableManager.Close();
        }

        /// <summary>
        /// Process milestone. In record mode it is queued. In check mode it
        /// is compared against the incoming milestone playback queue.
        /// </summary>
        public void ProcessMilestone(Milestone milestone)
        {
            switch (m_MilestoneMode)
            {
                case MilestoneMode.None:
                    break;

                case MilestoneMode.Playback:
                    MilestoneCheck(milestone);
                    break;

                case MilestoneMode.Record:
                    m_Milestones.Enqueue(milestone);
                    break;
            }
        }

        /// <summary>
        /// Tries to match actual milestone against preloaded milestones in order (first match)
        /// </summary>
        /// <param name="actual">The actual milestone</param>
        private void MilestoneCheck(Milestone actual)
        {
            // Leftover entries are reported but not dequeued.
            if (actual == null)
            {
                // this indicates end of playback, dump remaining queue
                foreach (Milestone expected in m_Milestones)
                {
                    System.Console.WriteLine("FAILURE: (missing actual)");
                    System.Console.WriteLine(expected.Serialize().ToString());
                    m_NumberFailed++;
                }
            }
            else
            {
                // Example: with A, B and C queued, actual C reports A and B as mismatches and
                // removes A, B and C. Actual D matches nothing, is reported as missing expected,
                // and leaves the queue unchanged.
                bool found = false;

                foreach (Milestone expected in m_Milestones)
                {
                    if (expected.Equals(actual))
                    {
                        found = true; 
                        break;
                    }
                }

                if (found)
                {
                    //a match is queued, so remove and report entries until we reach it
                    while (m_Milestones.Count > 0)
                    {
                        Milestone expected = m_Milestones.Dequeue();

                        if (expected.Equals(actual))
                            break;

                        System.Console.WriteLine("FAILURE: (actual/expected)");
                        System.Console.WriteLine(actual.Serialize().ToString());
                        System.Console.WriteLine();
                        System.Console.WriteLine(expected.Serialize().ToString());
                        m_NumberFailed++;
                    }
                }
                else
                {
                    System.Console.WriteLine("FAILURE: (missing expected)");
                    System.Console.WriteLine(actual.Serialize().ToString());
                    m_NumberFailed++;
                }
            }
        }

        /// <summary>
        /// Write out milestone XML file
        /// </summary>
        private void Serialize(string filename)
        {
            XDocument document = new XDocument();

            // Layout: root holds Properties with Seed, then Milestones with one element per
            // milestone in queue order.
            XElement root = new XElement(ROOT);
                
            document.Add(root);

            XElement properties = new XElement(PROPERTIES);

            root.Add(properties);

            XElement seed = new XElement(SEED, m_Seed);

            properties.Add(seed);

            XElement milestones = new XElement(MILESTONES);

            root.Add(milestones);

            foreach (Milestone item in m_Milestones)
            {
                milestones.Add(item.Serialize());
            }

            document.Save(filename);
        }

        /// <summary>
        /// Read milestone XML file
        /// </summary>
        private void Deserialize(string filename)
        {
            //check if file exist
            if (!File.Exists(filename))
                return;

            // A missing file leaves the seed and the queue unchanged.
            XmlReaderSettings settings = new XmlReaderSettings();
            // DTDs are rejected, and no external resources are resolved while loading.
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;

            XDocument document;
            using (XmlReader reader = XmlReader.Create(filename, settings))
            {
                document = XDocument.Load(reader);
            }

            XElement root = document.Element(ROOT);

            XElement properties = root.Element(PROPERTIES);

            if (properties != null)
            {
                foreach (XElement element in properties.Elements())
                {
                    // Only the Seed child is read; other properties are ignored.
                    if (element.Name == SEED)
                    {
                        m_Seed = int.Parse(element.Value);
                    }
                }
            }

            XElement milestones = root.Element(MILESTONES);

            if (milestones != null)
            {
                foreach (XElement element in milestones.Elements())
                {
                    // Milestones are queued in file order, which is the order MilestoneCheck
                    // expects them in.
                    m_Milestones.Enqueue(new Milestone(element));
                }
            }
        }
        
        /// <summary>
        /// Set touch device to use in case of emulation
        /// </summary>
        /// <param name="device">Emulate touch device</param>
        public void SetEmulateTouchDevice(EmulateTouchDevice device)
        {
            m_TouchContactEmulator.EmulateTouchDevice = device;
        }

        /// <summary>
        /// passes a touch device to the TouchContactEmulator object
        /// </summary>
        /// <param name="device">Touch Device</param>
        public void AttachTouchDevice(TouchDeviceBase device)
        {
            m_TouchContactEmulator.AttachTouchDevice(device);
        }

        /// <summary>
        /// passes a touch device to the TouchContactEmulator object to be detached
        /// </summary>
        /// <param name="device">Touch Device</param>
        public void DetachTouchDevice(TouchDeviceBase device)
        {
            m_TouchContactEmulator.DetachTouchDevice(device);
        }
    }
}
