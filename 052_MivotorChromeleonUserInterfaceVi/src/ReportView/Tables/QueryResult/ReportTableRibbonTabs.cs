/*
 * Ribbon panel for a query-result table. It holds a show-column-names check box, plus a launcher
 * and a context-menu item that both open the table's property window. The command target is
 * wrapped in a ChangeCommandTargetLink, whose StatusChanged event refreshes the check box when the
 * table reports a "Properties" status change. Ticking the box sends a SetShowColumnNames command
 * back through ReportTableCommands. Assigning ChangeCommandTarget re-initialises the accelerator
 * keys and refreshes the controls.
 */
using System;
using System.Data.OleDb;
using System.Windows.Forms;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;
using Mivotor.Common.ReportFormula;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.QueryResult
{
	/// <summary>
	/// This is a ribbon for a ReportTable which is rendered as a QueryResultTable
	/// </summary>
	public partial class ReportTableRibbonTabs : ReportTableRibbon
	{
		#region Construction and Destruction
        private ChangeCommandTargetLink m_CommandTarget;

		public ReportTableRibbonTabs()
		{
            InitializeComponent();
		}
		#endregion

        #region IReportTableRibbon overrides
        public override RibbonPanelMergeContainer TableRibbonPanel
        {
            get { return ribbonPanelMergeContainer; }
        }

        public override IChangeCommandTarget ChangeCommandTarget
        {
            // Null until a target is first assigned.
            get { return (m_CommandTarget == null) ? null : m_CommandTarget.CommandTarget; }
            set
            {
                // The first assignment creates the link and subscribes exactly once. Later
                // assignments reuse the link, and re-assigning the same target returns early,
                // skipping the refresh.
                if (m_CommandTarget == null)
                {
                    m_CommandTarget = new ChangeCommandTargetLink(value);
                    m_CommandTarget.StatusChanged+= new EventHandler<StatusChangedEventArgs>(CommandTarget_StatusChanged);
                }
                else if (m_CommandTarget.CommandTarget == value)
                    return;
                
                m_CommandTarget.CommandTarget = value;
                InitAcceleratorKeys();
                UpdateAllControls(); 
            }
        }

        public override Syncfusion.Windows.Forms.Tools.XPMenus.BarItems PrinterLayoutContextMenuItems
        {
            get { return popupMenuPrinterLayout.ParentBarItem.Items; }
        }
        #endregion

	    private void CommandTarget_StatusChanged(object sender, StatusChangedEventArgs e)
        {
           // Reacts only to the properties status. Other status changes leave the controls alone.
           if (e.StatusId == ReportTableCommands.StatusChanged_Properties) 
               UpdateAllControls();
        }

	    private void UpdateAllControls()
	    {
	        // Requires ChangeCommandTarget to be set, since the properties are read through the
	        // target's status query.
	        var p = ReportTableCommands.GetProperties(ChangeCommandTarget);
	        showColumnNamesCheckBox.Checked = p.ShowColumnNames;
	    }

        protected override void InitAcceleratorKeys(SuperAccelerator accelerator)
        {
            // "TT" selects the ribbon tab and "S" toggles the check box.
            accelerator.SetAccelerator(TabItem, "TT");
            accelerator.SetAccelerator(showColumnNamesCheckBox, "S");
        }

        private void tableOptionsToolStrip_LauncherClick(object sender, EventArgs e)
        {
            // Page 0 is the only page ReportTable.CreateTableProperties adds.
            ReportTableExtensions.ShowTableProperties(ChangeCommandTarget, 0);
        }

        private void showColumnNamesCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Sends the box's new state as a command. If it equals the stored value, the property
            // setter raises no Changed, so no re-render follows.
            ReportTableCommands.SetShowColumnNames(ChangeCommandTarget, showColumnNamesCheckBox.Checked);      
        }

        #region PopupMenu methods
        private void printerLayoutReportTablePropertiesMenuItem_Click(object sender, EventArgs e)
        {
            // The handler acts only when the click came from its own menu item.
            if (sender == printerLayoutReportTablePropertiesMenuItem)
            {
                ReportTableExtensions.ShowTableProperties(ChangeCommandTarget, 0);
            }
        }
        #endregion
    }
}
