using System;
using System.Runtime.Serialization;

namespace Brimerel.TriPlusII.Services
{
    /// <summary>
    /// Result of one sample (for example its barcode), keyed by ID and vial.
    /// </summary>
    [DataContract(Namespace = "Brimerel.TriPlusII.Services")]
    public class SampleResultInfo
    {
        [DataMember] public string ID;
        [DataMember] public string VialID;
        [DataMember] public object Data;
        [DataMember] public bool IsHasResult;
    }
}
