/*
 * Imports the chromatograms of a Cm6 sample into a Cm7 injection. ImportAllChromatograms goes
 * through the chromatogram and injection children of the sample directory and pairs a Cm7Context
 * with a Cm6Context for each. The Cm7Context holds the target import data, stored under the
 * injection's channel URI. The Cm6Context holds the chromatogram XML, which is loaded only when
 * the injection has a processing method, and the delay time read from it. When XML is present,
 * Import maps manual assignments, peaks, baselines, noise and delay time, and every time read from
 * the XML is shifted left by the delay time. All results gather in one InjectionImportData, which
 * is committed once after the loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;
using CM6SDKLib;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Logging;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.RawData;
using BrimerelFisher.CommonCore.Data;
using BrimerelFisher.CommonCore.PeakDetect;
using Brimerel.ImportFramework.BaseImportFramework;
using Brimerel.ImportFramework.ResultsObjectModel;
using log4net;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.ImportedResults
{
  /// <summary>
  /// The class has no instance fields, so one instance can run any number of imports; everything
  /// below works on the two per-chromatogram contexts passed to it.
  /// </summary>
  class Chromeleon6ChromatogramImporter : IImportCm6Chromatograms
  {
    /// <summary>
    /// Handed to the Cm6PerformanceTimer that wraps ImportAllChromatograms.
    /// </summary>
    static readonly ILog s_PerformanceLog = LogManager.GetLogger(LogNames.PerformanceName(typeof(Chromeleon6ChromatogramImporter)));

    /// <summary>
    /// Key under which AddCm6DelayTime stores the delay time in the Raw category. It is public so
    /// other code can look the value up under the same key.
    /// </summary>
    public const string CM6_DELAY_TIME = "cm6DelayTime";

    #region Context Helper Classes

    #region Cm7 Context

    /// <summary>
    /// Target-side state for one chromatogram. LoadManuallyAssignedPeakList fills
    /// ManualComponentAssignments and peak creation reads it later, so that order has to hold.
    /// Rider baselines are collected here so that equal ones are shared between peaks.
    /// </summary>
    class Cm7Context
    {
      readonly ChromatogramImportData m_ImportedData;
      readonly List<RiderBaseline> m_KnownRiderBaselines;
      readonly List<ManualComponentAssignment> m_ManualComponentAssignments;
      public Cm7Context(IInjection injection, string channelName)
      {
        if (injection == null) throw new ArgumentNullException("injection");
        // Two levels below the injection folder, for example channel "A" gives
        // <injection>/A.channel/A.chm.
        Uri cm7ChromatogramUri = GetCm7ChromatogramUri(injection, channelName);
        m_ImportedData = new ChromatogramImportData(cm7ChromatogramUri);
        m_KnownRiderBaselines = new List<RiderBaseline>();
        m_ManualComponentAssignments = new List<ManualComponentAssignment>();
      }

      static Uri GetCm7ChromatogramUri(IInjection injection, string channelName)
      {
        Uri folderUri = injection.Url;
        Uri channelUri = folderUri.CreateChildUri(GetNameWithExtensions(channelName, "channel"));
        Uri cm7ChromatogramUri = channelUri.CreateChildUri(GetNameWithExtensions(channelName, "chm"));
        return cm7ChromatogramUri;
      }

      static string GetNameWithExtensions(string name, string extension)
      {
        return string.Format("{0}.{1}", name, extension);
      }

      public ChromatogramImportData ImportedData
      {
        get
        {
          return m_ImportedData;
        }
      }

      public IList<ManualComponentAssignment> ManualComponentAssignments
      {
        get
        {
          return m_ManualComponentAssignments;
        }
      }

      /// <summary>
      /// Returns the first registered baseline that equals riderBaseline, so peaks that describe
      /// the same rider baseline end up sharing one object. A new baseline is registered and
      /// returned as given. Null passes through and is not registered. The search is linear over
      /// all known baselines.
      /// </summary>
      public RiderBaseline GetOrRegisterKnownRiderBaseline(RiderBaseline riderBaseline)
      {
        if (riderBaseline != null)
        {
          foreach (RiderBaseline knownRiderBaseline in m_KnownRiderBaselines)
          {
            if (Equals(knownRiderBaseline, riderBaseline))
            {
              return knownRiderBaseline;
            }
          }
          m_KnownRiderBaselines.Add(riderBaseline);
        }
        return riderBaseline;
      }

      /// <summary>
      /// Two baselines match when their type is the same and both start and end points agree within
      /// 1e-12. The call in GetOrRegisterKnownRiderBaseline binds to this static overload, not
      /// object.Equals, because its parameter types match more closely.
      /// </summary>
      static bool Equals(RiderBaseline current, RiderBaseline other)
      {
        return current.BaselineType == other.BaselineType
               && current.StartPoint.EpsilonEquals(other.StartPoint, 1e-12)
               && current.EndPoint.EpsilonEquals(other.EndPoint, 1e-12);
      }
    }

    #endregion

    #region Cm6 Context

    /// <summary>
    /// Source-side state for one Cm6 chromatogram: its parsed XML (which may be null), its delay
    /// time, and a lazily built map from peak GUIDs to Cm7 component names.
    /// </summary>
    class Cm6Context
    {
      /// <summary>
      /// Left null until GetCm7ComponentName first needs it, which is why it is not readonly.
      /// </summary>
      Dictionary<string, string> m_PeakGuidToCm7ComponentName;
      readonly XmlDocument m_XmlDocument;
      readonly double m_DelayTime;
      readonly CmSample m_Cm6Sample;
      readonly CmObjLocation m_Cm6ChmLocation;
      readonly IDataItem m_Scope;



      public Cm6Context(IDataItem scope, CmSample cm6Sample, CmObjLocation cm6ChmLocation, bool processingMethodNotSet)
      {
        m_Scope = scope;
        m_Cm6Sample = cm6Sample;
        m_Cm6ChmLocation = cm6ChmLocation;
        // Without a processing method the XML is never loaded. XmlDocument then stays null and
        // ImportAllChromatograms skips Import for this chromatogram.
        if (!processingMethodNotSet)
        {
          try
          {
            var cm6Chromatogram = cm6ChmLocation.Chromatogram();
            if (cm6Chromatogram != null)
            {
              m_XmlDocument = new XmlDocument();
              m_XmlDocument.LoadXml(cm6Chromatogram.Data());
              cm6Chromatogram.SafeReleaseComObject();
            }
          }
          catch (COMException ex)
          {
            // A COM failure is logged only at Info level. XmlDocument stays null, so the
            // chromatogram is still added, just without peaks or baselines.
            ImportLog.Write(new LogEntry(ImportIssue.DataAccessFailed, Severity.Info)
            {
              Location = cm6ChmLocation.Name,
              Message = Resources.CM6_ERR_CantAccessCm6Chromatogram,
              Exception = ex
            });
          }
        }
        // This must come after the XML is loaded, because GetChromatogramAttribute reads the
        // XmlDocument through this context. A missing or unparsable DelayTime attribute gives 0.0;
        // for example DelayTime="0.25" gives 0.25.
        m_DelayTime = Chromeleon6ChromatogramImporter.GetChromatogramAttribute(this, "DelayTime") ?? 0.0;
      }

      public XmlDocument XmlDocument
      {
        get
        {
          return m_XmlDocument;
        }
      }

      public double DelayTime
      {
        get
        {
          return m_DelayTime;
        }
      }

      /// <summary>
      /// An empty or null GUID returns null without logging. A GUID that is not in the processing
      /// method's peak table logs a warning and also returns null; callers treat both results as
      /// "no name".
      /// </summary>
      internal string GetCm7ComponentName(string guid)
      {
        if (string.IsNullOrEmpty(guid))
        {
          return null;
        }

        if (m_PeakGuidToCm7ComponentName == null)
        {
          // The map is fetched from BulkCacheScope.CurrentScope under a key built from the scope
          // and the sample's Method. The factory reads the peak table of the associated processing
          // method.
          m_PeakGuidToCm7ComponentName = BulkCacheScope.CurrentScope.GetOrCreateNonComObject(m_Scope, Tuple.Create("CreatePeakGuidToPeakName", m_Cm6Sample.Method), () => CreatePeakGuidToCm7ComponentName(m_Cm6Sample.GetObjLocationOfAssociatedProcessingMethod()));
        }

        string cm7ComponentName;
        if (!m_PeakGuidToCm7ComponentName.TryGetValue(guid, out cm7ComponentName))
        {
          ImportLog.Write(new LogEntry(ImportIssue.ValueFromMethodEvaluationLost, Severity.Warning)
          {
            Location = m_Cm6ChmLocation.Name,
            Details = string.Format(Resources.CM6_ERR_Details_MissingManuallyAssignedComponent, guid)
          });
        }
        return cm7ComponentName;
      }

      /// <summary>
      /// Reads every row of the quantification peak table and maps each PeakGUID to the name from
      /// MappingHelper.GetCm7PeakIdentificationName. If two rows share a GUID, the later row
      /// overwrites the earlier one. Each COM row is released inside the loop, and the table and
      /// file are released after it.
      /// </summary>
      static Dictionary<string, string> CreatePeakGuidToCm7ComponentName(CmObjLocation qntObjLocation)
      {
        CmQntFile qntFile = qntObjLocation.QntFile();
        CmPeakTable peakTable = qntFile.PeakTable;

        int numberOfRows = peakTable.NRows;
        var peakGuidToPeakName = new Dictionary<string, string>(numberOfRows);
        for (int i = 0; i < numberOfRows; i++)
        {
          CmPeakTabRow peakRow = peakTable.Row[i];
          peakGuidToPeakName[peakRow.PeakGUID] =
            MappingHelper.GetCm7PeakIdentificationName(peakRow.PeakName);
          peakRow.SafeReleaseComObject();
        }

        peakTable.SafeReleaseComObject();
        qntFile.SafeReleaseComObject();

        return peakGuidToPeakName;
      }

      public double? EvaluateNumericPeakFormula(string formula, int peakNumber)
      {
        // peakNumber is zero-based in this class, while Result is passed peakNumber + 1: index 0
        // asks for peak 1. Any result that is not a double, null included, becomes null.
        object result = m_Cm6ChmLocation.Result(formula, peakNumber + 1);
        return result is double ? (double?)result : null;
      }
    }

    #endregion

    #endregion

    #region IImportCm6Chromatograms Members

    /// <summary>
    /// Both arguments must be non-null. Each chromatogram gets fresh contexts, and nothing is
    /// committed until every chromatogram has been read.
    /// </summary>
    public void ImportAllChromatograms(IInjection cm7Injection, CmSample cm6Sample)
    {
      if (cm7Injection == null)
      {
        throw new ArgumentNullException("cm7Injection");
      }
      if (cm6Sample == null)
      {
        throw new ArgumentNullException("cm6Sample");
      }

      using (var timer = new Cm6PerformanceTimer("ImportAllChromatograms", cm7Injection, s_PerformanceLog))
      {
        // Worked out once and passed to every Cm6Context; it decides whether any chromatogram XML
        // is loaded at all.
        bool processingMethodNotSet = (cm7Injection.ProcessingMethod == null);
        var manager = new InjectionImportData(cm7Injection);
        foreach (var tuple in EnumerateCm6Chromatograms(cm6Sample))
        {
          string channelName = tuple.Item1;
          CmObjLocation cm6ChromatogramLocation = tuple.Item2;

          var cm7Context = new Cm7Context(cm7Injection, channelName);
          // The injection's Parent is the scope under which the peak-GUID map is cached.
          var cm6Context = new Cm6Context(cm7Injection.Parent, cm6Sample, cm6ChromatogramLocation, processingMethodNotSet);
          if (cm6Context.XmlDocument != null)
          {
            var cm7ImportData = Import(cm7Context, cm6Context);
            manager.AddChromatogramData(cm7ImportData);
          }
          else
          {
            manager.AddChromatogramData(cm7Context.ImportedData);
          }
        }

        // With a sequence, the whole sequence is committed. DisplayingImportedResults is saved
        // before Commit and written back after it, so the commit cannot leave that flag changed.
        // Without a sequence, only the injection is committed.
        var sequence = (Sequence) cm7Injection.Sequence;
        if (sequence != null)
        {
          bool displayingImportedResults = sequence.Data.ExtensibleSequenceData.DisplayingImportedResults;
          manager.Commit();
          sequence.Data.ExtensibleSequenceData.DisplayingImportedResults = displayingImportedResults;
        }
        else
        {
          manager.CommitInjection();
        }
      }
    }

    /// <summary>
    /// Builds the full list first, so every Cm6 chromatogram lookup happens before any import
    /// starts. Each child's Channel is used twice: as the Cm7 channel name and as the key for
    /// fetching the Cm6 chromatogram.
    /// </summary>
    static IEnumerable<Tuple<string, CmObjLocation>> EnumerateCm6Chromatograms(CmSample cm6Sample)
    {
      var result = new List<Tuple<string, CmObjLocation>>();
      
      var cm6Chromatograms = CmObjLocationDto.GetChildrenOf(cm6Sample.Directory)
                                             .Where(obj => obj.Type == CmDirType.DirTypeChromatogram || obj.Type == CmDirType.DirTypeInjection);
      
      foreach (CmObjLocationDto cm6Dto in cm6Chromatograms)
      {
        result.Add(Tuple.Create(cm6Dto.Channel, cm6Sample.Chromatogram(cm6Dto.Channel)));
      }

      return result;
    }

    #endregion


    /// <summary>
    /// LoadManuallyAssignedPeakList must run before AddPeaks, because each peak is matched against
    /// the assignments it loads. The same ImportedData object is committed without validation and
    /// then returned to the caller, which adds it to the injection manager.
    /// </summary>
    static ChromatogramImportData Import(Cm7Context cm7, Cm6Context cm6)
    {
      LoadManuallyAssignedPeakList(cm7, cm6);
      AddPeaks(cm7, cm6);
      AddBaselines(cm7, cm6);

      AddCm6AutoNoise(cm7, cm6);
      AddCm6DelayTime(cm7, cm6);

      cm7.ImportedData.CommitWithoutValidation();
      return cm7.ImportedData;
    }

    /// <summary>
    /// The noise value is stored only when the root element carries an AutoNoise attribute that
    /// parses as a number.
    /// </summary>
    static void AddCm6AutoNoise(Cm7Context cm7, Cm6Context cm6)
    {
      double? autoNoise = GetChromatogramAttribute(cm6, "AutoNoise");
      if (autoNoise != null)
        cm7.ImportedData.Add(ImportCategory.Raw, "cm6Noise", autoNoise.Value);
    }

    /// <summary>
    /// Always stored, even when the delay time is 0.0 because the attribute was missing.
    /// </summary>
    static void AddCm6DelayTime(Cm7Context cm7, Cm6Context cm6)
    {
      cm7.ImportedData.Add(ImportCategory.Raw, CM6_DELAY_TIME, cm6.DelayTime);
    }

    /// <summary>
    /// Reads a numeric attribute from the root element named Chromatogram, using invariant culture
    /// and NumberStyles.Float, so "1.5E-3" gives 0.0015. It returns null when there is no XML, no
    /// such root element, no such attribute, or text that does not parse.
    /// </summary>
    static double? GetChromatogramAttribute(Cm6Context cm6, string attributeName)
    {
      if (cm6.XmlDocument != null)
      {
        XmlNode chromatogramNode = cm6.XmlDocument.SelectSingleNode("Chromatogram");
        if (chromatogramNode != null)
        {
          XmlAttributeCollection attributes = chromatogramNode.Attributes;
          if (attributes != null)
          {
            XmlAttribute delayTimeAttribute = attributes[attributeName];
            double delayTime;
            if (delayTimeAttribute != null && double.TryParse(delayTimeAttribute.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out delayTime))
            {
              return delayTime;
            }
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Adds one assignment per ManuallyAssignedPeakList/Peak element. The component name comes from
    /// the PeakName attribute if that is non-empty. Otherwise it comes from the first IdList GUID,
    /// resolved through the processing method's peak table. When no name is found, an empty string
    /// is stored, so the assignment still exists.
    /// </summary>
    static void LoadManuallyAssignedPeakList(Cm7Context cm7, Cm6Context cm6)
    {
      XmlNodeList peakNodes = cm6.XmlDocument.SelectNodes("Chromatogram/ManuallyAssignedPeakList/Peak");
      IList<ManualComponentAssignment> assignments = cm7.ManualComponentAssignments;

      foreach (XmlElement peakNode in peakNodes)
      {
        // Kept in raw XML time, not shifted by the delay time. Peak matching therefore adds the
        // delay back to the apex time. A missing attribute gives NaN, and NaN never matches in
        // FindByRetentionTime.
        double retentionTime = GetDouble(peakNode, "RetentionTime");
        XmlNode peakNameAttribute = peakNode.SelectSingleNode("@PeakName");
        string componentName = peakNameAttribute != null ? peakNameAttribute.InnerText : null;
        if (string.IsNullOrEmpty(componentName))
        {
          XmlNode idListNodeText = peakNode.SelectSingleNode("IdList/Item/text()[1]");
          if (idListNodeText != null)
          {
            // Only the first component assigned to the peak is used.
            componentName = cm6.GetCm7ComponentName(idListNodeText.Value);
            if (string.IsNullOrEmpty(componentName))
            {
              ImportLog.Write(new LogEntry(ImportIssue.DataLossImpossible, Severity.Warning)
              {
                Message = string.Format(CultureInfo.CurrentCulture, Resources.CM6_ERR_ComponentMissingForManualAssignment, retentionTime)
              });
            }
          }
        }

        assignments.Add(new ManualComponentAssignment(retentionTime, componentName ?? string.Empty));
      }
    }

    /// <summary>
    /// Each Baseline child must carry Time and Value attributes, and every point is shifted by the
    /// delay time. A point whose X equals the previously kept X under Accuracy.EpsilonEquals is
    /// dropped, so X values 1.0, 1.0, 2.0 keep the first 1.0 and the 2.0. A baseline left with
    /// fewer than two points is not added.
    /// </summary>
    static void AddBaselines(Cm7Context cm7, Cm6Context cm6)
    {
      XmlNodeList baselineNodes = cm6.XmlDocument.SelectNodes("Chromatogram/BaselineList/Baseline");
      foreach (XmlNode baselineNode in baselineNodes)
      {
        XmlNodeList pointNodes = baselineNode.ChildNodes;
        var dataPoints = new DataPointList(pointNodes.Count);
        // Starts at negative infinity, which no finite X equals, so the first point is always
        // compared against something it cannot match.
        double lastX = double.NegativeInfinity;
        foreach (XmlNode pointNode in pointNodes)
        {
          DataPoint dataPoint = GetDataPoint(pointNode, cm6.DelayTime);
          if (!Accuracy.EpsilonEquals(lastX, dataPoint.X))
          {
            dataPoints.Add(dataPoint);
            lastX = dataPoint.X;
          }
        }
        if (dataPoints.Count >= 2)
        {
          cm7.ImportedData.AddBaseline(dataPoints);
        }
      }
    }

    /// <summary>
    /// peakNumber goes up for every Peak element, so it always equals the element's position in the
    /// list. That position is the index EvaluateNumericPeakFormula turns into a one-based peak
    /// number.
    /// </summary>
    static void AddPeaks(Cm7Context cm7, Cm6Context cm6)
    {
      XmlNodeList peakNodes = cm6.XmlDocument.SelectNodes("Chromatogram/PeakList/Peak");
      var peaks = new List<ImportedPeakDescription>(peakNodes.Count);
      int peakNumber = 0;
      foreach (XmlElement peakNode in peakNodes)
      {
        ImportedPeakDescription peakDescription = TryCreateImportedPeakDescriptionFromCm6Xml(peakNode, cm7, cm6, peakNumber);
        if (peakDescription != null)
        {
          peaks.Add(peakDescription);
        }
        peakNumber++;
      }
      cm7.ImportedData.AddPeaks(peaks);
    }

    /// <summary>
    /// Start, End and Max are required: if one is missing, GetDataPoint logs an error and throws.
    /// The percent-height points and tangent points are optional and stay null when absent. Area,
    /// height and tangent slopes become NaN when missing or unparsable.
    /// </summary>
    static ImportedPeakDescription TryCreateImportedPeakDescriptionFromCm6Xml(XmlElement peakNode, Cm7Context cm7, Cm6Context cm6, int peakNumber)
    {
      DataPoint startPoint = GetDataPoint(peakNode, "Start", cm6.DelayTime);
      DataPoint endPoint = GetDataPoint(peakNode, "End", cm6.DelayTime);
      var resultPeak = new ImportedPeakDescription(startPoint, endPoint)
      {
        TotalArea = GetDouble(peakNode, "Area"),
        TotalHeight = GetDouble(peakNode, "Height"),
        ApexPoint = GetDataPoint(peakNode, "Max", cm6.DelayTime),
        Left5PercentPoint = TryGetDataPoint(peakNode, "Left5percent", cm6.DelayTime),
        Right5PercentPoint = TryGetDataPoint(peakNode, "Right5percent", cm6.DelayTime),
        Left10PercentPoint = TryGetDataPoint(peakNode, "Left10percent", cm6.DelayTime),
        Right10PercentPoint = TryGetDataPoint(peakNode, "Right10percent", cm6.DelayTime),
        Left50PercentPoint = TryGetDataPoint(peakNode, "Left50percent", cm6.DelayTime),
        Right50PercentPoint = TryGetDataPoint(peakNode, "Right50percent", cm6.DelayTime),
        LeftTangentSlope = GetDouble(peakNode, "LeftTangentSlope"),
        RightTangentSlope = GetDouble(peakNode, "RightTangentSlope"),
        LeftTangent = TryGetDataPoint(peakNode, "LeftTangent", cm6.DelayTime),
        RightTangent = TryGetDataPoint(peakNode, "RightTangent", cm6.DelayTime),
      };


      // Integration start and end are read only when the ANFisINTEG and ENDisINTEG bits are set.
      // Those bits are not carried into the Cm7 peak type.
      Cm6PeakTypes cm6PeakType = GetPeakType(peakNode);
      if ((cm6PeakType & Cm6PeakTypes.ANFisINTEG) == Cm6PeakTypes.ANFisINTEG)
      {
        resultPeak.StartIntegration = TryGetDataPoint(peakNode, "StartIntegration", cm6.DelayTime);
      }
      if ((cm6PeakType & Cm6PeakTypes.ENDisINTEG) == Cm6PeakTypes.ENDisINTEG)
      {
        resultPeak.EndIntegration = TryGetDataPoint(peakNode, "EndIntegration", cm6.DelayTime);
      }

      var cm6RiderDescription = GetRiderBaselineDescription(peakNode, cm6.DelayTime);
      // A null description stays null. Otherwise an equal baseline already used by an earlier peak
      // of this chromatogram is reused.
      resultPeak.RiderBaseline = cm7.GetOrRegisterKnownRiderBaseline(cm6RiderDescription);

      resultPeak.Type = PeakTypeFromChromeleon6PeakType(cm6PeakType);

      // ApexPoint.X has already been shifted by the delay time, so the delay is added back to
      // compare it with the unshifted manual retention times. For example, Max Time 5.30 with
      // delay 0.30 gives X 5.00, which is looked up as 5.30.
      ManualComponentAssignment matchingAssignement = FindByRetentionTime(cm7.ManualComponentAssignments, resultPeak.ApexPoint.X + cm6.DelayTime);
      string peakGuid = GetComponentGuidAsString(peakNode);
      resultPeak.Add(ImportCategory.Metadata, "cm6_peak_list_guid", peakGuid);

      // A peak with no IdList GUID passes -1, which turns off the formula fallback in
      // MapRetentionWindow.
      MapRetentionWindow(cm6, peakNode, resultPeak, string.IsNullOrEmpty(peakGuid) ? -1 : peakNumber);
      if (matchingAssignement == null)
      {
        // Without a manual assignment, the text of the first NameList child becomes the peak name;
        // later names are ignored.
        string cm7Name = GetComponentNames(peakNode.SelectSingleNode("NameList")).FirstOrDefault();
        if (cm7Name != null)
        {
          resultPeak.PeakName = cm7Name;
        }
      }
      else
      {
        // The assignment's reference time is shifted by the delay so it uses the same time base as
        // the peak's coordinates.
        resultPeak.ManuallyAssignComponent(matchingAssignement.ArbitraryName, matchingAssignement.ReferenceTime - cm6.DelayTime);
      }
      return resultPeak;
    }

    /// <summary>
    /// Reads the Type attribute, which has to be present. Text that does not parse as an int leaves
    /// TryParse's out value at 0, so the peak gets no flags. Bit 31 can only arrive as a negative
    /// int such as "-2147483648".
    /// </summary>
    static Cm6PeakTypes GetPeakType(XmlElement peakNode)
    {
      string peakTypeString = peakNode.Attributes["Type"].InnerText;
      int peakTypeInt;
      int.TryParse(peakTypeString, out peakTypeInt);
      var cm6PeakType = (Cm6PeakTypes) peakTypeInt;
      return cm6PeakType;
    }

    /// <summary>
    /// Uses the XML IdentificationTime and IdentificationWindow when both parse. Otherwise, for
    /// peakNumber 0 or more, it evaluates the expected retention time and the retention window as
    /// peak formulas. In either path both values must be present, or no metadata is added.
    /// </summary>
    static void MapRetentionWindow(Cm6Context cm6, XmlElement peakNode, ImportedPeakDescription resultPeak, int peakNumber)
    {
      double retentionTime = GetDouble(peakNode, "IdentificationTime");
      if (!double.IsNaN(retentionTime))
      {
        double retentionWindow = GetDouble(peakNode, "IdentificationWindow");
        if (!double.IsNaN(retentionWindow))
        {
          AddRetentionTimeWindow(resultPeak, retentionTime, retentionWindow);
          return;
        }
      }
      if (peakNumber >= 0)
      {
        double? calculatedRetentionTime = cm6.EvaluateNumericPeakFormula("peak.retention_time(\"expected\")", peakNumber);
        if (calculatedRetentionTime != null)
        {
          double? calculatedRetentionWindow = cm6.EvaluateNumericPeakFormula("peak.retention_window", peakNumber);
          if (calculatedRetentionWindow != null)
          {
            AddRetentionTimeWindow(resultPeak, calculatedRetentionTime.Value, calculatedRetentionWindow.Value);
          }
        }
      }
    }

    /// <summary>
    /// Both values go into the Metadata category, next to the cm6_peak_list_guid entry that
    /// TryCreateImportedPeakDescriptionFromCm6Xml adds.
    /// </summary>
    static void AddRetentionTimeWindow(ImportedPeakDescription resultPeak, double retentionTime, double retentionWindow)
    {
      resultPeak.Add(ImportCategory.Metadata, "cm6_peak_identification_time", retentionTime);
      resultPeak.Add(ImportCategory.Metadata, "cm6_peak_identification_window", retentionWindow);
    }

    /// <summary>
    /// Returns the first assignment whose reference time lies within 1e-7 of retentionTime. If
    /// several fall in that range, the earliest one added wins. A NaN time on either side never
    /// matches.
    /// </summary>
    static ManualComponentAssignment FindByRetentionTime(IEnumerable<ManualComponentAssignment> manualComponentAssignments, double retentionTime)
    {
      return manualComponentAssignments.FirstOrDefault(a => Math.Abs(a.ReferenceTime - retentionTime) < 0.0000001);
    }

    /// <summary>
    /// Joins the text of every IdList item with commas, so items "a" and "b" give "a,b" and no
    /// items give an empty string. Only the first item takes part in manual name lookup.
    /// </summary>
    static string GetComponentGuidAsString(XmlNode peakNode)
    {
      XmlNodeList componentNodes = peakNode.SelectNodes("IdList/Item/text()");
      if (componentNodes == null)
      {
        return string.Empty;
      }
      return string.Join(",", componentNodes.OfType<XmlNode>().Select(node => node.Value));
    }

    /// <summary>
    /// Evaluated lazily. The only caller reads just the first element, so later children are never
    /// visited.
    /// </summary>
    static IEnumerable<string> GetComponentNames(XmlNode nodeNameList)
    {
      return nodeNameList.ChildNodes.OfType<XmlNode>().Where(item => item != null).Select(item => item.InnerText);
    }

    /// <summary>
    /// Logs an error and throws Chromeleon6MappingException when the named sub-element is missing.
    /// Nothing in this class catches it, so it leaves ImportAllChromatograms before any commit, and
    /// no chromatogram of the injection is stored.
    /// </summary>
    static DataPoint GetDataPoint(XmlNode node, string subNodeName, double delayTime)
    {
      DataPoint? point = TryGetDataPoint(node, subNodeName, delayTime);
      if (point == null)
      {
        var mappingEx = new Chromeleon6MappingException(Resources.ErrorInvalidChromeleon6Xml);
        ImportLog.Write(new LogEntry(ImportIssue.DataLossImpossible, Severity.Error)
        {
          Message = Resources.CM6_ERR_InvalidChromatogramData,
          Details = string.Format(Resources.CM6_ERR_Details_DataPointExpected_2, node.Name, subNodeName),
          Exception = mappingEx
        });
        throw mappingEx;
      }
      return point.Value;
    }

    /// <summary>
    /// A missing sub-element returns null rather than throwing, which is how the optional peak
    /// points are read.
    /// </summary>
    static DataPoint? TryGetDataPoint(XmlNode node, string subNodeName, double delayTime)
    {
      XmlNode subNode = node.SelectSingleNode(subNodeName);
      return subNode != null ? TryGetDataPoint(subNode, delayTime) : null;
    }

    /// <summary>
    /// Same as the overload above, but for a point stored directly on node, as in baseline
    /// children.
    /// </summary>
    static DataPoint GetDataPoint(XmlNode node, double delayTime)
    {
      DataPoint? point = TryGetDataPoint(node, delayTime);
      if (point == null)
      {
        var mappingEx = new Chromeleon6MappingException(Resources.ErrorInvalidChromeleon6Xml);
        ImportLog.Write(new LogEntry(ImportIssue.DataLossImpossible, Severity.Error)
        {
          Message = Resources.CM6_ERR_InvalidChromatogramData,
          Details = string.Format(Resources.CM6_ERR_Details_DataPointExpected_1, node.Name),
          Exception = mappingEx
        });
        throw mappingEx;
      }
      return point.Value;
    }

    /// <summary>
    /// X is shifted left by the delay time while Y is kept: Time 3.2, Value 7 with delay 0.2 gives
    /// (3.0, 7). Null comes back only when the text itself parses to NaN, because a missing or
    /// malformed attribute already throws in GetDoubleAttribute.
    /// </summary>
    static DataPoint? TryGetDataPoint(XmlNode node, double delayTime)
    {
      XmlAttributeCollection attributes = node.Attributes;
      double x = GetDoubleAttribute(attributes, "Time");
      double y = GetDoubleAttribute(attributes, "Value");
      return double.IsNaN(x) || double.IsNaN(y)
               ? null
               : new DataPoint(x - delayTime, y);
    }

    /// <summary>
    /// Lenient reader: a missing attribute or text that does not parse gives NaN, and callers treat
    /// NaN as "absent".
    /// </summary>
    static double GetDouble(XmlElement element, string attributeName)
    {
      XmlAttribute attribute = element.Attributes[attributeName];
      double value;
      if (attribute != null && Double.TryParse(attribute.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
      {
        return value;
      }
      return double.NaN;
    }

    /// <summary>
    /// Strict reader: double.Parse throws on malformed text, and a missing attribute ends in an
    /// exception instead of NaN.
    /// </summary>
    static double GetDoubleAttribute(XmlAttributeCollection attributes, string name)
    {
      XmlAttribute attribute = attributes[name];
      return double.Parse(attribute.Value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Returns null when there is no RiderBaselineDescription. If there is one, its Start and End
    /// are required. When both slopes are missing, or the two slopes are equal under
    /// Accuracy.EpsilonEquals, a straight baseline is created; otherwise an exponential one is
    /// built from both slopes.
    /// </summary>
    static RiderBaseline GetRiderBaselineDescription(XmlNode node, double delayTime)
    {
      var riderBaselineDescriptionElement = (XmlElement) node.SelectSingleNode("RiderBaselineDescription");
      RiderBaseline cm6RiderBaselineDescription = null;
      if (riderBaselineDescriptionElement != null)
      {
        DataPoint start = GetDataPoint(riderBaselineDescriptionElement, "Start", delayTime);
        DataPoint end = GetDataPoint(riderBaselineDescriptionElement, "End", delayTime);

        double startSlope = GetDouble(riderBaselineDescriptionElement, "StartSlope");
        double endSlope = GetDouble(riderBaselineDescriptionElement, "EndSlope");
        if ((double.IsNaN(startSlope) && double.IsNaN(endSlope)) || Accuracy.EpsilonEquals(startSlope, endSlope))
        {
          cm6RiderBaselineDescription = new RiderBaseline(start, end);
        }
        else
        {
          cm6RiderBaselineDescription = RiderBaseline.CreateExponential(start, startSlope, end, endSlope);
        }
      }
      return cm6RiderBaselineDescription;
    }

    /// <summary>
    /// Only fifteen of the bits are carried over. Bits such as the reject, classify and grouping
    /// flags and the two integration bits are dropped. For example, 80 (RIDERUP 16 + IsNEGATIV 64)
    /// becomes Rider | IsNegative.
    /// </summary>
    static PeakTypes PeakTypeFromChromeleon6PeakType(Cm6PeakTypes cm6PeakType)
    {
      PeakTypes peakTypes = 0;

      if ((cm6PeakType & Cm6PeakTypes.ANFisBLKNOT) != 0)
        peakTypes |= PeakTypes.StartIsBaselineNode;

      if ((cm6PeakType & Cm6PeakTypes.ENDisBLKNOT) != 0)
        peakTypes |= PeakTypes.EndIsBaselineNode;

      if ((cm6PeakType & Cm6PeakTypes.ANFisENDofFLAT) != 0)
        peakTypes |= PeakTypes.StartIsEndOfFlat;

      if ((cm6PeakType & Cm6PeakTypes.ENDisANFofFLAT) != 0)
        peakTypes |= PeakTypes.EndIsStartOfFlat;

      if ((cm6PeakType & Cm6PeakTypes.RIDERUP) != 0)
        peakTypes |= PeakTypes.Rider;

      if ((cm6PeakType & Cm6PeakTypes.RIDERDOWN) != 0)
        peakTypes |= PeakTypes.RiderDown;

      if ((cm6PeakType & Cm6PeakTypes.IsSHOULDER) != 0)
        peakTypes |= PeakTypes.IsShoulder;

      if ((cm6PeakType & Cm6PeakTypes.IsNEGATIV) != 0)
        peakTypes |= PeakTypes.IsNegative;

      if ((cm6PeakType & Cm6PeakTypes.ANFisBLfree) != 0)
        peakTypes |= PeakTypes.StartIsBaselineFree;

      if ((cm6PeakType & Cm6PeakTypes.ENDisBLfree) != 0)
        peakTypes |= PeakTypes.EndIsBaselineFree;

      if ((cm6PeakType & Cm6PeakTypes.ANFisNoBL) != 0)
        peakTypes |= PeakTypes.StartIsNoBaseline;

      if ((cm6PeakType & Cm6PeakTypes.ENDisNoBL) != 0)
        peakTypes |= PeakTypes.EndIsNoBaseline;

      if ((cm6PeakType & Cm6PeakTypes.IsAD_OVERFLOW) != 0)
        peakTypes |= PeakTypes.ADOverflow;

      if ((cm6PeakType & Cm6PeakTypes.FORCETYPE) != 0)
        peakTypes |= PeakTypes.ForceType;

      if ((cm6PeakType & Cm6PeakTypes.ISMODIFIED) != 0)
        peakTypes |= PeakTypes.Manipulated;

      return peakTypes;
    }

    /// <summary>
    /// Asks SharedCmInt for the chm.delayTimeValue formula. A null result or an empty string gives
    /// 0.0. Any other value is converted with invariant culture, and a failed conversion is logged
    /// at Info and also gives 0.0.
    /// </summary>
    internal static double GetDelayTime(CmObjLocation cm6ChromatogramLocation)
    {
      double delayTime = 0.0;
      object delayTimeValue = SharedCmInt.Instance.Result("chm.delayTimeValue", cm6ChromatogramLocation, null);
      if (delayTimeValue != null)
      {
        var delayTimeString = delayTimeValue as string;
        if (delayTimeString == null || delayTimeString.Length > 0)
        {
          try
          {
            delayTime = Convert.ToDouble(delayTimeValue, CultureInfo.InvariantCulture);
          }
          catch (Exception ex)
          {
            ImportLog.Write(new LogEntry(ImportIssue.DataLossImpossible, Severity.Info)
            {
              Location = cm6ChromatogramLocation.Name,
              Message = Resources.CM6_ERR_DelayTimeValueMissing,
              Exception = ex
            });
          }
        }
      }
      return delayTime;
    }

    /// <summary>
    /// Creates a sample location in the chromatogram's container under the chromatogram's name,
    /// reads its sample data, and returns the inject time of the associated blank run injection, or
    /// null if there is none. The finally block releases all three COM objects even when the method
    /// returns early or a call throws.
    /// </summary>
    internal static DateTime? GetBlankRunInjectTime(CmObjLocation cm6ChromatogramLocation)
    {
      CmObjLocation sampleLocation = null;
      CmSample sample = null;
      CmSample blankRunInjection = null;
      try
      {
        sampleLocation = new CmObjLocation();
        sampleLocation.CreateInContainer(CmDirType.DirTypeSample, cm6ChromatogramLocation.Container, cm6ChromatogramLocation.Name, "");
        sample = sampleLocation.SampleData();
        blankRunInjection = MappingHelper.GetAssociatedBlankRunInjection(sample);
        return blankRunInjection == null ? null : blankRunInjection.InjectTime;
      }
      finally
      {
        MappingHelper.SafeReleaseComObject(sampleLocation);
        MappingHelper.SafeReleaseComObject(sample);
        MappingHelper.SafeReleaseComObject(blankRunInjection);
      }
    }

    /// <summary>
    /// Describes the meaning of the bits in Chromeleon 6 peaks. See Chromatogram.xml
    /// </summary>
    [Flags]
    enum Cm6PeakTypes
    {
      /// <summary>
      /// [Bit0] Fixed/forced peak start (either BASELINE or NOT or peak tangent position)
      /// </summary>
      ANFisBLKNOT = 1,
      /// <summary>
      /// [Bit1] Fixed/forced peak end
      /// </summary>
      ENDisBLKNOT = 2,
      /// <summary>
      /// [Bit2] Start point of peak is end-point of neighboring flat peak
      /// </summary>
      ANFisENDofFLAT = 4,
      /// <summary>
      /// [Bit3] End point of peak is start-point of neighboring flat peak
      /// </summary>
      ENDisANFofFLAT = 8,
      /// <summary>
      /// [Bit4] this peak has detected positive side (up) riders
      /// </summary>
      RIDERUP = 16,
      /// <summary>
      /// [Bit5] this peak has detected negative side (down) riders
      /// </summary>
      RIDERDOWN = 32,
      /// <summary>
      /// [Bit6] peaks signal is detected as negativ (valley)
      /// </summary>
      IsNEGATIV = 64,
      /// <summary>
      /// [Bit7] Start of peak is on baseline (like tangent)
      /// </summary>
      ANFisBLfree = 128,
      /// <summary>
      /// [Bit8] End of peak is on baseline (like tangent)
      /// </summary>
      ENDisBLfree = 256,
      /// <summary>
      /// [Bit9] No start tangentes existing of this peak
      /// </summary>
      ANFisNoBL = 512,
      /// <summary>
      /// [Bit10] No end tangentes existing of this peak
      /// </summary>
      ENDisNoBL = 1024,
      /// <summary>
      /// [Bit11] Integration start before peak start time
      /// </summary>
      ANFisINTEG = 2048,
      /// <summary>
      /// [Bit12] Integration end after peak end time
      /// </summary>
      ENDisINTEG = 4096,
      /// <summary>
      /// [Bit13] Signal range chromatogram [0..65536] ends during this peak
      /// </summary>
      IsAD_OVERFLOW = 8192,
      /// <summary>
      /// [Bit14] Peak has hard borders (peak start is fixed)
      /// </summary>
      FORCETYPE = 16384,
      /// <summary>
      /// [Bit15] peak is not integrated by peak area criteria (AreaReject)
      /// </summary>
      AREAREJECT = 32768,
      /// <summary>
      /// [Bit16] peak is not integrated by peak height criteria (HeightReject)
      /// </summary>
      HEIGHTREJECT = 65536,
      /// <summary>
      /// [Bit17] peak is not integrated by peak width criteria (WaitReject)
      /// </summary>
      WIDTHREJECT = 131072,
      /// <summary>
      /// [Bit18] After chromatogram AUTOPEAKDETECTION peak is classified as RIDERUP
      /// </summary>
      CLASSIFY_RIDERUP = 262144,
      /// <summary>
      /// [Bit19] After chromatogram AUTOPEAKDETECTION peak is classified as RIDERDN
      /// </summary>
      CLASSIFY_RIDERDN = 524288,
      /// <summary>
      /// [Bit20] After chromatogram AUTOPEAKDETECTION peak is classified as IGNORE
      /// </summary>
      DONT_CLASSIFY = 1048576,
      /// <summary>
      /// [Bit21] During chromatogram AUTOPEAKDETECTION peak start of peak was set to fixed position via given method
      /// </summary>
      CLASSIFY_ENDBLKNOT = 2097152,
      /// <summary>
      /// [Bit22] During chromatogram AUTOPEAKDETECTION peak end of peak was set to fixed position via given method
      /// </summary>
      CLASSIFY_ENDNOTBL = 4194304,
      /// <summary>
      /// [Bit23] During chromatogram evaluation overlapping peaks were classified as groupes (not individual peaks).
      ///         -1:=autogrouping - 1:=userdefined grouping (classfication of FlatPeakDetection)
      /// </summary>
      PEAKisGROUPED_AUTO = 8388608,
      /// <summary>
      /// [Bit24] Peak was not detected, but integrated anyway. Algorithm detects for start+end of peak where signal exist below threshhold. start+end are forced then to given positions for quantification
      /// </summary>
      NOTDETECTED = 16777216,
      /// <summary>
      /// [Bit25] peak is shoulder
      /// </summary>
      IsSHOULDER = 33554432,
      /// <summary>
      /// [Bit26] Peak was manually modified. Values for area, shape and other peak parameters might not fit to the data points.
      /// </summary>
      ISMODIFIED = 67108864,
      /// <summary>
      /// [Bit27] Internal. DP spikes have been exp smoothed
      /// </summary>
      RIDERSKIM_EXP = 134217728,
      /// <summary>
      /// [Bit28] Peak was not integrated by Negative peak reject (not integrated)
      /// </summary>
      NEGATIVREJECT = 268435456,
      /// <summary>
      /// [Bit29] Detected pos or neg rider peaks are forced to pure spikes of smallest possible width (for each retention time only one single data point should be part of riders)
      /// </summary>
      RIDERSKIM_AB = 536870912,
      /// <summary>
      /// [Bit30]  Detected pos or neg rider peaks do not overlapp in time;
      ///           1. peak keeps start time, 2. end time of 1. peak becomes start time for 2. peak, 3. end time of 2. peak becomes start of 3. peak,.....n. end time of (n-1) result = last end time
      /// </summary>
      RIDERSKIM_BT = 1073741824,
      /// <summary>
      /// [Bit31] Peak group from method definition
      /// </summary>
      PEAKisGROUPED_FIXED = unchecked((int) 0x80000000),
    }
  }
}
