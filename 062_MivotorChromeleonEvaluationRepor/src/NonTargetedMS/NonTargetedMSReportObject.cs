/*
 * Answers report-variable lookups for one injection from the SIEVE parameters and results stored
 * on it. GetValue reads the parameters on every call and maps each identifier declared by
 * NonTargetedMSReportCategory to a property of the experiment, alignment, frame-parameter or
 * analyzer settings. Three identifiers go to private helpers instead: the frame variable builds a
 * nested FrameReportObject, the result status asks an evaluator obtained from the service locator,
 * and the version reads the stored results. The helpers give the text "n.a." when data or a
 * service is missing, while an unknown identifier gives a value wrapping an
 * UnknownReportVariableException.
 */
namespace Mivotor.Chromeleon.Evaluation.ReportCategories.NonTargetedMS
{
  using System;
  using System.Linq;
  using System.Xml;

  using Mivotor.Chromeleon.Common;
  using Mivotor.Chromeleon.Data;
  using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
  using Mivotor.Chromeleon.Functionality.DataItemUtilities;
  using Mivotor.Common.ReportFormula;
  using Mivotor.Common.ReportFormula.Categories;
  using Mivotor.Common.Utilities;

  using Brimerel.Chromeleon.SieveData;

  /// <summary>
  /// Report object that provides results of a NonTargeted of MS-data analysis.
  /// </summary>
  public class NonTargetedMSReportObject: ReportObjectBase
  {
    /// <summary>
    /// Set once by the constructor, which rejects null, so every lookup below can dereference it
    /// without a check.
    /// </summary>
    IInjection Injection { get; set; }

    /// <summary>
    /// Create an new report object for SIEVE results and evaluation of the SIEVE result status.
    /// </summary>
    /// <param name="injection">An injection to evaluate.</param>
    /// <exception cref="ArgumentNullException">The injection is <see langword="null"/>.</exception>
    public NonTargetedMSReportObject(IInjection injection)
    {
      if (injection == null)
      {
        throw new ArgumentNullException(nameof(injection));
      }

      this.Injection = injection;
    }

    /// <summary>
    ///   Gets the report object's description.
    /// </summary>
    public override Mivotor.Common.ReportFormula.Categories.IReportObjectDescription Description
    {
      get
      {
        // Every instance shares the category singleton, so variable descriptions are built only
        // once.
        return NonTargetedMSReportCategory.NeutralInstance;
      }
    }

    /// <summary>
    ///   Gets the value of a report variable or file header for a report object.
    ///   The variable or header is defined by an identifier (an ID or a path). Additionally,
    ///   arguments can be defined by passing an <see cref="IReportVariableArguments"/> instance
    ///   to define how the variable or file header is evaluated.
    /// </summary>
    public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
    {
      // Parameters are read again for each variable, so each value reflects the injection's
      // current state.
      SieveParameters sieveParameters = this.Injection.GetSieveParameters();

      // This check runs before the switch, so without parameters even the frame, status and
      // version variables return this error, although their helpers do not use the parameters.
      if (sieveParameters == null)
        return ReportUtilities.Error("No SIEVE parameters");

      switch (identifier)
      {
        case NonTargetedMSReportCategory.ReferenceModeId:
          // The enum is turned into its name text, matching the string type the category declares
          // for this variable.
          return new ReportValue(sieveParameters.ReferenceMode.ToString());
        case NonTargetedMSReportCategory.ReferenceIndexId:
          return new ReportValue(sieveParameters.RelativeReferenceIndex.ToString());
        case NonTargetedMSReportCategory.ReferenceUriId:
          IInjection reference = sieveParameters.ReferenceInjection;
          // A missing reference injection is reported as the text "n.a." rather than as an error.
          return new ReportValue(reference == null ? "n.a." : reference.Url.ToString());
        case NonTargetedMSReportCategory.NameId:
          return new ReportValue(sieveParameters.Experiment.Name);
        case NonTargetedMSReportCategory.TypeId:
          return new ReportValue(sieveParameters.Experiment.Type.ToString());
        case NonTargetedMSReportCategory.AlgorithmId:
          return new ReportValue(sieveParameters.Experiment.Algorithm.ToString());
        case NonTargetedMSReportCategory.MaxThreadsId:
          return new ReportValue(sieveParameters.Experiment.MaxThreads);
        case NonTargetedMSReportCategory.DescriptionId:
          return new ReportValue(sieveParameters.Experiment.Description);
        case NonTargetedMSReportCategory.TileSizeId:
          return new ReportValue(sieveParameters.Alignment.TileSize);
        case NonTargetedMSReportCategory.TileMaximumId:
          return new ReportValue(sieveParameters.Alignment.TileMaximum);
        case NonTargetedMSReportCategory.TileIncrementId:
          return new ReportValue(sieveParameters.Alignment.TileIncrement);
        case NonTargetedMSReportCategory.TileThresholdId:
          return new ReportValue(sieveParameters.Alignment.TileThreshold);
        case NonTargetedMSReportCategory.AlignmentBypassId:
          return new ReportValue(sieveParameters.Alignment.AlignmentBypass);
        case NonTargetedMSReportCategory.CorrelationBinWidthId:
          return new ReportValue(sieveParameters.Alignment.CorrelationBinWidth);
        case NonTargetedMSReportCategory.AlignmentMinIntensityId:
          return new ReportValue(sieveParameters.Alignment.AlignmentMinIntensity);
        case NonTargetedMSReportCategory.RtAlignmentLimitsId:
          return new ReportValue(sieveParameters.Alignment.RTLimitsForAlignment);
        case NonTargetedMSReportCategory.MzMinId:
          return new ReportValue(sieveParameters.FrameParameters.MZStart);
        case NonTargetedMSReportCategory.MzMaxId:
          return new ReportValue(sieveParameters.FrameParameters.MZStop);
        case NonTargetedMSReportCategory.MzWidthId:
          return new ReportValue(sieveParameters.FrameParameters.MZWidthPPM);
        case NonTargetedMSReportCategory.TimeStartId:
          return new ReportValue(sieveParameters.FrameParameters.RTStart);
        case NonTargetedMSReportCategory.TimeStopId:
          return new ReportValue(sieveParameters.FrameParameters.RTStop);
        case NonTargetedMSReportCategory.TimeWidthId:
          return new ReportValue(sieveParameters.FrameParameters.RTWidth);
        case NonTargetedMSReportCategory.MaxFramesId:
          return new ReportValue(sieveParameters.Analyzer.MaximumFrames);
        case NonTargetedMSReportCategory.PeakIntensityThresholdId:
          return new ReportValue(sieveParameters.Analyzer.Threshold);
        case NonTargetedMSReportCategory.ScanFiltersId:
          return new ReportValue(sieveParameters.Analyzer.ScanFilter);
        // The frame variable takes a frame number argument; the other variables ignore the
        // arguments.
        case NonTargetedMSReportCategory.Frame:
          return this.GetFrame(arguments);
        case NonTargetedMSReportCategory.ResultStatusId:
          return this.EvaluateSieveResultStatus();
        case NonTargetedMSReportCategory.VersionId:
          return this.GetSieveResultVersion();
        default:
          // Unknown identifiers are returned as a value carrying the exception rather than thrown,
          // so one bad variable does not stop the report.
          return new ReportValue(new UnknownReportVariableException(identifier));
      }
    }

    /// <summary>
    /// Returns the version stored in the SIEVE results, or "n.a." when the injection has none.
    /// </summary>
    private ReportValue GetSieveResultVersion()
    {
      SieveResults sieveResults = this.Injection.GetSieveResults(true);

      if (sieveResults == null)
        return new ReportValue("n.a.");

      return new ReportValue(sieveResults.Version);
    }

    /// <summary>
    /// Returns the evaluated result status as its enum description, or "n.a." when no evaluator
    /// service is registered.
    /// </summary>
    private ReportValue EvaluateSieveResultStatus()
    {
      var sieveResultStatusEvaluator = ServiceLocator.GetService<ISieveResultStatusEvaluator>();
      if (sieveResultStatusEvaluator != null)
      {
        var resultStatus = sieveResultStatusEvaluator.Evaluate(this.Injection);
        // Only this one status triggers a second pass; any other result from the first evaluation
        // is reported unchanged.
        if (resultStatus == SieveResultStatus.FrameNoMsMsError)
        {
          // Re-evaluate by frames using the data presentation layout of the sequence.
          ISequence sequence = this.Injection.Sequence;
          if (sequence != null)
          {
            // The preferred layout wins; otherwise the first available one is taken, and an empty
            // list gives null.
            IDataPresentationLayout layout = sequence.PreferredDataPresentationLayout ?? sequence.DataPresentationLayouts.FirstOrDefault();
            if (layout != null)
            {
              XmlDocument layoutXML = layout.XmlData;
              // If the sequence, the layout or its XML is missing, the first FrameNoMsMsError
              // result is kept and reported as is.
              if (layoutXML != null)
              {
                resultStatus = sieveResultStatusEvaluator.EvaluateByFrames(this.Injection, layoutXML);
              }
            }
          }
        }

        // The enum is shown through its description text rather than its member name.
        return new ReportValue(resultStatus.GetEnumDescription());
      }
      return new ReportValue("n.a.");
    }

    private ReportValue GetFrame(IReportVariableArguments arguments)
    {
      // The cast to int drops any fraction, so an argument of 2.7 selects frame 2.
      int frameNumber = (int)ReportUtilities.GetNumericArgument(arguments, 0, 1);

      // Zero and negative frame numbers skip the lookup and fall through to "n.a.".
      if (frameNumber > 0)
      {
        SieveResults sieveResults = this.Injection.GetSieveResults(true);
        if ((sieveResults != null) && (sieveResults.Frames != null))
        {
          // ElementAtOrDefault is zero-based, so frame number 1 selects the first element; numbers
          // past the end give null and then "n.a.".
          Frame frame = sieveResults.Frames.ElementAtOrDefault(frameNumber - 1);
          if (frame != null)
          {
            // The frame is wrapped in its own report object, so its sub-variables are resolved by
            // FrameReportObject.
            return new ReportValue(new FrameReportObject(frame));
          }
        }
      }

      return new ReportValue("n.a.");
    }
  }
}
