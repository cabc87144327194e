/*
 * Builds, once, the description of the peptide report category: the list of variables a report
 * formula can use under it. Each variable carries an identifier, labels, value type, unit, display
 * format, parameters and help topic. Name, window, chemical formula and molecular mass take their
 * texts from properties of the Data.Component type, while the rest use peptide or component
 * resources. The scoring variables are created by their scoring classes. The isotope variable
 * takes an isotope index and yields an object of the isotope category. The single instance is
 * created on demand through NeutralInstance.
 */
using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.CompositeScoring;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Component;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.Globalization;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peptide
{
  /// <summary>
  /// Peptide category.
  /// </summary>
  public class PeptideReportCategory :  ReportCategory
  {
    /// <summary>
    /// These are the identifier strings registered below. Renaming one changes the name that
    /// formulas must use to reach the variable.
    /// </summary>
    public const string NameId = "name";
    public const string RetentionTimeId = "retentionTime";
    public const string WindowId = "window";
    public const string ChemFormulaId = "chemFormula";
    public const string MolecularMassId = "molecularMass";
    public const string NumChargeStatesId = "numChargeStates";
    public const string ChargeId = "charge";
    public const string SimIsoDistribId = "simIsoDistrib";
    public const string NumberSimIsoDistribId = "nSimIsoDistrib";
    public const string RealIsoDistribId = "realIsoDistrib";
    public const string NumberRealIsoDistribId = "nRealIsoDistrib";
    public const string IsotopeId = "isotope";

    /// <summary>
    /// Private, so NeutralInstance is the only way to obtain the category.
    /// </summary>
    private PeptideReportCategory()
      : base( PeptideVariableResources.CategoryName, HelpTopicId.RepVar_Peptide )
    {
      // This reads property attribute information from Data.Component. The property names passed
      // with it below ("Name", "Window", ...) refer to that type.
      var gpInfo = new GlobalizedPropertyAttributeInfo( typeof( Mivotor.Chromeleon.Data.Component ) );

      AddStringVariableDescription( gpInfo, "Name", NameId, HelpTopicId.RepVar_Component_name );
      
      // Retention time shows with three decimals in minutes, so 12.3456 displays as 12.346.
      AddVariableDescription( RetentionTimeId, ComponentVariableResources.RETENTION_TIME, PeptideVariableResources.RetentionTime_Header,
                              ReportValue.ValueType.Double, "\"min\"", "0.000", NoParameters, HelpTopicId.RepVar_Component_retention_time );

      AddStringVariableDescription( gpInfo, "Window", WindowId, HelpTopicId.RepVar_Component_window );

      AddStringVariableDescription( gpInfo, "ChemicalFormula", ChemFormulaId, HelpTopicId.RepVar_Component_chemFormula );

      // The text comes from the MolecularWeight property, although the variable identifier is
      // molecularMass. The value has six decimals in amu.
      AddVariableDescription( gpInfo, "MolecularWeight", MolecularMassId,
                              ReportValue.ValueType.Double, "\"amu\"", "0.000000", NoParameters, HelpTopicId.RepVar_Component_calculated_mass );

      AddVariableDescription( NumChargeStatesId, PeptideVariableResources.NumChargeStates, PeptideVariableResources.NumChargeStates_Header,
                              ReportValue.ValueType.Double, "\"\"", "0", NoParameters, HelpTopicId.RepVar_Peptide_numChargeStates );

      AddVariableDescription( ChargeId, PeptideVariableResources.Charge, PeptideVariableResources.Charge_Header,
                              ReportValue.ValueType.Double, "\"\"", "0", NoParameters, HelpTopicId.RepVar_Peptide_charge );

      // The scoring variable descriptions are built entirely by their scoring classes and added
      // unchanged to this category.
      IReportVariableDescription isoDotProductVar = IsoDotProductScoring.CreateIsoDotProduct();
      this.AddVariableDescription( isoDotProductVar );

      IReportVariableDescription massAccuracyVar = MassAccuracyScoring.CreateMassAccuracy( true );
      this.AddVariableDescription( massAccuracyVar );

      IReportVariableDescription peakApexStdDevVar = ApexAlignmentScoring.CreatePeakApexStdDev( true );
      this.AddVariableDescription( peakApexStdDevVar );

      // The compScore identifier is passed explicitly here, unlike the other scoring variables.
      IReportVariableDescription compScoreVar = CompScoreReportVariable.CreateCompScore( true, "compScore" );
      this.AddVariableDescription( compScoreVar );
      
      // The simulated and real distribution values are percentages with two decimals and take a
      // confirming peak isotope parameter. Their count variables use "0" and take no parameters.
      AddVariableDescription( SimIsoDistribId, PeptideVariableResources.SimIsoDistrib, PeptideVariableResources.SimIsoDistrib_Header,
                              ReportValue.ValueType.Double, "\"%\"", "0.00", ConfirmingPeakIndexParameter.Isotope.Create( true ),
                              HelpTopicId.RepVar_Peptide_simIsoDistrib );

      AddVariableDescription( NumberSimIsoDistribId, PeptideVariableResources.NumberSimIsoDistrib, PeptideVariableResources.NumberSimIsoDistrib_Header,
                              ReportValue.ValueType.Double, "\"\"", "0", NoParameters, HelpTopicId.RepVar_Peptide_numberSimIsoDistrib );
      
      AddVariableDescription( RealIsoDistribId, PeptideVariableResources.RealIsoDistrib, PeptideVariableResources.RealIsoDistrib_Header,
                              ReportValue.ValueType.Double, "\"%\"", "0.00", ConfirmingPeakIndexParameter.Isotope.Create( true ),
                              HelpTopicId.RepVar_Peptide_realIsoDistrib );

      AddVariableDescription( NumberRealIsoDistribId, PeptideVariableResources.NumberRealIsoDistrib, PeptideVariableResources.NumberRealIsoDistrib_Header,
                              ReportValue.ValueType.Double, "\"\"", "0", NoParameters, HelpTopicId.RepVar_Peptide_numberRealIsoDistrib );

      // The isotope index is held in an IsotopeIndexParameter and edited through its editor
      // control.
      ReportVariableParameterDescription mPar = new ReportVariableParameterDescription( 1, 1 );
      mPar.ParameterContainerType = typeof( IsotopeIndexParameter );
      mPar.EditorControlType = typeof( IsotopeIndexParameterEditorControl );
      // The value type here is the isotope category itself. So the isotope variable yields an
      // object whose variables IsotopeReportObject resolves, formatted with the general format.
      AddVariableDescription( IsotopeId, PeptideVariableResources.Isotope, PeptideVariableResources.Isotope_Header,
                              IsotopeReportCategory.NeutralInstance, "\"\"", Constants.GeneralFormat, mPar, HelpTopicId.RepVar_Peptide_isotope );
    }


    /// <summary>
    /// Singleton instance
    /// </summary>
    public static IReportObjectDescription NeutralInstance
    {
      get
      {
        // The category is built on first access and the same instance is returned afterwards.
        if( s_NeutralInstance == null )
          s_NeutralInstance = new PeptideReportCategory();
        return s_NeutralInstance;
      }
    }
    
    private static PeptideReportCategory s_NeutralInstance;
  }
}
