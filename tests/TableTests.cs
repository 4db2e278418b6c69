/*
 * Exercises four parts of the mivaVel content code: Milestone equality after an XML round trip,
 * ContentConverter choosing and chaining converters, ContentManager's number and date parsing
 * under a decimal-comma culture, and TouchContactEmulator keeping recordings apart. The converter
 * and emulator tests work in a fresh temporary folder that is deleted in finally. The parsing test
 * restores the previous culture afterwards.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml.Linq;
using mivaVel.Content;
using mivaVel.ContentConverter;
using mivaVel.Testing;
using Xunit;

public class TableTests
{
    /// <summary>
    /// An application's converter from one content version to the next: it reads config.xml and
    /// writes it back with the next version.
    /// </summary>
    class VersionConverter : IConverter
    {
        private string m_From;
        private string m_To;
        private List<string> m_Log;
        /// <summary>
        /// Deserialize sets this and Serialize reads it, so Serialize must follow Deserialize on
        /// the same instance or it fails on a null document.
        /// </summary>
        private XDocument m_Config;

        public VersionConverter(string from, string to, List<string> log)
        {
            m_From = from;
            m_To = to;
            m_Log = log;
        }

        /// <summary>
        /// A converter accepts only content at exactly its source version, and it ignores the
        /// directory.
        /// </summary>
        public bool CheckVersion(string dir, string ver) { return ver == m_From; }

        public bool Deserialize(string dir)
        {
            // The path is joined by plain concatenation, so dir must end in a directory separator,
            // as the test's folder path does.
            m_Config = XDocument.Load(dir + "config.xml");
            return true;
        }

        public bool Serialize(string dir)
        {
            m_Config.Root.SetAttributeValue("version", m_To);
            m_Config.Save(dir + "config.xml");
            // The log records each completed step in order, which is how the test sees which steps
            // ran and in what direction.
            m_Log.Add(m_From + ">" + m_To);
            return true;
        }
    }

    [Fact]
    public void MilestoneReadBackEqualsRecordedAndDiffersWithAnotherValue()
    {
        Milestone recorded = new Milestone("Handle-Audio");
        recorded.Attach(new MilestoneProperty("File-extension", ".wav"));
        recorded.Attach(new MilestoneProperty("Audio-mode", "file"));
        Milestone other = new Milestone("Handle-Audio");
        other.Attach(new MilestoneProperty("File-extension", ".wav"));
        other.Attach(new MilestoneProperty("Audio-mode", "speak"));

        // The milestone goes through its XML text and back, so equality and the hash must come
        // from names and property values rather than object identity.
        Milestone readBack = new Milestone(XElement.Parse(recorded.Serialize().ToString()));

        Assert.True(readBack.Equals(recorded));
        Assert.Equal(recorded.GetHashCode(), readBack.GetHashCode());
        Assert.False(readBack.Equals(other));
    }

    [Fact]
    public void ConvertRunsFromTheConverterAcceptingTheVersionAndFailsWhenNoneDoes()
    {
        // The trailing separator is needed by the dir + "config.xml" joins in the converters.
        string dir = Path.Combine(Path.GetTempPath(), "TableTests-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        Directory.CreateDirectory(dir);
        try
        {
            List<string> log = new List<string>();
            // Newest first, as Run walks down the list and converts back up it.
            List<IConverter> converters = new List<IConverter>
            {
                new VersionConverter("3", "4", log),
                new VersionConverter("2", "3", log),
                new VersionConverter("1", "2", log),
            };

            File.WriteAllText(dir + "config.xml", "<TableApplication version=\"2\" />");
            // Trace for version 2: the list is walked from 3>4 down until 2>3 accepts. Steps then
            // run back up, 2>3 and then 3>4, which leaves version 4 in the file.
            Assert.True(ContentConverter.Convert(converters, dir));
            Assert.Equal(new[] { "2>3", "3>4" }, log);
            Assert.Equal("4", XDocument.Load(dir + "config.xml").Root.Attribute("version").Value);

            log.Clear();
            File.WriteAllText(dir + "config.xml", "<TableApplication version=\"0\" />");
            // No converter accepts version 0, so Convert returns false and no Serialize ran.
            Assert.False(ContentConverter.Convert(converters, dir));
            Assert.Empty(log);
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void ContentManagerParsesInvariantNumbersAndWholeHourGmtDates()
    {
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Assert.Equal(2.5, ContentManager.ToDouble("2.5"));
            Assert.Equal(-1500.0, ContentManager.ToDouble("-1.5e3"));
            Assert.Throws<FormatException>(() => ContentManager.ToDouble("1,500"));
            Assert.Throws<FormatException>(() => ContentManager.ToDouble("abc"));

            // 13:30 at GMT+0200 is 11:30 UTC. The +0530 case shows that only whole-hour offsets in
            // this textual layout are accepted, and other layouts fail.
            Assert.Equal(new DateTime(2009, 6, 15, 11, 30, 0),
                ContentManager.ToDateTime("Mon Jun 15 13:30:00 GMT+0200 2009").ToUniversalTime());
            Assert.Throws<FormatException>(() => ContentManager.ToDateTime("Mon Jun 15 13:30:00 GMT+0530 2009"));
            Assert.Throws<FormatException>(() => ContentManager.ToDateTime("2009-06-15 13:30:00"));
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }

    [Fact]
    public void EachTouchRecordingHoldsOnlyItsOwnFrames()
    {
        string dir = Path.Combine(Path.GetTempPath(), "TableTests-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        Directory.CreateDirectory(dir);
        try
        {
            // Each recording holds only its closing Up, also one made after a stopped playback.
            TouchContactEmulator emulator = new TouchContactEmulator();
            emulator.StartRecord(dir + "first.csv");
            emulator.Stop();
            emulator.StartRecord(dir + "second.csv");
            emulator.Stop();
            emulator.StartPlayback(dir + "first.csv");
            emulator.Stop();
            emulator.StartRecord(dir + "third.csv");
            emulator.Stop();
            foreach (string file in new[] { "second.csv", "third.csv" })
            {
                string[] lines = File.ReadAllLines(dir + file);
                // Exactly three lines are expected: any frame carried over from an earlier
                // recording or from the playback would make the file longer.
                Assert.Equal(3, lines.Length);
                Assert.StartsWith("-1,", lines[1]);
            }
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }
}
