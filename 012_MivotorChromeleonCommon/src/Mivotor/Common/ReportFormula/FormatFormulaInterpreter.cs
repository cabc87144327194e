using System;
using System.Text.RegularExpressions;

namespace Mivotor.Common.ReportFormula
{
    /// <summary>
    /// Fills the report formulas inside a text, e.g. "{seq.name}_{smp.name}.txt", from a report
    /// object. A formula here is a path of variables: each name is asked of the object the name
    /// before it gave (the first of the context), and the last value is written as text. Text
    /// outside braces is kept. Written from its callers (020's task actions, program arguments).
    /// </summary>
    public static class FormatFormulaInterpreter
    {
        private static readonly Regex s_FormulaPart = new Regex(@"\{([^{}]*)\}");
        private static readonly Regex s_VariablePath = new Regex(@"^\s*[A-Za-z_][A-Za-z0-9_]*(\s*\.\s*[A-Za-z_][A-Za-z0-9_]*)*\s*$");

        public static string InterpretFormula(string formula, IReportObject context)
        {
            return InterpretFormula(formula, context, FormatFormulaOptions.None);
        }

        /// <summary>
        /// The text with each formula replaced by its value; with
        /// <see cref="FormatFormulaOptions.UseSafeBehaviour"/> a formula that cannot be evaluated
        /// is left out, else it raises an <see cref="ArgumentException"/>.
        /// </summary>
        public static string InterpretFormula(string formula, IReportObject context, FormatFormulaOptions options)
        {
            string failedPart;
            string result = Interpret(formula, context, (options & FormatFormulaOptions.UseSafeBehaviour) != 0, out failedPart);
            if (failedPart != null)
            {
                throw new ArgumentException(string.Format("The formula '{0}' cannot be evaluated.", failedPart), nameof(formula));
            }
            return result;
        }

        /// <summary>
        /// True when every formula of the text can be evaluated; else false.
        /// <paramref name="formulaInsufficientPart"/> holds the text with the formulas that could
        /// be evaluated filled in and the others kept as written (on success the whole filled text,
        /// which 034's callers take as the result).
        /// </summary>
        public static bool IsInterpretableWithoutReportFormulaErrors(string formula, IReportObject context, out string formulaInsufficientPart, FormatFormulaOptions options)
        {
            string failedPart;
            string result = Interpret(formula, context, false, out failedPart);
            formulaInsufficientPart = result;
            return failedPart == null;
        }

        /// <summary>
        /// Fills the formulas; <paramref name="failedPart"/> is the first formula that could not be
        /// evaluated (null when all could). Such a formula is left out when
        /// <paramref name="leaveOutFailed"/>, else kept as written.
        /// </summary>
        private static string Interpret(string formula, IReportObject context, bool leaveOutFailed, out string failedPart)
        {
            if (formula == null)
                throw new ArgumentNullException(nameof(formula));

            string firstFailure = null;
            string result = s_FormulaPart.Replace(formula, match =>
            {
                string value;
                if (TryEvaluate(match.Groups[1].Value, context, out value))
                {
                    return value;
                }
                if (firstFailure == null)
                {
                    firstFailure = match.Value;
                }
                return leaveOutFailed ? string.Empty : match.Value;
            });
            failedPart = leaveOutFailed ? null : firstFailure;
            return result;
        }

        private static bool TryEvaluate(string expression, IReportObject context, out string text)
        {
            text = null;
            if (context == null || !s_VariablePath.IsMatch(expression))
            {
                return false;
            }

            IReportObject current = context;
            ReportValue value = null;
            string[] names = expression.Split('.');
            for (int i = 0; i < names.Length; i++)
            {
                if (current == null)
                {
                    return false;
                }
                value = current.GetValue(names[i].Trim(), new ReportVariableArguments());
                if (value == null || value.IsError)
                {
                    return false;
                }
                current = value.IsObject ? value.ObjectValue : null;
            }

            text = value.ToString();
            return true;
        }
    }
}
