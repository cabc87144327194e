using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// The result type ofr the GetTuneData operation.
    /// </summary>
    [DataContract(Namespace = "http://www.mivotor.com/namespaces/chromeleon")]
    public class GetTuneDataResult
    {
        /// <summary>
        /// Ctor.
        /// </summary>
        public GetTuneDataResult() 
        { }

        /// <summary>
        /// Gets or sets the <see cref="HeaderInformation"/> items.
        /// </summary>
        [DataMember]
        public CmHeaderItem[] HeaderInformation { get; set; }

        /// <summary>
        /// Gets or sets the tune data <see cref="TuneLogEntry"/> list.
        /// </summary>
        [DataMember(Name = "TuneData")]
        public TuneLogEntry[] Entries { get; set; }
    }
}
