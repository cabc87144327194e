/*
 * Holds one status snapshot of the device as a data contract. Each field marked DataMember is
 * serialized by DataContractSerializer under the given namespace. A new instance has empty
 * strings, all flags false and a VirInstStatus of NotConnected.
 */
using System;
using System.Runtime.Serialization;
using Brimerel.GCMS.Xcalibur;

namespace Brimerel.TriPlusII.Services
{
    /// <summary>
    /// Status snapshot of the instrument as returned by the status and virtual instrument services.
    /// </summary>
    [DataContract(Namespace = "Brimerel.TriPlusII.Services")]
    public class TriPlusIIStatusData
    {
        /// <summary>
        /// Strings start empty rather than null, so a snapshot that is never filled in still
        /// serializes text values for these fields.
        /// </summary>
        [DataMember] public string DeviceName = string.Empty;
        [DataMember] public string FirmwareVersion = string.Empty;
        [DataMember] public string HardwareVersion = string.Empty;
        [DataMember] public string StatusMessage = string.Empty;
        [DataMember] public string LastError = string.Empty;
        [DataMember] public string ErrorMessage = string.Empty;
        [DataMember] public bool IsAlive;
        [DataMember] public VirInstStatus VirInstStatus = VirInstStatus.NotConnected;
        [DataMember] public bool IsNotInSequenceRun;
        [DataMember] public bool IsPreviousSampleInjected;
        [DataMember] public bool IsPreviousSampleDone;
        [DataMember] public bool IsHasErrorInSequenceRun;
        [DataMember] public bool IsRunningBatch;
    }
}
