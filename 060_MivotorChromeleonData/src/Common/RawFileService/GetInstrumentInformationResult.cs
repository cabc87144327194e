using System.Collections.Generic;
using System.Runtime.Serialization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// Result of GetInstrumentInformationCommand.
    /// </summary>
    [DataContract(Namespace = "http://www.mivotor.com/namespaces/chromeleon")]
    public class GetInstrumentInformationResult
    {
        /// <summary>
        /// Ctor.
        /// </summary>
        public GetInstrumentInformationResult()
        { }

        /// <summary>
        /// Gets or sets the list of instrument information.
        /// </summary>
        [DataMember]
        [CmDataMember]
        public List<InstrumentInformation> Information { get; set; }
    }
}
