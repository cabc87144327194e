/*
 * Pairs a DataColumn with a join type and gives the pair value equality, so two instances with the
 * same column object and join type compare equal and hash alike; the one-argument constructor
 * chooses an inner join.
 */
using System.Data;
using System.Globalization;

namespace Mivotor.Chromeleon.Data.Server
{
  public class JoinedTableColumn // Not internal: appears in public interfaces
  {
    public JoinedTableColumn(DataColumn column)
      : this(column, TableJoinType.InnerJoin)
    {
    }

    public JoinedTableColumn(DataColumn column, TableJoinType joinType)
    {
      this.Column = column;
      this.JoinType = joinType;
    }

    public DataColumn Column { get; set; }

    public TableJoinType JoinType { get; set; }

    public override string ToString()
    {
      return string.Format(
               CultureInfo.InvariantCulture,
               "{{{0} - {1}}}",
               this.Column, this.JoinType);
    }

    public override bool Equals(object obj)
    {
      var other = obj as JoinedTableColumn;
      if (other == null)
      {
        return false;
      }
      // DataColumn has no == overload, so columns match only when they are the same object.
      return this.Column == other.Column && this.JoinType == other.JoinType;
    }

    public override int GetHashCode()
    {
      return this.Column.GetHashCode() ^ this.JoinType.GetHashCode();
    }
  }
}
