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
        Installing = 4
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
