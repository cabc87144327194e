using System;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// None is zero, the default; All is the OR of both locations, 0b0001 | 0b0010 = 0b0011.
    /// </summary>
    [Flags] // must start with 1 because default value is 0 !
    internal enum SearchLocation
    {
        None = 0b0000,
        PersistentSignals = 0b0001,
        Ghosts = 0b0010,
        All = 0b0011
    }
}
