using System;
using System.Linq;

using Mivotor.Chromeleon.Evaluation.ReportCategories.VersionInfo;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Exceptions;

using Mivotor.Chromeleon.Data;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities
{
	/// <summary>
	/// Base implementation of <see cref="IReportObject"/> with helper methods and default result/error strings.
	/// </summary>
	public abstract class ReportObjectBase : IReportObject
	{
		#region public properties

		/// <summary>
		/// Must always be implemented to return the description object that has all variables and functions described.
		/// </summary>
        public abstract IReportObjectDescription Description { get; }

        #endregion
        #region public methods

        /// <summary>
        /// Gets the report value of the specified variable identifier. 
        /// </summary>
        /// <param name="identifier">An identifier that has a description declared in <see cref="Description"/>.</param>
        /// <param name="arguments">A list of additional arguments (e.g., if in a variable like "HPLCEvaluate.PeakResult.RT[3]","'Width at 50%Name'" where the value 3 is the index argument
        /// and the string literal is the second argument.).</param>
        /// <returns></returns>
        public abstract ReportValue GetValue(string identifier, IReportVariableArguments arguments);

        /// <summary>
        /// Call this method if the result of an evaluation depends on the context (e.g., the application page).
        /// To determine the default result simply pass this report object and evaluate the report variables (= values of properties).
        /// </summary>
        /// <returns></returns>
        public virtual ReportValue GetDefaultValue()
        {
            // By default an object has no default value; subclasses override this when the context
            // implies one.
            return new ReportValue(ReportUtilities.NoDefaultValueException());
        }

        #endregion

        #region static helper methods

        /// <summary>
        /// Creates an error with the specified message if no object is available, otherwise a value that contains the no-default-value exception.
        /// </summary>
        /// <param name="noObjectAvailable">The parameter indicating if no object is available in the context of a report evaluation.</param>
        /// <param name="noObjectInContextMessage">The message of the error returned if no object is available.</param>
        /// <returns>To be used in <see cref="GetDefaultValue"/> implementations.</returns>
        protected static ReportValue GetNoObjectOrNoDefaultValueError(bool noObjectAvailable, string noObjectInContextMessage)
        {
            // No object in context is reported as a user error; otherwise the no-default-value
            // marker is returned.
            if (noObjectAvailable)
            {
                return ReportUtilities.Error(noObjectInContextMessage);
            }
            return new ReportValue(ReportUtilities.NoDefaultValueException());
        }

        /// <summary>
        /// Converts an argument value ( like [1]) from a user to a zero-based index. 
        /// </summary>
        /// <param name="argument">The report value argument is the user specified value in the variable with the converted one-based index.</param>
        /// <returns>The zero-based index of the argument.</returns>
        protected static int ToIndex(ReportValue argument)
        {
            // Converts a one-based user index to zero-based, e.g. [3] gives 2. The cast truncates
            // fractions, e.g. 2.7 gives 1.
            return (int)argument.NumericValue - 1;
        }
        /// <summary>
        /// Convenience method for getting the zero-based index directly from the arguments. An exception is raised if the argument does not exist.
        /// </summary>
        /// <param name="arguments"></param>
        /// <param name="argIndex"></param>
        /// <returns></returns>
        protected static int ToIndex(IReportVariableArguments arguments, int argIndex)
        {
            return (int)ReportUtilities.GetNumericArgument(arguments, argIndex, arguments.Count) - 1;
        }

        /// <summary>
        /// Handles the case that arguments are optional but some function still needs an index, so the result is 0.
        /// </summary>
        /// <param name="arguments"></param>
        /// <param name="argIndex"></param>
        /// <returns></returns>
        protected static int ToIndexOrZero(IReportVariableArguments arguments, int argIndex)
        {
            // A missing optional index argument means the first element.
            if (arguments.Count <= argIndex)
            {
                return 0;
            }
            else
            {
                return ToIndex(arguments, argIndex);
            }
        }

		/// <summary>
		/// If an exception happened at the current step of the evaluation it is returned wrapped in a report value (otherwise a null value is returned).
		/// This ensures that one variable fails on another variable containing an error, which allows you to have a top down relationship between variables.
		/// </summary>
		/// <param name="a1">Null or a valid exception.</param>
		/// <param name="a2">Null or a valid exception.</param>
		/// <returns>A report value object that represents an error that can be checked for (instead of an out parameter of a function).</returns>
		protected internal static ReportValue GetFirstError(Exception a1, Exception a2)
		{
			// Arguments are checked in order, so the earliest error wins when several are set.
			if (a1 != null)
			{
				return new ReportValue(a1);
			}
			else
			if (a2 != null)
			{
				return new ReportValue(a2);
			}
			return null;
		}
		/// <summary>
		/// Checks if previous evaluation steps are already errors and returns the error stored. Otherwise returns null.
		/// </summary>
		protected internal static ReportValue GetFirstError(Exception a1, Exception a2, Exception a3)
		{
			if (a1 != null)
			{
				return new ReportValue(a1);
			}
			else
			if (a2 != null)
			{
				return new ReportValue(a2);
			}
			else
			if (a3 != null)
			{
				return new ReportValue(a3);
			}
			return null;
		}

        /// <summary>
        /// This function executes another quoted formula at runtime.
        /// E.G. Evaluate("Area*1500").
        /// </summary>
        /// <param name="arguments"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        protected static ReportValue ComputeEvaluate(IReportVariableArguments arguments, IReportObject context)
        {
            if (arguments.Count != 1)
            {
                return InvalidParameterCountError(1);
            }

            ReportValue argument = arguments[0];
            if (!argument.IsString)
            {
                return StringExpectedError(0);
            }

            string formulaString = argument.StringValue;
            // The nested formula is parsed with invariant localization, whatever the user's
            // culture.
            ReportFormula formula = new ReportFormula(ReportFormula.InvariantParserLocalization, formulaString);
            if (formula.ParseError != null)
            {
                return ReportUtilities.Error(formula.ParseError.Message);
            }
            // Evaluated against the caller's context, so relative names in the nested formula
            // resolve as in the outer formula.
            return formula.ComputeResult(context);
        }

        /// <summary>
        /// Converts an enum to a localized report value whose string value will be equal to the localized string (by type converter).
        /// Multiple choices are concatenated with a space character.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected static ReportValue ToLocalizedReportValue(Enum value)
        {
            return new ReportValue(ToLocalizedString(value));
        }

        /// <summary>
        /// Converts an enum to a localized string by using the localized type converter of this type.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected static string ToLocalizedString(Enum value)
        {
            // The type converter supplies the localized text; multi-flag values come out as the
            // converter joins them.
            System.ComponentModel.TypeConverter converter = System.ComponentModel.TypeDescriptor.GetConverter(value.GetType());
            return converter.ConvertToString(value);
        }

        /// <summary>
        /// This is the implementation of the CustomVar function. Possibly this should be moved to the use of ICustomFieldValueCollection.
        /// </summary>
        /// <param name="collection"></param>
        /// <param name="arguments"></param>
        /// <returns></returns>
        protected static ReportValue ComputeCustomVar(ICustomFieldValueCollection collection, IReportVariableArguments arguments)
        {
            if (arguments.Count != 1)
            {
                return InvalidParameterCountError(1);
            }

            ReportValue argument = arguments[0];
            if (!argument.IsString)
            {
                return StringExpectedError(0);
            }

            string id = argument.StringValue;                
            ReportValue customVarValue = ReportUtilities.TryGetReportValue(collection, id);
            // A null lookup result means the custom field is unknown and is turned into an error
            // naming the id.
            if (customVarValue == null)
            {
                customVarValue = ReportUtilities.Error(string.Format(ReportUtilityResources.ERR_CANT_FIND_CUSTOM_VARIABLE, id));
            }
            return customVarValue;
        }

        /// <summary>
        /// Returns an opaque report object that provides all version details of a data item for implementing proper version checks in formulas.
        /// </summary>
        /// <param name="dataItem"></param>
        /// <param name="arguments"></param>
        /// <returns></returns>
        protected static ReportValue ComputeVersion(IDataItem dataItem, IReportVariableArguments arguments)
        {
            if (arguments.Count != 0)
            {
                return InvalidParameterCountError(0);
            }

            return new ReportValue(new VersionInfo.VersionInfoReportObject(dataItem));
        }
        #endregion
        #region report value error messages for simple user parameter errors

        /// <summary>
		/// Returns a simple error that requests the user to enter the specified number of parameters.
		/// </summary>
		/// <param name="expectedCount"></param>
		/// <returns></returns>
		protected static ReportValue InvalidParameterCountError(int expectedCount)
		{
			return new ReportValue(ReportUtilities.InvalidParameterCountException(expectedCount));
		}

        /// <summary>
        /// Returns a simple error that requests the user to specify between the specified number of parameters.
        /// </summary>
        /// <param name="expectedCount1"></param>
        /// <param name="expectedCount2"></param>
        /// <returns></returns>
        protected static ReportValue InvalidParameterCountError(int expectedCount1, int expectedCount2)
        {
            return new ReportValue(ReportUtilities.InvalidParameterCountException(expectedCount1, expectedCount2));
        }

        /// <summary>
        /// Returns a simple error that requests the specified argument to be a string literal.
        /// </summary>
        /// <param name="argumentIndex"></param>
        /// <returns>not localized string</returns>
        protected static ReportValue StringExpectedError(int argumentIndex)
        {
            return new ReportValue(ReportUtilities.StringExpectedException(argumentIndex));
        }

        /// <summary>
        /// Returns a simple error that requests the specified argument to be a number literal.
        /// </summary>
        /// <param name="argumentIndex"></param>
        /// <returns></returns>
        protected static ReportValue NumberExpectedError(int argumentIndex)
        {
            return new ReportValue(ReportUtilities.NumericExpectedException(argumentIndex));
        }

		/// <summary>
		/// Returns a simple error that request the user to specify a valid parameter in the formula string.
		/// </summary>
		/// <param name="value"></param>
		/// <returns>not localized string</returns>
		protected static ReportValue InvalidParameterValueError(object value)
		{
			return new ReportValue(ReportUtilities.InvalidParameterValueException(value));
		}

		/// <summary>
		/// Returns a simple error that complains that the formula does not know this variable.
		/// </summary>
		/// <param name="category">the category string</param>
		/// <param name="id">the variable identifier</param>
		/// <returns>not localized string</returns>
		protected static ReportValue UnknownVariableError(string category, string id)
		{
			return new ReportValue(ReportUtilities.UnknownVariableException(category, id));
		}

		#endregion
	}
}
