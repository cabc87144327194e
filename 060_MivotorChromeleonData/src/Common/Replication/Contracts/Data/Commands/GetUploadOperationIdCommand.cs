namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
    using System.Runtime.Serialization;

    using ProtoBuf;

    /// <summary>
    /// Implements an atomic data vault service method call for an upload token 
    /// identified by the unique operation task id.
    /// </summary>
    [ProtoContract]
    [DataContract]
    public class GetUploadOperationIdCommand : CommandHeaderBase
    {
        /// <summary>
        /// Constructs an <see cref="GetUploadOperationIdCommand"/> object.
        /// </summary>
        public GetUploadOperationIdCommand()
        { }
    }
}
