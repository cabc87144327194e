using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Abstract base class for all query expression types (e.g., ColumnEqualsValueExpression).
    /// </summary>
    /// <remarks>
    /// QueryExpressions are converted into SQL expressions through the GetExpressionText call.
    /// 
    /// Also note the ParameterOffset property. It allows a query to be built from multiple
    /// expressions which need to be enumerated via GetCommandParameters in the same order.
    /// 
    /// To implement a new query expression, this class provides protected helper methods to create 
    /// qualified column names (GetQualifiedColumnName), and to enumerate all data columns referenced
    /// by the expression (GetColumns)
    /// </remarks>
    internal abstract class QueryExpression
    {
        #region Public methods

        /// <summary>
        /// The offset is the index of this expression's first parameter within the whole query and
        /// must be non-negative.
        /// </summary>
        protected QueryExpression(ConnectionMetadata metadata, int parameterOffset)
        {
            if (parameterOffset < 0)
            {
                throw new ArgumentException();
            }
            if (metadata == null)
            {
                throw new ArgumentNullException("metadata");
            }

            Metadata = metadata;
            ParameterOffset = parameterOffset;
        }

        public int ParameterOffset
        {
            get { return m_ParameterOffset; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentException();
                }

                m_ParameterOffset = value;
            }
        }

        /// <summary>
        /// Where the next expression's parameters should start, so several expressions can be
        /// chained without colliding names.
        /// </summary>
        public int NextParameterOffset
        {
            get { return ParameterOffset + ParameterCount; }
        }

        public abstract string GetExpressionText();

        /// <summary>
        /// Parameters must be yielded in offset order, matching the placeholders in
        /// GetExpressionText.
        /// </summary>
        public abstract IEnumerable<CommandParameter> GetCommandParameters();

        public abstract IEnumerable<DataColumn> Columns { get; }

        public abstract int ParameterCount { get; }

        #endregion

        #region Protected methods

        protected ConnectionMetadata Metadata { get; private set; }

        protected string GetQualifiedColumnName(string tableAlias, DataColumn column)
        {
            if (tableAlias == null)
            {
                throw new ArgumentNullException("tableAlias");
            }
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }

            return Metadata.SyntaxHelper.GetQualifiedColumnName(column, tableAlias);
        }

        /// <summary>
        /// Offset 3 yields "P3", formatted invariantly so names do not vary with culture.
        /// </summary>
        protected static string FormatParameterName(int parameterOffset)
        {
            if (parameterOffset < 0)
            {
                throw new ArgumentException();
            }

            return string.Format(CultureInfo.InvariantCulture, ParameterNameFormat, parameterOffset);
        }

        #endregion

        public override string ToString()
        {
            return GetExpressionText();
        }

        private const string ParameterNameFormat = "P{0}";

        private int m_ParameterOffset;
    }
}
