/*
 * Serializable bundle of intensities, scan numbers and times tied to a preload channel index. The
 * constructor stores the arrays as given without copying them, and callers can only read them. The
 * private constructor and private setters let protobuf-net rebuild instances.
 */
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.DataProcessing
{
    [ProtoContract]
    public class MSSignalData
    {
        private MSSignalData()
        {
        }

        public MSSignalData(
            int preloadChannelIndex,
            double[] intensities,
            int[] scanNumbers,
            double[] times)
        {
            PreloadChannelIndex = preloadChannelIndex;
            Intensities = intensities;
            ScanNumbers = scanNumbers;
            Times = times;
        }

        [ProtoMember(1)]
        public int PreloadChannelIndex
        {
            get;
            private set;
        }

        [ProtoMember(2)]
        public double[] Intensities
        {
            get;
            private set;
        }

        [ProtoMember(3)]
        public int[] ScanNumbers
        {
            get;
            private set;
        }

        [ProtoMember(4)]
        public double[] Times
        {
            get;
            private set;
        }
    }
}
