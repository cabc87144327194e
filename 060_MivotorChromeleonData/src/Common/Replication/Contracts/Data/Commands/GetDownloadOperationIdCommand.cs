namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
    using System.Runtime.Serialization;

    using ProtoBuf;

    /// <summary>
    /// Used to get the operation id of the prepared download. 
    /// Commands: According to the asynchronous principle operations on server side 
    /// are initiated on a per command basis.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class GetDownloadOperationIdCommand : CommandHeaderBase
    {
        /// <summary>
        /// Constructs an <see cref="GetDownloadOperationIdCommand"/> object.
        /// </summary>
        public GetDownloadOperationIdCommand()
        { }
    }
}
