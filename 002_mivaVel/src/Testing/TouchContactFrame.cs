/*
 * Holds one frame of recorded touch contacts and moves it to and from a text stream, one
 * comma-separated line per contact with the thirteen fields named in CSV_FORMAT, and a blank line
 * ending the frame. The stream constructor reads lines until that blank line or the end of the
 * stream, so one reader over a file of many frames can build them one after another. Serialize
 * writes the same layout back and closes with the blank line the reader stops on.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Globalization;
using System.IO;
using mivaVel.Input;
using System.Windows.Controls;
using mivaVel.Resources;

namespace mivaVel.Testing
{
    class TouchContactFrame
    {

        /// <summary>
        /// Column names in the order that both Serialize and the reading constructor use; there are
        /// thirteen, which matches the field count the reader requires.
        /// </summary>
        public const string CSV_FORMAT = "ID,TimeStampTicks,State,Position-X,Position-Y,Velocity-X,Velocity-Y,Size-Width,Size-Height,Angle,Intensity,AxisAlignedSize-Width,AxisAlignedSize-Height";
        private const char DELIMITER = ',';

        /// <summary>
        /// Timestamp in ticks. When read from a stream it is the last parsed contact's
        /// TimeStampTicks, and it stays 0 when the frame holds no valid line.
        /// </summary>
        private long m_Time;
        public long Time
        {
            get { return m_Time; }
        }

        private List<TouchContact> m_Contacts;
        public List<TouchContact> Contacts
        {
            get { return m_Contacts; }
        }

        public TouchContactFrame(long time)
        {
            m_Time = time;
            m_Contacts = new List<TouchContact>();
        }

        public TouchContactFrame(StreamReader reader)
        {
            m_Time = 0;
            m_Contacts = new List<TouchContact>();

            // Stops at the first empty line, which Serialize writes after each frame, or at the
            // end of the stream. That blank line is consumed, leaving the reader at the start of
            // the next frame.
            for (String line = reader.ReadLine(); line != null && line != ""; line = reader.ReadLine())
            {
                String[] lineValues = line.Split(DELIMITER);
                // A line with any other field count, such as a header or a truncated row, is
                // skipped. A line with thirteen fields but a bad number still throws from Parse.
                if (lineValues.Length != 13)
                {
                    continue;
                }
                TouchContact contact = new TouchContact(null, Int32.Parse(lineValues[0]));
                contact.TimeStampTicks = Int64.Parse(lineValues[1]);
                // Parsing ignores case, so "down" and "Down" both map to the state name that
                // Serialize writes with ToString.
                contact.State = (TouchContactState) Enum.Parse(typeof(TouchContactState), lineValues[2], true);
                contact.Position = new Point(Double.Parse(lineValues[3], CultureInfo.InvariantCulture), Double.Parse(lineValues[4], CultureInfo.InvariantCulture));
                contact.Velocity = new Point(Double.Parse(lineValues[5], CultureInfo.InvariantCulture), Double.Parse(lineValues[6], CultureInfo.InvariantCulture));
                contact.Size = new Size(Double.Parse(lineValues[7], CultureInfo.InvariantCulture), Double.Parse(lineValues[8], CultureInfo.InvariantCulture));
                contact.Angle = Double.Parse(lineValues[9], CultureInfo.InvariantCulture);
                contact.Intensity = Double.Parse(lineValues[10], CultureInfo.InvariantCulture);
                contact.AxisAlignedSize = new Size(Double.Parse(lineValues[11], CultureInfo.InvariantCulture), Double.Parse(lineValues[12], CultureInfo.InvariantCulture));

                m_Contacts.Add(contact);
                // Each contact overwrites the time, so a frame with stamps 100 and then 250 ends
                // with Time 250.
                m_Time = contact.TimeStampTicks;
            }
        }

        /// <summary>
        /// Field order has to match the indices read by the constructor. Numbers are written and
        /// read in the invariant culture, so a decimal comma never splits a field.
        /// </summary>
        public void Serialize(StreamWriter writer)
        {
            
            foreach (TouchContact contact in m_Contacts)
            {
                String line = "";
                line += contact.ID.ToString() + DELIMITER;
                line += contact.TimeStampTicks.ToString() + DELIMITER;
                line += contact.State.ToString() + DELIMITER;
                line += contact.Position.X.ToString(CultureInfo.InvariantCulture) + DELIMITER;
                line += contact.Position.Y.ToString(CultureInfo.InvariantCulture) + DELIMITER;
                line += contact.Velocity.X.ToString(CultureInfo.InvariantCulture) + DELIMITER;
                line += contact.Velocity.Y.ToString(CultureInfo.InvariantCulture) + DELIMITER;
                line += contact.Size.Width.ToString(CultureInfo.InvariantCulture) + DELIMITER;
                line += contact.Size.Height.ToString(CultureInfo.InvariantCulture) + DELIMITER;
                line += contact.Angle.ToString(CultureInfo.InvariantCulture) + DELIMITER;
                line += contact.Intensity.ToString(CultureInfo.InvariantCulture) + DELIMITER;
                line += contact.AxisAlignedSize.Width.ToString(CultureInfo.InvariantCulture) + DELIMITER;
                line += contact.AxisAlignedSize.Height.ToString(CultureInfo.InvariantCulture);
                writer.WriteLine(line);
            }
            // An empty frame writes only this line, which reads back as a frame with no contacts
            // and a Time of 0.
            writer.WriteLine();
        }

    }
}
