// Cache types the signal cache names; no file declared them.
using System;
using System.Collections;
using System.Threading;
using Mivotor.Chromeleon.Data.Common.Caching.Interfaces;

namespace Mivotor.Chromeleon.Data.Common.Caching.Interfaces
{
    /// <summary>A storage that keeps its own keys, so it is key manager and file storage in one (SharedCacheStorage).</summary>
    interface ISelfManagedKeyStorage : IKeyManager, IFileStorage
    {
    }
}

namespace Mivotor.Chromeleon.Data.Common.Caching
{
    /// <summary>
    /// Removes expired entries (<see cref="CacheEntry.IsExpired"/>) from a key manager at a fixed
    /// interval, until disposed; the key manager's RemoveIf releases their memory or storage.
    /// </summary>
    internal sealed class ExpirationWorker : IDisposable
    {
        private readonly IKeyManager m_KeyManager;
        private readonly Timer m_Timer;

        public ExpirationWorker(IKeyManager keyManager, TimeSpan interval)
        {
            m_KeyManager = keyManager ?? throw new ArgumentNullException("keyManager");
            m_Timer = new Timer(state => RemoveExpired(), null, interval, interval);
        }

        /// <summary>One pass: every expired entry that no thread is reading is taken out of the key map.</summary>
        public void RemoveExpired()
        {
            foreach (DictionaryEntry pair in m_KeyManager.Snapshot)
            {
                var entry = pair.Value as CacheEntry;
                if (entry != null)
                    m_KeyManager.RemoveIf(entry, e => e.IsExpired);
            }
        }

        public void Dispose()
        {
            m_Timer.Dispose();
        }
    }
}
