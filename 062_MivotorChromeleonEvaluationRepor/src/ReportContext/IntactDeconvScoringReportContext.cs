using System;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Component;
using Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions;
using Mivotor.Chromeleon.Evaluation.ReportCategories.IntactDeconvolution;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext
{
    /// <summary>
    /// IntactDeconvScoringReportContext is used for the evaluation of intact deconvolution
    /// scoring formulas of a component of an injection.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix",
        Justification = "Already in use in other use cases and traditionally this is called report context")]
    public class IntactDeconvScoringReportContext : IntactDeconvolutionComponentReportContext
    {

        /// <summary>
        /// Initializes a new instance of the IntactDeconvScoringReportContext class.
        /// </summary>
        /// <param name="injection">Injection that the scoring formula is currently evaluated for.</param>
        /// <param name="peakIdentification">Peak identification (a peak group or a component) for which
        /// the formula is currently evaluated for.</param>
        public IntactDeconvScoringReportContext(IInjection injection, IPeakIdentification peakIdentification)
        {
            // Neither value is checked here; "component" and "procmeth" use them later.
            Injection = injection;
            PeakIdentification = peakIdentification;
        }

        /// <summary>
        /// Gets or sets the peak identification for this component peak report context.
        /// </summary>
        public IPeakIdentification PeakIdentification { get; set; }

        /// <summary>
        /// Gets or sets the injection that the Scoring expression is currently evaluated for.
        /// </summary>
        public IInjection Injection { get; set; }

        /// <summary>
        /// Create a report object description.
        /// </summary>
        /// <returns>ReportObjectDescription.</returns>
        protected override ReportObjectDescription CreateReportObjectDescription()
        {
            ReportObjectDescription descr = new ReportObjectDescription();
            // Lists global functions, component and intact deconvolution categories so scoring
            // formulas can reference all three.
            descr.AddGlobalFunctionsCategory();
            descr.AddComponentCategory();
            descr.AddIntactDeconvolutionComponentCategory();
            return descr;
        }

        /// <summary>
        /// Retrieves the value of a component identified by the supplied variable identifier, using the given variable arguments.
        /// </summary>
        /// <param name="identifier">
        /// Identifier of the report variable.
        /// </param>
        /// <param name="arguments">
        /// Arguments provided for the report variable.
        /// </param>
        /// <returns>
        /// Report value of the specified variable within this context, when successful; 
        /// otherwise, a report value containing an appropriate error or null if the
        /// variable could not be resolved.
        /// </returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity",
            Justification = @"Current number of cyclomatic complexity is 11, but if methods with similar string 
                comparisons are close together the complexity is not an issue")]
        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            // The checks below compare against lower-case literals, so the identifier is lowered
            // once here.
            string id = identifier.ToLower();
            if (id == Constants.GlobalFunctionsCategoryId)
            {
                GlobalFunctionsReportObject globalFunctions = new GlobalFunctionsReportObject();
                return new ReportValue(globalFunctions);
            }
            if (id == "component")
            {
                ComponentReportObject component = new ComponentReportObject(PeakIdentification, Injection);
                return new ReportValue(component);
            }
            if (id == "procmeth")
            {
                // Reads Injection.ProcessingMethod, so an injection must be set before "procmeth"
                // is resolved.
                ProcessingMethodReportObject procMeth =
                    new ProcessingMethodReportObject(Injection.ProcessingMethod, Injection, null, null);
                return new ReportValue(procMeth);
            }
            if (id == "ipdcomponent")
            {
                IntactDeconvolutionComponentReportObject intactDeconvolutionComponent =
                    new IntactDeconvolutionComponentReportObject(IpdComponent, true);
                return new ReportValue(intactDeconvolutionComponent);
            }
            // Global function names are tried before the base lookup. The base lookup can then
            // only yield "ipdcomponent", which is already handled above, or an unknown-variable
            // error.
            ReportValue val = GlobalFunctionsReportObject.TryGetValue(identifier, arguments);
            return val ?? base.GetValue(identifier, arguments);
        }
    }
}
