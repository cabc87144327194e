using System.Globalization;
using ProtoBuf;

namespace Brimerel.Chromeleon.SieveData
{
    /// <summary>
    /// A feature the component detection found in the MS data: a window of retention time and
    /// mass, and the compound it stands for. Written from its callers (020 makes a processing
    /// method component of it).
    /// </summary>
    [ProtoContract]
    public class Frame
    {
        [ProtoMember(1)]
        public int FrameId { get; set; }

        [ProtoMember(2)]
        public double RetentionTime { get; set; }

        [ProtoMember(3)]
        public double TimeStart { get; set; }

        [ProtoMember(4)]
        public double TimeStop { get; set; }

        [ProtoMember(5)]
        public double MassStart { get; set; }

        [ProtoMember(6)]
        public double MassStop { get; set; }

        [ProtoMember(7)]
        public int Charge { get; set; }

        [ProtoMember(8)]
        public double MolecularWeight { get; set; }

        /// <summary>
        /// The elemental composition, e.g. "C6H12O6"; empty when unknown.
        /// </summary>
        [ProtoMember(9)]
        public string Composition { get; set; }

        // The component a frame belongs to and the figures the sieve computes for it (the frame
        // query and the frame report category read them).
        [ProtoMember(10)]
        public int ComponentId { get; set; }

        [ProtoMember(11)]
        public double Mass { get; set; }

        [ProtoMember(12)]
        public double WeightedMass { get; set; }

        [ProtoMember(13)]
        public double Ratio { get; set; }

        [ProtoMember(14)]
        public double StdDev { get; set; }

        [ProtoMember(15)]
        public double Probability { get; set; }

        [ProtoMember(16)]
        public double MaxChange { get; set; }

        [ProtoMember(17)]
        public double ComponentScore { get; set; }

        [ProtoMember(18)]
        public int BaseComponent { get; set; }

        [ProtoMember(19)]
        public int PatternRecognitionElement { get; set; }

        [ProtoMember(20)]
        public int PatternRecognitionRoot { get; set; }

        [ProtoMember(21)]
        public int PatternRecognitionSize { get; set; }

        /// <summary>
        /// The frame's name, e.g. "Frame 12 (m/z 180.0634, 5.231 min)": the name of the component
        /// made of it.
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Frame {0} (m/z {1:0.####}, {2:0.###} min)",
                FrameId, (MassStart + MassStop) / 2, RetentionTime);
        }
    }
}
