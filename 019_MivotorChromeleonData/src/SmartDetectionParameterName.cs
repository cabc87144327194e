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
		[HelpTopic(HelpTopicId.Properties_Dialog_Detection_Inhibit_Integration)]
		InhibitIntegration = 0,

		///<summary>
		///Baseline Type.
		///</summary>
		[ResourceDescription("BaselineType", typeof(Detection))]
		[HelpTopic(HelpTopicId.Properties_Dialog_Detection_Baseline_Type)]
		BaselineType,

		///<summary>
		///Baseline Point.
		///</summary>
		[ResourceDescription("BaselinePoint", typeof(Detection))]
		[HelpTopic(HelpTopicId.Properties_Dialog_Detection_Baseline_Point)]
		BaselinePoint,

		///<summary>
		///MinimumBaselineBoxWidth.
		///</summary>
		[ResourceDescription("MinimumBaselineBoxWidth", typeof(Detection))]
		[HelpTopic(HelpTopicId.Properties_Dialog_Detection_Minimum_Baseline_Box_Width)]
		MinimumBaselineBoxWidth,

		///<summary>
		///MinimumArea.
		///</summary>
		[ResourceDescription("MinimumArea", typeof(Detection))]
		[HelpTopic(HelpTopicId.Properties_Dialog_Detection_Minimum_Peak_Area)]
		MinimumArea,

		///<summary>
		///Minimum peak height.
		///</summary>
		[ResourceDescription("MinimumHeight", typeof(Detection))]
		[HelpTopic(HelpTopicId.Properties_Dialog_Detection_Minimum_Peak_Height)]
		MinimumHeight,

		///<summary>
		///Minimum signal-to-noise ratio.
		///</summary>
		[ResourceDescription("MinimumSignalNoiseRatio", typeof(Detection))]
		[HelpTopic(HelpTopicId.Properties_Dialog_Detection_Minimum_Signal_Noise_Ratio)]
		MinimumSignalNoiseRatio,

		///<summary>
		///MinimumRelativeHeight.
		///</summary>
		[ResourceDescription("MinimumRelativeHeight", typeof(Detection))]
		[HelpTopic(HelpTopicId.Properties_Dialog_Detection_Minimum_Relative_Height)]
		MinimumRelativeHeight,

		///<summary>
		///MinimumRelativeArea.
		///</summary>
		[ResourceDescription("MinimumRelativeArea", typeof(Detection))]
		[HelpTopic(HelpTopicId.Properties_Dialog_Detection_Minimum_Relative_Area)]
		MinimumRelativeArea,

		///<summary>
		///MaximumWidth.
		///</summary>
		[ResourceDescription("MaximumWidth", typeof(Detection))]
		[HelpTopic(HelpTopicId.Properties_Dialog_Detection_Maximum_Peak_Width)]
		MaximumWidth,

		///<summary>
		///MinimumWidth.
		///</summary>
		[ResourceDescription("MinimumWidth", typeof(Detection))]
		[HelpTopic(HelpTopicId.Properties_Dialog_Detection_Minimum_Peak_Width)]
		MinimumWidth,

		///<summary>
		///Detect Shoulder Peaks.
		///</summary>
		[ResourceDescription("DetectShoulderPeaks", typeof(Detection))]
		[HelpTopic(HelpTopicId.Detecting_Overlapping_Peaks)]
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
		[HelpTopic(HelpTopicId.Properties_Dialog_Detection_RiderMinimum_Rider_Ratio)]
		MinimumRiderRatio,

		///<summary>
		///MaximumRiderRatio.
		///</summary>
		[ResourceDescription("MaximumRiderRatio", typeof(Detection))]
		[HelpTopic(HelpTopicId.Properties_Dialog_Detection_RiderMaximum_Rider_Ratio)]
		MaximumRiderRatio,

		///<summary>
		///RiderSkimming.
		///</summary>
		[ResourceDescription("RiderSkimming", typeof(Detection))]
		[HelpTopic(HelpTopicId.Properties_Dialog_Detection_RiderSkimming)]
		RiderSkimming,

		///<summary>
		///Fronting Sensitivity Factor.
		///</summary>
		[ResourceDescription("FrontingSensitivityFactor", typeof(Detection))]
		[HelpTopic(HelpTopicId.Properties_Dialog_Detection_Fronting_Sensitivity_Factor)]
		FrontingSensitivityFactor,

		///<summary>
		///Tailing Sensitivity Factor.
		///</summary>
		[ResourceDescription("TailingSensitivityFactor", typeof(Detection))]
		[HelpTopic(HelpTopicId.Properties_Dialog_Detection_Tailing_Sensitivity_Factor)]
		TailingSensitivityFactor,

		///<summary>
		///PeakGroupStart.
		///</summary>
		[ResourceDescription("PeakGroupStart", typeof(Detection))]
		[HelpTopic(HelpTopicId.Properties_Dialog_Detection_Peak_Group_Start)]
		PeakGroupStart,

		///<summary>
		///PeakGroupEnd.
		///</summary>
		[ResourceDescription("PeakGroupEnd", typeof(Detection))]
		[HelpTopic(HelpTopicId.Properties_Dialog_Detection_Peak_Group_End)]
		PeakGroupEnd,

		///<summary>
		///RiderDetection.
		///</summary>
		[ResourceDescription("RiderDetection", typeof(Detection))]
		[HelpTopic(HelpTopicId.Detecting_Rider_Peaks)]
		RiderDetection,

		///<summary>
		///SnapBaseline.
		///</summary>
		[ResourceDescription("SnapBaseline", typeof(Detection))]
		[HelpTopic(HelpTopicId.Properties_Dialog_Detection_Snap_Baseline)]
		SnapBaseline,

		///<summary>
		///ConsiderVoidPeak.
		///</summary>
		[ResourceDescription("ConsiderVoidPeak", typeof(Detection))]
		[HelpTopic(HelpTopicId.Properties_Dialog_Detection_Consider_void_peaks)]
		ConsiderVoidPeak,

		///<summary>
		///SmoothingWidth.
		///</summary>
		[ResourceDescription("SmoothingWidth", typeof(Detection))]
		[HelpTopic(HelpTopicId.Properties_Dialog_Detection_Smoothing_Width)]
		SmoothingWidth,

		///<summary>
		///BaselineNoiseRange.
		///</summary>
		[ResourceDescription("BaselineNoiseRange", typeof(Detection))]
		[HelpTopic(HelpTopicId.Properties_Dialog_Detection_Baseline_Noise_Range)]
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
