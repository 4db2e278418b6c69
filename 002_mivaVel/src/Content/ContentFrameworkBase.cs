/*
 * Defines the abstract contract for a content loader: loading images, sounds, video, XML and text
 * by file name, deserializing a file into a given type, and naming the app's content folder.
 * Subclasses report results through the four events as well as through return values. They raise
 * those events with the protected On helpers, each of which does nothing when no handler is
 * attached.
 */
using System;

namespace mivaVel.Content
{
    public abstract class ContentFrameworkBase
    {
        public event ContentEventHandler Loaded;
        public event ContentEventHandler Saved;
        public event ContentProgressEventHandler LoadingProgressChanged;
        public event ContentProgressEventHandler SavingProgressChanged;

        public abstract bool LoadImage(string fileName);
        public abstract bool LoadSound(string fileName);
        public abstract bool LoadVideo(string fileName);
        public abstract bool LoadXml(string fileName);
        public abstract bool LoadText(string fileName);
        public abstract void Deserialize(Type type, string fileName);
        public abstract string GetContentFolderForApp();

        /// <summary>
        /// Raises Loaded on the caller's thread, with this framework as sender, before the calling
        /// load method returns.
        /// </summary>
        protected void OnLoaded(ContentEventArgs e)
        {
            if (null != Loaded)
            {
                Loaded(this, e);
            }
        }

        protected void OnSaved(ContentEventArgs e)
        {
            if (null != Saved)
            {
                Saved(this, e);
            }
        }

        protected void OnLoadingProgressChanged(ContentProgressEventArgs e)
        {
            if (null != LoadingProgressChanged)
            {
                LoadingProgressChanged(this, e);
            }
        }

        protected void OnSavingProgressChanged(ContentProgressEventArgs e)
        {
            if (null != SavingProgressChanged)
            {
                SavingProgressChanged(this, e);
            }
        }
    }
}
