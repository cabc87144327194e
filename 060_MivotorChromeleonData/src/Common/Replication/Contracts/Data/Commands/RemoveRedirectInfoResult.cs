/*
 * Result contract, serializable by both DataContract and protobuf-net, that carries a single
 * Removed flag.
 */
namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
    using System.Runtime.Serialization;

    using ProtoBuf;

    [ProtoContract]
    [DataContract]
    public class RemoveRedirectInfoResult : CommandHeaderBase
    {
        public RemoveRedirectInfoResult()
        {
        }

        /// <summary>
        /// Tag 1 identifies this field in protobuf data, so changing it breaks reading of existing
        /// data.
        /// </summary>
        [ProtoMember(1)]
        [DataMember]
        public bool Removed { get; set; }
    }
}
