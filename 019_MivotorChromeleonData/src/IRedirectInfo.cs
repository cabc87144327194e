using System;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Summary description for RedirectInfo.
    /// </summary>
    public interface IRedirectInfo
    {
        /// <summary>
        /// OriginalUrl and OriginalItemId identify the source item. RedirectUrl and
        /// RedirectedItemId identify its redirected counterpart.
        /// </summary>
        Uri RedirectUrl { get; set; } // may not be null
        Uri OriginalUrl { get; set; } // may not be null
        IIdentity User { get; set; }  // may be null
        Chromeleon7DataVaultSettings OriginalDataVaultSettings { get; }
        /// <summary>
        /// Version is a reference type, so these three version properties can hold null.
        /// </summary>
        Version OriginalDataVaultSchemaVersion { get; set; }
        Version OriginalDataVaultServiceVersion { get; set; }
        Version XVaultServiceVersion { get; set; }

        /// <summary>
        /// the actually redirected item id.
        /// </summary>
        Guid OriginalItemId { get; set; }

        /// <summary>
        /// the redirected item id for xvault, see more details for <code>SSVault.RedirectedId</code>
        /// </summary>
        Guid RedirectedItemId { get; set; }

        /// <summary>
        /// whether this redirect involves MS device
        /// </summary>
        bool UsesMSDevice { get; set; }
    }
}
