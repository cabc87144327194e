using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using System.Collections.Generic;
using System.Linq;
namespace Mivotor.Chromeleon.Evaluation.ReportCategories.CustomFormulas
{
    /// <summary>
    /// Represents a reporting object that uses custom formula data.
    /// </summary>
    public class CustomFormulasReportObject : ReportObjectBase
    {
        /// <summary>
        /// Sources are chosen once in the constructor: the query when one is given, otherwise the
        /// sequence.
        /// </summary>
        private CustomFormulaSourceManager m_CustomFormulaSourceManager;
        private IReportObject m_Context;
        private ICustomFormulaSource m_CustomFormulaSource;

        #region ### Constructor ###

        /// <summary>
        /// Standard constructor for a custom formula report object.
        /// In case query has a value, the query is prefered to get the formatter settings from.
        /// A context is needed for executing nested report formulas,
        /// which could be, for example, the enclosing reporting object.
        /// </summary>
        /// <param name="sequence">Instance of ISequence</param>
        /// <param name="query">Instance of IInjectionQueryDataItem</param>
        /// <param name="context">Reporting object which is required for nested report formulas</param>
        /// <param name="customFormulaSource">Custom formula source where custom formulas should be saved</param>
        public CustomFormulasReportObject(ISequence sequence, IInjectionQueryDataItem query, IReportObject context, ICustomFormulaSource customFormulaSource)
        {
            // A non-null query wins over the sequence, so the sequence is ignored whenever both
            // are passed.
            m_CustomFormulaSourceManager = query != null ? new CustomFormulaSourceManager(query) : new CustomFormulaSourceManager(sequence);
            m_Context = context;
            m_CustomFormulaSource = customFormulaSource;
        }
        #endregion // Constructor

        #region ### Overrides ###

        /// <summary>
        /// Returns the report object description.
        /// </summary>
        public override Mivotor.Common.ReportFormula.Categories.IReportObjectDescription Description
        {
            get { return CustomFormulasReportCategory.NeutralInstance; }
        }

        /// <summary>
        /// Calculates and returns the value associated with the
        /// supplied identifier.
        /// </summary>
        /// <param name="identifier"></param>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            // Lookup order: the export source first, then the manager's sources; null here at the
            // end yields a can't-compute error.
            ReportFormula computingFormula = null;
            // With no export source, formulas are still found and computed from the sequence or
            // query but nothing is copied.
            if (m_CustomFormulaSource != null)
            {
                // First: search if the formula's already in the export-string
                ICustomFormula cf = m_CustomFormulaSource.GetCustomFormula(identifier);
                if (cf != null)
                {
                    computingFormula = new ReportFormula(cf.Formula);
                }
            }

            // Only reached when the export source is absent or does not yet hold this identifier.
            if (computingFormula == null)
            {
                // If not: recursively check all formulas, starting with the first sequence
                List<ICustomFormulaSource> sources = m_CustomFormulaSourceManager.GetSources().ToList();
                // The first version found across the sources is used, so source order decides
                // which definition wins for a duplicated name.
                ICustomFormula cf = CustomFormulaSourceHelper.FindFirstFormulaVersion(identifier, sources);
                if (cf != null)
                {
                    string formula = cf.Formula;
                    computingFormula = new ReportFormula(formula);

                    // Add found custom formula to list of custom formula to export by the result browser or the prepare calibration
                    // file wizard.
                    if (m_CustomFormulaSource != null)
                    {
                        // The formula is added before its dependencies are copied, so a formula
                        // referring back to itself is already present and the recursion stops.
                        m_CustomFormulaSource.AddCustomFormula(cf);
                        FindAndCopyCustomFormulasInCustomFormula(cf, sources, m_CustomFormulaSource);
                    }
                }
            }

            // Nested formulas are evaluated against the context passed to the constructor, not
            // against this object.
            return computingFormula == null ? ReportUtilities.CantComputeError(identifier) : computingFormula.ComputeResult(m_Context);
        }

        /// <summary>
        /// This method checks whether the given custom formula needs more formulas to compute correct
        /// values - these formulas will be added to the source.
        /// </summary>
        /// <param name="formula">Formula to check</param>
        /// <param name="sources">List of sequences to search in</param>
        /// <param name="source">Source to copy the necessary formulas into</param>
        public static void FindAndCopyCustomFormulasInCustomFormula(ICustomFormula formula, List<ICustomFormulaSource> sources, ICustomFormulaSource source)
        {
            // Missing formula or source list is a caller error; a missing target source only means
            // there is nothing to copy into.
            if (formula == null)
            {
                throw new System.ArgumentNullException("formula");
            }
            if (sources == null)
            {
                throw new System.ArgumentNullException("sources");
            }
            if (source == null)
            {
                return;
            }

            // Formula, Header and Unit are scanned the same way because any of them may reference
            // other custom formulas, and each referenced one must travel with the export.
            ReportFormula computedFormula = new ReportFormula(formula.Formula);
            IList<string> formulaList = FormulaHelper.ExtractCustomFormulaNames(computedFormula);
            foreach (string name in formulaList)
            {
                // Names already in the target are skipped, which keeps cyclic references from
                // recursing forever.
                ICustomFormula inFormula = source.GetCustomFormula(name);
                if (inFormula == null)
                {
                    inFormula = CustomFormulaSourceHelper.FindFirstFormulaVersion(name, sources);
                    // Names not found in any source are silently skipped; evaluation later reports
                    // them as not computable.
                    if (inFormula != null)
                    {
                        source.AddCustomFormula(inFormula);
                        // Recursion depth follows the longest chain of distinct referenced
                        // formulas, since each name is added once.
                        FindAndCopyCustomFormulasInCustomFormula(inFormula, sources, source);
                    }
                }
            }

            computedFormula = new ReportFormula(formula.Header);
            formulaList = FormulaHelper.ExtractCustomFormulaNames(computedFormula);
            foreach (string name in formulaList)
            {
                ICustomFormula inFormula = source.GetCustomFormula(name);
                if (inFormula == null)
                {
                    inFormula = CustomFormulaSourceHelper.FindFirstFormulaVersion(name, sources);
                    if (inFormula != null)
                    {
                        source.AddCustomFormula(inFormula);
                        FindAndCopyCustomFormulasInCustomFormula(inFormula, sources, source);
                    }
                }
            }

            computedFormula = new ReportFormula(formula.Unit);
            formulaList = FormulaHelper.ExtractCustomFormulaNames(computedFormula);
            foreach (string name in formulaList)
            {
                ICustomFormula inFormula = source.GetCustomFormula(name);
                if (inFormula == null)
                {
                    inFormula = CustomFormulaSourceHelper.FindFirstFormulaVersion(name, sources);
                    if (inFormula != null)
                    {
                        source.AddCustomFormula(inFormula);
                        FindAndCopyCustomFormulasInCustomFormula(inFormula, sources, source);
                    }
                }
            }
        }
        #endregion // Overrides
    }
}
