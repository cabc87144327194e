/*
 * Describes one scan without its data points. It holds the scan, event and segment numbers, the
 * start time, the mass and wavelength bounds, the base peak, the TIC, packet and channel counts,
 * and whether the scan is centroided. ExtractScanStatisticsResult returns these in bulk, and
 * CmScan nests one.
 */
using System.Runtime.Serialization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    [DataContract(Namespace = CmDataContractAttribute.CMNAMESPACE)]
    public class CmScanStatistics
    {
        /// <summary>
        /// PacketType is kept as a raw int and ScanType as a free string, and this class parses
        /// neither.
        /// </summary>
        [DataMember]
        public int PacketType
        {
            get;
            set;
        }

        /// <summary>
        /// The mass and wavelength bounds are stored as given, and no check keeps the low values
        /// below the high ones.
        /// </summary>
        [DataMember]
        public double HighMass
        {
            get;
            set;
        }

        [DataMember]
        public double LowMass
        {
            get;
            set;
        }

        [DataMember]
        public double LongWavelength
        {
            get;
            set;
        }

        [DataMember]
        public double ShortWavelength
        {
            get;
            set;
        }

        [DataMember]
        public double BasePeakIntensity
        {
            get;
            set;
        }

        [DataMember]
        public double BasePeakMass
        {
            get;
            set;
        }

        [DataMember]
        public double TIC
        {
            get;
            set;
        }

        [DataMember]
        public double StartTime
        {
            get;
            set;
        }

        [DataMember]
        public int PacketCount
        {
            get;
            set;
        }

        [DataMember]
        public int NumberOfChannels
        {
            get;
            set;
        }

        [DataMember]
        public int ScanNumber
        {
            get;
            set;
        }

        [DataMember]
        public int ScanEventNumber
        {
            get;
            set;
        }

        [DataMember]
        public int SegmentNumber
        {
            get;
            set;
        }

        /// <summary>
        /// IsCentroidScan is an independent flag and is not derived from PacketType here.
        /// </summary>
        [DataMember]
        public bool IsCentroidScan
        {
            get;
            set;
        }

        [DataMember]
        public string ScanType
        {
            get;
            set;
        }
    }
}
