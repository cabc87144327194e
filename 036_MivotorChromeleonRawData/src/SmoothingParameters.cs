// Written for the build: the smoothing a signal was extracted with (algorithm and number of
// points), kept in SignalMetadata and created by the extraction dialogs above this part.
using System;
using Mivotor.Chromeleon.Common;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.RawData
{
    [CmDataContract]
    public class SmoothingParameters : ISmoothingParameters, IHashable
    {
        /// <summary>
        /// Stays null until an algorithm is set, and the getter then returns
        /// default(SmoothingAlgorithm), the enum's zero value.
        /// </summary>
        [CmDataMember(MemberName = "SmoothingAlgorithm")]
        private EnumSerializationAdapter<SmoothingAlgorithm> m_SmoothingAlgorithm;

        [CmDataMember(MemberName = "SmoothingPoints")]
        private int m_SmoothingPoints;

        public SmoothingParameters()
        {
        }

        /// <summary>
        /// The algorithm goes through its property so the adapter gets created; the point count is
        /// stored unchecked, so zero or negative counts are kept as given.
        /// </summary>
        public SmoothingParameters(SmoothingAlgorithm smoothingAlgorithm, int smoothingPoints)
        {
            SmoothingAlgorithm = smoothingAlgorithm;
            m_SmoothingPoints = smoothingPoints;
        }

        /// <summary>
        /// A null source throws ArgumentNullException; otherwise both values are copied, the
        /// algorithm again through its property.
        /// </summary>
        public SmoothingParameters(ISmoothingParameters source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            SmoothingAlgorithm = source.SmoothingAlgorithm;
            m_SmoothingPoints = source.SmoothingPoints;
        }

        public SmoothingAlgorithm SmoothingAlgorithm
        {
            get { return m_SmoothingAlgorithm == null ? default(SmoothingAlgorithm) : m_SmoothingAlgorithm.Value; }
            set { m_SmoothingAlgorithm = new EnumSerializationAdapter<SmoothingAlgorithm>(value); }
        }

        public int SmoothingPoints
        {
            get { return m_SmoothingPoints; }
            set { m_SmoothingPoints = value; }
        }

        /// <summary>
        /// The order of the two writes is part of the hash, so swapping them changes the result for
        /// every instance.
        /// </summary>
        public void AddToHash(IHashWriter writer)
        {
            writer.WriteEnum(SmoothingAlgorithm);
            writer.WriteInt(SmoothingPoints);
        }
    }
}
