using System;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Helper class that can forward events from an enclosed object to
    /// the event sink of the parent object
    /// </summary>
    internal abstract class NestedEventForwarder : IDisposable
    {
        private string m_PropertyName;
        private ForwardPropertyEventCallback m_Callback;
        private bool m_Disposed;

        public NestedEventForwarder(string propertyName, ForwardPropertyEventCallback callback)
        {
            // Callback is checked first, so when both arguments are null the exception names
            // callback.
            if (null == callback)
            {
                throw new ArgumentNullException("callback");
            }
            if (null == propertyName)
            {
                throw new ArgumentNullException("propertyName");
            }

            // Remember property name and callback
            m_PropertyName = propertyName;
            m_Callback = callback;

        }

        /// <summary>
        /// Default lets every notification through; subclasses override this to filter what reaches
        /// the parent.
        /// </summary>
        protected virtual bool ForwardEvent(object sender, EventArgs e)
        {
            return true;
        }

        public string PropertyName
        {
            get { return m_PropertyName; }
        }

        protected ForwardPropertyEventCallback Callback
        {
            get { return m_Callback; }
        }

        public abstract void ReplaceInnerObject(object innerObject);

        /// <summary>
        /// Receives the events raised by the inner object and forwards them via the callback
        /// that has been set in the constructor, if ForwardEvent returns true.
        /// </summary>
        protected virtual void InnerItemEventRaised(object sender, EventArgs e)
        {
            // The property name goes along so the owner can tell which embedded object raised the
            // notification.
            if (ForwardEvent(sender, e))
                Callback(PropertyName, sender, e);
        }

        protected bool Disposed
        {
            get { return m_Disposed; }
            set { m_Disposed = value; }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The flag is set only once, so repeated calls do nothing more here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_Disposed)
            {
                m_Disposed = true;
            }
        }
    }
}
