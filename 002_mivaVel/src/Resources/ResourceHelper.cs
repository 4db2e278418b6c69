/*
 * Gives static access to bundled images and sounds. A static constructor picks the WPF resource
 * framework for URIs. InitializeResources sorts resource keys by name suffix into lists and
 * attaches a hidden sound container to the layout. The random getters build a fresh image or media
 * element from a key picked with TableManager.Random, and they return null until
 * InitializeResources has filled their list.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Collections.Generic;

using mivaVel.Table;
using mivaVel.Extensions;

namespace mivaVel.Resources
{
    public sealed class ResourceHelper
    {
        #region Members

        /// <summary>
        /// Suffixes are matched with Contains, so they may appear anywhere in a key, not only at
        /// its end.
        /// </summary>
        private const string BorderImageSuffix = "_Border";
        private const string BackgroundImageSuffix = "_Background";
        private const string ComplimentSoundSuffix = "_Compliment";
        private const string IComplimentSoundSuffix = "_ICompliment";

        private static ResourceFrameworkBase m_framework;

        /// <summary>
        /// Holds registered sound elements in the layout while collapsed and ignoring hit tests.
        /// </summary>
        private static Canvas m_soundContainer = new Canvas();

        private static BitmapImage m_unsupportedContentImage = null;
        private static List<string> m_borderKeys = new List<string>();
        private static List<string> m_backgroundKeys = new List<string>();
        private static List<string> m_enComplimentKeys = new List<string>();
        private static List<string> m_iComplimentKeys = new List<string>();
        /// <summary>
        /// Filled by InitializeResources; the lists are appended to without being cleared.
        /// </summary>
        private static List<string> m_allComplimentKeys = new List<string>();
        #endregion

        #region Properties
        /// <summary>
        ///Gets the bitmap image shown when an unsupported content texture is encountered.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapImage UnsupportedContentImage
        {
            get
            {
                // Built from ImageLibrary.access_blocked on first use and cached for later reads.
                if (null == m_unsupportedContentImage)
                {
                    m_unsupportedContentImage = new BitmapImage();
                    m_unsupportedContentImage.SetSource(ImageLibrary.access_blocked);
                }
                return m_unsupportedContentImage;
            }
        }
        #endregion

        #region Methods
        static ResourceHelper()
        {
            m_framework = new ResourceFrameworkWPF();
        }

        public static System.Uri GetResourceUri(string resourcePath)
        {
            return m_framework.GetResourceUri(resourcePath);
        }

        /// <summary>
        /// Initialization of a resourceHelper instance.
        /// </summary>
        public static void InitializeResources(Panel layoutRoot)
        {
            m_soundContainer.IsHitTestVisible = false;
            m_soundContainer.Visibility = System.Windows.Visibility.Collapsed;
            // A null layoutRoot still lets the keys be collected, but the sound container then
            // stays outside the layout.
            if (null != layoutRoot) layoutRoot.Children.Add(m_soundContainer);

            foreach (System.Collections.DictionaryEntry imageEntry in ImageLibrary.ResourceManager.GetResourceSet(System.Globalization.CultureInfo.InvariantCulture, true, true))
            {
                string key = imageEntry.Key.ToString();
                // A key holding both suffixes goes only to the border list, because the border
                // check runs first.
                if (key.Contains(BorderImageSuffix))
                    m_borderKeys.Add(key);
                else if (key.Contains(BackgroundImageSuffix))
                    m_backgroundKeys.Add(key);
            }

            foreach (System.Collections.DictionaryEntry soundEntry in SoundLibrary.ResourceManager.GetResourceSet(System.Globalization.CultureInfo.InvariantCulture, true, true))
            {
                string key = soundEntry.Key.ToString();
                // Because of the else-if, each compliment key lands in only one of the two
                // language lists and also goes into the combined list.
                if (key.Contains(ComplimentSoundSuffix))
                {
                    m_enComplimentKeys.Add(key);
                    m_allComplimentKeys.Add(key);
                }
                else if (key.Contains(IComplimentSoundSuffix))
                {
                    m_iComplimentKeys.Add(key);
                    m_allComplimentKeys.Add(key);
                }
            }
        }

        public static void RegisterSound(MediaElement sound)
        {
            // Only elements without a parent are added, since an element can have one parent;
            // Contains also prevents adding the same sound twice.
            if (null == sound.Parent
                && null != m_soundContainer 
                && !m_soundContainer.Children.Contains(sound))
                m_soundContainer.Children.Add(sound);
        }

        /// <summary>
        /// Gets a random border image.
        /// </summary>
        /// <returns>A randomly chosen border image.</returns>
        public static BitmapImage GetRandomBorder()
        {
            if (m_borderKeys.Count <= 0) return null;

            // Random.Next(n) returns 0 to n - 1, which is a valid index; each call decodes a new
            // BitmapImage from the resource bytes.
            string key = m_borderKeys[TableManager.Random.Next(m_borderKeys.Count)];
            BitmapImage image = new BitmapImage();
            image.SetSource((byte[])ImageLibrary.ResourceManager.GetObject(key, ImageLibrary.Culture));
            return image;
        }

        /// <summary>
        /// Gets a random background image.
        /// </summary>
        /// <returns>A random background image.</returns>
        public static BitmapImage GetRandomBackground()
        {
            if (m_backgroundKeys.Count <= 0) return null;

            string key = m_backgroundKeys[TableManager.Random.Next(m_backgroundKeys.Count)];
            BitmapImage image = new BitmapImage();
            image.SetSource((byte[])ImageLibrary.ResourceManager.GetObject(key, ImageLibrary.Culture));
            return image;
        }

        public static MediaElement GetRandomCompliment()
        {
            if (m_iComplimentKeys.Count <= 0) return null;

            // Picks only from the _ICompliment keys and loads the bytes through SetSource, which
            // writes them to a temporary file. Playback is left to the caller.
            string key = m_iComplimentKeys[TableManager.Random.Next(m_iComplimentKeys.Count)];
            MediaElement media_element = new MediaElement();
            media_element.SetManualPlayback(true);
            media_element.SetSource((byte[])SoundLibrary.ResourceManager.GetObject(key, SoundLibrary.Culture));

            if (key.Contains(ComplimentSoundSuffix))
            {
                // When the key contains _Compliment, the text before its last occurrence becomes
                // the Tag with underscores turned into spaces: Well_Done_Compliment gives "Well
                // Done".
                string tag = key.Remove(key.LastIndexOf(ComplimentSoundSuffix));
                media_element.Tag = tag.Replace('_', ' ');
            }
            // Registering puts the new element in the hidden sound container before it is
            // returned.
            RegisterSound(media_element);
            return media_element;
        }
        #endregion
    }
}
