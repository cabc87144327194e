using System;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// A scoped write lock.
    /// </summary>
    internal class WriteLockScope : IDisposable
    {
        #region Private Fields
        
        private bool m_Disposed;

        #endregion

        #region Constructor & Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="WriteLockScope"/> class.
        /// </summary>
        /// <param name="writeLock">A write lock.</param>
        public WriteLockScope(WriteLock writeLock)
        {
            if (writeLock == null)
            {
                throw new ArgumentNullException("writeLock");
            }

            // The lock is stored before Acquire. If Acquire throws, the constructor fails and no
            // scope exists that could release it.
            this.WriteLock = writeLock;

            // acquire the lock
            this.WriteLock.Acquire();
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// Gets or sets the write lock.
        /// </summary>
        /// <value>The write lock.</value>
        private WriteLock WriteLock { get; set; }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases all resources used by this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // This flag makes repeated Dispose calls release the lock only once.
            if (!m_Disposed)
            {
                if (disposing)
                {
                    // Release runs only on the Dispose() path, never from Dispose(false).
                    WriteLock.Release();
                }

                m_Disposed = true;
            }
        }

        #endregion
    }
}
