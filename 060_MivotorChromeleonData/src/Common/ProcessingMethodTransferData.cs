/*
 * Carries a processing method's settings as a flat data object that both the CmData serializer and
 * protobuf-net can read and write. Plain values are auto-properties marked for both serializers.
 * Each enum setting instead keeps its value in a private EnumSerializationAdapter field, which
 * carries the serialization attributes, and a public property reads and writes that adapter's
 * Value. The protobuf tags run from 3 to 40, because tag 1 is taken by the ProtoInclude of
 * CalibrationSettingTransferData. The CmData contract finds the extra types it must know through
 * the static GetKnownTypes method named in its attribute.
 */
using System;
using System.Collections.Generic;
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Common
{
	/// <summary>
	/// The KnownTypes string must match the name of the private static method below, since the
	/// attribute refers to it only by name. ProtoInclude registers CalibrationSettingTransferData
	/// as a derived type for protobuf-net under tag 1, so no member of this class may use tag 1.
	/// </summary>
	[CmDataContract(KnownTypes = "GetKnownTypes")]
	[ProtoContract]
	[ProtoInclude(1,typeof(CalibrationSettingTransferData))]
	public class ProcessingMethodTransferData : VersionTransferData
	{
		/// <summary>
		/// Starts CalibrationSettings as an empty list so a new instance can be added to without a
		/// null check. The setter is public, so callers can still replace the list, including with
		/// null.
		/// </summary>
		public ProcessingMethodTransferData()
		{
			CalibrationSettings = new List<CalibrationSettingTransferData>();
		}

        /// <summary>
        /// The attributes sit on the adapter field, not on the property, and MemberName and Name
        /// give the member the property's name instead of the field's. The same pattern repeats for
        /// every enum setting in this class.
        /// </summary>
        [CmDataMember(MemberName = "BlankRunSubtractionMode")]
        [ProtoMember(3, Name= "BlankRunSubtractionMode")] // for protobuff
	    private readonly EnumSerializationAdapter<BlankRunSubtractionMode> m_BlankRunSubtractionModeAdapter = new EnumSerializationAdapter<BlankRunSubtractionMode>();
        /// <summary>
        /// Has no storage or serialization attribute of its own; it only reads and writes the
        /// adapter's Value.
        /// </summary>
        public BlankRunSubtractionMode BlankRunSubtractionMode
		{
			get { return m_BlankRunSubtractionModeAdapter.Value; }
            set { m_BlankRunSubtractionModeAdapter.Value = value; }
		}

        [ProtoMember(4)]
        [CmDataMember]
        public bool MatrixBlankRunSubtractionEnabled { get; set; }

        [ProtoMember(5, Name= "RetentionTimeDetermination")] // for protobuff
        [CmDataMember(MemberName = "RetentionTimeDetermination")]
        private readonly EnumSerializationAdapter<RetentionTimeDetermination> m_RetentionTimeDeterminationAdapter = new EnumSerializationAdapter<RetentionTimeDetermination>();
        public RetentionTimeDetermination RetentionTimeDetermination
		{
			get { return m_RetentionTimeDeterminationAdapter.Value; }
            set { m_RetentionTimeDeterminationAdapter.Value = value; }
		}

        [CmDataMember]
        [ProtoMember(6)]
        public string Appearance { get; set; }

        [CmDataMember(MemberName = "DetectionAlgorithmMode")]
        [ProtoMember(7, Name = "DetectionAlgorithmMode")] // for protobuff
	    private readonly EnumSerializationAdapter<DetectionAlgorithmMode> m_DetectionAlgorithmModeAdapter = new EnumSerializationAdapter<DetectionAlgorithmMode>();
        public DetectionAlgorithmMode DetectionAlgorithmMode
		{
			get { return m_DetectionAlgorithmModeAdapter.Value; }
            set { m_DetectionAlgorithmModeAdapter.Value = value; }
		}

        [ProtoMember(8)]
        [CmDataMember]
        public double InjectVolume { get; set; }

        [CmDataMember(MemberName = "ReferenceInjectVolumeType")]
        [ProtoMember(9, Name = "ReferenceInjectVolumeType")] // for protobuff
        private readonly EnumSerializationAdapter<ReferenceInjectVolumeType> m_ReferenceInjectVolumeTypeAdapter = new EnumSerializationAdapter<ReferenceInjectVolumeType>();
        public ReferenceInjectVolumeType ReferenceInjectVolumeType
		{
			get { return m_ReferenceInjectVolumeTypeAdapter.Value; }
            set { m_ReferenceInjectVolumeTypeAdapter.Value = value; }
		}

        [CmDataMember(MemberName = "CalibrationMode")]
        [ProtoMember(10, Name = "CalibrationMode")] // for protobuff
        private readonly EnumSerializationAdapter<CalibrationMode> m_CalibrationModeAdapter = new EnumSerializationAdapter<CalibrationMode>();
        public CalibrationMode CalibrationMode
		{
			get { return m_CalibrationModeAdapter.Value; }
            set { m_CalibrationModeAdapter.Value = value; }
		}

        [CmDataMember(MemberName = "CurveFitting")]
        [ProtoMember(11, Name = "CurveFitting")] // for protobuff
        private readonly EnumSerializationAdapter<CurveFitting> m_CurveFittingAdapter = new EnumSerializationAdapter<CurveFitting>();
        public CurveFitting CurveFitting
		{
			get { return m_CurveFittingAdapter.Value; }
            set { m_CurveFittingAdapter.Value = value; }
		}

        [ProtoMember(12)]
        [CmDataMember]
        public bool SeparateCalibration { get; set; }

        /// <summary>
        /// Nullable, unlike the other time and volume values here, so an unset dead time can be
        /// told apart from 0.
        /// </summary>
        [ProtoMember(13)]
        [CmDataMember]
        public double? DeadTime { get; set; }

        [ProtoMember(14)]
        [CmDataMember]
        public string SecondDetector { get; set; }

        [ProtoMember(15)]
        [CmDataMember]
        public string ThirdDetector { get; set; }

        [ProtoMember(16)]
        [CmDataMember]
        public double SecondDetectorDelayTime { get; set; }

        [ProtoMember(17)]
        [CmDataMember]
        public double ThirdDetectorDelayTime { get; set; }

        [ProtoMember(18)]
        [CmDataMember]
        public double ScreeningThreshold { get; set; }

        [CmDataMember(MemberName = "ScreeningMatchCriterion")]
        [ProtoMember(19, Name = "ScreeningMatchCriterion")] // for protobuff
        private readonly EnumSerializationAdapter<SpectraMatchCriterion> m_ScreeningMatchCriterionAdapter = new EnumSerializationAdapter<SpectraMatchCriterion>();
        public SpectraMatchCriterion ScreeningMatchCriterion
		{
			get { return m_ScreeningMatchCriterionAdapter.Value; }
            set { m_ScreeningMatchCriterionAdapter.Value = value; }
		}

        [ProtoMember(20)]
        [CmDataMember]
        public bool ScreeningRestrictWavelengthRange { get; set; }

        [CmDataMember(MemberName = "ScreeningSpectrumDerivative")]
        [ProtoMember(21, Name = "ScreeningSpectrumDerivative")] // for protobuff
        private readonly EnumSerializationAdapter<SpectrumDerivative> m_ScreeningSpectrumDerivativeAdapter = new EnumSerializationAdapter<SpectrumDerivative>();
        public SpectrumDerivative ScreeningSpectrumDerivative
		{
			get { return m_ScreeningSpectrumDerivativeAdapter.Value; }
            set { m_ScreeningSpectrumDerivativeAdapter.Value = value; }
		}

        /// <summary>
        /// ValuePair&lt;double&gt;, like the ValuePair&lt;double?&gt; used by the UV ranges, is
        /// listed in GetKnownTypes for the CmData serializer.
        /// </summary>
        [ProtoMember(22)]
        [CmDataMember]
        public ValuePair<double> ScreeningWavelengthRange { get; set; }

        [CmDataMember(MemberName = "UVBackgroundSubtractionMode")]
        [ProtoMember(23, Name = "UVBackgroundSubtractionMode")] // for protobuff
        private readonly EnumSerializationAdapter<BackgroundSubtractionMode> m_UVBackgroundSubtractionModeAdapter = new EnumSerializationAdapter<BackgroundSubtractionMode>();
        public BackgroundSubtractionMode UVBackgroundSubtractionMode
		{
			get { return m_UVBackgroundSubtractionModeAdapter.Value; }
            set { m_UVBackgroundSubtractionModeAdapter.Value = value; }
		}

        [ProtoMember(24)]
        [CmDataMember]
        public double UVPeakSpectrumBunch { get; set; }

        [ProtoMember(25)]
        [CmDataMember]
        public double UVLeftRegionBunch { get; set; }

        [ProtoMember(26)]
        [CmDataMember]
        public double UVRightRegionBunch { get; set; }

        /// <summary>
        /// Each end of UVFirstRange and UVSecondRange is a double?, so one end can stay unset while
        /// the other holds a value.
        /// </summary>
        [ProtoMember(27)]
        [CmDataMember]
        public ValuePair<double?> UVFirstRange { get; set; }

        [ProtoMember(28)]
        [CmDataMember]
        public ValuePair<double?> UVSecondRange { get; set; }

        [ProtoMember(29)]
        [CmDataMember]
        public double UVPeakPurityLimit { get; set; }

        /// <summary>
        /// Uses the same SpectraMatchCriterion type as ScreeningMatchCriterion but a separate
        /// adapter and tag, so the two settings are stored independently.
        /// </summary>
        [CmDataMember(MemberName = "UVMatchCriterion")]
        [ProtoMember(30, Name = "UVMatchCriterion")] // for protobuff
        private readonly EnumSerializationAdapter<SpectraMatchCriterion> m_UVMatchCriterionAdapter = new EnumSerializationAdapter<SpectraMatchCriterion>();
        public SpectraMatchCriterion UVMatchCriterion
		{
			get { return m_UVMatchCriterionAdapter.Value; }
            set { m_UVMatchCriterionAdapter.Value = value; }
		}

        [ProtoMember(31)] // for protobuff
        [CmDataMember]
        public bool UVRestrictWavelengthRange { get; set; }

        [ProtoMember(32, Name = "UVSpectrumDerivative")] // for protobuff
        [CmDataMember(MemberName = "UVSpectrumDerivative")]
	    private readonly EnumSerializationAdapter<SpectrumDerivative> m_UVSpectrumDerivativeAdapter = new EnumSerializationAdapter<SpectrumDerivative>();
        public SpectrumDerivative UVSpectrumDerivative
		{
			get { return m_UVSpectrumDerivativeAdapter.Value; }
            set { m_UVSpectrumDerivativeAdapter.Value = value; }
		}

        [ProtoMember(33)] // for protobuff
        [CmDataMember]
        public ValuePair<double> UVWavelengthRange { get; set; }

        [CmDataMember]
        [ProtoMember(34)]
        public double SmartDetectionMinimumPeakWidth { get; set; }

        [CmDataMember]
        [ProtoMember(35)]
        public double SmartDetectionConsiderVoidPeak { get; set; }

        [CmDataMember]
        [ProtoMember(36)]
        public double SmartDetectionBaselineNoiseStartTime { get; set; }

        [CmDataMember]
        [ProtoMember(37)]
        public double SmartDetectionBaselineNoiseEndTime { get; set; }

        [ProtoMember(38)]
        [CmDataMember]
        public bool SmartDetectionBaselineNoiseAutoRange { get; set; }

        /// <summary>
        /// Raw bytes; this class gives them no structure of its own.
        /// </summary>
        [CmDataMember]
        [ProtoMember(39)]
        public byte[] AdditionalData { get; set; }

        /// <summary>
        /// SerializationType tells the CmData serializer to use
        /// List&lt;CalibrationSettingTransferData&gt; for this IList-typed property. Protobuf-net
        /// writes it as a repeated field under tag 40.
        /// </summary>
        [CmDataMember(SerializationType = typeof(List<CalibrationSettingTransferData>))]
        [ProtoMember(40)]
        public IList<CalibrationSettingTransferData> CalibrationSettings { get; set; }

        /// <summary>
        /// Cache for GetKnownTypes; it is null until the first call.
        /// </summary>
        private static List<Type> s_KnownTypeList;

        /// <summary>
        /// On its first call, builds a list of the two closed ValuePair types and
        /// CalibrationSettingTransferData, then returns that cached list afterwards. It is private
        /// and is referred to by the name given in the CmDataContract attribute.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {

            if (s_KnownTypeList == null)
            {
                s_KnownTypeList = new List<Type>
                {
                    typeof(ValuePair<double?>),
                    typeof(ValuePair<double>),
                    typeof(CalibrationSettingTransferData)
                };
            }

            return s_KnownTypeList;
        }

	}
}
