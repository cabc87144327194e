/*
 * Builds the catalogue of report formula variables for a peak's spectrum in two flavours, UV and
 * fluorescence, each as a lazily created shared instance. Each flavour has two instances: one with
 * a subRange variable and one without. The subRange variable of the full instance names the
 * matching instance without subRange as its result category, so a sub-range offers the same
 * variables minus another subRange. A public or private static getter creates the instance, then
 * calls the flavour's Create...Variables method, which sets name and help topic, adds the common
 * variables and then the flavour-specific ones.
 */
using System;

using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Help;

using Mivotor.Common.ReportFormula.Categories;

using FormulaValueType = Mivotor.Common.ReportFormula.ReportValue.ValueType;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Spectrum
{
/// <summary>
/// Because the constructor is private, every instance comes from one of the four static properties
/// below.
/// </summary>
public class SpectrumReportCategory : ReportCategory
{
    /// <summary>
    /// The unique identifier of the variable scanMin.
    /// </summary>
    public const string ScanMinimumId = "scanMin";

    /// <summary>
    /// The unique identifier of the variable scanMax.
    /// </summary>
    public const string ScanMaximumId = "scanMax";

    /// <summary>
    /// The unique identifier of the variable scanInc.
    /// </summary>
    public const string ScanResolutionId = "scanInc";

    /// <summary>
    /// The unique identifier of the variable scanUnit.
    /// </summary>
    public const string ScanUnitId = "scanUnit";

    /// <summary>
    /// The unique identifier of the variable sigMin.
    /// </summary>
    public const string SignalMinimumId = "sigMin";

    /// <summary>
    /// The unique identifier of the variable sigMax.
    /// </summary>
    public const string SignalMaximumId = "sigMax";

    /// <summary>
    /// The unique identifier of the variable sigUnit.
    /// </summary>
    public const string SignalUnitId = "sigUnit";

    /// <summary>
    /// The unique identifier of the variable retTime.
    /// </summary>
    public const string RetentionTimeId = "retTime";

    /// <summary>
    /// The unique identifier of the variable nExtrema.
    /// </summary>
    public const string RelativeExtremaCountId = "nExtrema";

    /// <summary>
    /// The unique identifier of the variable scanValue.
    /// </summary>
    public const string ScanValueId = "scanValue";

    /// <summary>
    /// The unique identifier of the variable sigValue.
    /// </summary>
    public const string SignalValueId = "sigValue";

    /// <summary>
    /// The unique identifier of the variable noise.
    /// </summary>
    public const string SignalNoiseId = "noise";

    /// <summary>
    /// The unique identifier of the variable moment.
    /// </summary>
    public const string StatisticalMomentId = "moment";

    /// <summary>
    /// The unique identifier of the variable scanIndex.
    /// </summary>
    public const string ScanIndexId = "scanIndex";

    /// <summary>
    /// The unique identifier of the variable subRange.
    /// </summary>
    public const string SubRangeId = "subRange";

    /// <summary>
    /// The unique identifier of the variable propertyValue.
    /// </summary>
    public const string PropertyValueId = "propertyValue";

    /// <summary>
    /// The unique identifier of the variable propertyUnit.
    /// </summary>
    public const string PropertyUnitId = "propertyUnit";

    /// <summary>
    /// The unique identifier of the variable BaselineCorrected.
    /// </summary>
    public const string BaselineCorrectedId = "baselineCorrected";

    /// <summary>
    /// The unique identifier of the variable BaselineCorrectionInfo.
    /// </summary>
    public const string BaselineCorrectionInfoId = "baselineCorrectionInfo";

    /// <summary>
    /// One cache per flavour and subRange option; each stays null until its property is first read,
    /// and is then reused on every later read.
    /// </summary>
    private static SpectrumReportCategory s_UVInstance;
    private static SpectrumReportCategory s_FluorescenceInstance;
    private static SpectrumReportCategory s_UVInstanceWithoutSubrange;
    private static SpectrumReportCategory s_FluorescenceInstanceWithoutSubrange;

    /// <summary>
    /// Adds nothing, so an instance holds no variables until a Create...Variables method runs on
    /// it.
    /// </summary>
    private SpectrumReportCategory()
    {
    }

    /// <summary>
    /// Returns a new description on every call, used by CreateCommonVariables and by other internal
    /// code. The fifth argument is the slot where retTime passes "\"min\""; here it is an empty
    /// quoted string.
    /// </summary>
    internal static IReportVariableDescription CreateBaselineCorrectedVariable()
    {
        return new ReportVariableDescription(BaselineCorrectedId,
            SpectrumVariableResources.BASELINE_CORRECTED,
            SpectrumVariableResources.BASELINE_CORRECTED_HEADER, FormulaValueType.Boolean, "\"\"",
            Constants.GeneralFormat, NoParameters, (int)HelpTopicId.RepVar_Spectrum_baselineCorrected);
    }

    /// <summary>
    /// Unlike baselineCorrected, this variable yields a string and takes a parameter description
    /// generated from BaselineCorrectionInfoParameter, and it passes "\"min\"" in the slot that
    /// retTime also uses.
    /// </summary>
    internal static IReportVariableDescription CreateBaselineCorrectionInfoVariable()
    {
        return new ReportVariableDescription(
            BaselineCorrectionInfoId,
            SpectrumVariableResources.BASELINE_CORRECTION,
            SpectrumVariableResources.BASELINE_CORRECTION_HEADER, FormulaValueType.String, "\"min\"",
            Constants.GeneralFormat,
            CreateAutoParameterDescription(1, 1, typeof(BaselineCorrectionInfoParameter)),
            (int)HelpTopicId.RepVar_Spectrum_baselineCorrectionInfo);
    }

    /// <summary>
    /// Name and help topic are set first, then common variables, then the specific ones, so
    /// subRange always follows the common variables in the category.
    /// </summary>
    private void CreateUVVariables(bool allowSubrange)
    {
        ObjectName = SpectrumVariableResources.NAME_UV_SPECTRUM_CATEGORY;
        HelpTopic = (int)HelpTopicId.RepVar_UVSpectrum;
        CreateCommonVariables();
        CreateUVSpecificVariables(allowSubrange);
    }

    /// <summary>
    /// UV adds only subRange, so the UV instance without subRange holds exactly the common
    /// variables.
    /// </summary>
    private void CreateUVSpecificVariables(bool allowSubrange)
    {
        if (allowSubrange)
        { 
            // Reading this property creates the UV instance without subRange if needed; that build
            // passes false, asks for no further instance, and so ends the chain.
            CreateSubRangeVariable(UVInstanceWithoutSubrange);           
        }
    }

    /// <summary>
    /// Mirrors CreateUVVariables with the fluorescence name and help topic.
    /// </summary>
    private void CreateFluorescenceVariables(bool allowSubrange)
    {
        ObjectName = SpectrumVariableResources.NAME_FL_SPECTRUM_CATEGORY;
        HelpTopic = (int)HelpTopicId.RepVar_FLSpectrum;
        CreateCommonVariables();
        CreateFluorescenceSpecificVariables(allowSubrange);
    }

    /// <summary>
    /// Only subRange depends on allowSubrange; propertyValue and propertyUnit are added in both
    /// cases, so the fluorescence instance without subRange still offers them.
    /// </summary>
    private void CreateFluorescenceSpecificVariables(bool allowSubrange)
    {
        if (allowSubrange)
        {
            CreateSubRangeVariable(FluorescenceInstanceWithoutSubrange);            
        }

        // Declared with FormulaValueType.Any, so this description fixes no result type, unlike
        // propertyUnit, which is String.
        AddVariableDescription(PropertyValueId,
            SpectrumVariableResources.PROPERTY_VALUE,
            SpectrumVariableResources.PROPERTY_VALUE_HEADER,
            FormulaValueType.Any,
            "\"\"", Constants.GeneralFormat,
            CreateAutoParameterDescription(1, 1, typeof(PropertyValueParameters)),
            HelpTopicId.RepVar_FLSpectrum_propertyValue);

        AddVariableDescription(PropertyUnitId,
            SpectrumVariableResources.PROPERTY_UNIT,
            SpectrumVariableResources.PROPERTY_UNIT_HEADER,
            FormulaValueType.String,
            "\"\"", Constants.GeneralFormat,
            CreateAutoParameterDescription(1, 1, typeof(PropertyUnitParameters)),
            HelpTopicId.RepVar_FLSpectrum_propertyUnit);
    }

    /// <summary>
    /// Adds subRange. resultCategory goes in the slot where other variables pass a
    /// FormulaValueType, so the result of subRange is described by that category's variables.
    /// </summary>
    private void CreateSubRangeVariable(IReportObjectDescription resultCategory)
    {
        // Takes the pair 0, 2 where sigValue uses 1, 1. It is built by hand rather than through
        // CreateAutoParameterDescription so that a custom editor control can be attached.
        ReportVariableParameterDescription parameterDescription = new ReportVariableParameterDescription(0, 2);
        parameterDescription.ParameterContainerType = typeof(SubRangeParameters);
        parameterDescription.EditorControlType = typeof(SubRangeParameterEditorControl);

        // The header is a literal quoted string here rather than a resource text.
        AddVariableDescription(SubRangeId,
            SpectrumVariableResources.SUB_RANGE, "\"_ \"",
            resultCategory, "\"\"",
            Constants.GeneralFormat,
            parameterDescription,
            HelpTopicId.RepVar_Spectrum_subRange);
    }

    /// <summary>
    /// Call order below sets the order of variables in the category; the baseline variables come
    /// last.
    /// </summary>
    private void CreateCommonVariables()
    {
        // NoParameters is read once and reused for every parameterless variable.
        IReportVariableParameterDescription noParameters = NoParameters;
        // These constants fill the slot where retTime passes "\"min\"": scan-axis variables
        // (scanMin, scanMax, scanInc, scanValue, moment, scanIndex) share the first, and
        // signal-axis ones (sigMin, sigMax, sigValue, noise) share the second.
        const string scanXUnitHelpObject = "peak.spectrum.scanUnit";
        const string signalUnitHelpObject = "peak.spectrum.sigUnit";

        // Scan-axis numbers use the format "0.0"; the signal variables below use "0.000".
        AddVariableDescription(ScanMinimumId, SpectrumVariableResources.SCAN_MINIMUM,
            SpectrumVariableResources.SCAN_MINIMUM_HEADER, FormulaValueType.Number, scanXUnitHelpObject, "0.0", noParameters, HelpTopicId.RepVar_Spectrum_scanMin);

        AddVariableDescription(ScanMaximumId, SpectrumVariableResources.SCAN_MAXIMUM,
            SpectrumVariableResources.SCAN_MAXIMUM_HEADER, FormulaValueType.Number, scanXUnitHelpObject, "0.0", noParameters, HelpTopicId.RepVar_Spectrum_scanMax);

        AddVariableDescription(ScanResolutionId, SpectrumVariableResources.SCAN_RESOLUTION,
            SpectrumVariableResources.SCAN_RESOLUTION_HEADER, FormulaValueType.Number, scanXUnitHelpObject, "0.0",
            noParameters, HelpTopicId.RepVar_Spectrum_scanInc);

        // The unit variables go through AddStringVariableDescription, which takes no format, unit
        // slot or parameters here.
        AddStringVariableDescription(ScanUnitId, SpectrumVariableResources.SCAN_UNIT,
            SpectrumVariableResources.SCAN_UNIT_HEADER, HelpTopicId.RepVar_Spectrum_scanUnit);

        AddVariableDescription(ScanValueId, SpectrumVariableResources.SCAN_VALUE,
            SpectrumVariableResources.SCAN_VALUE_HEADER, FormulaValueType.Number, scanXUnitHelpObject, "0.0",
            CreateAutoParameterDescription(1, 1, typeof(ScanValueParameters)),
            HelpTopicId.RepVar_Spectrum_scanValue);


        AddVariableDescription(SignalMinimumId, SpectrumVariableResources.SIGNAL_MINIMUM,
            SpectrumVariableResources.SIGNAL_MINIMUM_HEADER, FormulaValueType.Number, signalUnitHelpObject, "0.000",
            noParameters, HelpTopicId.RepVar_Spectrum_sigMin);

        AddVariableDescription(SignalMaximumId, SpectrumVariableResources.SIGNAL_MAXIMUM,
            SpectrumVariableResources.SIGNAL_MAXIMUM_HEADER, FormulaValueType.Number, signalUnitHelpObject, "0.000",
            noParameters, HelpTopicId.RepVar_Spectrum_sigMax);

        AddStringVariableDescription(SignalUnitId, SpectrumVariableResources.SIGNAL_UNIT,
            SpectrumVariableResources.SIGNAL_UNIT_HEADER, HelpTopicId.RepVar_Spectrum_sigUnit);


        // sigValue's single parameter is built by hand so it can carry the wavelength editor
        // control, unlike scanValue, which uses a generated description.
        ReportVariableParameterDescription sigValuePD = new ReportVariableParameterDescription(1, 1);
        sigValuePD.ParameterContainerType = typeof(WavelengthParameters);
        sigValuePD.EditorControlType = typeof(WavelengthParameterEditorControl);

        AddVariableDescription(SignalValueId, SpectrumVariableResources.SIGNAL_VALUE,
            SpectrumVariableResources.SIGNAL_VALUE_HEADER, FormulaValueType.Number, signalUnitHelpObject, "0.000",
            sigValuePD, HelpTopicId.RepVar_Spectrum_sigValue);

        AddVariableDescription(SignalNoiseId, SpectrumVariableResources.SIGNAL_NOISE,
            SpectrumVariableResources.SIGNAL_NOISE_HEADER, FormulaValueType.Number, signalUnitHelpObject, "0.000",
            noParameters, HelpTopicId.RepVar_Spectrum_noise);

        // Retention time has the format "0.00" and the fixed quoted string "min" in the unit slot
        // instead of a help-object constant.
        AddVariableDescription(RetentionTimeId, SpectrumVariableResources.RETENTION_TIME,
            SpectrumVariableResources.RETENTION_TIME_HEADER, FormulaValueType.Number, "\"min\"", "0.00",
            noParameters, HelpTopicId.RepVar_Spectrum_retTime);

        // Format "0" shows the extrema count with no decimals; the unit slot is an empty quoted
        // string.
        AddVariableDescription(RelativeExtremaCountId, SpectrumVariableResources.NEXTREMA,
            SpectrumVariableResources.NEXTREMA_HEADER, FormulaValueType.Number, "\"\"", "0",
            noParameters, HelpTopicId.RepVar_Spectrum_nExtrema);

        AddVariableDescription(StatisticalMomentId, SpectrumVariableResources.STATISTICAL_MOMENT,
            SpectrumVariableResources.STATISTICAL_MOMENT_HEADER, FormulaValueType.Number, scanXUnitHelpObject, "0.0",
            noParameters, HelpTopicId.RepVar_Spectrum_moment);

        AddVariableDescription(ScanIndexId, SpectrumVariableResources.SCAN_INDEX,
            SpectrumVariableResources.SCAN_INDEX_HEADER, FormulaValueType.Number, scanXUnitHelpObject, "0.0", noParameters, HelpTopicId.RepVar_Spectrum_scanIndex);


        // Both baseline variables come from the shared factory methods, so these entries match the
        // descriptions built elsewhere.
        AddVariableDescription(CreateBaselineCorrectedVariable());
        AddVariableDescription(CreateBaselineCorrectionInfoVariable());
    }

    /// <summary>
    /// Gets the category which provides formula variables for UV spectrum peaks.
    /// </summary>
    public static IReportObjectDescription UVInstance
    {
        get
        {
            // First read builds the instance. CreateUVVariables(true) also reads
            // UVInstanceWithoutSubrange, so both UV caches are filled after this.
            if (s_UVInstance == null)
            {
                s_UVInstance = new SpectrumReportCategory();
                s_UVInstance.CreateUVVariables(true);
            }

            return s_UVInstance;
        }
    }

    /// <summary>
    /// Private; used only as the result category of the UV subRange variable.
    /// </summary>
    private static IReportObjectDescription UVInstanceWithoutSubrange
    {
        get
        {
            if (s_UVInstanceWithoutSubrange == null)
            {
                s_UVInstanceWithoutSubrange = new SpectrumReportCategory();
                s_UVInstanceWithoutSubrange.CreateUVVariables(false);
            }

         return s_UVInstanceWithoutSubrange;
        }
    }
    /// <summary>
    /// Gets the category which provides formula variables for fluorescence spectrum peaks.
    /// </summary>
    public static IReportObjectDescription FluorescenceInstance
    {
        get
        {
            // First read builds the instance and, through its subRange variable, the fluorescence
            // instance without subRange as well.
            if (s_FluorescenceInstance == null)
            {
                s_FluorescenceInstance = new SpectrumReportCategory();
                s_FluorescenceInstance.CreateFluorescenceVariables(true);
            }

            return s_FluorescenceInstance;
        }
    }

    /// <summary>
    /// Private; used only as the result category of the fluorescence subRange variable. It is built
    /// with false, so it has no subRange but keeps propertyValue and propertyUnit.
    /// </summary>
    private static IReportObjectDescription FluorescenceInstanceWithoutSubrange
    {
        get
        {
            if (s_FluorescenceInstanceWithoutSubrange == null)
            {
                s_FluorescenceInstanceWithoutSubrange = new SpectrumReportCategory();
                s_FluorescenceInstanceWithoutSubrange.CreateFluorescenceVariables(false);
            }

         return s_FluorescenceInstanceWithoutSubrange;
        }
    }
}
}
