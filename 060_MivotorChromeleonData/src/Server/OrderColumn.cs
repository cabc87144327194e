/*
 * Describes one ORDER BY term as a column, a format expression, or a column wrapped in a format,
 * plus a direction; GetFormattedExpression renders it through a SqlSyntaxHelper.
 */
using System;
using System.Data;
using System.Globalization;

namespace Mivotor.Chromeleon.Data.Server
{
  class OrderColumn
  {
    public OrderColumn(DataColumn column, SortDirection sortDirection = SortDirection.Ascending)
      : this(column, null, sortDirection)
    {
    }

    /// <summary>
    /// The expression is stored as the format; with no column, its {0} placeholder receives an
    /// empty string.
    /// </summary>
    public OrderColumn(string expression, SortDirection sortDirection = SortDirection.Ascending)
      : this(null, expression, sortDirection)
    {
    }

    public OrderColumn(DataColumn column, string format, SortDirection sortDirection = SortDirection.Ascending)
    {
      if (column == null && string.IsNullOrEmpty(format))
      {
        throw new ArgumentException("Either a column or an expression or both must be specified.");
      }

      m_Column = column;
      m_SortDirection = sortDirection;
      m_Format = format;
    }

    public DataColumn Column
    {
      get { return m_Column; }
    }

    public SortDirection SortDirection
    {
      get { return m_SortDirection; }
    }

    public string Format
    {
      get { return m_Format; }
    }

    public string GetFormattedExpression(SqlSyntaxHelper syntaxHelper)
    {
      if (syntaxHelper == null)
      {
        throw new ArgumentNullException("syntaxHelper");
      }

      string expression = string.Empty;

      if (this.Column != null)
      {
        expression = syntaxHelper.GetQualifiedColumnName(this.Column);
      }

      if (!string.IsNullOrEmpty(this.Format))
      {
        // The qualified column name fills {0}; for example the format LOWER({0}) with a column and
        // Descending renders as LOWER(<qualified name>) DESC.
        expression = string.Format(CultureInfo.InvariantCulture, this.Format, expression);
      }

      // Any direction other than Descending renders as ASC.
      string ascDesc = (this.SortDirection == SortDirection.Descending) ? " DESC" : " ASC";

      expression += ascDesc;

      return expression;
    }

    readonly DataColumn m_Column;
    readonly SortDirection m_SortDirection;
    readonly string m_Format;
  }
}
