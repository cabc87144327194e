using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// Result of GetInstrumentMethodCommand.
    /// </summary>
    [DataContract(Namespace = "http://www.mivotor.com/namespaces/chromeleon")]
    public class GetInstrumentMethodResult
    {
        /// <summary>
        /// Ctor.
        /// </summary>
        public GetInstrumentMethodResult()
        { }

        /// <summary>
        /// Gets or sets the list of instrument methods.
        /// </summary>
        [DataMember]
        public List <string> InstrumentMethods { get; set; }
    }
}
