using System;
using System.Globalization;
using System.Runtime.Serialization;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The item cache cannot carry out a request (no cache on the thread, an item that cannot be
    /// created ...).
    /// </summary>
    [Serializable]
    public class CacheException : Exception
    {
        public CacheException()
        {
        }

        public CacheException(string message)
            : base(message)
        {
        }

        public CacheException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected CacheException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// An item addressed by its URL (or a version of an item) does not exist.
    /// </summary>
    [Serializable]
    public class ItemNotFoundException : Exception
    {
        public ItemNotFoundException()
            : base(ErrorMessages.ItemNotFound)
        {
        }

        public ItemNotFoundException(string message)
            : base(message)
        {
        }

        public ItemNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// The item at <paramref name="url"/> does not exist.
        /// </summary>
        public ItemNotFoundException(Uri url)
            : base(ErrorMessages.ItemNotFound + " " + url)
        {
            Url = url;
        }

        /// <summary>
        /// The item at <paramref name="url"/> does not exist; <paramref name="existingUrl"/> is the
        /// deepest item of its path that does.
        /// </summary>
        public ItemNotFoundException(Uri url, Uri existingUrl)
            : base(string.Format(CultureInfo.CurrentCulture, "{0} {1} ({2})", ErrorMessages.ItemNotFound, url, existingUrl))
        {
            Url = url;
            ExistingUrl = existingUrl;
        }

        protected ItemNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// The URL of the missing item, if known.
        /// </summary>
        public Uri Url { get; private set; }

        /// <summary>
        /// The deepest existing item on the path to the missing one, if known.
        /// </summary>
        public Uri ExistingUrl { get; private set; }
    }

    /// <summary>
    /// An item that can be reloaded from its data source.
    /// </summary>
    internal interface IReloadable
    {
        bool Reload(ItemReloadOptions options);
    }
}
