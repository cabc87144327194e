namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
    using System.Runtime.Serialization;

    using ProtoBuf;

    /// <summary>
    /// This result contains the id of the operation task. 
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class GetDownloadOperationIdResult : CommandHeaderBase
    {
        /// <summary>
        /// Constructs an <see cref="GetDownloadOperationIdResult"/> object. 
        /// </summary>
        public GetDownloadOperationIdResult()
        {}

        /// <summary>
        /// The id of the running operation. 
        /// </summary>
        [ProtoMember(1)]
        [DataMember]
        public OperationTaskId OperationTaskId { get; set; }
    }
}
