using System;
using System.Data;
using Mivotor.Chromeleon.Common.InjectionQuery;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Generates a query expression for a rule on a property of injections or sequences that the
    /// data vault stores in a column (<see cref="SqlQueryProperty"/>). A property the vault's
    /// schema version has no column for has no value there: the rule is then checked on a null
    /// constant.
    /// </summary>
    internal class InjectionQuerySqlHelper : InjectionQuerySqlHelperBase
    {
        private readonly CommandManager m_CommandManager;
        private readonly SqlQueryProperty m_Binding;
        private readonly Version m_SchemaVersion;

        /// <summary>
        /// Initializes a new instance of the <see cref="InjectionQuerySqlHelper"/> class.
        /// </summary>
        /// <param name="commandManager">The command manager.</param>
        /// <param name="rule">The rule.</param>
        /// <param name="binding">The property the rule's variable names.</param>
        /// <param name="schemaVersion">The schema version of the data vault.</param>
        public InjectionQuerySqlHelper(CommandManager commandManager, IInjectionQueryRule rule, SqlQueryProperty binding, Version schemaVersion)
            : base(rule)
        {
            if (commandManager == null)
            {
                throw new ArgumentNullException("commandManager");
            }
            if (binding == null)
            {
                throw new ArgumentNullException("binding");
            }

            m_CommandManager = commandManager;
            m_Binding = binding;
            m_SchemaVersion = schemaVersion;
        }

        /// <summary>
        /// Creates the query expression.
        /// </summary>
        /// <param name="tableAlias">The alias of the table the property's column is joined under.</param>
        /// <param name="parameterCounter">The index of the first free parameter; advanced past the expression's parameters.</param>
        /// <returns>The expression.</returns>
        public QueryExpression CreateQueryExpression(string tableAlias, ref int parameterCounter)
        {
            DataColumn column;
            QueryExpression expression = m_Binding.TryGetColumn(m_SchemaVersion, out column)
                ? CreateColumnExpression(tableAlias ?? string.Empty, column, parameterCounter)
                : CreateConstantExpression(parameterCounter);

            parameterCounter = expression.NextParameterOffset;
            return expression;
        }

        private QueryExpression CreateColumnExpression(string tableAlias, DataColumn column, int parameterOffset)
        {
            ConnectionMetadata metadata = m_CommandManager.ConnectionMetadata;
            ComparisonOperator comparison = QueryRule.Comparison;

            // A signature status is stored as one value of several states; the expression asks
            // for every status holding the wanted states.
            if (m_Binding.Identifier == SqlQueryProperty.QueryId_SequenceSignStatus &&
                (comparison == ComparisonOperator.Equal || comparison == ComparisonOperator.NotEqual ||
                 comparison == ComparisonOperator.Any || comparison == ComparisonOperator.NotAny))
            {
                return new ColumnSignatureValueExpression(metadata, tableAlias, column, comparison, Values, parameterOffset);
            }

            if (comparison == ComparisonOperator.Empty || comparison == ComparisonOperator.NotEmpty)
            {
                // Only a text can be empty without being null.
                return column.DataType == typeof(string)
                    ? new ColumnOperatorEmptyExpression(metadata, tableAlias, column, comparison, parameterOffset)
                    : new ColumnOperatorExpression(metadata, tableAlias, column, SqlComparsion, parameterOffset);
            }

            if (comparison == ComparisonOperator.Any || comparison == ComparisonOperator.NotAny)
            {
                return new ColumnOperatorInExpression(metadata, tableAlias, column, SqlComparsion, Values, parameterOffset);
            }

            // Ranges, and a time compared as the whole second it lies in, have two bounds.
            if (Values.Count == 2)
            {
                return new ColumnOperatorBetweenExpression(metadata, tableAlias, column, Values[0], Values[1], SqlComparsion, parameterOffset);
            }

            return new ColumnOperatorValueExpression(metadata, tableAlias, column, Values[0], SqlComparsion, parameterOffset);
        }

        private QueryExpression CreateConstantExpression(int parameterOffset)
        {
            ConnectionMetadata metadata = m_CommandManager.ConnectionMetadata;
            ComparisonOperator comparison = QueryRule.Comparison;

            if (comparison == ComparisonOperator.Empty || comparison == ComparisonOperator.NotEmpty)
            {
                return m_Binding.PropertyType == typeof(string)
                    ? new ConstantOperatorEmptyExpression(metadata, null, comparison, parameterOffset)
                    : new ConstantOperatorExpression(metadata, null, SqlComparsion, parameterOffset);
            }

            if (comparison == ComparisonOperator.Any || comparison == ComparisonOperator.NotAny)
            {
                return new ConstantOperatorInExpression(metadata, null, Values, SqlComparsion, parameterOffset);
            }

            if (Values.Count == 2)
            {
                return new ConstantOperatorBetweenExpression(metadata, null, Values[0], Values[1], SqlComparsion, parameterOffset);
            }

            return new ConstantOperatorValueExpression(metadata, null, Values[0], SqlComparsion, parameterOffset);
        }
    }
}
