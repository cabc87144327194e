using System.Collections.Generic;
using System.Runtime.Serialization;
using Mivotor.Chromeleon.Common;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// Result data returned by <see cref="GetTrailerExtraInformationCommand"/>
    /// </summary>
    [DataContract(Namespace = Constants.TargetNamespace)]
    public class GetTrailerExtraInformationResult
    {
        /// <summary>
        /// Initializes the <see cref="GetTrailerExtraInformationResult"/> type.
        /// </summary>
        public GetTrailerExtraInformationResult()
        {
        }

        /// <summary>
        /// Trailer extra CM Log information read from the raw data file.
        /// </summary>
        [DataMember(Name = "TrailerExtraInformation")]
        public List<CmLogEntry> TrailerExtraInformation { get; set; }
    }
}
