// Written from the callers in 044 (the instrument view's panel menus, MenuItemCreator): a tree of entries shown in
// a drop-down menu; choosing a node picks its entry (the owner handles AfterSelect) and closes the drop-down.
using System;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Common.Controls
{
    public class TreeViewAdvDropDownItem : TreeViewAdv
    {
        public TreeViewAdvDropDownItem()
        {
            AfterSelect += OnNodeSelected;
        }

        /// <summary>Closes the drop-down the tree is shown in once a node is chosen.</summary>
        private void OnNodeSelected(object sender, EventArgs e)
        {
            if (SelectedNode == null)
                return;
            for (Control parent = Parent; parent != null; parent = parent.Parent)
            {
                var dropDown = parent as ToolStripDropDown;
                if (dropDown != null)
                {
                    dropDown.Close(ToolStripDropDownCloseReason.ItemClicked);
                    break;
                }
            }
        }
    }
}
