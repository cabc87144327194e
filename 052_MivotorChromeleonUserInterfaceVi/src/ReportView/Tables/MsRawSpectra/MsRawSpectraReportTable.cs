/*
 * Turns one mass spectrum from the current sample's first MS raw item into a report table with a
 * mass, an intensity and a relative intensity column. DoRender calls LoadData, which picks the
 * spectrum according to the selection settings, applies noise reduction and fills a DataTable.
 * Render then sizes the report table, writes captions and units into two header rows and writes
 * the body values, while any exception along the way becomes a one-cell error table instead.
 * CreateDataTable fills m_Units, which RenderHeader reads, so a load must come before each header
 * render. Changes to properties, context data or the processing method's MS settings all mark
 * ItemDependencies as changed and render again.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram;
using Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Evaluation.Spectrum;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;

#endregion Using directives

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.MsRawSpectra
{
[CmDataContract]
internal class MsRawSpectraReportTable : ReportTableBase
{
    #region Constants

    public const string TableId = "MsRawSpectra";

    private const string PropertiesId = "Properties";

    #endregion Constants

    #region Fields

    /// <summary>
    /// Readonly, so deserialization and change commands modify this one instance, and the Changed
    /// subscription made in the constructor stays valid for the table's lifetime.
    /// </summary>
    private readonly MsRawSpectraReportTableProperties m_Properties;
    private IReportObject m_ReportContext;
    /// <summary>
    /// The processing method's MS settings this table is subscribed to; kept so the handler can be
    /// removed when the settings object changes or the table is cleaned up.
    /// </summary>
    private IMsSettings m_MsSettings;

    /// <summary>
    /// Unit text per column, indexed like the DataTable columns; rebuilt by every CreateDataTable
    /// call.
    /// </summary>
    private string[] m_Units;
    private int m_NumberOfColumns;

    #endregion Fields

    #region Constructors

    public MsRawSpectraReportTable()
    {
        // Starts at 3 to match the three columns CreateDataTable adds; ChangeNumberOfColumns
        // compares new counts against this value.
        m_NumberOfColumns = 3;
        m_Properties = new MsRawSpectraReportTableProperties();
        // Subscribed once here so that every property change re-renders the table (see
        // OnPropertiesChanged).
        m_Properties.Changed += OnPropertiesChanged;
    }

    #endregion Constructors

    #region Properties & Indexers

    protected override string TableType
    {
        get
        {
            return TableId;
        }
    }

    protected override int NumberOfColumns
    {
        get
        {
            return m_NumberOfColumns;
        }
    }

    /// <summary>
    /// Row 0 holds the column captions and row 1 the units, as written by RenderHeader.
    /// </summary>
    protected override int NumberOfHeaderRows
    {
        get
        {
            return 2;
        }
    }

    protected override int NumberOfFooterRows
    {
        get
        {
            return 0;
        }
    }

    #endregion Properties & Indexers

    #region Methods

    protected override IReportObject CreateReportContext()
    {
        return new MsRawSpectraReportContext(this, Context);
    }

    /// <summary>
    /// Both the exceptions LoadData throws on purpose (no raw item, spectrum not found) and any
    /// other failure end in the catch, so the user sees the message in the table rather than an
    /// empty or half-drawn one.
    /// </summary>
    protected override void DoRender()
    {
        try
        {
            DataTable tableData = LoadData();

            Render(tableData);
        }
        catch (Exception e)
        {
            RenderError(e);
        }
    }

    #region IChangeCommandTarget Members

    /// <summary>
    /// The five ids handled here are the same ones MayExecute approves; each casts the command to
    /// the matching value type before assigning, and any other id goes to the base implementation.
    /// </summary>
    public override void Execute(IChangeCommand command)
    {
        PrepareCommandExecution();

        switch(command.CommandId)
        {
            case "SetSpectrumSelection":
                Properties.SpectrumSelectionSettings = ((ChangeCommand<MassSpectrumSelectionSettings>)command).Value;
                break;

            case "SetExactFilterValue":
                Properties.ExactFilterValue = ((ChangeCommand<string>)command).Value;
                break;

            case "SetNoiseReduction":
                Properties.NoiseReduction = ((ChangeCommand<IMsNoiseReduction>)command).Value;
                break;

            case "SetNoiseReductionFromProcessingMethod":
                Properties.NoiseReductionFromProcessingMethod = ((ChangeCommand<bool>)command).Value;
                break;

            case "SetBaselineCorrection":
                Properties.BaselineCorrection = ((ChangeCommand<bool>)command).Value;
                break;

            default:
                base.Execute(command);
                break;
        }

        // Runs after either branch, so base-handled commands are recorded for undo/redo as well.
        Environment.UndoRedo.AddCommand(command, this);
    }

    public override MayExecuteResult MayExecute(IChangeCommand command)
    {
        switch(command.CommandId)
        {
            case "SetSpectrumSelection":
            case "SetNoiseReduction":
            case "SetNoiseReductionFromProcessingMethod":
            case "SetExactFilterValue":
            case "SetBaselineCorrection":
                return MayExecuteResult.OK;

            default:
                return base.MayExecute(command);
        }
    }

    public override object QueryStatus(string statusId, object parameter)
    {
        switch(statusId)
        {
            // PropertiesId is the same key used for serialization and for the status-changed
            // notification in OnPropertiesChanged.
            case PropertiesId:
                return Properties;

            case "Environment":
                return Environment;

            case "TableReportContext":
                return ReportContext;

            default:
                return base.QueryStatus(statusId, parameter);
        }
    }

    #endregion IChangeCommandTarget Members

    public override bool HasEditableProperties
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Builds four property pages (spectrum selection, filter, baseline correction, noise
    /// reduction), each bound to the given command target so edits arrive as change commands in
    /// Execute.
    /// </summary>
    protected override Frame.PropertyWindow.IPropertyWindowContent CreateTableProperties(IChangeCommandTarget commandTarget)
    {
        var properties = new Frame.PropertyWindow.PropertyWindowContent
        {
            ChangeCommandTarget = commandTarget,
            SourceName = ShortTableName
        };

        properties.Add(Resources.PAGE_NAME_MS_RAW_SPECTRA_SPECTRUM, typeof(PropCtrls.MsRawSpecSpecSelPropCtrl), HelpTopicId.RepTab_MsRawSpectra_MsSpectrum);
        properties.Add(Resources.PAGE_NAME_MS_RAW_SPECTRA_FILTER, typeof(PropCtrls.MsRawSpecFilterPropCtrl), HelpTopicId.RepTab_MsRawSpectra_MsFilter);
        properties.Add(Resources.PAGE_NAME_MS_RAW_SPECTRA_BASELINE_CORRECTION, typeof(MsRawSpecBslCorrPropCtrl), HelpTopicId.RepTab_MsRawSpectra_BaseLineCorrection);
        properties.Add(Resources.PAGE_NAME_MS_RAW_SPECTRA_NOISE_REDUCTION, typeof(PropCtrls.MsRawSpecNoiseRedPropCtrl), HelpTopicId.RepTab_MsRawSpectra_NoiseReduction);

        return properties;
    }

    protected override IReportTableRibbon CreateReportTableRibbon()
    {
        return new MsRawSpectraReportTableRibbonTabs();
    }

    #region ReadWriteMethods

    public override void ReadFrom(ICmSerializationSource source)
    {
        base.ReadFrom(source);

        // Reads into the existing Properties instance because the field is readonly and cannot be
        // replaced.
        source.ReadObject(PropertiesId, Properties, false);
    }

    public override void WriteTo(ICmSerializationTarget target)
    {
        base.WriteTo(target);

        target.WriteObject(PropertiesId, Properties);
    }

    protected override void DeserializeCM6Data(System.Xml.XmlNode node)
    {
        base.DeserializeCM6Data(node);

        // Legacy data stores the body row count under "RowCount"; the properties then read their
        // own settings from the same node.
        NumberOfBodyRows = ReadXmlUtilities.GetInt(node, "RowCount");
        ((ICM6Deserializable)Properties).ReadXml(node);
    }

    public override void WriteTo(ICmFormattedSerializationTarget target)
    {
        base.WriteTo(target);

        Properties.WriteTo(target);
    }
    #endregion ReadWriteMethods

    #region EventMethods

    /// <summary>
    /// Sample, channel and peak changes all invalidate the selected spectrum, so each marks
    /// dependencies as changed and renders again.
    /// </summary>
    protected override void OnSampleChanged(object sender, Frame.ContextData.SampleContextData.EventArgs e)
    {
        base.OnSampleChanged(sender, e);

        ItemDependencies.HasSomethingChanged = true;
        Render();
    }

    protected override void OnChannelChanged(object sender, Frame.ContextData.ChannelContextData.EventArgs e)
    {
        base.OnChannelChanged(sender, e);

        ItemDependencies.HasSomethingChanged = true;
        Render();
    }

    protected override void OnPeakChanged(object sender, Frame.ContextData.PeakContextData.EventArgs e)
    {
        ItemDependencies.HasSomethingChanged = true;
        Render();
    }

    protected override void OnOtherDataObjectChanged(object sender, Frame.ContextData.OtherContextData.EventArgs e)
    {
        base.OnOtherDataObjectChanged(sender, e);

        // Only the time-spectra list and the spectral thumbnail plot style feed interactive
        // spectrum selection, so other ids do not trigger a re-render.
        if(e.Id == "OtherContextData.TimeSpectraList" || e.Id == Frame.SpectralThumbnailPlotStyleExtensions.SpectralThumbnailPlotStyleDataId)
        {
            ItemDependencies.HasSomethingChanged = true;
            Render();
        }
    }

    #endregion EventMethods

    public MsRawSpectraReportTableProperties Properties
    {
        get
        {
            return m_Properties;
        }
    }

    /// <summary>
    /// Created lazily on first access and cached for all later calls.
    /// </summary>
    IReportObject ReportContext
    {
        get
        {
            if(null != m_ReportContext)
            {
                return m_ReportContext;
            }

            m_ReportContext = CreateReportContext();

            return m_ReportContext;
        }
    }

    private DataTable LoadData()
    {
        // Runs first so that m_MsSettings points to the current processing method's settings
        // before noise reduction is chosen below.
        UpdateMsSettingsPropertyChangedEventHandler();

        DataTable dataTable = CreateDataTable();
        // With no sample or no MS raw items, the first column is switched to string while the
        // table is still empty so it can hold the message text.
        if(null == ContextHelper.CurrentSample || ContextHelper.CurrentSample.MSRawItems.Count < 1)
        {
            dataTable.Columns[0].DataType = typeof(string);
            dataTable.Rows.Add(Resources.ERROR_MSSPECTRA_NOSPECTRA);

            return dataTable;
        }

        // Only the first raw item is used; one that is not an MSRawItem ends in an exception that
        // DoRender shows as the error message.
        var rawItem = ContextHelper.CurrentSample.MSRawItems[0] as MSRawItem;
        if(null == rawItem)
        {
            throw new Exception(Resources.ERROR_MS_RAW_SPECTRA_NO_RAWITEM);
        }

        ISpectrum spectrum = null;
        // There is no default branch, so a selection type not listed here leaves spectrum null and
        // leads to the not-found exception below.
        switch(Properties.SpectrumSelectionSettings.SelectionType)
        {
            case Evaluation.ReportCategories.MassSpectrometry.MassSpectrumSelectionType.Interactive:
                spectrum = GetSpectrumByInteractiveSelection(rawItem, Properties.BaselineCorrection, Properties.ExactFilterValue);
                break;

            case Evaluation.ReportCategories.MassSpectrometry.MassSpectrumSelectionType.RetentionTime:
                spectrum = GetSpectrumByRetentionTime(rawItem, Properties.SpectrumSelectionSettings, Properties.BaselineCorrection, Properties.ExactFilterValue);
                break;

            case Evaluation.ReportCategories.MassSpectrometry.MassSpectrumSelectionType.ScanNumber:
                spectrum = GetSpectrumByScanNumber(rawItem, Properties.SpectrumSelectionSettings, Properties.BaselineCorrection, Properties.ExactFilterValue);
                break;

            case Evaluation.ReportCategories.MassSpectrometry.MassSpectrumSelectionType.Peak:
                spectrum = GetSpectrumByPeak(rawItem, Properties.SpectrumSelectionSettings.PeakParameters, Properties.BaselineCorrection, Properties.ExactFilterValue);
                break;
        }

        if(null == spectrum)
        {
            throw new Exception(Resources.ERROR_MS_RAW_SPECTRA_SPECTRUM_NOT_FOUND);
        }

        // Chooses the noise reduction in this order: the processing method's settings when that
        // flag is set and settings are known; otherwise the table's own setting unless its mode is
        // None; otherwise a newly constructed MsNoiseReduction.
        IMsNoiseReduction noiseReduction = new MsNoiseReduction();
        if(Properties.NoiseReductionFromProcessingMethod)
        {
            if(null != m_MsSettings)
            {
                noiseReduction = m_MsSettings.NoiseReduction;
            }
        }
        else if(Properties.NoiseReduction.Mode != MsNoiseReductionMode.None)
        {
            noiseReduction = Properties.NoiseReduction;
        }

        IMassSpectrum currentMassSpectrum = spectrum as IMassSpectrum;

        spectrum = currentMassSpectrum.ReduceNoise(noiseReduction, Evaluation.Spectrum.NoiseReductionMethod.ApplyBeforeBaselineCorrection);

        if(null != spectrum)
        {
            // The maximum is taken once over the reduced spectrum; intensities 200, 50 and 100
            // give relative values 1.0, 0.25 and 0.5.
            double maxIntensity = GetMaxIntensity(spectrum);
            for(int i = 0; i < spectrum.Count; i++)
            {
                double relativeIntensity;

                DataPoint dataPoint = spectrum[i];

                relativeIntensity = GetRelativeIntensity(dataPoint.Y, maxIntensity);

                dataTable.Rows.Add(
                    spectrum[i].X,
                    spectrum[i].Y,
                    relativeIntensity
                );
            }
        }
        else
        {
            dataTable.Columns[0].DataType = typeof(string);
            dataTable.Rows.Add(Resources.ERROR_MSSPECTRA_NOSPECTRA);
        }

        // When the renderer's row limit is exceeded, all data rows are dropped and a single
        // message row is added in their place.
        if(dataTable.Rows.Count > Renderer.MaximumRow)
        {
            dataTable.Clear();
            dataTable.Rows.Add(Resources.ERROR_TOO_MANY_ROWS);
        }

        return dataTable;
    }

    /// <summary>
    /// Picks a peak of the current chromatogram from the peak parameters and takes the spectrum at
    /// its apex time; returns null when no peak matches.
    /// </summary>
    private ISpectrum GetSpectrumByPeak(IMSRawItem rawItem, SelectPeakParameters parameters, bool baselineCorrection, string filter)
    {
        if(null == parameters)
        {
            throw new ArgumentNullException(nameof(parameters));
        }

        IChromatogram chromatogram = ContextHelper.CurrentChromatogram;
        ICustomFormulaSource customFormulaSource = GetCustomFormulaSource(Environment, InteractiveMode);
        IInjectionQueryDataItem injectionQueryDataItem = GetInjectionQueryDataItem(Environment);

        var peak = MassSpectrumSelectionSettings.SelectPeak(chromatogram, parameters, injectionQueryDataItem, customFormulaSource);
        if(null != peak)
        {
            ISpectrumFilter spectrumFilter = new MassSpectrumFilter(filter);
            var evaluator = new MassSpectrumEvaluator(rawItem, chromatogram, spectrumFilter);

            return evaluator.GetPeakSpectrum(peak, peak.ApexPoint.X, baselineCorrection);
        }

        return null;
    }

    /// <summary>
    /// Turns a scan number range into a retention time range. Bounds are swapped when reversed and
    /// clamped to 1..scan count, so start 50, end 10 with 30 scans becomes scans 10..30.
    /// </summary>
    private ISpectrum GetSpectrumByScanNumber(IMSRawItem rawItem, MassSpectrumSelectionSettings selectionSettings, bool baselineCorrection, string filter)
    {
        if(null == selectionSettings)
        {
            throw new ArgumentNullException(nameof(selectionSettings));
        }

        ISpectrumFilter spectrumFilter = new MassSpectrumFilter(filter);

        int scanStart = selectionSettings.ScanNumberStart;
        int scanEnd = selectionSettings.ScanNumberEnd;
        if(scanStart > scanEnd)
        {
            int temp = scanStart;

            scanStart = scanEnd;
            scanEnd = temp;
        }

        if(scanStart < 1)
        {
            scanStart = 1;
        }

        if(scanEnd > rawItem.RetentionTimes.Count)
        {
            scanEnd = rawItem.RetentionTimes.Count;
        }

        // Only the first and last scans are read, to get their retention times; the evaluator then
        // builds the spectrum over that time range.
        IMassSpectrum spectrum = rawItem.GetSpectrum(scanStart);
        double startTime = spectrum.RetentionTime;
        double endTime = startTime;
        // When both bounds name the same scan, the range collapses to a single time point.
        if(scanStart != scanEnd)
        {
            spectrum = rawItem.GetSpectrum(scanEnd);
            endTime = spectrum.RetentionTime;
        }

        var evaluator = new MassSpectrumEvaluator(rawItem, ContextHelper.CurrentChromatogram, spectrumFilter);

        return evaluator.GetTimeSpectrum(startTime, endTime, baselineCorrection);
    }

    /// <summary>
    /// Shifts the user's time range by the summed delay times of the processing method, then orders
    /// the bounds before asking the evaluator.
    /// </summary>
    private ISpectrum GetSpectrumByRetentionTime(IMSRawItem rawItem, MassSpectrumSelectionSettings selectionSettings, bool baselineCorrection, string filter)
    {
        if(null == selectionSettings)
        {
            throw new ArgumentNullException(nameof(selectionSettings));
        }

        ISpectrumFilter spectrumFilter = new MassSpectrumFilter(filter);

        // delay retention time
        double deadTime = 0.0;

        if(null != Context
            && null != Context.SampleContextData
            && null != Context.SampleContextData.Sample
            && null != Context.SampleContextData.Sample.ProcessingMethod
            && null != Context.SampleContextData.Sample.ProcessingMethod.DelayTimeSettings)
        {
            var delayTimeSettings = Context.SampleContextData.Sample.ProcessingMethod.DelayTimeSettings;
            // Each delay value counts as 0 when it is null; for example, dead time 0.1 plus a
            // second detector delay of 0.05 gives 0.15.
            deadTime = (delayTimeSettings.DeadTime.Value ?? 0.0) + (delayTimeSettings.SecondDetectorDelayTime.Value ?? 0.0) + (delayTimeSettings.ThirdDetectorDelayTime.Value ?? 0.0);
        }

        // A range of 2.0 to 1.5 with a delay of 0.15 becomes 2.15 and 1.65 and is then swapped to
        // 1.65..2.15.
        double startTime = selectionSettings.RetentionTimeStart + deadTime;
        double endTime = selectionSettings.RetentionTimeEnd + deadTime;
        if(startTime > endTime)
        {
            double temp = startTime;

            startTime = endTime;
            endTime = temp;
        }

        var evaluator = new MassSpectrumEvaluator(rawItem, ContextHelper.CurrentChromatogram, spectrumFilter);

        return evaluator.GetTimeSpectrum(startTime, endTime, baselineCorrection);
    }

    /// <summary>
    /// Tries the sources in a fixed priority: the first selected time spectrum, then a
    /// relative-height spectrum from the thumbnail plot style, then the current peak, then the
    /// current component.
    /// </summary>
    private ISpectrum GetSpectrumByInteractiveSelection(IMSRawItem rawItem, bool baselineCorrection, string filter)
    {
        IChromatogram chromatogram = ContextHelper.CurrentChromatogram;
        ISpectrumFilter spectrumFilter = new MassSpectrumFilter(filter);

        var evaluator = new MassSpectrumEvaluator(rawItem, chromatogram, spectrumFilter);

        // 1. try Get TimeSpectrum
        var currentTimeSpectrum = TryGetTimeSpectrum(evaluator, baselineCorrection);
        if(currentTimeSpectrum != null)
        {
            return currentTimeSpectrum;
        }

        // 2. try Get SpectrumOfRelativeHeight (from ray plot)
        var data = ContextHelper.GetOtherData(Frame.SpectralThumbnailPlotStyleExtensions.SpectralThumbnailPlotStyleDataId);
        if(null != data)
	    {
            var plotStyle = data as Frame.ISpectralThumbnailPlotStyle;
		    if(null != plotStyle)
		    {
                var detectorType = plotStyle.DetectorType;
                // Once the plot style is MS scan without an apex spectrum, this branch always
                // returns, even when its result is null, so steps 3 and 4 are not reached.
                if(detectorType == DetectorType.MSScan 
                    && plotStyle.DrawApexSpectrum == false)
                {
                    // The first enabled option wins, checked in the order first front, second
                    // front, second tail, first tail.
                    if(plotStyle.DrawFirstFrontSpectrum)
                    {
                        return TryGetSpectrumOfRelativeHeight(plotStyle.FirstFrontSpectrumPercent, PeakSide.Left, evaluator, baselineCorrection);
                    }
                    if(plotStyle.DrawSecondFrontSpectrum)
                    {
                        return TryGetSpectrumOfRelativeHeight(plotStyle.SecondFrontSpectrumPercent, PeakSide.Left, evaluator, baselineCorrection);
                    }
                    if(plotStyle.DrawSecondTailSpectrum)
                    {
                        return TryGetSpectrumOfRelativeHeight(plotStyle.SecondTailSpectrumPercent, PeakSide.Right, evaluator, baselineCorrection);
                    }
                    if(plotStyle.DrawFirstTailSpectrum)
                    {
                        return TryGetSpectrumOfRelativeHeight(plotStyle.FirstTailSpectrumPercent, PeakSide.Right, evaluator, baselineCorrection);
                    }

                    return null; // no spectrum
                }
		    }
        }

        // 3. try Get Current Peak Spectrum
        var currentPeakSpectrum = TryGetCurrentPeakSpectrum(evaluator, baselineCorrection);
        if(currentPeakSpectrum != null)
        {
            return currentPeakSpectrum;
        }

        // 4. try Get Current Component Spectrum
        var currentComponentSpectrum = TryGetCurrentComponentSpectrum(evaluator, baselineCorrection);
        if(currentComponentSpectrum != null)
        {
            return currentComponentSpectrum;
        }

        return null;
    }

    /// <summary>
    /// Returns null when there is no current peak or when the peak has no time at the requested
    /// height on that side.
    /// </summary>
    private ISpectrum TryGetSpectrumOfRelativeHeight(int percent, PeakSide side, MassSpectrumEvaluator evaluator, bool baselineCorrection)
    {
        if(null == ContextHelper || null == ContextHelper.CurrentPeak)
        {
            return null;
        }

        // The percent is turned into a fraction, so 25 becomes 0.25 of the peak height, looked up
        // on the given side of the peak.
        double? time = ContextHelper.CurrentPeak.GetTimeOfRelativeHeight((double)percent / 100, side);
        if(time.HasValue)
        {
            // Start and end are the same time, so the spectrum is taken at that one point.
            var massSpectrum = evaluator.GetTimeSpectrum(time.Value, time.Value, baselineCorrection);
            if(null != massSpectrum)
            {
                return massSpectrum;
            }
        }

        return null;
    }

    private ISpectrum TryGetTimeSpectrum(MassSpectrumEvaluator evaluator, bool baselineCorrection)
    {
        var data = ContextHelper.GetOtherData("OtherContextData.TimeSpectraList");
        Frame.ContextData.TimeSpectraList timeSpectra = data as Frame.ContextData.TimeSpectraList;
        if(null != timeSpectra)
        {
            // Only the first description in the list is used, even when several time ranges are
            // selected.
            var currentTimeSpectrumDescription = timeSpectra.FirstOrDefault<Frame.ContextData.TimeSpectrumDescription>();
            if(currentTimeSpectrumDescription != null)
            {
                return evaluator.GetTimeSpectrum(currentTimeSpectrumDescription.StartTime, currentTimeSpectrumDescription.EndTime, baselineCorrection);
            }
        }

        return null;
    }

    private ISpectrum TryGetCurrentPeakSpectrum(MassSpectrumEvaluator evaluator, bool baselineCorrection)
    {
        var currentPeak = ContextHelper.CurrentPeak;
        if(null == currentPeak)
        {
            return null;
        }

        // The apex X value is passed as the time for the peak spectrum.
        return evaluator.GetPeakSpectrum(currentPeak, currentPeak.ApexPoint.X, baselineCorrection);
    }

    private ISpectrum TryGetCurrentComponentSpectrum(MassSpectrumEvaluator evaluator, bool baselineCorrection)
    {
        var currentComponent = ContextHelper.CurrentComponent;
        if(null != currentComponent)
        {
            if(currentComponent.Retention.AbsoluteRetentionTime != null)
            {
                // The component's absolute retention time is used as a single-point range; a
                // component without one yields null.
                double time = (double)currentComponent.Retention.AbsoluteRetentionTime;
                return evaluator.GetTimeSpectrum(time, time, baselineCorrection);
            }
        }

        return null;
    }

    /// <summary>
    /// Starts at -1.0, so an empty spectrum returns -1.0.
    /// </summary>
    private double GetMaxIntensity(ISpectrum spectrum)
    {
        double maxIntensity = -1.0;

        foreach(DataPoint dataPoint in spectrum)
        {
            if(dataPoint.Y > maxIntensity)
            {
                maxIntensity = dataPoint.Y;
            }
        }

        return maxIntensity;
    }

    /// <summary>
    /// Returns a plain ratio, not a value scaled by 100; the percent display comes from the column
    /// format set in UpdateToCompatibleBodyFormats.
    /// </summary>
    private double GetRelativeIntensity(double intensity, double refIntensity)
    {
        return intensity / refIntensity;
    }

    private DataTable CreateDataTable()
    {
        DataTable dataTable = new DataTable();

        // Each unit is stored at the same index as the column it belongs to, which RenderHeader
        // relies on.
        m_Units = new string[3];

        dataTable.Columns.Add(Resources.MsRawSpectra_MassColumnHeader, typeof(double));
        m_Units[0] = Resources.UNIT_MASS;

        dataTable.Columns.Add(Resources.MsRawSpectra_InensityColumnHeader, typeof(double));
        m_Units[1] = Resources.UNIT_INTENSITY;

        dataTable.Columns.Add(Resources.MsRawSpectra_RelativeIntensityColumnHeader, typeof(double));
        m_Units[2] = Resources.UNIT_PERCENT;

        return dataTable;
    }

    /// <summary>
    /// Shrinks the table to one body cell and one column, with the error header in row 0 and an
    /// empty unit row, and puts the exception message in that body cell.
    /// </summary>
    private void RenderError(Exception exception)
    {
        SetTableSize(1, 1);
        SetHeaderCellValue(0, 0, Resources.ReportTable_ErrorHeader);
        SetHeaderCellValue(1, 0, string.Empty);

        // The body formats of all three data columns are reset to the general format; the next
        // successful render replaces each one that lacks the characters
        // UpdateToCompatibleBodyFormats looks for.
        SetBodyCellFormat(0, Constants.GeneralFormat);
        SetBodyCellFormat(1, Constants.GeneralFormat);
        SetBodyCellFormat(2, Constants.GeneralFormat);

        SetBodyCellValue(0, 0, exception.Message);
    }

    private void RenderHeader(DataTable dataTable)
    {
        for(int i = 0; i < dataTable.Columns.Count; i++)
        {
            DataColumn column = dataTable.Columns[i];

            SetHeaderCellValue(0, i, column.Caption);
            // Reads the units stored by the CreateDataTable call that built this DataTable.
            SetHeaderCellValue(1, i, m_Units[i]);
        }
    }

    private void RenderBody(DataTable dataTable)
    {
        UpdateToCompatibleBodyFormats();
        RenderBodyValues(dataTable);
    }

    /// <summary>
    /// Checks the format of the first body row (row index NumberOfHeaderRows) in each column and
    /// keeps any format the user set. A default is applied only when the format has no "0" (mass,
    /// intensity) or no "%" (relative intensity).
    /// </summary>
    private void UpdateToCompatibleBodyFormats()
    {
        string format = Renderer.GetFormat(NumberOfHeaderRows, 0);
        if(!format.Contains("0"))
        {
            SetBodyCellFormat(0, "0.00");
        }

        format = Renderer.GetFormat(NumberOfHeaderRows, 1);
        if(!format.Contains("0"))
        {
            SetBodyCellFormat(1, "0");
        }

        format = Renderer.GetFormat(NumberOfHeaderRows, 2);
        if(!format.Contains("%"))
        {
            SetBodyCellFormat(2, "0.00" + Resources.UNIT_PERCENT);
        }
    }

    private void RenderBodyValues(DataTable dataTable)
    {
        for(int i = 0; i < dataTable.Rows.Count; i++)
        {
            DataRow row = dataTable.Rows[i];

            for(int j = 0; j < dataTable.Columns.Count; j++)
            {
                SetBodyCellValue(i, j, row[j]);
            }
        }
    }

   /// <summary>
   /// The size is set first so the header and body writes that follow land on cells that exist.
   /// </summary>
   private void Render(DataTable dataTable)
   {
       SetTableSize(dataTable);

       RenderHeader(dataTable);
       RenderBody(dataTable);
   }

   /// <summary>
   /// Sets the number of columns and rows depending on the current table data.
   /// </summary>
   private void SetTableSize(DataTable dataTable)
   {
       SetTableSize(dataTable.Rows.Count, dataTable.Columns.Count);
   }

   private void SetTableSize(int rows, int columns)
   {
       ChangeNumberOfColumns(columns);

       ChangeNumberOfBodyRows(rows);
   }

   /// <summary>
   /// Adds or removes whole columns on the renderer by the difference from the current count. Going
   /// from 1 column to 3 inserts columns 1..2, while going from 3 to 1 deletes columns 0..1. Both
   /// ranges span all rows, including any extra footer rows.
   /// </summary>
   private void ChangeNumberOfColumns(int newNumberOfColumns)
   {
       int numberOfColumns = newNumberOfColumns - NumberOfColumns;
       if(numberOfColumns > 0)
       {
           Renderer.InsertRange(ShiftType.InsertEntireColumn, new CellRange(NumberOfColumns, 0, NumberOfColumns + numberOfColumns - 1, NumberOfRows + DetectAdditionalFooterRows()), FixupType.All);
       }
       else if(numberOfColumns < 0)
       {
           Renderer.DeleteRange(ShiftType.DeleteEntireColumn, new CellRange(0, 0, -numberOfColumns - 1, NumberOfRows + DetectAdditionalFooterRows()));
       }

       // Updated only after the range operation, because the insert range above is computed from
       // the old count.
       m_NumberOfColumns = newNumberOfColumns;
   }

   /// <summary>
   /// Values that ReportValue cannot wrap are written as an empty string instead.
   /// </summary>
   private void SetBodyCellValue(int row, int column, object value)
   {
       ReportValue reportValue = ReportValue.TryCreate(value);
       if(null != reportValue)
       {
           base.SetBodyCellValue(row, column, reportValue);
       }
       else
       {
           base.SetBodyCellValue(row, column, string.Empty);
       }
   }

   #endregion Methods

   #region Event Handlers

   /// <summary>
   /// Notifies status listeners under the Properties id, re-renders with the new settings, then
   /// reports the change through OnReportTablePropertiesChanged.
   /// </summary>
   private void OnPropertiesChanged(object sender, EventArgs e)
   {
       OnStatusChanged(new StatusChangedEventArgs(PropertiesId));

       ItemDependencies.HasSomethingChanged = true;
       Render();

       OnReportTablePropertiesChanged();
   }

   /// <summary>
   /// A change in the processing method's MS settings can alter the noise reduction used when
   /// NoiseReductionFromProcessingMethod is set, so the table renders again.
   /// </summary>
   private void OnMsSettingsPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
   {
       ItemDependencies.HasSomethingChanged = true;
       Render();
   }

   #endregion Event Handlers

   #region IDisposable Members

   /// <summary>
   /// The settings handler is removed before base cleanup so that later settings changes no longer
   /// call Render on this table.
   /// </summary>
   protected override void CleanUp()
   {
       RemoveMsSettingsPropertyChangedEventHandler();

       base.CleanUp();
   }

   /// <summary>
   /// The null check makes repeated calls harmless, and clearing the field lets the next update
   /// subscribe again.
   /// </summary>
   private void RemoveMsSettingsPropertyChangedEventHandler()
   {
       if(null != m_MsSettings)
       {
           m_MsSettings.PropertyChanged -= OnMsSettingsPropertyChanged;
           m_MsSettings = null;
       }
   }

   /// <summary>
   /// Subscribes again only when the processing method's settings object differs from the one held,
   /// so repeated loads do not add duplicate handlers. When the context chain is incomplete, the
   /// existing subscription is kept.
   /// </summary>
   private void UpdateMsSettingsPropertyChangedEventHandler()
   {
       if(null != Context
           && null != Context.SampleContextData
           && null != Context.SampleContextData.Sample
           && null != Context.SampleContextData.Sample.ProcessingMethod
           && Context.SampleContextData.Sample.ProcessingMethod.MsSettings != m_MsSettings)
       {
           RemoveMsSettingsPropertyChangedEventHandler();

           m_MsSettings = Context.SampleContextData.Sample.ProcessingMethod.MsSettings;
           m_MsSettings.PropertyChanged += OnMsSettingsPropertyChanged;
       }
   }

   #endregion IDisposable Members
}
}
