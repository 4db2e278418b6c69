using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Threading;

namespace mivaVel.Legacy.Model
{
    /// <summary>
    /// Multitouch emulator model used to drive multitouch touch emulation.
    /// NOTE: This is legacy 2007 code and only exists to continue data collection and testing of multitouch applications for the table.
    /// NOTE: Due to the legacy nature of the code, some algorithms may seem odd or redundant.
    /// </summary>
    public sealed class TouchEmulatorModel
    {
        #region Private Class
        /// <summary>
        /// Stats for one debug file. The array index matches the file's index in m_FileCollection.
        /// </summary>
        private struct StructActivityStats // Struct for data collection and testing
        {
            public int DurationMs;
            public string AppName;
            public DateTime RecordedDate;
            public double AverageContacts;
            public int AverageIntensity;
            public int AverageTouchTimeMs;
            public int AverageDistance;
            public int MultiTouchMode;
            public int MaxContacts;
            public int MaxContactFrames;
            public int FramesAboveEight;
            public int FramesBelowEight;
            public int OneContactFrames;
            public int TotalFrames;
        }

        /// <summary>
        /// New commands are accepted only in Idle. Each operation moves the model out of Idle and
        /// back again when it finishes or fails.
        /// </summary>
        private enum TouchEmulatorState
        {
            Idle,
            Recording,
            Playback,
            Select,
            Stats
        }
        #endregion

        #region Declarations
        /// <summary>
        /// Both events carry plain text: the state label or a status message.
        /// </summary>
        public delegate void ChangedDebugMessageHandler(string message); // The changed state delegate

        #region Constants
        private const string DEBUG_DIR = "\\Logs\\"; // Debug directory path
        private const string STAT_DIR = "\\Stat\\"; // Statistics directory path
        private const string CONTENT_DIR = "\\Content\\"; // Content directory path
        private const string FILE_PREFIX = "DebugFile"; // Prefix for all debug files
        private const string FILE_POSTFIX = ".csv"; // File postfix
        #endregion

        #region Events

        /// <summary>
        /// State changed referecnce to the event handler.
        /// </summary>
        public event ChangedDebugMessageHandler StateChanged;

        /// <summary>
        /// Message changed referecnce to the event handler.
        /// </summary>
        public event ChangedDebugMessageHandler StateMessageChanged;

        #endregion

        /// <summary>
        /// Key is the frame tick in ms, value is the contacts of that frame.
        /// </summary>
        private Dictionary<Int32, List<ContactRecord>> m_TimedContactRecords; // List of tick periods and corresponding timed contacts
        private Dictionary<Int32, StatInfo> m_TimedStatInfoCollection; // All the stats collected from the timed contacts
        private Int32 m_PlayBackIndex; // Current playback index
        private Int32 m_SelectIndex; // Selected file index
        private Int32 m_StartTick; // Start tick
        private String m_RecordFile; // Record to destination
        private Boolean m_StopPlay; // Stop playback
        private TouchEmulatorState m_CurrentState; // Current state
        private MultitouchHandler m_MultitouchHandler; // The multitouchhandler pointer
        private String m_DebugDirectory; // THe debug directory
        private String m_StatDirectory; // The statistics directory
        private List<String> m_FileCollection; // Collection of all debug files

        // Singleton implementation using .NET v2 memory  model
        private static volatile TouchEmulatorModel m_Instance; // The singleton instance
        private static object m_SyncRoot = new Object(); // Object lock for singleton
        #endregion

        #region Properties & Methods

        /// <summary>
        /// Constructor
        /// </summary>
        private TouchEmulatorModel()
        {
            m_TimedContactRecords = new Dictionary<Int32, List<ContactRecord>>();
            m_TimedStatInfoCollection = new Dictionary<Int32, StatInfo>();
            m_FileCollection = new List<String>();
            m_CurrentState = TouchEmulatorState.Idle;
            m_StopPlay = false;

            LoadFiles();
        }
        /// <summary>
        /// Singleton instance
        /// </summary>
        public static TouchEmulatorModel Instance
        {
            get
            {
                if (m_Instance == null) // Only issue a lock request when we need to instantiate an object (ensures thread safety)
                {
                    lock (m_SyncRoot)
                    {
                        // Checked again inside the lock because another thread may have created
                        // the instance while this one waited.
                        if (m_Instance == null)
                        {
                            m_Instance = new TouchEmulatorModel();
                        }
                    }
                }

                return m_Instance;
            }
        }

        /// <summary>
        /// Load and create the file collections
        /// </summary>
        private void LoadFiles()
        {
            // Check if directory doesn't exists
            m_DebugDirectory = DorreLin.BaseContentDirectory.Substring(0, DorreLin.BaseContentDirectory.IndexOf(CONTENT_DIR)) + DEBUG_DIR;
            if (!Directory.Exists(m_DebugDirectory))
            {
                // Create the debug directory
                Directory.CreateDirectory(m_DebugDirectory);
            }

            // Check if statistics directory doesn't exists
            m_StatDirectory = DorreLin.BaseContentDirectory.Substring(0, DorreLin.BaseContentDirectory.IndexOf(CONTENT_DIR)) + STAT_DIR;
            if (!Directory.Exists(m_StatDirectory))
            {
                // Create the statistics directory
                Directory.CreateDirectory(m_StatDirectory);
            }

            // Loop through all the files and add them to the collection
            var files = Directory.GetFiles(m_DebugDirectory);
            foreach (var file in files)
            {
                m_FileCollection.Add(file);
            }

            // Default to last file
            m_SelectIndex = m_FileCollection.Count - 1;
        }

        /// <summary>
        /// Generate statistics for all debug files
        /// </summary>
        public void GenerateStatistics()
        {
            if (m_CurrentState != TouchEmulatorState.Idle)
                return; // Recording and playback keep their state and records
            var selectIndex = m_SelectIndex; // The selection is kept for the next playback
            var durationCollection = new Dictionary<String, Int32>(); // Durations per debug file
            // One entry per debug file, filled in only for files that get processed.
            var stats = new StructActivityStats[m_FileCollection.Count]; // Allocate memory for all stats
            m_SelectIndex = 0; // Start with the first file

            for (; m_SelectIndex < m_FileCollection.Count; ++m_SelectIndex) // Keep on looping until we have processed all debug files
            {
                try
                {
                    // Check if we are idle, before we start the process
                    if (m_CurrentState == TouchEmulatorState.Idle)
                    {
                        // Clear all contact records and stat collections
                        m_TimedContactRecords.Clear();
                        m_TimedStatInfoCollection.Clear();

                        // Set the current state and notify
                        m_CurrentState = TouchEmulatorState.Stats;
                        ChangeStateNotify(m_CurrentState);

                        // Reset duration
                        stats[m_SelectIndex].DurationMs = 0;

                        FileChecks(); // Check if we have the right file
                        var lastWriteTime = File.GetLastWriteTime(m_FileCollection[m_SelectIndex]); // Get the last write time
                        long week = TimeSpan.FromDays(7).Ticks; // Age threshold in ticks

                        // Skip files written within the threshold
                        if (lastWriteTime.Ticks > (DateTime.Now.Ticks - week))
                        {
                            m_CurrentState = TouchEmulatorState.Idle;
                            continue;
                        }

                        GetCsvDebugFile(m_FileCollection[m_SelectIndex]); // Parse and record the CSV debug file

                        // Populate the stats of the current file
                        stats[m_SelectIndex].RecordedDate = lastWriteTime;
                        stats[m_SelectIndex].TotalFrames = 0;
                        stats[m_SelectIndex].OneContactFrames = 0;
                        if (m_TimedContactRecords.Count > 0) // Check if we have timed contact records
                        {
                            // Temporary locals
                            Int32 totalContacts = 0;
                            // Histogram of contacts per frame to number of frames. For example,
                            // frames with 2, 2 and 3 contacts give {2: 2, 3: 1}.
                            var contactCollection = new Dictionary<Int32, Int32>();
                            // minTick starts at Int32.MaxValue and maxTick at 0, so the first key
                            // replaces both. For example, keys 1000, 1016 and 1033 give a duration
                            // of 33.
                            Int32 minTick = Int32.MaxValue;
                            Int32 maxTick = 0;
                            //Gather various statistics from all timed contact records
                            foreach (var timedContact in m_TimedContactRecords)
                            {
                                if (timedContact.Key < minTick) minTick = timedContact.Key;
                                if (timedContact.Key > maxTick) maxTick = timedContact.Key;
                                var contactCount = timedContact.Value.Count;
                                // Collect all the contacts pertaining to a specific tick (frame)
                                if (contactCollection.Keys.Contains(contactCount))
                                {
                                    contactCollection[contactCount]++;
                                }
                                else
                                {
                                    contactCollection.Add(contactCount, 1);
                                }
                                // Set the total frames
                                stats[m_SelectIndex].TotalFrames++;

                                totalContacts += contactCount; // Tally the total contacts
                                // Loop through all contact records in particular frame
                                foreach (var record in timedContact.Value)
                                {
                                    // Stats are grouped by contact ID across all frames, and
                                    // points, intensities and ticks are kept in frame order.
                                    if (m_TimedStatInfoCollection.Keys.Contains(record.ID))
                                    {
                                        // Add to ranges
                                        m_TimedStatInfoCollection[record.ID]
                                            .CoordinateCollection.Add(new Point((Int32)record.X, (Int32)record.Y));
                                        m_TimedStatInfoCollection[record.ID].IntensityCollection.Add((Int32)record.Intensity);
                                        m_TimedStatInfoCollection[record.ID].TickCollection.Add(timedContact.Key);
                                    }
                                    else
                                    {
                                        // Add as new info
                                        m_TimedStatInfoCollection.Add(record.ID,
                                                                      new StatInfo(
                                                                          new Point((Int32)record.X, (Int32)record.Y),
                                                                          (Int32)record.Intensity, timedContact.Key));
                                    }
                                }
                            }
                            // All these stats are gather in every frame

                            var duration = maxTick - minTick;
                            // Return duration ms
                            var lastSlashPos = m_FileCollection[m_SelectIndex].LastIndexOf("\\");
                            var lastDot = m_FileCollection[m_SelectIndex].LastIndexOf(".");
                            var fileName = m_FileCollection[m_SelectIndex].Substring(lastSlashPos + 1,
                                                                                     lastDot - lastSlashPos - 1);
                            durationCollection.Add(fileName, duration);

                            stats[m_SelectIndex].AppName = fileName;

                            var maxContacts = 0;
                            var maxKey = -1;
                            var maxValue = -1;
                            // Mean contacts per frame, e.g. 30 contacts over 10 frames gives 3.0.
                            var averageContacts = (Double)totalContacts / (Double)m_TimedContactRecords.Count;

                            var aboveEight = 0;
                            var belowEight = 0;
                            foreach (var contact in contactCollection)
                            {
                                if (contact.Key == 1)
                                {
                                    stats[m_SelectIndex].OneContactFrames += contact.Value;
                                }
                                // Frames with exactly eight contacts count in the "<=8" column.
                                if (contact.Key <= 8) // Check if less than eight contact in a particular tick (frame)
                                    belowEight += contact.Value;
                                else if (contact.Key > 8) // Check if more than eight contact in a particular tick (frame)
                                    aboveEight += contact.Value;

                                // MaxContactFrames is the number of frames that reached the
                                // highest contact count.
                                if (contact.Key > maxContacts)
                                {
                                    // Set the maximum contacts in a tick
                                    maxContacts = contact.Key;
                                    stats[m_SelectIndex].MaxContactFrames = contact.Value;
                                }

                                // Get most frames with the same contacts
                                if (contact.Value > maxValue && contact.Key > 1)
                                {
                                    maxValue = contact.Value;
                                    maxKey = contact.Key;
                                }
                            }

                            Int32 statCount = 0;
                            Int32 totalIntensity = 0;
                            Int32 totalDistance = 0;
                            Int32 totalTime = 0;
                            foreach (var stat in m_TimedStatInfoCollection)
                            {
                                //Collect and tally all stat information
                                var touchTime = 0;
                                // A touch seen in one frame counts 0 ms but still counts in the
                                // average below.
                                if (stat.Value.TickCollection.Count > 1)
                                {
                                    touchTime =
                                        (stat.Value.TickCollection.ElementAt(stat.Value.TickCollection.Count - 1) -
                                         stat.Value.TickCollection.ElementAt(0));
                                }
                                totalTime += touchTime;

                                var distance = 0;
                                // Path length is the sum of straight segments, each truncated to
                                // int, e.g. (0,0), (3,4), (6,8) gives 5 + 5 = 10.
                                if (stat.Value.CoordinateCollection.Count > 1)
                                {
                                    for (var l = 0; l < m_TimedStatInfoCollection[stat.Key].CoordinateCollection.Count 
                                        - 1; l++)
                                    {
                                        distance +=
                                            GetDistance(m_TimedStatInfoCollection[stat.Key].CoordinateCollection.ElementAt(l),
                                                        m_TimedStatInfoCollection[stat.Key].CoordinateCollection.ElementAt(l + 1));

                                    }
                                }
                                totalDistance += distance;

                                Int32 intensity = 0;
                                if (stat.Value.IntensityCollection.Count > 0)
                                {
                                    // Average intensity calculation
                                    foreach (var sampleIntensity in stat.Value.IntensityCollection)
                                    {
                                        intensity += sampleIntensity;
                                    }
                                    // Integer division truncates, e.g. intensities 10 and 11 give
                                    // 10.
                                    intensity /= stat.Value.IntensityCollection.Count;
                                }
                                totalIntensity += intensity;
                            }

                            stats[m_SelectIndex].FramesAboveEight = aboveEight;
                            stats[m_SelectIndex].FramesBelowEight = belowEight;
                            stats[m_SelectIndex].MaxContacts = maxContacts;

                            // Averages are per distinct contact ID and use integer division, so
                            // fractions are dropped.
                            statCount = m_TimedStatInfoCollection.Count;
                            totalIntensity = totalIntensity / statCount;
                            totalTime = totalTime / statCount;
                            totalDistance = totalDistance / statCount;


                            stats[m_SelectIndex].AverageIntensity = totalIntensity;
                            stats[m_SelectIndex].AverageTouchTimeMs = totalTime;
                            stats[m_SelectIndex].AverageDistance = totalDistance;
                            stats[m_SelectIndex].AverageContacts = averageContacts;
                            stats[m_SelectIndex].MultiTouchMode = maxKey;
                            stats[m_SelectIndex].DurationMs = duration;


                            // Save it
                            var cmd = Environment.GetCommandLineArgs();     // To Get The Input Argument
                            // Same rule as in SetupRecord: the executable path must begin with the
                            // current directory. "C:\App\Table.exe" under "C:\App" gives
                            // "Table.exe".
                            var file = cmd[0].Substring(Environment.CurrentDirectory.Length + 1);
                            var stream = new StringBuilder();

                            // The start of csv file
                            stream.AppendLine("Generated on: " + DateTime.Now);
                            stream.AppendLine("For: " + file);
                            stream.AppendLine();
                            stream.AppendLine(
                                "Total Touches,Average Touch Time(ms),Average Distance(pixels),Average Intensity,Average Contact Total,Multitouch Mode,Activity Duration");
                            stream.AppendLine(statCount + "," + totalTime + "," + totalDistance + "," + totalIntensity + "," + averageContacts.ToString(CultureInfo.InvariantCulture) + "," + maxKey + "," + duration);
                            stream.AppendLine("");
                            stream.AppendLine("Number of Contacts,Frequency");
                            // Writes histogram rows in ascending contact count by taking out the
                            // smallest key each pass, which leaves contactCollection empty. The
                            // 999 start value means counts must be below 999 to be picked.
                            while (contactCollection.Count > 0)
                            {
                                var lowKeyFrec = 999;

                                foreach (var frecs in contactCollection)
                                {
                                    if (frecs.Key < lowKeyFrec)
                                    {
                                        lowKeyFrec = frecs.Key;
                                    }
                                }

                                stream.AppendLine(lowKeyFrec + "," + contactCollection[lowKeyFrec]);
                                contactCollection.Remove(lowKeyFrec);
                            }

                            // The tick suffix makes each run write a new stat file instead of
                            // overwriting an earlier one.
                            var statFile = m_StatDirectory + Path.GetFileName(m_FileCollection[m_SelectIndex]) + "_" +
                                           DateTime.Now.Ticks + FILE_POSTFIX; // The stat file destination
                            File.WriteAllText(statFile, stream.ToString()); // Write all the info to file
                            m_TimedContactRecords.Clear(); // Clear the contact record as it is now stats ready

                            // Set the current state and notify the change
                            m_CurrentState = TouchEmulatorState.Idle;
                            ChangeStateNotify(m_CurrentState);
                            ChangedStateMessageNotify("Generated Statistics" + Environment.NewLine
                                + "Total Touches: " + statCount
                                + Environment.NewLine + "Average Touch Time(ms): " + totalTime
                                + Environment.NewLine + "Average Distance(pixels): " + totalDistance
                                + Environment.NewLine + "Average Intensity: " + totalIntensity);
                        }
                        else
                        {
                            m_CurrentState = TouchEmulatorState.Idle;
                        }
                    }
                    else
                    {
                        m_CurrentState = TouchEmulatorState.Idle; // Set back the current state
                    }
                }
                catch (Exception e)
                {
                    // A failure ends only the current file. Collections and state are reset so the
                    // loop goes on with the next file.
                    m_TimedStatInfoCollection.Clear();
                    m_TimedContactRecords.Clear();
                    Debug.WriteLine(e.Message);
                    m_CurrentState = TouchEmulatorState.Idle;
                    ChangeStateNotify(m_CurrentState);
                    ChangedStateMessageNotify("Error: " + e.Message);
                }
            }
            m_SelectIndex = selectIndex;

            // The global statistics for all the statistic files
            var summaryStream = new StringBuilder();
            summaryStream.AppendLine(
                "Name,Duration,Average Contacts,Max Contacts,Max Frames,One Frames,>8 Contacts,<=8 Contacts,Total Frames,Average Distance Pixels,Average Intensity,Touch Duration ms,MuliTouch Mode,Recorded Date ");
            for (var j = 0; j < m_FileCollection.Count; j++)
            {
                if (stats != null && stats[j].DurationMs > 0)
                {
                    summaryStream.AppendLine(stats[j].AppName + "," + stats[j].DurationMs + "," + stats[j].AverageContacts.ToString(CultureInfo.InvariantCulture) + "," +
                        stats[j].MaxContacts +
                        "," + stats[j].MaxContactFrames + "," + stats[j].OneContactFrames + "," + stats[j].FramesAboveEight + "," +
                        stats[j].FramesBelowEight + "," + stats[j].TotalFrames + "," + stats[j].AverageDistance + "," +
                        stats[j].AverageIntensity + "," + stats[j].AverageTouchTimeMs + "," + stats[j].MultiTouchMode + "," +
                        stats[j].RecordedDate);
                }
            }
            // Summary.csv is overwritten on every run and holds only files that got a duration
            // above zero.
            var summaryFile = m_StatDirectory + "Summary.csv";
            File.WriteAllText(summaryFile, summaryStream.ToString());
        }

        /// <summary>
        /// Get the distance between two 2 dimentional points
        /// </summary>
        /// <param name="point1">Point A</param>
        /// <param name="point2">Point B</param>
        /// <returns></returns>
        private Int32 GetDistance(Point point1, Point point2)
        {
            // The result is truncated, not rounded, e.g. (0,0) to (1,1) gives 1.
            double diffx = point2.X - point1.X;
            double diffy = point2.Y - point1.Y;
            return (Int32)(Math.Sqrt((diffx * diffx) + (diffy * diffy)));
        }

        /// <summary>
        /// Stop playback
        /// </summary>
        public void StopPlay()
        {
            try
            {
                // Outside playback this call has no effect.
                if (m_CurrentState == TouchEmulatorState.Playback)
                {
                    m_StopPlay = true;
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
                m_SelectIndex = 0;
                m_CurrentState = TouchEmulatorState.Idle;
                ChangeStateNotify(m_CurrentState);
                ChangedStateMessageNotify("Error: " + e.Message);
                m_StopPlay = false;
            }
        }

        /// <summary>
        /// Select file forward
        /// </summary>
        public void SelectFileForward()
        {
            try
            {
                if (m_CurrentState == TouchEmulatorState.Idle)
                {
                    m_CurrentState = TouchEmulatorState.Select;
                    ++m_SelectIndex;
                    // Clamps at the last file and does not wrap around.
                    if (m_SelectIndex >= m_FileCollection.Count)
                    {
                        m_SelectIndex = m_FileCollection.Count - 1;
                    }

                    FileChecks();
                    m_CurrentState = TouchEmulatorState.Idle;
                    ChangeStateNotify(m_CurrentState);
                    ChangedStateMessageNotify("Selected: " + Path.GetFileName(m_FileCollection[m_SelectIndex]));
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
                // After any failure the selection falls back to the first file.
                m_SelectIndex = 0;
                m_CurrentState = TouchEmulatorState.Idle;
                ChangeStateNotify(m_CurrentState);
                ChangedStateMessageNotify("Error: " + e.Message);
            }
        }

        /// <summary>
        /// Select file in reverse
        /// </summary>
        public void SelectFileBackward()
        {
            try
            {
                if (m_CurrentState == TouchEmulatorState.Idle)
                {
                    m_CurrentState = TouchEmulatorState.Select;
                    --m_SelectIndex;
                    // Clamps at the first file and does not wrap around.
                    if (m_SelectIndex < 0)
                    {
                        m_SelectIndex = 0;
                    }

                    FileChecks();
                    m_CurrentState = TouchEmulatorState.Idle;
                    ChangeStateNotify(m_CurrentState);
                    ChangedStateMessageNotify("Selected: " + Path.GetFileName(m_FileCollection[m_SelectIndex]));
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
                m_SelectIndex = 0;
                m_CurrentState = TouchEmulatorState.Idle;
                ChangeStateNotify(m_CurrentState);
                ChangedStateMessageNotify("Error: " + e.Message);
            }
        }

        /// <summary>
        /// Setup record
        /// </summary>
        /// <param name="startTick">Start tick</param>
        public void SetupRecord(Int32 startTick)
        {
            try
            {
                if (m_CurrentState == TouchEmulatorState.Idle)
                {
                    m_RecordFile = "";
                    var verifyName = true; 
                    // Numbering starts at the file count plus one and goes up until the name is
                    // free. With 3 files and none named "<exe> 4.csv", the name is "<exe> 4.csv".
                    var nextFileCount = m_FileCollection.Count + 1;

                    // Loop through and verify the name is generated correctly
                    while (verifyName)
                    {
                        var cmd = Environment.GetCommandLineArgs();     // To Get The Input Argument
                        // Takes the executable path after the current directory and its separator,
                        // up to the first dot. For example, "C:\App\Table.exe" with current
                        // directory "C:\App" gives "Table". The executable must sit under the
                        // current directory, or Substring throws and the catch returns to Idle.
                        var file = cmd[0].Substring(Environment.CurrentDirectory.Length + 1,
                            cmd[0].IndexOf('.', Environment.CurrentDirectory.Length + 1) - Environment.CurrentDirectory.Length - 1);
                        m_RecordFile = file + " " + nextFileCount + FILE_POSTFIX;
                        if (File.Exists(m_DebugDirectory + m_RecordFile))
                        {
                            ++nextFileCount;
                        }
                        else
                        {
                            verifyName = false;
                        }
                    }

                    // Only the Recording state lets UpdateRecord store frames. The records are
                    // cleared after the state change, so frames from an earlier load or playback
                    // are not saved.
                    m_CurrentState = TouchEmulatorState.Recording;
                    ChangeStateNotify(m_CurrentState);
                    ChangedStateMessageNotify("Writing to: " + m_RecordFile);
                    m_TimedContactRecords.Clear();
                    m_StartTick = startTick;
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
                m_CurrentState = TouchEmulatorState.Idle;
                ChangeStateNotify(m_CurrentState);
                ChangedStateMessageNotify("Error: " + e.Message);
            }
        }

        /// <summary>
        /// Update record
        /// </summary>
        /// <param name="recordTime">The time the record occured</param>
        /// <param name="contactRecords">The collection of contact records in a particular frame(record time -/+ 6ms)</param>
        public void UpdateRecord(Int32 recordTime, List<ContactRecord> contactRecords)
        {
            try
            {
                if (m_CurrentState == TouchEmulatorState.Recording)
                {
                    // Frames that share a recordTime are merged into one entry, so the key stays
                    // unique per tick.
                    if (m_TimedContactRecords.Keys.Contains(recordTime))
                    {
                        foreach (var record in contactRecords)
                        {
                            m_TimedContactRecords[recordTime].Add(record);
                        }
                    }
                    else
                    {
                        // The caller's list is stored as is, not copied. Later frames with the
                        // same recordTime are appended to it, so the caller must not reuse or
                        // change that list after passing it.
                        m_TimedContactRecords.Add(recordTime, contactRecords);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
                m_CurrentState = TouchEmulatorState.Idle;
                ChangeStateNotify(m_CurrentState);
                ChangedStateMessageNotify("Error: " + e.Message);
            }
        }

        /// <summary>
        /// Utility to convert the contact state into string representation
        /// </summary>
        /// <param name="contactState">Contact State</param>
        /// <returns>String</returns>
        private String ContactStateToString(ContactState contactState)
        {
            switch (contactState)
            {
                // UNKNOWN and any other state give null, which string concatenation writes as an
                // empty field. Reading an empty field back gives UNKNOWN again through
                // ContactStateFromString.
                case ContactState.UP: // Moved from the screen
                    return "UP";
                case ContactState.DOWN: // Established a contact
                    return "DOWN";
                case ContactState.MOVE: // Currently moving on screen
                    return "MOVE";
                case ContactState.UNKNOWN: // Possible error
                    return null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Utility to convert a string representation to an contact state
        /// </summary>
        /// <param name="contactString">The Contact State String</param>
        /// <returns>Contact State</returns>
        private ContactState ContactStateFromString(string contactString)
        {
            switch (contactString)
            {
                case "UP": // Moved from the screen
                    return ContactState.UP;
                case "DOWN": // Established a contact
                    return ContactState.DOWN;
                case "MOVE": // Currently moving on screen
                    return ContactState.MOVE;
                default: // Possible error
                    return ContactState.UNKNOWN;
            }
        }

        /// <summary>
        /// Stop recording
        /// </summary>
        public void StopRecord()
        {
            try
            {
                if (m_CurrentState == TouchEmulatorState.Recording)
                {
                    // Create the file
                    var stream = new StringBuilder();
                    // Column order here is what GetCsvDebugFile reads back by index.
                    stream.AppendLine("Ticks,ID,Contact,X,Y,Height,Width,PCAAngle,PCAHeight,PCAWidth,Intensity,VelocityX,VelocityY");
                    foreach (var tdRecords in m_TimedContactRecords)
                    {
                        foreach (var record in tdRecords.Value)
                        {
                            // Numbers in the invariant culture, so a decimal comma never splits a field.
                            var line = tdRecords.Key + "," + record.ID + "," +
                                ContactStateToString(record.ContactState) + "," + record.X.ToString(CultureInfo.InvariantCulture) + "," +
                                record.Y.ToString(CultureInfo.InvariantCulture) + "," + record.Height.ToString(CultureInfo.InvariantCulture) + "," +
                                record.Width.ToString(CultureInfo.InvariantCulture) + "," + record.PCAAngle.ToString(CultureInfo.InvariantCulture) + "," +
                                record.PCAHeight.ToString(CultureInfo.InvariantCulture) + "," + record.PCAWidth.ToString(CultureInfo.InvariantCulture) + "," +
                                record.Intensity.ToString(CultureInfo.InvariantCulture) + "," + record.VelocityX.ToString(CultureInfo.InvariantCulture) + "," +
                                record.VelocityY.ToString(CultureInfo.InvariantCulture);
                            stream.AppendLine(line);
                        }
                        // The blank line after each frame is the frame marker GetCsvDebugFile
                        // relies on. Without it, all rows would merge into one frame.
                        stream.AppendLine();
                    }

                    File.WriteAllText(m_DebugDirectory + m_RecordFile, stream.ToString());

                    // Add to collection
                    m_FileCollection.Add(m_DebugDirectory + m_RecordFile);
                    m_SelectIndex = m_FileCollection.Count - 1;

                    // Set the current state and notify
                    m_CurrentState = TouchEmulatorState.Idle;
                    ChangeStateNotify(m_CurrentState);
                    ChangedStateMessageNotify("");
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
                m_CurrentState = TouchEmulatorState.Idle;
                ChangeStateNotify(m_CurrentState);
                ChangedStateMessageNotify("Error: " + e.Message);
            }
        }

        /// <summary>
        /// Utility to playback the selected debug file
        /// </summary>
        /// <param name="multiTouchHandler">MultitouchHandler that drives emulation</param>
        public void PlayBack(MultitouchHandler multiTouchHandler)
        {
            try
            {
                if (m_CurrentState == TouchEmulatorState.Idle)
                {
                    m_CurrentState = TouchEmulatorState.Playback;
                    ChangeStateNotify(m_CurrentState);
                    m_TimedContactRecords.Clear();
                    m_PlayBackIndex = 0;
                    m_MultitouchHandler = multiTouchHandler;

                    FileChecks();
                    ChangedStateMessageNotify("Playing: " + Path.GetFileName(m_FileCollection[m_SelectIndex]));

                    GetCsvDebugFile(m_FileCollection[m_SelectIndex]);

                    // A DispatcherTimer runs its ticks on the dispatcher of the thread that
                    // creates it, so PlayBack must be called from a thread with a running
                    // dispatcher, such as the WPF UI thread.
                    var emulateTimer = new DispatcherTimer();
                    // The timer only starts when the file produced at least one frame. Otherwise
                    // the model goes straight back to Idle.
                    if (m_TimedContactRecords.Count > 0)
                    {
                        emulateTimer.Tick += new EventHandler(timer_Tick);
                        emulateTimer.Interval = new TimeSpan(m_TimedContactRecords.First().Key);
                        m_PlayBackIndex = 0;
                        emulateTimer.Start();
                    }
                    else
                    {
                        m_CurrentState = TouchEmulatorState.Idle;
                        ChangeStateNotify(m_CurrentState);
                        ChangedStateMessageNotify("");
                    }
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
                m_CurrentState = TouchEmulatorState.Idle;
                ChangeStateNotify(m_CurrentState);
                ChangedStateMessageNotify("Error: " + e.Message);
                m_StopPlay = false;
            }
        }

        /// <summary>
        /// Get the contact records from the debug file
        /// </summary>
        /// <param name="file">Debug file</param>
        private void GetCsvDebugFile(string file)
        {
            // Get the open file
            using (var stream = File.OpenText(file))
            {
                // The first line is the header and is read only to skip it. The dictionary is not
                // cleared here; callers clear it before loading.
                var nextLine = "";
                nextLine = stream.ReadLine(); // Read the header
                var timedContactList = new List<ContactRecord>(); // Temporary contact record list
                // Ticks are taken as milliseconds, matching the keys written by StopRecord.
                var currentTick = 0;
                var idCollection = new ArrayList(); // Temporary list of id's used to tally frames
                var playBackIncrementer = 1; // The playback incrementer

                // Loop until we reach end of stream
                while ((nextLine = stream.ReadLine()) != null)
                {
                    // Loop through all lines in stream

                    if (nextLine != "") // We have a line of stream
                    {
                        var delimStr = ','; // The delimiter
                        var lineParts = nextLine.Split(delimStr); // Split into seperate elements by comma ','

                        // Record the tick for the follwing content
                        currentTick = int.Parse(lineParts[0]);


                        // Create the contact record
                        var cr = new ContactRecord(int.Parse(lineParts[1]), ContactStateFromString(lineParts[2]),
                            float.Parse(lineParts[3], CultureInfo.InvariantCulture), float.Parse(lineParts[4], CultureInfo.InvariantCulture),
                            float.Parse(lineParts[11], CultureInfo.InvariantCulture), float.Parse(lineParts[12], CultureInfo.InvariantCulture),
                            float.Parse(lineParts[6], CultureInfo.InvariantCulture), float.Parse(lineParts[5], CultureInfo.InvariantCulture),
                            float.Parse(lineParts[7], CultureInfo.InvariantCulture), float.Parse(lineParts[10], CultureInfo.InvariantCulture),
                            float.Parse(lineParts[9], CultureInfo.InvariantCulture), float.Parse(lineParts[8], CultureInfo.InvariantCulture));

                        // A repeated ID inside one block of lines starts a new frame. Its tick is
                        // the line's own tick plus a growing step, so repeats on tick 1000 give
                        // keys 1001, then 1002, then 1003, after the block's first frame at 1000.
                        // The step goes back to 1 at every blank line.
                        if (idCollection.Contains(cr.ID))
                        {
                            // Check if we have a duplicate contact record (could be from a difference contact point) by using the id as identifier
                            // Tally a new frame (adjust the playback frame to be in real time)
                            currentTick += playBackIncrementer - 1; // The frame this closes
                            ++playBackIncrementer;
                            idCollection.Clear();

                            if (!m_TimedContactRecords.Keys.Contains(currentTick))
                            {
                                // Add the contact records to list
                                m_TimedContactRecords.Add(currentTick, timedContactList);
                            }
                            timedContactList = new List<ContactRecord>(); // The list just added is now held by the dictionary
                            idCollection.Add(cr.ID); // The repeated record opens the new frame
                            timedContactList.Add(cr);
                        }
                        else
                        {
                            // Add to temporary lists
                            idCollection.Add(cr.ID);
                            timedContactList.Add(cr);
                        }
                    }
                    else if (nextLine == "")  // A frame has ended in file close to the time interval of the application
                    {
                        // A blank line closes a frame under the tick of the last line read, plus
                        // the step less one after repeats. If that tick is already a key, the
                        // frame is dropped and the earlier one kept.
                        currentTick += playBackIncrementer - 1;
                        if (!m_TimedContactRecords.Keys.Contains(currentTick))
                        {
                            // Add the contact records to list
                            m_TimedContactRecords.Add(currentTick, timedContactList);
                        }

                        idCollection.Clear(); // Clear out temporary lists
                        // A new list, not Clear, because the list just added is now held by the
                        // dictionary.
                        timedContactList = new List<ContactRecord>(); // Reset to empty contact record collection
                        playBackIncrementer = 1; // Set playback back to 1 as this is the start.
                    }
                }
            }
        }

        /// <summary>
        /// Timer tick used to drive playback
        /// </summary>
        /// <param name="sender">The caller</param>
        /// <param name="e">The arguments</param>
        private void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                // StopPlay only raises this flag. The timer is stopped here, on the next tick, and
                // the flag is reset so the next playback runs.
                if (m_StopPlay)
                {
                    ((DispatcherTimer)sender).Stop();
                    m_CurrentState = TouchEmulatorState.Idle;
                    ChangeStateNotify(m_CurrentState);
                    ChangedStateMessageNotify("");
                    m_StopPlay = false;
                    m_MultitouchHandler.EmulateContact(new List<ContactRecord>()); // Lift the emulated contacts
                    return;
                }

                ++m_PlayBackIndex; // Go to next frame
                if (m_PlayBackIndex < m_TimedContactRecords.Count)
                {
                    // Sends the previous frame, leaving out contacts whose state is UP. The
                    // interval then becomes the gap in ms to the next frame's key, e.g. keys 1000
                    // and 1016 give 16 ms.
                    var conRecs =
                        m_TimedContactRecords.ElementAt(m_PlayBackIndex - 1).Value.Where(
                            x => x.ContactState != ContactState.UP).ToList();
                    m_MultitouchHandler.EmulateContact(conRecs);
                    ((DispatcherTimer)sender).Interval =
                        TimeSpan.FromMilliseconds((m_TimedContactRecords.ElementAt(m_PlayBackIndex).Key -
                        m_TimedContactRecords.ElementAt(m_PlayBackIndex - 1).Key));
                }
                else
                {
                    ((DispatcherTimer)sender).Stop();
                    // An empty list is sent last so no emulated contact stays down after playback
                    // ends.
                    m_MultitouchHandler.EmulateContact(new List<ContactRecord>());

                    // Set the state to idle
                    m_CurrentState = TouchEmulatorState.Idle;
                    ChangeStateNotify(m_CurrentState);
                    ChangedStateMessageNotify("");
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
                m_CurrentState = TouchEmulatorState.Idle;
                ChangeStateNotify(m_CurrentState);
                ChangedStateMessageNotify("Error: " + ex.Message);
                m_StopPlay = false;
            }
        }

        /// <summary>
        /// Notifies that we have change our state.
        /// </summary>
        /// <param name="state">The TouchEmulator state</param>
        private void ChangeStateNotify(TouchEmulatorState state)
        {
            var message = "";
            switch (state)
            {
                case TouchEmulatorState.Idle:
                    message = "Idle...";
                    break;
                case TouchEmulatorState.Playback:
                    message = "Playing...";
                    break;
                case TouchEmulatorState.Recording:
                    message = "Recording...";
                    break;
                case TouchEmulatorState.Select:
                    message = "Select a file...";
                    break;
                case TouchEmulatorState.Stats:
                    message = "Generating Statistics...";
                    break;
                default:
                    message = "Idle...";
                    break;
            }

            // Handlers run synchronously on the calling thread, and nothing happens when no one is
            // subscribed.
            if (null != StateChanged)
            {
                StateChanged(message);
            }
        }

        /// <summary>
        /// Notifies that we have a changed message.
        /// </summary>
        /// <param name="message">The message</param>
        private void ChangedStateMessageNotify(string message)
        {
            if (null != StateMessageChanged)
            {
                StateMessageChanged(message);
            }
        }

        /// <summary>
        /// Performs the file checks
        /// </summary>
        private void FileChecks()
        {
            // An index outside the list throws from the indexer instead of this message. Both are
            // caught by the calling methods.
            if (m_FileCollection.Count < 1)
            {
                throw new InvalidOperationException("Can not find any files.");
            }
            if (!File.Exists(m_FileCollection[m_SelectIndex]))
            {
                throw new InvalidOperationException("File does not exist.");
            }
        }
        #endregion
    }
}
