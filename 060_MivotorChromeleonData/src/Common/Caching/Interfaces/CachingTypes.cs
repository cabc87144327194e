// Cache types the signal cache names; no file declared them.
using System;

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
    /// The worker that would remove expired cache entries; SignalCache never starts one (its field
    /// stays null) and only disposes it.
    /// </summary>
    internal sealed class ExpirationWorker : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
