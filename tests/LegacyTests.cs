using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using mivaVel.Legacy;
using mivaVel.Legacy.Controller;
using mivaVel.Legacy.Events;
using mivaVel.Legacy.Model;
using mivaVel.TableWCFServiceReference;
using TableService;
using Xunit;

// The emulator test changes the process's current directory, so this collection runs alone.
[CollectionDefinition("Legacy", DisableParallelization = true)]
public class LegacyCollection { }

[Collection("Legacy")]
public class LegacyTests
{
    static ContactRecord Contact(int id, ContactState state, float x, int y)
    {
        return new ContactRecord(id, state, x, y, 0, 0, 10, 10, 0, 90, 10, 10);
    }

    static void Dispatch(string type, int recordTime = 0, params ContactRecord[] contacts)
    {
        TouchEmulatorEvent tev = new TouchEmulatorEvent(type);
        tev.StartTick = Environment.TickCount;
        tev.RecordTime = recordTime;
        tev.ContactRecords.AddRange(contacts);
        TouchEmulatorController.Instance.DispatchEvent(tev);
    }

    // SetupRecord and GenerateStatistics name files after the executable's path below the current
    // directory, as when the program runs from its own folder; the test host is started from
    // "<sdk>/Extensions/../TestHostNetFramework".
    static void InExecutableFolder(Action action)
    {
        string exe = Environment.GetCommandLineArgs()[0];
        int up = exe.IndexOf("/..");
        string previous = Environment.CurrentDirectory;
        Environment.CurrentDirectory = up > 0 ? exe.Substring(0, up) : Path.GetDirectoryName(exe);
        try { action(); }
        finally { Environment.CurrentDirectory = previous; }
    }

    // A culture with a decimal comma, as on a table set up in German.
    static void InGerman(Action action)
    {
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        try { action(); }
        finally { Thread.CurrentThread.CurrentCulture = culture; }
    }

    [Fact]
    public void TouchEmulatorRecordsFramesThatSelectionAndStatisticsReadBack()
    {
        string root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "legacy-emulator");
        if (Directory.Exists(root))
            Directory.Delete(root, true);
        Directory.CreateDirectory(root);
        Registry.SetValue(DorreLin.AltaRenRegistryKey, "ContentDirectory", root + "\\Content\\", RegistryValueKind.String);
        List<string> messages = new List<string>();
        TouchEmulatorModel.Instance.StateMessageChanged += messages.Add;

        // Two frames in the same millisecond (the board is faster than TickCount), then one more.
        InExecutableFolder(() => Dispatch(TouchEmulatorEvent.TOUCH_EMULATOR_SETUP_RECORD));
        Dispatch(TouchEmulatorEvent.TOUCH_EMULATOR_UPDATE_RECORD, 1000, Contact(1, ContactState.DOWN, 100, 200), Contact(2, ContactState.DOWN, 300, 400));
        Dispatch(TouchEmulatorEvent.TOUCH_EMULATOR_UPDATE_RECORD, 1000, Contact(1, ContactState.MOVE, 110, 200), Contact(2, ContactState.MOVE, 300, 410));
        Dispatch(TouchEmulatorEvent.TOUCH_EMULATOR_UPDATE_RECORD, 1040, Contact(1, ContactState.MOVE, 120.5f, 200));
        InGerman(() => Dispatch(TouchEmulatorEvent.TOUCH_EMULATOR_END_RECORD));

        string recording = Directory.GetFiles(Path.Combine(root, "Logs")).Single();
        string[] lines = File.ReadAllLines(recording);
        Assert.Equal(new[] { "1000,1,DOWN,100,200,10,10,0,10,10,90,0,0", "1000,2,DOWN,300,400,10,10,0,10,10,90,0,0",
                             "1000,1,MOVE,110,200,10,10,0,10,10,90,0,0", "1000,2,MOVE,300,410,10,10,0,10,10,90,0,0", "",
                             "1040,1,MOVE,120.5,200,10,10,0,10,10,90,0,0", "" }, lines.Skip(1));

        Dispatch(TouchEmulatorEvent.TOUCH_EMULATOR_SELECT_FILE_BACKWARD);
        Dispatch(TouchEmulatorEvent.TOUCH_EMULATOR_SELECT_FILE_FORWARD);
        Assert.Equal("Selected: " + Path.GetFileName(recording), messages.Last());

        // A second recording, an hour old: statistics only take files older than a week.
        InExecutableFolder(() => Dispatch(TouchEmulatorEvent.TOUCH_EMULATOR_SETUP_RECORD));
        Dispatch(TouchEmulatorEvent.TOUCH_EMULATOR_UPDATE_RECORD, 2000, Contact(5, ContactState.DOWN, 10, 10));
        Dispatch(TouchEmulatorEvent.TOUCH_EMULATOR_UPDATE_RECORD, 2050, Contact(5, ContactState.MOVE, 20, 10));
        Dispatch(TouchEmulatorEvent.TOUCH_EMULATOR_END_RECORD);
        string recent = Directory.GetFiles(Path.Combine(root, "Logs")).Single(f => Path.GetFileName(f) != Path.GetFileName(recording));
        File.SetLastWriteTime(recording, DateTime.Now.AddDays(-8));
        File.SetLastWriteTime(recent, DateTime.Now.AddHours(-1));
        // A third, over a week old, recorded without touches: only its header.
        InExecutableFolder(() => Dispatch(TouchEmulatorEvent.TOUCH_EMULATOR_SETUP_RECORD));
        Dispatch(TouchEmulatorEvent.TOUCH_EMULATOR_END_RECORD);
        string empty = Directory.GetFiles(Path.Combine(root, "Logs")).Except(new[] { recording, recent }).Single();
        File.SetLastWriteTime(empty, DateTime.Now.AddDays(-8));

        InExecutableFolder(() => InGerman(() => Dispatch(TouchEmulatorEvent.TOUCH_EMULATOR_GENERATE_STATISTICS)));

        // Three frames (two of two contacts, one of one) of two touches over 40 ms: touch 1 lasts
        // 40 ms, touch 2 the 1 ms between the two frames of its millisecond, 20 ms on average;
        // they move 20 and 10 pixels, 15 on average; 5/3 contacts a frame, mostly 2.
        string stat = Directory.GetFiles(Path.Combine(root, "Stat")).Single(f => Path.GetFileName(f) != "Summary.csv");
        Assert.StartsWith(Path.GetFileName(recording) + "_", Path.GetFileName(stat));
        string[] statLines = File.ReadAllLines(stat);
        Assert.Equal("2,20,15,90,1.66666666666667,2,40", statLines[4]);
        Assert.Equal(new[] { "Number of Contacts,Frequency", "1,1", "2,2" }, statLines.Skip(6).Take(3));

        // The emulator is idle again and keeps the selected file: the next playback and selection
        // are carried out.
        messages.Clear();
        Dispatch(TouchEmulatorEvent.TOUCH_EMULATOR_PLAYBACK_FILE);
        Assert.Equal(new[] { "Playing: " + Path.GetFileName(empty), "" }, messages);
        messages.Clear();
        Dispatch(TouchEmulatorEvent.TOUCH_EMULATOR_SELECT_FILE_BACKWARD);
        Assert.StartsWith("Selected: ", messages.Single());
    }

    static int ServicePort()
    {
        using (TableWCFServiceClient client = new TableWCFServiceClient())
            return client.Endpoint.Address.Uri.Port;
    }

    [Fact]
    public void DorreLinSettingsAreReadBack()
    {
        CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
        try
        {
            DorreLin.TableLocale = "fr-FR";
            Assert.Equal("fr-FR", DorreLin.TableLocale);
            Assert.Equal(0x40C, Registry.GetValue(DorreLin.SMARTNotebookLanguageKey, "LanguageId", null));
            Assert.Equal(0x40C, Registry.GetValue(DorreLin.SMARTNotebookLanguageKey, "HandwritingId", null));
            Assert.Equal(0x40C, Registry.GetValue(DorreLin.SMARTNotebookLanguageKey, "SpellCheckId", null));
            DorreLin.TableLocale = "ru-RU";
            Assert.Equal(0x419, Registry.GetValue(DorreLin.SMARTNotebookLanguageKey, "LanguageId", null));
            Assert.Equal(0x409, Registry.GetValue(DorreLin.SMARTNotebookLanguageKey, "SpellCheckId", null));
        }
        finally
        {
            Thread.CurrentThread.CurrentUICulture = culture;
        }

        DorreLin.TotalLearners = 4;
        DorreLin.TotalLearners = 9;
        DorreLin.TotalLearners = 0;
        Assert.Equal(4, DorreLin.TotalLearners);

        DorreLin.EnableLogging = true;
        Assert.Equal("True", Registry.GetValue(DorreLin.AltaRenRegistryKey, "EnableLogging", null));
        Assert.True(DorreLin.EnableLogging);
        DorreLin.EnableLogging = false;
        Assert.False(DorreLin.EnableLogging);
    }

    [Fact]
    public void DorreLinShutdownVolumeAndMuteGoThroughTheTableService()
    {
        int port = ServicePort();
        Assert.Equal(-1, DorreLin.ShutdownStatus);

        using (TableServiceHost host = new TableServiceHost(port, "TMM"))
        {
            DorreLin.StartShutdown();
            int left = DorreLin.ShutdownStatus;
            Assert.InRange(left, 1, TableServiceHost.DefaultCountdownSeconds);
            DorreLin.StopShutdown();
            Assert.Equal(-1, host.Service.GetShutdownCountdown());

            DorreLin.Volume = 0.25;
            Assert.Equal(0.25, host.Service.GetVolume());
            Assert.Equal(0.25, DorreLin.Volume);
            DorreLin.Mute = true;
            Assert.True(host.Service.GetMute());
            Assert.True(DorreLin.Mute);
        }

        // Without the TMM tag the table's own audio is used, not the service's.
        using (TableServiceHost host = new TableServiceHost(port))
        {
            DorreLin.Volume = 0.75;
            DorreLin.Mute = true;
            Assert.NotEqual(0.75, host.Service.GetVolume());
            Assert.False(host.Service.GetMute());
        }
    }
}
