using System.Globalization;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.InstrumentMethod.Implementation.Import
{
    /// <summary>
    /// The tandem (MS/MS) settings of a method of the older data system: the passes through the
    /// hardware and in all, the isolation width, the collision energy and the collision gas.
    /// </summary>
    [CmDataContract]
    public class LegacyX2TandemDataBlock : IMethodDataBlock
    {
        /// <summary>The id the older data system gave the tandem data, kept as the block's id.</summary>
        public const string DataId = "com.mivotor.com.tandemsystem";

        [CmDataMember(MemberName = "NumberOfHardwarePasses")]
        public int NumberOfHardwarePasses { get; set; }

        [CmDataMember(MemberName = "NumberOfPasses")]
        public int NumberOfPasses { get; set; }

        [CmDataMember(MemberName = "MassIsolationWidth")]
        public double MassIsolationWidth { get; set; }

        [CmDataMember(MemberName = "CollisionEnergy")]
        public double CollisionEnergy { get; set; }

        [CmDataMember(MemberName = "CollisionGasUid")]
        public string CollisionGasUid { get; set; }

        public string ID
        {
            get { return DataId; }
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Passes {0} (hardware {1}), isolation width {2}, collision energy {3}, gas {4}",
                NumberOfPasses, NumberOfHardwarePasses, MassIsolationWidth, CollisionEnergy, CollisionGasUid);
        }
    }
}
