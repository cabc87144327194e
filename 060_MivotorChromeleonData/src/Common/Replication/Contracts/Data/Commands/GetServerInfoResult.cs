namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
    using System.Runtime.Serialization;

    using ProtoBuf;

    /// <summary>
    /// Result contract for a host info request. 
    /// </summary>
    [ProtoContract]
    [DataContract]
    public class GetServerInfoResult : CommandHeaderBase
    {
        /// <summary>
        /// Constructs an <see cref="GetServerInfoResult"/> object.
        /// </summary>
        public GetServerInfoResult()
        { }

        /// <summary>
        /// Information about the replication server. 
        /// </summary>
        [ProtoMember(1)]
        [DataMember]
        public ReplicationServerInfo ReplicationServerInfo { get; set; }
    }
}
