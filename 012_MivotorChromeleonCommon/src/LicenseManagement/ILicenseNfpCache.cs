using System;
using System.Xml.Serialization;

namespace Mivotor.Chromeleon.Common.LicenseManagement
{
    /// <summary>
    /// Provides access to the license cache.
    /// </summary>
    interface ILicenseNfpCache
    {
        /// <summary>
        /// Get value indicating whether the cache file contents have gone 'bad'.
        /// </summary>
        bool NfpExpired { get; }

        /// <summary>
        /// The date and time of when the cache file contents will go 'bad'.
        /// </summary>
        DateTime ExpirationDate { get; }

        /// <summary>
        /// Identifies the version of the cache file.
        /// </summary>
        DateTime CacheTimeStamp { get; }

        /// <summary>
        /// A collection that maps each user identification to its license.
        /// </summary>
        System.Collections.Generic.IDictionary<LicenseUserIdentification, LicenseInfo> LicenseRequests { get; }

        /// <summary>
        /// The total of the licenses.
        /// </summary>
        LicenseFlagAssignments LicenseTotal { get; }

        /// <summary>
        /// Flushes the contents of the cache to disk.
        /// </summary>
        void Save();
    }
}
