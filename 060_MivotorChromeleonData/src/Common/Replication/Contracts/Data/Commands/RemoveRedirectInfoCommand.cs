/*
 * Empty command contract marked for both DataContract and protobuf-net serialization; it adds
 * nothing to CommandHeaderBase.
 */
namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
    using ProtoBuf;

    using System.Runtime.Serialization;

    [DataContract]
    [ProtoContract]
    public class RemoveRedirectInfoCommand : CommandHeaderBase
    {
        public RemoveRedirectInfoCommand()
        { 
        
        }
    }
}
