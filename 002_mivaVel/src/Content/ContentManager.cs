/*
 * Offers one facade for loading content. Each ContentManager builds its own WPF framework,
 * subscribes to all four of its events and raises them again with the manager as sender, so
 * callers attach handlers to the manager only. Loads are plain pass-through calls whose results
 * arrive on Loaded inside the call. The file also holds progress event data, invariant-culture
 * parsing helpers, and ImageArrayLoader. ImageArrayLoader runs one manager per file name and,
 * after every load has reported, fills an array in the original name order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace mivaVel.Content
{
    /// <summary>
    /// Carries the state of one transfer. ProgressPercentage is computed once in the constructor.
    /// </summary>
    public sealed class ContentProgressEventArgs : EventArgs
    {
        private Object m_content;
        private string m_sContentFileName;
        private long m_lBytesReceived;
        private long m_lTotalBytesToReceive;
        private double m_dProgressPercentage;

        public ContentProgressEventArgs(Object content, string contentFileName, long bytesReceived, long totalBytesToReceive)
        {
            m_content = content;
            m_sContentFileName = contentFileName;
            m_lBytesReceived = bytesReceived;
            m_lTotalBytesToReceive = totalBytesToReceive;
            // A fraction, not a percentage: 50 of 200 bytes gives 0.25. A zero total does not
            // throw in double arithmetic; it gives NaN or infinity.
            m_dProgressPercentage = (double)m_lBytesReceived / (double)m_lTotalBytesToReceive;
        }

        public Object Content { get { return m_content; } }
        public string ContentFileName { get { return m_sContentFileName; } }
        public long BytesReceived { get { return m_lBytesReceived; } }
        public long TotalBytesToReceive { get { return m_lTotalBytesToReceive; } }
        public double ProgressPercentage { get { return m_dProgressPercentage; } }
    }

    public sealed class ContentManager
    {
        private ContentFrameworkBase m_framework;
        public event ContentEventHandler Loaded;
        public event ContentEventHandler Saved;
        public event ContentProgressEventHandler LoadingProgressChanged;
        public event ContentProgressEventHandler SavingProgressChanged;

        // private helper methods
        private void OnLoaded(ContentEventArgs e)
        {
            if (null != Loaded)
            {
                Loaded(this, e);
            }
        }

        private void OnSaved(ContentEventArgs e)
        {
            if (null != Saved)
            {
                Saved(this, e);
            }
        }

        private void OnLoadingProgressChanged(ContentProgressEventArgs e)
        {
            if (null != LoadingProgressChanged)
            {
                LoadingProgressChanged(this, e);
            }
        }

        private void OnSavingProgressChanged(ContentProgressEventArgs e)
        {
            if (null != SavingProgressChanged)
            {
                SavingProgressChanged(this, e);
            }
        }

        // constructor
        public ContentManager()
        {
            // Fixed to the WPF implementation; there is no way to supply another framework.
            m_framework = new ContentFrameworkWPF();

            m_framework.Loaded += new ContentEventHandler(ContentFramework_Loaded);
            m_framework.Saved += new ContentEventHandler(ContentFramework_Saved);
            m_framework.LoadingProgressChanged += new ContentProgressEventHandler(ContentFramework_LoadingProgressChanged);
            m_framework.SavingProgressChanged += new ContentProgressEventHandler(ContentFramework_SavingProgressChanged);
        }

        // public methods
        public bool LoadImage(string fileName)
        {
            return m_framework.LoadImage(fileName);
        }

        public bool LoadSound(string fileName)
        {
            return m_framework.LoadSound(fileName);
        }

        public bool LoadVideo(string fileName)
        {
            return m_framework.LoadVideo(fileName);
        }

        public bool LoadXml(string fileName)
        {
            return m_framework.LoadXml(fileName);
        }

        public bool LoadText(string fileName)
        {
            return m_framework.LoadText(fileName);
        }

        public string GetContentFolderForApp()
        {
            return m_framework.GetContentFolderForApp();
        }

        // private event handlers
        private void ContentFramework_Loaded(object sender, ContentEventArgs e)
        {
            if (null != Loaded)
            {
                OnLoaded(e);
            }
        }

        private void ContentFramework_Saved(object sender, ContentEventArgs e)
        {
            if (null != Saved)
            {
                OnSaved(e);
            }
        }

        private void ContentFramework_LoadingProgressChanged(object sender, ContentProgressEventArgs e)
        {
            if (null != LoadingProgressChanged)
            {
                OnLoadingProgressChanged(e);
            }
        }

        private void ContentFramework_SavingProgressChanged(object sender, ContentProgressEventArgs e)
        {
            if (null != SavingProgressChanged)
            {
                OnSavingProgressChanged(e);
            }
        }
        
        public void Deserialize(Type type, string fileName)
        {
            m_framework.Deserialize(type, fileName);
        }

        public static Double ToDouble(string value)
        {
            // Float style accepts a sign, a decimal point, an exponent and surrounding whitespace,
            // but no thousands separator: "1.5e3" gives 1500, and "1,500" throws FormatException.
            return Double.Parse(value,
                                System.Globalization.NumberStyles.Float,
                                System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
        }

        public static DateTime ToDateTime(string value)        
        {
            // Expects a weekday and month abbreviation, a day, a 24-hour time, the literal GMT, a
            // signed two-digit hour offset followed by literal "00", then the year. Any other
            // shape throws FormatException.
            return DateTime.ParseExact(value, 
                                        "ddd MMM d HH:mm:ss \"GMT\"zz\"00\" yyyy", 
                                        System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Loads several images and raises Completed once every load has reported. Images holds the
        /// results, indexed as the names passed to the constructor.
        /// </summary>
        public class ImageArrayLoader
        {
            public delegate void ImagesLoadedHandler(object sender, EventArgs e);
            public event ImagesLoadedHandler Completed;
            private string[] m_FNames;
            private BitmapImage[] m_Images;
            private Dictionary<string,BitmapImage> mLoadedContent;
            /// <summary>
            /// Counts down once per Loaded event. It reaches zero only after each name has
            /// reported.
            /// </summary>
            volatile int m_ImagesToLoad;

            public BitmapImage[] Images { get { return m_Images; } }

            public ImageArrayLoader(string[] fnames)
            {
                m_FNames = fnames;
                m_Images = new BitmapImage[m_FNames.Length];
            }

            public void Go()
            {
                // With an empty name array no load runs and no handler call brings the count to
                // zero, so Completed is never raised.
                m_ImagesToLoad = m_FNames.Length;
                mLoadedContent = new Dictionary<string,BitmapImage>();

                foreach (String singleFileName in m_FNames)
                {
                    // A new manager, and so a new framework, for each file. Its Loaded handler
                    // runs inside LoadImage, so all loads finish before Go returns.
                    ContentManager cm = new ContentManager();
                    cm.Loaded += singleImage_Loaded;
                    cm.LoadImage(singleFileName);
                }
            }

            void singleImage_Loaded(object sender, ContentEventArgs e)
            {
                var image = e.Content as BitmapImage;

                lock (mLoadedContent)
                {
                    // A failed load stores a null image under its name. For a repeated name only
                    // the first report is kept, and both positions later receive that image.
                    if (!string.IsNullOrEmpty(e.ContentFileName) && !mLoadedContent.ContainsKey(e.ContentFileName))
                    {
                        mLoadedContent.Add(e.ContentFileName, image);
                    }
                }

                m_ImagesToLoad--;

                // when all images are loaded...
                if (m_ImagesToLoad == 0 && Completed != null)
                {
                    // fill m_Images with loaded bitmapImage objects
                    for (int i = 0; i < m_FNames.Length; i++ )
                    {
                        if (!string.IsNullOrEmpty(m_FNames[i]) && mLoadedContent.ContainsKey(m_FNames[i]))
                        {
                            m_Images[i] = mLoadedContent[m_FNames[i]];
                        }
                        else
                        {
                            // Names that are empty or never reported leave a null at their
                            // position.
                            m_Images[i] = null;
                        }
                    }
                    // Passes the event data of the last load to report, not a summary of all of
                    // them.
                    Completed(this, e);
                }
            }
        }
        
    }
}
