using Mivotor.Chromeleon.Common;
using Mivotor.Common.Serialization;
using System;

namespace Mivotor.Chromeleon.Data.Interfaces.Configuration
{
    /// <summary>
    /// Contains information about a period of time when the Data Vault will be unavailable.
    /// </summary>
    [CmDataContract]
    public class DataVaultUnavailability
    {
        /// <summary>
        /// Gets or sets the ID of the unavailability.
        /// </summary>
        [CmDataMember]
        public Guid Id { get; set; }
        /// <summary>
        /// Gets when the data unavailability happens.
        /// </summary>
        [CmDataMember]
        public Mivotor.Chromeleon.Common.DataVaultUnavailability.UnavailabilitySchedule Schedule { get; set; }
    }
}
