using System;

using Mivotor.Chromeleon.Help;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using static Mivotor.Common.ReportFormula.ReportValue;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod
{
  /// <summary>
  /// Report variables for MS library screening
  /// </summary>
  public class MSLibraryScreeningReportCategory : ReportCategory
  {
    #region Constants

    /// <summary>
    /// Unique identifier for the library value, which returns the
    /// name of the library selected for library screening. 
    /// </summary>
    public const string LibraryId = "library";

    /// <summary>
    /// Unique identifier for the isLibraryUsed value, which returns whether a
    /// library was checked for library screening.    
    /// </summary>
    public const string IsLibraryUsedId = "isLibraryUsed";

    /// <summary>
    /// Unique identifier for the libraryCount value, which returns the
    /// total number of spectral libraries.    
    /// </summary>
    public const string LibraryCountId = "libraryCount";

    /// <summary>
    /// Unique identifier for the searchType value, which returns the
    /// search type used for library screening.   
    /// </summary>
    public const string SearchTypeId = "searchType";

    /// <summary>
    /// Unique identifier for the searchWithMolWeight value, which returns
    /// whether a search was performed using molecular weight.  
    /// </summary>
    public const string SearchWithMolWeightId = "searchWithMolWeight";

    /// <summary>
    /// Unique identifier for the molWeight value, which returns the
    /// molecular weight for a library screening is performed.  
    /// </summary>
    public const string MolWeightId = "molWeight";

    /// <summary>
    /// Unique identifier for the reverseSearch value, which returns whether
    /// a reverse search was performed.  
    /// </summary>
    public const string ReverseSearchId = "reverseSearch";

    /// <summary>
    /// Unique identifier for the matchThreshold value, which returns the
    /// match threshold used for the library search.  
    /// </summary>
    public const string MatchThresholdId = "matchThreshold";

    /// <summary>
    /// Unique identifier for the reverseMatchThreshold value, which returns the
    /// reverse match threshold used for the library screening.  
    /// </summary>
    public const string ReverseMatchThresholdId = "reverseMatchThreshold";

    /// <summary>
    /// Unique identifier for the  probThreshold value, which returns the
    /// probability threshold when using the Search Type of MCLFIT.  
    /// </summary>
    public const string ProbabilityThresholdId = "probThreshold";

    #endregion Constants

    /// <summary>
    /// Created on first access through NeutralInstance and reused afterwards. The constructor is
    /// private, so instances are only made inside this class.
    /// </summary>
    private static MSLibraryScreeningReportCategory m_NeutralInstance = null;

    /// <summary>
    /// The singleton neutral instance
    /// </summary>
    public static MSLibraryScreeningReportCategory NeutralInstance
    {
      get
      {
        if ( m_NeutralInstance == null )
          m_NeutralInstance = new MSLibraryScreeningReportCategory();
        return m_NeutralInstance;
      }
    }

    /// <summary>
    /// Initialization.
    /// </summary>
    private MSLibraryScreeningReportCategory ()
      : 
      base (
            MSLibraryScreeningVariableResources.MSLibraryScreeningCategory,
            HelpTopicId.RepVar_MSLibraryScreening
           )
    {
      // Each id passed to the Add calls must differ from every other id in this category. Only
      // Library and IsLibraryUsed take parameters, and every other variable uses NoParameters.
      // Library uses SpectraLibraryParameters with an automatically created parameter description.
      AddVariableDescription (
            LibraryId,
            MSLibraryScreeningVariableResources.Library,
            MSLibraryScreeningVariableResources.LibraryHeader,
            ReportValue.ValueType.String,
            "\"\"",
            Constants.GeneralFormat,
            CreateAutoParameterDescription (0, 1, typeof (SpectraLibraryParameters)),
            HelpTopicId.RepVar_MSLibraryScreening_library);

      // Here the library is chosen through ByNameOrNumberParameters, either by name or by ordinal
      // number. SelectMSLibraryParameterEditorControl edits the choice instead of a generated
      // editor.
      AddVariableDescription (
            IsLibraryUsedId,
            MSLibraryScreeningVariableResources.IsLibraryUsed,
            MSLibraryScreeningVariableResources.IsLibraryUsedHeader,
            ReportValue.ValueType.Bool,
            "\"\"",
            Constants.GeneralFormat,
            new ReportVariableParameterDescription (1, 2)
            {
              ParameterContainerType = typeof (ByNameOrNumberParameters),
              EditorControlType = typeof (SelectMSLibraryParameterEditorControl)
            },
            HelpTopicId.RepVar_MSLibraryScreening_isLibraryUsed );

      // Takes no parameters, because the count covers all spectral libraries rather than a
      // selected one.
      AddVariableDescription (
            LibraryCountId,
            MSLibraryScreeningVariableResources.LibraryCount,
            MSLibraryScreeningVariableResources.LibraryCountHeader,
            ReportValue.ValueType.Integer,
            "\"\"",
            "0",
            NoParameters,
            HelpTopicId.RepVar_MSLibraryScreening_libraryCount);

      // Search type is the only variable added through the shorter string helper, which takes no
      // type, format or parameter arguments.
      AddStringVariableDescription (
            SearchTypeId,
            MSLibraryScreeningVariableResources.SearchType,
            MSLibraryScreeningVariableResources.SearchTypeHeader,
            HelpTopicId.RepVar_MSLibraryScreening_searchType);

      AddVariableDescription (
            SearchWithMolWeightId,
            MSLibraryScreeningVariableResources.SearchWithMolWeight,
            MSLibraryScreeningVariableResources.SearchWithMolWeightHeader,
            ReportValue.ValueType.Bool,
            "\"\"",
            Constants.GeneralFormat,
            NoParameters,
            HelpTopicId.RepVar_MSLibraryScreening_searchWithMolWeight);

      // The integer variables here use the format "0", so a value such as 250 is shown as 250 with
      // no decimal places.
      AddVariableDescription (
            MolWeightId,
            MSLibraryScreeningVariableResources.MolWeight,
            MSLibraryScreeningVariableResources.MolWeightHeader,
            ReportValue.ValueType.Integer,
            "\"\"",
            "0",
            NoParameters,
            HelpTopicId.RepVar_MSLibraryScreening_molWeight);

      AddVariableDescription (
            ReverseSearchId,
            MSLibraryScreeningVariableResources.ReverseSearch,
            MSLibraryScreeningVariableResources.ReverseSearchHeader,
            ReportValue.ValueType.Bool,
            "\"\"",
            Constants.GeneralFormat,
            NoParameters,
            HelpTopicId.RepVar_MSLibraryScreening_reverseSearch);

      AddVariableDescription (
           MatchThresholdId,
           MSLibraryScreeningVariableResources.MatchThreshold,
           MSLibraryScreeningVariableResources.MatchThresholdHeader,
           ReportValue.ValueType.Integer,
           "\"\"",
           "0",
           NoParameters,
           HelpTopicId.RepVar_MSLibraryScreening_matchThreshold);

      AddVariableDescription (
           ReverseMatchThresholdId,
           MSLibraryScreeningVariableResources.ReverseMatchThreshold,
           MSLibraryScreeningVariableResources.ReverseMatchThresholdHeader,
           ReportValue.ValueType.Integer,
           "\"\"",
           "0",
           NoParameters,
           HelpTopicId.RepVar_MSLibraryScreening_reverseMatchThreshold);

      // Unlike the other variables, this one passes a percent sign and the two-decimal format
      // "0.00". According to its id constant, it applies to the MCLFIT search type.
      AddVariableDescription (
         ProbabilityThresholdId,
         MSLibraryScreeningVariableResources.ProbabilityThreshold,
         MSLibraryScreeningVariableResources.ProbabilityThresholdHeader,
         ReportValue.ValueType.Integer,
         "\"%\"",
         "0.00",
         NoParameters,
         HelpTopicId.RepVar_MSLibraryScreening_probabilityThreshold);
    }
  }
}
