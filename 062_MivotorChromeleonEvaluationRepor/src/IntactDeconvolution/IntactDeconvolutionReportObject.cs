/*
 * Resolves report variables about an injection's intact deconvolution results. GetValue switches
 * on the identifier: the component count and indexed component variables read the injection's
 * components table afresh on each call, while the parameter identifiers wrap the injection in
 * parameter report objects that look up their own values later. Description hands out the shared
 * category instance that declares these same identifiers, and the default value is the component
 * count.
 */
using System;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.IntactDeconvolution;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Brimerel.Chromeleon.IntactDeconvolutionData.Results;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.IntactDeconvolution
{
    /// <summary>
    /// A report object which provides report values for a specified IntactDeconvolution
    /// and the components of the result.
    /// </summary>
    public class IntactDeconvolutionReportObject : ReportObjectBase
    {
        private IInjection Injection { get; set; }

        public IntactDeconvolutionReportObject(IInjection injection)
        {
            // Rejecting null here is what lets GetValue dereference Injection without further
            // checks.
            if (null == injection) throw new ArgumentNullException("injection");
            Injection = injection;
        }

        /// <inheritdoc/>
        public override IReportObjectDescription Description
        {
            get { return IntactDeconvolutionReportCategory.NeutralInstance; }
        }

        /// <inheritdoc/>
        public override ReportValue GetDefaultValue()
        {
            return GetValue("componentCount", ReportVariableArguments.Empty);
        }

        /// <inheritdoc/>
        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            // These literals must stay equal to the identifier constants registered in
            // IntactDeconvolutionReportCategory, or a declared variable would fall through to the
            // unknown-variable result.
            switch (identifier)
            {
                case "componentCount":
                    ComponentsTable componentsTable = Injection.GetIntactDeconvolutionComponentsTable();
                    if (null == componentsTable)
                    {
                        return ReportUtilities.Error(IntactDeconvolutionResources.ErrorNoIntactDeconvolutionComponents);
                    }
                    // The count is cast to double for the numeric report value, so an empty table
                    // yields 0 rather than an error.
                    return new ReportValue((double)componentsTable.Count());
                case "ipdComponent":
                    ComponentsTable compTable = Injection.GetIntactDeconvolutionComponentsTable();
                    if (null == compTable)
                    {
                        return ReportUtilities.Error(IntactDeconvolutionResources.ErrorNoIntactDeconvolutionComponents);
                    }

                    // If a component index was provided, then get it, otherwise get the first index (default behavior).
                    var componentIndex = 0;
                    // Without a numeric argument the first component is returned; an empty table
                    // has none, which ElementAt would reject.
                    if (arguments.Count > 0 && arguments[0].IsNumeric)
                    {
                        // The argument is one-based and truncated before subtracting: 3 gives
                        // index 2, 2.7 gives (int)2.7 - 1 = 1, and 0 or any negative value clamps
                        // to the first component.
                        componentIndex = Math.Max(0, (int)arguments[0].NumericValue - 1);
                        // With 3 components, an argument of 4 gives index 3 and returns an error
                        // value instead of letting ElementAt throw.
                        if (componentIndex >= compTable.Count())
                        {
                            return ReportUtilities.Error(IntactDeconvolutionResources.ErrorComponentIndexOutOfBound);
                        }
                    }
                    else if (!compTable.Any())
                    {
                        return ReportUtilities.Error(IntactDeconvolutionResources.ErrorNoIntactDeconvolutionComponents);
                    }

                    return new ReportValue(new IntactDeconvolutionComponentReportObject(compTable.ElementAt(componentIndex)));
                case "chromatogram":
                    // The chromatogram object reads the processing method only when one of its
                    // fields is requested, so a missing method surfaces there as an error value.
                    return new ReportValue(new ChromatogramParameterReportObject(Injection));
                case "reSpect":
                    return new ReportValue(new ReSpectParameterReportObject(Injection));
                case "multiconsensusMerge":
                    return new ReportValue(new MulticonsensusMergeParameterReportObject(Injection));
                case "xtract":
                    return new ReportValue(new XtractParameterReportObject(Injection));
                case "slidingWindow":
                    return new ReportValue(new SlidingWindowParameterReportObject(Injection));
                default:
                    // The unknown identifier is carried inside the value rather than thrown.
                    return new ReportValue(new UnknownReportVariableException(identifier));
            }
        }
    }
}
