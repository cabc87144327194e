using System;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.RawFileServer.Server
{
    /// <summary>
    ///     Holds details of a cache entry
    /// </summary>
    [Serializable]
    public class CacheEntry
    {
        #region Fields

        /// <summary>
        /// Serialized with BinaryFormatter, so renaming or retyping fields breaks reading persisted
        /// caches.
        /// </summary>
        private string m_FilePath;

        private bool m_InUse;

        private string m_IndexFilePath;

        private long m_Ticks;

        #endregion

        #region Constructors

        /// <summary>
        ///     Constructor
        /// </summary>
        public CacheEntry()
        {
            // Touch runs in the constructor, so a new entry starts with the current time and is
            // not at once expired.
            FileSize = 0;
            Touch();
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Gets and sets the file path
        /// </summary>
        public string FilePath

        {
            get { return m_FilePath; }

            set
            {
                m_FilePath = value;
                // Setting any path or the flag counts as an access and pushes back expiry.
                Touch();
            }
        }

        /// <summary>
        ///     Gets and sets the InUse flag
        /// </summary>
        public bool InUse
        {
            get { return m_InUse; }

            set
            {
                m_InUse = value;
                Touch();
            }
        }

        /// <summary>
        ///     Gets and sets the index file path
        /// </summary>
        public string IndexFilePath
        {
            get { return m_IndexFilePath; }

            set
            {
                m_IndexFilePath = value;
                Touch();
            }
        }

        /// <summary>
        ///     Indicates if the cache entry has expired
        /// </summary>
        public bool IsExpired
        {
            get
            {
                var timeProvider = ServiceLocator.GetService<ITimeProvider>();

                // Expired once more than RawFileCache.ExpirationTime seconds have passed since the
                // last Touch; exactly equal is not yet expired.
                return (timeProvider.Now - LastAccessTime).TotalSeconds > RawFileCache.ExpirationTime;
            }
        }

        /// <summary>
        ///     Gets the last access time
        /// </summary>
        public DateTimeOffset LastAccessTime { get; private set; }

        /// <summary>
        /// Lock-free read of the last access time, for comparing entries without a lock.
        /// </summary>
        internal long LastAccessTimeInTicks
        {
            get { return System.Threading.Interlocked.Read(ref m_Ticks); }
        }

        /// <summary>
        ///     File Size in kb of any cached files
        /// </summary>
        public long FileSize { get; set; }

        #endregion

        #region Public methods

        /// <summary>
        ///     Keeps the entry alive
        /// </summary>
        public void Touch()
        {
            var timeProvider = ServiceLocator.GetService<ITimeProvider>();
            LastAccessTime = timeProvider.Now;
            // Ticks are mirrored into a long read with Interlocked.Read, so other threads see a
            // whole 64-bit value even though the DateTimeOffset itself can be read torn.
            System.Threading.Interlocked.Exchange(ref m_Ticks, LastAccessTime.Ticks);
        }

        #endregion
    }
}
