#region using

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

using BrimerelFisher.CommonCore.Data.Business;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.RawData;

#endregion

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities
{

  /// <summary>
  /// Add extension methods for ISignalMetadata.
  /// </summary>
  public static class SignalMetadata_Extension
  {
    /// <summary>
    /// Give a signal description. 
    /// </summary>
    /// <param name="signalMetadata">Signal meta data</param>
    /// <param name="injection">Injection</param>
    /// <returns>
    /// The signal label, if one is set.
    /// Else, if signalMetadata.MSSignalExtractionParameters is null, returns an empty string.
    /// Else a description of the extracted mass ranges, precursor/product masses, base peak or TIC.
    /// </returns>
    public static string SignalDescription(this ISignalMetadata signalMetadata, IInjection injection)
    {
      // A non-empty label always wins; mass ranges, trace type and channel name are then ignored.
      if (!string.IsNullOrEmpty(signalMetadata.Label))
      {
        return signalMetadata.Label;
      }
      StringBuilder mSAcqu = new StringBuilder();
      IMSSignalExtractionParameters sigExtractionParams = signalMetadata.MSSignalExtractionParameters;
      if (sigExtractionParams != null)
      {
        if (!string.IsNullOrEmpty(sigExtractionParams.AutoFilter))
        {
          ScanDefinition sd = ScanDefinition.FromString(sigExtractionParams.AutoFilter);
          // Explicit mass ranges take precedence; the ranges parsed from the scan filter are only
          // a fallback when none are set.
          IEnumerable<IMassRange> massRanges = sigExtractionParams.MassRanges.Any() ? sigExtractionParams.MassRanges
            : sd.Ranges.Select(item => new MassRange(item.Low, item.High));
          string massLabel = massRanges.GetLocalizedMassRangeLabel(injection);
          // For SRM filters the text becomes precursor>product, where the precursor side lists
          // each precursor mass as a zero-width range.
          if (sigExtractionParams.AutoFilter.Contains(MsScanType.SRM)) // make (precursor>product) string
          {
            var precursorMassRanges = sd.Precursors.Select(item =>
              new MassRange(item.Mass, item.Mass));
            string products = precursorMassRanges.GetLocalizedMassRangeLabel(injection, false);
            mSAcqu.AppendFormat(CultureInfo.InvariantCulture, ReportUtilityResources.PrecursorProductMassFormatter, products, massLabel);
          }
          else
          {
            mSAcqu.Append(massLabel);
          }
          // The base peak suffix is appended after the mass text, so the result reads as the mass
          // label followed by the base peak marker.
          if (sigExtractionParams.TraceType == MSTraceType.BasePeak)
          {
            // If mass ranges are defined and the trace type is not arbitrary,
            // then the data are binned, and a BP chromatogram
            // is essentially a binned trace, which is similar to SIC of multiple masses.
            mSAcqu.Append(ReportUtilityResources.BasePeak);
          }
        }
        else if (sigExtractionParams.MassRanges.Any())
        {
          mSAcqu.Append(sigExtractionParams.MassRanges.GetLocalizedMassRangeLabel(injection));
          if (sigExtractionParams.TraceType == MSTraceType.BasePeak)
          {
            mSAcqu.Append(ReportUtilityResources.BasePeak);
          }
        }
        else
        {
          // With no filter and no mass ranges, only the trace type and channel name are left to
          // describe the signal.
          if (sigExtractionParams.TraceType == MSTraceType.BasePeak)
          {
            mSAcqu.Append(ReportUtilityResources.BasePeak);
          }
          else if (!string.Equals(signalMetadata.ChannelName, "MS_Quantitation",
              StringComparison.InvariantCultureIgnoreCase))
          {
            mSAcqu.Append(Mivotor.Chromeleon.Data.ProcessingMethod.TicChannelDisplayName);
          }
        }
      }
      // Empty when no extraction parameters exist and no label is set.
      return mSAcqu.ToString();
    }
  }
}
