/*
 * Exposes one spectrum to report formulas as named variables. GetValue first rejects a missing
 * spectrum, then resolves the caller's identifier case-insensitively to a canonical id of the UV
 * spectrum category, maps that id through a lazily built static dictionary to an integer, and
 * dispatches on it. Simple variables read the scan or signal axis directly, while scan, signal and
 * property lookups go to private helpers that check argument count and type and can work on a
 * reduced sub-range. Baseline-correction variables apply only to IEvaluatedSpectrum and yield
 * "n.a." otherwise, and the two factory methods wrap new instances in Errorable.
 */
namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Spectrum
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using Mivotor.Chromeleon.Data;
  using Mivotor.Chromeleon.DataPointTransformations;
  using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
  using Mivotor.Chromeleon.Evaluation.Spectrum;
  using Mivotor.Chromeleon.RawData;
  using Mivotor.Common.ReportFormula;
  using Mivotor.Common.ReportFormula.Categories;

  //
  // Definition of "SpectrumReportObject"
  //
  /// <summary>
  /// Represents an object of type "SpectrumReportObject".
  /// </summary>
  public class SpectrumReportObject :
    ReportObjectBase
  {
    /// <summary>
    /// Gets the spectrum.
    /// </summary>
    /// <value>The spectrum.</value>
    public ISpectrum Spectrum
    {
      get
      {
        return m_Spectrum;
      }
    }

    /// <summary>
    /// May be null: the constructor does not check it, and GetValue answers every variable with
    /// ERR_NO_SPECTRUM in that case.
    /// </summary>
    private readonly ISpectrum m_Spectrum;

    /// <summary>
    /// Shared by all instances and built once, on the first GetValue call whose identifier
    /// resolves. It is assigned only after all 25 entries are added, and its keys are the
    /// case-sensitive canonical ids.
    /// </summary>
    private static Dictionary<string, int> s_MapStringToInt;

    /// <summary>
    /// Initializes a new instance of the <see cref="SpectrumReportObject"/> class.
    /// </summary>
    /// <param name="spectrum">The spectrum.</param>
    public SpectrumReportObject (
        ISpectrum spectrum)
    {
      m_Spectrum = spectrum;
    }

    /// <summary>
    /// The spectrum is null when the wrapped spectrum is not an IEvaluatedSpectrum, because
    /// GetValue passes it through an "as" cast; that case yields the text "n.a." rather than an
    /// error.
    /// </summary>
    internal static ReportValue GetBaselineCorrected (IEvaluatedSpectrum spectrum)
    {
      if (spectrum == null)
      {
        return new ReportValue ("n.a.");
      }
      else
      {
        return new ReportValue (spectrum.BackgroundSubtracted);
      }
    }

    internal static ReportValue GetBaselineCorrectionInfo (IReportVariableArguments arguments, IEvaluatedSpectrum spectrum)
    {
      // The count is checked before the spectrum state, so a wrong count is an error even where
      // the answer would otherwise be "n.a.".
      if (arguments.Count != 1)
        return new ReportValue (ReportUtilities.InvalidParameterCountException (1));

      // Without background subtraction the argument is not looked at, so even an unparsable side
      // gives "n.a.".
      if (spectrum != null && spectrum.BackgroundSubtracted)
      {
        // A failed parse, or a choice that is neither Left nor Right, falls through to the
        // invalid-value error below.
        if (ChoiceHelper.TryParse<BaselineCorrectionInfoParameter.BunchSide> (arguments[0].StringValue, out var choice))
        {
          switch (choice)
          {
            case BaselineCorrectionInfoParameter.BunchSide.Left:
              // For example, start 1.5, end 2.25 and 3 spectra give "1.50 - 2.25 (3)" in a culture
              // whose decimal separator is a dot.
              return new ReportValue (string.Format (
                  CultureInfo.CurrentCulture,
                  "{0:F2} - {1:F2} ({2})",
                  spectrum.LeftBackgroundStartTime,
                  spectrum.LeftBackgroundEndTime,
                  spectrum.LeftBackgroundSpectraCount));
            case BaselineCorrectionInfoParameter.BunchSide.Right:
              return new ReportValue (string.Format (
                  CultureInfo.CurrentCulture,
                  "{0:F2} - {1:F2} ({2})",
                  spectrum.RightBackgroundStartTime,
                  spectrum.RightBackgroundEndTime,
                  spectrum.RightBackgroundSpectraCount));
          }
        }

        return new ReportValue (ReportUtilities.InvalidParameterValueException (arguments[0].StringValue));
      }
      return new ReportValue ("n.a.");
    }

    //
    // GetScanValue
    //
    private
    ReportValue
    GetScanValue (
        string identifier,
        IReportVariableArguments arguments)
    {
      // With no arguments both ids return the scan position of the first relative maximum of the
      // whole spectrum, with no selector string needed.
      if (arguments.Count == 0)
      {
        IDataPointList relativeMaxima = SpectrumUtilities.RelativeMaxima (Spectrum);
        if (relativeMaxima.Count == 0)
        {
          return ReportUtilities.Error (SpectrumVariableResources.ERR_NO_RELATIVE_MAXIMA);
        }
        DataPoint max = relativeMaxima[0];
        return new ReportValue (max.X);
      }

      // Ordinal, case-sensitive comparison with the canonical id that GetValue passes in.
      if (identifier.Equals ("scanValue") && arguments.Count != 1)
      {
        return InvalidParameterCountError (1);
      }
      // Only "extremum" accepts the two extra range bounds; "scanValue" has already been held to
      // exactly one argument.
      if (identifier.Equals ("extremum") && arguments.Count != 1 && arguments.Count != 3)
      {
        return InvalidParameterCountError (1, 3);
      }
      if (!arguments[0].IsString)
      {
        return StringExpectedError (0);
      }
      // Given the checks above, more than one argument here means exactly three, so indexes 1 and
      // 2 exist.
      if (arguments.Count > 1)
      {
        if (!arguments[1].IsNumeric)
        {
          return NumberExpectedError (1);
        }
        if (!arguments[2].IsNumeric)
        {
          return NumberExpectedError (2);
        }
      }
      ISpectrum source = Spectrum;

      if (arguments.Count > 1)
      {
        // The relative maxima and extremes below are then taken only inside this range, not from
        // the full spectrum.
        source = SpectrumUtilities.CreateReducedSpectrum (Spectrum, arguments[1].NumericValue, arguments[2].NumericValue);
      }

      SpectrumStatistics statistics = new SpectrumStatistics (source);

      IDataPointList maxima = statistics.RelativeMaxima;

      // "relmaxN" returns the scan position of the Nth entry of RelativeMaxima in its list order.
      // With two maxima, "relmax3" gives ERR_TOOFEW_RELATIVE_MAXIMA, while "relmax1" with none
      // gives the distinct ERR_NO_RELATIVE_MAXIMA.
      switch (ReportUtilities.GetStringEnumArgument (arguments[0]))
      {
        default:
          return InvalidParameterValueError (arguments[0].StringValue);
        case "relmax1":
          if (maxima.Count < 1)
          {
            return ReportUtilities.Error (SpectrumVariableResources.ERR_NO_RELATIVE_MAXIMA);
          }
          return new ReportValue (maxima[0].X);
        case "relmax2":
          if (maxima.Count < 2)
          {
            return ReportUtilities.Error (SpectrumVariableResources.ERR_TOOFEW_RELATIVE_MAXIMA);
          }
          return new ReportValue (maxima[1].X);
        case "relmax3":
          if (maxima.Count < 3)
          {
            return ReportUtilities.Error (SpectrumVariableResources.ERR_TOOFEW_RELATIVE_MAXIMA);
          }
          return new ReportValue (maxima[2].X);
        case "relmax4":
          if (maxima.Count < 4)
          {
            return ReportUtilities.Error (SpectrumVariableResources.ERR_TOOFEW_RELATIVE_MAXIMA);
          }
          return new ReportValue (maxima[3].X);
        case "relmax5":
          if (maxima.Count < 5)
          {
            return ReportUtilities.Error (SpectrumVariableResources.ERR_TOOFEW_RELATIVE_MAXIMA);
          }
          return new ReportValue (maxima[4].X);
        // absmin and absmax return the scan position where the signal is lowest or highest, not
        // the signal itself.
        case "absmin":
          {
            DataPoint min = statistics.SignalMinimum;
            return new ReportValue (min.X);
          }
        case "absmax":
          {
            DataPoint max = statistics.SignalMaximum;
            return new ReportValue (max.X);
          }
      }
    }

    //
    // GetSignalValue
    //
    private
    ReportValue
    GetSignalValue (
        string identifier,
        IReportVariableArguments arguments)
    {
      // "sigValue" takes exactly one numeric scan position and always interpolates on the full
      // spectrum; "sig_value" goes the more general route below.
      if (identifier.Equals ("sigValue"))
      {
        if (arguments.Count != 1)
        {
          return InvalidParameterCountError (1);
        }
        if (!arguments[0].IsNumeric)
        {
          return NumberExpectedError (0);
        }

        double scanValue = arguments[0].NumericValue;

        CubicSplineInterpolation interpolation = new CubicSplineInterpolation (Spectrum);
        return new ReportValue (interpolation.SignalValue (scanValue));
      }

      // "sig_value" takes a numeric position or a selector string, optionally followed by lower
      // and upper range bounds.
      if (arguments.Count != 1 && arguments.Count != 3)
      {
        return InvalidParameterCountError (1, 3);
      }
      ISpectrum source = Spectrum;
      if (arguments.Count == 3)
      {
        if (!arguments[1].IsNumeric)
        {
          return NumberExpectedError (1);
        }
        if (!arguments[2].IsNumeric)
        {
          return NumberExpectedError (2);
        }

        source = SpectrumUtilities.CreateReducedSpectrum (Spectrum, arguments[1].NumericValue, arguments[2].NumericValue);
      }

      // A numeric first argument is interpolated on the possibly reduced source; any other
      // argument is read as a selector string.
      if (arguments[0].IsNumeric)
      {
        double scanValue = arguments[0].NumericValue;

        CubicSplineInterpolation interpolation = new CubicSplineInterpolation (source);
        return new ReportValue (interpolation.SignalValue (scanValue));
      }
      else
      {
        switch (ReportUtilities.GetStringEnumArgument (arguments[0]))
        {
          case "min":
            return new ReportValue (source.SignalAxis.Min);
          case "max":
            return new ReportValue (source.SignalAxis.Max);
          case "noise":
            // Noise is estimated over every index of the source, from 0 to Count - 1.
            return new ReportValue (NoiseEstimation.FromIndexRange (source, 0, source.Count - 1).Range);
          default:
            return InvalidParameterValueError (arguments[0].StringValue);
        }
      }
    }

    //
    // GetPropertyUnit / GetPropertyValue
    //

    private ReportValue GetPropertyUnit (IReportVariableArguments arguments)
    {
      // Errors from GetProperty are handed back unchanged, and a missing unit becomes an empty
      // string.
      Errorable<IMetadataItem> value = GetProperty (arguments);

      if (value.HasError)
      {
        return value.ToReportValue ();
      }

      return new ReportValue (value.Value.Unit ?? string.Empty);
    }

    private ReportValue GetPropertyValue (IReportVariableArguments arguments)
    {
      Errorable<IMetadataItem> value = GetProperty (arguments);

      if (value.HasError)
      {
        return value.ToReportValue ();
      }

      // A numeric value wins over the string value, and if neither is set the result is an empty
      // string.
      double? numValue = value.Value.NumericValue;
      if (numValue.HasValue)
      {
        return new ReportValue (numValue.Value);
      }

      string strValue = value.Value.StringValue;
      return new ReportValue (strValue ?? string.Empty);
    }

    private Errorable<IMetadataItem> GetProperty (IReportVariableArguments arguments)
    {
      if (arguments.Count != 1)
      {
        return ReportUtilities.InvalidParameterCountException (1);
      }

      var arg0 = arguments[0];
      if (!arg0.IsString)
      {
        return ReportUtilities.StringExpectedException (0);
      }

      string propertyName = arg0.StringValue;
      // Linear search with a current-culture, case-insensitive match, so the first key that
      // matches in enumeration order wins.
      foreach (var kvPair in Spectrum.AdditionalMetadata)
      {
        if (kvPair.Key.Equals (propertyName, StringComparison.CurrentCultureIgnoreCase))
        {
          return new Errorable<IMetadataItem> (kvPair.Value);
        }
      }

      // A missing property becomes a FormulaEvaluationException that carries its name; the return
      // converts it to an Errorable holding the error.
      string message = string.Format (SpectrumVariableResources.ERR_PROPERTY_NOT_AVAILABLE, propertyName);
      return new FormulaEvaluationException (message);
    }

    //
    // Methods that override ReportObjectBase
    //

    /// <summary>
    /// Gets the variables description.
    /// </summary>
    /// <value>The variables description.</value>
    /// <returns>
    /// IReportObjectDescription.
    /// </returns>
    public override IReportObjectDescription Description
    {
      get
      {
        return SpectrumReportCategory.UVInstance;
      }
    }

    /// <summary>
    /// Gets the value.
    /// </summary>
    /// <param name="identifier">The identifier.</param>
    /// <param name="arguments">The arguments.</param>
    /// <returns>
    /// ReportValue.
    /// </returns>
    public override ReportValue GetValue (
        string identifier,
        IReportVariableArguments arguments)
    {
      // Checked before any lookup, so with no spectrum even unknown identifiers give
      // ERR_NO_SPECTRUM.
      if (m_Spectrum == null)
      {
        return ReportUtilities.Error (SpectrumVariableResources.ERR_NO_SPECTRUM);
      }

      // The category supplies both the id resolution and the object name used in the
      // unknown-variable message.
      SpectrumReportCategory category = SpectrumReportCategory.UVInstance as SpectrumReportCategory;

      // Resolves the caller's spelling to the category's canonical id. The map below is keyed
      // case-sensitively, so the canonical id must be used for the lookup. GetScanValue and
      // GetSignalValue also get the canonical id.
      string id = category.GetIdCaseInsensitively (identifier);

      // An identifier the category does not know skips the map and gets the unknown-variable
      // error, quoted with the caller's own spelling.
      if (id != null)
      {
        // just to be more efficient (because there may be many values)
        // we precompute a map from strings to integers
        // and switch based on these integers
        // instead of comparing all the strings one by one (up to 25 string comparisons otherwise)
        if (s_MapStringToInt == null)
        {
          var map = new Dictionary<string, int> (25);
          map.Add ("wlMin", 0);
          map.Add ("scanMin", 1);
          map.Add ("wlMax", 2);
          map.Add ("scanMax", 3);
          map.Add ("scanUnit", 4);
          map.Add ("sigMin", 5);
          map.Add ("sigMax", 6);
          map.Add ("sigUnit", 7);
          map.Add ("retTime", 8);
          map.Add ("nExtrema", 9);
          map.Add ("scanIndex", 10);
          map.Add ("extremum", 11);
          map.Add ("scanValue", 12);
          map.Add ("sig_value", 13);
          map.Add ("sigValue", 14);
          map.Add ("noise", 15);
          map.Add ("moment", 16);
          map.Add ("wlResolution", 17);
          map.Add ("scanInc", 18);
          map.Add ("subRange", 19);
          map.Add ("propertyUnit", 20);
          map.Add ("propertyValue", 21);
          map.Add ("baselineCorrected", 22);
          map.Add ("baselineCorrectionInfo", 23);
          map.Add ("acqStep", 24);
          s_MapStringToInt = map;
        }

        // A canonical id missing from the map falls through to the same unknown-variable error.
        if (s_MapStringToInt.TryGetValue (id, out var value))
        {
          switch (value)
          {
            // Paired cases are synonyms: wlMin and scanMin, wlMax and scanMax, extremum and
            // scanValue, sig_value and sigValue, wlResolution and scanInc.
            case 0:
            case 1:
              return new ReportValue (Spectrum.ScanAxis.Min);
            case 2:
            case 3:
              return new ReportValue (Spectrum.ScanAxis.Max);
            case 4:
              return new ReportValue (Spectrum.ScanAxis.Unit);
            case 5:
              return new ReportValue (Spectrum.SignalAxis.Min);
            case 6:
              return new ReportValue (Spectrum.SignalAxis.Max);
            case 7:
              return new ReportValue (Spectrum.SignalAxis.Unit);
            case 8:
              return new ReportValue (Spectrum.RetentionTime);
            case 9:
              return new ReportValue (SpectrumUtilities.RelativeMaxima (Spectrum).Count);
            case 10:
              return new ReportValue (SpectrumUtilities.ComputePeakPurityIndex (Spectrum));
            case 11:
            case 12:
              return GetScanValue (id, arguments);
            case 13:
            case 14:
              return GetSignalValue (id, arguments);
            case 15:
              return new ReportValue (NoiseEstimation.FromIndexRange (Spectrum, 0, Spectrum.Count - 1).Range);
            case 16:
              return new ReportValue (SpectrumUtilities.ComputeFirstMoment (Spectrum));
            case 17:
            case 18:
              // Average spacing of the scan axis. For example, a range of 200 to 400 over 101
              // points gives (400 - 200) / 100 = 2.
              return new ReportValue ((Spectrum.ScanAxis.Max - Spectrum.ScanAxis.Min) / (Spectrum.Count - 1));
            case 19:
              // subRange returns a new report object over the reduced spectrum, so a formula can
              // query variables on that sub-range.
              return CreateReducedSpectrum (Spectrum, arguments).ToReportValue ();
            case 20:
              return GetPropertyUnit (arguments);
            case 21:
              return GetPropertyValue (arguments);
            case 22:
              // The "as" cast yields null for a spectrum that is not evaluated, which the helper
              // reports as "n.a.".
              return GetBaselineCorrected (this.Spectrum as IEvaluatedSpectrum);
            case 23:
              return GetBaselineCorrectionInfo (arguments, this.Spectrum as IEvaluatedSpectrum);
            case 24:
              // acqStep prefers the recorded acquisition interval and otherwise falls back to the
              // same average spacing as scanInc.
              if (Spectrum.DataAcquisitionInterval.HasValue)
              {
                return new ReportValue (Spectrum.DataAcquisitionInterval.Value);
              }

              return new ReportValue ((Spectrum.ScanAxis.Max - Spectrum.ScanAxis.Min) / (Spectrum.Count - 1));
          }
        }
      }

      return UnknownVariableError (category.ObjectName, identifier);
    }

    internal static Errorable<SpectrumReportObject> CreateFromArgumentList (
        ISpectrum spectrum,
        IReportVariableArguments arguments)
    {
      ISpectrum actualSpectrum = spectrum;
      // Only the arguments are checked for null; a null spectrum still gives an object, whose
      // GetValue then reports ERR_NO_SPECTRUM.
      if (arguments == null) throw new ArgumentNullException (nameof (arguments));

      // The spectrum object itself takes no parameters, so any argument is a count error.
      if (arguments.Count != 0)
      {
        return new Errorable<SpectrumReportObject> (ReportUtilities.InvalidParameterCountException (0));
      }

      return new Errorable<SpectrumReportObject> (new SpectrumReportObject (actualSpectrum));
    }

    /// <summary>
    /// Creates a new reduced SpectrumReportObject
    /// </summary>
    /// <param name="spectrum">The source spectrum</param>
    /// <param name="arguments">The arguments defining the range which should be used</param>
    /// <returns>The reduced SpectrumReportObject</returns>
    private static Errorable<SpectrumReportObject> CreateReducedSpectrum (
        ISpectrum spectrum,
        IReportVariableArguments arguments)
    {
      // Requires exactly two numeric arguments, the lower and upper scan bound, in that order.
      if (arguments.Count != 2)
      {
        return new Errorable<SpectrumReportObject> (ReportUtilities.InvalidParameterCountException (2));
      }

      if (arguments[0].IsNumeric == false)
      {
        return new Errorable<SpectrumReportObject> (ReportUtilities.NumericExpectedException (0));
      }

      if (arguments[1].IsNumeric == false)
      {
        return new Errorable<SpectrumReportObject> (ReportUtilities.NumericExpectedException (1));
      }

      var lowerRange = arguments[0].NumericValue;
      var upperRange = arguments[1].NumericValue;

      // Any exception thrown while reducing is caught and returned inside the Errorable instead of
      // propagating to the formula engine.
      try
      {
        ISpectrum reducedSpectrum = null;
        // A null source spectrum gives an object wrapping null, which GetValue later reports as
        // ERR_NO_SPECTRUM.
        if (spectrum != null)
        {
          reducedSpectrum = SpectrumUtilities.CreateReducedSpectrum (spectrum, lowerRange, upperRange);
        }

        return new Errorable<SpectrumReportObject> (new SpectrumReportObject (reducedSpectrum));
      }
      catch (Exception ex)
      {
        return new Errorable<SpectrumReportObject> (ex);
      }
    }
  }
}
