using System.Diagnostics;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>Keeps the item cache from growing without limit while large trees or sequences are read.</summary>
    public static class CacheUtilities
    {
        /// <summary>The private memory of the process above which the cache releases what it can reload.</summary>
        private const long MemoryThresholdBytes = 1000L * 1024 * 1024;

        /// <summary>Flushes the item cache when the process uses more memory than the threshold.</summary>
        public static void FlushItemCacheIfMemoryExceedsThreshold()
        {
            using (Process process = Process.GetCurrentProcess())
            {
                if (process.PrivateMemorySize64 > MemoryThresholdBytes)
                    ItemCache.Flush();
            }
        }
    }
}
