/*
 * Wraps a TimeRangeType for a combo box. ToString returns the name computed once in the
 * constructor, so a later change to Type leaves Name as it was.
 */
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.AdminConsole.UserManager.Common
{
  /// <summary>
  /// item in edit combobox for "time range"
  /// </summary>
  internal class ComboBoxTimeRangeTypeItem
  {
    public ComboBoxTimeRangeTypeItem(TimeRangeType type)
    {
      Type = type;
      Name = TimeRange.TimeRangeTypeSingularOrPluralName(type);
    }

    public string Name { get; set; }

    public TimeRangeType Type { get; set; }

    public override string ToString()
    {
      return Name;
    }
  }
}
