namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
    using System.Runtime.Serialization;

    using ProtoBuf;

    /// <summary>
    /// This result contains the id of the operation task. 
    /// </summary>
    [ProtoContract]
    [DataContract]
    public class GetUploadOperationIdResult : CommandHeaderBase
    {
        /// <summary>
        /// Constructs an <see cref="GetUploadOperationIdResult"/> object. 
        /// </summary>
        public GetUploadOperationIdResult()
        {}

        /// <summary>
        /// The id of the recently created operation of this upload 
        /// task. Could be <code>null</code>.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public OperationTaskId OperationTaskId { get; set; }
    }
}
