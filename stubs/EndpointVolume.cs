// Stand-in for Windows Core Audio's endpoint volume of the default playback device (a device
// these machines do not have). It holds a master volume from 0 to 1 and a mute flag.
// Compiled into mivaVel (linked from 002_mivaVel/mivaVel.csproj), in DorreLin's namespace.
using System;

namespace mivaVel.Legacy
{
    public class EndpointVolume : IDisposable
    {
        private float m_MasterVolume = 1.0f;
        private bool m_Mute = false;

        /// <summary>
        /// The master volume level, from 0 to 1.
        /// </summary>
        public float MasterVolume
        {
            get { return m_MasterVolume; }
            set { m_MasterVolume = value; }
        }

        public bool Mute
        {
            get { return m_Mute; }
            set { m_Mute = value; }
        }

        public void Dispose()
        {
        }
    }
}
