/*
 * Holds one cache slot: the key, the value or the failure that replaced it, the load state,
 * storage details and the time it was last used. An entry created with only a key starts as
 * Loading, and one created with a value starts as InMemory. Both constructors call Touch, so the
 * expiry clock starts at creation.
 */
using System;
using System.Threading;
using Mivotor.Chromeleon.Common;
using log4net;

namespace Mivotor.Chromeleon.Data.Common.Caching
{
    [System.Diagnostics.DebuggerDisplay("key={Key}")]
    internal class CacheEntry
    {
        /// <summary>
        /// One hour. IsExpired compares the seconds since the last Touch with this value, so an
        /// entry untouched for 3601 seconds counts as expired.
        /// </summary>
        internal const int EXPIRATION_TIME_SEC = 3600;

        #region Constructors

        public CacheEntry(object key)
        {
            m_Key = key;
            Value = null;
            State = CacheValueState.Loading;
            FileSize = 0;
            Touch();
        }

        internal CacheEntry(object key, object value)
        {
            m_Key = key;
            Value = value;
            State = CacheValueState.InMemory;
            FileSize = 0;
            Touch();
        }

        #endregion

        #region Properties

        public object Key
        {
            get { return m_Key; }
        }

        public object Value { get; set; }

        public CacheValueState State { get; set; }

        /// <summary>
        /// Returns true when this entry was last accessed before expiration time.
        /// </summary>
        public bool IsExpired
        {
            get { return (ServiceLocator.GetService<ITimeProvider>().Now - m_LastAccessTime).TotalSeconds > EXPIRATION_TIME_SEC; }
        }

        /// <summary>
        /// Last access time in ticks.
        /// </summary>
        internal long LastAccessTime
        {
            get
            {
                // Interlocked.Read gives an atomic 64-bit read, so a reader never sees half of a
                // tick value that Touch is writing on another thread.
                var lastAccessTimeTicks = Interlocked.Read(ref m_Ticks);
                return lastAccessTimeTicks;
            }
        }

        public Exception Exception { get; set; }

        public string FilePath { get; set; }

        public long FileSize { get; set; }

        public Type ValueType { get; set; }

        public byte[] Signature { get; set; }
        #endregion

        #region Fields

		private readonly object m_Key;

        private DateTimeOffset m_LastAccessTime;

        private long m_Ticks;

        /// <summary>
        /// This is a field, not a property, so FileCache can pass it by ref to
        /// Interlocked.Increment and Decrement around each access.
        /// </summary>
        public int AccessingThreads;
        #endregion

        #region Methods

        public void Touch()
        {
            // Updates both the DateTimeOffset used by IsExpired and the tick copy that
            // LastAccessTime reads.
            m_LastAccessTime = ServiceLocator.GetService<ITimeProvider>().Now;
            Interlocked.Exchange(ref m_Ticks, m_LastAccessTime.Ticks);
        }

        #endregion
    }
}
