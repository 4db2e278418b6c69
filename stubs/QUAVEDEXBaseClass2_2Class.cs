// Stand-in for the touch board's SDK object (a device that is not attached to these machines).
// It reports the boards connected here, none, and never raises a contact.
using System;

namespace QUAVEDEXComWrapperLib {
    
    
    public class QUAVEDEXBaseClass2_2Class : ISBSDKBaseClass2_2, _ISBSDKBaseClass2_2Events_Event {
        
        public event _ISBSDKBaseClass2_2Events_OnMultiPointContactEventHandler OnMultiPointContact;
        
        public QUAVEDEXBaseClass2_2Class() {
        }
        
        public virtual int QUAVEDEXGetConnectedBoardCount() {
            return 0;
        }
        
        /// <summary>
        /// No board, so there is never pending data and OnMultiPointContact is not raised.
        /// </summary>
        public virtual void QUAVEDEXProcessData() {
        }
        
        /// <summary>
        /// No frame holds any contact, so every index is out of range.
        /// </summary>
        public virtual void QUAVEDEXGetContactData(int iIndex, out int iTrackingID, out _SBCSDK_CONTACT_STATE state, out int iTick, out int iType, out float x, out float y, out float dx, out float dy, out float w, out float h, out float orientation, out float intensity, out float pw, out float ph) {
            throw new ArgumentOutOfRangeException("iIndex");
        }
    }
}
