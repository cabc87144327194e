using System;

namespace Mivotor.Chromeleon.Data.Common.Replication.DataAccess
{
    /// <summary>
    /// Provides the current system time (<see cref="Now"/>) to enable "fast forward" when testing.
    /// </summary>
    public interface IDateTimeProvider
    {
        /// <summary>
        /// Read the time through this property rather than DateTime.Now, so tests can advance the
        /// clock.
        /// </summary>
        DateTime Now { get; }
    }
}
