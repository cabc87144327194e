using System;

namespace Mivotor.Chromeleon.Common.Updater
{
    /// <summary>
    /// The state of the updater on a host; flags, as an update can be downloading and waiting at once.
    /// </summary>
    [Flags]
    public enum UpdaterStatus
    {
        None = 0,
        UpdateAvailable = 1,
        Downloading = 2,
        Installing = 4,
        RestartRequired = 8,
        Failed = 16
    }

    /// <summary>
    /// What kind of installation the updater runs on.
    /// </summary>
    public enum HostType
    {
        Unknown,
        Client,
        Server
    }
}
