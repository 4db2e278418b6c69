/*
 * Loads content from disk for a WPF app and reports each outcome through the base Loaded event.
 * Paths are built as content directory, application name, then file name, from two static fields
 * set once when the type is first used. Each load method checks that the file exists, builds the
 * matching object (a BitmapImage, a MediaElement, an XDocument or a string) and raises Loaded with
 * it. Otherwise it raises Loaded with a "NotFound" exception and returns false. Deserialize
 * follows the same pattern but reports only through the event. Loaded fires inside the call, so a
 * handler must be attached before loading.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using mivaVel.Resources;
using mivaVel.Table;

namespace mivaVel.Content
{
    sealed class ContentFrameworkWPF : ContentFrameworkBase
    {
        /// <summary>
        /// Read once, at type initialization, from TableManager; later changes to the content
        /// directory are not seen here.
        /// </summary>
        private static string m_loadUri = TableManager.ContentDirectory;
        /// <summary>
        /// Object.ToString on the application gives its full type name, and the text after the last
        /// dot is dropped, so "Quiz.App" becomes "Quiz". A name with no dot makes Substring throw
        /// during type initialization.
        /// </summary>
        private static string m_applicationName = Application.Current.ToString().Substring(0, Application.Current.ToString().LastIndexOf('.'));
        private readonly string APPLICATION_SWITCHER_NAME = "APPLICATIONSWITCHER";
        private readonly string HOME_FOLDER_NAME = "Home";

        #region Content Folder for App
        public override string GetContentFolderForApp()
        {
            // ToUpper makes the switcher match case-insensitively, so with directory "C:\Content"
            // the switcher maps to "C:\Content\Home\" and any other app to "C:\Content\<name>\".
            // The load methods below build their paths from the application name directly, without
            // this Home mapping.
            return m_loadUri + "\\" + (m_applicationName.ToUpper().Equals(APPLICATION_SWITCHER_NAME) ? HOME_FOLDER_NAME : m_applicationName) + "\\";
        }
        #endregion

        #region LoadContent
        public override bool LoadImage(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                // A null or empty name is reported with null content and no exception, and the
                // final flag false, unlike the not-found branch below.
                OnLoaded(new ContentEventArgs(null, fileName, null, false));
                
                return false;
            }
            else
            {
                string sFileName = m_loadUri + "\\" + m_applicationName + "\\" + fileName;
                if (File.Exists(sFileName))
                {
                    try
                    {
                        // ...load the file into a bitmap
                        BitmapImage bi = null;
                        // Both bitmaps are disposed before the method returns, so the source file
                        // is not held open. The WPF image keeps its own data, decoded from a PNG
                        // copy.
                        using (var bitmap = new System.Drawing.Bitmap(sFileName))
                        {
                            using (var copy = new System.Drawing.Bitmap(bitmap, bitmap.Width, bitmap.Height))
                            {
                                bi = BitmapToBitmapImage(copy);
                            }
                        }
                        OnLoaded(new ContentEventArgs(bi, fileName, null, false));
                        return true;
                    }
                    catch (Exception ex) when (ex is FileFormatException || ex is ArgumentException)
                    {
                        Debug.WriteLine(ex.Message);
                        Debug.WriteLine(fileName);
                        OnLoaded(new ContentEventArgs(null, fileName, ex, false));
                        return false;
                    }
                }
                else
                {
                    OnLoaded(new ContentEventArgs(null, fileName, new Exception("NotFound"), true));
                    return false;
                }
            }
        }

        /// <summary>
        /// Encodes the bitmap as PNG into memory, then hands WPF a fresh stream over those bytes.
        /// CacheOption.OnLoad decodes everything during EndInit, so the result does not depend on
        /// either stream after this returns.
        /// </summary>
        public BitmapImage BitmapToBitmapImage(System.Drawing.Bitmap bitmap)
        {
            BitmapImage bmpPic = new BitmapImage();

            using (MemoryStream ms = new MemoryStream())
            {
                // Save to the stream
                bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);

                bmpPic.BeginInit();
                bmpPic.StreamSource = new MemoryStream(ms.ToArray());
                bmpPic.CreateOptions = BitmapCreateOptions.None;
                bmpPic.CacheOption = BitmapCacheOption.OnLoad;
                bmpPic.EndInit();
            }

            return bmpPic;
        }

        /// <summary>
        /// Does not check for a null name: a null name concatenates as empty, the path then names
        /// the app folder, File.Exists returns false for a folder, and the NotFound branch runs.
        /// </summary>
        public override bool LoadSound(string fileName)
        {
            // make sure the file exists before we create everything
            string sFileName = m_loadUri + "\\" + m_applicationName + "\\" + fileName;

            if (File.Exists(sFileName))
            {
                MediaElement soundPlayer = new MediaElement();
                // Manual means the element does not start playing on its own; the receiver must
                // call Play.
                soundPlayer.LoadedBehavior = System.Windows.Controls.MediaState.Manual;
                soundPlayer.Source = new Uri(sFileName);
                ResourceHelper.RegisterSound(soundPlayer);
                OnLoaded(new ContentEventArgs(soundPlayer, fileName, null, false));
                return true;
            }
            else
            {
                OnLoaded(new ContentEventArgs(null, fileName, new Exception("NotFound"), true));
                return false;
            }            
        }

        public override bool LoadVideo(string fileName)
        {
            string sFileName = m_loadUri + "\\" + m_applicationName + "\\" + fileName;
            if (File.Exists(sFileName))
            {
                // LoadedBehavior is left at its WPF default here, unlike LoadSound, which sets it
                // to Manual.
                MediaElement videoPlayer = new MediaElement();
                videoPlayer.Source = new Uri(sFileName);                
                OnLoaded(new ContentEventArgs(videoPlayer, fileName, null, false));
                return true;
            }
            else
            {
                OnLoaded(new ContentEventArgs(null, fileName, new Exception("NotFound"), true));
                return false;
            }
        }

        public override bool LoadXml(string fileName)
        {
            string sFileName = m_loadUri + "\\" + m_applicationName + "\\" + fileName;
            if (File.Exists(sFileName))
            {
                XDocument document;
                Exception error = null;
                try
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // DTDs are skipped and no resolver is set, so no external entity or schema is
                    // fetched while parsing; insignificant whitespace is dropped from the tree.
                    settings.DtdProcessing = DtdProcessing.Ignore;
                    settings.XmlResolver = null;
                    settings.IgnoreWhitespace = true;
                    using (XmlReader reader = XmlReader.Create(sFileName, settings))
                    {
                        document = XDocument.Load(reader);
                    }
                }
                catch (Exception e)
                {
                    document = null;
                    error = e;
                }
                OnLoaded(new ContentEventArgs(document, fileName, error, false));
                return error == null;
            }
            else
            {
                OnLoaded(new ContentEventArgs(null, fileName, new Exception("NotFound"), true));
                return false;
            }
        }

        public override bool LoadText(string fileName)
        {
            string sFileName = m_loadUri + "\\" + m_applicationName + "\\" + fileName;
            if (File.Exists(sFileName))
            {
                // Opened for reading only, so a read-only file loads. One another process holds
                // open for writing throws here and the exception leaves LoadText.
                FileStream fs = new FileStream(sFileName, FileMode.Open, FileAccess.Read);
                StreamReader sr = new StreamReader(fs);
                String Content = sr.ReadToEnd();
                sr.Close();
                fs.Close();
                // StreamReader detects the encoding from a byte order mark and otherwise reads
                // UTF-8. The whole file is passed as one string.
                OnLoaded(new ContentEventArgs(Content, fileName, null, false));
                return true;
            }
            else
            {
                OnLoaded(new ContentEventArgs(null, fileName, new Exception("NotFound"), true));
                return false;
            }
        }

        public override void Deserialize(Type type, string fileName)
        {
            string sFileName = m_loadUri + "\\" + m_applicationName + "\\" + fileName;
            // There is no existence check. A missing file throws inside the try and is reported,
            // like an XmlSerializer failure, through the single-argument ContentEventArgs
            // constructor.
            try
            {
                Object content = null;
                using (Stream file = new FileStream(sFileName, FileMode.Open, FileAccess.Read))
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(type);
                    content = xmlSerializer.Deserialize(file);
                }
                OnLoaded(new ContentEventArgs(content, fileName, null, false));
            }
            catch (Exception e)
            {
                OnLoaded(new ContentEventArgs(e));
            }
        }
        #endregion
    }
}
