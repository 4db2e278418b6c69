using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace mivaVel.Testing
{
    /// <summary>
    /// A named snapshot of application state, made of properties in the order they were attached.
    /// Two milestones are equal when their names and their property lists match in order.
    /// </summary>
    public class Milestone
    {
        private const string MILESTONE = "Milestone";
        private const string NAME = "Name";

        private string m_Name;
        private List<MilestoneProperty> m_Properties;

        public Milestone(string name)
        {
            m_Name = name;
            m_Properties = new List<MilestoneProperty>();
        }

        /// <summary>
        /// Reads back an element written by Serialize.
        /// </summary>
        public Milestone(XElement element)
            : this((string)element.Attribute(NAME))
        {
            foreach (XElement property in element.Elements())
            {
                m_Properties.Add(new MilestoneProperty(property));
            }
        }

        public void Attach(MilestoneProperty property)
        {
            m_Properties.Add(property);
        }

        public XElement Serialize()
        {
            XElement element = new XElement(MILESTONE, new XAttribute(NAME, m_Name));

            foreach (MilestoneProperty property in m_Properties)
            {
                element.Add(property.Serialize());
            }

            return element;
        }

        public override bool Equals(object obj)
        {
            Milestone other = obj as Milestone;

            if (other == null)
                return false;

            return m_Name == other.m_Name && m_Properties.SequenceEqual(other.m_Properties);
        }

        public override int GetHashCode()
        {
            int hash = (m_Name == null) ? 0 : m_Name.GetHashCode();

            foreach (MilestoneProperty property in m_Properties)
            {
                hash = hash * 31 + property.GetHashCode();
            }

            return hash;
        }
    }
}
