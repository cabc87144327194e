using System;

namespace Mivotor.Chromeleon.Data.Common.RawFileService.Client
{
    /// <summary>
    /// Signals that a <see cref="IRawFileServiceExt"/> service could not be created because the provided InstallDatasourceCommand contained
    /// an xml blob, and the service is too old to compare a hash of that blob against.
    /// </summary>
    public class ServiceTooOldForHashException : Exception
    {        
        /// <summary>Initializes a new <see cref="ServiceTooOldForHashException"/>.</summary>
        public ServiceTooOldForHashException()
        {
        }
    }
}
