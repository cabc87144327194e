/*
 * Describes one select-list item: a composite format expression whose numbered placeholders are
 * filled with the qualified names of its columns, plus an optional alias, a key and the result
 * type. The constructors chain down to the last one; the single-column forms use {0} as the
 * expression and build the key from table and column name, and the type comes from the first
 * column unless given explicitly. GetText, also used by ToString, renders the final SQL through
 * the SqlSyntaxHelper.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;


namespace Mivotor.Chromeleon.Data.Server
{
  class SelectExpression
  {
    private const string SimpleColumnExpression = "{0}";

    public SelectExpression(
                            SqlSyntaxHelper syntaxHelper,
                            DataColumn column,
                            string alias = null)
      : this(syntaxHelper, column, TableJoinType.InnerJoin, alias)
    {
    }

    /// <summary>
    /// Only this constructor stores a join type; the others leave it at the enum's default value.
    /// </summary>
    public SelectExpression(
                            SqlSyntaxHelper syntaxHelper,
                            DataColumn column,
                            TableJoinType joinType,
                            string alias = null)
      : this(syntaxHelper, SelectExpression.SimpleColumnExpression, column, alias)
    {
      m_JoinType = joinType;
    }

    public SelectExpression(
                            SqlSyntaxHelper syntaxHelper,
                            string expression,
                            DataColumn column,
                            string alias = null)
      : this(syntaxHelper, GetUniqueColumnName(column), expression, column, alias)
    {
    }

    public SelectExpression(
                            SqlSyntaxHelper syntaxHelper,
                            string key,
                            string expression,
                            DataColumn column,
                            string alias = null)
      : this(syntaxHelper, key, expression, new[] { column }, alias)
    {
    }

    /// <summary>
    /// The type comes from the first column, so an empty or null sequence throws
    /// ArgumentNullException before the main constructor's checks run.
    /// </summary>
    public SelectExpression(
                            SqlSyntaxHelper syntaxHelper,
                            string key,
                            string expression,
                            IEnumerable<DataColumn> columns,
                            string alias = null)
      : this(syntaxHelper, key, expression, columns, GetTypeFromColumns(columns), alias)
    {
    }

    /// <summary>
    /// Takes no columns, so GetText formats with an empty argument array and any {0} placeholder in
    /// the expression would raise FormatException.
    /// </summary>
    public SelectExpression(
                            SqlSyntaxHelper syntaxHelper,
                            string key,
                            string expression,
                            Type type,
                            string alias = null)
      : this(syntaxHelper, key, expression, new DataColumn[0], type, alias)
    {
    }

    public SelectExpression(
      SqlSyntaxHelper syntaxHelper,
      string key,
      string expression,
      IEnumerable<DataColumn> columns,
      Type type,
      string alias = null)
    {
      if (syntaxHelper == null)
      {
        throw new ArgumentNullException("syntaxHelper");
      }
      if (key == null)
      {
        throw new ArgumentNullException("key");
      }
      if (expression == null)
      {
        throw new ArgumentNullException("expression");
      }
      if (columns == null)
      {
        throw new ArgumentNullException("columns");
      }
      if (type == null)
      {
        throw new ArgumentNullException("type");
      }

      m_SyntaxHelper = syntaxHelper;
      m_Key = key;
      m_Expression = expression;
      // Copies the sequence into a new list, so later changes to the caller's collection do not
      // alter this expression.
      m_Columns = new List<DataColumn>(columns);
      m_Type = type;
      m_Alias = alias;
    }


    public string GetText()
    {
      var columnNames = new string[Columns.Count];
      int index = 0;
      foreach (DataColumn column in Columns)
      {
        // Names are formatted in list order, so Columns[0] fills {0}, Columns[1] fills {1} and so
        // on.
        columnNames[index++] = this.SyntaxHelper.GetQualifiedColumnName(column);
      }

      string expression = this.Expression;
      if (!string.IsNullOrEmpty(Alias))
      {
        // The alias is appended before formatting; for example MAX({0}) with alias M and one
        // column renders as MAX(<qualified name>) AS M.
        expression += " AS " + Alias;
      }
      return string.Format(CultureInfo.InvariantCulture, expression, columnNames);
    }

    public string Expression
    {
      get
      {
        return m_Expression;
      }
    }

    public string Key
    {
      get
      {
        return m_Key;
      }
    }

    public IList<DataColumn> Columns
    {
      get
      {
        return m_Columns;
      }
    }

    public TableJoinType JoinType
    {
      get
      {
        return m_JoinType;
      }
    }

    public Type Type
    {
      get
      {
        return m_Type;
      }
    }

    public string Alias
    {
      get
      {
        return m_Alias;
      }
    }

    public override string ToString()
    {
      return GetText();
    }

    SqlSyntaxHelper SyntaxHelper
    {
      get
      {
        return m_SyntaxHelper;
      }
    }

    private static Type GetTypeFromColumns(IEnumerable<DataColumn> columns)
    {
      if (columns == null)
      {
        throw new ArgumentNullException("columns");
      }

      DataColumn first = columns.FirstOrDefault();
      if (first == null)
      {
        throw new ArgumentNullException("columns");
      }

      return first.DataType;
    }

    private static string GetUniqueColumnName(DataColumn column)
    {
      // Builds the default key from table and column name, for example Orders.Id for column Id of
      // table Orders.
      return column.Table.TableName + "." + column.ColumnName;
    }

    readonly SqlSyntaxHelper m_SyntaxHelper;
    readonly string m_Expression;
    readonly string m_Key;
    readonly List<DataColumn> m_Columns;
    readonly TableJoinType m_JoinType;
    readonly Type m_Type;
    readonly string m_Alias;
  }
}
