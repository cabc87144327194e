using System;
using Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    /// <summary>
    /// The format element of a report formula in a header or footer: the formula in braces, which
    /// the printing fills with its value (see CombinedFormulaInterpreter); a number format other than
    /// General is applied through the text function. The preview shows what the element prints.
    /// </summary>
    public class FormatPreviewProvider : IFormulaPreviewProvider
    {
        /// <summary>The element for the formula and format (both invariant); empty when there is no formula.</summary>
        public static string GetFormatElement(string invariantFormula, string invariantFormat)
        {
            if (string.IsNullOrEmpty(invariantFormula) || string.IsNullOrEmpty(invariantFormula.Trim()))
            {
                return string.Empty;
            }
            if (string.IsNullOrEmpty(invariantFormat) || string.Equals(invariantFormat, FormatUtilities.GeneralFormat, StringComparison.OrdinalIgnoreCase))
            {
                return "{" + invariantFormula + "}";
            }
            return "{text(" + invariantFormula + ReportFormula.InvariantParserLocalization.ListSeparator + " \""
                + invariantFormat.Replace("\"", "\"\"") + "\")}";
        }

        public string GetPreview(IReportObject context, string invariantFormula, string invariantFormat)
        {
            string element = GetFormatElement(invariantFormula, invariantFormat);
            if (string.IsNullOrEmpty(element) || context == null)
            {
                return element;
            }
            try
            {
                return CombinedFormulaInterpreter.InterpretFormula(element, context);
            }
            catch (FormulaEvaluationException exception)
            {
                return exception.Message;
            }
        }
    }
}
