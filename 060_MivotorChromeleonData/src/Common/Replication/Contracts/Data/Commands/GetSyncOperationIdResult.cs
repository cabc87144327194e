namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
    using System.Runtime.Serialization;

    using ProtoBuf;

    /// <summary>
    /// Result containing all information to identify the entity 
    /// which was saved to the data vault. This includes the 
    /// item id as well as data vault uri and serial number. 
    /// 
    /// This commands is part of an atomic data vault service method call. 
    /// </summary>
    [ProtoContract]
    [DataContract]
    public class GetSyncOperationIdResult : CommandHeaderBase
    {
        /// <summary>
        /// Constructs a command object.
        /// </summary>
        public GetSyncOperationIdResult()
        {}

        /// <summary>
        /// This is the id of the recently started synchronisation operation.
        /// </summary>
        [ProtoMember(1)]
        [DataMember]
        public OperationTaskId OperationTaskId { get; set; }
    }
}
