using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Mivotor.Common.ReportFormula
{
    /// <summary>
    /// An error while a formula is computed; a report value holds it in place of a result.
    /// </summary>
    public class FormulaEvaluationException : Exception
    {
        public FormulaEvaluationException()
        {
        }

        public FormulaEvaluationException(string message)
            : base(message)
        {
        }

        public FormulaEvaluationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>The error of an argument with a value the function cannot take.</summary>
        public static FormulaEvaluationException InvalidArguments(string argumentName)
        {
            return new FormulaEvaluationException(string.Format(CultureInfo.CurrentCulture, "Invalid argument: {0}", argumentName));
        }

        /// <summary>The error of a function called with another number of arguments than it takes.</summary>
        public static FormulaEvaluationException WrongParameterCount(string function, int expectedCount)
        {
            return new FormulaEvaluationException(string.Format(CultureInfo.CurrentCulture, "{0} expects {1} parameter(s).", function, expectedCount));
        }
    }

    /// <summary>
    /// The error of a name that no category or variable of the context knows.
    /// </summary>
    public class UnknownReportVariableException : FormulaEvaluationException
    {
        private static readonly Regex s_Name = new Regex(@"^[A-Za-z_][A-Za-z0-9_.]*$");

        /// <summary>
        /// The error for <paramref name="identifierOrMessage"/>: a name gives the message that the
        /// name is unknown, any other text is the message itself.
        /// </summary>
        public UnknownReportVariableException(string identifierOrMessage)
            : base(s_Name.IsMatch(identifierOrMessage ?? string.Empty)
                ? string.Format(CultureInfo.CurrentCulture, "Unknown variable '{0}'.", identifierOrMessage)
                : identifierOrMessage)
        {
            Identifier = identifierOrMessage;
        }

        public string Identifier { get; private set; }
    }

    /// <summary>
    /// The error of a formula text that cannot be parsed, with the position (0-based index in
    /// the text) where parsing stopped.
    /// </summary>
    public class FormulaParseException : Exception
    {
        public FormulaParseException(string message, int position)
            : base(string.Format(CultureInfo.CurrentCulture, "{0} (position {1})", message, position + 1))
        {
            Position = position;
            Reason = message;
        }

        /// <summary>0-based index in the formula text.</summary>
        public int Position { get; private set; }

        /// <summary>The message without the position.</summary>
        public string Reason { get; private set; }
    }
}
