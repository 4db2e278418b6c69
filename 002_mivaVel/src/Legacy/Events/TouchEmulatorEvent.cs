using System.Collections.Generic;
using mivaVel.Legacy.Model;

namespace mivaVel.Legacy.Events
{
    /// <summary>
    /// Carries what the touch emulator commands read: the start tick of a recording, the time and
    /// contacts of one recorded frame, and the handler that plays a file back.
    /// </summary>
    public class TouchEmulatorEvent : MappedEventBase
    {
        public const string TOUCH_EMULATOR_PLAYBACK_FILE = "TouchEmulatorPlaybackFile";
        public const string TOUCH_EMULATOR_STOP_PLAY = "TouchEmulatorStopPlay";
        public const string TOUCH_EMULATOR_SETUP_RECORD = "TouchEmulatorSetupRecord";
        public const string TOUCH_EMULATOR_UPDATE_RECORD = "TouchEmulatorUpdateRecord";
        public const string TOUCH_EMULATOR_END_RECORD = "TouchEmulatorEndRecord";
        public const string TOUCH_EMULATOR_SELECT_FILE_FORWARD = "TouchEmulatorSelectFileForward";
        public const string TOUCH_EMULATOR_SELECT_FILE_BACKWARD = "TouchEmulatorSelectFileBackward";
        public const string TOUCH_EMULATOR_GENERATE_STATISTICS = "TouchEmulatorGenerateStatistics";

        private int m_StartTick;
        private int m_RecordTime;
        // A new list per event: UpdateRecord keeps the list it is given as the frame.
        private List<ContactRecord> m_ContactRecords = new List<ContactRecord>();
        private MultitouchHandler m_MultiTouchHandlerInstance;

        public TouchEmulatorEvent(string type)
            : base(type)
        {
        }

        /// <summary>
        /// Environment.TickCount when the recording was set up.
        /// </summary>
        public int StartTick
        {
            get { return m_StartTick; }
            set { m_StartTick = value; }
        }

        /// <summary>
        /// Milliseconds from the handler's start to this frame; the frame's key in the recording.
        /// </summary>
        public int RecordTime
        {
            get { return m_RecordTime; }
            set { m_RecordTime = value; }
        }

        public List<ContactRecord> ContactRecords
        {
            get { return m_ContactRecords; }
        }

        public MultitouchHandler MultiTouchHandlerInstance
        {
            get { return m_MultiTouchHandlerInstance; }
            set { m_MultiTouchHandlerInstance = value; }
        }
    }
}
