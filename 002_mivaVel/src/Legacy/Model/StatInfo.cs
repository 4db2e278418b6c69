using System.Collections.Generic;
using System.Drawing;

namespace mivaVel.Legacy.Model
{
    /// <summary>
    /// a list of ticks, coordinates and intensities with the same contact id 
    /// </summary>
    public class StatInfo
    {
        #region private fields
        /// <summary>
        /// These are parallel lists: index i of each describes one sample. Add a tick, a coordinate
        /// and an intensity together to keep them aligned.
        /// </summary>
        List<int> m_TickCollection;
        List<Point> m_CoordinateCollection;
        List<int> m_IntensityCollection;
        #endregion

        public StatInfo(Point coordinate, int intensity, int tick)
        {
            m_TickCollection = new List<int>();
            m_TickCollection.Add(tick);
            m_CoordinateCollection = new List<Point>();
            m_CoordinateCollection.Add(coordinate);
            m_IntensityCollection = new List<int>();
            m_IntensityCollection.Add(intensity);
        }

        /// <summary>
        /// Starts with three empty lists, unlike the other constructor, which holds one sample.
        /// </summary>
        public StatInfo()
        {
            m_TickCollection = new List<int>();
            m_CoordinateCollection = new List<Point>();
            m_IntensityCollection = new List<int>();
        }
        /// <summary>
        /// a collection that contains all the time stamp of the point moved
        /// </summary>
        public List<int> TickCollection
        {
            // Getters return the live lists, so a caller's edits change this object. Setters may
            // install a list of a different length.
            get { return m_TickCollection; }
            set { m_TickCollection = value; }
        }

        /// <summary>
        /// a collection that contains all the coordinate of the point moved
        /// </summary>
        public List<Point> CoordinateCollection
        {
            get { return m_CoordinateCollection; }
            set { m_CoordinateCollection = value; }
        }

        /// <summary>
        /// a collection that contains all the intensity of the point moved
        /// </summary>
        public List<int> IntensityCollection
        {
            get { return m_IntensityCollection; }
            set { m_IntensityCollection = value; }
        }
    }
}
