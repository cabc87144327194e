/*
 * Describes the variables that a mass spectral library search hit offers to report formulas. It
 * defines nine identifiers, and each is registered with a display name, a short name, a value type
 * or a nested category, a format and a help topic. The shared description is built the first time
 * NeutralInstance is read: that read runs CreateVariables once and caches the result. The hit's
 * report object returns this same instance as its Description and matches incoming identifiers
 * against these constants.
 */
using System;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

using Mivotor.Chromeleon.Evaluation.Spectrum;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MSSearchHit
{
    /// <summary>
    /// The constructor is private, so instances come only from NeutralInstance or FreshInstance.
    /// </summary>
    public class MSSearchHitReportCategory : ReportCategory
    {
        #region Variable Identifiers

        /// <summary>
        /// The report object's switch matches on these identifier strings. Changing one changes the
        /// name used in formulas, and GetValue must be kept in step with it.
        /// </summary>
        public const string SpecDataId = "specData";

        public const string NameId = "name";

        public const string MatchId = "match";

        public const string ReverseMatchId = "reverseMatch";

        public const string ProbabilityId = "probability";

        public const string LibNameId = "libName";

        public const string CasNumberId = "casNumber";

        public const string ChemicalFormulaId = "chemFormula";

        public const string MolecularWeightId = "molWeight";
        #endregion

        #region public properties

        /// <summary>
        /// Cached description; it stays null until NeutralInstance is first read.
        /// </summary>
        private static MSSearchHitReportCategory s_NeutralInstance = null;

        public static IReportObjectDescription NeutralInstance
        {
            get
            {
                // Variables are added only inside this branch, so later reads get the populated
                // cached object without registering the variables a second time.
                if (s_NeutralInstance == null)
                {
                    s_NeutralInstance = new MSSearchHitReportCategory();
                    s_NeutralInstance.CreateVariables();
                }
                return s_NeutralInstance;
            }
        }

        /// <summary>
        /// Each read returns a new object with no variables added, unlike NeutralInstance.
        /// </summary>
        internal static MSSearchHitReportCategory FreshInstance
        {
            get { return new MSSearchHitReportCategory(); }
        }

        #endregion

        #region local variables and methods

        /// <summary>
        /// Passes the category's display name and help topic to the base class.
        /// </summary>
        private MSSearchHitReportCategory()
            : base(MSSearchHitResources.CategoryName_HitMassSpectrum, HelpTopicId.RepVar_HitMassSpectrum)
        {
        }

        private void CreateVariables()
        {
            // specData has no plain value type; its description is the spectrum data category. A
            // formula can therefore go on into that category's own variables.
            AddVariableDescription(SpecDataId, MSSearchHitResources.SpectrumData_DisplayName,
                MSSearchHitResources.SpectrumData_ShortName, SpectrumDataReportCategory.NeutralInstance,
                "\"\"", Constants.GeneralFormat, NoParameters, HelpTopicId.RepVar_HitMassSpectrum_specData);

            AddStringVariableDescription(NameId, MSSearchHitResources.SpectrumName_DisplayName,
                MSSearchHitResources.SpectrumName_ShortName, HelpTopicId.RepVar_HitMassSpectrum_name);

            AddStringVariableDescription(LibNameId, MSSearchHitResources.LibName_DisplayName,
                MSSearchHitResources.LibName_ShortName, HelpTopicId.RepVar_HitMassSpectrum_libName);

            // Match, reverse match and molecular weight use the format "0", so in .NET numeric
            // formatting a value such as 812.6 is shown as 813.
            AddVariableDescription(MatchId, MSSearchHitResources.Match_DisplayName,
                MSSearchHitResources.Match_ShortName, ReportValue.ValueType.Number, "\"\"",
                "0", NoParameters, HelpTopicId.RepVar_HitMassSpectrum_match);

            AddVariableDescription(ReverseMatchId, MSSearchHitResources.ReverseMatch_DisplayName,
                MSSearchHitResources.ReverseMatch_ShortName, ReportValue.ValueType.Number, "\"\"",
                "0", NoParameters, HelpTopicId.RepVar_HitMassSpectrum_reverseMatch);

            // Probability is shown with two decimals and a percent sign; the report object gives
            // the stored value, which is a percentage.
            AddVariableDescription(ProbabilityId, MSSearchHitResources.Probability_DisplayName,
                MSSearchHitResources.Probability_ShortName, ReportValue.ValueType.Number, "\"%\"",
                "0.00", NoParameters, HelpTopicId.RepVar_HitMassSpectrum_probability);

            // The CAS number and the chemical formula are declared as strings with the general
            // format, so they appear as the hit supplies them.
            AddVariableDescription(CasNumberId, MSSearchHitResources.CasNumber_DisplayName,
                MSSearchHitResources.CasNumber_ShortName, ReportValue.ValueType.String,
                "\"\"", Constants.GeneralFormat, NoParameters, HelpTopicId.RepVar_HitMassSpectrum_casNumber);

            AddVariableDescription(ChemicalFormulaId, MSSearchHitResources.ChemicalFormula_DisplayName,
                MSSearchHitResources.ChemicalFormula_ShortName, ReportValue.ValueType.String,
                "\"\"", Constants.GeneralFormat, NoParameters, HelpTopicId.RepVar_HitMassSpectrum_chemicalFormula);

            AddVariableDescription(MolecularWeightId, MSSearchHitResources.MolecularWeight_DisplayName,
                MSSearchHitResources.MolecularWeight_ShortName, ReportValue.ValueType.Number, "\"\"",
                "0", NoParameters, HelpTopicId.RepVar_HitMassSpectrum_molWeight);
        }
        #endregion
    }
}
