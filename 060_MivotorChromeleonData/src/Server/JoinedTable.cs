/*
 * Pairs a DataTable with the join type used to join it in a query; the one-argument constructor
 * chooses an inner join.
 */
using System.Data;

namespace Mivotor.Chromeleon.Data.Server
{
  public class JoinedTable // Not internal: appears in public interfaces
  {
    public JoinedTable(DataTable table)
      : this(table, TableJoinType.InnerJoin)
    {
    }

    public JoinedTable(DataTable table, TableJoinType joinType)
    {
      this.Table = table;
      this.JoinType = joinType;
    }

    public DataTable Table { get; set; }

    public TableJoinType JoinType { get; set; }
  }
}
