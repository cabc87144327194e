/*
 * Implements ITuneLogEntry as a serializable array of string values, with no structure or parsing
 * applied in this class.
 */
using System.Runtime.Serialization;
using Mivotor.Common.Serialization;

using Mivotor.Chromeleon.Data.Interfaces;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    [DataContract(Namespace = CmDataContractAttribute.CMNAMESPACE)]
    public class TuneLogEntry : ITuneLogEntry
    {
        [DataMember]
        public string[] Values
        {
            get;
            set;
        }
    }
}
