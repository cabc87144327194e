/*
 * Result codes of a heartbeat; Failed and HeartBeatExpired share Error's value 0, so they are
 * indistinguishable.
 */
using Mivotor.Chromeleon.Common;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.Commands
{
    public enum HeartBeatResultType
    {
        [DataMember( EmitDefaultValue = false )] Error,
        [DataMember( EmitDefaultValue = false )] Success,
        UnknownEnumValue,
        Failed = Error,
        HeartBeatExpired = Error,
    }
}
