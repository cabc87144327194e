/*
 * Result codes of a GetInfo request; Failed and InvalidArguments are aliases that share Error's
 * value, zero.
 */
using Mivotor.Chromeleon.Common;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.Commands
{
    public enum GetInfoResultType
    {
        [DataMember( EmitDefaultValue = false )] Error,
        [DataMember( EmitDefaultValue = false )] Success,
        UnknownEnumValue,
        Failed = Error,
        InvalidArguments = Error,
    }
}
