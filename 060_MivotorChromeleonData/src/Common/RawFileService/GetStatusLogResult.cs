using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// The result type ofr the GetStatusLog operation.
    /// </summary>
    [DataContract(Namespace = "http://www.mivotor.com/namespaces/chromeleon")]
    public class GetStatusLogResult
    {
        /// <summary>
        /// Ctor.
        /// </summary>
        public GetStatusLogResult() 
        { }

        /// <summary>
        /// Gets or sets the <see cref="HeaderInformation"/>.
        /// </summary>
        [DataMember]
        public CmHeaderItem[] HeaderInformation { get; set; }

        /// <summary>
        /// Gets or sets the status log <see cref="StatusLogEntry"/> list.
        /// </summary>
        [DataMember(Name = "StatusLog")]
        public StatusLogEntry[] Entries { get; set; }
    }
}
