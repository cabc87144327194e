using System;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.Evaluation.ReportCategories.IntactDeconvolution;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using MsgRslt = Brimerel.Chromeleon.IntactDeconvolutionData.Results;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext
{
    /// <summary>
    /// IntactDeconvolutionComponentReportContext is used for the retrieval of the
    /// intact deconvolution component variable.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix",
        Justification = "Already in use in other use cases and traditionally this is called report context")]
    public class IntactDeconvolutionComponentReportContext : ReportObjectBase
    {

        /// <summary>
        /// Initializes a new instance of the IntactDeconvolutionComponentReportContext class.
        /// </summary>
        public IntactDeconvolutionComponentReportContext()
        {
            // Starts with the empty component so the report object never receives a null before a
            // caller sets one.
            IpdComponent = MsgRslt.Component.EmptyComponent;
        }

        private ReportObjectDescription m_Description;

        private IParserLocalization m_ParserLocalization;

        /// <summary>
        /// Gets or sets the intact deconvolution component that is used for the creation
        /// of the intact deconvolution component report object.
        /// </summary>
        public MsgRslt.Component IpdComponent { get; set; }

        /// <summary>
        /// Gets the formula localization, creating that if not created yet.
        /// </summary>
        public IParserLocalization ParserLocalization
        {
            get
            {
                if (m_ParserLocalization == null)
                {
                    m_ParserLocalization = Mivotor.Common.ReportFormula.ReportFormula.CreateCurrentThreadParserLocalization();
                }
                return m_ParserLocalization;
            }
        }

        /// <summary>
        /// Gets the report description.
        /// </summary>
        public override IReportObjectDescription Description
        {
            get
            {
                // The virtual factory runs on first access, not in the constructor, so a subclass
                // override runs only after that subclass is fully built.
                if (m_Description == null)
                {
                    m_Description = CreateReportObjectDescription();
                }
                return m_Description;
            }
        }

        /// <summary>
        /// Create a report object description.
        /// </summary>
        /// <returns>ReportObjectDescription.</returns>
        protected virtual ReportObjectDescription CreateReportObjectDescription()
        {
            ReportObjectDescription descr = new ReportObjectDescription();
            // Only the component category is offered; subclasses widen it by overriding this
            // method.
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
        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            // Lower-cases the identifier before comparing, so the match ignores case. A null
            // identifier throws here.
            if (identifier.ToLower() == "ipdcomponent")
            {
                IntactDeconvolutionComponentReportObject intactDeconvolutionComponent =
                    new IntactDeconvolutionComponentReportObject(IpdComponent, false);
                return new ReportValue(intactDeconvolutionComponent);
            }
            return new ReportValue(new UnknownReportVariableException(identifier));

        }

        /// <summary>
        /// Determines whether the IntactDeconvolutionComponentReportContext can provide
        /// a <see cref="IntactDeconvolutionComponentReportObject"/>
        /// instance. It can do that if the identifier for the category name can be found.
        /// </summary>
        /// <param name="formula">Currently evaluated formula.</param>
        /// <param name="variableDescription">Description of the formula variable.</param>
        /// <returns>true, if the report context can provide the component report object
        /// false, otherwise</returns>
        public bool TryGetFormulaVariableDescription(
            string formula,
            out IReportVariableDescription variableDescription)
        {
            // The lookup uses this context's Description, so subclasses resolve against their
            // wider categories.
            variableDescription = InjectionQueryReportContext.GetFormulaVariableDescription(
                formula,
                Description,
                ParserLocalization);
            return variableDescription != null;
        }

    }
}
