using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Chromatogram;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities
{
    /// <summary>
    /// Peaks looked up for report variables: the peak of a component, the internal standard nearest to a peak,
    /// and the amount of a peak estimated from that internal standard.
    /// </summary>
    public static class PeakHelper
    {
        /// <summary>The peak the component is assigned to; null when there is none (or no component).</summary>
        public static IPeak TryFindAssignedPeak(IComponent component, IEnumerable<IPeak> peaks)
        {
            return peaks == null ? null : peaks.GetPeakOfComponent(component);
        }

        /// <summary>The peak of an internal standard component whose apex is nearest in time to the peak's; null when there is none.</summary>
        public static IPeak TryFindNearestIstd(IPeak peak, IEnumerable<IPeak> peaks)
        {
            if (peak == null || peaks == null)
                return null;
            return peaks.Where(p => p.AssignedComponent != null && p.AssignedComponent.StandardMethod != null && p.AssignedComponent.StandardMethod.IsISTDComponent)
                        .OrderBy(p => Math.Abs(p.ApexPoint.X - peak.ApexPoint.X))
                        .FirstOrDefault();
        }

        /// <summary>
        /// The amount of the peak estimated from the internal standard: the injection's internal standard amount
        /// times the ratio of the peak's area to the standard's; null without standard, amount or standard area.
        /// </summary>
        public static double? GetEstimatedAmount(IPeak peak, IPeak istdPeak)
        {
            if (peak == null || istdPeak == null || istdPeak.Area == 0)
                return null;
            var injection = istdPeak.Chromatogram != null ? istdPeak.Chromatogram.Injection : null;
            var istdAmount = injection != null && injection.IstdAmount != null ? injection.IstdAmount.Value : null;
            if (!istdAmount.HasValue)
                return null;
            return istdAmount.Value * peak.Area / istdPeak.Area;
        }
    }
}
