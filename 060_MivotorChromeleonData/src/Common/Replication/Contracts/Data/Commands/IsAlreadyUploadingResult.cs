using System.Runtime.Serialization;

using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands;

using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
    /// <summary>
    /// Result associated with <see cref="IsAlreadyUploadingCommand"/>.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class IsAlreadyUploadingResult : CommandHeaderBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IsAlreadyUploadingResult"/> class.
        /// </summary>
        public IsAlreadyUploadingResult()
        {
        }

        /// <summary>
        /// Indicates if an upload is already in progress.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public bool UploadInProgress { get; set; }
    }
}
