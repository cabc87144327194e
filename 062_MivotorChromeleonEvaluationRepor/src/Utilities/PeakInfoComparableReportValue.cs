#region using

using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Common.ReportFormula;

#endregion

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities
{
  /// <summary>
  /// Keeps sort result for a corresponding report object which is compared based on its sort order.
  /// The compare takes into account peak and PeakIdentification objects.
  /// </summary>
  public class PeakInfoComparableReportValue : ComparableReportValue
  {
    public PeakInfo PeakInfo { get; private set; }

    /// <summary>
    /// Creates a new instance for a specified SortResult and corresponding report object
    /// </summary>
    /// <param name="peakInfo">Peak info</param>
    /// <param name="sortResult">Value which will be used to order report objects</param>
    /// <param name="ignoreCase">Case sensitivity flag for string values</param>
    /// <param name="cm6SortOrder">TRUE in case compare is made according to previous CM511 rules, FALSE othervise.</param>
    public PeakInfoComparableReportValue(PeakInfo peakInfo, ReportValue sortResult, bool ignoreCase, bool cm6SortOrder)
      : base(sortResult, ignoreCase, cm6SortOrder)
    {
      PeakInfo = peakInfo;
    }


    /// <summary>
    /// Compares object if it is IPeak or IPeakIdentification
    /// </summary>
    /// <param name="other">The PeakInfoComparableReportValue instance to compare</param>
    /// <returns>A 32-bit signed integer that indicates the relative order of the compared objects. It returns 0 if every object is null.</returns>
    [SuppressMessage(
      "Microsoft.Globalization",
      "CA1309:UseOrdinalStringComparison",
      Justification = "Grandfathered.")]
    [SuppressMessage(
      "Microsoft.Maintainability",
      "CA1502:AvoidExcessiveComplexity",
      Justification = "Grandfathered.")]
    protected override int CompareObjects(ComparableReportValue other)
    {
      PeakInfoComparableReportValue p = other as PeakInfoComparableReportValue;
      // Entries without peak info sort before those with it; two such entries are equal.
      if (PeakInfo == null && p.PeakInfo == null)
      {
        return 0;
      }

      if (PeakInfo == null)
      {
        return -1;
      }

      if (p.PeakInfo == null)
      {
        return 1;
      }

      PeakIdentificationComparer peakIdComparer = new PeakIdentificationComparer();

      IPeak myPeak = PeakInfo.Peak;
      IPeak otherPeak = p.PeakInfo.Peak;
      IComponent myCompIdent = PeakInfo.PeakIdentification as IComponent;
      IComponent otherCompIdent = p.PeakInfo.PeakIdentification as IComponent;
      IUnidentifiedPeakGroup myUnidentPeakIdent = PeakInfo.PeakIdentification as IUnidentifiedPeakGroup;
      IUnidentifiedPeakGroup otherUnidentPeakIdent = p.PeakInfo.PeakIdentification as IUnidentifiedPeakGroup;

      // With peaks on both sides the peaks alone decide, regardless of their identifications.
      if (myPeak != null && otherPeak != null)
      {
        // both have peaks
        // may have identified as either component or unidentified peak
        return peakIdComparer.Compare(myPeak, otherPeak);
      }

      if (myPeak == null && otherPeak == null)
      {
        // both don't have peaks - may have identified as either component or unidentified peak
        if (myCompIdent != null && otherCompIdent != null)
        {
          return peakIdComparer.Compare(myCompIdent, otherCompIdent);
        }

        if (myUnidentPeakIdent != null && otherUnidentPeakIdent != null)
        {
          return peakIdComparer.Compare(myUnidentPeakIdent, otherUnidentPeakIdent);
        }
      }

      // compare one with comp ident and other with the peak
      if ((myPeak != null) && (otherCompIdent != null))
      {
        return peakIdComparer.Compare(myPeak, otherCompIdent);
      }

      // compare one with unidentified peak ident and other with the peak
      if ((myPeak != null) && (otherUnidentPeakIdent != null))
      {
        return peakIdComparer.Compare(myPeak, otherUnidentPeakIdent);
      }

      // compare one with comp ident and other with the peak
      if ((myCompIdent != null) && (otherPeak != null))
      {
        return peakIdComparer.Compare(myCompIdent, otherPeak);
      }

      // compare one with unidentified peak ident and other with the peak
      if ((myUnidentPeakIdent != null) && (otherPeak != null))
      {
        return peakIdComparer.Compare(myUnidentPeakIdent, otherPeak);
      }

      // Unmatched combinations, such as a component against a group with no peaks on either side,
      // compare equal.
      return 0;
    }
  }
}
