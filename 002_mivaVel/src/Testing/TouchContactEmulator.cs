using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;
using System.IO;
using System.Collections.Generic;

using mivaVel.Input;

namespace mivaVel.Testing
{
    /// <summary>
    /// Records touch input from attached devices into timed frames and writes them to CSV, or reads
    /// such a file and replays it through EmulateTouchDevice on a dispatcher timer. Recording and
    /// playback start only from Idle.
    /// </summary>
    public class TouchContactEmulator
    {
        /// <summary>
        /// Available states for the emulator
        /// </summary>
        private enum TouchEmulatorState
        {
            /// <summary>
            /// Emulator disabled
            /// </summary>
            Off,

            /// <summary>
            /// Emulator idle and ready to accept state changes. 
            /// </summary>
            Idle,

            /// <summary>
            /// Emulator recording touch input
            /// </summary>
            Recording,

            /// <summary>
            /// Emulator playing back recorded input
            /// </summary>
            Playback,

            /// <summary>
            /// Emulator in selection state to play next recorded file
            /// </summary>
            Select,

            /// <summary>
            /// Emulator reporting statistics
            /// </summary>
            Stats
        }

        /// <summary>
        /// Current state of the emulator
        /// </summary>
        private TouchEmulatorState m_CurrentState;

        /// <summary>
        /// Queue of frames read from file. 
        /// </summary>
        private Queue<TouchContactFrame> m_Frames;

        /// <summary>
        /// Holds touch contacts during record mode until we have collected enough
        /// contacts to form a frame.
        /// </summary>
        private TouchContactFrame m_CurrentFrame;

        /// <summary>
        /// Touch Devices currently set to record.
        /// </summary>
        private List<TouchDeviceBase> m_TouchDevices;

        /// <summary>
        /// TouchDevice used for emulation.
        /// </summary>
        private EmulateTouchDevice m_EmulateTouchDevice;

        /// <summary>
        /// Reference time for recording and playback
        /// </summary>
        private long m_BaseTime;

        /// <summary>
        /// Playback timer object
        /// </summary>
        /// 
        private DispatcherTimer m_PlaybackTimer;

        /// <summary>
        /// Current filename
        /// </summary>
        private string m_CurrentFile;

        /// <summary>
        /// Provides a delegate to use when the playback is finished
        /// </summary>
        public event EventHandler PlaybackFinished;

        /// <summary>
        /// Property to get TouchDevice set used for emulation.
        /// </summary>
        public EmulateTouchDevice EmulateTouchDevice
        {
            get { return m_EmulateTouchDevice; }
            set { m_EmulateTouchDevice = value; }
        }

        /// <summary>
        /// Touch Emulator constructor
        /// </summary>
        public TouchContactEmulator()
        {
            m_Frames = new Queue<TouchContactFrame>();
            // Starting in Idle rather than Off means devices attached afterwards subscribe at
            // once, and Enable does nothing until Disable has been called.
            m_CurrentState = TouchEmulatorState.Idle;
            m_TouchDevices = new List<TouchDeviceBase>();
        }

        /// <summary>
        /// Add a touch device to the contact emulation
        /// </summary>
        /// <param name="device">The touch device to attach</param>
        public void AttachTouchDevice(TouchDeviceBase device)
        {
            if (m_TouchDevices.Contains(device))
                return;

            // The device is listed even while Off, so Enable can subscribe it later.
            m_TouchDevices.Add(device);

            if (m_CurrentState == TouchEmulatorState.Off)
                return;

            device.OnDeviceInput += OnDeviceInput;
        }

        /// <summary>
        /// Detach a touch device as provider of contacts for playback.
        /// </summary>
        /// <param name="device">The touch device to remove</param>
        public void DetachTouchDevice(TouchDeviceBase device)
        {
            if (!m_TouchDevices.Contains(device))
                return;

            // Devices are only subscribed while the state is not Off, so unsubscribing follows the
            // same condition.
            if (m_CurrentState != TouchEmulatorState.Off)
            {
                device.OnDeviceInput -= OnDeviceInput;
            }
            
            m_TouchDevices.Remove(device);
        }

        /// <summary>
        /// Event called when a new touch contact is available
        /// </summary>
        private void OnDeviceInput(TouchContact record)
        {

            if (m_CurrentState == TouchEmulatorState.Recording)
            {
                // The copy carries no device, and its time is relative to StartRecord, so the file
                // holds offsets in milliseconds.
                TouchContact newRecord = new TouchContact(null, record.ID);
                newRecord.TimeStampTicks = (Environment.TickCount - m_BaseTime);
                newRecord.State = record.State;
                newRecord.Position = new Point(record.Position.X, record.Position.Y);
                newRecord.Velocity = new Point(record.Velocity.X, record.Velocity.Y);
                newRecord.Size = new Size(record.Size.Width, record.Size.Height);
                newRecord.Angle = record.Angle;
                newRecord.Intensity = record.Intensity;
                newRecord.AxisAlignedSize = new Size(record.AxisAlignedSize.Width, record.AxisAlignedSize.Height);

                // The first record after StartRecord opens the first frame.
                if (m_CurrentFrame == null)
                    m_CurrentFrame = new TouchContactFrame(newRecord.TimeStampTicks);

                // we are in a new frame if the time differs from the current frame's time
                if (m_CurrentFrame.Time != newRecord.TimeStampTicks)
                {
                    // Contacts that arrive in the same millisecond share a frame; a new time
                    // closes the current frame into the queue.
                    m_Frames.Enqueue(m_CurrentFrame);
                    m_CurrentFrame = new TouchContactFrame(newRecord.TimeStampTicks);
                    m_CurrentFrame.Contacts.Add(newRecord);
                
                }
                else
                {
                    // in a current frame, just look for and replace
                    foreach (TouchContact contact in m_CurrentFrame.Contacts)
                    {
                        // Within one frame, a later update for the same ID replaces the earlier
                        // one. An Up already in the frame is kept, and the new record is dropped.
                        if (newRecord.ID == contact.ID)
                        {
                            if (contact.State != TouchContactState.TouchContactUp)
                            {
                                m_CurrentFrame.Contacts.Remove(contact);
                                 m_CurrentFrame.Contacts.Add(newRecord);
                            }
                            // Returning right after Remove and Add means the loop never continues
                            // over the changed collection.
                            return;
                        }
                    }
                    // This ID is not yet in the frame.
                    m_CurrentFrame.Contacts.Add(newRecord);
                }
            }
        }

        /// <summary>
        /// Enables touch contact emulation
        /// </summary>
        public void Enable()
        {
            // The state guard subscribes each device once; a second += would deliver every contact
            // twice.
            if (m_CurrentState != TouchEmulatorState.Off)
                return;

            m_CurrentState = TouchEmulatorState.Idle;

            foreach (TouchDeviceBase device in m_TouchDevices)
            {
                device.OnDeviceInput += OnDeviceInput;
            }
        }

        /// <summary>
        /// Disables touch contact emulation
        /// </summary>
        public void Disable()
        {
            if (m_CurrentState == TouchEmulatorState.Off)
                return;

            m_CurrentState = TouchEmulatorState.Off;

            foreach (TouchDeviceBase device in m_TouchDevices)
            {
                device.OnDeviceInput -= OnDeviceInput;
            }
        }

        private int GetDistance(Point point1, Point point2)
        {
            double pointDistanceXSquared = (point2.X - point1.X) * (point2.X - point1.X);
            double pointDistanceYSquared = (point2.Y - point1.Y) * (point2.Y - point1.Y);
            // Truncated toward zero; for example, offsets (3,4) give 5 and (1,1) give 1.
            return (int)Math.Sqrt(pointDistanceXSquared + pointDistanceYSquared);
        }

        /// <summary>
        /// Start recording contact events to a file 
        /// </summary>
        /// <param name="filename">The filename to record to</param>
        public void StartRecord(string filename)
        {
            if (m_CurrentState == TouchEmulatorState.Off)
                return;

            // Only Idle can start a recording; Playback, Select, Stats or an active recording make
            // this call do nothing.
            if (m_CurrentState == TouchEmulatorState.Idle)
            {
                try
                {
                    // set filename
                    m_CurrentFile = filename;

                    // delete previous file if any (instead of replacing)
                    if (File.Exists(m_CurrentFile))
                        File.Delete(m_CurrentFile);
                    m_Frames.Clear();

                    // update state
                    m_CurrentState = TouchEmulatorState.Recording;

                    // Timestamps are Environment.TickCount minus this value.
                    m_BaseTime = Environment.TickCount;

                }
                catch (Exception ex)
                {
                    // A failed delete leaves the emulator Idle, and nothing is recorded.
                    Debug.WriteLine(ex.Message);
                    m_CurrentState = TouchEmulatorState.Idle;
                }
            }

            return;
        }

        /// <summary>
        /// Stop the current operation mode. If recording, write contacts
        /// to file.
        /// </summary>
        public void Stop()
        {
            switch (m_CurrentState)
            {
                case TouchEmulatorState.Off:
                case TouchEmulatorState.Idle:
                    break;

                case TouchEmulatorState.Playback:
                case TouchEmulatorState.Select:
                case TouchEmulatorState.Stats:
                    m_PlaybackTimer.Stop();
                    m_CurrentState = TouchEmulatorState.Idle;
                    break;

                case TouchEmulatorState.Recording:
                    // add a synthetic State.Up event on stop
                    // This is to handle the case where the last button press record is a State.Move event
                    TouchContact syntheticEvent = new TouchContact(null, -1);
                    // Dummy values for public fields that can be serialized/deserialized via csv file
                    syntheticEvent.Position = new Point(-1, -1);
                    syntheticEvent.State = TouchContactState.TouchContactUp;
                    // Routing through OnDeviceInput gives the Up a timestamp and a frame like real
                    // input. It also creates m_CurrentFrame when nothing was recorded, so the
                    // enqueue below never adds null.
                    OnDeviceInput(syntheticEvent);

                    m_Frames.Enqueue(m_CurrentFrame);
                    
                    m_CurrentFrame = null;

                    try
                    {
                        // The file is written only here, so all frames stay in memory until Stop.
                        // File.CreateText replaces any existing content.
                        using (StreamWriter stream = File.CreateText(m_CurrentFile))
                        {
                            // write header column
                            stream.WriteLine(TouchContactFrame.CSV_FORMAT);

                            // write out contacts
                            foreach (TouchContactFrame frame in m_Frames)
                            {
                                frame.Serialize(stream);
                            }
                            stream.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine(ex.Message);
                        // On a write failure the recording is lost, and the state still returns to
                        // Idle.
                        m_CurrentState = TouchEmulatorState.Idle;
                    }

                    // update state
                    m_CurrentState = TouchEmulatorState.Idle;
                    break;

            }
        }

        /// <summary>
        /// Starts playback of contacts from a file
        /// </summary>
        /// <param name="filename">The filename to playback from</param>
        public void StartPlayback(string filename)
        {
            if (m_CurrentState == TouchEmulatorState.Off)
                return;
            
            if (m_CurrentState == TouchEmulatorState.Idle)
            {
                m_CurrentFile = filename;
                m_Frames.Clear();

                try
                {
                    using (StreamReader reader = File.OpenText(m_CurrentFile))
                    {

                        // read the header to get to the real data (first line)
                        reader.ReadLine();

                        // create queue of contacts from file
                        while (!reader.EndOfStream)
                        {
                            // Each frame constructor consumes its own lines from the reader until
                            // the end of the stream.
                            m_Frames.Enqueue(new TouchContactFrame(reader));
                        }
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.Message);
                    m_CurrentFile = null;
                    // If the file cannot be read, the state stays Idle and no timer starts.
                    return;
                }

                //If the queue is 0, don't do anything
                if (m_Frames.Count == 0)
                    return;

                // Reached only with at least one frame, so the first tick always has a frame to
                // dequeue.
                m_CurrentState = TouchEmulatorState.Playback;

                //Set the base time to the first frame's time
                m_BaseTime = m_Frames.Peek().Time;

                m_PlaybackTimer = new DispatcherTimer();
                m_PlaybackTimer.Tick += new EventHandler(OnPlaybackTick);
                // The first tick waits for the first frame's recorded offset; for example, 120 ms
                // when the first contact came 120 ms after StartRecord.
                m_PlaybackTimer.Interval = TimeSpan.FromMilliseconds(m_BaseTime);

                m_PlaybackTimer.Start();
            }
        }

        /// <summary>
        /// Event called when a new frame of playback needs to be read from the 
        /// file and dispatched.
        /// </summary>
        private void OnPlaybackTick(object sender, EventArgs e)
        {
            // Stop halts the timer itself; a tick already queued ends here.
            if(this.m_CurrentState != TouchEmulatorState.Playback)
            {
                m_PlaybackTimer.Stop();
                return;
            }

            if (m_EmulateTouchDevice == null)
            {
                // if no touch device configured for playback, stop this madness
                m_PlaybackTimer.Stop();
                m_CurrentState = TouchEmulatorState.Idle;
                return;
            }

            // The queue is never empty here, because playback starts with frames and stops as soon
            // as the queue drains.
            TouchContactFrame frame = m_Frames.Dequeue();
            foreach( TouchContact contact in frame.Contacts)
            {
                m_EmulateTouchDevice.EmulateContact(contact);
            }
          

            if (m_Frames.Count == 0)
            {
                // we're done, notify any listeners
                m_PlaybackTimer.Stop();
                // The state is Idle before PlaybackFinished is raised, so handlers may start a new
                // operation.
                m_CurrentState = TouchEmulatorState.Idle;
                if (PlaybackFinished != null)
                    PlaybackFinished(this, new EventArgs());
            }
            else
            {
                // Each interval is the gap between consecutive frame times, so replay follows the
                // recorded timing. For example, frames at 120 and 155 ms give 35 ms.
                long nextTime = m_Frames.Peek().Time;
                // we're not done, we need reset tick to wait the next contact
                // doing this because sometimes we may lose some ticks
                m_PlaybackTimer.Interval = TimeSpan.FromMilliseconds(nextTime - m_BaseTime);
                m_BaseTime = nextTime;
            }
         
        }
    }
}
