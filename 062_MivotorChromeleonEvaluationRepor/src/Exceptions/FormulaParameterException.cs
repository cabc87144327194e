using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Exceptions
{
    /// <summary>
    /// Exception that is used when a formula parameter is incorrect.
    /// </summary>
    public class FormulaParameterException : FormulaEvaluationException
    {
        /// <summary>
        /// Initializes a new instance of the FormulaParameterException class.
        /// </summary>
        /// <param name="message">The error message that explains the error.</param>
        public FormulaParameterException(string message)
            : base(message)
        {
        }
    }
}
