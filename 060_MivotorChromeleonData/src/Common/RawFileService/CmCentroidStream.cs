/*
 * Holds a centroided peak list as separate arrays of masses, intensities, noises, baselines,
 * charges, resolutions and peak option flags, plus calibration coefficients. It is serialized as a
 * data contract and carried by CmScan.CentroidStream.
 */
using System.Runtime.Serialization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    [DataContract(Namespace = CmDataContractAttribute.CMNAMESPACE)]
    public class CmCentroidStream
    {
        [DataMember]
        public double[] BaseLines
        {
            get;
            set;
        }

        [DataMember]
        public double[] Charges
        {
            get;
            set;
        }

        [DataMember]
        public double[] CalibrationCoefficients
        {
            get;
            set;
        }

        [DataMember]
        public int[] PeakOptionFlags
        {
            get;
            set;
        }

        [DataMember]
        public double[] Intensities
        {
            get;
            set;
        }

        /// <summary>
        /// Length is a serialized value of its own and is not computed from any array, so whoever
        /// fills the object has to keep it consistent with the arrays.
        /// </summary>
        [DataMember]
        public int Length
        {
            get;
            set;
        }

        [DataMember]
        public double[] Masses
        {
            get;
            set;
        }

        [DataMember]
        public double[] Noises
        {
            get;
            set;
        }

        [DataMember]
        public double[] Resolutions
        {
            get;
            set;
        }
    }
}
