/*
 * Builds the SQL text and the single command parameter for comparing one column against one value
 * with a caller-supplied operator, such as =. The placeholder number and the parameter name both
 * come from ParameterOffset. Because ParameterCount is 1, NextParameterOffset is this offset plus
 * 1 for the next expression.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// This class handles query expressions of the type: [column] [operator] [value]
    /// </summary>
    internal class ColumnOperatorValueExpression : QueryExpression
    {
        #region Public methods

        /// <summary>
        /// Uses an empty table alias, which is passed unchanged to the qualified-name helper.
        /// </summary>
        public ColumnOperatorValueExpression(ConnectionMetadata metadata, DataColumn column, object value, string queryOperator, int parameterOffset)
            : this(metadata, string.Empty, column, value, queryOperator, parameterOffset)
        { }

        public ColumnOperatorValueExpression(ConnectionMetadata metadata, string tableAlias, DataColumn column, object value, string queryOperator, int parameterOffset)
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
            Value = value;
            QueryOperator = queryOperator;
        }

        public override string GetExpressionText()
        {
            // If the qualified name is T.C, the operator is > and the offset is 0, this gives "T.C
            // > {0}", and the parameter is named P0.
            return string.Format("{0} " + QueryOperator + " {{{1}}}", GetQualifiedColumnName(TableAlias, Column), ParameterOffset);
        }

        public override IEnumerable<CommandParameter> GetCommandParameters()
        {
            // The value may be null, since the constructor does not check it; it is passed along
            // with Column.DataType and the connection's type converters.
            yield return new CommandParameter(Metadata.CommandTypeConverters, ParameterName, Value, Column.DataType);
        }

        #endregion

        #region Public properties

        public string TableAlias { get; private set; }

        public DataColumn Column { get; private set; }

        public object Value { get; private set; }

        public string QueryOperator { get; private set; }

        public string ParameterName
        {
            get { return FormatParameterName(ParameterOffset); }
        }

        public override IEnumerable<DataColumn> Columns
        {
            get { yield return Column; }
        }

        public override int ParameterCount
        {
            get { return 1; }
        }

        #endregion
    }
}
