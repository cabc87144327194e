/*
 * Fault reasons sent by WCF; DataContractSerializer accepts only members marked EnumMember.
 */
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Common.LicenseManagement
{
    [DataContractAttribute]
    public enum ServiceFaultReason
    {
        [EnumMember]
        UnknownError,
        [EnumMember]
        CircularReference
    }
}
