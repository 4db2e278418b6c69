using mivaVel.Controls;
using System.Windows;

namespace mivaVel.Legacy.Model
{
    /// <summary>
    /// Structure of small clusters of pixels associated with a participant or eraser file touching the interactive surface.
    /// </summary>
    public class ContactRecord
    {
        #region private fields
        /// <summary>
        /// A record is immutable. Fields are set only by the constructor and read through get-only
        /// properties, so a new position or state for a contact needs a new record.
        /// </summary>
        private int iId = 0;
        private ContactState contactState;
        private float fX = 0;
        private float fY = 0;
        private float fVelocityX = 0;
        private float fVelocityY = 0;
        private float fWidth = 0;
        private float fHeight = 0;
        private float fPCAAngle = 0;
        private float fIntensity = 0;
        private float fPCAWidth = 0;
        private float fPCAHeight = 0;
        #endregion


        /// <param name="iId">Unique ID representing this contact point.</param>
        /// <param name="contactState">State of the contact.</param>
        /// <param name="fX">X location of contact. Values should be between 0 and 1. 
        /// A value of 0 on the X axis means the leftmost pixel of input. A value of 1 on the X axis means the rightmost pixel of input.</param>
        /// <param name="fY">Y location of contact. Values should be between 0 and 1.
        /// A value of 0 on the Y axis means the top-most pixel of input. A value of 1 on the Y axis means the bottom-most pixel of input.</param>
        /// <param name="fVelocityX">Change in X value since last received data. Values should be between 0 and 1.
        /// A value of 0 means positive X movement is exactly one column of input every time a new input was received. 
        /// A value of 1 means positive X movement is equal to the width of the interactive surface every time a new input was received.</param>
        /// <param name="fVelocityY">Change in Y value since last received data. Values should be between 0 and 1.
        /// A value of 0 means positive Y movement is one pixel row every time a new input was received. 
        /// A value of 1 means positive Y movement is equal to the height of the interactive surface every time a new input was received.</param>
        /// <param name="fWidth">Width of the contact area as a value between 0 and 1</param>
        /// <param name="fHeight">Height of the contact area as a value between 0 and 1</param>
        /// <param name="fPCAAngle">The angle (in degrees) of the PCA.</param>
        /// <param name="fIntensity">Average color intensity.</param>
        /// <param name="fPCAWidth">The major axis of the PCA.</param>
        /// <param name="fPCAHeight">The minor axis of the PCA.</param>
        public ContactRecord(int iId, 
                                    ContactState contactState,
                                    float fX,
                                    float fY,
                                    float fVelocityX,
                                    float fVelocityY,
                                    float fWidth,
                                    float fHeight,
                                    float fPCAAngle,
                                    float fIntensity,
                                    float fPCAWidth,
                                    float fPCAHeight)
        {

            // assign member fields
            this.iId = iId;
            // Values are stored exactly as passed. Nothing here clamps or checks the 0 to 1
            // ranges, so callers must supply normalized X, Y, Width and Height themselves.
            this.contactState = contactState;
            this.fX = fX;
            this.fY = fY;
            this.fVelocityX = fVelocityX;
            this.fVelocityY = fVelocityY;
            this.fWidth = fWidth;
            this.fHeight = fHeight;
            this.fPCAAngle = fPCAAngle;
            this.fIntensity = fIntensity;
            this.fPCAWidth = fPCAWidth;
            this.fPCAHeight = fPCAHeight;
        }
        /// <summary>
        /// Records with the same ID describe the same contact over time. StatInfo collects the
        /// samples of one contact id.
        /// </summary>
        public int ID
        {
            get
            {
                return iId;
            }
        }


        public ContactState ContactState
        {
            get
            {
                return contactState;
            }
        }
        /// <summary>
        /// X and Y are fractions of the input size, not pixels. For example, on an input 1000
        /// columns wide, an X of 0.25 lies near column 250.
        /// </summary>
        public float X
        {
            get
            {
                return fX;
            }
        }
        public float Y
        {
            get
            {
                return fY;
            }
        }
        /// <summary>
        /// Velocities are returned as given. Nothing here derives them from successive X or Y
        /// values.
        /// </summary>
        public float VelocityX
        {
            get
            {
                return fVelocityX;
            }
        }
        public float VelocityY
        {
            get
            {
                return fVelocityY;
            }
        }
        public float Width
        {
            get
            {
                return fWidth;
            }
        }
        public float Height
        {
            get
            {
                return fHeight;
            }
        }
        public float PCAAngle
        {
            get
            {
                return fPCAAngle;
            }
        }
        public float Intensity
        {
            get
            {
                return fIntensity;
            }
        }
        /// <summary>
        /// PCAWidth is the major axis and PCAHeight the minor one, per the constructor
        /// documentation. Nothing here enforces that PCAWidth is the larger.
        /// </summary>
        public float PCAWidth
        {
            get
            {
                return fPCAWidth;
            }
        }
        public float PCAHeight
        {
            get
            {
                return fPCAHeight;
            }
        }
    }
}
