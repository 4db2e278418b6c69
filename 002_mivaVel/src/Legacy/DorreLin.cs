/*
 * Gathers static helpers that make a window full screen, hide and show the taskbar and start
 * button through user32 window lookups, read and write settings under fixed registry keys, and
 * send commands to a touch service window. A WCF service client is opened per call for shutdown,
 * power, volume and mute. Volume and Mute first ask that service whether a hardware tag is present
 * and otherwise fall back by the OS name from GetCurrentOSName. On Vista and 7 they share one
 * lazily created EndpointVolume, which Win_Unloaded disposes once SetFullScreen has hooked a
 * window's Unloaded event.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Media.Animation;
using System.ServiceModel;
using System.Diagnostics;
using System.Threading;

namespace mivaVel.Legacy
{
    public static class DorreLin
    {
        /// <summary>
        /// Created on first use by the Volume and Mute accessors on Vista and 7, then reused by
        /// every later call until a full-screen window unloads.
        /// </summary>
        private static EndpointVolume vistaVolume = null;
      
        /// <summary>
        /// ShowWindow command values; SetVisibility picks one of them from its show flag.
        /// </summary>
        private const int SW_HIDE = 0;
        private const int SW_SHOW = 5;
	
	    /// <summary>
	    /// Used both as the title FindWindowEx looks for under the taskbar and as the text the
	    /// thread scan compares with ==, so case must match in the scan.
	    /// </summary>
	    private const string VistaStartMenuCaption = "Start";
        /// <summary>
        /// Set by the thread-window scan and never reset, so a later scan that finds nothing
        /// returns the handle from an earlier one, or IntPtr.Zero if none was ever found.
        /// </summary>
        private static IntPtr vistaStartMenuWnd = IntPtr.Zero;

        /// <summary>
        /// winmm volume calls used only on XP; the low word of dwVolume is the left channel and the
        /// high word the right.
        /// </summary>
        [DllImport("winmm.dll")]
        public static extern int waveOutGetVolume(IntPtr hwo, out uint dwVolume);
        [DllImport("winmm.dll")]
        public static extern int waveOutSetVolume(IntPtr hwo, uint dwVolume);


        [DllImport("user32.dll")]
        private static extern int GetWindowText(IntPtr hWnd, StringBuilder text, int count);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern bool EnumThreadWindows(int threadId, EnumThreadProc pfnEnum, IntPtr lParam);
        [DllImport("user32.dll", SetLastError=true)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        [DllImport("user32.dll", SetLastError=true)]
        private static extern IntPtr FindWindowEx(IntPtr parentHandle, IntPtr childAfter, string className, string windowTitle);
        [DllImport("user32.dll")]
        private static extern int ShowWindow(IntPtr hwnd, int nCmdShow);
        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hwnd, out int lpdwProcessId);

        /// <summary>
        /// Callback for EnumThreadWindows; returning false stops enumerating that thread's windows,
        /// true continues.
        /// </summary>
        private delegate bool EnumThreadProc(IntPtr hwnd, IntPtr lParam);

	    /// <summary>
	    /// Each call adds another Unloaded handler to the window; when a second handler runs,
	    /// vistaVolume is already null and only the null assignment repeats.
	    /// </summary>
	    public static void SetFullScreen(Window win) {
		    win.Unloaded += new RoutedEventHandler(Win_Unloaded);
		    win.WindowStyle = WindowStyle.None;
		    win.WindowState = WindowState.Maximized;
		    win.BorderBrush = null;
	    }

        /// <summary>
        /// On Vista and 7, disposes the shared volume object when a window passed to SetFullScreen
        /// unloads; the next Volume or Mute call creates a new one.
        /// </summary>
        private static void Win_Unloaded(object sender, RoutedEventArgs e)
        {
            switch (GetCurrentOSName())
            {
                case "Vista":
                    if (null != vistaVolume) vistaVolume.Dispose();
                    break;

                case "7":
                    if (null != vistaVolume) vistaVolume.Dispose();
                    break;
            }
            vistaVolume = null;
        }


        // Determine the correct operating system name based on the Operating System object
        // http://msdn.microsoft.com/en-us/library/system.operatingsystem.aspx
        // http://msdn.microsoft.com/en-us/library/system.version.aspx
        // http://en.wikipedia.org/wiki/List_of_Microsoft_Windows_versions
        public static string GetCurrentOSName()
        {
            OperatingSystem os = Environment.OSVersion;
            Version osVersion = os.Version;
            // Starts empty, so any platform or version not matched below, such as major version
            // 10, returns "" and the volume and mute accessors fall through to their defaults.
            string osName = "";

            if (PlatformID.Win32Windows == os.Platform)
            {
                // The 9x family is told apart by minor version only: 4.0 is 95, 4.10 is 98, or
                // 98SE at build 2222, and 4.90 is Me.
                switch (osVersion.Minor)
                {
                    case 0:
                        osName = "95";
                        break;

                    case 10:
                        if (osVersion.Build == 2222) // 98SE is 4.10.2222 A
                            osName = "98SE";
                        else
                            osName = "98";
                        break;

                    case 90:
                        osName = "Me";
                        break;
                }
            }
            else if (PlatformID.Win32NT == os.Platform)
            {
                // NT versions by major number; major 3 maps to "NT 3.51" whatever the minor.
                switch (osVersion.Major)
                {
                    case 3:
                        osName = "NT 3.51";
                        break;

                    case 4:
                        osName = "NT 4.0";
                        break;

                    case 5:
                        if (osVersion.Minor == 0)
                            osName = "2000";
                        else
                            osName = "XP";
                        break;

                    // Any 6.x other than 6.0 maps to "7": 6.1 gives "7", and so do 6.2 and 6.3, so
                    // those reach the same EndpointVolume paths as 7.
                    case 6:
                        if (osVersion.Minor == 0)
                            osName = "Vista";
                        else
                            osName = "7";
                        break;
                }
            }

            return osName;
        }

        public static void ShowTaskbar()
        {
            SetVisibility(true);
        }

        public static void HideTaskbar()
        {
            SetVisibility(false);
        }

        /// <summary>
        /// Write-only; setting true or false calls SetVisibility just as ShowTaskbar and
        /// HideTaskbar do.
        /// </summary>
        public static bool Visible
        {
            set { SetVisibility(value); }
        }

        /// <summary>
        /// Looks up the taskbar, then the start button through three fallbacks in turn, and applies
        /// one ShowWindow command to both; neither the lookups nor ShowWindow have their results
        /// checked.
        /// </summary>
        private static void SetVisibility(bool show)
        {
            // Retrieve the handle of the taskbar element.
            IntPtr taskBarWnd = FindWindow("Shell_TrayWnd", null);

            // Search for the start menu window.
            IntPtr startButtonWnd = FindWindowEx(taskBarWnd, IntPtr.Zero, "Button", VistaStartMenuCaption);

            if (IntPtr.Zero == startButtonWnd)
            {
                // Second fallback: the first top-level window of class Button anywhere, with any
                // title.
                startButtonWnd = FindWindow("Button", null);

                if (IntPtr.Zero == startButtonWnd) // Windows Vista, get the handle for the start menu
                {
                    // Last fallback scans the windows of every thread in the taskbar's process.
                    startButtonWnd = GetVistaStartMenuWnd(taskBarWnd);
                }
            }

            // The taskbar and the button are hidden or shown together, taskbar first.
            ShowWindow(taskBarWnd, show ? SW_SHOW : SW_HIDE);
            ShowWindow(startButtonWnd, show ? SW_SHOW : SW_HIDE);
        }

        /// <summary>
        /// Finds the process owning the taskbar window, then runs MyEnumThreadWindowsProc over each
        /// of its threads' windows; the result is whatever that callback last stored in
        /// vistaStartMenuWnd.
        /// </summary>
        private static IntPtr GetVistaStartMenuWnd(IntPtr taskBarWnd)
        {
            int taskbarId = 0;
            GetWindowThreadProcessId(taskBarWnd, out taskbarId);
            // GetProcessById throws ArgumentException when no process has that id, so the scan
            // depends on the taskbar owner still running.
            Process taskbarProc = Process.GetProcessById(taskbarId);

            if (taskbarProc != null)
            {
                // Every thread is scanned even after a match, because the callback's false only
                // ends one thread's enumeration; a match in a later thread overwrites an earlier
                // one.
                foreach (ProcessThread thread in taskbarProc.Threads)
                    EnumThreadWindows(thread.Id, MyEnumThreadWindowsProc, IntPtr.Zero);
            }

            return vistaStartMenuWnd;
        }

        private static bool MyEnumThreadWindowsProc(IntPtr hWnd, IntPtr lParam)
        {
            // GetWindowText copies at most 255 characters here, so a longer title is truncated and
            // cannot equal the caption.
            StringBuilder sb = new StringBuilder(256);
            if (GetWindowText(hWnd, sb, sb.Capacity) > 0)
            {
                // Writes every non-empty title it visits to the console.
                Console.WriteLine(sb);

                if (sb.ToString() == VistaStartMenuCaption)
                {
                    vistaStartMenuWnd = hWnd;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Full registry path including the hive, the form Registry.GetValue and SetValue take;
        /// most settings below are read and written under it.
        /// </summary>
        public static string AltaRenRegistryKey
        {
            get { return "HKEY_LOCAL_MACHINE\\Software\\SMART Technologies\\SMART Table"; }
        }

        /// <summary>
        /// Per-user key; only the TableLocale setter writes under it.
        /// </summary>
        public static string SMARTNotebookLanguageKey
        {
            get { return "HKEY_CURRENT_USER\\Software\\SMART Technologies\\Language Setup\\Notebook"; }
        }

        public static string ContentDirectory
        {
            get
            {
                // Returns the stored directory with the running executable's name appended, or ""
                // when the value is absent; the stored text is joined with no separator, so it
                // needs its own trailing backslash.
                string contentPath = (string)Registry.GetValue(AltaRenRegistryKey, "ContentDirectory", null);
                if (contentPath != null)
                {
                    string commandLine = Environment.CommandLine;
                    // The debug host name is searched first so that Quiz.vshost.exe and Quiz.exe
                    // both give Quiz; searching only for .exe would give Quiz.vshost.
                    int exeIndex = commandLine.IndexOf(".vshost.exe");
                    if (-1 == exeIndex)
                        exeIndex = commandLine.IndexOf(".exe");
                    // Uses the last backslash before the executable's extension, so arguments after
                    // it may hold paths.
                    int sepIndex = commandLine.LastIndexOf("\\", exeIndex) + 1;
                    // Example: for the command line "C:\Apps\Quiz.exe" /x, sepIndex lands just
                    // after the backslash before Quiz and appName is Quiz; a stored D:\Content\
                    // then yields D:\Content\Quiz\.
                    string appName = commandLine.Substring(sepIndex, exeIndex - sepIndex);

                    contentPath += appName + "\\";
                    return contentPath;
                }
                else
                    return "";
            }
            set
            {
                // Writes the base directory only, so reading back returns it with the app name
                // appended; an empty value is ignored and null throws on Length.
                string currentContentPath = value;
                if (currentContentPath.Length > 0)
                {
                    Registry.SetValue(AltaRenRegistryKey, "ContentDirectory",
                                      currentContentPath, RegistryValueKind.String);
                }
            }
        }

        public static bool LanguageSelected
        {
            get
            {
                // The flag is stored as text; bool.Parse accepts "True" or "False" in any case and
                // throws FormatException on anything else.
                string languageSelected = (string)Registry.GetValue(AltaRenRegistryKey,
                                                                    "LanguageSelected", null);
                if (languageSelected != null)
                    return (bool.Parse(languageSelected));
                else
                    return false;
            }
            set
            {
                // value.ToString() writes "True" or "False", which the getter parses back.
                Registry.SetValue(AltaRenRegistryKey, "LanguageSelected", value.ToString(),
                                  RegistryValueKind.String);
            }
        }


        public static string TableLocale
        {
            get
            {
                string locale =
                    (string)
                    Registry.GetValue(AltaRenRegistryKey, "TableLocale", null);

                if (locale != null)
                    return locale;
                else
                    return "en-US";
            }
            set
            {
                // Empty values are ignored; null throws on Length.
                if (value.Length > 0)
                {
                    // The registry is written before the CultureInfo is built, so a name
                    // CultureInfo rejects is already stored when its exception is thrown.
                    Registry.SetValue(AltaRenRegistryKey, "TableLocale", value, RegistryValueKind.String);

                    // Update the Table's language
                    Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(value);

                    // Update the Notebook app
                    Dictionary<string, int> languageIDMap = new Dictionary<string, int>();
                    // Maps a culture name to a numeric id; a name missing here throws
                    // KeyNotFoundException at the first lookup, after the registry value and the
                    // calling thread's UI culture were already set.
                    languageIDMap["en-US"] = 0x409;
                    languageIDMap["en-GB"] = 0x809;
                    languageIDMap["ar-SA"] = 0x401;
                    languageIDMap["fr-FR"] = 0x40C;
                    languageIDMap["de-DE"] = 0x407;
                    languageIDMap["ru-RU"] = 0x419;
                    languageIDMap["zh-CN"] = 0x804;
                    languageIDMap["es-ES"] = 0xC0A;
                    languageIDMap["es-MX"] = 0x80A;
                    languageIDMap["da-DK"] = 0x406;
                    languageIDMap["nl-NL"] = 0x413;
                    languageIDMap["it-IT"] = 0x410;
                    languageIDMap["pt-BR"] = 0x416;
                    // The same id is written as both LanguageId and HandwritingId.
                    Registry.SetValue(SMARTNotebookLanguageKey, "LanguageId", languageIDMap[value],
                                      RegistryValueKind.DWord);
                    Registry.SetValue(SMARTNotebookLanguageKey, "HandwritingId", languageIDMap[value],
                                      RegistryValueKind.DWord);
                    // zh-CN, ru-RU and ar-SA take the en-US id for spell checking; e.g. ru-RU
                    // writes its own id twice and then en-US's id as SpellCheckId.
                    string spellChecker = (value == "zh-CN" || value == "ru-RU" || value == "ar-SA") ? "en-US" : value;
                    Registry.SetValue(SMARTNotebookLanguageKey, "SpellCheckId", languageIDMap[spellChecker],
                                      RegistryValueKind.DWord);
                }
            }
        }


        public static bool EnableBalloonTips
        {
            get
            {
                // Reads the shell's per-user balloon tip setting: absent means true, a DWORD of 1
                // true, any other DWORD false; a non-DWORD value fails the int cast.
                object enable = Registry.GetValue("HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Advanced", "EnableBalloonTips", null);
                if (enable != null)
                    return ((int)enable == 1 ? true : false);
                else
                    return true;
            }
            set
            {
                // Writes 1 or 0 as a DWORD, the form the getter casts to int.
                Registry.SetValue("HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Advanced", "EnableBalloonTips",
                    value ? 1 : 0, RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// Each call opens its own service client and disposes it when the call returns; exceptions
        /// from the service reach the caller.
        /// </summary>
        public static void StartShutdown()
        {
            using (TableWCFServiceReference.TableWCFServiceClient client = new mivaVel.TableWCFServiceReference.TableWCFServiceClient())
            {
                client.StartShutdownCountdown();
            }
        }

        public static void StopShutdown()
        {
            using (TableWCFServiceReference.TableWCFServiceClient client = new mivaVel.TableWCFServiceReference.TableWCFServiceClient())
            {
                client.StopShutdownCountdown();
            }
        }

        public static int ShutdownStatus
        {
            get
            {
                // Any exception, including an unreachable service, is turned into -1.
                try
                {
                    using (TableWCFServiceReference.TableWCFServiceClient client = new mivaVel.TableWCFServiceReference.TableWCFServiceClient())
                    {
                        return client.GetShutdownCountdown();
                    }
                }
                catch (Exception)
                {
                    return -1;
                }
            }
        }

        public static bool ACPower
        {
            get
            {
                // GetPowerStatus fills all three flags by ref and only isAvail is returned; with
                // no catch here, unlike ShutdownStatus, service errors reach the caller.
                bool isAvail = false, isIRCom = false, hasBattery = false;
                using (TableWCFServiceReference.TableWCFServiceClient client = new mivaVel.TableWCFServiceReference.TableWCFServiceClient())
                {
                    client.GetPowerStatus(ref isAvail, ref isIRCom, ref hasBattery);
                    return isAvail;
                }
            }
        }

        public static string BaseContentDirectory
        {
            get
            {
                // Same registry value as ContentDirectory, without the app name appended.
                string contentPath = (string)Registry.GetValue(AltaRenRegistryKey, "ContentDirectory", null);
                if (contentPath != null)
                    return contentPath;
                else
                    return "";
            }
        }

        public static string SharedResourcesDirectory
        {
            get
            {
                string resourcePath = (string)Registry.GetValue(AltaRenRegistryKey, "ResourceDirectory", null);
                if (resourcePath != null)
                    return resourcePath;
                else
                    return "";
            }
            set
            {
                // Empty values are ignored, leaving the stored path unchanged; the
                // ArchivesDirectory setter follows the same rule.
                string currentContentPath = value;
                if (currentContentPath.Length > 0)
                    Registry.SetValue(AltaRenRegistryKey, "ResourceDirectory", currentContentPath, RegistryValueKind.String);
            }
        }

        public static string ArchivesDirectory
        {
            get
            {
                string archivePath = (string)Registry.GetValue(AltaRenRegistryKey, "ArchivesDirectory", null);
                if (archivePath != null)
                    return archivePath;
                else
                    return "";
            }
            set
            {
                string currentContentPath = value;
                if (currentContentPath.Length > 0)
                    Registry.SetValue(AltaRenRegistryKey, "ArchivesDirectory", currentContentPath, RegistryValueKind.String);
            }
        }

        public static int TotalLearners
        {
            get
            {
                // An absent value reads as -1; a stored value must be a DWORD for the int cast.
                object totalLearners = Registry.GetValue(AltaRenRegistryKey, "Learners", null);
                if (totalLearners != null)
                    return (int)totalLearners;
                else
                    return -1;
            }
            set
            {
                // Only 1 through 8 are written; e.g. 0 or 9 leaves the stored count as it was.
                if (value > 0 && value <= 8)
                    Registry.SetValue(AltaRenRegistryKey, "Learners", value, RegistryValueKind.DWord);
            }
        }

        

        public static double Volume
        {
            get
            {
                using (mivaVel.TableWCFServiceReference.TableWCFServiceClient client = new mivaVel.TableWCFServiceReference.TableWCFServiceClient())
                {
                    // A present hardware tag routes the request to the service; otherwise the OS
                    // name picks winmm on XP or the shared EndpointVolume on Vista and 7.
                    if (client.HardwareTagExists("TMM"))
                    {
                        return client.GetVolume();
                    }
                
                    switch (GetCurrentOSName())
                    {
                        case "XP":
                            uint nCurrVolume = 0;
                            waveOutGetVolume(IntPtr.Zero, out nCurrVolume);
                            // Only the low word, the left channel, is read; e.g. 0x8000FFFF gives
                            // 0xFFFF, and 65535 / 65535 = 1.0.
                            ushort CalcVol = (ushort)(nCurrVolume & 0x0000ffff);
                            return CalcVol / (double)(ushort.MaxValue);

                        case "Vista":
                            // Creates the shared object on first use; Win_Unloaded disposes and
                            // clears it.
                            if (null == vistaVolume)
                                vistaVolume = new EndpointVolume();

                            return (vistaVolume.MasterVolume);

                        case "7":
                            if (null == vistaVolume)
                                vistaVolume = new EndpointVolume();

                            return (vistaVolume.MasterVolume);
                    }
                }

                // Reached only when the OS name matched no case, e.g. "" or "2000"; the service
                // path and each matched case return inside the using block.
                return 0;
            }
            set
            {
                using (mivaVel.TableWCFServiceReference.TableWCFServiceClient client = new mivaVel.TableWCFServiceReference.TableWCFServiceClient())
                {
                    if (client.HardwareTagExists("TMM"))
                    {
                        client.SetVolume(value);
                    }
                    else
                    {
                        switch (GetCurrentOSName())
                        {
                            case "XP":
                                // Example: value 0.5 gives (int)(65535 * 0.5) = 32767 = 0x7FFF,
                                // and the shift copies it into the high word, so NewVolume is
                                // 0x7FFF7FFF, the same level for left and right.
                                int dwVolume = (int)(ushort.MaxValue * value);
                                uint NewVolume = (uint)((dwVolume & 0xffff) | (dwVolume << 16));
                                waveOutSetVolume(IntPtr.Zero, NewVolume);
                                break;

                            case "Vista":
                                if (null == vistaVolume)
                                    vistaVolume = new EndpointVolume();

                                // MasterVolume takes a float, so the double is narrowed.
                                vistaVolume.MasterVolume = (float)value;
                                break;

                            case "7":
                                if (null == vistaVolume)
                                    vistaVolume = new EndpointVolume();

                                vistaVolume.MasterVolume = (float)value;
                                break;
                        }
                    }
                }
            }
        }

        public static bool Mute
        {
            get
            {
                using (mivaVel.TableWCFServiceReference.TableWCFServiceClient client = new mivaVel.TableWCFServiceReference.TableWCFServiceClient())
                {
                    if (client.HardwareTagExists("TMM"))
                    {
                        return (client.GetMute());
                    }
                    // XP and unmatched OS names have no local path, so the getter returns false
                    // and the setter does nothing unless the service reports the hardware tag.
                    switch (GetCurrentOSName())
                    {
                        case "Vista":
                            if (null == vistaVolume)
                                vistaVolume = new EndpointVolume();

                            return (vistaVolume.Mute);

                        case "7":
                            if (null == vistaVolume)
                                vistaVolume = new EndpointVolume();

                            return (vistaVolume.Mute);
                    }
                    return false;
                }
            }
            set
            {
                using (mivaVel.TableWCFServiceReference.TableWCFServiceClient client = new mivaVel.TableWCFServiceReference.TableWCFServiceClient())
                {
                    if (client.HardwareTagExists("TMM"))
                    {
                        client.SetMute(value);
                    }
                    else
                    {
                        switch (GetCurrentOSName())
                        {
                            case "Vista":
                                if (null == vistaVolume)
                                    vistaVolume = new EndpointVolume();

                                vistaVolume.Mute = value;
                                break;

                            case "7":
                                if (null == vistaVolume)
                                    vistaVolume = new EndpointVolume();

                                vistaVolume.Mute = value;
                                break;
                        }
                    }
                }
            }
        }

        public static bool EnableLogging
        {
            get
            {
                // Same text form as LanguageSelected; an absent value reads as false.
                string loggingValue = (string)Registry.GetValue(AltaRenRegistryKey,"EnableLogging",null);
                if (null != loggingValue)
                    return bool.Parse(loggingValue);
                
                return false;
            }
            set
            {
                Registry.SetValue(AltaRenRegistryKey, "EnableLogging", value ? "True" : "False",
                                                                  RegistryValueKind.String);
            }
        }

        public static bool DisabledUpsSounds
        {
            get
            {
                // Same text form as EnableLogging; an absent value reads as false.
                string soundValue = (string)Registry.GetValue(AltaRenRegistryKey, "DisabledUpsSounds", null);

                if (null != soundValue)
                    return bool.Parse(soundValue);

                return false;
            }
            set
            {
                Registry.SetValue(AltaRenRegistryKey, "DisabledUpsSounds", value ? "True" : "False",
                                                          RegistryValueKind.String);
            }
        }

        public static bool TouchLogging
        {
            get
            {
                object loggingValue = Registry.GetValue(AltaRenRegistryKey,"TouchLogging",null);
                // Only a DWORD equal to 1 reads as true; 0, 2 or an absent value read as false.
                if (null != loggingValue && (int)loggingValue == 1)
                    return true;
                return false;
            }
            set
            {
                Registry.SetValue(AltaRenRegistryKey, "TouchLogging", value ? 1 : 0,
                                                          RegistryValueKind.DWord);
            }
        }

        public static bool EnableMouseEmulation
        {
            get
            {
                object emulationValue = Registry.GetValue(AltaRenRegistryKey, "EnableMouse", null);
                // Any nonzero DWORD reads as true, unlike TouchLogging, which needs exactly 1.
                if (null != emulationValue)
                    return ((int)emulationValue == 0 ? false : true);
                return false;
            }
            set
            {
                Registry.SetValue(AltaRenRegistryKey, "EnableMouse", value ? 1 : 0,
                                                                  RegistryValueKind.DWord);
            }
        }

        public static bool MinimizeTouchServiceOnStartup
        {
            get
            {
                object minimizeValue = Registry.GetValue(AltaRenRegistryKey, "AutoStart", null);
                // Only -1 reads as false; any other stored DWORD, including 0, reads as true,
                // while an absent value reads as false.
                if (null != minimizeValue)
                    return ((int)minimizeValue == -1 ? false : true);
                return false;
            }
            set
            {
                // The setter writes 1 or -1, never 0.
                Registry.SetValue(AltaRenRegistryKey, "AutoStart", value ? 1 : -1,
                                                                  RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// Returns the target window procedure's result, which SendCommandToTouchService passes
        /// back.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern int SendMessage(IntPtr hWnd, UInt32 Msg, UInt32 wParam, UInt32 lParam);

        /// <summary>
        /// The window class FindWindow looks up each time a command is sent; the field is public
        /// and writable, so changing it changes which window later commands reach.
        /// </summary>
        public static string TOUCH_SERVICE_CLASSNAME = "{F0614C9E-7328-4863-8325-40F831DBF958}";

        // From Touch Control Service 
        // MsgInterface.h
        [Flags]
        enum WM_CONSTANTS
        {
            /// <summary>
            /// Message ids, of which SendCommandToTouchService uses only WM_COMMAND; the values are
            /// used singly, so [Flags] changes only formatting.
            /// </summary>
            WM_ACTIVATE = 0x6,
            WM_MOUSEMOVE = 0x200,
            WM_LBUTTONDOWN = 0x201,
            WM_LBUTTONUP = 0x202,
            WM_LBUTTONDBLCLK = 0x203,
            WM_RBUTTONDOWN = 0x204,
            WM_RBUTTONUP = 0x205,
            WM_RBUTTONDBLCLK = 0x206,
            WM_MBUTTONDOWN = 0x207,
            WM_MBUTTONUP = 0x208,
            WM_MBUTTONDBLCLK = 0x209,
            WM_MOUSEWHEEL = 0x020A,
            WM_XBUTTONDOWN = 0x020B,
            WM_XBUTTONUP = 0x020C,
            WM_XBUTTONDBLCLK = 0x020D,
            WHEEL_DELTA = 120,

            // From windows.h
            WM_KEYDOWN = 0x0100,
            WM_KEYUP = 0x0101,
            WM_CHAR = 0x0102,
            WM_DEADCHAR = 0x0103,
            WM_SYSKEYDOWN = 0x0104,
            WM_SYSKEYUP = 0x0105,
            WM_SYSCHAR = 0x0106,
            WM_SYSDEADCHAR = 0x0107,
            WM_KEYLAST = 0x0108,

            // our additions
            WM_COMMAND = 0x0000111
        }

        [Flags]
        public enum TOUCHSERVICECOMMANDS
        {
            /// <summary>
            /// Command ids sent as the WM_COMMAND wParam, one at a time.
            /// </summary>
            ID_OPTIONS_MODEL = 40001,
            ID_OPTIONS_SETTINGS = 40002,
            ID_OPTIONS_EXIT = 40003,
            ID_CALIBRATION_CAPTURE = 40004,
            ID_CALIBRATION_MANUAL = 40007,
            ID_CALIBRATION_AUTOMATIC = 40008,
            ID_OPTIONS_HIDE = 40009,
            ID_OPTIONS_SHOW = 40010,
            ID_VIEW_ZOOM = 40011,
            ID_VIEW_DIAGNOSTIC = 40012,
            ID_VIEW_SHOWPRESSURE = 40013,
            ID_CALIBRATION_POINT = 40014,
            ID_CALIBRATION_4POINT = 40015,
            ID_CALIBRATION_9POINT = 40016,
            ID_CALIBRATION_12POINT = 40017,
            ID_CALIBRATION_20POINT = 40018,
            ID_VIEW_SHOWUNDISTORT = 40019,
            ID_VIEW_SHOWLABELS = 40020,

            // Suspend touch processing
            ID_SUSPEND_PROCESSING = 40037
        }

        public static int SendCommandToTouchService(TOUCHSERVICECOMMANDS cmd, uint argument)
        {
            // Returns -1 when no window of that class exists; otherwise the reply of the
            // synchronous SendMessage, which waits for the window to process the command.
            IntPtr hWnd = FindWindow(TOUCH_SERVICE_CLASSNAME, null);
            if (IntPtr.Zero != hWnd)
            {
                return SendMessage(hWnd, (uint)WM_CONSTANTS.WM_COMMAND, (uint)cmd, argument);
            }
            return -1;
        }

        public static int SendCommandToTouchService(TOUCHSERVICECOMMANDS cmd)
        {
            return SendCommandToTouchService(cmd, 0);
        }

        public static void SuspendTouchProcessing(float seconds)
        {
            // Seconds become whole milliseconds passed as lParam; e.g. 2.5 gives 2500, and 0.0015
            // truncates to 1.
            uint milliseconds = (uint)(seconds * 1000);
            SendCommandToTouchService(TOUCHSERVICECOMMANDS.ID_SUSPEND_PROCESSING, milliseconds);
        }

        public static DoubleAnimation GetDefaultAnimation(double startValue, double endValue, Duration duration)
        {
            // FillBehavior.Stop returns the property to its base value when the animation ends, so
            // a caller that needs the end value to stay must set it. The ratios add up to 1.0: a
            // speed-up over the first 10% of the time and a slowdown over the remaining 90%.
            return new DoubleAnimation
            {
                From = startValue,
                To = endValue,
                Duration = duration,
                FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop,
                AccelerationRatio = 0.1,
                DecelerationRatio = 0.9
            };
        }

        public static DoubleAnimation GetDefaultAnimation(double startValue, double endValue)
        {
             // Default length of 500 ms.
             return GetDefaultAnimation(startValue, endValue, TimeSpan.FromMilliseconds(500.0));
        }
    }
}
