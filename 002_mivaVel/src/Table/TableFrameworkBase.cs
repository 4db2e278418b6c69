/*
 * Defines the base that table platforms derive from. Derived classes supply the content folder,
 * learner count, locale, full-screen state, audio playback and EULA handling. This class builds
 * locale folder paths from TableLocale and GetExecutableFolder, parses a strings stream into a
 * lookup that GetLocalizedString consults, and passes touch settings through. The touch properties
 * and initialisers forward to static members of TouchInputManager and ResourceHelper, so they act
 * on shared state rather than on one instance.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;

using System.Diagnostics;

using mivaVel.Input;
using mivaVel.Resources;

namespace mivaVel.Table
{
    public abstract class TableFrameworkBase
    {       
        public abstract string ContentDirectory { get; }

        public abstract int TotalLearners { get; set; }

        public abstract string TableLocale { get; set; }

        public abstract bool IsFullScreen { get; set; }
        public abstract void Close();

        // Localization related properties
        protected string FullLocalePath;
        /// <summary>
        /// Locale folders, each ending in a slash; null until BuildLocalePaths succeeds.
        /// </summary>
        protected string ShortLocalePath;
        protected string DefaultLocalePath;

        protected string StringsFilename
        {
            get { return "application.strings"; }
        }

        private Dictionary<string, string> localizedStrings = null;
        /// <summary>
        /// Created empty in the constructor; nothing in this class fills it.
        /// </summary>
        protected Dictionary<string, string> m_LocalizedFilesHints;

        public TableFrameworkBase()
        {
            m_LocalizedFilesHints = new Dictionary<string, string>();
        }

        protected void BuildLocalePaths()
        {
            // Runs only once: after the paths are set, later calls return at once. If the
            // executable folder is empty nothing is set, so a later call tries again.
            if (null != FullLocalePath) return;

            string exeDir = GetExecutableFolder();
            if (string.IsNullOrEmpty(exeDir)) return;

            string locale = TableLocale;
            string shortLocale = locale;
            // Example: locale fr-CA under folder X gives full path X/fr-CA/, short path X/fr/ and
            // default X/en/; a locale such as fr has no hyphen at index 2 and keeps itself as the
            // short form.
            if (shortLocale.Length > 2 && shortLocale[2] == '-')
            {
                shortLocale = shortLocale.Substring(0, 2);
            }

            FullLocalePath = exeDir + "/" + locale + "/";
            ShortLocalePath = exeDir + "/" + shortLocale + "/";
            DefaultLocalePath = exeDir + "/en/";
        }

        protected void BuildLocalizedStringsDictionary(System.IO.Stream sourceStream)
        {
            using (System.IO.StreamReader sr = new System.IO.StreamReader(sourceStream))
            {
                // Each call replaces any earlier table, so the lookup holds strings from the
                // latest stream only.
                this.localizedStrings = new Dictionary<string, string>();
                // Matches runs of characters that contain no unescaped quote, a backslash escaping
                // the next character, so the quotes in a line split it into such runs, along with
                // empty matches at the quote boundaries.
                System.Text.RegularExpressions.Regex rstrings =
                    new System.Text.RegularExpressions.Regex("([^\"\\\\]*(\\\\.[^\"\\\\]*)*)");
                string curLine = sr.ReadLine();
                while (null != curLine)
                {
                    System.Text.RegularExpressions.MatchCollection mc = rstrings.Matches(curLine);
                    // Only lines giving exactly eight matches are used, with the key in the second
                    // match and the value in the sixth; any other line is skipped silently, and
                    // escaped quotes are unescaped in both.
                    if (mc.Count == 8)
                    {
                        string key = mc[1].Value.Replace("\\\"", "\"");
                        string val = mc[5].Value.Replace("\\\"", "\"");
                        Debug.WriteLine(string.Format("Adding: [{0}], [{1}]", key, val));
                        // Dictionary.Add throws on a duplicate key, so a key repeated in the file
                        // stops the build at that line.
                        this.localizedStrings.Add(key, val);
                    }
                    curLine = sr.ReadLine();
                }
            }
        }

        public string GetLocalizedString(string str)
        {
            // Before the table is built, and for any key not in it, the input is returned
            // unchanged.
            if (null == this.localizedStrings) return str;

            string val;
            if (this.localizedStrings.TryGetValue(str, out val))
                return val;

            return str;
        }

        /// <summary>
        /// Adding and removing do nothing, so handlers are dropped unless a derived class overrides
        /// the event.
        /// </summary>
        public virtual event EventHandler FullScreenChanged
        {
            add { }
            remove { }
        }

        public delegate void UELAAccepted(object sender);

        protected abstract string GetExecutableFolder();
        public abstract void BuildLocalizedStrings();
        public abstract void PlayLocalizedAudio(MediaElement mediaElement, string filename);
        public abstract void PlayResourceAudio(MediaElement soundPlayer, byte[] data, string fileSuffix);
        public abstract bool IsEULAAccepted(string appName);
        public abstract void AcceptEULA(string appName, string eulaText, Panel panel, UELAAccepted acceptedHandler);

        #region TouchInput Specific
        public virtual bool IsTouchEnabled
        {
            // Reads and writes the TouchInputManager setting directly, so a change here affects
            // every user of that manager.
            get { return TouchInputManager.IsTouchEnabled; }
            set { TouchInputManager.IsTouchEnabled = value; }
        }

        public virtual bool IsMouseTouchEmulationEnabled
        {
            get { return TouchInputManager.IsMouseTouchEmulationEnabled; }
            set { TouchInputManager.IsMouseTouchEmulationEnabled = value; }
        }

        public virtual bool IsMultiMouseEnabled
        {
            get { return TouchInputManager.IsMultiMouseEnabled; }
            set { TouchInputManager.IsMultiMouseEnabled = value; }
        }

        public virtual bool OrientMultiMouseAroundTable
        {
            get { return TouchInputManager.OrientMultiMouseAroundTable; }
            set { TouchInputManager.OrientMultiMouseAroundTable = value; }
        }

        public virtual void Initialize(Control rootControl, Panel layoutRoot)
        {
            // Does what InitializeResources and InitializeTouchDevices do together, and also
            // captures the mouse to the layout root first.
            layoutRoot.CaptureMouse();
            ResourceHelper.InitializeResources(layoutRoot);
            TouchInputManager.InitializeTouchDevices(rootControl);
        }

        // Some applications don't want Touch or MouseEmultation, but want mouse clicks
        // and resources initialized so that things don't crash
        public virtual void InitializeResources(Panel layoutRoot)
        {
            ResourceHelper.InitializeResources(layoutRoot);
        }

        public virtual void InitializeTouchDevices(Control rootControl)
        {
            TouchInputManager.InitializeTouchDevices(rootControl);
        }
        #endregion
    }
}
