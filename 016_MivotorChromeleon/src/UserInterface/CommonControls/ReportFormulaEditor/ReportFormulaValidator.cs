using System;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor
{
    /// <summary>
    /// Checks a report formula against a report context: it must parse, and its variables,
    /// functions and parameters must evaluate on the context.
    /// </summary>
    public class ReportFormulaValidator
    {
        /// <summary>The report object the formula is evaluated on.</summary>
        public IReportObject Context { get; set; }

        public ReportFormulaValidationResult Validate(ReportFormula formula)
        {
            if (formula == null)
                throw new ArgumentNullException("formula");
            if (formula.ParseError != null)
                return new ReportFormulaValidationResult(formula.ParseError);
            ReportValue value;
            try
            {
                // Variables that gather data answer at once while a formula is being checked.
                using (new FormulaValidationScope())
                {
                    value = formula.ComputeResult(Context);
                }
            }
            catch (FormulaEvaluationException exception)
            {
                return new ReportFormulaValidationResult(exception);
            }
            // An error of the formula itself (syntax, unknown variable, function or parameter) makes
            // it invalid; other errors come from the context's data.
            if (value.IsError && (value.Error is FormulaParseException || value.Error is FormulaEvaluationException))
                return new ReportFormulaValidationResult(value.Error);
            return new ReportFormulaValidationResult(null);
        }
    }

    /// <summary>
    /// The outcome of a formula check: the error found, or none.
    /// </summary>
    public class ReportFormulaValidationResult
    {
        public ReportFormulaValidationResult(Exception exception)
        {
            Exception = exception;
        }

        /// <summary>The error the formula gave, null when it is valid.</summary>
        public Exception Exception { get; private set; }

        /// <summary>The error's message, empty when the formula is valid.</summary>
        public string Message
        {
            get { return Exception != null ? Exception.Message : string.Empty; }
        }
    }
}
