using System.Windows.Forms;
using System.Drawing;

namespace Mivotor.AdminConsole.UserManager.Tags
{
    /// <summary>
    /// A ListView which provides the 'Read-Only Rows' feature.
    /// If a ListViewItem's ForeColor property equals ListViewReadOnlyRows.ReadOnlyColor it will show ReadOnly behavior:
    /// as soon as it gets selected through the UI, it is deselected again.
    /// </summary>
    public class ListViewReadOnlyRows : System.Windows.Forms.ListView{

        #region consturctor
        public ListViewReadOnlyRows() : base() {
            
        }
        #endregion

        #region public static color member readable and writeable property
        /// <summary>
        /// This property is used to check for each item in OnItemSelectionChanged(ListViewItemSelectionChangedEventArgs) if it is read-only. 
        /// </summary>
        public static System.Drawing.Color ReadOnlyColor = System.Drawing.Color.Gray;
        #endregion

        #region protected overriden MEthods
        protected override void OnItemSelectionChanged(ListViewItemSelectionChangedEventArgs e) {
            // Rows in the read-only colour are deselected at once and their selection event is not
            // raised to handlers.
            if (e.Item.ForeColor == ReadOnlyColor) {
                e.Item.Selected = false;
            } else {
                base.OnItemSelectionChanged(e);
            }
        }
        #endregion
    }
}
