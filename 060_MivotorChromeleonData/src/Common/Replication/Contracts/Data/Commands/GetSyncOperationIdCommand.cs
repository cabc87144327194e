namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
    using System.Runtime.Serialization;

    using ProtoBuf;

    /// <summary>
    /// This command represents a command object 
    /// for finding the id of an synchronisation operation 
    /// identified by the given task id in the request. 
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class GetSyncOperationIdCommand : CommandHeaderBase
    {
        /// <summary>
        /// Constructs an <see cref="GetSyncOperationIdCommand"/> object. 
        /// </summary>
        public GetSyncOperationIdCommand()
        { }
    }
}
