namespace Mivotor.Chromeleon.Data.Server
{
    using System;

    /// <summary>
    ///   Load options flags.
    /// </summary>
    [Flags]
    public enum LoadOptions
    {
        /// <summary>
        /// Ordinary load option.
        /// </summary>
        None = 0x0,

        /// <summary>
        /// Load all versions 
        /// </summary>
        LoadAllVersions = 0x1,

        /// <summary>
        /// Don't load any data for logical versions.  
        /// </summary>
        DontLoadLogicalVersions = 0x2,

        /// <summary>
        /// Load DataAuditTrail
        /// </summary>
        LoadDataAuditTrail = 0x4

    }
}
