/*
 * Adds a Validate extension that runs ReportFormulaValidator against a report object and turns the
 * exception in its result into a ReportFormulaError.
 */
using System;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Exceptions;
using Mivotor.Common.ReportFormula;
using Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor;

namespace Mivotor.Chromeleon.CommonControls.FormulaManager
{
    public static class ReportFormulaExtensions
    {
        /// <summary>
        /// Validates the report formula using the given context. If an error occurs a
        /// ReportFormulaError is returned, otherwise null.
        /// </summary>
        public static ReportFormulaError Validate(this ReportFormula formula, IReportObject context)
        {
            ReportFormulaValidator validator = new ReportFormulaValidator()
            {
                Context = context
            };

            ReportFormulaValidationResult result = validator.Validate(formula);

            Exception exception = result.Exception;
            if (exception != null)
            {
                // Parse failures and unknown report variables both map to UnknownFormula, and
                // parameter problems map to WrongFormulaParameter. An exception of any other type
                // yields null, the same as no exception.
                if (exception is FormulaParseException ||
                    exception is UnknownReportVariableException)
                {
                    return new ReportFormulaError(ReportFormulaError.ErrorType.UnknownFormula,
                        exception.Message);
                }
                else if (exception is FormulaParameterException)
                {
                    return new ReportFormulaError(ReportFormulaError.ErrorType.WrongFormulaParameter,
                        exception.Message);
                }
            }

            return null;
        }
    }
}
