/*
 * Builds a predicate in which a constant is compared against two further values with a
 * caller-supplied operator, in the shape "constant OPERATOR first AND second", with all three
 * operands passed as command parameters. GetExpressionText emits numbered placeholders starting at
 * ParameterOffset, and GetCommandParameters yields the three values in the same order, all bound
 * with one shared type.
 */
using Mivotor.Chromeleon.Data.Server;
using System;
using System.Collections.Generic;
using System.Data;

namespace Mivotor.Chromeleon.Data.Common
{
    internal class ConstantOperatorBetweenExpression : QueryExpression
    {
        public ConstantOperatorBetweenExpression(ConnectionMetadata metadata, object constantValue, object firstValue, object secondValue, string queryOperator, int parameterOffset)
            :base(metadata, parameterOffset)
        {
            // The operator is concatenated straight into the expression text, so it must be
            // present.
            if (queryOperator == null)
            {
                throw new ArgumentNullException("queryOperator");
            }

            ConstantValue = constantValue;
            FirstValue = firstValue;
            SecondValue = secondValue;
            QueryOperator = queryOperator;
        }

        public override string GetExpressionText()
        {
            // Doubled braces become literal braces, so with ParameterOffset 4 and operator
            // "BETWEEN" the result is "{4} BETWEEN {5} AND {6}".
            return string.Format(
                "{{{0}}} "+ QueryOperator + " {{{1}}} AND {{{2}}}", 
                ParameterOffset, ParameterOffset + 1 ,ParameterOffset + 2);
        }

        public override IEnumerable<CommandParameter> GetCommandParameters()
        {
            // The type of the first non-null operand, in the order constant, first, second, is
            // used for all three parameters, and string is used when every operand is null.
            Type type = null;
            if (ConstantValue != null)
            {
                type = ConstantValue.GetType();
            }
            else if (FirstValue != null)
            {
                type = FirstValue.GetType();
            }
            else if (SecondValue != null)
            {
                type = SecondValue.GetType();
            }
            else
            {
                type = typeof(string);
            }

            CommandTypeConverters converter = this.Metadata.CommandTypeConverters;

            // The order and offsets here must match the three placeholders produced by
            // GetExpressionText.
            yield return new CommandParameter(converter, QueryExpression.FormatParameterName(ParameterOffset), ConstantValue, type);
            yield return new CommandParameter(converter, QueryExpression.FormatParameterName(ParameterOffset + 1), FirstValue, type);
            yield return new CommandParameter(converter, QueryExpression.FormatParameterName(ParameterOffset + 2), SecondValue, type);
        }

        public override IEnumerable<System.Data.DataColumn> Columns
        {
            get
            {
                // All operands are parameters, so no table column is referenced.
                yield break;
            }
        }

        public override int ParameterCount
        {
            get { return 3; }
        }

        private object ConstantValue
        {
            get;
            set;
        }

        private object FirstValue
        {
            get;
            set;
        }

        private object SecondValue
        {
            get;
            set;
        }

        private string QueryOperator
        {
            get;
            set;
        }

    }
}
