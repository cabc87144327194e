/*
 * Builds the SQL text and the ordered command parameters for a two-value range test on one column,
 * such as a BETWEEN condition. The text holds two numbered placeholders taken from ParameterOffset
 * and ParameterOffset + 1. GetCommandParameters yields the matching parameters in the same order,
 * so an expression placed after this one should start at NextParameterOffset, which is this offset
 * plus 2.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// This class handles query expressions of the type: [column] [operator] [value 1] AND [value 2].
    /// Because the BETWEEN operator only deals with inclusive ranges, the given start and end values
    /// need to be inclusive, if that is the desired result.
    /// </summary>
    internal class ColumnOperatorBetweenExpression : QueryExpression
    {
        #region Public methods

        public ColumnOperatorBetweenExpression(ConnectionMetadata metadata, DataColumn column, object firstValue, object secondValue, string queryOperator, int parameterOffset)
            : this(metadata, string.Empty, column, firstValue, secondValue, queryOperator, parameterOffset)
        { }

        public ColumnOperatorBetweenExpression(ConnectionMetadata metadata, string tableAlias, DataColumn column, object firstValue, object secondValue, string queryOperator, int parameterOffset)
            : base(metadata, parameterOffset)
        {
            if (tableAlias == null)
            {
                throw new ArgumentNullException("tableAlias");
            }
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }
            if (queryOperator == null)
            {
                throw new ArgumentNullException("queryOperator");
            }

            TableAlias = tableAlias;
            Column = column;
            FirstValue = firstValue;
            SecondValue = secondValue;
            QueryOperator = queryOperator;
        }

        public override string GetExpressionText()
        {
            // If the qualified name is T.C, the operator is BETWEEN and the offset is 3, the
            // result is "T.C BETWEEN {3} AND {4}"; the tripled braces emit literal braces around
            // each number.
            return string.Format("{0} " + QueryOperator + " {{{1}}} AND {{{2}}}", GetQualifiedColumnName(TableAlias, Column), ParameterOffset, ParameterOffset + 1);
        }

        /// <summary>
        /// Runs lazily as an iterator, so Metadata is read only when enumerated; both values go out
        /// with Column.DataType, and their order must match the placeholders in the text.
        /// </summary>
        public override IEnumerable<CommandParameter> GetCommandParameters()
        {
            var commandTypeConverters = Metadata.CommandTypeConverters;

            yield return new CommandParameter(commandTypeConverters, FirstParameterName, FirstValue, Column.DataType);
            yield return new CommandParameter(commandTypeConverters, SecondParameterName, SecondValue, Column.DataType);
        }

        #endregion

        #region Public properties

        public string TableAlias { get; private set; }

        public DataColumn Column { get; private set; }

        /// <summary>
        /// Unlike the other properties, the two values can be reassigned after construction; the
        /// text is unaffected, since it refers only to placeholders.
        /// </summary>
        public object FirstValue { get; set; }

        public object SecondValue { get; set; }

        public string QueryOperator { get; private set; }

        public string FirstParameterName
        {
            get { return FormatParameterName(ParameterOffset); }
        }

        public string SecondParameterName
        {
            get { return FormatParameterName(ParameterOffset + 1); }
        }

        public override IEnumerable<DataColumn> Columns
        {
            get { yield return Column; }
        }

        public override int ParameterCount
        {
            get { return 2; }
        }

        #endregion
    }
}
