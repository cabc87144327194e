/*
 * Classifies detected chromatogram peaks by where their start and end points fall on the baseline,
 * or on a main peak, and records the result as flag bits in each peak's type. It also maps a
 * combined type to text codes. ClassifyPeaks calls ComputePeakType for every peak in the model,
 * and that method reads the model's baselines or main peak. GetPeakTypeCodes returns the first
 * table entry whose flags are all set in a type, so the order of the table decides which code is
 * returned.
 */
using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection
{
    public static class PeakClassificator
    {
        /// <summary>
        /// These are the bits this classifier rewrites. Bits outside the mask keep whatever value
        /// the peak already had.
        /// </summary>
        public const PeakTypes Mask = PeakTypes.Saturated | PeakTypes.Rider |
                                      PeakTypes.StartTangent | PeakTypes.StartVertical | PeakTypes.StartSpike |
                                      PeakTypes.EndTangent | PeakTypes.EndVertical | PeakTypes.EndSpike;

        private static PeakTypes ComputePeakType(ChromatogramModel model, Peak peak)
        {
            PeakTypes codePart = 0;

            var start = peak.StartPoint;
            var end = peak.EndPoint;
            // The midpoint time picks the baseline to use and, for riders, the side of the main
            // apex. For example, a start at 2.0 and an end at 3.0 give 2.5.
            var middle = (start.X + end.X) / 2;

            if (peak.RiderBaseline != null)
            {
                // peak at an embedded shoulder/riding peak
                var mainPeak = model.GetMainPeak(peak);
                // A rider whose midpoint lies before the main peak's apex gets Rider; one at or
                // after the apex gets Saturated.
                if (middle < mainPeak.ApexPoint.X)
                    codePart |= PeakTypes.Rider;
                else
                    codePart |= PeakTypes.Saturated;
            }
            else // no rider baseline
            {
                var baseline = (Baseline)BaselineListHelper.GetBaselineAtTime(model.Baselines, middle);
                // No baseline covers the midpoint, so both ends are flagged as continuation
                // errors.
                if (baseline == null)
                {
                    codePart |= PeakTypes.StartBaselineRegionContinuationError |
                                PeakTypes.EndBaselineRegionContinuationError;
                }
                else
                {
                    var startIndex = baseline.IndexAtOrBefore(start.X);
                    var startBaselinePoint = baseline[startIndex];
                    // The start must coincide in time, within a relative tolerance of 1e-12, with
                    // the nearest baseline point at or before it. If it also matches in height,
                    // the start is a tangent; otherwise it is a vertical drop.
                    if (Accuracy.RelativeEpsilonEquals(start.X, startBaselinePoint.X, 1e-12))
                    {
                        if (Accuracy.RelativeEpsilonEquals(start.Y, startBaselinePoint.Y, 1e-12))
                            codePart |= PeakTypes.StartTangent;
                        else
                            codePart |= PeakTypes.StartVertical;

                        // Starting at the baseline's first point also marks a spike start.
                        if (startIndex == 0) 
                            codePart |= PeakTypes.StartSpike;
                    }
                    else
                    {
                        codePart |= PeakTypes.StartBaselineRegionContinuationError;
                    }

                    // This mirrors the start check, using the nearest baseline point at or after
                    // the end.
                    var endIndex = baseline.IndexAtOrAfter(end.X);
                    var endBaselinePoint = baseline[endIndex];
                    if (Accuracy.RelativeEpsilonEquals(end.X, endBaselinePoint.X, 1e-12))
                    {
                        if (Accuracy.RelativeEpsilonEquals(end.Y, endBaselinePoint.Y, 1e-12))
                            codePart |= PeakTypes.EndTangent;
                        else
                            codePart |= PeakTypes.EndVertical;

                        // Ending at the baseline's last point also marks a spike end.
                        if (endIndex == baseline.Count - 1) 
                            codePart |= PeakTypes.EndSpike;
                    }
                    else
                    {
                        codePart |= PeakTypes.EndBaselineRegionContinuationError;
                    }
                }
            }

            // This clears the mask bits and then sets the newly computed ones.
            return (peak.Type & ~Mask) | codePart;
        }

        internal static void ClassifyPeaks(ChromatogramModel model)
        {
            if (model == null)
                throw new ArgumentNullException(nameof(model));

            foreach (Peak peak in model.Peaks)
            {
                // Each peak is updated in place and classified independently of the others.
                peak.Type = ComputePeakType(model, peak);
            }
        }

        /// <summary>
        /// This pairs a flag combination with a display code and with separate detection codes for
        /// the peak's start and end.
        /// </summary>
        internal struct PeakTypeCodes
        {
            private readonly PeakTypes m_Type;
            private readonly string m_ChromeleonCode;
            private readonly string m_AiaStartDetectionCode;
            private readonly string m_AiaEndDetectionCode;

            public PeakTypes Type => m_Type;

            public string ChromeleonCode => m_ChromeleonCode;

            public string AiaStartDetectionCode => m_AiaStartDetectionCode;

            public string AiaEndDetectionCode => m_AiaEndDetectionCode;

            public PeakTypeCodes(PeakTypes type, string chromeleonCode, string aiaStartDetectionCode,
                string aiaEndDetectionCode)
            {
                m_Type = type;
                m_ChromeleonCode = chromeleonCode;
                m_AiaStartDetectionCode = aiaStartDetectionCode;
                m_AiaEndDetectionCode = aiaEndDetectionCode;
            }
        }

        /// <summary>
        /// Entries run from most to least specific. For example, StartTangent|StartSpike|EndTangent
        /// without EndSpike skips BMB and matches BMb. The final entry, with type 0, matches any
        /// value.
        /// </summary>
        private static readonly PeakTypeCodes[] KnownPeakTypeCodes = {
            new PeakTypeCodes(PeakTypes.ADOverflow, "OVR", "OV", "OV"),
            new PeakTypeCodes(PeakTypes.Rider, "Ru", "PT", ""),
            new PeakTypeCodes(PeakTypes.Saturated, "Rd", "", "PT"),
            new PeakTypeCodes(PeakTypes.StartTangent | PeakTypes.StartSpike | PeakTypes.EndTangent | PeakTypes.EndSpike,
                "BMB", "B", "B"),
            new PeakTypeCodes(PeakTypes.StartTangent | PeakTypes.StartSpike | PeakTypes.EndTangent,
                "BMb", "B", "B"),
            new PeakTypeCodes(PeakTypes.StartTangent | PeakTypes.EndTangent | PeakTypes.EndSpike,
                "bMB", "B", "B"),
            new PeakTypeCodes(PeakTypes.StartTangent | PeakTypes.StartSpike, "BM ", "B", "VD"),
            new PeakTypeCodes(PeakTypes.EndTangent | PeakTypes.EndSpike, " MB", "VD", "B"),
            new PeakTypeCodes(PeakTypes.StartTangent | PeakTypes.EndTangent,
                "bMb", "B", "B"),
            new PeakTypeCodes(PeakTypes.StartTangent, "bM ", "B", "VD"),
            new PeakTypeCodes(PeakTypes.EndTangent, " Mb", "VD", "B"),
            new PeakTypeCodes(0, " M ", "VD", "VD")
        };

        private static readonly PeakTypeCodes UnknownPeakTypeCodes = new PeakTypeCodes(0, "", "", "");

        internal static PeakTypeCodes GetPeakTypeCodes(PeakTypes type)
        {
            foreach (var candidate in KnownPeakTypeCodes)
            {
                // A candidate matches when all of its bits are set, and extra bits are ignored. A
                // type containing ADOverflow therefore yields OVR whatever else it holds.
                if ((type & candidate.Type) == candidate.Type)
                    return candidate;
            }

            return UnknownPeakTypeCodes;
        }
    }
}
