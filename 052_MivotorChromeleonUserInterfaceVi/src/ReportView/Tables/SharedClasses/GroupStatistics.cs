/*
 * Exposes group statistics (sum, count, average, standard deviation, relative standard deviation,
 * range, relative range, minimum and maximum) as report formula variables computed over the values
 * an IGroupStatisticsSource supplies. GroupStatisticsReportCategory registers the nine variables
 * and their shared parameter, and GroupStatisticsParameters stores that parameter either as a
 * column number or as a formula. A call enters GroupStatisticsReportObject.GetValue, which matches
 * the lowercased identifier to a Compute method. That method fetches the group values through
 * GetAllGroupValues, drops NaNs and aggregates them. FormulaValidationScope.IsValidating and the
 * source's render-preparation flag both short-circuit this path to placeholder results, so no real
 * values are read during validation or preparation.
 */
using System;

using Mivotor.Common.LogicUtil.Types;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Chromeleon.Evaluation.ReportCategories;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Exceptions;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    /// <summary>
    /// Holds the single argument of the group variables, which is given either as a column number
    /// or as a formula string; both properties are parameter 1 and record into UsedValue, which
    /// GetHeaderFormula reads.
    /// </summary>
    internal class GroupStatisticsParameters : ParameterContainer
    {
        public GroupStatisticsParameters()
        {
            //
            // init parameters
            //

            // column number: numeric value
            ColumnNumber = 1;
        }

        #region Parameter getters and setters

        /// <summary>
        /// The column number is limited to 1 through 32000 with no decimals.
        /// </summary>
        [NumericAttribute(1.0, 32000.0, 0)]
        [Parameter(1, RecordTo = "UsedValue")]
        public int ColumnNumber { get; set; }

        [Parameter(1, RecordTo = "UsedValue")]
        public string Formula { get; set; }

        #endregion

        /// <summary>
        /// Holds the name of the property that was recorded, and GetHeaderFormula compares it with
        /// the literal strings "ColumnNumber" and "Formula", so renaming either property silently
        /// stops the header from being extended.
        /// </summary>
        public string UsedValue { get; set; }

        public override string GetHeaderFormula(VariableCall call)
        {
            string headerFormula = base.GetHeaderFormula(call);

            // With no recorded value, or a name other than the two handled below, the base header
            // formula is returned unchanged.
            if (!String.IsNullOrEmpty(UsedValue))
            {
                switch (UsedValue)
                {
                    case "ColumnNumber":
                        headerFormula = ChoiceHelper.ExtendHeaderFormula(headerFormula,
                            ColumnNumber.ToString());
                        break;
                    case "Formula":
                        headerFormula = ChoiceHelper.ExtendHeaderFormula(headerFormula,
                            Formula);
                        break;
                }
            }

            return headerFormula;
        }
    }

    /// <summary>
    /// Singleton description of the group statistics variables, shared by every
    /// GroupStatisticsReportObject through its Description property.
    /// </summary>
    internal class GroupStatisticsReportCategory : ReportObjectDescription
    {
        /// <summary>
        /// The identifiers must stay lowercase, because GetValue lowercases the requested
        /// identifier before comparing it with these constants.
        /// </summary>
        public const string VARIABLE_ID_GROUP_SUM = "groupsum";
        public const string VARIABLE_ID_GROUP_COUNT = "groupcount";
        public const string VARIABLE_ID_GROUP_AVERAGE = "groupaverage";
        public const string VARIABLE_ID_GROUP_STANDARD_DEVIATION = "groupstdev";
        public const string VARIABLE_ID_GROUP_RELATIVE_STANDARD_DEVIATION = "grouprelstdev";
        public const string VARIABLE_ID_GROUP_RANGE = "grouprange";
        public const string VARIABLE_ID_GROUP_RELATIVE_RANGE = "grouprelrange";
        public const string VARIABLE_ID_GROUP_MIN = "minvalue";
        public const string VARIABLE_ID_GROUP_MAX = "maxvalue";

        /// <summary>
        /// Created on the first read of NeutralInstance and reused afterwards.
        /// </summary>
        private static GroupStatisticsReportCategory s_NeutralInstance = null;

        private GroupStatisticsReportCategory()
        {
            //
            // build single parameter container
            //
            ReportVariableParameterDescription singleColumnNumberParameterDescription = new ReportVariableParameterDescription(
                1, 1);

            singleColumnNumberParameterDescription.ParameterContainerType =
                typeof(GroupStatisticsParameters);
            singleColumnNumberParameterDescription.EditorControlType =
                typeof(GroupStatisticsParameterEditorControl);

            //
            // add variable descriptions
            //

            AddVariableDescription(new ReportVariableDescription(
                VARIABLE_ID_GROUP_SUM, Resources.VARIABLE_NAME_TABLE_GROUP_SUM,
                Resources.VARIABLE_HEADER_TABLE_GROUP_SUM, ReportValue.ValueType.Numeric,
                "\"\"", "0.0000", singleColumnNumberParameterDescription, 507));

            // Group count is registered with no parameters, which matches ComputeGroupCount
            // rejecting any argument.
            AddVariableDescription(new ReportVariableDescription(
                VARIABLE_ID_GROUP_COUNT, Resources.VARIABLE_NAME_TABLE_GROUP_COUNT,
                Resources.VARIABLE_HEADER_TABLE_GROUP_COUNT, ReportValue.ValueType.Numeric,
                "\"\"", "0", ReportVariableParameterDescription.NoParameters, 508));

            AddVariableDescription(new ReportVariableDescription(
                VARIABLE_ID_GROUP_AVERAGE, Resources.VARIABLE_NAME_TABLE_GROUP_AVERAGE,
                Resources.VARIABLE_HEADER_TABLE_GROUP_AVERAGE, ReportValue.ValueType.Numeric,
                "\"\"", "0.0000", singleColumnNumberParameterDescription, 509));

            AddVariableDescription(new ReportVariableDescription(
                VARIABLE_ID_GROUP_STANDARD_DEVIATION,
                Resources.VARIABLE_NAME_TABLE_GROUP_STANDARD_DEVIATION,
                Resources.VARIABLE_HEADER_TABLE_GROUP_STANDARD_DEVIATION, ReportValue.ValueType.Numeric,
                "\"\"", "0.0000", singleColumnNumberParameterDescription, 510));

            // The relative variants carry a "%" unit because their Compute methods scale the ratio
            // by 100.
            AddVariableDescription(new ReportVariableDescription(
                VARIABLE_ID_GROUP_RELATIVE_STANDARD_DEVIATION,
                Resources.VARIABLE_NAME_TABLE_GROUP_RELATIVE_STANDARD_DEVIATION,
                Resources.VARIABLE_HEADER_TABLE_GROUP_RELATIVE_STANDARD_DEVIATION, ReportValue.ValueType.Numeric,
                "\"%\"", "0.0000", singleColumnNumberParameterDescription, 511));

            AddVariableDescription(new ReportVariableDescription(
                VARIABLE_ID_GROUP_RANGE, Resources.VARIABLE_NAME_TABLE_GROUP_RANGE,
                Resources.VARIABLE_HEADER_TABLE_GROUP_RANGE, ReportValue.ValueType.Numeric,
                "\"\"", "0.0000", singleColumnNumberParameterDescription, 512));

            AddVariableDescription(new ReportVariableDescription(
                VARIABLE_ID_GROUP_RELATIVE_RANGE, Resources.VARIABLE_NAME_TABLE_GROUP_RELATIVE_RANGE,
                Resources.VARIABLE_HEADER_TABLE_GROUP_RELATIVE_RANGE, ReportValue.ValueType.Numeric,
                "\"%\"", "0.0000", singleColumnNumberParameterDescription, 513));

            AddVariableDescription(new ReportVariableDescription(
                VARIABLE_ID_GROUP_MIN, Resources.VARIABLE_NAME_TABLE_GROUP_MIN,
                Resources.VARIABLE_HEADER_TABLE_GROUP_MIN, ReportValue.ValueType.Numeric,
                "\"\"", "0.0000", singleColumnNumberParameterDescription, 514));

            AddVariableDescription(new ReportVariableDescription(
                VARIABLE_ID_GROUP_MAX, Resources.VARIABLE_NAME_TABLE_GROUP_MAX,
                Resources.VARIABLE_HEADER_TABLE_GROUP_MAX, ReportValue.ValueType.Numeric,
                "\"\"", "0.0000", singleColumnNumberParameterDescription, 515));
        }

        public static IReportObjectDescription NeutralInstance
        {
            get
            {
                if (s_NeutralInstance == null)
                {
                    s_NeutralInstance = new GroupStatisticsReportCategory();
                }

                return s_NeutralInstance;
            }
        }
    }

    /// <summary>
    /// Evaluates the group statistics variables against one source; GetValue turns every failure
    /// into an error ReportValue instead of throwing.
    /// </summary>
    internal class GroupStatisticsReportObject : IReportObject
    {
        private readonly IGroupStatisticsSource m_Source;

        /// <summary>
        /// A single shared empty-string value is returned whenever there is no result, for example
        /// when the source has no values.
        /// </summary>
        private static ReportValue s_NoResultValue = null;

        public GroupStatisticsReportObject(IGroupStatisticsSource source)
        {
            m_Source = source;
        }

        internal IGroupStatisticsSource Source
        {
            get { return m_Source; }
        }

        private static ReportValue NoResultValue
        {
            get
            {
                if (s_NoResultValue == null)
                    s_NoResultValue = new ReportValue(String.Empty);

                return s_NoResultValue;
            }
        }

        /// <summary>
        /// Resolves the one argument to the group's values. A numeric argument is a 1-based column
        /// number, and a string argument is a formula that the source evaluates per group. Any
        /// other argument type, or an argument count other than one, throws.
        /// </summary>
        private DoubleList GetAllGroupValues(IReportVariableArguments arguments)
        {
            if (arguments.Count != 1)
            {
                throw new FormulaEvaluationException(
                    Resources.ERR_WRONG_NUMBER_OF_ARGUMENTS);
            }

            ReportValue argument = arguments[0];

            if (argument.IsNumeric)
            {
                double realCN = argument.NumericValue;

                // parameter is stored internally as 0-based.
                int internalCN = (int)Math.Round(realCN) - 1;

                // The column is checked before the validation shortcut, so an out-of-range column
                // number is reported during validation as well.
                if (!Source.IsValidColumnIndex(internalCN))
                {
                    throw new FormulaEvaluationException(
                        String.Format(Resources.ERR_INVALID_ARGUMENT_VALUE_2, 1, realCN));
                }

                // During validation an empty list is returned; the callers then return 0.0 without
                // reading any data.
                if (FormulaValidationScope.IsValidating)
                {
                    return new DoubleList();
                }

                return m_Source.GetAllGroupValues(internalCN);
            }

            if (argument.IsString)
            {
                // While validating, the nested formula is parsed and evaluated once against the
                // source's report context only to surface errors, and its value is discarded.
                if (FormulaValidationScope.IsValidating)
                {
                    // parse the argument string
                    ReportFormula nestedFormula = new ReportFormula(argument.StringValue);

                    if (nestedFormula.ParseError != null)
                    {
                        throw new FormulaParameterException(Resources.ERR_PARSE_ERROR_IN_TABLE_GROUP_ARGUMENT);
                    }

                    // for error messages, we'll re-raise the first error found.

                    ReportValue nestedResult = nestedFormula.ComputeResult(Source.ReportContext);

                    if (nestedResult.IsError)
                    {
                        // Like the other exceptions here, this one is caught in GetValue and
                        // becomes the variable's error value.
                        throw nestedResult.ErrorValue;
                    }

                    return new DoubleList();
                }

                return m_Source.GetAllGroupValues(argument.StringValue);
            }

            throw new FormulaEvaluationException(
                String.Format(Resources.ERR_INVALID_ARGUMENT_TYPE_2, 1, argument.Type));
        }

        /// <summary>
        /// Returns null for null input, so callers can still tell that there is no result, and
        /// otherwise returns a new list without NaNs; for example {1, NaN, 3} gives {1, 3}. The
        /// input list is not changed.
        /// </summary>
        private static DoubleList RemoveNaNs(DoubleList value)
        {
            DoubleList result = null;

            if (value != null)
            {
                result = new DoubleList();

                double currentValue;

                foreach (double d in value)
                {
                    currentValue = d;

                    if (!Double.IsNaN(currentValue))
                    {
                        result.Add(currentValue);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Unlike ComputeGroupValue, this keeps the unfiltered list so it can tell an all-NaN group
        /// from an empty one. {NaN, NaN} yields an error value, while an empty list is passed on to
        /// ComputeSum.
        /// </summary>
        private ReportValue ComputeGroupSum(IReportVariableArguments arguments)
        {
            DoubleList allValues = GetAllGroupValues(arguments);

            // This check comes after GetAllGroupValues so that argument errors are still raised
            // during validation.
            if (FormulaValidationScope.IsValidating)
            {
                return new ReportValue(0.0);
            }

            if (allValues == null)
            {
                return NoResultValue;
            }

            DoubleList filteredValues = RemoveNaNs(allValues);

            // if all values were NaN, return an error value instead of a sum
            if (filteredValues.Count == 0 && allValues.Count != 0)
            {
                return new ReportValue(new Exception());
            }

            return new ReportValue(filteredValues.ComputeSum());
        }

        /// <summary>
        /// Takes no arguments. A missing source, or a null count from the source, gives the empty
        /// no-result value rather than zero.
        /// </summary>
        private ReportValue ComputeGroupCount(IReportVariableArguments arguments)
        {
            if (arguments.Count != 0)
            {
                throw new FormulaEvaluationException(
                    Resources.ERR_WRONG_NUMBER_OF_ARGUMENTS);
            }

            if (FormulaValidationScope.IsValidating)
            {
                return new ReportValue(0.0);
            }

            int? count = null;

            if (m_Source != null)
            {
                count = m_Source.GetGroupCount();
            }

            if (!count.HasValue)
            {
                return NoResultValue;
            }

            return new ReportValue((double)count.Value);
        }

        /// <summary>
        /// Each statistic below is ComputeGroupValue with its own aggregation; the relative ones
        /// are converted to percent, so a ratio of 0.05 becomes 5.
        /// </summary>
        private ReportValue ComputeGroupAverage(IReportVariableArguments arguments)
        {
            return ComputeGroupValue(arguments, (list) => list.ComputeAverage());
        }

        private ReportValue ComputeGroupStandardDeviation(IReportVariableArguments arguments)
        {
            return ComputeGroupValue(arguments, (list) => list.ComputeStandardDeviation());
        }

        private ReportValue ComputeGroupRelativeStandardDeviation(IReportVariableArguments arguments)
        {
            return ComputeGroupValue(arguments, (list) => 100.0 * list.ComputeRelativeStandardDeviation());
        }

        private ReportValue ComputeGroupRange(IReportVariableArguments arguments)
        {
            return ComputeGroupValue(arguments, (list) => list.ComputeRange());
        }

        private ReportValue ComputeGroupRelativeRange(IReportVariableArguments arguments)
        {
            return ComputeGroupValue(arguments, (list) => 100.0 * list.ComputeRelativeRange());
        }

        private ReportValue ComputeGroupMin(IReportVariableArguments arguments)
        {
            return ComputeGroupValue(arguments, (list) => list.ComputeMinimum());
        }

        private ReportValue ComputeGroupMax(IReportVariableArguments arguments)
        {
            return ComputeGroupValue(arguments, (list) => list.ComputeMaximum());
        }

        /// <summary>
        /// Shared path for the NaN-filtered statistics. An all-NaN group reaches the aggregation as
        /// an empty list rather than as an error, and the result then depends on DoubleList. A null
        /// list gives the no-result value.
        /// </summary>
        private ReportValue ComputeGroupValue(IReportVariableArguments arguments,
            Func<DoubleList, double> aggregationFunction)
        {
            DoubleList values = RemoveNaNs(GetAllGroupValues(arguments));

            if (FormulaValidationScope.IsValidating)
            {
                return new ReportValue(0.0);
            }

            if (values == null)
            {
                return NoResultValue;
            }

            return new ReportValue(aggregationFunction(values));
        }

        public IReportObjectDescription Description
        {
            get
            {
                return GroupStatisticsReportCategory.NeutralInstance;
            }
        }

        /// <summary>
        /// No default exists, so an error value is always returned.
        /// </summary>
        public ReportValue GetDefaultValue()
        {
            return new ReportValue(new FormulaEvaluationException(
                Resources.ERR_NO_DEFAULT_VALUE));
        }

        /// <summary>
        /// Checks happen in this order: a missing source returns an error value. When not
        /// validating and the source is preparing a render pass, the current column is marked on
        /// the source and the empty value is returned without computing anything. Only after that
        /// is the identifier dispatched.
        /// </summary>
        public ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            if (m_Source == null)
            {
                return new ReportValue(
                    new FormulaEvaluationException());
            }

            if (!FormulaValidationScope.IsValidating && Source.IsPreparingRenderPass)
            {
                Source.MarkCurrentColumnAsUsingTableVariables();

                return NoResultValue;
            }

            ReportValue result;

            try
            {
                // Lowercasing makes the lookup case-insensitive against the lowercase identifier
                // constants.
                identifier = identifier.ToLower();

                switch (identifier)
                {
                    case (GroupStatisticsReportCategory.VARIABLE_ID_GROUP_SUM):
                    {
                        result = ComputeGroupSum(arguments);
                        break;
                    }
                    case (GroupStatisticsReportCategory.VARIABLE_ID_GROUP_COUNT):
                    {
                        result = ComputeGroupCount(arguments);
                        break;
                    }
                    case (GroupStatisticsReportCategory.VARIABLE_ID_GROUP_AVERAGE):
                    {
                        result = ComputeGroupAverage(arguments);
                        break;
                    }
                    case(GroupStatisticsReportCategory.VARIABLE_ID_GROUP_STANDARD_DEVIATION):
                    {
                        result = ComputeGroupStandardDeviation(arguments);
                        break;
                    }
                    case (GroupStatisticsReportCategory.VARIABLE_ID_GROUP_RELATIVE_STANDARD_DEVIATION):
                    {
                        result = ComputeGroupRelativeStandardDeviation(arguments);
                        break;
                    }
                    case (GroupStatisticsReportCategory.VARIABLE_ID_GROUP_RANGE):
                    {
                        result = ComputeGroupRange(arguments);
                        break;
                    }
                    case (GroupStatisticsReportCategory.VARIABLE_ID_GROUP_RELATIVE_RANGE):
                    {
                        result = ComputeGroupRelativeRange(arguments);
                        break;
                    }
                    case (GroupStatisticsReportCategory.VARIABLE_ID_GROUP_MIN):
                    {
                        result = ComputeGroupMin(arguments);
                        break;
                    }
                    case (GroupStatisticsReportCategory.VARIABLE_ID_GROUP_MAX):
                    {
                        result = ComputeGroupMax(arguments);
                        break;
                    }
                    default:
                    {
                        throw new UnknownReportVariableException(identifier);
                    }
                }
            }
            catch (Exception ex)
            {
                // Argument errors, errors from nested formulas and unknown identifiers all end up
                // here as an error value.
                result = new ReportValue(ex);
            }

            return result;
        }
    }
}
