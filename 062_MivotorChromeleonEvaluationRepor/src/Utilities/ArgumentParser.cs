namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities
{
    using Mivotor.Common.ReportFormula;
    using Mivotor.Common.ReportFormula.Categories;
    using System;
    using System.Globalization;

    /// <summary>
    /// <para>
    /// Parses data specified by the user as an argument list, e.g. "(Integer; {String})".
    /// This class takes care of:
    /// <list type="bullet">
    /// <item>Error handling</item>
    /// <item>Parsing arguments and providing typed values</item>
    /// <item>Providing default values</item>
    /// </list>
    /// This class can be used to build a parser consuming multiple arguments. However, this class
    /// does *not* infer argument separators, like commas or semicolons, etc.
    /// </para>
    /// </summary>
    class ArgumentParser
    {
        readonly IParserLocalization m_ParserLocalization;
        readonly string[] m_Arguments;
        readonly ParameterParseResult m_ParameterParseResult;

        /// <summary>
        /// Passing an existing result and a start index lets several parsers continue on one
        /// argument list and share a single first error.
        /// </summary>
        public ArgumentParser(IParameterContainer container, string[] arguments, IParserLocalization localization, ParameterParseResult result = null, int start = 0)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            if (arguments == null)
            {
                throw new ArgumentNullException("arguments");
            }

            if (localization == null)
            {
                throw new ArgumentNullException("localization");
            }

            m_Arguments = arguments;
            m_ParserLocalization = localization;
            // A new result is created only when none is passed; in that case it is tied to this
            // container and argument array.
            m_ParameterParseResult = result ?? new ParameterParseResult(container, arguments);
            Current = start;
        }

        /// <summary>
        /// Gets the index to the element to be read when <see cref="ReadEnum"/> or similar methods are called.
        /// </summary>
        public int Current { get; private set; }

        public bool IsEndOfInput
        {
            get
            {
                return Current >= m_Arguments.Length;
            }
        }

        public bool HasMoreInput
        {
            get
            {
                return Current < m_Arguments.Length;
            }
        }

        public ParameterParseResult Result
        {
            get
            {
                return m_ParameterParseResult;
            }
        }

        /// <summary>
        /// On a missing or unrecognized value the default is returned and the error recorded, but
        /// Current still advances so the following arguments keep their positions.
        /// </summary>
        public T ReadEnum<T>(string name, T defaultValue = default(T)) where T : struct
        {
            var result = defaultValue;

            if (HasMoreInput)
            {
                T value;
                if (ChoiceHelper.TryParseQuotedString<T>(m_Arguments[Current], out value))
                {
                    result = value;
                }
                else
                {
                    // Syntactical error: value does not exist.
                    Fail(ReportUtilityResources.ERR_UNKNOWN_VALUE);
                }
            }
            else
            {
                FailMissingArguments();
            }

            ++Current;
            return result;
        }

        public bool TryReadEnum<T>(string name, out T value) where T : struct
        {
            // The Try methods never record an error and move Current only on success, so a caller
            // can try one type and then fall back to another on the same argument.
            if (HasMoreInput && ChoiceHelper.TryParseQuotedString<T>(m_Arguments[Current], out value))
            {
                ++Current;
                return true;
            }

            value = default(T);
            return false;
        }

        public bool TryReadDouble(string name, out double value)
        {
            // The following sequence of NumberStyles allows numbers including exponential
            // numbers (e.g. scientific notation: "1e10").
            const NumberStyles AllowedNumberStyles =
                NumberStyles.AllowLeadingSign |
                NumberStyles.AllowDecimalPoint |
                NumberStyles.AllowExponent |
                NumberStyles.AllowLeadingWhite |
                NumberStyles.AllowTrailingWhite;

            // Parsed with the formula's own number format, not the current culture, so the decimal
            // separator follows the report settings.
            if (HasMoreInput && double.TryParse(m_Arguments[Current], AllowedNumberStyles, m_ParserLocalization.NumberFormat, out value))
            {
                ++Current;
                return true;
            }

            value = 0;
            return false;
        }

        /// <summary>
        /// Reads an optional double, if more input is available. Otherwise, the default value is
        /// returned.
        /// </summary>
        /// <param name="name">The name of the double.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>Aso <see cref="ReadDouble"/></returns>
        public double ReadOptionalDouble(string name, double defaultValue)
        {
            // Missing trailing input is not an error here; only an argument that is present but
            // cannot be parsed is.
            if (HasMoreInput)
            {
                return ReadDouble(name, defaultValue);
            }
            return defaultValue;
        }

        /// <summary>
        /// Returns a double. The method blocks the consumption of arguments, so
        /// the <see cref="Current"/> property points to the "next" element to be consumed.
        /// If an error occures, the default value is returned and an error is reported.
        /// </summary>
        /// <param name="name">The double name. This name is used for error reporting.</param>
        /// <param name="defaultValue">The default value which is returned on failure.</param>
        /// <returns>A double.</returns>
        public double ReadDouble(string name, double defaultValue = 0)
        {
            var result = defaultValue;

            if (HasMoreInput)
            {
                // The following sequence of NumberStyles allows numbers including exponential
                // numbers (e.g. scientific notation: "1e10").
                const NumberStyles AllowedNumberStyles =
                    NumberStyles.AllowLeadingSign |
                    NumberStyles.AllowDecimalPoint |
                    NumberStyles.AllowExponent |
                    NumberStyles.AllowLeadingWhite |
                    NumberStyles.AllowTrailingWhite;

                double value;
                // Thousands separators are not allowed, so "1,000" fails wherever the comma is the
                // group separator.
                if (!double.TryParse(m_Arguments[Current], AllowedNumberStyles, m_ParserLocalization.NumberFormat, out value))
                {
                    Fail(ReportUtilityResources.ERR_NUMBER_EXPECTED);
                }
                else
                {
                    result = value;
                }
            }
            else
            {
                FailMissingArguments();
            }

            // Always advances, even after a failure, so one bad argument does not shift the ones
            // after it.
            ++Current;
            return result;
        }

        public bool TryReadInteger(string name, out int value)
        {
            if (HasMoreInput && int.TryParse(m_Arguments[Current], NumberStyles.Integer, m_ParserLocalization.NumberFormat, out value))
            {
                ++Current;
                return true;
            }

            value = 0;
            return false;
        }

        /// <summary>
        /// Reads an optional integer, if more input is available. If not, the default value is returned.
        /// </summary>
        /// <param name="name">The integer name.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns><see cref="ReadInteger"/></returns>
        public int ReadOptionalInteger(string name, int defaultValue)
        {
            if (HasMoreInput)
            {
                return ReadInteger(name, defaultValue);
            }
            return defaultValue;
        }

        /// <summary>
        /// Returns an integer. The method blocks the consumption of arguments, so
        /// the <see cref="Current"/> property points to the "next" element to be consumed.
        /// If an error occures, the default value is returned and an error is reported.
        /// </summary>
        /// <param name="name">The integer name. This name is used for error reporting.</param>
        /// <param name="defaultValue">The default value which is returned on failure.</param>
        /// <returns>An integer.</returns>
        public int ReadInteger(string name, int defaultValue = 0)
        {
            var result = defaultValue;

            if (HasMoreInput)
            {
                int value;
                // NumberStyles.Integer allows a sign and surrounding white space but neither a
                // decimal point nor an exponent; "2.0" and "1e3" fail, as does anything beyond the
                // Int32 range.
                if (!int.TryParse(m_Arguments[Current], NumberStyles.Integer, m_ParserLocalization.NumberFormat, out value))
                {
                    Fail(ReportUtilityResources.ERR_INTEGER_EXPECTED);
                }
                else
                {
                    result = value;
                }
            }
            else
            {
                FailMissingArguments();
            }

            ++Current;
            return result;
        }

        /// <summary>
        /// Returns a string. The method blocks the consumption of arguments, so
        /// the <see cref="Current"/> property points to the "next" element to be consumed.
        /// If an error occures, the default value is returned and an error is reported.
        /// </summary>
        /// <param name="name">The string name. This name is used for error reporting.</param>
        /// <param name="defaultValue">The default value which is returned on failure.</param>
        /// <returns>A string.</returns>
        public string ReadString(string name, string defaultValue = "")
        {
            var result = defaultValue;

            if (HasMoreInput)
            {
                string value;
                // The argument must be a quoted string; the quotes are removed and an unquoted
                // value is reported as an error.
                if (!StringHelper.TryUnquote(m_Arguments[Current], out value))
                {
                    Fail(ReportUtilityResources.ERR_STRING_EXPECTED);
                }
                else
                {
                    result = value;
                }
            }
            else
            {
                FailMissingArguments();
            }

            ++Current;
            return result;
        }

        /// <summary>
        /// Returns a string. The method blocks the consumption of arguments, so
        /// the <see cref="Current"/> property points to the "next" element to be consumed.
        /// If an error occures, the default value is returned and an error is reported.
        /// </summary>
        /// <remarks>
        /// This is intended to be used when reading variable names. Unlike <see cref="ReadString"/>, 
        /// this does *not* unquote the inpput.
        /// </remarks>
        /// <param name="name">The string name. This name is used for error reporting.</param>
        /// <param name="defaultValue">The default value which is returned on failure.</param>
        /// <returns>A string.</returns>
        public string ReadFormula(string name, string defaultValue = "")
        {
            var result = defaultValue;

            if (HasMoreInput)
            {
                // Taken verbatim with its quotes, if any; no argument value can make this fail,
                // only an end of input.
                result = m_Arguments[Current];
            }
            else
            {
                FailMissingArguments();
            }

            ++Current;
            return result;
        }

        public void Fail(string message)
        {
            // A null or empty message would be indistinguishable from "no error yet", so it is
            // rejected.
            if (string.IsNullOrEmpty(message)) throw new ArgumentNullException("message");

            // Keep first error reported.
            if (m_ParameterParseResult.Error == null)
            {
                m_ParameterParseResult.Error = message;
            }
        }

        public void FailWithUnkownValue(object value)
        {
            // The value is not included in the message; every unknown value gives the same text.
            Fail(ReportUtilityResources.ERR_UNKNOWN_VALUE);
        }

        public void FailMissingArguments()
        {
            Fail(ReportUtilityResources.ERR_UNEXPECTED_END_OF_INPUT);
        }
    }
}
