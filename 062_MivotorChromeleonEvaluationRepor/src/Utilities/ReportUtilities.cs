/*
 * Converts values from the chromatography data layer into report values and builds the error
 * objects and argument checks that report formula variables share. Scalar, range and custom-field
 * values become ReportValue objects; a numeric value that matches a named discrete value of its
 * type is shown by that name. Problems are mostly carried as error ReportValues or Errorable
 * results instead of being thrown, while the argument readers throw FormulaParameterException.
 * Further helpers cover the ordering of an item among sorted peers, choosing a system suitability
 * test row by number or name, and number formatting.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Exceptions;
using JetBrains.Annotations;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities
{
    /// <summary>
    /// A set of 'static configuration & control' methods and properties, which are useful for
    /// report variables and format categories.
    /// </summary>
    public static class ReportUtilities
    {
        #region Exception factory methods

        /// <summary>
        /// Gets an exception that indicates that the parameter count was incorrect
        /// </summary>
        /// <param name="requestedCount">Number of arguments expected</param>
        /// <returns></returns>
        public static FormulaParameterException InvalidParameterCountException(int requestedCount)
        {
            // Only builds the exception; the caller decides whether to throw it or return it as an
            // error value.
            return new FormulaParameterException(
           string.Format(
          ReportUtilityResources.ERR_INVALID_PARAMETER_COUNT,
              requestedCount));
        }

        /// <summary>
        /// Gets an exception that indicates that the parameter count was incorrect
        /// </summary>
        /// <param name="count1">First number of arguments expected</param>
        /// <param name="count2">Second number of arguments expected</param>
        /// <returns></returns>
        public static FormulaParameterException InvalidParameterCountException(int count1, int count2)
        {
            return new FormulaParameterException(
           string.Format(
          ReportUtilityResources.ERR_INVALID_PARAMETER_COUNT_TWO_VALUES,
              count1,
              count2));
        }

        /// <summary>
        /// The public wrappers below pass a zero-based argument index and add one, so the message
        /// names the 1-based position the user typed: index 0 is reported as parameter 1.
        /// </summary>
        private static FormulaParameterException InvalidParameterTypeException(int parameterNo, string requestedType)
        {
            return new FormulaParameterException(string.Format(ReportUtilityResources.ERR_INVALID_PARAMETER_TYPE, parameterNo, requestedType));
        }

        public static FormulaParameterException NumericExpectedException(int index)
        {
            return InvalidParameterTypeException(index + 1, "Numeric");
        }

        public static FormulaParameterException StringExpectedException(int index)
        {
            return InvalidParameterTypeException(index + 1, "String");
        }

        public static FormulaParameterException BooleanExpectedException(int index)
        {
            return InvalidParameterTypeException(index + 1, "Bool");
        }

        /// <summary>
        /// The value is put into the message through its ToString result, so a ReportValue or a
        /// double shows as it formats itself.
        /// </summary>
        public static FormulaParameterException InvalidParameterValueException(object value)
        {
            return new FormulaParameterException(string.Format(ReportUtilityResources.ERR_INVALID_PARAMETER_VALUE, value));
        }

        public static FormulaParameterException NoDefaultValueException()
        {
            return new FormulaParameterException(ReportUtilityResources.ERR_NO_DEFAULT_VALUE);
        }

        /// <summary>
        /// The resource is formatted with the variable first and the category second, the reverse
        /// of this method's parameter order.
        /// </summary>
        public static UnknownReportVariableException UnknownVariableException(string category, string variable)
        {
            return new UnknownReportVariableException(string.Format(ReportUtilityResources.ERR_UNKNOWN_VARIABLE, variable, category));
        }

        public static FormulaParameterException MissingNumericValueException()
        {
            return new FormulaParameterException(ReportUtilityResources.ERR_MISSING_NUMERIC_VALUE);
        }

        /// <summary>
        /// The message holds the enum member's name, as produced by Enum.ToString.
        /// </summary>
        public static FormulaParameterException UnknownEnumValueException(Enum type)
        {
            string message = string.Format(ReportUtilityResources.ERR_INVALID_INTERNAL_VALUE, type.ToString());
            return new FormulaParameterException(message);
        }

        /// <summary>
        /// Gets the value of an integer field
        /// </summary>
        /// <param name="value">The nullable integer value</param>
        /// <returns>The value of the integer</returns>
        /// <exception cref="FormulaEvaluationException">In case the value is not set</exception>
        public static int GetValue(int? value)
        {
            // This throws, unlike the ToReportValue overloads below, which turn an unset value
            // into an error ReportValue.
            if (!value.HasValue)
            {
                throw new FormulaEvaluationException(ReportUtilityResources.ERR_VALUE_NOTSET);
            }

            return value.Value;
        }
        #endregion

        #region Scalar to report value conversions and checks

        /// <summary>
        /// The value is cast with "as", and the ToReportValue overload for INumericValue is then
        /// called on the result.
        /// </summary>
        public static ReportValue ToNumericReportValue(this IValue v)
        {
            NumericValue value = v as NumericValue;
            return value.ToReportValue();
        }

        /// <summary>
        /// Both a missing object and an object without a number yield the not-set error value, so
        /// callers need no null check.
        /// </summary>
        public static ReportValue ToReportValue(this INumericValue v)
        {
            if (v == null || v.Value == null)
            {
                return Error(ReportUtilityResources.ERR_VALUE_NOTSET);
            }
            return new ReportValue(v.Value.Value);
        }

        /// <summary>
        /// A number that matches a named discrete value of its numeric type is reported by that
        /// name; see NumericOrDiscreteValue.
        /// </summary>
        public static ReportValue ToReportValueWithDiscreteValues(this INumericValue v)
        {
            if (v == null)
            {
                return Error(ReportUtilityResources.ERR_VALUE_NOTSET);
            }
            IDiscreteValueCollection<Double> discreteValues = ((TypeNumeric)v.ChromeleonType).DiscreteValues;
            return NumericOrDiscreteValue(discreteValues, v.Value);
        }

        /// <summary>
        /// Uses the discrete values defined for the range minimum, which are looked up apart from
        /// those for the maximum.
        /// </summary>
        public static ReportValue MinimumToReportValue(this INumericRange range)
        {
            if (range == null)
            {
                return Error(ReportUtilityResources.ERR_VALUE_NOTSET);
            }
            IDiscreteValueCollection<Double> discreteValues = ((ITypeNumericRange)range.ChromeleonType).DiscreteMinimumValues;
            return NumericOrDiscreteValue(discreteValues, range.MinimumValue);
        }

        /// <summary>
        /// Same as MinimumToReportValue, but reads the maximum and its own discrete value list.
        /// </summary>
        public static ReportValue MaximumToReportValue(this INumericRange range)
        {
            if (range == null)
            {
                return Error(ReportUtilityResources.ERR_VALUE_NOTSET);
            }
            IDiscreteValueCollection<Double> discreteValues = ((ITypeNumericRange)range.ChromeleonType).DiscreteMaximumValues;
            return NumericOrDiscreteValue(discreteValues, range.MaximumValue);
        }

        /// <summary>
        /// The returned ReportValue is a string when a discrete entry matches and a number
        /// otherwise, so one variable can yield either type. For example, a value whose number has
        /// a named entry gives that name, and any other number gives the number itself.
        /// </summary>
        private static ReportValue NumericOrDiscreteValue(IDiscreteValueCollection<Double> discreteValues, double? nullableValue)
        {
            if (!nullableValue.HasValue)
            {
                return Error(ReportUtilityResources.ERR_VALUE_NOTSET);
            }

            double value = nullableValue.Value;
            // If the number has a corresponding defined value in the type, return that name instead
            IDiscreteValue<Double> discreteValue = discreteValues.Find(value);
            if (discreteValue != null)
            {
                return new ReportValue(discreteValue.Name);
            }

            return new ReportValue(value);
        }

        public static ReportValue ToReportValue(Double? v)
        {
            if (v == null)
            {
                return Error(ReportUtilityResources.ERR_VALUE_NOTSET);
            }
            return new ReportValue(v.Value);
        }

        public static ReportValue ToReportValue(int? v)
        {
            if (v == null)
            {
                return Error(ReportUtilityResources.ERR_VALUE_NOTSET);
            }
            return new ReportValue(v.Value);
        }

        /// <summary>
        /// The interfaces are tested in order numeric, date/time, string; a type matching none of
        /// them is given the Error value type.
        /// </summary>
        public static ReportValue.ValueType ReportType(IType obj)
        {
            if (obj is ITypeNumeric) return ReportValue.ValueType.Numeric;
            if (obj is ITypeDateTime) return ReportValue.ValueType.DateTime;
            if (obj is ITypeString) return ReportValue.ValueType.String;
            return ReportValue.ValueType.Error;
        }

        /// <summary>
        /// A missing short name becomes an error value that carries an
        /// UnknownReportVariableException, so the formula shows an unknown-variable message.
        /// </summary>
        public static ReportValue GetReportValueOrError(string category, ICustomFieldValueCollection values, string identifier)
        {
            var value = TryGetReportValue(values, identifier);
            return value ?? new ReportValue(UnknownVariableException(category, identifier));
        }

        /// <summary>
        /// Returns null, not an error, when the short name is absent, which lets callers tell a
        /// missing field from one that exists but has no value.
        /// </summary>
        public static ReportValue TryGetReportValue(this ICustomFieldValueCollection values, string identifier)
        {
            ICustomFieldValue v;
            ReportValue val = null;

            if (values.TryGetByShortName(identifier, out v))
            {
                val = ToReportValue(v);
            }

            return val;
        }
        /// <summary>
        /// A numeric value gives its discrete name when one with a non-empty name matches, and its
        /// number otherwise. A date/time or string value gives itself. Any unset value, and any
        /// value of another kind, gives an empty string rather than an error, unlike
        /// NumericOrDiscreteValue.
        /// </summary>
        private static ReportValue ToReportValue(ICustomFieldValue v)
        {
            if (v.Value is INumericValue)
            {
                var nv = v.Value as INumericValue;
                var type = (ITypeNumeric)nv.ChromeleonType;
                if (nv.Value != null)
                {
                    // A type with no discrete list skips the lookup and reports the plain number.
                    if (type.DiscreteValues != null)
                    {
                        var dtype = type.DiscreteValues.Find(nv.Value.Value);
                        if (dtype != null && !string.IsNullOrEmpty(dtype.Name))
                        {
                            return new ReportValue(dtype.Name);
                        }
                    }
                    return new ReportValue(nv.Value.Value);
                }
            }
            else if (v.Value is IDateTimeValue)
            {
                var dtv = v.Value as IDateTimeValue;
                if (dtv.Value != null || dtv.Value != null)
                {
                    return new ReportValue(dtv.Value.Value);
                }
            }
            else if (v.Value is IStringValue)
            {
                var sv = v.Value as IStringValue;
                if (sv.Value != null)
                    return new ReportValue(sv.Value);
            }

            return new ReportValue(string.Empty);
        }

        /// <summary>
        /// Builds the description of a report variable for a custom field: its type, unit and
        /// number format come from the field's type definition, looked up by the field's mapping
        /// name.
        /// </summary>
        internal static IReportVariableDescription CreateCustomFieldReportVariable(IField field)
        {
            IType ctype = field.TypeDefinitionCollection[field.MappingName];
            string unit = string.Empty;
            string format = Constants.GeneralFormat;
            if (ctype is ITypeNumeric)
            {
                unit = ((ITypeNumeric)ctype).DefaultUnit;
                // A numeric type without a range keeps the general format; one with a range gets a
                // fixed count of decimals.
                if (((ITypeNumeric)ctype).Range == null)
                {
                    format = Constants.GeneralFormat;
                }
                else
                {
                    // Pads zero to the type's digit count to build the decimal part. With Digits =
                    // 3, fmt is "D3", 0.ToString("D3") is "000", and the format becomes "0.000".
                    string fmt = string.Format("D{0}", ((ITypeNumeric)ctype).Digits);
                    const int digits = 0;
                    format = "0." + digits.ToString(fmt);
                }
            }
            else if (ctype is ITypeDateTime)
            {
                format = Constants.DateTimeFormat;
            }

            // The short name serves as both identifier and display name. The header is the short
            // name plus a trailing space, quoted, and the unit is quoted too. The variable takes
            // no parameters.
            return new ReportVariableDescription(field.ShortName, field.ShortName, QuoteHeader(field.ShortName), ReportType(ctype), StringHelper.Quote(unit), format, ReportVariableParameterDescription.NoParameters, 0);

        }
        #endregion

        /// <summary>
        /// Walks up the Parent chain from the item itself and returns the first ISequence found, or
        /// null when the chain ends without one.
        /// </summary>
        public static ISequence GetSequence(IDataItem item)
        {
            ISequence sequence = item as ISequence;
            while (item != null && sequence == null)
            {
                item = item.Parent;
                sequence = item as ISequence;
            }
            return sequence;
        }

        /// <summary>
        /// Adds a trailing space before quoting, so "Area" becomes the quoted text "Area ".
        /// </summary>
        public static string QuoteHeader(string text)
        {
            return StringHelper.Quote(text + " ");
        }

        /// <summary>
        /// Lowercases with the current culture so keyword arguments match without regard to case.
        /// </summary>
        public static string GetStringEnumArgument(this ReportValue argument)
        {
            return argument.StringValue.ToLower();
        }

        /// <summary>
        /// Returns the default unchanged, not lowercased, when the argument is absent, so defaults
        /// should already be lowercase.
        /// </summary>
        public static string GetStringEnumArgument(this IReportVariableArguments arguments, int index, string defaultValue)
        {
            if (index < arguments.Count)
            {
                if (arguments[index].IsError)
                {
                    // An argument that is already an error is rethrown as a parameter exception
                    // with the same message, so the first problem reaches the user.
                    throw new FormulaParameterException(arguments[index].ErrorValue.Message);
                }
                if (!arguments[index].IsString)
                {
                    throw StringExpectedException(index);
                }

                return arguments[index].StringValue.ToLower();
            }

            return defaultValue;
        }

        /// <summary>
        /// Get the index'th argument of the argument list as a string
        /// </summary>
        /// <param name="arguments">The full aurgument list</param>
        /// <param name="index">The index of the requested argument</param>
        /// <param name="fullCount">The full expected count, to be used in the exception</param>
        /// <returns>The index'th argument</returns>
        public static string GetStringArgument(this IReportVariableArguments arguments, int index, int fullCount)
        {
            // A missing argument is reported as a wrong argument count using fullCount, not as a
            // type error.
            if (index < arguments.Count)
            {
                if (arguments[index].IsError)
                {
                    throw new FormulaParameterException(arguments[index].ErrorValue.Message);
                }
                if (!arguments[index].IsString)
                {
                    throw StringExpectedException(index);
                }

                return arguments[index].StringValue;
            }

            throw InvalidParameterCountException(fullCount);
        }

        /// <summary>
        /// Same pattern as GetStringArgument: an error argument is rethrown, a non-numeric one
        /// gives a type error for its 1-based position, and a missing one gives a count error.
        /// </summary>
        public static double GetNumericArgument(this IReportVariableArguments arguments, int index, int fullCount)
        {
            if (index < arguments.Count)
            {
                if (arguments[index].IsError)
                {
                    throw new FormulaParameterException(arguments[index].ErrorValue.Message);
                }
                if (!arguments[index].IsNumeric)
                {
                    throw NumericExpectedException(index);
                }

                return arguments[index].NumericValue;
            }

            throw InvalidParameterCountException(fullCount);
        }

        /// <summary>
        /// Reads a boolean argument with the same missing, error and type checks as the other
        /// argument readers.
        /// </summary>
        public static bool GetBooleanArgument(this IReportVariableArguments arguments, int index, int fullCount)
        {
            if (index < arguments.Count)
            {
                if (arguments[index].IsError)
                {
                    throw new FormulaParameterException(arguments[index].ErrorValue.Message);
                }
                if (!arguments[index].IsBoolean)
                {
                    throw NumericExpectedException(index);
                }

                return arguments[index].BooleanValue;
            }

            throw InvalidParameterCountException(fullCount);
        }

        #region Evaluation method helpers

        /// <summary>
        /// Wraps the message in an evaluation exception held inside a ReportValue, so the error
        /// travels as a value through formula evaluation instead of being thrown.
        /// </summary>
        [Pure]
        public static ReportValue Error(this string message)
        {
            return new ReportValue(new FormulaEvaluationException(message));
        }

        public static ReportValue Error(string format, string arg0)
        {
            return Error(string.Format(format, arg0));
        }

        /// <summary>
        /// The resulting message names the variable that could not be computed.
        /// </summary>
        public static ReportValue CantComputeError(string variable)
        {
            return Error(string.Format(ReportUtilityResources.ERR_UNABLE_TO_COMPUTE, variable));
        }

        /// <summary>
        /// A null value always yields the cannot-compute error. NaN yields it only when
        /// reportObject and variable are both non-null; otherwise NaN is returned as a number.
        /// Infinities are returned as numbers.
        /// </summary>
        public static ReportValue CreateReportValue(double? value, IReportObject reportObject, string variable)
        {
            // CIS-SIM-6: div by 0 may not exist
            if (value == null || (Double.IsNaN(value.Value)) && reportObject != null && variable != null)
            {
                return CantComputeError(variable);
            }
            return new ReportValue(value.Value);
        }

        /// <summary>
        /// A missing object or an unset number yields a missing-numeric-value error value.
        /// </summary>
        public static ReportValue CreateReportValueFromNumericValue(INumericValue value, IReportObject reportObject, string variable)
        {
            if (value == null || value.Value == null)
            {
                return new ReportValue(MissingNumericValueException());
            }

            return new ReportValue(value.Value.Value);
        }
        #endregion

        //---  Sort metthod helpers

        /// <summary>
        ///     Returns the index in a sorted list, for a specified search value, with a given comparison.
        ///     If there are equal items in the sequence, these items will get the ordering, so that
        ///     the occurance in list is conserved.
        /// </summary>
        /// <typeparam name="T"> The element type, which have to be compared. 
        /// This function only work, if a comparer is availible.</typeparam>
        /// <param name="list">Any list of elements with are in sorted order.</param>
        /// <param name="searched">The element, which order or index will be calculated.</param>
        /// <param name="comparer">Implements the comparison functionality of element types.</param>
        /// <returns>The index in the sorted list-  -1 if element is not in the list.</returns>
        public static int IndexWhenSortedOf<T>(this IEnumerable<T> list, T searched, IComparer<T> comparer)
        {
            // Counts elements that sort before the searched item, plus those that compare equal to
            // it but come before it in the list. The item itself is recognised by Equals, not by
            // the comparer.
            bool found = false;
            int smaller = 0, equal = 0;
            foreach (T element in list)
            {
                if (element.Equals(searched))
                {
                    found = true;
                }
                else
                {
                    var res = comparer.Compare(element, searched);
                    if (res < 0)
                    {
                        smaller++;
                    }
                    else if (!found && res == 0)
                    { 
                            equal++;
                    }
                }
            }

            if (!found)
            {
                // element does not exist in list
                return -1;
            }
            else
            {
                // Example with the comparer on numbers: list a(1), b(2), s(2), c(2), d(3),
                // searching s. a gives smaller = 1, b gives equal = 1, s sets found, c is a tie
                // after s and d is larger, so the result is 2.
                return smaller + equal;
            }

        }


        //---   SST Test Case 

        /// <summary>
        /// Gets the test case (which represents a row in the SST grid) from a SST test & the list of arguments to 'evaluate'
        /// </summary>
        /// <param name="tests">The tests to search</param>
        /// <param name="arguments">The arguments which specify which test case is to be viewed</param>
        /// <returns>The test case specified, else an exception indicating what was wrong with arguments / search</returns>
        internal static Errorable<ISystemSuitabilityTest> FindTestCase(this ISystemSuitabilityTestList tests, IReportVariableArguments arguments)
        {
            // With no arguments at all, a count error asking for one argument is returned.
            if (arguments.Count == 0)
            {
                return InvalidParameterCountException(1);
            }
            ReportValue mode = arguments[0];
            // A single numeric first argument is read directly as a 1-based test number, without a
            // mode keyword.
            if (mode.IsNumeric)
            {
                return GetSstTestCaseByNumber(tests, mode, 0);
            }
            else if (!mode.IsString)
            {
                return StringExpectedException(0);
            }

            // A string first argument is a mode keyword, which requires exactly one more argument.
            if (arguments.Count != 2)
            {
                return InvalidParameterCountException(2);
            }

            // Modes are matched after lowercasing, so "By Name" and "by name" both work.
            switch (mode.StringValue.ToLower())
            {
                case "by number":
                    return GetSstTestCaseByNumber(tests, arguments[1], 1);

                case "by name":
                    return GetSstTestCaseByName(tests, arguments[1], 1);
            }

            // An unknown mode keyword is returned as an invalid-value error.
            return InvalidParameterValueException(mode);
        }

        private static Errorable<ISystemSuitabilityTest> GetSstTestCaseByNumber(ISystemSuitabilityTestList tests, ReportValue argument, int argIndex)
        {
            if (!argument.IsNumeric)
            {
                return NumericExpectedException(argIndex);
            }

            // Turns the 1-based number into an index, truncating toward zero: 3 gives index 2 and
            // 2.7 gives 1. Because the cast truncates, 0.5 gives (int)(-0.5) = 0, the first test.
            int iTestNumber = (int)(argument.NumericValue - 1);
            // With 5 tests, indexes 0 to 4 are accepted, so numbers from 1 up to just below 6 are
            // valid.
            if (iTestNumber < 0 || iTestNumber >= tests.Count)
            {
                return InvalidParameterValueException(argument.NumericValue);
            }

            return new Errorable<ISystemSuitabilityTest>(tests[iTestNumber]);
        }

        private static Errorable<ISystemSuitabilityTest> GetSstTestCaseByName(ISystemSuitabilityTestList tests, ReportValue argument, int argIndex)
        {
            if (!argument.IsString)
            {
                return StringExpectedException(argIndex);
            }

            // Compares names ignoring case under the current culture and takes the first test that
            // matches, so with duplicate names the earlier test wins.
            var testCase = tests.FirstOrDefault(tc => string.Equals(tc.Name.Value, argument.StringValue, StringComparison.CurrentCultureIgnoreCase));

            if (testCase != null)
            {
                return new Errorable<ISystemSuitabilityTest>(testCase);
            }

            // A name that is not found gives an evaluation error, not a parameter error.
            return new FormulaEvaluationException(ReportUtilityResources.ERR_TEST_CASE_NOT_FOUND);
        }

        
        /// <summary>
        /// Converts from a retention time double to a string in the form "0.###" (given that we decreed that
        /// 1 ms is the shortest interval we care about)
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static string ToRetentionTimeString(this double time)
        {
            // Examples: 1.23456 gives "1.235" and 2.0 gives "2"; trailing zeros are dropped, and
            // the decimal separator follows the current culture.
            return time.ToString("0.###");
        }

        /// <summary>
        /// Keeps at most one decimal: 254.04 gives "254" and 254.06 gives "254.1".
        /// </summary>
        public static string ToWavelengthString(this double time)
        {
            return time.ToString("0.#");
        }
    }
}
