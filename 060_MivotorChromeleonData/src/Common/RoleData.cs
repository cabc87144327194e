/*
 * Pairs a role's Guid Id with its Name as a plain contract for the CmData serializer and
 * protobuf-net, using tags 1 and 2.
 */
using ProtoBuf;
using System;

namespace Mivotor.Chromeleon.Data.Common
{
    [Mivotor.Common.Serialization.CmDataContract]
    [ProtoContract]
    public class RoleData
    {
        public RoleData()
        {
        }

        [Mivotor.Common.Serialization.CmDataMember]
        [ProtoMember(1)]
        public Guid Id { get; set; }

        [Mivotor.Common.Serialization.CmDataMember]
        [ProtoMember(2)]
        public string Name { get; set; }
    }
}
