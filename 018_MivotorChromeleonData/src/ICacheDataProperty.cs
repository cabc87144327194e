namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Tag interface for properties that indicate a items data should be cached
    /// </summary>
    internal interface ICacheDataProperty
    {
        /// <summary>
        /// Cached raw bytes of the item; may be read and replaced by the cache.
        /// </summary>
        byte[] CacheData { get; set; }
    }
}
