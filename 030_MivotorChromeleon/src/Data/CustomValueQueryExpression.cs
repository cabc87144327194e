using System.Collections.Generic;
using System.Data;
using System.Globalization;

using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Expression for execution of custom value queries, which basically
    /// match rows in the DiomomatchExt_CustomTypeValues data type extension table by
    /// a custom field.
    /// </summary>
    /// <remarks>
    /// <para>
    /// In addition to RolesOperatorSubquery (InRolesExpression and NotInRolesExpression
    /// derive from it), this is the only instance of a query expression I could think
    /// of, which actually doesn't extend the original query, but rather creates a new.
    /// For symmetry with the other existing query-expression types, this expression
    /// derives from QueryExpression though and creates a "redundant" query like
    /// </para>
    /// <para>
    /// ' Select Id From CchromeGrouping where custom_fields.Id in (
    ///    Select CustomValue_SearchKey From DiomomatchExt_CustomTypeValues where {DataMatchingQueryPart})'
    /// </para>
    /// <para>
    /// Note: Chromeleon's build-in rule based grouping conventions are somewhat strange: For strings
    /// and numbers, rows with unset values (Null in the table) are treated as matching. This shall
    /// replicated by this method.
    /// </para>
    /// </remarks>
    internal class CustomValueQueryExpression : QueryExpression
    {

        /// <summary>
        /// Initializes an instance of the CustomValueQueryExpression class.
        /// </summary>
        /// <param name="metadata">Instance of the ConnectionMetadata class which provides information about the provider's capabilities.</param>
        /// <param name="innerExpression">QueryExpression which is applied to the data type extension table</param>
        /// <param name="customFieldName">Name of the custom field to search</param>
        /// <param name="typeTableAlias">Name of the DataType equivalent table in the generated SQL</param>
        public CustomValueQueryExpression(ConnectionMetadata metadata, QueryExpression innerExpression, string customFieldName, string typeTableAlias)
            : base(metadata, innerExpression.ParameterOffset)
        {
            // ParameterOffset is taken from the inner expression in the base call, so this
            // expression's parameter numbering starts where the inner one starts.
            this.InnerExpression = innerExpression;
            this.CustomFieldName = customFieldName;
            this.TypeTableAlias = typeTableAlias;
        }

        /// <summary>
        /// Gets the generated expression text in the databases' SQL dialect.
        /// </summary>
        public override string GetExpressionText()
        {
            // Note: Chromeleon's build-in rule based grouping conventions are somewhat strange: For strings
            // and numbers, rows with unset values (Null in the table) are treated as matching. Use this
            // to replicate this behavior.
            string format = "({0} AND ({1} = {{{2}}} OR {1} IS NULL))";
            // The type-name parameter takes the slot right after the inner expression's
            // parameters, so its index is InnerExpression.NextParameterOffset; "{{{2}}}" yields a
            // literal brace pair around that index, e.g. "{3}" when the inner expression used
            // slots 0 to 2.
            string expressionText = string.Format(
                CultureInfo.InvariantCulture, format, this.InnerExpression.GetExpressionText(), this.GetQualifiedColumnName(this.TypeTableAlias, DatabaseSchema.TypeDefinitionShortNameColumn), this.InnerExpression.NextParameterOffset);
            return expressionText;
        }

        /// <summary>
        /// Gets a sequence of command parameters which are required to instantiate the query. 
        /// </summary>
        public override IEnumerable<CommandParameter> GetCommandParameters()
        {
            // Inner parameters are passed through unchanged and in order, keeping the offsets the
            // inner expression already wrote into its text.
            foreach (CommandParameter parameter in this.InnerExpression.GetCommandParameters())
            {
                yield return parameter;
            }

            // This parameter must be yielded after all inner parameters so its position matches
            // the index written into the expression text by GetExpressionText.
            yield return new CommandParameter(
                this.Metadata.CommandTypeConverters,
                QueryExpression.FormatParameterName(this.InnerExpression.NextParameterOffset),
                this.CustomFieldName,
                DatabaseSchema.TypeDefinitionShortNameColumn.DataType);
        }

        /// <summary>
        /// Gets a sequence of new columns which are supposed to be avalaible after application of the expression.
        /// </summary>
        public override IEnumerable<DataColumn> Columns
        {
            get
            {
                foreach (DataColumn column in this.InnerExpression.Columns)
                {
                    yield return column;
                }

                // The type short-name column is appended because the generated condition
                // references it through TypeTableAlias.
                yield return DatabaseSchema.TypeDefinitionShortNameColumn;
            }
        }

        /// <summary>
        /// Gets the number of parameters which are required to fully instantiate this expression.
        /// </summary>
        public override int ParameterCount
        {
            // Must stay in step with GetCommandParameters and GetExpressionText: exactly one
            // parameter is added beyond the inner expression's count.
            get
            {
                // a custom value query adds a matchExt_TypeDefinition coondition to the InnerExpression: Account for this
                return this.InnerExpression.ParameterCount + 1;
            }
        }

        /// <summary>
        /// The QueryExpression the inner select operation is defined in.
        /// </summary>
        private QueryExpression InnerExpression { get; set; }

        /// <summary>
        /// Name of the custom field to match
        /// </summary>
        private string CustomFieldName { get; set; }

        /// <summary>
        /// Name of the DataType equivalent table in the generated SQL
        /// </summary>
        private string TypeTableAlias { get; set; }


    }
}
