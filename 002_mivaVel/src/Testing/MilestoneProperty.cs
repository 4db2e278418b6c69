/*
 * Holds one name/value pair that a Milestone keeps in attach order, writes as a Property element
 * with Name and Value attributes, and rebuilds from such an element. Equality and hashing compare
 * both strings by value, which is what lets Milestone's SequenceEqual match two property lists.
 */
using System.Xml.Linq;

namespace mivaVel.Testing
{
    /// <summary>
    /// One name/value pair of a Milestone.
    /// </summary>
    public class MilestoneProperty
    {
        private const string PROPERTY = "Property";
        private const string NAME = "Name";
        private const string VALUE = "Value";

        private string m_Name;
        private string m_Value;

        public MilestoneProperty(string name, string value)
        {
            m_Name = name;
            m_Value = value;
        }

        /// <summary>
        /// A missing attribute becomes null through the explicit string conversion.
        /// </summary>
        internal MilestoneProperty(XElement element)
            : this((string)element.Attribute(NAME), (string)element.Attribute(VALUE))
        {
        }

        internal XElement Serialize()
        {
            // Name and value must both be non-null here, because XAttribute rejects a null value.
            return new XElement(PROPERTY, new XAttribute(NAME, m_Name), new XAttribute(VALUE, m_Value));
        }

        public override bool Equals(object obj)
        {
            MilestoneProperty other = obj as MilestoneProperty;

            if (other == null)
                return false;

            return m_Name == other.m_Name && m_Value == other.m_Value;
        }

        public override int GetHashCode()
        {
            return ((m_Name == null) ? 0 : m_Name.GetHashCode()) * 31 + ((m_Value == null) ? 0 : m_Value.GetHashCode());
        }
    }
}
