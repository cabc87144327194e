// Written from the callers in 038.
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager
{
    /// <summary>
    /// Manages the custom variable and report columns of a grid. Shell: its instance members (column
    /// selection, the custom column commands' state, the summary rows) are still to be written from
    /// their callers (see 038's report).
    /// </summary>
    public class CustomColumnManager
    {
        /// <summary>Whether <paramref name="column"/> shows a custom variable (its caption starts with the custom column prefix).</summary>
        public static bool IsCustomFieldColumn(GridColumnDescriptor column)
        {
            return column != null && column.HeaderText != null
                && column.HeaderText.StartsWith(ColumnVisibilityManagement.CustomColumnPrefix, System.StringComparison.Ordinal);
        }
    }
}
