/*
 * Bundles the mass precision, the tolerance and a tolerance unit code that are sent with the
 * average-scan and signal extraction commands; ToleranceUnits stays a raw int with no conversion
 * here.
 */
using System.Runtime.Serialization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    [DataContract(Namespace = CmDataContractAttribute.CMNAMESPACE)]
    public class CmMassOptions
    {
        [DataMember]
        public int Precision
        {
            get;
            set;
        }
        [DataMember]
        public double Tolerance
        {
            get;
            set;
        }

        [DataMember]
        public int ToleranceUnits
        {
            get;
            set;
        }
    }
}
