/*
 * Carries peak identification settings for transfer: channel, peak group, factor, linked item,
 * discrete properties text, integration and calibration choices, and manual coefficients C0 to C3.
 * It is the protobuf base of UnidentifiedPeakGroupTransferData and ComponentTransferData. Each
 * enum setting is held in a readonly EnumSerializationAdapter field that is serialized under the
 * public property's name. The property itself is not serialized; it only reads and writes the
 * adapter's Value.
 */
using System;
using ProtoBuf;

using Mivotor.Common.Serialization;
using CmDataMemberAttribute = Mivotor.Common.Serialization.CmDataMemberAttribute;
using CmDataContractAttribute = Mivotor.Common.Serialization.CmDataContractAttribute;

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>
    /// In protobuf-net, ProtoInclude and ProtoMember numbers share one number space per type. Tags
    /// 1 and 2 belong to the subtypes, so this type's members start at 3, and any new member or
    /// subtype needs an unused number.
    /// </summary>
    [CmDataContract]
    [ProtoContract]
    [ProtoInclude(1, typeof(UnidentifiedPeakGroupTransferData))]
    [ProtoInclude(2, typeof(ComponentTransferData))]
    public class PeakIdentificationTransferData : SimpleVersionTransferData
    {
        [CmDataMember]
        [ProtoMember( 3 )]
        public string Channel { get; set; }

        [CmDataMember]
        [ProtoMember( 4 )]
        public string PeakGroup { get; set; }

        /// <summary>
        /// Nullable, so "not given" differs from 0.
        /// </summary>
        [CmDataMember]
        [ProtoMember( 5 )]
        public double? Factor { get; set; }

        /// <summary>
        /// Defaults to Guid.Empty when not set.
        /// </summary>
        [CmDataMember]
        [ProtoMember( 6 )]
        public Guid LinkedItem { get; set; }

        [CmDataMember]
        [ProtoMember(7)]
        public string DiscreteProperties {get; set; }
        
        /// <summary>
        /// The adapter field is the serialized member. MemberName and Name fix the serialized name
        /// to "IntegrationType", so renaming the field leaves the serialized form unchanged, but
        /// changing the name or number does not.
        /// </summary>
        [CmDataMember( MemberName = "IntegrationType" )]
        [ProtoMember( 8, Name = "IntegrationType" )]
        private readonly EnumSerializationAdapter<IntegrationType> m_IntegrationTypeAdapter =
            new EnumSerializationAdapter<IntegrationType>();

        /// <summary>
        /// Forwards to the adapter; the same pattern repeats for IntegrationOption,
        /// CalibrationMode, CurveFitType, BaseFunction, CalibrationWeight and CalibrationZeroType.
        /// </summary>
        public IntegrationType IntegrationType
        {
            get
            {
                return m_IntegrationTypeAdapter.Value;
            }
            set
            {
                m_IntegrationTypeAdapter.Value = value;
            }
        }
        
        [CmDataMember( MemberName = "IntegrationOption" )]
        [ProtoMember( 9, Name = "IntegrationOption" )]
        private readonly EnumSerializationAdapter<IntegrationOption> m_IntegrationOptionAdapter =
            new EnumSerializationAdapter<IntegrationOption>();

        public IntegrationOption IntegrationOption
        {
            get
            {
                return m_IntegrationOptionAdapter.Value;
            }
            set
            {
                m_IntegrationOptionAdapter.Value = value;
            }
        }

        [CmDataMember]
        [ProtoMember( 10 )]
        public bool ExcludeIstdComponents { get; set; }

        /// <summary>
        /// The serialized name is "CalibrationMode" while the enum type is CalibrationComputeMode;
        /// keep the name as it is to stay readable by existing data.
        /// </summary>
        [CmDataMember( MemberName = "CalibrationMode" )]
        [ProtoMember( 11, Name = "CalibrationMode" )]
        private readonly EnumSerializationAdapter<CalibrationComputeMode> m_CalibrationModeAdapter =
            new EnumSerializationAdapter<CalibrationComputeMode>();

        public CalibrationComputeMode CalibrationMode
        {
            get
            {
                return m_CalibrationModeAdapter.Value;
            }
            set
            {
                m_CalibrationModeAdapter.Value = value;
            }
        }

        [CmDataMember( MemberName = "CurveFitType" )]
        [ProtoMember( 12, Name = "CurveFitType" )]
        private readonly EnumSerializationAdapter<CurveFitType> m_CurveFitTypeAdapter =
            new EnumSerializationAdapter<CurveFitType>();

        public CurveFitType CurveFitType
        {
            get
            {
                return m_CurveFitTypeAdapter.Value;
            }
            set
            {
                m_CurveFitTypeAdapter.Value = value;
            }
        }

        /// <summary>
        /// A plain int, serialized as field 13; it defaults to 0 when absent.
        /// </summary>
        [CmDataMember]
        [ProtoMember( 13 )]
        public int PolynomOrder { get; set; }

        [CmDataMember( MemberName = "BaseFunction" )]
        [ProtoMember( 14, Name = "BaseFunction" )]
        private readonly EnumSerializationAdapter<CalibrationBaseFunction> m_BaseFunctionAdapter =
            new EnumSerializationAdapter<CalibrationBaseFunction>();
        
        public CalibrationBaseFunction BaseFunction
        {
            get
            {
                return m_BaseFunctionAdapter.Value;
            }
            set
            {
                m_BaseFunctionAdapter.Value = value;
            }
        }

        [CmDataMember( MemberName = "CalibrationWeight" )]
        [ProtoMember( 15, Name = "CalibrationWeight" )]
        private readonly EnumSerializationAdapter<CalibrationWeight> m_CalibrationWeightAdapter =
            new EnumSerializationAdapter<CalibrationWeight>();
        
        public CalibrationWeight CalibrationWeight
        {
            get
            {
                return m_CalibrationWeightAdapter.Value;
            }
            set
            {
                m_CalibrationWeightAdapter.Value = value;
            }
        }

        [CmDataMember( MemberName = "CalibrationZeroType" )]
        [ProtoMember( 16, Name = "CalibrationZeroType" )]
        private readonly EnumSerializationAdapter<CalibrationZeroType> m_CalibrationZeroTypeAdapter =
            new EnumSerializationAdapter<CalibrationZeroType>();
        
        public CalibrationZeroType CalibrationZeroType
        {
            get
            {
                return m_CalibrationZeroTypeAdapter.Value;
            }
            set
            {
                m_CalibrationZeroTypeAdapter.Value = value;
            }
        }
        
        [CmDataMember]
        [ProtoMember( 17 )]
        public bool AverageAllResponseValues { get; set; }

        /// <summary>
        /// Each manual coefficient is nullable, so a coefficient that is not set (null) stays
        /// distinct from one set to 0.
        /// </summary>
        [CmDataMember]
        [ProtoMember( 18 )]
        public double? ManualC0 { get; set; }

        [CmDataMember]
        [ProtoMember( 19 )]
        public double? ManualC1 { get; set; }

        [CmDataMember]
        [ProtoMember( 20 )]
        public double? ManualC2 { get; set; }

        [CmDataMember]
        [ProtoMember( 21 )]
        public double? ManualC3 { get; set; }
    }
}
