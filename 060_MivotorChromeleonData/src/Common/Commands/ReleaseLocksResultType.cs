/*
 * Result codes of a release; Failed and InvalidArgument share Error's value 0, so they are
 * indistinguishable.
 */
using Mivotor.Chromeleon.Common;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.Commands
{
    public enum ReleaseLocksResultType
    {
        [DataMember( EmitDefaultValue = false )] Error,
        [DataMember( EmitDefaultValue = false )] Success,
        UnknownEnumValue,
        Failed = Error,
        InvalidArgument = Error,
    }
}
