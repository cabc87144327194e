/*
 * Turns an injection-query rule on a custom field into a SQL query expression. The base
 * constructor first converts the rule into an SQL operator and a value list. This class picks the
 * value column from the field's type. CreateQueryExpression then chooses a column expression from
 * the rule's comparison and wraps it in a CustomValueQueryExpression, which also matches the
 * field's short name. Callers pass one parameter counter by reference through successive calls, so
 * parameter numbers follow on from one expression to the next.
 */
using System;
using System.Data;
using Mivotor.Chromeleon.Common.InjectionQuery;
using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Generates a query expression for a rule that applies to a custom field
    /// </summary>
    internal class InjectionQueryCustomFieldSqlHelper : InjectionQuerySqlHelperBase
    {
        /// <summary>
        /// Cache for CustomValueColumn: it stays null until the first read, then holds the column
        /// chosen from the field's type.
        /// </summary>
        DataColumn m_CustomValueColumn;

        #region Constructors

        private readonly ICustomFieldInfo m_CustomFieldInfo;
        private readonly CommandManager m_CommandManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="InjectionQueryCustomFieldSqlHelper"/> class.
        /// </summary>
        /// <param name="commandManager">The command manager.</param>
        /// <param name="rule">The rule.</param>
        public InjectionQueryCustomFieldSqlHelper(CommandManager commandManager, IInjectionQueryRule rule)
            : base(rule)
        {
            // These checks run after the base constructor, which has already called FormatRule on
            // rule, so a null rule fails inside FormatRule before it reaches the CustomVariable
            // check below.
            if (commandManager == null)
            {
                throw new ArgumentNullException("commandManager");
            }

            // Only rules that carry custom-field information can be handled, because the field's
            // type id and short name are both read from it later.
            if (rule.CustomVariable == null)
            {
                throw new ArgumentException("rule");
            }

            m_CommandManager = commandManager;
            m_CustomFieldInfo = rule.CustomVariable;
        }

        #endregion
        
        #region Variables

        /// <summary>
        /// Gets the custom value column.
        /// </summary>
        /// <value>The custom value column.</value>
        protected DataColumn CustomValueColumn
        {
            get
            {
                // The switch runs only on the first read. An unsupported type id therefore
                // surfaces as NotSupportedException from CreateQueryExpression, not from the
                // constructor. DateTime, numeric and string fields map to the extension table's
                // value column of the matching kind.
                if (m_CustomValueColumn == null)
                {
                    switch (m_CustomFieldInfo.TypeId)
                    {
                        case ValueTypeId.DateTime:
                            m_CustomValueColumn = DatabaseSchema.CustomValueDateTimeValueColumn;
                            break;
                        case ValueTypeId.TypeNumeric:
                            m_CustomValueColumn = DatabaseSchema.CustomValueNumericValueColumn;
                            break;
                        case ValueTypeId.String:
                            m_CustomValueColumn = DatabaseSchema.CustomValueStringValueColumn;
                            break;
                        default:
                            throw new NotSupportedException(m_CustomFieldInfo.TypeId.ToString());
                    }
                }

                return m_CustomValueColumn;
            }
        }
        #endregion

        /// <summary>
        /// Creates the query expression.
        /// </summary>
        /// <param name="tableAlias">The table alias.</param>
        /// <param name="fieldTableAlias"></param>
        /// <param name="parameterCounter">The parameter counter.</param>
        /// <returns></returns>
        public QueryExpression CreateQueryExpression(string tableAlias, string fieldTableAlias, ref int parameterCounter)
        {
            QueryExpression innerExpression;
            // Because && binds tighter than ||, NotDuringPrevious always takes this branch, while
            // DuringPrevious takes it only when two values are present. FormatRule adds two values
            // for each of them.
            if (QueryRule.Comparison == ComparisonOperator.Between ||
                QueryRule.Comparison == ComparisonOperator.NotBetween ||
                (QueryRule.Comparison == ComparisonOperator.NotDuringPrevious ||
                QueryRule.Comparison == ComparisonOperator.DuringPrevious && Values.Count == 2))
            {
                innerExpression = new ColumnOperatorBetweenExpression(CommandManager.ConnectionMetadata,
                                     tableAlias, CustomValueColumn,
                                      Values[0], Values[1], SqlComparsion, parameterCounter);
            }
            else if (QueryRule.Comparison == ComparisonOperator.Any || QueryRule.Comparison == ComparisonOperator.NotAny)
            {
                // Any and NotAny hand every value FormatRule collected to the IN / NOT IN
                // expression.
                innerExpression = new ColumnOperatorInExpression(CommandManager.ConnectionMetadata,
                                     tableAlias, CustomValueColumn, SqlComparsion, Values, parameterCounter);
            }
            else if (QueryRule.Comparison == ComparisonOperator.Empty || QueryRule.Comparison == ComparisonOperator.NotEmpty)
            {
                // Empty and NotEmpty carry no values, since FormatRule set only IS NULL or IS NOT
                // NULL, so this expression takes no value argument.
                innerExpression = new ColumnOperatorExpression(CommandManager.ConnectionMetadata,
                                     tableAlias, CustomValueColumn, SqlComparsion, parameterCounter);
            }
            else
            {

                //Mivotor recreates the datetime for time last modified. for Oracle and flat it end up in infinite query if we keep the same query.
                if ((QueryRule.Comparison == ComparisonOperator.Equal || QueryRule.Comparison == ComparisonOperator.NotEqual) && Values.Count == 2 && Values[0] is DateTime && Values[1] is DateTime)
                {
                    // A DateTime Equal or NotEqual arrives here as BETWEEN or NOT BETWEEN with two
                    // values from FormatRule. For 10:15:30.200 the range is 10:15:30.000 to
                    // 10:15:30.999, so a stored time matches anywhere within that second.
                    innerExpression = new ColumnOperatorBetweenExpression(CommandManager.ConnectionMetadata, tableAlias, CustomValueColumn,
                                                  Values[0], Values[1], SqlComparsion, parameterCounter);
               }
               else
               {
                    // Every other operator uses only the first value. An operator that FormatRule
                    // does not handle leaves Values empty, so Values[0] throws here.
                    innerExpression = new ColumnOperatorValueExpression(CommandManager.ConnectionMetadata, tableAlias,
                                                                          CustomValueColumn,
                                                                          Values[0], SqlComparsion, parameterCounter);
                }
            }

            // fieldTableAlias qualifies the type short-name column that the wrapper matches
            // against the field's ShortName, while tableAlias qualifies the inner expression's
            // value column.
            var query = new CustomValueQueryExpression(CommandManager.ConnectionMetadata, innerExpression, m_CustomFieldInfo.ShortName, fieldTableAlias);

            // This hands the caller the offset after this query, whose ParameterCount is the inner
            // count plus the extra short-name parameter. The next expression built with the
            // counter then starts past both.
            parameterCounter = query.NextParameterOffset;
            return query;
        }

        private CommandManager CommandManager
        {
            get { return m_CommandManager; }
        }

    }

}
