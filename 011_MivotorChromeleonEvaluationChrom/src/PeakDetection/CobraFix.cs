/*
 * Enumerates peak-detection fix switches numbered 1 to 20 after None, which is 0. Each value is
 * written out, so reordering members keeps every name's integer.
 */
namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection
{
  internal enum CobraFix
  {
    None = 0,
    LimitNumberOfPeaks = 1,
    AvoidExcessiveOversampling = 2,
    CM7_4375_RelaxForcedPeakTypeConstraints = 3,
    CM7_5437_AvoidRidersNotAscendingToMainPeak = 4,
    CM7_9645_DontComparePeakRetentionTimes = 5,
    CM7_12022_SplitIntersectingBaselinesForResamplingBackProjection = 6,
    CM7_12300_UsePeakGroupFlagToIdentifyNegativePeaks = 7,
    CM7_12957_OutOfRangeBaselineNoiseRange = 8,
    CM7_13256_SearchMinimumForPeakGroups = 9,
    CM7_12845_DontClipFixedPeakGroups = 10,
    CM7_16199_RespectInhibitIntegrationWhenMergingPeaks = 11,
    CM7_16629_UsePeakCenterForMainPeakLookup = 12,
    CM7_17774_ConsiderRidersForUnresolvedPeakGroupTimeRange = 13,
    CM7_5450_UseSignalValueAtDetectionSettingForNegativePeaks = 14,
    SWFR_872_DetectOnOriginalSignal = 15,
    /// <summary>
    /// This name also appears in ClassicFix with value 4; the two enums are separate types.
    /// </summary>
    CM7_17357_ImprovedPeakTangents = 16,
    CM7_12280_ConsiderPeakGroupEndMode = 17,
    SWFR_815_GeneralParameterPerChannel = 18,
    CM7_20715_UsePeakCenterForBuildingPeakGroups = 19,
    CM7_20522_UsePeakCenterForSkimmingGroups = 20,
  }
}
