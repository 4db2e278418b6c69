namespace mivaVel.Legacy.Events
{
    /// <summary>
    /// An event that TouchEmulatorController maps, by its Type, to the command that handles it.
    /// </summary>
    public class MappedEventBase
    {
        private string m_Type;

        public MappedEventBase(string type)
        {
            m_Type = type;
        }

        /// <summary>
        /// The event name the controller looks the command up by.
        /// </summary>
        public string Type
        {
            get { return m_Type; }
        }
    }
}
