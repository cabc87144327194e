/*
 * Result codes of a revoke; Failed and InvalidArguments share Error's value 0, so they are
 * indistinguishable.
 */
using Mivotor.Chromeleon.Common;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.Commands
{
    public enum RevokeResultType
    {
        [DataMember( EmitDefaultValue = false )] Error,
        [DataMember( EmitDefaultValue = false )] Success,
        UnknownEnumValue,
        Failed = Error,
        InvalidArguments = Error,
    }
}
