/*
 * Builds SQL text for SELECT, INSERT, UPDATE, DELETE and batched commands from ADO.NET DataColumn
 * and DataTable metadata, using numbered placeholders such as {3} paired with CommandParameter
 * lists. The public overloads convert their inputs into QueryExpression filters and
 * SelectExpression results, then pass them to one core builder per statement kind. Each builder
 * numbers placeholders from a given offset. The multi-table methods carry that offset from table
 * to table, so their commands can be merged by CreateBatchCommand without clashing indexes. SELECT
 * joins come from foreign key constraints between the referenced tables, and the only shared state
 * is the syntax helper and attributes given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Common.Utilities;
using log4net;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Holds no state besides the syntax helper and database attributes set at construction, and
    /// every method returns a new DatabaseCommand or list of them.
    /// </summary>
    internal class CommandCreation
    {
        /// <summary>
        /// Turns each column/value pair into an equality filter, with placeholders numbered from
        /// zero. The lazy filter sequence is materialized once by the core overload, so placeholder
        /// numbers and parameters stay in step.
        /// </summary>
        public DatabaseCommand CreateSelectCommand(IEnumerable<KeyValuePair<DataColumn, object>> parameters, IEnumerable<DataColumn> resultColumns, IEnumerable<OrderColumn> orderColumns = null)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            var expressions = GetExpressionsFromColumns(parameters);
            return CreateSelectCommand(expressions, resultColumns, orderColumns);
        }

        /// <summary>
        /// Result items are already SelectExpressions, so this routes to the overload that takes a
        /// hint and leaves the hint unset.
        /// </summary>
        public DatabaseCommand CreateSelectCommand(IEnumerable<KeyValuePair<DataColumn, object>> parameters, IEnumerable<SelectExpression> resultExpressions, IEnumerable<OrderColumn> orderColumns = null)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            var expressions = GetExpressionsFromColumns(parameters);
            return CreateSelectCommand(expressions, resultExpressions, orderColumns);
        }

        /// <summary>
        /// Wraps each plain result column in a SelectExpression and passes the filters and ordering
        /// through unchanged.
        /// </summary>
        public DatabaseCommand CreateSelectCommand(IEnumerable<QueryExpression> expressions, IEnumerable<DataColumn> resultColumns, IEnumerable<OrderColumn> orderColumns = null)
        {
            if (resultColumns == null)
            {
                throw new ArgumentNullException("resultColumns");
            }

            var resultExpressions = resultColumns.Select(column => new SelectExpression(column));
            return CreateSelectCommand(expressions, resultExpressions, orderColumns);
        }

        /// <summary>
        /// Variant for result columns that carry a join type. Tables used only by filters or
        /// ordering get the join type of the one-argument JoinedTableColumn constructor, and
        /// GetTablesFromColumns throws if a table ends up with two different join types.
        /// </summary>
        public DatabaseCommand CreateSelectCommand(IEnumerable<QueryExpression> expressions, IEnumerable<JoinedTableColumn> resultColumns, IEnumerable<OrderColumn> orderColumns = null)
        {
            if (expressions == null)
            {
                throw new ArgumentNullException("expressions");
            }

            if (resultColumns == null)
            {
                throw new ArgumentNullException("resultColumns");
            }

            // A missing order list is treated as empty.
            var orderList = orderColumns == null ? new List<OrderColumn>() : orderColumns.ToList();

            var expressionList = expressions.ToList();

            var columnList = resultColumns.ToList();

            // do NOT create resultExpressions using GetResultExpressions
            // instead make sure we preserve join type
            var allColumns = expressionList.SelectMany(expr => expr.Columns.Select(col => new JoinedTableColumn(col))).ToList();
            allColumns.AddRange(columnList);
            allColumns.AddRange(orderList.Where(column => column.Column != null).Select(column => new JoinedTableColumn(column.Column)));

            // Only the column of each JoinedTableColumn reaches the select list; its join type
            // matters only for the FROM clause built from allColumns.
            var resultExpressions = columnList.Select(col => new SelectExpression(col.Column)).ToList();

            return CreateSelectCommand(allColumns, expressionList, resultExpressions, orderList, null);
        }

        /// <summary>
        /// Collects every table referenced by filters, select expressions and order columns so the
        /// FROM clause covers all of them. Order entries with a null Column add no table but are
        /// still passed on for the ORDER BY text.
        /// </summary>
        public DatabaseCommand CreateSelectCommand(IEnumerable<QueryExpression> expressions, IEnumerable<SelectExpression> resultExpressions, IEnumerable<OrderColumn> orderColumns, string hint = null)
        {
            if (expressions == null)
            {
                throw new ArgumentNullException("expressions");
            }

            if (resultExpressions == null)
            {
                throw new ArgumentNullException("resultExpressions");
            }

            var orderList = orderColumns == null ? new List<OrderColumn>() : orderColumns.ToList();

            var expressionList = expressions.ToList();

            var columnList = resultExpressions.ToList();

            var allColumns = expressionList.SelectMany(expr => expr.Columns.Select(col => new JoinedTableColumn(col))).ToList();
            allColumns.AddRange(columnList.SelectMany(res => res.Columns.Select(col => new JoinedTableColumn(col))));
            allColumns.AddRange(orderList.Where(column => column.Column != null).Select(column => new JoinedTableColumn(column.Column)));

            return CreateSelectCommand(allColumns, expressionList, columnList, orderList, hint);
        }

        /// <summary>
        /// Builds a single-table INSERT. Each pair adds a quoted column name, a placeholder
        /// numbered from parameterOffset and a parameter typed by the column's DataType, so the
        /// k-th placeholder matches the k-th parameter. Example: offset 3 with two pairs gives
        /// VALUES ({3}, {4}) and two parameters.
        /// </summary>
        public DatabaseCommand CreateInsertCommand(IEnumerable<KeyValuePair<DataColumn, object>> columnValues, int parameterOffset)
        {
            if (columnValues == null)
            {
                throw new ArgumentNullException("columnValues");
            }

            // A negative start index is rejected before any text is built.
            if (parameterOffset < 0)
            {
                throw new ArgumentException();
            }

            string cols = string.Empty;
            string parms = string.Empty;
            DataTable table = null;
            var parameters = new List<CommandParameter>();

            foreach (var pair in columnValues)
            {
                var column = pair.Key;
                var value = pair.Value;

                // The first column fixes the target table, and a column from any other DataTable
                // throws, because one INSERT can fill only one table.
                if (table == null)
                {
                    table = column.Table;
                }
                else if (table != column.Table)
                {
                    throw new ArgumentException();
                }

                if (cols != string.Empty)
                {
                    cols += ", ";
                    parms += ", ";
                }

                cols += SyntaxHelper.GetQuotedColumnName(column);
                // The doubled braces are format escapes, so offset 3 yields the literal text {3}.
                parms += string.Format(CultureInfo.InvariantCulture, "{{{0}}}", parameterOffset);

                parameters.Add(new CommandParameter(value, column.DataType));

                parameterOffset++;
            }

            // With no pairs the loop never ran, and an empty command is returned instead of an
            // INSERT with empty lists.
            if (table == null)
            {
                // no backing table provided, can't do anything
                return new DatabaseCommand();
            }


            var command = String.Format("INSERT INTO {0} ({1}) VALUES ({2})", SyntaxHelper.GetQualifiedTableName(table), cols, parms);
            return new DatabaseCommand(command, parameters);
        }

        /// <summary>
        /// Splits pairs by DataTable and emits one INSERT per table in the order TableSorter gives,
        /// continuing the placeholder numbering across tables. Example: offset 0, table A with two
        /// values and table B with one, sorted A first: A uses {0} and {1}, and B uses {2}.
        /// </summary>
        public IList<DatabaseCommand> CreateInsertCommands(IEnumerable<KeyValuePair<DataColumn, object>> columns, int parameterOffset)
        {
            if (columns == null)
            {
                throw new ArgumentNullException("columns");
            }

            if (parameterOffset < 0)
            {
                throw new ArgumentException();
            }

            var columnList = columns.ToList();

            var orderedTables = columnList.Select(column => column.Key.Table).Distinct();
            orderedTables = TableSorter.SortTables(orderedTables);

            var commands = new List<DatabaseCommand>();
            foreach (var table in orderedTables)
            {
                // Pairs keep their input order within a table.
                var subset = columnList.Where(col => col.Key.Table == table).ToArray();
                commands.Add(CreateInsertCommand(subset, parameterOffset));
                parameterOffset += subset.Length;
            }

            return commands;
        }

        /// <summary>
        /// Numbers the SET placeholders first and the WHERE equality filters after them. Example:
        /// offset 3 with two values gives SET placeholders {3} and {4}, and the filters start
        /// numbering at 5.
        /// </summary>
        public DatabaseCommand CreateUpdateCommand(IEnumerable<KeyValuePair<DataColumn, object>> valueColumns, IEnumerable<KeyValuePair<DataColumn, object>> whereColumns, int parameterOffset)
        {
            if (valueColumns == null)
            {
                throw new ArgumentNullException("valueColumns");
            }

            if (whereColumns == null)
            {
                throw new ArgumentNullException("whereColumns");
            }

            var valueList = valueColumns.ToArray();
            var expressions = GetExpressionsFromColumns(whereColumns, parameterOffset + valueList.Length);

            return CreateUpdateCommand(valueList, expressions, parameterOffset);
        }

        /// <summary>
        /// Core single-table UPDATE. SET assignments are numbered from parameterOffset, while the
        /// filters keep the offsets they already carry, so the caller must number them after the
        /// assignments for parameters to line up with placeholders.
        /// </summary>
        public DatabaseCommand CreateUpdateCommand(IEnumerable<KeyValuePair<DataColumn, object>> columnValues, IEnumerable<QueryExpression> expressions, int parameterOffset)
        {
            if (columnValues == null)
            {
                throw new ArgumentNullException("columnValues");
            }

            if (expressions == null)
            {
                throw new ArgumentNullException("expressions");
            }

            DataTable table = null;
            string values = string.Empty;
            string where = string.Empty;
            var parameters = new List<CommandParameter>();

            foreach (var pair in columnValues)
            {
                var column = pair.Key;
                var value = pair.Value;

                // All assigned columns must share one DataTable, which becomes the UPDATE target.
                if (table == null)
                {
                    table = column.Table;
                }
                else if (table != column.Table)
                {
                    throw new ArgumentException();
                }

                if (values != string.Empty)
                {
                    values += ", ";
                }

                values += string.Format("{0} = {{{1}}}", SyntaxHelper.GetQuotedColumnName(column), parameterOffset);

                parameters.Add(new CommandParameter(value, column.DataType));

                parameterOffset++;
            }

            // With no assignments there is no target table, so the filters are never checked and
            // an empty command is returned.
            if (table == null)
            {
                // no backing table provided, can't do anything
                return new DatabaseCommand();
            }

            // Every column a filter uses must belong to the target table, since the UPDATE has no
            // FROM or join.
            foreach (var expr in expressions)
            {
                foreach (var column in expr.Columns)
                {
                    if (column.Table != table)
                    {
                        throw new ArgumentException();
                    }
                }

                if (where != string.Empty)
                {
                    where += " AND ";
                }

                where += "(" + expr.GetExpressionText() + ")";

                // Filter parameters follow the SET parameters, matching the order of their
                // placeholders in the text.
                parameters.AddRange(expr.GetCommandParameters());
            }

            // Without filters the statement has no WHERE and applies to every row of the table.
            if (where != string.Empty)
            {
                where = " WHERE " + where;
            }

            var command = String.Format("UPDATE {0} SET {1}{2}", SyntaxHelper.GetQualifiedTableName(table), values, where);
            return new DatabaseCommand(command, parameters);
        }

        /// <summary>
        /// Turns the where-pairs into equality filters numbered 0, 1, 2 and so on; the overload
        /// below overwrites these offsets per table.
        /// </summary>
        public IList<DatabaseCommand> CreateUpdateCommands(IEnumerable<KeyValuePair<DataColumn, object>> values, IEnumerable<KeyValuePair<DataColumn, object>> whereParameters)
        {
            if (values == null)
            {
                throw new ArgumentNullException("values");
            }

            if (whereParameters == null)
            {
                throw new ArgumentNullException("whereParameters");
            }

            var expressions = new List<QueryExpression>();

            int offset = 0;
            foreach (var pair in whereParameters)
            {
                expressions.Add(new ColumnEqualsValueExpression(SyntaxHelper, pair.Key, pair.Value, offset++));
            }

            return CreateUpdateCommands(values, expressions);
        }

        /// <summary>
        /// Builds one UPDATE per table that has assigned values, in the first-seen order of those
        /// tables rather than TableSorter order. Each table's SET placeholders come first, then the
        /// filters whose first column is on that table, and the next table continues the numbering
        /// from there.
        /// </summary>
        public IList<DatabaseCommand> CreateUpdateCommands(IEnumerable<KeyValuePair<DataColumn, object>> values, IEnumerable<QueryExpression> expressions)
        {
            if (values == null)
            {
                throw new ArgumentNullException("values");
            }

            if (expressions == null)
            {
                throw new ArgumentNullException("expressions");
            }

            var valueArray = values.ToArray();

            var orderedTables = GetTablesFromColumns(valueArray.Select(value => value.Key));

            var commands = new List<DatabaseCommand>();
            int offset = 0;

            var expressionList = expressions.ToList();

            foreach (var table in orderedTables)
            {
                var subset = valueArray.Where(pair => pair.Key.Table == table).ToList();
                int nextOffset = offset + subset.Count;

                var where = new List<QueryExpression>();

                foreach (var expr in expressionList)
                {
                    // A filter without columns can't be tied to a table, so it throws.
                    var firstColumn = expr.Columns.FirstOrDefault();
                    if (firstColumn == null)
                    {
                        throw new ArgumentException();
                    }

                    // A filter is assigned to a table by its first column; the check below then
                    // requires all its columns to be on that table.
                    if (firstColumn.Table == table)
                    {
                        where.Add(expr);
                    }
                }

                foreach (var expr in where)
                {
                    if (expr.Columns.Any(column => column.Table != table))
                    {
                        throw new ArgumentException();
                    }

                    // Renumbers the filter in place, changing the caller's expression objects;
                    // nextOffset moves past however many placeholders the filter uses.
                    expr.ParameterOffset = nextOffset;
                    nextOffset = expr.NextParameterOffset;
                }

                // Example: table A with two values and one filter using one placeholder gets {0},
                // {1} and {2}, and the next table starts at 3.
                var command = CreateUpdateCommand(subset, where, offset);
                commands.Add(command);

                offset = nextOffset;
            }

            return commands;
        }

        /// <summary>
        /// Turns the pairs into equality filters numbered from parameterOffset and builds one
        /// DELETE; pairs from more than one table make the core overload throw.
        /// </summary>
        public DatabaseCommand CreateDeleteCommand(IEnumerable<KeyValuePair<DataColumn, object>> values, int parameterOffset)
        {
            if (values == null)
            {
                throw new ArgumentNullException("values");
            }

            if (parameterOffset < 0)
            {
                throw new ArgumentException();
            }


            var expressions = GetExpressionsFromColumns(values, parameterOffset);

            return CreateDeleteCommand(expressions);
        }

        /// <summary>
        /// Core DELETE builder that AND-joins all filters, each in parentheses, and takes the
        /// target table from each filter's first column. Filters with no columns still add text and
        /// parameters but don't set the table.
        /// </summary>
        public DatabaseCommand CreateDeleteCommand(IEnumerable<QueryExpression> expressions)
        {
            if (expressions == null)
            {
                throw new ArgumentNullException("expressions");
            }

            string where = string.Empty;
            DataTable table = null;
            var parameters = new List<CommandParameter>();
            foreach (var expr in expressions)
            {
                var firstColumn = expr.Columns.FirstOrDefault();
                if (firstColumn != null)
                {
                    if (table == null)
                    {
                        table = firstColumn.Table;
                    }
                    else if (firstColumn.Table != table)
                    {
                        throw new ArgumentException();
                    }
                }

                if (where != string.Empty)
                {
                    where += " AND ";
                }

                where += "(" + expr.GetExpressionText() + ")";

                parameters.AddRange(expr.GetCommandParameters());
            }

            // If no filter had a column there is no table, so the command text stays empty while
            // the parameters are still returned.
            string command = "";
            if (table != null)
            {
                if (where.Length > 0)
                {
                    where = " WHERE " + where;
                }
                command = string.Format("DELETE FROM {0}{1}", SyntaxHelper.GetQualifiedTableName(table), where);
            }

            return new DatabaseCommand(command, parameters);
        }

        // Unlike the insert and update command list construction, this method is not designed to preserve foreign key 
        // constraints. But it works for delete because the parameters are not used, and the constraints are checked at commit.
        public IList<DatabaseCommand> CreateDeleteCommands(IEnumerable<KeyValuePair<DataColumn, object>> parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            var paramArray = parameters.ToArray();

            IEnumerable<DataColumn> columns = paramArray.Select(param => param.Key);
            // Tables are taken in first-seen order, sorted by TableSorter, then reversed, the
            // opposite order to CreateInsertCommands.
            var orderedTables = TableSorter.SortTables(GetTablesFromColumns(columns)).Reverse();

            int offset = 0;
            var commands = new List<DatabaseCommand>();
            foreach (var table in orderedTables)
            {
                var subset = paramArray.Where(param => param.Key.Table == table);

                var command = CreateDeleteCommand(subset, offset);
                // The offset advances by the number of parameters each DELETE produced, keeping
                // placeholders distinct across the list.
                offset += command.Parameters.Count;

                commands.Add(command);
            }

            return commands;
        }

        /// <summary>
        /// Groups filters by the table of their first column and builds one DELETE per table in
        /// reversed sorted order. Each filter is renumbered in place so placeholders keep counting
        /// up across all the commands.
        /// </summary>
        public IList<DatabaseCommand> CreateDeleteCommands(IEnumerable<QueryExpression> expressions)
        {
            if (expressions == null)
            {
                throw new ArgumentNullException("expressions");
            }

            var expressionList = expressions.ToList();

            IEnumerable<DataColumn> columns = expressionList.SelectMany(expr => expr.Columns);
            // Tables come from every column of every filter, not just the first, so a table seen
            // only in a later column gets a command with no filters, empty text and no parameters.
            var orderedTables = TableSorter.SortTables(GetTablesFromColumns(columns)).Reverse();

            int offset = 0;
            var commands = new List<DatabaseCommand>();
            foreach (var table in orderedTables)
            {
                var where = new List<QueryExpression>();
                foreach (var expr in expressionList)
                {
                    var firstColumn = expr.Columns.FirstOrDefault();
                    if (firstColumn == null)
                    {
                        throw new ArgumentException();
                    }

                    if (firstColumn.Table == table)
                    {
                        where.Add(expr);
                    }
                }

                foreach (var expr in where)
                {
                    expr.ParameterOffset = offset;
                    offset = expr.NextParameterOffset;
                }

                var command = CreateDeleteCommand(where);
                commands.Add(command);
            }

            return commands;
        }

        /// <summary>
        /// Merges commands into one without renumbering placeholders, so the parts must already use
        /// distinct consecutive indexes, as the multi-table builders produce. Parameters are
        /// concatenated in command order to match. Example: one command with {0} and {1} and one
        /// with {2} give one text with three parameters.
        /// </summary>
        public DatabaseCommand CreateBatchCommand(IEnumerable<DatabaseCommand> commands)
        {
            if (commands == null)
            {
                throw new ArgumentNullException("commands");
            }

            var commandList = commands.ToList();

            int count = commandList.Count;
            // Two or more commands are wrapped in the database-specific begin text, each is
            // followed by the delimiter, and the end text closes the batch.
            if (count > 1)
            {
                string batch = Attributes.BatchStatementBegin;
                var parameters = new List<CommandParameter>();

                foreach (var command in commandList)
                {
                    batch += command.CommandText;
                    batch += Attributes.BatchStatementsDelimiter;
                    parameters.AddMany(command.Parameters);
                }

                batch += Attributes.BatchStatementEnd;

                return new DatabaseCommand(batch, parameters);
            }
            
            // A single command is returned unchanged without batch wrapping, and an empty input
            // gives an empty command.
            if (count == 1)
            {
                return commandList[0];
            }

            return new DatabaseCommand();
        }

        /// <summary>
        /// Both collaborators are required: SyntaxHelper quotes and qualifies every table and
        /// column name, and Attributes supplies the batch wrapping text.
        /// </summary>
        public CommandCreation(DatabaseAttributes attributes, ISqlSyntaxHelper syntaxHelper)
        {
            if (attributes == null)
            {
                throw new ArgumentNullException("attributes");
            }

            if (syntaxHelper == null)
            {
                throw new ArgumentNullException("syntaxHelper");
            }

            Attributes = attributes;
            SyntaxHelper = syntaxHelper;
        }

        /// <summary>
        /// Set only by the constructor and used by every text-building step.
        /// </summary>
        private ISqlSyntaxHelper SyntaxHelper { get; set; }
        private DatabaseAttributes Attributes { get; set; }

        /// <summary>
        /// Lazily yields one equality filter per pair, each starting where the previous one's
        /// placeholders end. Because it is an iterator, each enumeration creates new expression
        /// objects, so the callers enumerate it once, through ToList or a single foreach.
        /// </summary>
        private IEnumerable<QueryExpression> GetExpressionsFromColumns(IEnumerable<KeyValuePair<DataColumn, object>> parameters, int parameterOffset = 0)
        {
            foreach (var pair in parameters)
            {
                var expr = new ColumnEqualsValueExpression(SyntaxHelper, pair.Key, pair.Value, parameterOffset);
                parameterOffset = expr.NextParameterOffset;
                yield return expr;
            }
        }

        /// <summary>
        /// Assembles the SELECT: tables and joins come from allColumns, an empty select list
        /// becomes the constant 1, filters are AND-joined in parentheses, and ORDER BY entries are
        /// rendered by the syntax helper.
        /// </summary>
        private DatabaseCommand CreateSelectCommand(IList<JoinedTableColumn> allColumns, IList<QueryExpression> expressions, IList<SelectExpression> resultExpressions, IList<OrderColumn> orderColumns, string hint)
        {
            if (expressions == null)
            {
                throw new ArgumentNullException("expressions");
            }

            if (resultExpressions == null)
            {
                throw new ArgumentNullException("resultExpressions");
            }

            var orderList = orderColumns == null ? new List<OrderColumn>() : orderColumns.ToList();

            string tables = CreateTableAndJoinText(allColumns);
            string results = string.Join(", ", resultExpressions.Select(expr => expr.GetText(SyntaxHelper)));
            if (results == string.Empty)
            {
                results = "1";
            }

            string where = string.Join(" AND ", expressions.Select(expr => "(" + expr.GetExpressionText() + ")"));
            if (where.Length > 0)
            {
                where = " WHERE " + where;
            }

            string orderByText = string.Join(", ", orderList.Select(order => order.GetFormattedExpression(SyntaxHelper)));
            if (orderByText != string.Empty)
            {
                orderByText = " ORDER BY " + orderByText;
            }

            // A non-empty hint goes straight after SELECT with a trailing space, so hint H gives
            // "SELECT H col1, col2 FROM ..."; a null or empty hint adds nothing.
            if (hint == null)
            {
                hint = "";
            }

            if (!string.IsNullOrEmpty(hint))
            {
                hint += " ";
            }

            // Parameters are gathered in filter order, the same order their placeholders appear in
            // the WHERE text.
            IEnumerable<CommandParameter> parameters = expressions.SelectMany(expr => expr.GetCommandParameters());

            return new DatabaseCommand(String.Format("SELECT {4}{0} FROM {1}{2}{3}", results, tables, where, orderByText, hint), parameters);
        }

        /// <summary>
        /// Builds the FROM clause. The first table after sorting is written plainly and must not
        /// have a foreign key to another table in the set. Each later table is joined ON its
        /// foreign keys, with JOIN or LEFT OUTER JOIN by its join type, or added after a comma when
        /// it has no such key.
        /// </summary>
        private string CreateTableAndJoinText(IEnumerable<JoinedTableColumn> columns)
        {
            string tableCommand = string.Empty;

            ICollection<JoinedTable> joinedTables = GetTablesFromColumns(columns);

            // Captured before sorting and used only as the membership set when looking for foreign
            // keys.
            var tables = joinedTables.Select(table => table.Table).ToArray();

            joinedTables = TableSorter.SortTables(joinedTables);
            int index = 0;
            foreach (var joinedTable in joinedTables)
            {
                var table = joinedTable.Table;

                string joinExpr = GetJoinExpressionForTable(table, tables);

                if (index == 0)
                {
                    if (joinExpr.Length > 0)
                    {
                        throw new InvalidOperationException("Master table must not reference other table");
                    }

                    tableCommand = SyntaxHelper.GetQualifiedTableName(table);
                }
                else
                {
                    if (joinExpr.Length > 0)
                    {
                        string joinText = string.Empty;
                        switch (joinedTable.JoinType)
                        {
                            case TableJoinType.InnerJoin:
                                joinText = " JOIN ";
                                break;

                            case TableJoinType.LeftOuterJoin:
                                joinText = " LEFT OUTER JOIN ";
                                break;

                            default:
                                throw new NotSupportedException("Unknown join type.");
                        }

                        tableCommand += joinText + SyntaxHelper.GetQualifiedTableName(table) + " ON " + joinExpr;
                    }
                    else
                    {
                        // With no foreign key to another listed table, the table is appended after
                        // a comma with no join condition.
                        tableCommand += ", " + SyntaxHelper.GetQualifiedTableName(table);
                    }
                }

                index++;
            }

            return tableCommand;
        }

        // All the columns references must use the same join type
        private static IList<JoinedTable> GetTablesFromColumns(IEnumerable<JoinedTableColumn> columns)
        {
            var tables = new List<JoinedTable>();
            foreach (var tableColumn in columns)
            {
                // Tables are matched by reference and kept in first-seen order; a repeat with a
                // different join type throws.
                var table = tables.FirstOrDefault(_table => _table.Table == tableColumn.Column.Table);
                if (table == null)
                {
                    tables.Add(new JoinedTable(tableColumn.Column.Table, tableColumn.JoinType));
                }
                else
                {
                    if (table.JoinType != tableColumn.JoinType)
                    {
                        throw new InvalidOperationException("All columns of a table must specify the same join type");
                    }
                }
            }

            return tables;
        }

        /// <summary>
        /// Distinct tables in first-seen order, compared by reference.
        /// </summary>
        private static IList<DataTable> GetTablesFromColumns(IEnumerable<DataColumn> columns)
        {
            return columns.Select(column => column.Table).Distinct().ToList();
        }

        /// <summary>
        /// AND-joins the conditions of every foreign key on this table whose related table is also
        /// in the query, skipping self-references and keys for which RefersToDifferentInstance is
        /// true. Returns an empty string when none apply, which the caller reads as no join.
        /// </summary>
        private string GetJoinExpressionForTable(DataTable table, ICollection<DataTable> tables)
        {
            string tableJoinExpr = string.Empty;
            foreach (var constraint in table.Constraints)
            {
                var foreignKey = constraint as ForeignKeyConstraint;
                if ((foreignKey != null) && tables.Contains(foreignKey.RelatedTable) && (foreignKey.RelatedTable != table) && !foreignKey.RefersToDifferentInstance())
                {
                    string joinExpr = GetJoinExpressionFromForeignKey(foreignKey);

                    if (tableJoinExpr != string.Empty)
                    {
                        tableJoinExpr += " AND ";
                    }

                    tableJoinExpr += "(" + joinExpr + ")";
                }
            }

            return tableJoinExpr;
        }

        /// <summary>
        /// Pairs the i-th column of the key with the i-th related column by position. Example: a
        /// two-column key gives (child1 = parent1) AND (child2 = parent2), with names qualified by
        /// the syntax helper.
        /// </summary>
        private string GetJoinExpressionFromForeignKey(ForeignKeyConstraint foreignKey)
        {
            string joinExpr = string.Empty;

            for (int i = 0; i < foreignKey.Columns.Length; ++i)
            {
                if (joinExpr != string.Empty)
                {
                    joinExpr += " AND ";
                }

                joinExpr += "(" + SyntaxHelper.GetQualifiedColumnName(foreignKey.Columns[i]) + " = " + SyntaxHelper.GetQualifiedColumnName(foreignKey.RelatedColumns[i]) + ")";
            }

            return joinExpr;
        }
    }
}
