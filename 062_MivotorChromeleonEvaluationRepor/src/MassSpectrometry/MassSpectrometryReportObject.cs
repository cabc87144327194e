/*
 * Resolves mass-spectrometry report variables for one injection, optionally narrowed to a
 * chromatogram and a peak. GetValue maps a case-insensitive identifier to a handler: device and
 * instrument information, status log lookup, tune data lookup, spectrum count or a mass spectrum.
 * The instrument, status log, tune and count handlers run a static loader through
 * EvaluationCache.Get and turn a FormulaEvaluationException into an error ReportValue instead of
 * throwing. The status log, tune and count loaders read only the injection's first MS raw item and
 * fail when it is absent. The spectrum path turns the arguments back into strings, parses them
 * into spectrum parameters, selects a spectrum by the chosen selection type and may reduce its
 * noise.
 */
using System;
using System.Globalization;
using System.Linq;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Utilities.Memoization;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrum;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Peak;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Evaluation.Spectrum;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Data.Interfaces;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry
{
  /// <summary>
  /// Implements MassSpectrometryReportObject.
  /// </summary>
  public class MassSpectrometryReportObject : ReportObjectBase
  {
    #region constants

    private const string CCm6IonizationModeLabel = "Ionization Mode:";
    /// <summary>
    /// Trimmed from header labels, field names and tune values before comparing, so a label "Temp:
    /// " matches the field name "Temp".
    /// </summary>
    private static readonly char[] s_TrimChars = new[] { ' ', ':' };

    #endregion

    #region fields

    /// <summary>
    /// Set only by the public constructor. GetValue rejects a null injection, while a null peak
    /// makes the spectrum count cover the whole run.
    /// </summary>
    private readonly IInjection m_Injection;
    private readonly IChromatogram m_Chromatogram;
    private readonly IPeak m_Peak;
    private readonly ICustomFormulaSource m_CustomFormulaSource;
    private readonly IInjectionQueryDataItem m_Query;

    #endregion

    #region c'tor

    private MassSpectrometryReportObject()
    {

    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MassSpectrometryReportObject"/> class.
    /// </summary>
    /// <param name="injection">The injection.</param>
    /// <param name="chromatogram">The chromatogram.</param>
    /// <param name="peak">The peak.</param>
    /// <param name="query">The query.</param>
    /// <param name="customFormulaSource">The custom formula source.</param>
    public MassSpectrometryReportObject(IInjection injection, IChromatogram chromatogram, IPeak peak, IInjectionQueryDataItem query, ICustomFormulaSource customFormulaSource)
    {
      m_Injection = injection;
      m_Chromatogram = chromatogram;
      m_Peak = peak;
      m_CustomFormulaSource = customFormulaSource;
      m_Query = query;
    }

    private IInjection Injection
    {
      get
      {
        return m_Injection;
      }
    }

    private IPeak Peak
    {
      get
      {
        return m_Peak;
      }
    }

    private IChromatogram Chromatogram
    {
      get
      {
        return m_Chromatogram;
      }
    }
    #endregion

    #region IReportObject Members

    /// <summary>
    /// Gets the description.
    /// </summary>
    public override Mivotor.Common.ReportFormula.Categories.IReportObjectDescription Description
    {
      get
      {
        // The same shared category instance is returned for every object.
        return MassSpectrometryReportCategory.NeutralInstance;
      }
    }

    /// <summary>
    /// Gets the value.
    /// </summary>
    /// <param name="identifier">The identifier.</param>
    /// <param name="arguments">The arguments.</param>
    /// <returns></returns>
    public override Mivotor.Common.ReportFormula.ReportValue GetValue(string identifier, Mivotor.Common.ReportFormula.IReportVariableArguments arguments)
    {
      // Checked before any handler runs, so the loaders can dereference the injection;
      // chromatogram and peak may still be null.
      if (Injection == null)
      {
        return new ReportValue(new FormulaEvaluationException(MassSpectrometryVariableResources.ERR_NO_INJECTION));
      }

      // If the shared description is not a MassSpectrometryReportCategory, no identifier can be
      // resolved and a generic can't-compute error is returned.
      var msCategory = MassSpectrometryReportCategory.NeutralInstance as MassSpectrometryReportCategory;
      if (msCategory == null)
      {
        return ReportUtilities.CantComputeError(identifier);
      }

      // GetIdCaseInsensitively maps the identifier to its canonical id, so "SPEC_COUNT" still
      // reaches the "spec_count" case.
      switch (msCategory.GetIdCaseInsensitively(identifier))
      {
        case "device":
          return new ReportValue(new DeviceInformationReportObject(this.Injection));
        case "instrument":
          return GetInstrumentInformationValue(arguments);
        case "statusLog":
          return GetStatusLogValue(arguments);
        case "tune":
          return GetTuneDataValue(arguments);
        case "spec_count":
          {
            string channel;

            // The cache key holds the injection id plus the channel name and peak number when the
            // name parses as a Guid, else the peak number. Without a peak it holds only the id, so
            // run-wide and per-peak counts are kept apart.
            if (Peak != null)
            {
              Guid guidName;
              if (!Guid.TryParse(Peak.Chromatogram.Channel.ChannelName, out guidName))
              {
                channel = Peak.Number.ToString(CultureInfo.CurrentCulture);
              }
              else
              {
                channel = Chromatogram.Channel.ChannelName + Peak.Number.ToString(CultureInfo.CurrentCulture);
              }
            }
            else
            {
              channel = string.Empty;
            }
            // Example: peak 3 on a channel whose name is not a Guid gives "spec_count" + CopiedId
            // + "3"; with no peak it is "spec_count" + CopiedId.
            return GetSpectraCountValue("spec_count" + Injection.CopiedId + channel);
          }
        case "spectrum":
          return GetMassSpectrumValue(Injection, Chromatogram, Peak, arguments, m_Query, m_CustomFormulaSource);
        default:
          return UnknownVariableError(MassSpectrometryVariableResources.NAME_MASSSPECTROMETRY_CATEGORY, identifier);
      }
    }

    /// <summary>
    /// Results are cached per argument set; a failure while loading comes back as an error value,
    /// not an exception.
    /// </summary>
    private ReportValue GetInstrumentInformationValue(Mivotor.Common.ReportFormula.IReportVariableArguments arguments)
    {
      try
      {
        return EvaluationCache.Get(
          arguments,
          a => LoadInstrumentInformationValue(a, Injection));
      }
      catch (FormulaEvaluationException e)
      {
        return new ReportValue(e);
      }
    }

    /// <summary>
    /// Maps the first argument, a string option, to the matching DeviceInformationReportObject
    /// identifier and passes the full argument list on.
    /// </summary>
    private static ReportValue LoadInstrumentInformationValue(Mivotor.Common.ReportFormula.IReportVariableArguments arguments, IInjection injection)
    {
      var deviceInformation = new DeviceInformationReportObject(injection);
      switch (Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities.ReportUtilities.GetStringEnumArgument(arguments[0]))
      {
        case "name":
          return deviceInformation.GetValue("name", arguments);
        case "model":
          return deviceInformation.GetValue("model", arguments);
        case "firmware version":
          return deviceInformation.GetValue("firmwareVersion", arguments);
        case "hardware version":
          return deviceInformation.GetValue("hardwareVersion", arguments);
        case "device name":
          return deviceInformation.GetValue("deviceName", arguments);
        default:
          // An unknown option is returned as an invalid-parameter error value rather than thrown.
          return new ReportValue(Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities.ReportUtilities.InvalidParameterValueException(arguments[0]));
      }
    }

    private ReportValue GetStatusLogValue(IReportVariableArguments arguments)
    {
      string value;
      try
      {
        value = EvaluationCache.Get(
          arguments,
          a => LoadStatusLogValue(a, Injection, Chromatogram, Peak));
      }
      catch (FormulaEvaluationException e)
      {
        return new ReportValue(e);
      }

      return new ReportValue(value);
    }

    /// <summary>
    /// Throws FormulaEvaluationException for every failure; GetStatusLogValue turns it into an
    /// error value. A returned value is a cell of the status log, picked by field name and by entry
    /// number, retention time or peak apex.
    /// </summary>
    private static string LoadStatusLogValue(IReportVariableArguments arguments, IInjection injection, IChromatogram chromatogram, IPeak selectedPeak)
    {
      // Expects field name, retrieve option, and a third argument that is a string (a peak name or
      // "Selected") or a number (an entry number or a retention time).
      if (arguments.Count != 3)
      {
        throw FormulaEvaluationException.WrongParameterCount("statusLog", 3);
      }

      if (!arguments[0].IsString)
      {
        throw Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities.ReportUtilities.StringExpectedException(0);
      }
      if (!arguments[1].IsString)
      {
        throw Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities.ReportUtilities.StringExpectedException(1);
      }

      var fieldName = arguments[0].StringValue;
      var retrieveOption = arguments[1].StringValue;
      var retrieveOptionName = string.Empty;
      var retrieveOptionValue = 0d;

      // Calculates the system delay time to add to retention times
      var delayTime = CalculateDelayTime(chromatogram);

      // Only one of retrieveOptionName and retrieveOptionValue is set; the other keeps its default
      // of empty string or 0.
      if (arguments[2].IsString)
      {
        retrieveOptionName = arguments[2].StringValue;
      }
      else if (arguments[2].IsNumeric)
      {
        retrieveOptionValue = arguments[2].NumericValue;
      }
      else
      {
        throw new FormulaEvaluationException(MassSpectrometryVariableResources.ERR_PARAMETER_TYPE);
      }

      string value = null;

      // Only the first raw item is read; when there is none, or it is not an MSRawItem, evaluation
      // fails.
      if (injection.MSRawItems.Count < 1)
      {
        throw new FormulaEvaluationException(MassSpectrometryVariableResources.ERR_NO_MSRAWITEM);
      }

      var msRawItem = injection.MSRawItems[0] as MSRawItem;
      if (msRawItem == null)
      {
        throw new FormulaEvaluationException(MassSpectrometryVariableResources.ERR_NO_MSRAWITEM);
      }

      IStatusLog log = msRawItem.GetStatusLog();
      // An option not listed here leaves value null, which ends in the field-not-found error
      // below.
      switch (retrieveOption)
      {
        case "By StatusLogNo":
        case "By ScanNo":
          {
            // Counts every header position, null ones included, so the index stays aligned with
            // the columns of each entry's Values.
            var fieldIndex = 0;
            foreach (var header in log.HeaderItems)
            {
              if (header != null && string.Equals(header.Label.Trim(s_TrimChars), fieldName, StringComparison.InvariantCultureIgnoreCase))
              {
                // The number is one-based: 1 reads entry 0. Out-of-range numbers leave value null
                // and raise the field-not-found error.
                var entryIndex = (int)retrieveOptionValue - 1;
                if (entryIndex >= 0 && entryIndex < log.Entries.Length)
                {
                  value = log.Entries[entryIndex].Values[fieldIndex];
                }
                // Stops at the first header with that label, whether or not the entry number was
                // in range.
                break;
              }

              ++fieldIndex;
            }
          }
          break;
        case "By Ret.Time":
           // Example: a time of 4.0 with a delay of 0.6 reads the log at 4.6. A string third
           // argument leaves the time at 0, so the log is read at the delay alone.
           value = GetStatusLogValueByRetentionTime(retrieveOptionValue + delayTime, fieldName, log);
          break;
        case "By Component":
        case "By Peak":
          {
            // MinValue marks "no peak found"; the lookup is then skipped and value stays null,
            // which raises the field-not-found error.
            double retrieveTime = double.MinValue;

            // "Selected" uses the apex of the peak given to this object; any other name takes the
            // first chromatogram peak with that name, ignoring case.
            if (string.Equals("Selected", retrieveOptionName, StringComparison.InvariantCultureIgnoreCase))
            {
              if (selectedPeak != null)
              {
                var apexPoint = selectedPeak.ApexPoint;
                retrieveTime = apexPoint.X;
              }
            }
            else
            {
              if (chromatogram != null)
              {
                foreach (var peak in chromatogram.Peaks)
                {
                  if (string.Equals(peak.Name, retrieveOptionName, StringComparison.InvariantCultureIgnoreCase))
                  {
                    retrieveTime = peak.ApexPoint.X;
                    break;
                  }
                }
              }
            }

            if (retrieveTime > double.MinValue)
            {
              value = GetStatusLogValueByRetentionTime(retrieveTime + delayTime, fieldName, log);
            }
          }
          break;
      }

      // GetStatusLogValueByRetentionTime returns an empty string when no header matches, so that
      // case returns "" rather than raising this error.
      if (value == null)
      {
        throw new FormulaEvaluationException(string.Format(MassSpectrometryVariableResources.ERR_CANT_FIND_FIELD, fieldName));
      }

      return value;
    }

    private static string GetStatusLogValueByRetentionTime(double retentionTime, string field, IStatusLog logs)
    {
      // AtTime picks the log entry for the shifted time; the field is then found by header
      // position as in the entry-number case.
      var entry = logs.AtTime(retentionTime);

      var fieldIndex = 0;
      foreach (var header in logs.HeaderItems)
      {
        if (header != null && string.Equals(header.Label.Trim(s_TrimChars), field, StringComparison.InvariantCultureIgnoreCase))
        {
          return entry.Values[fieldIndex];
        }

        ++fieldIndex;
      }

      return string.Empty;
    }

    /// <summary>
    /// Sums dead time and the second and third detector delays, skipping unset ones. Example: dead
    /// time 0.5, second delay 0.1, third unset gives 0.6. No chromatogram or no processing method
    /// gives 0.
    /// </summary>
    private static double CalculateDelayTime(IChromatogram chromatogram)
    {
      double delayTime = 0;
      if (chromatogram != null && chromatogram.ProcessingMethod != null)
      {
        var delaySettings = chromatogram.ProcessingMethod.DelayTimeSettings;

        if (delaySettings.DeadTime.Value != null)
        {
          delayTime += delaySettings.DeadTime.Value.Value;
        }

        if (delaySettings.SecondDetectorDelayTime.Value != null)
        {
          delayTime += delaySettings.SecondDetectorDelayTime.Value.Value;
        }

        if (delaySettings.ThirdDetectorDelayTime.Value != null)
        {
          delayTime += delaySettings.ThirdDetectorDelayTime.Value.Value;
        }
      }

      return delayTime;
    }

    /// <summary>
    /// Same caching and error handling as GetStatusLogValue, applied to tune data.
    /// </summary>
    private ReportValue GetTuneDataValue(IReportVariableArguments arguments)
    {
      string value;
      try
      {
        value = EvaluationCache.Get(
          arguments,
          a => LoadTuneDataValue(a, Injection));
      }
      catch (FormulaEvaluationException e)
      {
        return new ReportValue(e);
      }

      return new ReportValue(value);
    }

    /// <summary>
    /// Accepted forms are (field), (field, scan), (field, mode), (field, occurrence, scan) and
    /// (field, mode, scan). Scan and occurrence are one-based; a mode is matched against the
    /// ionization-mode values in the chosen scan.
    /// </summary>
    private static string LoadTuneDataValue(IReportVariableArguments arguments, IInjection injection)
    {
      string result = null;

      // The raw item is checked before the argument count, so missing MS data is reported even
      // when the arguments are also wrong.
      if (injection.MSRawItems.Count < 1)
      {
        throw new FormulaEvaluationException(MassSpectrometryVariableResources.ERR_NO_MSRAWITEM);
      }

      var msRawItem = injection.MSRawItems[0] as MSRawItem;
      if (msRawItem == null)
      {
        throw new FormulaEvaluationException(MassSpectrometryVariableResources.ERR_NO_MSRAWITEM);
      }

      if (arguments.Count > 3)
      {
        throw FormulaEvaluationException.WrongParameterCount("tune", 3);
      }

      if (arguments.Count < 1)
      {
        throw FormulaEvaluationException.WrongParameterCount("tune", 1);
      }

      var tuneDataList = msRawItem.GetTuneData();

      if (tuneDataList == null)
      {
        throw new FormulaEvaluationException(MassSpectrometryVariableResources.ERR_NO_TUNE_DATA);
      }

      string fieldName;
      string retrieveOptionName = string.Empty;
      // Defaults give the first occurrence of the field in the first tune entry.
      int index = 0;
      int scanNo = 0;

      if (arguments.Count == 1)
      {
        if (!arguments[0].IsString)
        {
          throw new FormulaEvaluationException(MassSpectrometryVariableResources.ERR_PARAMETER_TYPE);
        }
        fieldName = arguments[0].StringValue.Trim(s_TrimChars);
      }
      else if (arguments.Count == 2)
      {
        if (arguments[1].IsNumeric)
        {
          if (!arguments[0].IsString)
          {
            throw new FormulaEvaluationException(MassSpectrometryVariableResources.ERR_PARAMETER_TYPE);
          }
          fieldName = arguments[0].StringValue.Trim(s_TrimChars);

          // One-based: scan 1 reads entry 0.
          scanNo = (int)arguments[1].NumericValue - 1;
        }
        else
        {
          if (!arguments[0].IsString || !arguments[1].IsString)
          {
            throw new FormulaEvaluationException(MassSpectrometryVariableResources.ERR_PARAMETER_TYPE);
          }
          fieldName = arguments[0].StringValue.Trim(s_TrimChars);
          retrieveOptionName = arguments[1].StringValue.Trim(s_TrimChars);
        }
      }
      else
      {
        if (!arguments[0].IsString || !arguments[2].IsNumeric)
        {
          throw new FormulaEvaluationException(MassSpectrometryVariableResources.ERR_PARAMETER_TYPE);
        }

        if (arguments[1].IsNumeric)
        {
          fieldName = arguments[0].StringValue.Trim(s_TrimChars);
          // Selects the nth header with this label, so 2 reads the second column labelled with the
          // field name.
          index = (int)arguments[1].NumericValue - 1;
          scanNo = (int)arguments[2].NumericValue - 1;
        }
        else if (arguments[1].IsString)
        {
          fieldName = arguments[0].StringValue.Trim(s_TrimChars);
          retrieveOptionName = arguments[1].StringValue.Trim(s_TrimChars);
          scanNo = (int)arguments[2].NumericValue - 1;
        }
        else
        {
          throw new FormulaEvaluationException(MassSpectrometryVariableResources.ERR_PARAMETER_TYPE);
        }
      }

      // Each ionization-mode header sets the current mode from its value in the chosen scan, and
      // later headers belong to that mode. Example: headers Mode, Temp, Mode, Temp with values
      // Pos, 300, Neg, 350; asking for Temp in Neg skips the first Temp and returns 350.
      if (!string.IsNullOrEmpty(retrieveOptionName))
      {
        var ionizationMode = string.Empty;
        var ionizationModeIndex = 0;

        // A scan outside the entries leaves result null and raises the field-not-found error.
        if (scanNo >= 0 && scanNo < tuneDataList.Entries.Length)
        {
          foreach (var header in tuneDataList.HeaderItems)
          {
            if (string.Equals(header.Label.Trim(s_TrimChars), CCm6IonizationModeLabel, StringComparison.InvariantCultureIgnoreCase))
            {
              ionizationMode = tuneDataList.Entries[scanNo].Values[ionizationModeIndex].Trim(s_TrimChars);
            }

            if (string.Equals(ionizationMode, retrieveOptionName, StringComparison.InvariantCultureIgnoreCase)
              && string.Equals(fieldName, header.Label.Trim(s_TrimChars), StringComparison.InvariantCultureIgnoreCase))
            {
              result = tuneDataList.Entries[scanNo].Values[ionizationModeIndex];
              break;
            }

            ionizationModeIndex++;
          }
        }
      }
      else
      {
        // Starts at -1 and rises at each matching header, so it equals the requested index exactly
        // at the (index+1)-th match; valueIndex tracks that header's column.
        var fieldIndex = -1;
        var valueIndex = 0;

        if (scanNo >= 0 && scanNo < tuneDataList.Entries.Length)
        {
          foreach (var header in tuneDataList.HeaderItems)
          {
            if (header != null && string.Equals(header.Label.Trim(s_TrimChars), fieldName, StringComparison.InvariantCultureIgnoreCase))
            {
              ++fieldIndex;
            }

            if (fieldIndex == index)
            {
              result = tuneDataList.Entries[scanNo].Values[valueIndex];
              break;
            }

            ++valueIndex;
          }
        }
      }

      if (result == null)
      {
        throw new FormulaEvaluationException(string.Format(MassSpectrometryVariableResources.ERR_CANT_FIND_FIELD, fieldName));
      }

      return result;
    }

    /// <summary>
    /// The cache key is the string built in GetValue, not the arguments, so counts for different
    /// peaks or channels are stored apart.
    /// </summary>
    private ReportValue GetSpectraCountValue(string key)
    {
      int spectraCount;
      try
      {
        spectraCount = EvaluationCache.Get(
          key,
          () => LoadSpectraCountValue(Injection, Peak));
      }
      catch (FormulaEvaluationException e)
      {
        return new ReportValue(e);
      }

      return new ReportValue(spectraCount);
    }

    /// <summary>
    /// Returns the number of scans inside a time window, counted inclusively from the first scan at
    /// or after its start to the last scan at or before its end.
    /// </summary>
    private static int LoadSpectraCountValue(IInjection injection, IPeak peak)
    {
      if (injection.MSRawItems.Count < 1)
      {
        throw new FormulaEvaluationException(MassSpectrometryVariableResources.ERR_NO_MSRAWITEM);
      }

      var msRawItem = injection.MSRawItems[0] as MSRawItem;

      if (msRawItem == null)
      {
        throw new FormulaEvaluationException(MassSpectrometryVariableResources.ERR_NO_MSRAWITEM);

      }

      // Both branches overwrite these initial values.
      int startScan = 1;
      int endScan = 0;
      if (peak == null)
      {
        // Without a peak the window is the whole acquisition, from the raw file header's start and
        // end times.
        startScan = msRawItem.ScanNumberAtOrAfter(msRawItem.FileHeader.StartTime);
        endScan = msRawItem.ScanNumberAtOrBefore(msRawItem.FileHeader.EndTime);
      }
      else
      {
        // With a peak the window runs from the peak's start point to its end point on the time
        // axis.
        startScan = msRawItem.ScanNumberAtOrAfter(peak.StartPoint.X);
        endScan = msRawItem.ScanNumberAtOrBefore(peak.EndPoint.X);
      }

      // Inclusive count: scans 12 through 20 give 9.
      return endScan - startScan + 1;
    }

    /// <summary>
    /// Strings are quoted, numbers are written with the invariant parser format, and times are
    /// written with the invariant culture. Each argument keeps its position.
    /// </summary>
    internal static string[] ToParameterArguments(IReportVariableArguments arguments)
    {
      var parameters = new string[arguments.Count];

      for (int i = 0; i < arguments.Count; i++)
      {
        var argValue = arguments[i];
        if (argValue.IsString)
        {
          parameters[i] = StringHelper.Quote(argValue.StringValue);
        }
        else if (argValue.IsNumeric)
        {
          parameters[i] = argValue.NumericValue.ToString(Mivotor.Common.ReportFormula.ReportFormula.InvariantParserLocalization.NumberFormat);
        }
        else if (argValue.IsTime)
        {
          parameters[i] = argValue.TimeValue.ToString(CultureInfo.InvariantCulture);
        }
        else
        {
          // Any other argument kind falls back to its value's ToString.
          parameters[i] = argValue.Value.ToString();
        }
      }

      return parameters;
    }

    /// <summary>
    /// Has no interactive peak, so the Interactive selection type finds no spectrum here and yields
    /// the no-mass-spectrum error.
    /// </summary>
    internal static ReportValue GetMassSpectrumValue(IChromatogram chromatogram, IReportVariableArguments arguments, IInjectionQueryDataItem query, ICustomFormulaSource customFormulaSource)
    {
      if ((chromatogram == null) || (chromatogram.Injection == null))
      {
        return ReportUtilities.Error(Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrum.MassSpectrumResources.ERR_NO_MASS_SPECCTRUM);
      }

      return GetMassSpectrumValue(chromatogram.Injection, chromatogram, null, arguments, query, customFormulaSource);
    }

    /// <summary>
    /// Returns a MassSpectrumReportObject, or the no-mass-spectrum error when the inputs are null,
    /// no raw item exists or no spectrum is selected.
    /// </summary>
    internal static ReportValue GetMassSpectrumValue(IInjection injection, IChromatogram chromatogram, IPeak interactivePeak, IReportVariableArguments arguments, IInjectionQueryDataItem query, ICustomFormulaSource customFormulaSource)
    {
      ReportValue result = null;
      if ((injection != null) && (chromatogram != null))
      {
        var reportArgs = ToParameterArguments(arguments);
        var parameters = new MassSpectrumParameters();
        // Parsed with the invariant parser localization, the same one ToParameterArguments used to
        // format numbers, so decimal separators agree.
        parameters.Parse(reportArgs, Mivotor.Common.ReportFormula.ReportFormula.InvariantParserLocalization);

        // The raw item comes from the chromatogram's injection, not from the injection parameter,
        // which is used for the processing method and the result.
        var msRawItem = chromatogram.Injection.MSRawItems.FirstOrDefault();
        if (msRawItem != null)
        {
          var evaluator = new MassSpectrumEvaluator(msRawItem, chromatogram, new MassSpectrumFilter(parameters.SpectrumFilter));

          IEvaluatedSpectrum spect = null;
          // Baseline correction applies only when the parsed mode is BaselineCorrection.
          var baselineCorrrected = parameters.BaselineCorrection == UVSpectrumParameters.BaselineCorrectionMode.BaselineCorrection;

          switch (parameters.SelectionSettings.SelectionType)
          {
            // Uses the apex of the peak given by the caller; without one no spectrum is produced.
            case MassSpectrumSelectionType.Interactive:
              // This must select the current interactive peak, not the first peak in the chromatogram
              if (interactivePeak != null)
              {
                spect = evaluator.GetPeakSpectrum(interactivePeak, interactivePeak.ApexPoint.X, baselineCorrrected);
              }
              break;

            // SelectPeak resolves the peak from the parsed peak parameters, query and custom
            // formulas; no match leaves the spectrum null.
            case MassSpectrumSelectionType.Peak:
              if (parameters.SelectionSettings.PeakParameters != null)
              {
                var peak = MassSpectrumSelectionSettings.SelectPeak(chromatogram, parameters.SelectionSettings.PeakParameters, query, customFormulaSource);
                if (peak != null)
                {
                  spect = evaluator.GetPeakSpectrum(peak, peak.ApexPoint.X, baselineCorrrected);
                }
              }
              break;

            case MassSpectrumSelectionType.RetentionTime:
              // A start of 0 or less selects nothing. The end is raised to at least the start, so
              // start 2.5 with end 0 reads the single time 2.5.
              if (parameters.SelectionSettings.RetentionTimeStart > 0d)
              {
                double timeEnd = Math.Max(parameters.SelectionSettings.RetentionTimeStart,
                  parameters.SelectionSettings.RetentionTimeEnd);
                spect = evaluator.GetTimeSpectrum(parameters.SelectionSettings.RetentionTimeStart, timeEnd, baselineCorrrected);
              }
              break;

            case MassSpectrumSelectionType.ScanNumber:
              // Same rule for scan numbers: a start of 0 or less selects nothing and the end is at
              // least the start; the numbers go to GetTimeSpectrum.
              if (parameters.SelectionSettings.ScanNumberStart > 0)
              {
                int scanEnd = Math.Max(parameters.SelectionSettings.ScanNumberStart,
                  parameters.SelectionSettings.ScanNumberEnd);
                spect = evaluator.GetTimeSpectrum(parameters.SelectionSettings.ScanNumberStart, scanEnd, baselineCorrrected);
              }
              break;
          }

          if (spect != null)
          {
            var spectrum = spect as RawData.IMassSpectrum;

            if (parameters.NoiseReductionSettings != null)
            {
              IMsNoiseReduction noiseReduction = null;
              // With UseProcessingMethod the noise settings come from the injection's processing
              // method; a missing method or MS settings leaves noise reduction off.
              if (parameters.NoiseReductionSettings.UseProcessingMethod)
              {
                var processingMethod = injection.TryGetProcessingMethod();
                if (processingMethod != null && processingMethod.MsSettings != null)
                {
                  noiseReduction = processingMethod.MsSettings.NoiseReduction;
                }
              }
              else
              {
                noiseReduction = parameters.NoiseReductionSettings.NoiseReduction;
              }

              // A Mode of None skips the reduction, leaving the spectrum as selected.
              if (noiseReduction != null && noiseReduction.Mode != Data.MsNoiseReductionMode.None)
              {
                spectrum = spectrum.ReduceNoise(noiseReduction, NoiseReductionMethod.ChromeleonRcs);
              }
            }

            result = new ReportValue(new MassSpectrumReportObject(spectrum, injection));
          }
        }
      }

      // Every path that set no result, from null inputs to no raw item to no selected spectrum,
      // ends in this error.
      return result ?? ReportUtilities.Error(Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrum.MassSpectrumResources.ERR_NO_MASS_SPECCTRUM);
    }

    #endregion
  }
}
