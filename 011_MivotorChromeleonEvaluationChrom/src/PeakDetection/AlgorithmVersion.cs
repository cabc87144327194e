/*
 * Turns a Smart or Classic detection algorithm version into the set of fix flags that the version
 * enables. The static helpers read the version from the processing method or take it directly,
 * then add the fix identifiers of each threshold the version reaches. They wrap the result in
 * AlgorithmVersion<T>, which keeps the mode, the version and the fixes, and answers membership
 * queries through Contains.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection
{
	internal class AlgorithmVersion<T>
	{
		private readonly DetectionAlgorithmMode m_DetectionAlgorithm;
		private readonly Version m_Version;
		/// <summary>
		/// A HashSet collapses duplicate fix identifiers and gives Contains a hash lookup instead
		/// of a list scan.
		/// </summary>
		private readonly HashSet<T> m_KnownFixes = new HashSet<T>();

		public AlgorithmVersion(DetectionAlgorithmMode detectionAlgorithm, Version version, IEnumerable<T> fixes)
		{
			m_DetectionAlgorithm = detectionAlgorithm;
			m_Version = version;
			// When fixes is null, the set stays empty and every Contains call returns false.
			if (fixes != null)
			{
				m_KnownFixes.AddMany(fixes);
				// The set is never modified after construction, so its spare capacity is released
				// here.
				m_KnownFixes.TrimExcess();
			}
		}

		public DetectionAlgorithmMode DetectionAlgorithm
		{
			get { return m_DetectionAlgorithm; }
		}

		public Version Version
		{
			get { return m_Version; }
		}

		public bool Contains(T fixId)
		{
			return m_KnownFixes.Contains(fixId);
		}
	}

	internal static class AlgorithmVersion
	{
		/// <summary>
		/// With major and minor set to 9999, this version sorts above any version with a smaller
		/// major number under System.Version comparison.
		/// </summary>
		public static readonly Version Unreleased = new Version(9999, 9999);

		public static AlgorithmVersion<CobraFix> GetCobraVersion(IProcessingMethod processingMethod)
		{
			var cobraVersion = processingMethod.AlgorithmVersions[DetectionAlgorithmMode.Smart];
			return GetCobraVersion(cobraVersion);
		}

		public static AlgorithmVersion<CobraFix> GetCobraVersion(Version cobraVersion)
		{
			var fixes = new List<CobraFix>();
			// Each threshold is tested independently, so a version that reaches several thresholds
			// collects the fixes of all of them.
			if (cobraVersion >= KnownAlgorithmVersions.Smart72)
			{
				fixes.Add(CobraFix.LimitNumberOfPeaks);
				fixes.Add(CobraFix.AvoidExcessiveOversampling);
				fixes.Add(CobraFix.CM7_4375_RelaxForcedPeakTypeConstraints);
				fixes.Add(CobraFix.CM7_5437_AvoidRidersNotAscendingToMainPeak);
				fixes.Add(CobraFix.CM7_9645_DontComparePeakRetentionTimes);
				fixes.Add(CobraFix.CM7_12022_SplitIntersectingBaselinesForResamplingBackProjection);
				fixes.Add(CobraFix.CM7_12300_UsePeakGroupFlagToIdentifyNegativePeaks);
				fixes.Add(CobraFix.CM7_12957_OutOfRangeBaselineNoiseRange);
				fixes.Add(CobraFix.CM7_13256_SearchMinimumForPeakGroups);
			}

			if (cobraVersion >= KnownAlgorithmVersions.Smart72SR3)
			{
				fixes.Add(CobraFix.CM7_12845_DontClipFixedPeakGroups);
				fixes.Add(CobraFix.CM7_16199_RespectInhibitIntegrationWhenMergingPeaks);
				fixes.Add(CobraFix.CM7_16629_UsePeakCenterForMainPeakLookup);
				fixes.Add(CobraFix.CM7_17774_ConsiderRidersForUnresolvedPeakGroupTimeRange);
				fixes.Add(CobraFix.SWFR_872_DetectOnOriginalSignal);
				fixes.Add(CobraFix.CM7_12280_ConsiderPeakGroupEndMode);
				fixes.Add(CobraFix.SWFR_815_GeneralParameterPerChannel);
			}

			if (cobraVersion >= KnownAlgorithmVersions.Smart72SR5)
			{
				fixes.Add(CobraFix.CM7_20522_UsePeakCenterForSkimmingGroups);
				fixes.Add(CobraFix.CM7_20715_UsePeakCenterForBuildingPeakGroups);
			}

			// The mode is fixed to Smart here, regardless of where the version number came from.
			return new AlgorithmVersion<CobraFix>(DetectionAlgorithmMode.Smart, cobraVersion, fixes);
		}

		public static AlgorithmVersion<ClassicFix> GetClassicVersion(IProcessingMethod processingMethod)
		{
			var classicVersion = processingMethod.AlgorithmVersions[DetectionAlgorithmMode.Classic];
			return GetClassicVersion(classicVersion);
		}

		public static AlgorithmVersion<ClassicFix> GetClassicVersion(Version classicVersion)
		{
			var fixes = new List<ClassicFix>();

			// The Classic thresholds are checked in the opposite order to the Smart ones. Since
			// the result is a set, the order of additions does not change it.
			if (classicVersion >= KnownAlgorithmVersions.Classic72SR5)
			{
				fixes.Add(ClassicFix.CM7_19567_FindValley_HavingPeakGroups);
			}

			if (classicVersion >= KnownAlgorithmVersions.Classic72SR3)
			{
				fixes.Add(ClassicFix.CM7_17991_PeakShoulder_FixPortingBugs);
			}

			if (classicVersion >= KnownAlgorithmVersions.Classic72)
			{
				fixes.Add(ClassicFix.CM7_11064_CorrectedCoordinates);
			}

			// The mode is fixed to Classic, matching the Classic fix type.
			return new AlgorithmVersion<ClassicFix>(DetectionAlgorithmMode.Classic, classicVersion, fixes);
			}
	}
}
