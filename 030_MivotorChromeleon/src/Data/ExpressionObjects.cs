/*
 * Builds SQL filter fragments that compare a constant parameter using an operator, an empty test,
 * a value list or a second value. Each expression gets a starting parameter offset and writes
 * numbered placeholders such as {3} counted up from it. ParameterCount reports how many numbers it
 * used, so the caller can give the next expression its offset. GetCommandParameters yields
 * parameters named by FormatParameterName for the same numbers in the same order, so the text and
 * the parameter list must stay in step. A parameter's type comes from the first non-null value,
 * falling back to string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data
{
    using global::Mivotor.Chromeleon.Common.InjectionQuery;

    /// <summary>
    /// Tests one parameter for emptiness. Only ComparisonOperator.Empty produces the empty form;
    /// every other operator value produces the not-empty form.
    /// </summary>
    internal class ConstantOperatorEmptyExpression : QueryExpression
    {
        public ConstantOperatorEmptyExpression(ConnectionMetadata metadata, object constantValue, ComparisonOperator queryOperator, int parameterOffset)
            : base(metadata, parameterOffset)
        {
            ConstantValue = constantValue;
            QueryOperator = queryOperator;
        }

        public override string GetExpressionText()
        {
            if (QueryOperator == ComparisonOperator.Empty)
            {
                // When the database treats empty strings as null, a null test alone covers both
                // cases; otherwise null and '' are tested separately. With offset 3 this returns
                // "({3} IS NULL OR {3} = '')", because the tripled braces escape to literal braces
                // around the number.
                if (Metadata.DatabaseAttributes.HandlesEmptyStringAsNull)
                    return string.Format("({{{0}}} IS NULL)", ParameterOffset);
                return string.Format("({{{0}}} IS NULL OR {{{0}}} = '')", ParameterOffset);
            }
            else
            {
                if (Metadata.DatabaseAttributes.HandlesEmptyStringAsNull)
                    return string.Format("({{{0}}} IS NOT NULL)", ParameterOffset);
                return string.Format("({{{0}}} IS NOT NULL AND {{{0}}} <> '')", ParameterOffset);
            }
        }

        public override IEnumerable<DataColumn> Columns
        {
            get { yield break; }
        }
        public override IEnumerable<CommandParameter> GetCommandParameters()
        {
            Type parameterType;
            // A null constant has no runtime type, so the parameter is typed as string.
            if (ConstantValue != null)
                parameterType = ConstantValue.GetType();
            else
                parameterType = typeof(string);

            yield return new CommandParameter(Metadata.CommandTypeConverters, FormatParameterName(ParameterOffset), ConstantValue, parameterType);
        }

        public override int ParameterCount
        {
            get { return 1; }
        }

        private ComparisonOperator QueryOperator { get; set; }
        private object ConstantValue { get; set; }
    }

    /// <summary>
    /// Places one placeholder and appends the operator text verbatim, with no second operand.
    /// </summary>
    internal class ConstantOperatorExpression : QueryExpression
    {
        public ConstantOperatorExpression(ConnectionMetadata metadata, object constantValue, string queryOperator, int parameterOffset)
            : base(metadata, parameterOffset)
        {
            if (queryOperator == null)
                throw new ArgumentNullException("queryOperator");
            ConstantValue = constantValue;
            QueryOperator = queryOperator;
        }

        public override string GetExpressionText()
        {
            // The operator is concatenated into the format string before formatting. Offset 2 with
            // operator "IS NULL" gives "{2} IS NULL".
            return string.Format("{{{0}}} " + QueryOperator, ParameterOffset);
        }

        public override IEnumerable<DataColumn> Columns
        {
            get { yield break; }
        }
        public override IEnumerable<CommandParameter> GetCommandParameters()
        {
            Type parameterType;
            if (ConstantValue != null)
                parameterType = ConstantValue.GetType();
            else
                parameterType = typeof(string);

            yield return new CommandParameter(Metadata.CommandTypeConverters, FormatParameterName(ParameterOffset), ConstantValue, parameterType);
        }

        public override int ParameterCount
        {
            get { return 1; }
        }

        private string QueryOperator { get; set; }
        private object ConstantValue { get; set; }
    }

}

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>
    /// The constant takes the first placeholder and each item of Values takes the next one. Offset
    /// 4, operator "IN" and three values produce "{4} IN ({5}, {6}, {7})". With no values the list
    /// is "()", and only the constant parameter is produced.
    /// </summary>
    internal class ConstantOperatorInExpression : QueryExpression
    {
        public ConstantOperatorInExpression(ConnectionMetadata metadata, object constantValue, IEnumerable<object> values, string queryOperator, int parameterOffset)
            : base(metadata, parameterOffset)
        {
            if (queryOperator == null)
                throw new ArgumentNullException("queryOperator");
            if (values == null)
                throw new ArgumentNullException("values");
            QueryOperator = queryOperator;
            ConstantValue = constantValue;
            Values = values;
        }

        public override string GetExpressionText()
        {
            var valuesText = new StringBuilder();
            valuesText.AppendFormat("(");
            // Values is enumerated again here, in ParameterNames and in GetCommandParameters, so
            // it must yield the same items each time or the placeholders and parameters will not
            // line up.
            int valueCount = Values.Count();
            for (int i = 0; i < valueCount; i++)
            {
                if (i > 0)
                    valuesText.Append(", ");
                valuesText.AppendFormat("{{{0}}}", i + ParameterOffset + 1);
            }
            valuesText.AppendFormat(")");

            return string.Format("{{{0}}} " + QueryOperator + " {1}", ParameterOffset, valuesText);
        }

        public override IEnumerable<CommandParameter> GetCommandParameters()
        {
            // The constant's type is used first, then the type of the first non-null value. Every
            // parameter of this expression, including null values, shares that one type.
            Type parameterType = null;
            if (ConstantValue != null)
                parameterType = ConstantValue.GetType();
            else
            {
                foreach (var value in Values)
                {
                    if (value != null)
                    {
                        parameterType = value.GetType();
                        break;
                    }
                }
            }
            if (parameterType == null)
                parameterType = typeof(string);

            // ParameterNames yields the offset name first and then one name per value. Advancing
            // it before each yield pairs the first name with the constant and each later name with
            // the matching value.
            using (var parameterNameIterator = ParameterNames.GetEnumerator())
            {
                parameterNameIterator.MoveNext();
                yield return new CommandParameter(Metadata.CommandTypeConverters, parameterNameIterator.Current, ConstantValue, parameterType);

                foreach (var it in Values)
                {
                    parameterNameIterator.MoveNext();
                    yield return new CommandParameter(Metadata.CommandTypeConverters, parameterNameIterator.Current, it, parameterType);
                }
            }
        }

        public override IEnumerable<DataColumn> Columns
        {
            get { yield break; }
        }

        public override int ParameterCount
        {
            // Equals one plus the number of values, matching the placeholders written by
            // GetExpressionText.
            get { return ParameterNames.Count(); }
        }

        private string QueryOperator { get; set; }
        private object ConstantValue { get; set; }
        private IEnumerable<object> Values { get; set; }
        /// <summary>
        /// Names are rebuilt from the offset on each enumeration rather than stored.
        /// </summary>
        private IEnumerable<string> ParameterNames
        {
            get
            {
                yield return FormatParameterName(ParameterOffset);
                int valueCount = Values.Count();
                for (int i = 0; i < valueCount; i++)
                    yield return FormatParameterName(ParameterOffset + i + 1);
            }
        }
    }

    /// <summary>
    /// Compares the constant with a single second value through two consecutive placeholders.
    /// Offset 0 with operator "=" gives "{0} = {1}".
    /// </summary>
    internal class ConstantOperatorValueExpression : QueryExpression
    {
        public ConstantOperatorValueExpression(ConnectionMetadata metadata, object constantValue, object value, string queryOperator, int parameterOffset)
            : base(metadata, parameterOffset)
        {
            if (queryOperator == null)
                throw new ArgumentNullException("queryOperator");
            Value = value;
            ConstantValue = constantValue;
            QueryOperator = queryOperator;
        }

        public override string GetExpressionText()
        {
            return string.Format("{{{0}}} " + QueryOperator + " {{{1}}}", ParameterOffset, ParameterOffset + 1);
        }

        public override IEnumerable<CommandParameter> GetCommandParameters()
        {
            // Both parameters get the same type, taken from the constant if it is non-null, else
            // from the value, else string.
            Type parameterType;
            if (ConstantValue != null)
                parameterType = ConstantValue.GetType();
            else if (Value != null)
                parameterType = Value.GetType();
            else
                parameterType = typeof(string);

            // The constant is yielded before the value, so it matches the first placeholder.
            yield return new CommandParameter(Metadata.CommandTypeConverters, FormatParameterName(ParameterOffset), ConstantValue, parameterType);
            yield return new CommandParameter(Metadata.CommandTypeConverters, FormatParameterName(ParameterOffset + 1), Value, parameterType);
        }

        public override IEnumerable<DataColumn> Columns
        {
            get { yield break; }
        }

        /// <summary>
        /// Always two, because the text uses exactly the offset and offset + 1.
        /// </summary>
        public override int ParameterCount
        {
            get { return 2; }
        }

        private object ConstantValue { get; set; }
        private object Value { get; set; }
        private string QueryOperator { get; set; }
    }
}
