using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Represents an expression that compares a <c>DataColumn</c> value with <c>DBNull.Value</c>.
    /// </summary>
    internal class ColumnOperatorEmptyExpression : QueryExpression
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnOperatorEmptyExpression"/> class.
        /// </summary>
        public ColumnOperatorEmptyExpression(ISqlSyntaxHelper syntaxHelper, string tableAlias, DataColumn column, bool empty, int parameterOffset,
            bool handleEmptyStringsAsNull)
            : base(syntaxHelper, parameterOffset)
        {
            TableAlias = tableAlias;
            Column = column;
            Empty = empty;
            HandleEmptyStringsAsNull = handleEmptyStringsAsNull;
        }

        /// <summary>
        /// Gets the SQL expression text.
        /// </summary>
        public override string GetExpressionText()
        {
            if (Empty)
            {
                if (HandleEmptyStringsAsNull)
                {
                    // With empty strings stored as NULL, a NULL test alone finds every empty
                    // value.
                    return string.Format("({0} IS NULL)", GetQualifiedColumnName(TableAlias, Column));
                }

                // Otherwise an empty value is either NULL or '', so both cases are tested; {0} is
                // the qualified column name used twice.
                return string.Format("({0} IS NULL OR {0} = '')", GetQualifiedColumnName(TableAlias, Column));
            }

            // The non-empty branches negate the matching empty tests, so the two results split the
            // rows between them.
            if (HandleEmptyStringsAsNull)
            {
                return string.Format("({0} IS NOT NULL)", GetQualifiedColumnName(TableAlias, Column));
            }

            // A row with an empty string must be excluded as well as a NULL row; the parentheses
            // keep the AND grouped inside larger conditions.
            return string.Format("({0} IS NOT NULL AND {0} <> '')", GetQualifiedColumnName(TableAlias, Column));
        }

        /// <summary>
        /// Gets an enumeration of data columns that are accessed within this expression.
        /// </summary>
        public override IEnumerable<DataColumn> Columns
        {
            get { yield return Column; }
        }

        /// <summary>
        /// Gets an enumeration of SQL command parameters that are used within this expression.
        /// </summary>
        public override IEnumerable<CommandParameter> GetCommandParameters()
        {
            // Only literals and the column name go into the text, so the expression binds no
            // parameters; this agrees with ParameterCount being 0.
            yield break;
        }

        /// <summary>
        /// Gets the number of parameters contained in this expression.
        /// </summary>
        public override int ParameterCount { get { return 0; } }

        /// <summary>
        /// Gets the column.
        /// </summary>
        /// <value>The column.</value>
        public DataColumn Column { get; private set; }

        public string TableAlias { get; private set; }

        private bool Empty { get; set; }

        private bool HandleEmptyStringsAsNull { get; set; }
    }
}
