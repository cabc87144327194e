/*
 * Serializable outcome of waiting for a result: success, timeout, or an unknown error.
 */
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
    [DataContract]
    public enum WaitForResultState
    {
        [EnumMember]
        Succeeded,

        [EnumMember]
        TimeoutReached,

        [EnumMember]
        UnknownError
    }
}
