using System;
using System.Globalization;
using System.Text.RegularExpressions;

using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities
{
    /// <summary>
    /// Fills the report formulas in braces inside a text (a file name, a header or footer, a condition), e.g.
    /// "{seq.name}_{smp.number}", with their values in a report context; text outside braces is kept. The
    /// options restrict it to the report time and operator variables, or to the electronic signature variables
    /// (the others are kept as written, for a later pass).
    /// </summary>
    public static class CombinedFormulaInterpreter
    {
        private static readonly Regex s_FormulaPart = new Regex(@"\{([^{}]*)\}");

        /// <summary>Which formulas of a text are interpreted.</summary>
        public class InterpretationOptions
        {
            public InterpretationOptions(bool onlyReportTimeOrOperatorVariables, bool onlySignatureVariables)
            {
                OnlyReportTimeOrOperatorVariables = onlyReportTimeOrOperatorVariables;
                OnlySignatureVariables = onlySignatureVariables;
            }

            /// <summary>Only the formulas using gen.reportTime or gen.reportOperator.</summary>
            public bool OnlyReportTimeOrOperatorVariables { get; private set; }

            /// <summary>Only the formulas using electronic signature variables of the sequence.</summary>
            public bool OnlySignatureVariables { get; private set; }
        }

        public static string InterpretFormula(string text, IReportObject context)
        {
            return InterpretFormula(text, context, new InterpretationOptions(false, false), false);
        }

        public static string InterpretFormula(string text, IReportObject context, InterpretationOptions options)
        {
            return InterpretFormula(text, context, options, false);
        }

        /// <summary>
        /// The text with each formula of braces the options select replaced by its value. With
        /// <paramref name="valuesAsFormulaLiterals"/> a text value is written as a quoted formula string, so that
        /// the result can be parsed as a formula again. A formula that fails gives its error text.
        /// </summary>
        public static string InterpretFormula(string text, IReportObject context, InterpretationOptions options, bool valuesAsFormulaLiterals)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            if (options == null)
            {
                options = new InterpretationOptions(false, false);
            }

            return s_FormulaPart.Replace(text, match =>
            {
                var formula = new ReportFormula(ReportFormula.InvariantParserLocalization, match.Groups[1].Value);
                if (options.OnlyReportTimeOrOperatorVariables && !formula.HasGeneralReportTimeOrOperatorVariable())
                {
                    return match.Value;
                }
                if (options.OnlySignatureVariables && !formula.HasElectronicSignatureVariable())
                {
                    return match.Value;
                }
                ReportValue value = formula.ComputeResult(context);
                if (valuesAsFormulaLiterals && value.IsString)
                {
                    return "\"" + value.StringValue.Replace("\"", "\"\"") + "\"";
                }
                return Convert.ToString(value, CultureInfo.CurrentCulture);
            });
        }
    }
}
