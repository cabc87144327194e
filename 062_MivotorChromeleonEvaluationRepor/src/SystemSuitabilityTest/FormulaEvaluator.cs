/*
 * Evaluates report formulas against report objects built around an injection, peak or
 * chromatogram. Every context carries the same query and custom formula source given at
 * construction. Each evaluation path ends in Evaluate(IReportObject, ReportFormula), which uses a
 * per-thread flag to refuse nested evaluation on the same thread. A per-thread license value is
 * also held statically. The extension methods turn formula strings into ReportFormula objects from
 * their culture-invariant text.
 */
using System;

using Mivotor.Chromeleon.Common.LicenseManagement;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Evaluation.SystemSuitabilityTest;
using Mivotor.Common.ReportFormula;


namespace Mivotor.Chromeleon.Evaluation.ReportCategories.SystemSuitabilityTest
{
    /// <summary>
    /// Allows evaluation of report formulas in the context of an injection.
    /// </summary>
    public class FormulaEvaluator : IFormulaEvaluator
    {
        #region Construction

        /// <summary>An evaluator without an injection query or custom formulas (the injection's own variables).</summary>
        public FormulaEvaluator()
            : this(null, null)
        {
        }

        /// <summary>
        /// Either argument may be null; the parameterless constructor passes null for both, and
        /// they are handed on unchanged to every context and report object created here.
        /// </summary>
        public FormulaEvaluator(IInjectionQueryDataItem query, ICustomFormulaSource customFormulaSource)
        {
            m_CustomFormulaSource = customFormulaSource;
            m_Query = query;
        }

        #endregion

        #region Properties

        /// <summary>
        /// ThreadStatic gives each thread its own value, so a license set on one thread is not seen
        /// by evaluations on another thread.
        /// </summary>
        [ThreadStatic]
        private static ILicenseInfo s_LicenseInfo;

        public static ILicenseInfo LicenseInfo
        {
            set { s_LicenseInfo = value; }
            get { return s_LicenseInfo; }
        }

        #endregion

        #region IFormulaEvaluator implementation

        /// <summary>
        /// Per-thread reentrancy guard for Evaluate; different threads can evaluate at the same
        /// time without seeing each other's flag.
        /// </summary>
        [ThreadStatic]
        private static bool s_IsEvaluating = false;

        /// <summary>
        /// Creates a report object which is tied to a single injection.
        /// </summary>
        public IReportObject CreateContext(IInjection injection)
        {
            return new ReportContext.InjectionReportContext(injection, m_Query, m_CustomFormulaSource);
        }

        public IReportObject CreateContext(IPeak peak)
        {
            return new ReportContext.PeakReportContext(peak, m_Query, m_CustomFormulaSource);
        }

        public IReportObject CreateContext(IChromatogram chromatogram)
        {
            return new ReportContext.ChromatogramReportContext(chromatogram, m_Query, m_CustomFormulaSource);
        }

        public IReportObject CreateReportObject(IPeak peak)
        {
            return new Peak.PeakReportObject(peak, m_Query, m_CustomFormulaSource);
        }

        public ReportValue EvaluateForInjection(IInjection injection, string invariantFormula)
        {
            // A new context is created for each call, so nothing is shared between evaluations
            // apart from the query and the custom formula source.
            var ioAdapter = CreateContext(injection);
            var reportFormula = new ReportFormula(invariantFormula);
            return Evaluate(ioAdapter, reportFormula);
        }

        public ReportValue EvaluateForInjection(IInjection injection, IInterpretedFormulaString formula,
            ReportValue.ValueType expectedValueType)
        {
            var context = CreateContext(injection);
            return Evaluate(context, formula, expectedValueType);
        }

        public ReportValue EvaluateForInjection(IInjection injection, IFormulaString formula)
        {
            var context = CreateContext(injection);
            return Evaluate(context, formula);
        }

        public ReportValue Evaluate(IReportObject context,
            IInterpretedFormulaString formulaString, ReportValue.ValueType expectedValueType)
        {
            // For expected text values, the conversion may compute the formula once directly in
            // the context to decide whether to quote it (see ToReportFormula below).
            return Evaluate(context, formulaString.ToReportFormula(expectedValueType, context));
        }

        public ReportValue Evaluate(IReportObject context, IFormulaString formulaString)
        {
            return Evaluate(context, formulaString.ToReportFormula());
        }

        public ReportValue Evaluate(IReportObject context, ReportFormula formula)
        {
            // The check comes before the try block, so a nested call returns the error without
            // entering the finally block and does not clear the outer call's flag.
            if (s_IsEvaluating)
            {
                return ReportUtilities.Error(SystemSuitabilityTestVariableResources.ERR_NESTED_SST_EVALUATION);
            }
            try
            {
                s_IsEvaluating = true;
                // If a formula calls back into Evaluate on the same thread while it computes, the
                // inner call gets the nested-evaluation error instead of recursing.
                return formula.ComputeResult(context);
            }
            finally
            {
                // Reset even when ComputeResult throws, so a failed evaluation does not block
                // later ones on this thread.
                s_IsEvaluating = false;
            }
        }

        public bool RequiresChannel(ReportFormula formula)
        {
            return formula.RequiresChannel(m_CustomFormulaSource);
        }

        public bool RequiresPeak(ReportFormula formula)
        {
            // A peak requirement is answered by the formula's component requirement.
            return formula.RequiresComponent(m_CustomFormulaSource);
        }

        #endregion

        #region Implementation

        /// <summary>
        /// May be null when the parameterless constructor was used; it is passed as is to
        /// RequiresChannel, RequiresComponent and every context.
        /// </summary>
        private readonly ICustomFormulaSource m_CustomFormulaSource;
        // contains the identifier to query for reference values/absolutes
        private readonly IInjectionQueryDataItem m_Query; 

        #endregion
    }

    /// <summary>
    /// The report formulas of the formula strings of a test: the culture-invariant text parsed.
    /// </summary>
    internal static class FormulaStringExtensions
    {
        public static ReportFormula ToReportFormula(this IFormulaString formulaString)
        {
            return new ReportFormula(formulaString.CultureInvariantFormula);
        }

        /// <summary>
        /// A compare value that is expected to be text and is no formula that gives a value in the context
        /// (e.g. the bare word Unknown compared with a sample type) is taken as the text itself.
        /// </summary>
        public static ReportFormula ToReportFormula(this IInterpretedFormulaString formulaString,
            ReportValue.ValueType expectedValueType, IReportObject context)
        {
            // Non-text expectations always keep the parsed formula unchanged.
            var formula = formulaString.ToReportFormula();
            if (expectedValueType != ReportValue.ValueType.String)
                return formula;
            // The formula is computed once in the context, and any formula that yields a non-error
            // result is kept.
            if (!formula.ComputeResult(context).IsError)
                return formula;
            // Example: the compare text Unknown, expected as a string, fails to evaluate, so it is
            // rebuilt as the quoted literal and evaluates to the word itself.
            return new ReportFormula(formulaString.CultureInvariantFormula.Quote());
        }
    }
}
