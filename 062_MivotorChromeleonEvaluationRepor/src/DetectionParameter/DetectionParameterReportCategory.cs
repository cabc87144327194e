/*
 * Builds the set of report variable descriptions for a processing method's peak detection
 * parameters and registers them in this report category. Variables fall into three groups: common
 * ones, ones for the classic algorithm (the Chromeleon6 group) and ones for the Cobra/smart
 * algorithm. The constructor adds only the groups that fit the method's detection algorithm, or
 * all of them when there is no method. A nested Builder holds the type converters and type
 * definitions, taken from the method or from defaults. It turns each parameter into a
 * ReportVariableDescription whose unit and format come from the parameter's numeric type.
 * NeutralInstance lazily creates and caches one instance with no method that adds hint suffixes,
 * while GetInstance builds a new instance for each method.
 */
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using System.ComponentModel;
using System.Globalization;
using ReportValueType = Mivotor.Common.ReportFormula.ReportValue.ValueType;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.DetectionParameter
{
  /// <summary>describe the variables included in the pack report variables DetectionParameterReportCategory</summary>
  /// <remarks>
  /// please be aware of the following convention related to hierarchical variable names:
  /// variables in a packed category are identified in chm world by the full name of the variable preceded by the id of the category pack
  /// </remarks>
  public class DetectionParameterReportCategory : ReportCategory
  {
    #region Private Types

    /// <summary>
    /// Holds the per-instance lookup state, so the category constructor can add each variable with
    /// one call. Every Add method sends its description to m_Category through
    /// AddVariableDescription.
    /// </summary>
    private class Builder
    {
      #region Private members

      /// <summary>
      /// When true, AppendHint adds the algorithm hint to display names. The neutral instance sets
      /// this, because its names list parameters of both algorithms side by side.
      /// </summary>
      private bool m_UseSuffix;
      private DetectionParameterReportCategory m_Category;
      private TypeConverter m_Chromeleon6Converter;
      private TypeConverter m_CobraConverter;
      /// <summary>
      /// One parameter description, built once and shared by every variable made with AddVariable,
      /// AddChromeleon6Variable and the enum-based AddCobraVariable. The category constructor also
      /// gets it through TimeParameters. The property-based AddCobraVariable uses
      /// ReportCategory.NoParameters instead.
      /// </summary>
      private ReportVariableParameterDescription m_Parameters;

      /// <summary>
      /// Type definitions keyed by the ToString() name of a parameter enum value, so AddVariable
      /// and AddCobraVariable look types up as m_Chromeleon6Types[parameter.ToString ()].
      /// </summary>
      private ReadOnlyDictionary<string, IType> m_Chromeleon6Types;
      private ReadOnlyDictionary<string, IType> m_CobraTypes;

      #endregion

      #region Public Properties

      /// <summary>
      /// Exposes the shared parameter description, so the constructor can give it to the
      /// part-of-peak-group variable that it builds without the builder.
      /// </summary>
      public IReportVariableParameterDescription TimeParameters
      {
        get
        {
          return m_Parameters;
        }
      }

      #endregion

      #region Construction

      public Builder ( DetectionParameterReportCategory category, IProcessingMethod method, bool useSuffix )
      {
        m_UseSuffix = useSuffix;
        m_Category = category;

        m_Parameters = new ReportVariableParameterDescription ( 0, 1 );
        // The container and editor types set here go with the shared description to every variable
        // that uses it.
        m_Parameters.ParameterContainerType = typeof ( OptionalTimeParameterDescription );
        m_Parameters.EditorControlType = typeof ( DetectionParameterParameterEditorControl );

        // These converters turn the enum values into the display strings used as variable names
        // and quoted headers.
        m_Chromeleon6Converter = TypeDescriptor.GetConverter ( typeof ( DetectionParameterName ) );
        m_CobraConverter = TypeDescriptor.GetConverter ( typeof ( SmartDetectionParameterName ) );

        // With a method, the types come from its own "ParameterValue" field definitions, so units
        // and digits follow that method. Without one, they come from the DetectionDefaults and
        // SmartDetectionDefaults singletons.
        if ( method != null )
        {
          IField field = method.DetectionSettings.FieldCollection["ParameterValue"];
          m_Chromeleon6Types = field.TypeDefinitionCollection;
          IField cobraField = method.SmartDetection.SmartDetectionSettings.FieldCollection["ParameterValue"];
          m_CobraTypes = cobraField.TypeDefinitionCollection;
        }
        else
        {
          m_Chromeleon6Types = DetectionDefaults.Instance.FieldTypes["ParameterValue"];
          m_CobraTypes = SmartDetectionDefaults.Instance.FieldTypes["ParameterValue"];
        }
      }

      #endregion

      /// <summary>
      /// Returns the name unchanged unless m_UseSuffix is set. For example, name "N" with hint "H"
      /// gives "N H" when the flag is on and "N" when it is off.
      /// </summary>
      public string AppendHint ( string variableName, string hint )
      {
        if ( m_UseSuffix )
        {
          return variableName + " " + hint;
        }

        return variableName;
      }

      /// <summary>
      /// Writes the unit as report expression text (a quoted literal or a chm.signalUnit
      /// reference), not as a plain string. A null or non-numeric type keeps the defaults: the
      /// empty quoted literal "" and the general format.
      /// </summary>
      private void GetUnitAndFormat ( IType type, DisplayType valueType, out string unit, out string format )
      {
        unit = "\"\"";
        format = Constants.GeneralFormat;

        var numericType = type as ITypeNumeric;
        if ( numericType != null )
        {
          switch ( valueType )
          {
            // Only Numeric display uses the type's default unit and its Digits. Enum display, and
            // any other value, keeps the general format and the empty unit literal.
            case DisplayType.Numeric:
              string defaultUnit = numericType.DefaultUnit;
              // A null or empty default unit leaves the unit as "", while the format still comes
              // from Digits.
              if ( !string.IsNullOrEmpty ( defaultUnit ) )
              {
                // A unit starting with "Signal" is tied to the signal's own unit. For example,
                // "Signal*min" becomes chm.signalUnit+"*min", and plain "Signal" becomes
                // chm.signalUnit alone. The ordinal comparison keeps culture rules out of the
                // prefix match.
                if ( defaultUnit.StartsWith ( "Signal", System.StringComparison.Ordinal ) )
                {
                  defaultUnit = defaultUnit.Substring ( "Signal".Length );
                  if ( defaultUnit.Length > 0 )
                  {
                    unit = string.Format ( CultureInfo.InvariantCulture, "{0}+\"{1}\"", "chm.signalUnit", defaultUnit );
                  }
                  else
                  {
                    unit = "chm.signalUnit";
                  }
                }
                else
                {
                  // Any other unit is emitted as a quoted literal, so the formula reads it as
                  // text.
                  unit = defaultUnit.Quote ();
                }
              }
              format = FormatUtilities.GetFormat ( numericType.Digits );
              break;
            case DisplayType.Enum:
            default:
              format = Constants.GeneralFormat;
              break;
          }
        }
      }

      /// <summary>
      /// Adds a variable shared by both algorithms, so its name gets no hint. The report value type
      /// is always Numeric. DisplayType only decides how unit and format are derived.
      /// </summary>
      public void AddVariable ( string id, DisplayType valueType, DetectionParameterName parameter, HelpTopicId helpTopicId )
      {
        IType type = m_Chromeleon6Types[parameter.ToString ()];
        string variableName = m_Chromeleon6Converter.ConvertToString ( parameter );
        string unit, format;
        GetUnitAndFormat ( type, valueType, out unit, out format );
        var rvd = new ReportVariableDescription ( id, variableName, ReportUtilities.QuoteHeader ( variableName ), ReportValueType.Numeric, unit,
          format, m_Parameters, ( int ) helpTopicId );
        m_Category.AddVariableDescription ( rvd );
      }

      /// <summary>
      /// Same as AddVariable, except the display name and header carry the classic-only hint when
      /// m_UseSuffix is set.
      /// </summary>
      public void AddChromeleon6Variable ( string id, DisplayType valueType, DetectionParameterName parameter, HelpTopicId helpTopicId )
      {
        IType type = m_Chromeleon6Types[parameter.ToString ()];
        string variableName = AppendHint ( m_Chromeleon6Converter.ConvertToString ( parameter ), DetectionParameterVariableResources.OnlyForClassicDetectionAlgorithnm );
        string unit, format;
        GetUnitAndFormat ( type, valueType, out unit, out format );
        var rvd = new ReportVariableDescription ( id, variableName, ReportUtilities.QuoteHeader ( variableName ), ReportValueType.Numeric, unit,
          format, m_Parameters, ( int ) helpTopicId );
        m_Category.AddVariableDescription ( rvd );
      }

      public void AddCobraVariable ( string id, DisplayType valueType, HelpTopicId helpTopicId, SmartDetectionParameterName parameter )
      {
        // The `as` cast yields null for a non-numeric type definition, and GetUnitAndFormat then
        // falls back to the empty unit and the general format.
        ITypeNumeric type = m_CobraTypes[parameter.ToString ()] as ITypeNumeric;
        string variableName = AppendHint ( m_CobraConverter.ConvertToString ( parameter ), DetectionParameterVariableResources.OnlyForCobraDetectionAlgorithnm );
        string unit, format;
        GetUnitAndFormat ( type, valueType, out unit, out format );
        var rvd = new ReportVariableDescription ( id, variableName, ReportUtilities.QuoteHeader ( variableName ),
          ReportValueType.Numeric, unit, format, m_Parameters, ( int ) helpTopicId );
        m_Category.AddVariableDescription ( rvd );
      }

      /// <summary>
      /// For smart detection properties whose types are passed in, not looked up in the
      /// ParameterValue collection. The name comes from the property's globalized DisplayName and
      /// the header from its ShortName, each with the Cobra hint. The value type is String, with no
      /// parameters.
      /// </summary>
      public void AddCobraVariable ( string id, IType type, DisplayType valueType, GlobalizedPropertyAttributeInfo attributeInfo, string propertyName, HelpTopicId helpTopic )
      {
        string unit, format;
        GetUnitAndFormat ( type, valueType, out unit, out format );
        var rvd = new ReportVariableDescription ( id,
          AppendHint ( attributeInfo.GetPropertyAttributeValue ( propertyName, GlobalizedPropertyAttributeType.DisplayName ), DetectionParameterVariableResources.OnlyForCobraDetectionAlgorithnm ),
          ReportUtilities.QuoteHeader ( AppendHint ( attributeInfo.GetPropertyAttributeValue ( propertyName, GlobalizedPropertyAttributeType.ShortName ), DetectionParameterVariableResources.OnlyForCobraDetectionAlgorithnm ) ),
          ReportValueType.String, unit, format, ReportCategory.NoParameters, ( int ) helpTopic );
        m_Category.AddVariableDescription ( rvd );
      }
    }

    /// <summary>
    /// Used only by GetUnitAndFormat to pick between unit and digit handling and the plain general
    /// format.
    /// </summary>
    private enum DisplayType
    {
      Numeric,
      Enum
    }

    #endregion

    #region Public Members

    public const string MinimumAreaId = "minArea";
    public const string MaximumAreaRejectId = "maxAreaRj";
    public const string MinimumHeightId = "minHeight";
    public const string MaximumHeightRejectId = "maxHeightRj";
    public const string MinimumWidthId = "minWidth";
    public const string MaximumWidthId = "maxWidth";
    public const string RiderThresholdId = "riderMin";
    public const string MaximumRiderRatioId = "riderRatio";
    public const string RiderSkimmingId = "riderSkim";
    public const string PeakShoulderThresholdId = "shoulderThrshld";
    public const string FrontRidersToMainId = "frontRiderToMain";
    public const string DetectNegativePeaksId = "negDetect";
    public const string LockBaselineId = "lockBl";
    public const string ValleyToValleyId = "valval";
    public const string InhibitIntegrationId = "noInteg";
    public const string SensitivityId = "noise";
    public const string PeakSliceId = "filter";
    public const string FrontingSensitivityFactorId = "frontFac";
    public const string TailingSensitivityFactorId = "tailFac";
    public const string PartOfPeakGroupId = "isInGroup";
    public const string VoidVolumeTreatmentId = "voidVolumeTreatment";
    public const string BaselineNoiseStartTimeId = "baselineNoiseStartTime";
    public const string BaselineNoiseEndTimeId = "baselineNoiseEndTime";
    public const string BaselineNoiseAutoRangeId = "baselineNoiseAutoRange";
    public const string BaselineTypeId = "baselineType";
    public const string MinimumBaselineBoxWidthId = "minBaselineBoxWidth";
    public const string MinimumSignalNoiseRatioId = "minSignalNoiseRatio";
    public const string MinimumRelativeHeightId = "minRelativeHeight";
    public const string MinimumRelativeAreaId = "minRelativeArea";
    public const string DetectShoulderPeaksId = "detShoulderPeaks";
    public const string MinimumRiderRatioId = "minRiderRatio";
    public const string ConsiderVoidPeakId = "considerVoidPeak";
    public const string CobraSmoothingWidthId = "smoothingWidth";
    public const string RiderDetectionId = "riderDetection";
    public const string SnapBaselineId = "snapBaseline";


    /// <summary>
    /// Gets a variation of the DetectionParameterReportCategory with suffix
    /// </summary>
    public static IReportObjectDescription NeutralInstance
    {
      // Built on first access with no method and suffixes on, then the same object is returned on
      // every later access.
      get
      {
        if ( s_NeutralInstance == null )
        {
          s_NeutralInstance = new DetectionParameterReportCategory ( null, true );
        }
        return ( s_NeutralInstance );
      }
    }

    /// <summary>
    /// Gets the specific DetectionParameterReportCategory 
    /// </summary>
    /// <param name="processingMethod">this instance is used to get the data types</param>
    /// <returns>the specific DetectionParameterReportCategory </returns>
    public static IReportObjectDescription GetInstance ( IProcessingMethod processingMethod )
    {
      // A null method goes to the cached neutral instance, so only a real method leads to a new
      // category below.
      if ( processingMethod == null )
      {
        return NeutralInstance;
      }

      // processingMethod is non-null here, so useSuffix is false and the names carry no algorithm
      // hint.
      return new DetectionParameterReportCategory ( processingMethod, processingMethod == null );
    }
    #endregion

    #region implementation

    private DetectionParameterReportCategory ( IProcessingMethod method, bool useSuffix )
      : base ( DetectionParameterVariableResources.NAME_DETECTIONPARAMETERS_CATEGORY, HelpTopicId.RepVar_DetectionParameters )
    {
      // A null method leaves mode without a value, and both blocks below then run, so the neutral
      // instance lists every variable.
      DetectionAlgorithmMode? mode = method == null ? null : method.DetectionAlgorithm;
      Builder builder = new Builder ( this, method, useSuffix );

      // Common parameters are added whatever the detection algorithm.
      builder.AddVariable ( MinimumAreaId, DisplayType.Numeric, DetectionParameterName.MinimumArea, HelpTopicId.RepVar_DetectionParameter_minArea );
      builder.AddVariable ( MinimumHeightId, DisplayType.Numeric, DetectionParameterName.MinimumHeight, HelpTopicId.RepVar_DetectionParameter_minHeight );
      builder.AddVariable ( MinimumWidthId, DisplayType.Numeric, DetectionParameterName.MinimumWidth, HelpTopicId.RepVar_DetectionParameter_minWidth );
      builder.AddVariable ( MaximumWidthId, DisplayType.Numeric, DetectionParameterName.MaximumWidth, HelpTopicId.RepVar_DetectionParameter_maxWidth );
      builder.AddVariable ( MaximumRiderRatioId, DisplayType.Numeric, DetectionParameterName.MaximumRiderRatio, HelpTopicId.RepVar_DetectionParameter_riderRatio );
      builder.AddVariable ( RiderSkimmingId, DisplayType.Enum, DetectionParameterName.RiderSkimming, HelpTopicId.RepVar_DetectionParameter_riderSkim );
      builder.AddVariable ( DetectNegativePeaksId, DisplayType.Enum, DetectionParameterName.DetectNegativePeaks, HelpTopicId.RepVar_DetectionParameter_negDetect );
      builder.AddVariable ( InhibitIntegrationId, DisplayType.Enum, DetectionParameterName.InhibitIntegration, HelpTopicId.RepVar_DetectionParameter_noInteg );
      builder.AddVariable ( FrontingSensitivityFactorId, DisplayType.Numeric, DetectionParameterName.FrontingSensitivityFactor, HelpTopicId.RepVar_DetectionParameter_frontFac );
      builder.AddVariable ( TailingSensitivityFactorId, DisplayType.Numeric, DetectionParameterName.TailingSensitivityFactor, HelpTopicId.RepVar_DetectionParameter_tailFac );

      // Built directly, not through the builder: a String value with fixed resource names, no
      // hint, no unit and the shared time parameters.
      ReportVariableDescription rvd = new ReportVariableDescription ( PartOfPeakGroupId, DetectionParameterVariableResources.PartOfPeakGroup_DisplayName, DetectionParameterVariableResources.PartOfPeakGroup_ShortName, ReportValueType.String,
          "\"\"", Constants.GeneralFormat, builder.TimeParameters, ( int ) HelpTopicId.RepVar_DetectionParameter_isInGroup );
      AddVariableDescription ( rvd );
      // Classic-only parameters: added when there is no mode or the mode is Classic. Their names
      // get the classic hint only when suffixes are on.
      if ( !mode.HasValue || mode.Value == DetectionAlgorithmMode.Classic )
      {
        builder.AddChromeleon6Variable ( MaximumAreaRejectId, DisplayType.Numeric, DetectionParameterName.MaximumAreaReject, HelpTopicId.RepVar_DetectionParameter_maxAreaRj );
        builder.AddChromeleon6Variable ( MaximumHeightRejectId, DisplayType.Numeric, DetectionParameterName.MaximumHeightReject, HelpTopicId.RepVar_DetectionParameter_maxHeightRj );
        builder.AddChromeleon6Variable ( RiderThresholdId, DisplayType.Numeric, DetectionParameterName.RiderThreshold, HelpTopicId.RepVar_DetectionParameter_riderMin );
        builder.AddChromeleon6Variable ( PeakShoulderThresholdId, DisplayType.Numeric, DetectionParameterName.PeakShoulderThreshold, HelpTopicId.RepVar_DetectionParameter_shoulderThrshld );
        builder.AddChromeleon6Variable ( FrontRidersToMainId, DisplayType.Enum, DetectionParameterName.FrontRidersToMainPeak, HelpTopicId.RepVar_DetectionParameter_frontRiderToMain );
        builder.AddChromeleon6Variable ( LockBaselineId, DisplayType.Enum, DetectionParameterName.LockBaseline, HelpTopicId.RepVar_DetectionParameter_lockBl );
        builder.AddChromeleon6Variable ( ValleyToValleyId, DisplayType.Enum, DetectionParameterName.ValleyToValley, HelpTopicId.RepVar_DetectionParameter_valval );
        builder.AddChromeleon6Variable ( SensitivityId, DisplayType.Numeric, DetectionParameterName.Sensitivity, HelpTopicId.RepVar_DetectionParameter_noise );
        builder.AddChromeleon6Variable ( PeakSliceId, DisplayType.Numeric, DetectionParameterName.PeakSlice, HelpTopicId.RepVar_DetectionParameter_filter );
        builder.AddChromeleon6Variable ( VoidVolumeTreatmentId, DisplayType.Enum, DetectionParameterName.VoidVolumeTreatment, HelpTopicId.RepVar_DetectionParameter_voidVolumeTreatment );
      }
      // Smart-only parameters: added when there is no mode or the mode is Smart. For the neutral
      // instance both this block and the classic one run.
      if ( !mode.HasValue || mode.Value == DetectionAlgorithmMode.Smart )
      {
        GlobalizedPropertyAttributeInfo cobraAttributeInfo = new GlobalizedPropertyAttributeInfo ( typeof ( SmartDetection ) );
        GlobalizedPropertyAttributeInfo baselineNoiseAttributeInfo = new GlobalizedPropertyAttributeInfo( typeof( BaselineNoiseRange ) );
        IType baselineStartDefaultType;
        IType baselineEndDefaultType;
        IType smoothingDefaultType;
        IType considerVoidDefaultType;

        // These four types don't come from the ParameterValue collection. They come from the
        // method's smart detection objects or, without a method, from freshly created default
        // types.
        if ( method != null )
        {
          ISmartDetection sd = method.SmartDetection;
          IBaselineNoiseRange baselineNoise = sd.BaselineNoiseRange;
          baselineStartDefaultType = baselineNoise.StartTime.ChromeleonType;
          baselineEndDefaultType = baselineNoise.EndTime.ChromeleonType;
          smoothingDefaultType = sd.CobraSmoothingWidth.ChromeleonType;
          considerVoidDefaultType = sd.ConsiderVoidPeak.ChromeleonType;
        }
        else
        {
          baselineStartDefaultType = BaselineNoiseRange.CreateStartTimeDefaultType ();
          baselineEndDefaultType = BaselineNoiseRange.CreateEndTimeDefaultType ();
          smoothingDefaultType = SmartDetection.CreateCobraSmoothingWidthDefaultType ();
          considerVoidDefaultType = SmartDetection.CreateConsiderVoidPeakDefaultType ();
        }
        // Baseline noise start and end use the property-based overload, so their names come from
        // BaselineNoiseRange attributes and their units from the given types.
        builder.AddCobraVariable ( BaselineNoiseStartTimeId, baselineStartDefaultType,
          DisplayType.Numeric, baselineNoiseAttributeInfo, BaselineNoiseRange.PropertyStartTime,
          HelpTopicId.RepVar_DetectionParameter_baselineNoiseStartTime );
        builder.AddCobraVariable ( BaselineNoiseEndTimeId, baselineEndDefaultType,
          DisplayType.Numeric, baselineNoiseAttributeInfo, BaselineNoiseRange.PropertyEndTime,
          HelpTopicId.RepVar_DetectionParameter_baselineNoiseEndTime );

        // Auto range has no type to look at, so it is built inline with the empty unit literal and
        // the general format. Its names still get the Cobra hint like the other property-based
        // variables.
        ReportVariableDescription baselieNoiseAutoRangeRvd = new ReportVariableDescription ( BaselineNoiseAutoRangeId,
          builder.AppendHint ( baselineNoiseAttributeInfo.GetPropertyAttributeValue ( BaselineNoiseRange.PropertyAutoRange, GlobalizedPropertyAttributeType.DisplayName ),
            DetectionParameterVariableResources.OnlyForCobraDetectionAlgorithnm ),
          ReportUtilities.QuoteHeader ( builder.AppendHint ( baselineNoiseAttributeInfo.GetPropertyAttributeValue ( BaselineNoiseRange.PropertyAutoRange, GlobalizedPropertyAttributeType.ShortName ),
            DetectionParameterVariableResources.OnlyForCobraDetectionAlgorithnm ) ),
          ReportValueType.String, "\"\"", Constants.GeneralFormat,
          ReportCategory.NoParameters, ( int ) HelpTopicId.RepVar_DetectionParameter_baselineNoiseAutoRange );
        AddVariableDescription ( baselieNoiseAutoRangeRvd );

        // These parameters are looked up by enum name in m_CobraTypes and share the time parameter
        // description.
        builder.AddCobraVariable ( BaselineTypeId, DisplayType.Enum, HelpTopicId.RepVar_DetectionParameter_baselineType, SmartDetectionParameterName.BaselineType );
        builder.AddCobraVariable ( MinimumBaselineBoxWidthId, DisplayType.Numeric, HelpTopicId.RepVar_DetectionParameter_minBaselineBoxWidth, SmartDetectionParameterName.MinimumBaselineBoxWidth );
        builder.AddCobraVariable ( MinimumSignalNoiseRatioId, DisplayType.Numeric, HelpTopicId.RepVar_DetectionParameter_minSignalNoiseRatio, SmartDetectionParameterName.MinimumSignalNoiseRatio );
        builder.AddCobraVariable ( MinimumRelativeHeightId, DisplayType.Numeric, HelpTopicId.RepVar_DetectionParameter_minRelativeHeight, SmartDetectionParameterName.MinimumRelativeHeight );
        builder.AddCobraVariable ( MinimumRelativeAreaId, DisplayType.Numeric, HelpTopicId.RepVar_DetectionParameter_minRelativeArea, SmartDetectionParameterName.MinimumRelativeArea );
        builder.AddCobraVariable ( DetectShoulderPeaksId, DisplayType.Enum, HelpTopicId.RepVar_DetectionParameter_detShoulderPeaks, SmartDetectionParameterName.DetectShoulderPeaks );
        builder.AddCobraVariable ( MinimumRiderRatioId, DisplayType.Numeric, HelpTopicId.RepVar_DetectionParameter_minRiderRatio, SmartDetectionParameterName.MinimumRiderRatio );
        // Consider-void-peak and smoothing width pass DisplayType.Enum, so their types affect
        // nothing: each gets the empty unit and the general format.
        builder.AddCobraVariable ( ConsiderVoidPeakId, considerVoidDefaultType,
          DisplayType.Enum, cobraAttributeInfo, SmartDetection.PropertyConsiderVoidPeak,
          HelpTopicId.RepVar_DetectionParameter_considerVoidPeak );
        builder.AddCobraVariable ( CobraSmoothingWidthId, smoothingDefaultType, 
          DisplayType.Enum, cobraAttributeInfo, SmartDetection.PropertyCobraSmoothingWidth,
          HelpTopicId.RepVar_DetectionParameter_smoothingWidth );
        builder.AddCobraVariable(RiderDetectionId, DisplayType.Enum, 
          HelpTopicId.RepVar_DetectionParameter_riderDetection, SmartDetectionParameterName.RiderDetection);
        builder.AddCobraVariable(SnapBaselineId, DisplayType.Enum, 
          HelpTopicId.RepVar_DetectionParameter_snapBaseline, SmartDetectionParameterName.SnapBaseline);
      }
    }

    /// <summary>
    /// Backing field for NeutralInstance; it stays null until that property is first read.
    /// </summary>
    private static DetectionParameterReportCategory s_NeutralInstance;
    #endregion
  }
}
