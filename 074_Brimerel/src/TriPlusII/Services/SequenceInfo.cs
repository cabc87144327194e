using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Brimerel.TriPlusII.Services
{
    /// <summary>
    /// The samples of a sequence as parallel lists: the same index in each list is one row.
    /// </summary>
    [DataContract(Namespace = "Brimerel.TriPlusII.Services")]
    public class SequenceInfo
    {
        [DataMember] public List<int> RowNumbers = new List<int>();
        [DataMember] public List<string> Vials = new List<string>();
        [DataMember] public List<string> InstrumentMethodFiles = new List<string>();
        [DataMember] public List<byte[]> InstrumentMethodData = new List<byte[]>();
        [DataMember] public List<double> InjectionVolumes = new List<double>();
    }
}
