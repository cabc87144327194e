namespace Mivotor.Chromeleon.Data
{
	using System;
	using System.ComponentModel;
	using Mivotor.Common.Utilities;
	using Mivotor.Chromeleon.Help;
	using Mivotor.Chromeleon.Data.Interfaces;
	using Mivotor.Chromeleon.Data.Interfaces.Resources;

	///<summary>
	/// Smart detection parameter names.
	///</summary>
	[TypeConverter(typeof(EnumDescriptionConverter))]
	public enum SmartDetectionParameterName
	{
		// Parameters of the Smart detection: fixed group times, edited (auto) peak groups, grouping on
		// and its mode, peak to peak and peak grouping, forced baseline points (enable, manual), peak
		// detection on or off and the minima threshold.
		Group_Time_02 = 100,
		Auto_Group_Peaks = 101,
		GroupingOn = 102,
		GroupingMode = 103,
		Peak2PeakPeakGrouping = 104,
		PeakGrouping = 105,
		Enable = 106,
		Manual = 107,
		PeakDetection = 108,
		MinimaThreshold = 109,
		///<summary>
		///Inhibit Integration.
		///</summary>
		[ResourceDescription("InhibitIntegration", typeof(Detection))]
		[HelpTopic(HelpTopicId.ProcMetEdit_DetPar_InhibitIntegration)]
		InhibitIntegration = 0,

		///<summary>
		///Baseline Type.
		///</summary>
		[ResourceDescription("BaselineType", typeof(Detection))]
		[HelpTopic(HelpTopicId.ProcMetEdit_DetPar_BaselineType)]
		BaselineType,

		///<summary>
		///Baseline Point.
		///</summary>
		[ResourceDescription("BaselinePoint", typeof(Detection))]
		[HelpTopic(HelpTopicId.ProcMetEdit_DetPar_BaselinePoint)]
		BaselinePoint,

		///<summary>
		///MinimumBaselineBoxWidth.
		///</summary>
		[ResourceDescription("MinimumBaselineBoxWidth", typeof(Detection))]
		[HelpTopic(HelpTopicId.ProcMetEdit_DetPar_MinimumBaselineBoxWidth)]
		MinimumBaselineBoxWidth,

		///<summary>
		///MinimumArea.
		///</summary>
		[ResourceDescription("MinimumArea", typeof(Detection))]
		[HelpTopic(HelpTopicId.ProcMetEdit_DetPar_MinimumArea)]
		MinimumArea,

		///<summary>
		///Minimum peak height.
		///</summary>
		[ResourceDescription("MinimumHeight", typeof(Detection))]
		[HelpTopic(HelpTopicId.ProcMetEdit_DetPar_MinimumHeight)]
		MinimumHeight,

		///<summary>
		///Minimum signal-to-noise ratio.
		///</summary>
		[ResourceDescription("MinimumSignalNoiseRatio", typeof(Detection))]
		[HelpTopic(HelpTopicId.ProcMetEdit_DetPar_MinimumSignalNoiseRatio)]
		MinimumSignalNoiseRatio,

		///<summary>
		///MinimumRelativeHeight.
		///</summary>
		[ResourceDescription("MinimumRelativeHeight", typeof(Detection))]
		[HelpTopic(HelpTopicId.ProcMetEdit_DetPar_MinimumRelativeHeight)]
		MinimumRelativeHeight,

		///<summary>
		///MinimumRelativeArea.
		///</summary>
		[ResourceDescription("MinimumRelativeArea", typeof(Detection))]
		[HelpTopic(HelpTopicId.ProcMetEdit_DetPar_MinimumRelativeArea)]
		MinimumRelativeArea,

		///<summary>
		///MaximumWidth.
		///</summary>
		[ResourceDescription("MaximumWidth", typeof(Detection))]
		[HelpTopic(HelpTopicId.ProcMetEdit_DetPar_MaximumWidth)]
		MaximumWidth,

		///<summary>
		///MinimumWidth.
		///</summary>
		[ResourceDescription("MinimumWidth", typeof(Detection))]
		[HelpTopic(HelpTopicId.ProcMetEdit_DetPar_MinimumWidth)]
		MinimumWidth,

		///<summary>
		///Detect Shoulder Peaks.
		///</summary>
		[ResourceDescription("DetectShoulderPeaks", typeof(Detection))]
		[HelpTopic(HelpTopicId.ProcMetEdit_DetPar_DetectShoulderPeaks)]
		DetectShoulderPeaks,

		///<summary>
		///Detect Negative peaks.
		///</summary>
		[ResourceDescription("DetectNegativePeaks", typeof(Detection))]
		[HelpTopic(HelpTopicId.Detecting_Diode_Array_Peaks)]
		DetectNegativePeaks,

		///<summary>
		///MinimumRiderRatio.
		///</summary>
		[ResourceDescription("MinimumRiderRatio", typeof(Detection))]
		[HelpTopic(HelpTopicId.ProcMetEdit_DetPar_MinimumRiderRatio)]
		MinimumRiderRatio,

		///<summary>
		///MaximumRiderRatio.
		///</summary>
		[ResourceDescription("MaximumRiderRatio", typeof(Detection))]
		[HelpTopic(HelpTopicId.ProcMetEdit_DetPar_MaximumRiderRatio)]
		MaximumRiderRatio,

		///<summary>
		///RiderSkimming.
		///</summary>
		[ResourceDescription("RiderSkimming", typeof(Detection))]
		[HelpTopic(HelpTopicId.ProcMetEdit_DetPar_RiderSkimming)]
		RiderSkimming,

		///<summary>
		///Fronting Sensitivity Factor.
		///</summary>
		[ResourceDescription("FrontingSensitivityFactor", typeof(Detection))]
		[HelpTopic(HelpTopicId.ProcMetEdit_DetPar_FrontingSensitivityFactor)]
		FrontingSensitivityFactor,

		///<summary>
		///Tailing Sensitivity Factor.
		///</summary>
		[ResourceDescription("TailingSensitivityFactor", typeof(Detection))]
		[HelpTopic(HelpTopicId.ProcMetEdit_DetPar_TailingSensitivityFactor)]
		TailingSensitivityFactor,

		///<summary>
		///PeakGroupStart.
		///</summary>
		[ResourceDescription("PeakGroupStart", typeof(Detection))]
		[HelpTopic(HelpTopicId.ProcMetEdit_DetPar_PeakGroupStart)]
		PeakGroupStart,

		///<summary>
		///PeakGroupEnd.
		///</summary>
		[ResourceDescription("PeakGroupEnd", typeof(Detection))]
		[HelpTopic(HelpTopicId.ProcMetEdit_DetPar_PeakGroupEnd)]
		PeakGroupEnd,

		///<summary>
		///RiderDetection.
		///</summary>
		[ResourceDescription("RiderDetection", typeof(Detection))]
		[HelpTopic(HelpTopicId.ProcMetEdit_DetPar_RiderDetection)]
		RiderDetection,

		///<summary>
		///SnapBaseline.
		///</summary>
		[ResourceDescription("SnapBaseline", typeof(Detection))]
		[HelpTopic(HelpTopicId.ProcMetEdit_DetPar_SnapBaseline)]
		SnapBaseline,

		///<summary>
		///ConsiderVoidPeak.
		///</summary>
		[ResourceDescription("ConsiderVoidPeak", typeof(Detection))]
		[HelpTopic(HelpTopicId.ProcMetEdit_DetPar_ConsiderVoidPeak)]
		ConsiderVoidPeak,

		///<summary>
		///SmoothingWidth.
		///</summary>
		[ResourceDescription("SmoothingWidth", typeof(Detection))]
		[HelpTopic(HelpTopicId.ProcMetEdit_DetPar_SmoothingWidth)]
		SmoothingWidth,

		///<summary>
		///BaselineNoiseRange.
		///</summary>
		[ResourceDescription("BaselineNoiseRange", typeof(Detection))]
		[HelpTopic(HelpTopicId.ProcMetEdit_DetPar_BaselineNoiseRange)]
		BaselineNoiseRange,

		///<summary>
		///Unknown value.
		///</summary>
		UnknownEnumValue,

		// Parameters of the processing method's smart detection settings.
		ApplyIntensityLimits = 26,
		BackgroundCorrection = 27,
		BaselineNoiseTimeWindow = 29,
		ClosedBaseline = 30,
		CobraSmoothingWidth = 31,
		Custom = 32,
		DataRatePointsPerSec = 33,
		PeakAreaStartEndChangeLimit = 40,
		PeakCompression = 41,
		PeakMinimumWidth = 43,
		PeakWidthChangeLimit = 45,
		ShoulderDetection = 46,
		ShoulderDetectionMaximumRelativeHeight = 47,
		ShoulderDetectionMinimumRelativeHeight = 48,
		SignalMax = 49,
		SignalMin = 50,
		SkimAreaRatioPercent = 52,
		SkimHeightRatioPercent = 53,
		TimeRangeInjectStart = 54,
		TimeRangeMinMax = 55
	}
}
