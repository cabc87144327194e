using System;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Interfaces.Configuration;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Reads and stores planned downtime per data vault.
    /// </summary>
    internal interface IDataVaultServerHostsDowntime
    {
        /// <summary>
        /// This method will return the unavailability time from the database. Note that the datavault needs to be dismounted
        /// so that the file is not in use.
        /// </summary>
        /// <returns>A structure containing the unavailibitlity start and end time. Please note that the actual time as well
        /// as the return value may be null.</returns>
        DataVaultUnavailability ReadUnavailability(DataItemInfo info);

        /// <summary>
        /// Returns the downtime of the data vault with the specified id.
        /// </summary>
        DataVaultUnavailability GetUnavailability(Guid dataVaultId);

        /// <summary>
        /// Sets/saves the downtime in the given unavailability info at the data vault with the given id.
        /// </summary>
        void SetUnavailability(DataVaultUnavailability unavailability);
    }
}
