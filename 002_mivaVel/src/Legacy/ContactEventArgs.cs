using System;
using System.Windows;

namespace mivaVel.Legacy
{
    /// <summary>
    /// One contact of a multipoint frame as MultitouchHandler passes it to CompositeContactEvent.
    /// Positions are in screen coordinates.
    /// </summary>
    public class ContactEventArgs : EventArgs
    {
        private int m_ID;
        private Point m_Position;
        private Size m_Size;
        private int m_Intensity;
        private int m_Type;
        private int m_Angle;
        private Size m_PrincipalAxis;
        private int m_Tick;
        private Point m_Velocity;

        public ContactEventArgs(int id, Point position, Size size, int intensity, int type, int angle, Size principalAxis, int tick, Point velocity)
        {
            m_ID = id;
            m_Position = position;
            m_Size = size;
            m_Intensity = intensity;
            m_Type = type;
            m_Angle = angle;
            m_PrincipalAxis = principalAxis;
            m_Tick = tick;
            m_Velocity = velocity;
        }

        public int ID { get { return m_ID; } }
        public Point Position { get { return m_Position; } }
        public Size Size { get { return m_Size; } }
        /// <summary>From 40 to 200.</summary>
        public int Intensity { get { return m_Intensity; } }
        /// <summary>0 finger, 1 eraser, 2 palm; SDG mice send 1.</summary>
        public int Type { get { return m_Type; } }
        /// <summary>From 0 to 180 degrees.</summary>
        public int Angle { get { return m_Angle; } }
        public Size PrincipalAxis { get { return m_PrincipalAxis; } }
        public int Tick { get { return m_Tick; } }
        public Point Velocity { get { return m_Velocity; } }
    }
}
