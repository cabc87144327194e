/*
 * Adds a Rename command to the context menu of a single report-template entry and applies the
 * chosen name to the underlying data item and to the node's text. AddExtraContextMenuItems builds
 * the menu item, its Click handler opens a renaming dialog, and Dispose unhooks and releases it.
 */
using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout
{
    internal class ReportTemplateNavigatorItem : FileNavigatorItem
    {
        #region Fields

        private ToolStripMenuItem m_RenameMenuItem;

        #endregion Fields

        #region Constructors

        public ReportTemplateNavigatorItem(IDataPresentationEnvironment environment, FileData fileData, bool hasSaveButton, IDataPresentationDataItems dataItems, FileNavigatorCaptionItem parent) : base(environment, fileData, hasSaveButton, dataItems, parent)
        {
            
        }

        #endregion Constructors

        #region Methods

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // The field stays null if the menu was never built. Nulling it after release lets a
            // repeated Dispose skip this block.
            if (m_RenameMenuItem != null)
            {
                m_RenameMenuItem.Click -= OnRenameMenuItemOnClick;

                m_RenameMenuItem.Dispose();
                m_RenameMenuItem = null;
            }
        }

        protected override void AddExtraContextMenuItems()
        {
            base.AddExtraContextMenuItems();

            // Created after the base items, so Rename is appended below them. Its enabled state
            // reflects CanRename at the moment the menu is built.
            m_RenameMenuItem = new ToolStripMenuItem(Resources.ReportTemplateNavContextMenu_Rename);
            m_RenameMenuItem.Click += OnRenameMenuItemOnClick;
            ContextMenu.Items.Add(m_RenameMenuItem);

            m_RenameMenuItem.Enabled = FileData.CanRename;
        }

        private void OnRenameMenuItemOnClick(object sender, EventArgs eventArgs)
        {
            // The dialog receives the item's parent and current name. The using block disposes the
            // dialog whether or not the user confirms.
            using (ReportTemplateRenamingDialog dlg = new ReportTemplateRenamingDialog(FileData.DataItem.Parent, FileData.DataItem.Name))
            {
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    FileData.DataItem.Name = dlg.NewName;
                    // The node text is read back from the data item after the assignment, so it
                    // shows whatever name the item now holds.
                    Text = FileData.DataItem.Name;
                }
            }
        }
        #endregion Methods
    }
}
