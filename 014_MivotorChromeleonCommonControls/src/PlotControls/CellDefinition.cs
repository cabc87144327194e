/*
 * Holds the description of one table cell: a column key, a row key, a display name and a cell
 * type. All four are set in the constructor and are read-only from outside.
 */
namespace Mivotor.Chromeleon.CommonControls.PlotControls
{
  using System;

  internal class CellDefinition
  {
    /// <summary>
    /// Shared column-header cell whose keys are Guid.Empty and whose name is empty.
    /// </summary>
    public static CellDefinition EmptyHeader = new CellDefinition(Guid.Empty, Guid.Empty, string.Empty, CellType.ColumnHeader);

    //
    // Public Methods
    //

    public CellDefinition(Guid columnKey, Guid rowKey, string name, CellType type)
    {
      ColumnKey = columnKey;
      RowKey = rowKey;
      Name = name;
      Type = type;
    }

    //
    // Public Properties
    //

    public Guid ColumnKey { get; private set; }
    public Guid RowKey { get; private set; }
    public string Name { get; private set; }
    public CellType Type { get; private set; }
  }
}
