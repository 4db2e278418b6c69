using System;

namespace mivaVel.Content
{
    /// <summary>
    /// Handler for content events. Its data arrives in ContentEventArgs.
    /// </summary>
    public delegate void ContentEventHandler(object sender, ContentEventArgs e);

    /// <summary>
    /// Carries the result of one load or save. After a failure Content is null and Error holds
    /// the reason; NotFound tells a missing file from other failures.
    /// </summary>
    public sealed class ContentEventArgs : EventArgs
    {
        private Object m_content;
        private string m_sContentFileName;
        private Exception m_error;
        private bool m_bNotFound;

        public ContentEventArgs(Object content, string contentFileName, Exception error, bool notFound)
        {
            m_content = content;
            m_sContentFileName = contentFileName;
            m_error = error;
            m_bNotFound = notFound;
        }

        public ContentEventArgs(Exception error)
            : this(null, null, error, false)
        {
        }

        public Object Content { get { return m_content; } }
        public string ContentFileName { get { return m_sContentFileName; } }
        public Exception Error { get { return m_error; } }
        public bool NotFound { get { return m_bNotFound; } }
    }
}
