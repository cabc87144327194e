using System;

namespace Mivotor.Chromeleon.Common.Updater
{
    /// <summary>
    /// The state of the updater on a host; flags.
    /// </summary>
    [Flags]
    public enum UpdaterStatus
    {
        None = 0,
        Downloading = 2,
        Installing = 4,
        InstallSuccessful = 8,
        InstallFailed = 16,
        /// <summary>The host serves packages to other updaters.</summary>
        Server = 32,
        /// <summary>The host is serving packages right now.</summary>
        ServerActive = 64,
        /// <summary>The host mirrors another updater's repository.</summary>
        Mirror = 128,
        /// <summary>The host caches the packages it downloads.</summary>
        Caching = 256
    }

    /// <summary>
    /// What kind of installation the updater runs on.
    /// </summary>
    public enum HostType
    {
        Unknown,
        Client,
        Server,
        /// <summary>A host that runs around the clock (24/7) and keeps the updater repository.</summary>
        TwoFourSeven
    }
}
