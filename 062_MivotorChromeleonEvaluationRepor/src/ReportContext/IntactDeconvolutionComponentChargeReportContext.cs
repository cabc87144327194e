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
    /// IntactDeconvolutionComponentChargeReportContext is used for the retrieval of the
    /// intact deconvolution component charged variable.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix",
        Justification = "Already in use in other use cases and traditionally this is called report context")]
    public class IntactDeconvolutionComponentChargeReportContext : ReportObjectBase
    {

        /// <summary>
        /// Gets the formula localization, creating that if not created yet.
        /// </summary>
        public IParserLocalization ParserLocalization
        {
            get
            {
                // Created on first access from the current thread, so the localization follows the
                // culture of whichever thread reads it first and is then kept.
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
                // Built once and then reused; it offers only the matched-charge category.
                if (m_Description == null)
                {
                    m_Description = new ReportObjectDescription();
                    m_Description.AddIntactDeconvolutionComponentChargeCategory();
                }
                return m_Description;
            }
        }

        /// <summary>
        /// Gets or sets the charge state that is accessible by <see cref="IntactDeconvolutionComponentChargeReportObject"/>.
        /// </summary>
        public MsgRslt.ChargeState ChargeState { get; set; }

        /// <summary>
        /// Gets Value of a matched charge variable represented as an context of a specific report
        /// object that represention the specified variable identifier and arguments.
        /// </summary>
        /// <param name="identifier">Identifier of the report variable.</param>
        /// <param name="arguments">Arguments provided for the report variable.</param>
        /// <returns>ReportValue of the specified variable.</returns>
        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            // This is the only variable this context resolves. A null ChargeState is passed on
            // unchanged.
            if (String.Equals(identifier, "ipdMatchedCharge", StringComparison.OrdinalIgnoreCase))
            {
                MatchedChargesReportObject obj = new MatchedChargesReportObject(ChargeState);
                return new ReportValue(obj);
            }
            // An unknown identifier is returned as an error value, not thrown.
            return new ReportValue(new UnknownReportVariableException(identifier));
        }

        /// <summary>
        /// Determines whether the report context can provide a <see cref="MatchedChargesReportObject"/>
        /// instance. It can do that if the identifier for the category name can be found.
        /// </summary>
        /// <param name="formula">Currently evaluated formula.</param>
        /// <param name="variableDescription">Description of the formula.</param>
        /// <returns>true, if report context provides the ipd matched charge category description,
        /// false, oherwise.</returns>
        public bool TryGetFormulaVariableDescription(
            string formula,
            out IReportVariableDescription variableDescription)
        {
            // Both the description and the localization are built lazily here if no one has read
            // them yet.
            variableDescription = InjectionQueryReportContext.GetFormulaVariableDescription(
                formula,
                Description,
                ParserLocalization);
            return variableDescription != null;
        }

        private ReportObjectDescription m_Description;
        private IParserLocalization m_ParserLocalization;
    }
}
