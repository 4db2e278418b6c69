namespace QUAVEDEXComWrapperLib {
    
    
    /// <summary>
    /// Numeric values cross the COM boundary as plain integers, so each member must keep its exact
    /// value; renumbering or reordering silently mismatches the SDK.
    /// </summary>
    public enum _SBCSDK_TOOL_TYPE {
        
        SBC_NO_TOOL = 0,
        
        SBC_PEN = 1,
        
        SBC_ERASER = 2,
        
        SBC_RECTANGLE = 3,
        
        SBC_LINE = 4,
        
        SBC_CIRCLE = 5,
        
        SBC_POLYGON = 6,
    }
    
    /// <summary>
    /// Only SBC_BOARD_OPEN is zero, so a default-initialized field reads as open rather than as an
    /// error state.
    /// </summary>
    public enum _SBCSDK_BOARD_STATUS {
        
        SBC_BOARD_OPEN = 0,
        
        SBC_BOARD_CLOSED = 1,
        
        SBC_BOARD_DEVICE_IN_USE = 2,
        
        SBC_BOARD_DEVICE_NOT_FOUND = 3,
        
        SBC_BOARD_DEVICE_NOT_PRESENT = 4,
        
        SBC_BOARD_NO_DATA = 5,
        
        SBC_BOARD_ANALYZING_DATA = 6,
        
        SBC_BOARD_NOT_RESPONDING = 7,
        
        SBC_BOARD_DISABLED = 8,
        
        SBC_BOARD_USB_UNPLUGGED = 9,
    }
    
    /// <summary>
    /// Values 0 through 7 are contiguous; SBC_MOUSE_NEXT_CLICK_NOT_SET is the placeholder for no
    /// pending click.
    /// </summary>
    public enum _SBCSDK_MOUSE_STATE {
        
        /// <summary>
        /// left mouse down
        /// </summary>
        SBC_MOUSE_LEFT_CLICK = 0,
        
        /// <summary>
        /// middle mouse down
        /// </summary>
        SBC_MOUSE_MIDDLE_CLICK = 1,
        
        /// <summary>
        /// right mouse down
        /// </summary>
        SBC_MOUSE_RIGHT_CLICK = 2,
        
        /// <summary>
        /// left mouse down + CTRL Key
        /// </summary>
        SBC_MOUSE_CTRL_CLICK = 3,
        
        /// <summary>
        /// left mouse down + ALT Key
        /// </summary>
        SBC_MOUSE_ALT_CLICK = 4,
        
        /// <summary>
        /// left mouse down + SHIFT Key
        /// </summary>
        SBC_MOUSE_SHIFT_CLICK = 5,
        
        SBC_MOUSE_FLOAT_CLICK = 6,
        
        /// <summary>
        /// no click (dummy mouse state)
        /// </summary>
        SBC_MOUSE_NEXT_CLICK_NOT_SET = 7,
    }
    
    /// <summary>
    /// A zero-initialized contact reads as SBCSDK_CONTACT_NONE, not as a down or up phase.
    /// </summary>
    public enum _SBCSDK_CONTACT_STATE {
        
        SBCSDK_CONTACT_NONE = 0,
        
        SBCSDK_CONTACT_DOWN = 1,
        
        SBCSDK_CONTACT_MOVE = 2,
        
        SBCSDK_CONTACT_UP = 3,
        
        SBCSDK_CONTACT_HOVER = 4,
    }
    
    /// <summary>
    /// Zero is SBCME_DEFAULT, so an unset flag falls back to default behaviour.
    /// </summary>
    public enum _SBCSDK_MOUSE_EVENT_FLAG {
        
        SBCME_DEFAULT = 0,
        
        SBCME_ALWAYS = 1,
        
        SBCME_NEVER = 2,
    }
    
    /// <summary>
    /// Zero means no tool is lifted from the tray.
    /// </summary>
    public enum _SBCSDK_PEN_TRAY_TOOL {
        
        SBCSDK_PTT_NONE = 0,
        
        SBCSDK_PTT_ERASER = 1,
        
        SBCSDK_PTT_BLACK_PEN = 2,
        
        SBCSDK_PTT_BLUE_PEN = 3,
        
        SBCSDK_PTT_RED_PEN = 4,
        
        SBCSDK_PTT_GREEN_PEN = 5,
    }
    
    /// <summary>
    /// The board's SDK object. Contacts are read by index after OnMultiPointContact reports how
    /// many the last processed frame holds.
    /// </summary>
    public interface ISBSDKBaseClass2_2 {
        
        int QUAVEDEXGetConnectedBoardCount();
        
        /// <summary>
        /// Reads the board's pending data; raises OnMultiPointContact with the frame's contact count.
        /// </summary>
        void QUAVEDEXProcessData();
        
        void QUAVEDEXGetContactData(int iIndex, out int iTrackingID, out _SBCSDK_CONTACT_STATE state, out int iTick, out int iType, out float x, out float y, out float dx, out float dy, out float w, out float h, out float orientation, out float intensity, out float pw, out float ph);
    }
    
    public delegate void _ISBSDKBaseClass2_2Events_OnMultiPointContactEventHandler(int iCount);
    
    public interface _ISBSDKBaseClass2_2Events_Event {
        
        event _ISBSDKBaseClass2_2Events_OnMultiPointContactEventHandler OnMultiPointContact;
    }
}
