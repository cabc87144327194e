using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.Data.Utilities
{
  public static class ProcessingMethodExtensions
  {
    /// <summary>
    /// Upgrade to the algorithm version of processing method to the latest one for all supported algorithms.
    /// </summary>
    /// <param name="method">The processing method object.</param>
    public static void ApplyLatestAlgorithmVersion(this IProcessingMethod method)
    {
      // Every algorithm is checked independently, so one upgrade does not stop the others.
      foreach (DetectionAlgorithmMode algorithm in Enum.GetValues(typeof(DetectionAlgorithmMode)))
      {
        // This method is called before DetectionAlgorithm.LCMif is supported, so skip it.
        if (algorithm == DetectionAlgorithmMode.LCM)
          continue;

        var algorithmVersion = KnownAlgorithmVersions.GetLatest(algorithm);
        // The old version is read before the upgrade so the audit entry can report both the old
        // and the new version.
        var oldVersion = method.AlgorithmVersions[algorithm];
        // Only algorithms that are not already at the latest version are upgraded and audited, so
        // calling this again adds no duplicate audit entries.
        if(!method.AlgorithmVersions.IsLatest(algorithm))
        {
          method.AlgorithmVersions.UpgradeToLatest(algorithm);
          // Add audit trail.
          var textAlgorithm = algorithm.ToLocalizedString();
          var description = string.Format(
              Properties.ProcessingMethodResources.DetectionAlgorithmVersionUpgrade, textAlgorithm, oldVersion, algorithmVersion);
          method.AddAuditTrailEntry(ItemOperation.Modify, description);
        }
      }
    }
    /// <summary>
    /// Select injection specific calibration settings.
    /// </summary>
    /// <param name="settingList">The list of collection settings</param>
    /// <param name="component">The component of interest.</param>
    /// <param name="channelName">The name of the chromatogram channel of interest.</param>
    /// <returns>
    /// An array of calibration settings whose conditions that are
    /// not disabled for the specified component and chromatogram channel.
    /// </returns>
    public static IList<ICalibrationSetting> SelectCalibrationSettings(
        this IList<ICalibrationSetting> settingList,
        IComponent component,
        string channelName)
    {
      // A null channel name raises ArgumentNullException; a null component or an empty channel
      // name raises ArgumentException.
      if (channelName == null)
        throw new ArgumentNullException("channelName");
      if (component == null || channelName.Length == 0)
        throw new ArgumentException("channelName,componentId");

      IList<ICalibrationSetting> calibrationSettings = new List<ICalibrationSetting>();
      foreach (ICalibrationSetting setting in settingList)
      {
        // Check if the setting condition is disabled for 'All Components'.
        if (setting.Condition.DisabledChannelsPerComponent.ContainsKey(ComponentRestriction.All))
        {
          // Include the setting if it's not disabled for all channels.
          if (!setting.Condition.DisabledChannelsPerComponent[ComponentRestriction.All].AllChannels && 
              !setting.Condition.DisabledChannelsPerComponent[ComponentRestriction.All].ChannelList.Contains(channelName))
            calibrationSettings.Add(setting);
        }
        // Not disabled for all the components.
        else
        {
          // Include the setting if it's not disabled for the specified component.
          if (!setting.Condition.DisabledChannelsPerComponent.ContainsComponent(component))
            calibrationSettings.Add(setting);
          // Disabled for the component.
          else
          {
            // Check if the setting is disabled for all channels.
            if (!setting.Condition.DisabledChannelsPerComponent[component].AllChannels)
            {
              // Include the setting if it's not disabled for the specified channel.
              if (!setting.Condition.DisabledChannelsPerComponent[component].ChannelList.Contains(channelName))
                calibrationSettings.Add(setting);
            }
          }
        }
      }
      // Returns an empty list when every setting is disabled; the input order is preserved.
      return calibrationSettings;
    }

    /// <summary>
    /// Finds the calibration setting for the given injection.
    /// </summary>
    /// <param name="settingList"></param>
    /// <param name="injection"></param>
    /// <returns>First calibration setting that matches the injection,
    /// or <see langword="null"/> if there is no match.</returns>
    public static ICalibrationSetting FindSetting(
        this IList<ICalibrationSetting> settingList,
        IInjection injection)
    {
      ICalibrationSetting setting = null;
      foreach (ICalibrationSetting item in settingList)
      {
        // The comparison is by reference, so only the exact injection instance matches; the first
        // match wins.
        if (item.Injection == injection)
        {
          setting = item;
          break;
        }
      }
      return setting;
    }

    /// <summary>
    /// Gets the injections currently using this processing method.
    /// </summary>
    /// <param name="processingMethod">The <see cref="IProcessingMethod"/> to 
    /// search users of. Specify <see langword="null"/> to get an empty collection.</param>
    /// <returns>The collection of injections.</returns>
    public static IEnumerable<IInjection> GetAssociatedInjections(
        this IProcessingMethod processingMethod)
    {
      var result = new List<IInjection>();
      // A null method or a parent that is not a sequence yields an empty list rather than an
      // exception.
      if (processingMethod != null)
      {
        var parentSequence = processingMethod.Parent as ISequence;
        if (parentSequence != null)
        {
          result.AddRange(parentSequence.Injections.Cast<IInjection>().Where(item => item.ProcessingMethod == processingMethod));
        }
      }
      return result;
    }

    /// <summary>
    /// Gets the most suitable injection that uses the specified processing method.
    /// </summary>
    /// <param name="processingMethod">The processing method to search users of.</param>
    /// <param name="filter">Filter the injection using a predicate func</param>
    /// <returns>The representative injection for the RawItems collection.</returns>
    public static IInjection GetAssociatedInjection(
        this IProcessingMethod processingMethod,
        Func<IInjection, bool> filter)
    {
      IInjection barrel = null;
       IEnumerable<IInjection> associatedInjections = GetAssociatedInjections(processingMethod);
      // Selection order: first the caller's filter, then the first injection whose type is in the
      // list below, and finally any injection. Null only when there are no injections.
      if (associatedInjections.Any())
      {
        // note: the "Method Injection" is usually not associated with processing methods (see CORE-1869).
        if (filter != null)
        {
          barrel = associatedInjections.FirstOrDefault(filter);
        }
        if(barrel == null)
        {
          // 3 -> DataRich, 2 -> Sample
          double[] dataRichTypes = {3, 0, 2};
          barrel = associatedInjections.FirstOrDefault(item => item.Type.Value != null && dataRichTypes.Contains(item.Type.Value.Value));
        }
        if (barrel == null)
        {
          // If we cannot find a suitable injection, just return the first one.
          barrel = associatedInjections.FirstOrDefault();
        }
      }

      return barrel;
    }

    /// <summary>
    /// Gets the associated <see cref="IMSRawItem"/>
    /// </summary>
    /// <param name="processingMethod">The processing method for which to find the associated MsRawItem</param>
    /// <param name="filter">Filter the injection using a predicate func</param>
    /// <returns>The associated RawItem</returns>
    public static IMSRawItem GetAssociatedMsRawItem(this IProcessingMethod processingMethod, Func<IInjection, bool> filter = null)
    {
      IMSRawItem msRawItem = null;
      // The combined filter needs at least one MS raw item; if no injection has one, the fallback
      // chain can still return an injection without raw items, which is why the count is checked
      // again below.
      IInjection injection = GetAssociatedInjection(processingMethod, item => 
        {
          // filter if any filter is passed
          var useInj = filter != null ? filter.Invoke(item) : true;
          // return true if there is a MSRawItem using this processing method
          return useInj && item.MSRawItems.Count > 0; 
        });
      if (injection != null && injection.MSRawItems.Count > 0)
      {
        // Only the first raw item of the chosen injection is used.
        msRawItem = injection.MSRawItems[0];
      }
      return msRawItem;
    }

    #region Settings

    /// <summary>
    /// Gets the value of mass resolution factor for TIC and XIC chromatograms.
    /// </summary>
    /// <param name="processingMethod">The processing method.</param>
    /// <exception cref="ArgumentNullException">Processing method is <see langword="null"/> exception.</exception>
    /// <returns>The resulting value.</returns>
    public static int GetMassPrecision(this IProcessingMethod processingMethod)
    {
      if (processingMethod == null)
        throw new ArgumentNullException("processingMethod");

      // A stored precision always overrides the value derived from the raw data; the stored double
      // is truncated to int.
      return processingMethod.MsSettings.MassPrecision.Value == null
          ? processingMethod.GetDefaultMassPrecision()
          : (int)processingMethod.MsSettings.MassPrecision.Value.Value;
    }

    /// <summary>
    /// Returns the value of mass resolution factor for TIC and XIC chromatograms
    /// </summary>
    /// <param name="processingMethod">Processing method</param>
    /// <exception cref="ArgumentNullException">Processing method is null exception</exception>
    /// <returns>Mass Precision</returns>
    public static int GetDefaultMassPrecision(this IProcessingMethod processingMethod)
    {
      if (processingMethod == null)
        throw new ArgumentNullException("processingMethod");

      // Prefers a raw item from an injection that uses this processing method; if none exists,
      // falls back to the first raw item anywhere in the sequence.
      IMSRawItem msRawItem = processingMethod.GetAssociatedMsRawItem(null);
      if (msRawItem == null)
      {
        ISequence seq = processingMethod.Sequence;
        if (seq != null && seq.Injections.Count > 0)
        {
          // this method is used e.g in quan context, where there are no msrawitems
          msRawItem = 
            // Get all injections with at least one MS RawItem
            seq.Injections.Where<IInjection>(item => item.MSRawItems.Count > 0)
              // Get the first MSRawItem of each injection
              .Select(item => item.MSRawItems[0])
              // Take the first MSRawItem found, because all the RawItems have the same FileHeader
              .FirstOrDefault();
        }
      }
      if (msRawItem != null)
      {
        string defaultFilter = msRawItem.GetDefaultFilter();
        // An empty default filter can come from a header with zero or several auto filters; in
        // that case the first auto filter is tried directly.
        if (string.IsNullOrEmpty(defaultFilter))
        {
          // try to get massprecision from fileheader
          try
          {
            var header = msRawItem.FileHeader;
            if (header.AutoFilters != null && header.AutoFilters.Count > 0)
            {
              defaultFilter = header.AutoFilters[0];
            }
          }
          catch (Common.DataAdapterException)
          {
            // ignore any native error on other types of raw files
          }
        }
        if (!string.IsNullOrEmpty(defaultFilter))
        {
          int massPrecision = GetMassPrecision(defaultFilter);
          // secure path: only for TF, not in CE yet
          if(msRawItem is IRawDataItem)
          {
            // The cache dictionary is not thread-safe, so every lookup and insert on it happens
            // under a lock on the dictionary itself.
            lock (s_FileHeaderInfoMap)
            {
              RawItemFileHeaderInfo info;
              // The cache is keyed by FileId and shared with GetDefaultFilter; this overwrites any
              // entry that GetDefaultFilter built earlier, so later calls for the same file return
              // this filter rather than the one read from the header.
              if (!s_FileHeaderInfoMap.TryGetValue(((IRawDataItem)msRawItem).FileId, out info))
              {

                info = new RawItemFileHeaderInfo();
                s_FileHeaderInfoMap.Add(((IRawDataItem)msRawItem).FileId, info);
              }
              info.MassPrecision = massPrecision;
              info.DefaultFilter = defaultFilter;
            }
          }
          return massPrecision;
        }
      }
      // Reached when no raw item is found or no filter text could be obtained; the factory default
      // precision is used.
      return MsFactorySettings.Default.MassPrecision;
    }

    /// <summary>
    /// Builds the cached header info for one raw item, starting from the factory default precision
    /// and an empty filter.
    /// </summary>
    private static RawItemFileHeaderInfo GetFileHeaderInfoCore(IMSRawItem msRawItem)
    {
      var info = new RawItemFileHeaderInfo { MassPrecision = MsFactorySettings.Default.MassPrecision, DefaultFilter = string.Empty };
      try
      {
        var header = msRawItem.FileHeader;
        if (header.AutoFilters != null)
        {
          // A default filter is taken only when the header has exactly one auto filter; with
          // several, the default filter stays empty even though mass precision is still looked up.
          if (header.AutoFilters.Count == 1)
          {
            info.DefaultFilter = header.AutoFilters[0];
          }
          // The first filter whose analyzer maps to a positive precision wins; if none does, the
          // factory default set above is kept.
          foreach (string filter in header.AutoFilters)
          {
            int massPrecision = GetMassPrecision(filter);
            if (massPrecision > 0)
            {
              info.MassPrecision = massPrecision;
              break;
            }
          }
        }
      }
      catch (Common.DataAdapterException)
      {
        // ignore any native error on other types raw files
      }
      return info;
    }

    /// <summary>
    /// Gets the value of mass resolution factor for TIC and XIC chromatograms.
    /// </summary>
    /// <param name="invariantFilter">An invariant filter.</param>
    /// <returns>The mass precision value; up to a machine's maximum mass accuracy but no more.</returns>
    public static int GetMassPrecision(this string invariantFilter)
    {
      // The filter text is parsed into a scan definition and inspected as tokens, so analyzer
      // names are matched as whole tokens, not substrings.
      var definition = BrimerelFisher.CommonCore.Data.Business.ScanDefinition.FromString(invariantFilter);

      int massPrecision = MsFactorySettings.Default.MassPrecision;
      string[] tokens = definition.ToTokens();
      // An empty token list or an unrecognized analyzer yields the factory default precision.
      if (tokens.Count() > 0)
      {
        MassAnalyzerType massAnalyzerType = GetMassAnalyzerType(tokens);
        if(massAnalyzerType != MassAnalyzerType.Unrecognized)
        {
          massPrecision = s_MsFactorySettings[massAnalyzerType].MassPrecision;
        }
      }
      return massPrecision;
    }

    /// <summary>
    /// Gets the product mass ranges of a filter: the ranges in its brackets ("[100.00-500.00]"), a single
    /// mass giving a range of zero width.
    /// </summary>
    /// <param name="invariantFilter">An invariant filter.</param>
    /// <param name="massRanges">The product mass ranges; empty when the filter has none.</param>
    /// <returns>True when the filter has product mass ranges.</returns>
    public static bool TryGetProductMassRanges(this string invariantFilter, out IEnumerable<IMsMassRange> massRanges)
    {
      var definition = BrimerelFisher.CommonCore.Data.Business.ScanDefinition.FromString(invariantFilter);
      massRanges = definition == null
        ? new List<IMsMassRange>()
        : definition.Ranges.Select(range => (IMsMassRange)new MsMassRange(range.Low, range.High)).ToList();
      return massRanges.Any();
    }

    /// <summary>
    /// Order matters: FTMS, ITMS and SECTOR are checked before the triple-quad markers, so a filter
    /// carrying both kinds of token is classed by the earlier match.
    /// </summary>
    private static MassAnalyzerType GetMassAnalyzerType(string[] tokens)
    {
      var massAnalyzerType = MassAnalyzerType.Unrecognized;
      if (tokens.Contains(@"FTMS", StringComparer.OrdinalIgnoreCase))
      {
        massAnalyzerType = MassAnalyzerType.FTMS;
      }
      else if (tokens.Contains(@"ITMS", StringComparer.OrdinalIgnoreCase))
      {
        massAnalyzerType = MassAnalyzerType.ITMS;
      }
      else if (tokens.Contains(@"SECTOR", StringComparer.OrdinalIgnoreCase))
      {
        massAnalyzerType = MassAnalyzerType.SECTOR;
      }
      else if (tokens.Contains("Q1MS", StringComparer.OrdinalIgnoreCase)
              || tokens.Contains("Q3MS", StringComparer.OrdinalIgnoreCase)
              || tokens.Contains("cng", StringComparer.OrdinalIgnoreCase)
              || tokens.Contains("cnl", StringComparer.OrdinalIgnoreCase)
              || tokens.Contains("pr", StringComparer.OrdinalIgnoreCase)
              || tokens.Contains("ms2", StringComparer.OrdinalIgnoreCase))
      {
        massAnalyzerType = MassAnalyzerType.TQMS;
      }
      // we are assuming, that the detector is SQMS in case there is no detector info available yet
      else if (tokens.Contains("ms", StringComparer.OrdinalIgnoreCase))
      {
        if (tokens.Contains("Full", StringComparer.OrdinalIgnoreCase)
           || tokens.Contains("SIM", StringComparer.OrdinalIgnoreCase))
        {
          massAnalyzerType = MassAnalyzerType.SQMS;
        }
      }
      return massAnalyzerType;
    }

    /// <summary>
    /// Holds the raw file header information
    /// </summary>
    private class RawItemFileHeaderInfo
    {
      public int MassPrecision { get; set; }
      public string DefaultFilter { get; set; }
    }
    /// <summary>
    /// Per-analyzer factory settings; the first argument is the mass precision read by
    /// GetMassPrecision. Unrecognized has no entry, so it must never be used as a key here.
    /// </summary>
    private static readonly Dictionary<MassAnalyzerType, MsFactorySettings> s_MsFactorySettings =
      new Dictionary<MassAnalyzerType, MsFactorySettings>
          {
            { MassAnalyzerType.FTMS, new MsFactorySettings(5, 10, MassToleranceUnit.PartPerMillion) },
            { MassAnalyzerType.ITMS, new MsFactorySettings(2, 0.5, MassToleranceUnit.Mass) },
            { MassAnalyzerType.TQMS, new MsFactorySettings(2, 0.5, MassToleranceUnit.Mass) },
            { MassAnalyzerType.SQMS, new MsFactorySettings(1, 1, MassToleranceUnit.Mass) },
            { MassAnalyzerType.SECTOR, new MsFactorySettings(4, 5, MassToleranceUnit.PartPerMillion) }
          };

    /// <summary>
    /// Represents the type of Mass Analyzer used by device to scan the spectra
    /// </summary>
    public enum MassAnalyzerType
    {
      /// <summary>
      /// FTMS mass analyzer type
      /// </summary>
      FTMS,
      /// <summary>
      /// ITMS mass analyzer type
      /// </summary>
      ITMS,
      /// <summary>
      /// TQMS mass analyzer type
      /// </summary>
      TQMS,
      /// <summary>
      /// SQMS mass analyzer type
      /// </summary>
      SQMS,
      /// <summary>
      /// Sector mass analyzer type
      /// </summary>
      SECTOR,
      /// <summary>
      /// Represents the inability of program to determine the mass analyzer type
      /// </summary>
      Unrecognized
    }

    /// <summary>
    /// Caches all raw file header information's
    /// </summary>
    private static Dictionary<string, RawItemFileHeaderInfo> s_FileHeaderInfoMap = 
      new Dictionary<string, RawItemFileHeaderInfo>();

    /// <summary>
    /// Returns the default filter
    /// </summary>
    /// <param name="msRawItem">Raw item</param>
    /// <exception cref="ArgumentNullException">Raw item is null</exception>
    /// <returns>Default Filter</returns>
    public static string GetDefaultFilter(this IMSRawItem msRawItem)
    {
      if (msRawItem == null)
        throw new ArgumentNullException("msRawItem");

      if (msRawItem is IRawDataItem)
      {
        lock (s_FileHeaderInfoMap)
        {
          // Header info is computed at most once per FileId; items of other types are not cached
          // and read the file header on every call.
          if (!s_FileHeaderInfoMap.ContainsKey(((IRawDataItem)msRawItem).FileId))
            s_FileHeaderInfoMap.Add(
                    ((IRawDataItem)msRawItem).FileId,
                    GetFileHeaderInfoCore(msRawItem));
          // The read stays under the lock, as another thread may be adding an entry meanwhile.
          return s_FileHeaderInfoMap[((IRawDataItem)msRawItem).FileId].DefaultFilter;
        }
      }
      return GetFileHeaderInfoCore(msRawItem).DefaultFilter;
    }

    /// <summary>
    /// This method returns the mass range covering the mass of interest +/- the tolerance values (double the tolerance)
    /// or the value of <paramref name="massRange"/> itself in case this has been activated in the <paramref name="massTolerance"/> settings.
    /// </summary>
    /// <param name="massTolerance">settings associated to search for "tolerant" masses</param>
    /// <param name="massRange">mass range to check for tolerance</param>
    /// <returns>tolerant mass range</returns>
    public static IMsMassRange GetTolerantMassRange(
      this IMassTolerance massTolerance, IMsMassRange massRange)
    {
      if (massTolerance == null)
      {
        throw new ArgumentNullException("massTolerance");
      }
      if (massRange == null)
      {
        throw new ArgumentNullException("massRange");
      }
      // A zero-width range is treated as a single mass and widened by the tolerance; any range
      // with width is returned unchanged, without tolerance.
      if (Math.Abs(massRange.High - massRange.Low) < Double.Epsilon)
      {
        return massTolerance.GetTolerantMassRange(massRange.Low);
      }
      else
      {
        return massRange;
      }
    }

    /// <summary>
    /// This method returns the mass range covering the mass of interest +/- the tolerance values (double the tolerance)
    /// or the value of <paramref name="mass"/> itself in case this has been activated in the <paramref name="massTolerance"/> settings.
    /// </summary>
    /// <param name="massTolerance">settings associated to search for "tolerant" masses</param>
    /// <param name="mass">mass of interest</param>
    /// <returns>tolerant mass range</returns>
    public static IMsMassRange GetTolerantMassRange(
      this IMassTolerance massTolerance, double mass)
    {
      if (massTolerance == null)
      {
        throw new ArgumentNullException("massTolerance");
      }

      double halfTolMass = massTolerance.GetToleranceMass(mass);

      // The window is mass +/- half-tolerance, clamped so the low end never goes below 0. Example:
      // 500 with 10 ppm gives 0.005, so 499.995 to 500.005.
      return new MsMassRange (Math.Max(mass - halfTolMass, 0), mass + halfTolMass);
    }

    /// <summary>
    /// Converts a <see cref="IMassTolerance"/> value (based on the unit saved in it)
    /// into a double number
    /// </summary>
    /// <param name="massTolerance">
    /// Mass tolerance value
    /// </param>
    /// <param name="mass">
    /// Origin mass value
    /// </param>
    /// <returns>
    /// absolute mass value of the tolerance
    ///  - always positive
    ///  - but note: the value is half the size of the tolerance window (as the margin is +/-)
    /// </returns>
    public static double GetToleranceMass(this IMassTolerance massTolerance, double mass)
    {
      if (massTolerance == null)
      {
        throw new ArgumentNullException("massTolerance");
      }
      // A disabled tolerance or a missing value gives 0, which makes the tolerant range collapse
      // to the mass itself.
      if (!massTolerance.IsEnabled || massTolerance.Tolerance == null || massTolerance.Tolerance.Value == null)
      {
        return 0.0;
      }
      return GetToleranceMass(mass, massTolerance.Tolerance.Value.Value, massTolerance.Unit);
    }
    /// <summary>
    /// Returns the half-width of the window in mass units; unknown units yield 0.
    /// </summary>
    public static double GetToleranceMass(double mass, double tolerance, MassToleranceUnit unit)
    {

      switch (unit)
      {
        case MassToleranceUnit.Mass:
          return tolerance;

        case MassToleranceUnit.MilliMassUnit: // mmu
          // Example: 5 mmu becomes 0.005.
          return tolerance / 1000;

        case MassToleranceUnit.PartPerMillion: // ppm
          // ppm scales with the mass. Example: 10 ppm at 1000 is 1000 * 10 / 1,000,000 = 0.01.
          return mass * tolerance / 1000000.0;
      }
      return 0.0;
    }

    #endregion Settings

    #region Normality unit and SieveParameters

    /// <summary>
    /// Looks the neutral key up in the specified resource manager that is associated with the specified resource key using the invariant culture.
    /// </summary>
    internal static string GetNeutralKey(this System.Resources.ResourceManager manager, string key)
    {
      var returnValue = string.Empty;
      // The lookup always uses the en-US culture and lowercases the result, so the key is the same
      // whatever the UI language; a missing resource gives an empty string.
      var value = manager.GetString(key, new System.Globalization.CultureInfo("en-US")); // Neutral culture-specific resource.
      if (!string.IsNullOrEmpty(value))
        returnValue = value.ToLower();

      return returnValue;
    }

    /// <summary>
    /// Get the normality unit.
    /// </summary>
    /// <param name="procMethod">The processing method</param>
    /// <returns>Returns the normality unit.</returns>
    public static Mivotor.Chromeleon.Common.DataTypes.StringValue GetNormalityUnit(this IProcessingMethod procMethod)
    {
      if (procMethod == null)
        throw new ArgumentNullException("procMethod");

      // Only the concrete ProcessingMethod type carries this data; other implementations get null.
      var method = procMethod as ProcessingMethod;
      if (method != null && method.Data.AdditionalData != null)
        return method.Data.AdditionalData.NormalityUnit;

      return null;
    }

    /// <summary>
    /// Get the Sieve parameters.
    /// </summary>
    /// <param name="procMethod">The processing method</param>
    /// <returns>Returns the sieve parameters.</returns>
    public static Brimerel.Chromeleon.SieveData.SieveParameters GetSieveParameters(this IProcessingMethod procMethod)
    {
      if (procMethod == null)
        throw new ArgumentNullException("procMethod");

      var method = procMethod as ProcessingMethod;
      // Other IProcessingMethod implementations return null.
      if (method != null)
        return method.SieveParameters;

      return null;
    }

    #endregion Normality unit and SieveParameters

    #region ToLocalizedString

    /// <summary>
    /// Converts the value of the specified <see cref="ComponentType"/> instance to its equivalent
    /// localized string representation.
    /// </summary>
    /// <param name="parameter">A <see cref="ComponentType"/> value.</param>
    /// <returns>A localized string representation of the specified <see cref="ComponentType"/>.</returns>
    public static string ToLocalizedString(this ComponentType parameter)
    {
      switch (parameter)
      {
        case ComponentType.Auto:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.Auto;
        case ComponentType.Rider:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.Rider;
        case ComponentType.Main:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.Main;
        case ComponentType.BaselineMain:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.BaselineMain;
        case ComponentType.MainBaseline:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.MainBaseline;
        case ComponentType.BaselineMainBaseline:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.BaselineMainBaseline;
        default:
          // Enum values without a resource fall back to their enum name rather than failing.
          return parameter.ToString();
      }
    }

    /// <summary>
    /// Converts the value of the specified <see cref="SpectrumDerivative"/> instance to its equivalent
    /// localized string representation.
    /// </summary>
    /// <param name="parameter">A <see cref="SpectrumDerivative"/> value.</param>
    /// <returns>A localized string representation of the specified <see cref="SpectrumDerivative"/>.</returns>
    public static string ToLocalizedString(this SpectrumDerivative parameter)
    {
      switch (parameter)
      {
        case SpectrumDerivative.None:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.None;
        case SpectrumDerivative.FirstDerivative:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.FirstDerivative;
        case SpectrumDerivative.SecondDerivative:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.SecondDerivative;
        default:
          return parameter.ToString();
      }
    }

    /// <summary>
    /// Converts the value of the specified <see cref="SpectraMatchCriterion"/> instance to its equivalent
    /// localized string representation.
    /// </summary>
    /// <param name="parameter">A <see cref="SpectraMatchCriterion"/> value.</param>
    /// <returns>A localized string representation of the specified <see cref="SpectraMatchCriterion"/>.</returns>
    public static string ToLocalizedString(this SpectraMatchCriterion parameter)
    {
      switch (parameter)
      {
        case SpectraMatchCriterion.LeastSquare:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.LeastSquare;
        case SpectraMatchCriterion.WeightedLeastSquare:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.WeightedLeastSquare;
        case SpectraMatchCriterion.Correlation:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.Correlation;
        default:
          return parameter.ToString();
      }
    }

    /// <summary>
    /// Converts the value of the specified <see cref="BackgroundSubtractionMode"/> instance to its equivalent
    /// localized string representation.
    /// </summary>
    /// <param name="parameter">A <see cref="BackgroundSubtractionMode"/> value.</param>
    /// <returns>A localized string representation of the specified <see cref="BackgroundSubtractionMode"/>.</returns>
    public static string ToLocalizedString(this BackgroundSubtractionMode parameter)
    {
      switch (parameter)
      {
        case BackgroundSubtractionMode.NoSubtraction:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.NoSubtraction;
        case BackgroundSubtractionMode.PeakDependantSubtraction:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.PeakDependantSubtraction;
        case BackgroundSubtractionMode.FixedSubtraction:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.FixedSubtraction;
        default:
          return parameter.ToString();
      }
    }

    /// <summary>
    /// Converts the value of the specified <see cref="BlankRunSubtractionMode"/> instance to its equivalent
    /// localized string representation.
    /// </summary>
    /// <param name="parameter">A <see cref="BlankRunSubtractionMode"/> value.</param>
    /// <returns>A localized string representation of the specified <see cref="BlankRunSubtractionMode"/>.</returns>
    public static string ToLocalizedString(this BlankRunSubtractionMode parameter)
    {
      switch (parameter)
      {
        case BlankRunSubtractionMode.NoBlankRunSubtraction:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.NoBlankRunSubtraction;
        case BlankRunSubtractionMode.SubtractRecentInjection:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.SubtractRecentInjection;
        case BlankRunSubtractionMode.SubtractFixedInjection:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.SubtractFixedInjection;
        default:
          return parameter.ToString();
      }
    }

    /// <summary>
    /// Converts the value of the specified <see cref="PeakWidthDetermination"/> instance to its equivalent
    /// localized string representation.
    /// </summary>
    /// <param name="parameter">A <see cref="PeakWidthDetermination"/> value.</param>
    /// <returns>A localized string representation of the specified <see cref="PeakWidthDetermination"/>.</returns>
    public static string ToLocalizedString(this PeakWidthDetermination parameter)
    {
      switch (parameter)
      {
        case PeakWidthDetermination.Default:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.Default;
        case PeakWidthDetermination.UnresolvedPeaksExtension:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.UnresolvedPeaksExtension;
        default:
          return parameter.ToString();
      }
    }

    /// <summary>
    /// Converts the value of the specified <see cref="RetentionTimeDetermination"/> instance to its equivalent
    /// localized string representation.
    /// </summary>
    /// <param name="parameter">A <see cref="RetentionTimeDetermination"/> value.</param>
    /// <returns>A localized string representation of the specified <see cref="RetentionTimeDetermination"/>.</returns>
    public static string ToLocalizedString(this RetentionTimeDetermination parameter)
    {
      switch (parameter)
      {
        case RetentionTimeDetermination.Absolute:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.Absolute;
        case RetentionTimeDetermination.Relative:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.Relative;
        default:
          return parameter.ToString();
      }
    }

    /// <summary>
    /// Converts the value of the specified <see cref="CurveFitting"/> instance to its equivalent
    /// localized string representation.
    /// </summary>
    /// <param name="parameter">A <see cref="CurveFitting"/> value.</param>
    /// <returns>A localized string representation of the specified <see cref="CurveFitting"/>.</returns>
    public static string ToLocalizedString(this CurveFitting parameter)
    {
      switch (parameter)
      {
        case CurveFitting.Normal:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.Normal;
        case CurveFitting.Inverted:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.Inverted;
        default:
          return parameter.ToString();
      }
    }

    /// <summary>
    /// Converts the value of the specified <see cref="CalibrationMode"/> instance to its equivalent
    /// localized string representation.
    /// </summary>
    /// <param name="parameter">A <see cref="CalibrationMode"/> value.</param>
    /// <returns>A localized string representation of the specified <see cref="CalibrationMode"/>.</returns>
    public static string ToLocalizedString(this CalibrationMode parameter)
    {
      switch (parameter)
      {
        case CalibrationMode.Fixed:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.Fixed;
        case CalibrationMode.Total:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.Total;
        case CalibrationMode.Group:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.Group;
        case CalibrationMode.Additional:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.Additional;
        case CalibrationMode.Bracket:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.Bracket;
        case CalibrationMode.StandardAddition:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.StandardAddition;
        default:
          return parameter.ToString();
      }
    }

    /// <summary>
    /// Converts the value of the specified <see cref="ReferenceInjectVolumeType"/> instance to its equivalent
    /// localized string representation.
    /// </summary>
    /// <param name="parameter">A <see cref="ReferenceInjectVolumeType"/> value.</param>
    /// <returns>A localized string representation of the specified <see cref="ReferenceInjectVolumeType"/>.</returns>
    public static string ToLocalizedString(this ReferenceInjectVolumeType parameter)
    {
      switch (parameter)
      {
        case ReferenceInjectVolumeType.UseFirstStandardVolume:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.UseFirstStandardVolume;
        case ReferenceInjectVolumeType.UseFixedVolume:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.UseFixedVolume;
        default:
          return parameter.ToString();
      }
    }

    /// <summary>
    /// Converts the value of the specified <see cref="DetectionParameterName"/> instance to its equivalent
    /// localized string representation.
    /// </summary>
    /// <param name="parameter">A <see cref="DetectionParameterName"/> value.</param>
    /// <returns>A localized string representation of the specified <see cref="DetectionParameterName"/>.</returns>
    public static string ToLocalizedString(this DetectionParameterName parameter)
    {
      switch (parameter)
      {
        case DetectionParameterName.MinimumArea:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.MinimumArea;
        case DetectionParameterName.MaximumAreaReject:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.MaximumAreaReject;
        case DetectionParameterName.MinimumHeight:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.MinimumHeight;
        case DetectionParameterName.MaximumHeightReject:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.MaximumHeightReject;
        case DetectionParameterName.MinimumWidth:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.MinimumWidth;
        case DetectionParameterName.MaximumWidth:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.MaximumWidth;
        case DetectionParameterName.RiderThreshold:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.RiderThreshold;
        case DetectionParameterName.MaximumRiderRatio:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.MaximumRiderRatio;
        case DetectionParameterName.RiderSkimming:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.RiderSkimming;
        case DetectionParameterName.PeakShoulderThreshold:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.PeakShoulderThreshold;
        case DetectionParameterName.FrontRidersToMainPeak:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.FrontRidersToMainPeak;
        case DetectionParameterName.DetectNegativePeaks:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.DetectNegativePeaks;
        case DetectionParameterName.LockBaseline:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.LockBaseline;
        case DetectionParameterName.BaselinePoint:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.BaselinePoint;
        case DetectionParameterName.ValleyToValley:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.ValleyToValley;
        case DetectionParameterName.InhibitIntegration:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.InhibitIntegration;
        case DetectionParameterName.Sensitivity:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.Sensitivity;
        case DetectionParameterName.PeakSlice:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.PeakSlice;
        case DetectionParameterName.FrontingSensitivityFactor:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.FrontingSensitivityFactor;
        case DetectionParameterName.TailingSensitivityFactor:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.TailingSensitivityFactor;
        case DetectionParameterName.PeakGroupStart:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.PeakGroupStart;
        case DetectionParameterName.PeakGroupEnd:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.PeakGroupEnd;
        case DetectionParameterName.VoidVolumeTreatment:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.VoidVolumeTreatment;
        default:
          return parameter.ToString();
      }
    }


    /// <summary>
    /// Converts the value of the specified <see cref="DetectionParameterName"/> instance to its equivalent
    /// localized string representation.
    /// </summary>
    /// <param name="parameter">A <see cref="DetectionParameterName"/> value.</param>
    /// <returns>A localized string representation of the specified <see cref="DetectionParameterName"/>.</returns>
    public static string ToShortenedLocalizedString(this DetectionParameterName parameter)
    {
      switch (parameter)
      {
        case DetectionParameterName.MinimumArea:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.MinimumArea_Short;
        case DetectionParameterName.MaximumAreaReject:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.MaximumAreaReject_Short;
        case DetectionParameterName.MinimumHeight:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.MinimumHeight_Short;
        case DetectionParameterName.MaximumHeightReject:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.MaximumHeightReject_Short;
        case DetectionParameterName.MinimumWidth:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.MinimumWidth_Short;
        case DetectionParameterName.MaximumWidth:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.MaximumWidth_Short;
        case DetectionParameterName.RiderThreshold:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.RiderThreshold_Short;
        case DetectionParameterName.MaximumRiderRatio:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.MaximumRiderRatio_Short;
        case DetectionParameterName.RiderSkimming:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.RiderSkimming_Short;
        case DetectionParameterName.PeakShoulderThreshold:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.PeakShoulderThreshold_Short;
        case DetectionParameterName.FrontRidersToMainPeak:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.FrontRidersToMainPeak_Short;
        case DetectionParameterName.DetectNegativePeaks:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.DetectNegativePeaks_Short;
        case DetectionParameterName.LockBaseline:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.LockBaseline_Short;
        case DetectionParameterName.BaselinePoint:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.BaselinePoint_Short;
        case DetectionParameterName.ValleyToValley:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.ValleyToValley_Short;
        case DetectionParameterName.InhibitIntegration:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.InhibitIntegration_Short;
        case DetectionParameterName.Sensitivity:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.Sensitivity_Short;
        case DetectionParameterName.PeakSlice:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.PeakSlice_Short;
        case DetectionParameterName.FrontingSensitivityFactor:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.FrontingSensitivityFactor_Short;
        case DetectionParameterName.TailingSensitivityFactor:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.TailingSensitivityFactor_Short;
        case DetectionParameterName.PeakGroupStart:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.PeakGroupStart_Short;
        case DetectionParameterName.PeakGroupEnd:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.PeakGroupEnd_Short;
        case DetectionParameterName.VoidVolumeTreatment:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.VoidVolumeTreatment_Short;
        default:
          return parameter.ToString();
      }
    }

    /// <summary>
    /// Converts the value of the specified <see cref="RiderSkimming"/> instance to its equivalent
    /// localized string representation.
    /// </summary>
    /// <param name="parameter">A <see cref="RiderSkimming"/> value.</param>
    /// <returns>A localized string representation of the specified <see cref="RiderSkimming"/>.</returns>
    public static string ToLocalizedString(this RiderSkimming parameter)
    {
      switch (parameter)
      {
        case RiderSkimming.TangentialAtLowerPeakEnd:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.TangentialAtLowerPeakEnd;
        case RiderSkimming.TangentialAtBothPeakEnds:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.TangentialAtBothPeakEnds;
        case RiderSkimming.Exponential:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.Exponential;
        default:
          return parameter.ToString();
      }
    }

    /// <summary>
    /// Converts the value of the specified <see cref="DetectionParameterOnOff"/> instance to its equivalent
    /// localized string representation.
    /// </summary>
    /// <param name="parameter">A <see cref="DetectionParameterOnOff"/> value.</param>
    /// <returns>A localized string representation of the specified <see cref="DetectionParameterOnOff"/>.</returns>
    public static string ToLocalizedString(this DetectionParameterOnOff parameter)
    {
      switch (parameter)
      {
        case DetectionParameterOnOff.Off:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.Off;
        case DetectionParameterOnOff.On:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.On;
        default:
          return parameter.ToString();
      }
    }

    /// <summary>
    /// Converts the value of the specified <see cref="DetectNegativePeaks"/> instance to its equivalent
    /// localized string representation.
    /// </summary>
    /// <param name="parameter">A <see cref="DetectNegativePeaks"/> value.</param>
    /// <returns>A localized string representation of the specified <see cref="DetectNegativePeaks"/>.</returns>
    public static string ToLocalizedString(this DetectNegativePeaks parameter)
    {
      switch (parameter)
      {
        case DetectNegativePeaks.Off:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.Off;
        case DetectNegativePeaks.On:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.On;
        case DetectNegativePeaks.OnDontLabel:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.OnDontLabel;
        default:
          return parameter.ToString();
      }
    }

    /// <summary>
    /// Converts the value of the specified <see cref="LockBaseline"/> instance to its equivalent
    /// localized string representation.
    /// </summary>
    /// <param name="parameter">A <see cref="LockBaseline"/> value.</param>
    /// <returns>A localized string representation of the specified <see cref="LockBaseline"/>.</returns>
    public static string ToLocalizedString(this LockBaseline parameter)
    {
      switch (parameter)
      {
        case LockBaseline.Off:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.Off;
        case LockBaseline.On:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.On;
        case LockBaseline.AtCurrentLevel:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.AtCurrentLevel;
        case LockBaseline.AtGlobalMinimum:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.AtGlobalMinimum;
        default:
          return parameter.ToString();
      }
    }

    /// <summary>
    /// Converts the value of the specified <see cref="DetectionParameterAutoFixed"/> instance to its equivalent
    /// localized string representation.
    /// </summary>
    /// <param name="parameter">A <see cref="DetectionParameterAutoFixed"/> value.</param>
    /// <returns>A localized string representation of the specified <see cref="DetectionParameterAutoFixed"/>.</returns>
    public static string ToLocalizedString(this DetectionParameterAutoFixed parameter)
    {
      switch (parameter)
      {
        case DetectionParameterAutoFixed.Auto:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.Auto;
        case DetectionParameterAutoFixed.Fixed:
          return Mivotor.Chromeleon.Data.Interfaces.Resources.Detection.Fixed;
        default:
          return parameter.ToString();
      }
    }

    #endregion ToLocalizedString
  }
}
