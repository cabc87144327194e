using System.ComponentModel;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Describes the names of all detection parameters.
  /// </summary>
  [TypeConverter(typeof(EnumDescriptionConverter))]
  public enum DetectionParameterName
  {
    // Parameters of the classic detection: the start of an integration-off range, water dip detection
    // on (1) or off (0), and rider detection on (1), which also ends a water dip range.
    IntegrationOff = 100,
    Waterdip = 101,
    Rideron = 102,
    /// <summary>
    /// The minimum area required for Chromeleon to recognize a peak.
    /// </summary>
    [ResourceDescription("MinimumArea", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Detection))]
    [HelpTopic(HelpTopicId.ProcMetEdit_DetPar_MinimumArea)]
    MinimumArea = 0,

    /// <summary>
    /// If a detected peak has an area greater than or equal to the value that you have entered for your MA parameter,
    /// Chromeleon will reject it if it is eluted within the void volume.
    /// </summary>
    [ResourceDescription("MaximumAreaReject", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Detection))]
    [HelpTopic(HelpTopicId.ProcMetEdit_DetPar_MaximumAreaReject)]
    MaximumAreaReject = 1,

    /// <summary>
    /// The minimum height required for Chromeleon to recognize a peak.
    /// </summary>
    [ResourceDescription("MinimumHeight", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Detection))]
    [HelpTopic(HelpTopicId.ProcMetEdit_DetPar_MinimumHeight)]
    MinimumHeight = 2,

    /// <summary>
    /// If a detected peak has a height greater than or equal to the value you enter for your MH parameter,
    /// Chromeleon will reject it if is eluted within the void volume.
    /// </summary>
    [ResourceDescription("MaximumHeightReject", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Detection))]
    [HelpTopic(HelpTopicId.ProcMetEdit_DetPar_MaximumHeightReject)]
    MaximumHeightReject = 3,

    /// <summary>
    /// The minimum width required for Chromeleon to recognize a peak.
    /// </summary>
    [ResourceDescription("MinimumWidth", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Detection))]
    [HelpTopic(HelpTopicId.ProcMetEdit_DetPar_MinimumWidth)]
    MinimumWidth = 5,

    /// <summary>
    /// If a detected peak is wider than the maximum width that you enter for your WT parameter,
    /// Chromeleon will reject it if it is eluted within the void volume.
    /// </summary>
    [ResourceDescription("MaximumWidth", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Detection))]
    [HelpTopic(HelpTopicId.ProcMetEdit_DetPar_MaximumWidth)]
    MaximumWidth = 6,

    /// <summary>
    /// The rider threshold.
    /// </summary>
    [ResourceDescription("RiderThreshold", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Detection))]
    [HelpTopic(HelpTopicId.ProcMetEdit_DetPar_RiderThreshold)]
    RiderThreshold = 7,

    /// <summary>
    /// The maximum rider ratio.
    /// </summary>
    [ResourceDescription("MaximumRiderRatio", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Detection))]
    [HelpTopic(HelpTopicId.ProcMetEdit_DetPar_MaximumRiderRatio)]
    MaximumRiderRatio = 8,

    /// <summary>
    /// Rider skimming.
    /// </summary>
    [ResourceDescription("RiderSkimming", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Detection))]
    [HelpTopic(HelpTopicId.ProcMetEdit_DetPar_RiderSkimming)]
    RiderSkimming = 9,

    /// <summary>
    /// The peak shoulder threshold.
    /// </summary>
    [ResourceDescription("PeakShoulderThreshold", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Detection))]
    [HelpTopic(HelpTopicId.ProcMetEdit_DetPar_PeakShoulderThreshold)]
    PeakShoulderThreshold = 10,

    /// <summary>
    /// Allows you to specify how peaks that elute prior to and including a peak that you have set as a main are treated if they are also greater than or
    /// equal to the rider threshold. You can enter a value of 0, 1, or 2.
    /// </summary>
    [ResourceDescription("FrontRidersToMainPeak", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Detection))]
    [HelpTopic(HelpTopicId.ProcMetEdit_DetPar_FrontRidersToMainPeak)]
    FrontRidersToMainPeak = 11,

    /// <summary>
    /// Specifies how Chromeleon integrates peaks with negative components.
    /// </summary>
    [ResourceDescription("DetectNegativePeaks", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Detection))]
    [HelpTopic(HelpTopicId.ProcMetEdit_DetPar_DetectNegativePeaks)]
    DetectNegativePeaks = 12,

    /// <summary>
    /// The baseline level at which to lock the baseline at the current level.
    /// </summary>
    [ResourceDescription("LockBaseline", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Detection))]
    [HelpTopic(HelpTopicId.ProcMetEdit_DetPar_LockBaseline)]
    LockBaseline = 13,

    /// <summary>
    /// Points that define the baseline.
    /// </summary>
    [ResourceDescription("BaselinePoint", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Detection))]
    [HelpTopic(HelpTopicId.ProcMetEdit_DetPar_BaselinePoint)]
    BaselinePoint = 14,

    /// <summary>
    /// The beginning and ending points for an individual peak.
    /// </summary>
    [ResourceDescription("ValleyToValley", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Detection))]
    [HelpTopic(HelpTopicId.ProcMetEdit_DetPar_ValleyToValley)]
    ValleyToValley = 15,

    /// <summary>
    /// The inhibit integration parameter.
    /// </summary>
    [ResourceDescription("InhibitIntegration", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Detection))]
    [HelpTopic(HelpTopicId.ProcMetEdit_DetPar_InhibitIntegration)]
    InhibitIntegration = 16,

    /// <summary>
    /// The sensitivity.
    /// </summary>
    [ResourceDescription("Sensitivity", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Detection))]
    [HelpTopic(HelpTopicId.ProcMetEdit_DetPar_Sensitivity)]
    Sensitivity = 17,

    /// <summary>
    /// The peak slice.
    /// </summary>
    [ResourceDescription("PeakSlice", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Detection))]
    [HelpTopic(HelpTopicId.ProcMetEdit_DetPar_PeakSlice)]
    PeakSlice = 18,

    /// <summary>
    /// The sensitivity factor of the front part of double peaks.
    /// </summary>
    [ResourceDescription("FrontingSensitivityFactor", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Detection))]
    [HelpTopic(HelpTopicId.ProcMetEdit_DetPar_FrontingSensitivityFactor)]
    FrontingSensitivityFactor = 19,

    /// <summary>
    /// The sensitivity factor of the tail part of double peaks.
    /// </summary>
    [ResourceDescription("TailingSensitivityFactor", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Detection))]
    [HelpTopic(HelpTopicId.ProcMetEdit_DetPar_TailingSensitivityFactor)]
    TailingSensitivityFactor = 20,

    /// <summary>
    /// The peak group start.
    /// </summary>
    [ResourceDescription("PeakGroupStart", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Detection))]
    [HelpTopic(HelpTopicId.ProcMetEdit_DetPar_PeakGroupStart)]
    PeakGroupStart = 21,

    /// <summary>
    /// The peak group end.
    /// </summary>
    [ResourceDescription("PeakGroupEnd", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Detection))]
    [HelpTopic(HelpTopicId.ProcMetEdit_DetPar_PeakGroupEnd)]
    PeakGroupEnd = 22,

    /// <summary>
    /// Allows you to specify how peaks that start prior to/when a peak group ends are treated.
    /// You can enter the value 0 (zero), 1, or 2.
    /// </summary>
    [ResourceDescription("VoidVolumeTreatment", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Detection))]
    [HelpTopic(HelpTopicId.ProcMetEdit_DetPar_VoidVolumeTreatment)]
    VoidVolumeTreatment = 23,

    /// <summary>
    /// The numbering skips 4, so values are not contiguous; twenty-four is the unknown value and
    /// has no localized description or help topic.
    /// </summary>
    UnknownEnumValue = 24,

    // Parameters of the processing method's detection settings.
    None = 25,
    Unknown = UnknownEnumValue,
    PeakWidth = 26,
    PeakRejection = 27,
    XtendedPeakRejection = 28,
    ValleyPeakdetection = 29,
    ShoulderdetectionTangentRatio = 30,
    NegativePeakRejection = 31,
    Shoulderdetection = 32,
    Nodetectioninterval = 33,
    ForcedValleyinsertion = 34,
    PeakPurityLowLimit = 35,
    DispersionCorrectionFactor = 36,
    DualWavelength = 37,
    EndShoulderDetection = 38,
    FrontShoulderDetection = 39,
    HorizontalBaseline = 40,
    PeakDetectionHook = 41,
    PeakMerging = 42,
    PeakWidthAreaTolerance = 43,
    PeakWidthHalfWidthTolerance = 44,
    PeakWidthHeightTolerance = 45,
    QuadraticBaseline = 46,
    SlopeDecreaseSensitivity = 47,
    SlopeIncreaseSensitivity = 48,

    // Parameters the ChemStation import (068) sets from a data analysis method's integration events.
    PeakIdentificationMinimumPeakLevel = 49,
    PeakIdentificationNoiseThreshold = 50,
    PeakIdentificationPeakSeparationThreshold = 51,
    PeakIdentificationDetectShoulders = 52,
    PeakIdentificationPeakWidthThreshold = 53,
    PeakIdentificationMode = 54,
    PeakIntegrationDataRateSeconds = 55,
    PeakIntegrationBaselineCorrection = 56,
    PeakIntegrationOnset = 57,
    PeakIntegrationSplitOffset = 58,
    PeakIntegrationNegativePeaksAllowed = 59
  }
}
