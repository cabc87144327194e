namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
    using System.Runtime.Serialization;

    using ProtoBuf;

    /// <summary>
    /// This command specified the full download token by id to request its state from the download token cache. 
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class GetOperationStatusCommand : CommandHeaderBase
    {
        /// <summary>
        /// Constructs an <see cref="GetOperationStatusCommand"/> object.
        /// </summary>
        public GetOperationStatusCommand()
        { }
    }
}
