using System.Windows.Forms;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    // The designer part of SequenceEditorViewControl, which no piece of the control held: it creates the
    // controls and menus the pieces declare and joins them to the handlers the pieces hold. Written from
    // those fields and handlers (038).
    public partial class SequenceEditorViewControl
    {
        private void InitializeComponent()
        {
            m_GridGroupingControl = new SequenceEditorGridGroupingControl();
            m_TableContextMenuStrip = new ContextMenuStrip();
            m_OpenToolStripMenuItem = new ToolStripMenuItem();
            m_InstrumentMethodToolStripMenuItem = new ToolStripMenuItem();
            m_InstrumentAuditTrailMenuItem = new ToolStripMenuItem();
            m_ProcessingMethodToolStripMenuItem = new ToolStripMenuItem();
            m_OpenSubMenuChannelsSeparator = new ToolStripSeparator();
            m_AllChannelsToolStripMenuItem = new ToolStripMenuItem();
            m_OpenWithToolStripMenuItem = new ToolStripMenuItem();
            m_OpenWithDropDownTop = new ToolStripMenuItem();
            m_CompareToolStripMenuItem = new ToolStripMenuItem();
            m_ComparisionDropDownTop = new ToolStripMenuItem();
            m_UndoToolStripMenuItem = new ToolStripMenuItem();
            m_RedoToolStripMenuItem = new ToolStripMenuItem();
            m_CopyToolStripMenuItem = new ToolStripMenuItem();
            m_PasteToolStripMenuItem = new ToolStripMenuItem();
            m_InsertToolStripMenuItem = new ToolStripMenuItem();
            m_DeleteToolStripMenuItem = new ToolStripMenuItem();
            m_FillColumnStripMenuItem = new ToolStripMenuItem();
            m_TableContextToolStripSeparatorEditItems = new ToolStripSeparator();
            m_MenuItemLockInjections = new ToolStripMenuItem();
            m_MenuItemUnlockInjections = new ToolStripMenuItem();
            m_MenuItemFixRunningSequence = new ToolStripMenuItem();
            m_ShowAuditTrailToolStripMenuItem = new ToolStripMenuItem();
            m_PrintMenuItem = new ToolStripMenuItem();
            m_ExportMenuItem = new ToolStripMenuItem();
            m_ColumnHeaderContextMenuStrip = new ContextMenuStrip();
            m_ColumnManagerMenuItem = new ToolStripMenuItem();
            m_ShowGroupAreaToolStripMenuItem = new ToolStripMenuItem();
            m_OptimizeColumnWidthsMenuItem = new ToolStripMenuItem();
            m_OptimizeRowHeightsMenuItem = new ToolStripMenuItem();
            m_CustomColumnsToolStripMenuItem = new ToolStripMenuItem();
            m_InsertCustomInjectionColumn = new ToolStripMenuItem();
            m_InsertReportColumnToolStripMenuItem = new ToolStripMenuItem();
            m_ModifyCustomColumnToolStripMenuItem = new ToolStripMenuItem();
            m_DeleteCustomColumnToolStripMenuItem = new ToolStripMenuItem();
            m_ChromatogramChannelsContextMenu = new ContextMenuStrip();
            m_AddNewRowContextMenuStrip = new ContextMenuStrip();
            m_PasteAddNewRowToolStripMenuItem = new ToolStripMenuItem();
            m_StatisticsContextMenuStrip = new ContextMenuStrip();
            m_CopyStatToolStripMenuItem = new ToolStripMenuItem();
            components = new System.ComponentModel.Container();
            m_InstrumentConnectionManager = new Mivotor.Chromeleon.UserInterface.InstrumentControls.InstrumentConnectionManager(components);
            SuspendLayout();

            // the connection to the sequence's instrument (made when a sequence is shown)
            m_InstrumentConnectionManager.ConnectionCompleted += OnInstrumentConnectionCompleted;

            // the injection table
            m_GridGroupingControl.Name = "m_GridGroupingControl";
            m_GridGroupingControl.Dock = DockStyle.Fill;
            // The row for new injections stands below them: the editor's row arithmetic (fill, paste, insert) takes
            // the records to lie right below the caption and the column headers.
            m_GridGroupingControl.TopLevelGroupOptions.ShowAddNewRecordBeforeDetails = false;
            m_GridGroupingControl.TopLevelGroupOptions.ShowAddNewRecordAfterDetails = true;
            m_GridGroupingControl.ContextMenuStrip = m_TableContextMenuStrip;
            m_GridGroupingControl.QueryCellStyleInfo += OnQueryCellStyleInfo;
            m_GridGroupingControl.QueryValue += OnGridQueryValue;
            m_GridGroupingControl.SaveValue += OnGridSaveValue;
            m_GridGroupingControl.RecordValueChanging += OnRecordValueChanging;
            m_GridGroupingControl.TableControlCellDoubleClick += OnCellDoubleClick;
            m_GridGroupingControl.TableControlCurrentCellErrorMessage += OnCurrentCellErrorMessage;
            m_GridGroupingControl.TableControlCurrentCellKeyDown += OnCurrentCellKeyDown;
            m_GridGroupingControl.TableControlCurrentCellStartEditing += OnCurrentCellStartEditing;
            m_GridGroupingControl.TableControlCurrentCellActivated += OnTableControlCurrentCellActivated;
            m_GridGroupingControl.TableControlMouseDown += OnTableControlMouseDown;
            m_GridGroupingControl.CommandKeyDown += OnGridCommandKeyDown;
            m_GridGroupingControl.CurrentRecordContextChange += OnCurrentRecordContextChange;

            // the injections' context menu
            m_OpenToolStripMenuItem.Name = "m_OpenToolStripMenuItem";
            m_OpenToolStripMenuItem.Text = "Open";
            m_OpenToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[]
            {
                m_InstrumentMethodToolStripMenuItem, m_InstrumentAuditTrailMenuItem, m_ProcessingMethodToolStripMenuItem,
                m_OpenSubMenuChannelsSeparator, m_AllChannelsToolStripMenuItem
            });
            m_OpenToolStripMenuItem.DropDownOpening += OnOpenDropDownOpening;
            m_InstrumentMethodToolStripMenuItem.Name = "m_InstrumentMethodToolStripMenuItem";
            m_InstrumentMethodToolStripMenuItem.Text = "Instrument Method";
            m_InstrumentMethodToolStripMenuItem.Click += OnInstrumentMethodMenuItemClick;
            m_InstrumentAuditTrailMenuItem.Name = "m_InstrumentAuditTrailMenuItem";
            m_InstrumentAuditTrailMenuItem.Text = "Instrument Audit Trail";
            m_InstrumentAuditTrailMenuItem.Click += OnInstrumentAuditTrailMenuItemClick;
            m_ProcessingMethodToolStripMenuItem.Name = "m_ProcessingMethodToolStripMenuItem";
            m_ProcessingMethodToolStripMenuItem.Text = "Processing Method";
            m_ProcessingMethodToolStripMenuItem.Click += OnProcessingMethodMenuItemClick;
            m_OpenSubMenuChannelsSeparator.Name = "m_OpenSubMenuChannelsSeparator";
            m_AllChannelsToolStripMenuItem.Name = "m_AllChannelsToolStripMenuItem";
            m_AllChannelsToolStripMenuItem.Text = "All Channels";
            m_AllChannelsToolStripMenuItem.Click += OnAllChannelsMenuItemClick;
            m_OpenWithToolStripMenuItem.Name = "m_OpenWithToolStripMenuItem";
            m_OpenWithToolStripMenuItem.Text = "Open With";
            m_OpenWithToolStripMenuItem.DropDownItems.Add(m_OpenWithDropDownTop);
            m_OpenWithDropDownTop.Name = "m_OpenWithDropDownTop";
            m_CompareToolStripMenuItem.Name = "m_CompareToolStripMenuItem";
            m_CompareToolStripMenuItem.Text = "Compare";
            m_CompareToolStripMenuItem.DropDownItems.Add(m_ComparisionDropDownTop);
            m_CompareToolStripMenuItem.DropDownOpening += OnCompareDropDownOpening;
            m_ComparisionDropDownTop.Name = "m_ComparisionDropDownTop";
            m_UndoToolStripMenuItem.Name = "m_UndoToolStripMenuItem";
            m_UndoToolStripMenuItem.Text = "Undo";
            m_UndoToolStripMenuItem.Click += (sender, e) => this.OnClickUndo(sender, e);
            m_RedoToolStripMenuItem.Name = "m_RedoToolStripMenuItem";
            m_RedoToolStripMenuItem.Text = "Redo";
            m_RedoToolStripMenuItem.Click += (sender, e) => this.OnClickRedo(sender, e);
            m_CopyToolStripMenuItem.Name = "m_CopyToolStripMenuItem";
            m_CopyToolStripMenuItem.Text = "Copy";
            m_CopyToolStripMenuItem.Click += OnCopyMenuItemClick;
            m_PasteToolStripMenuItem.Name = "m_PasteToolStripMenuItem";
            m_PasteToolStripMenuItem.Text = "Paste";
            m_PasteToolStripMenuItem.Click += OnPasteMenuItemClick;
            m_InsertToolStripMenuItem.Name = "m_InsertToolStripMenuItem";
            m_InsertToolStripMenuItem.Text = "Insert";
            m_InsertToolStripMenuItem.Click += OnInsertContextMenuItemClick;
            m_DeleteToolStripMenuItem.Name = "m_DeleteToolStripMenuItem";
            m_DeleteToolStripMenuItem.Text = "Delete";
            m_DeleteToolStripMenuItem.Click += OnDeleteToolStripMenuItemClick;
            m_FillColumnStripMenuItem.Name = "m_FillColumnStripMenuItem";
            m_FillColumnStripMenuItem.Text = "Fill Column";
            m_FillColumnStripMenuItem.Click += OnFillColumnMenuItemClick;
            m_TableContextToolStripSeparatorEditItems.Name = "m_TableContextToolStripSeparatorEditItems";
            m_MenuItemLockInjections.Name = "m_MenuItemLockInjections";
            m_MenuItemLockInjections.Text = "Lock";
            m_MenuItemLockInjections.Click += OnLockInjections;
            m_MenuItemUnlockInjections.Name = "m_MenuItemUnlockInjections";
            m_MenuItemUnlockInjections.Text = "Unlock";
            m_MenuItemUnlockInjections.Click += OnUnlockInjections;
            m_MenuItemFixRunningSequence.Name = "m_MenuItemFixRunningSequence";
            m_MenuItemFixRunningSequence.Text = "Fix Running Sequence";
            m_MenuItemFixRunningSequence.Click += OnFixRunningSequence;
            m_ShowAuditTrailToolStripMenuItem.Name = "m_ShowAuditTrailToolStripMenuItem";
            m_ShowAuditTrailToolStripMenuItem.Text = "Audit Trail";
            m_ShowAuditTrailToolStripMenuItem.Click += OnShowAuditTrailClick;
            m_PrintMenuItem.Name = "m_PrintMenuItem";
            m_PrintMenuItem.Text = "Print";
            m_PrintMenuItem.Click += OnPrintMenuItemClick;
            m_ExportMenuItem.Name = "m_ExportMenuItem";
            m_ExportMenuItem.Text = "Export";
            m_ExportMenuItem.Click += OnExportMenuItemClick;
            m_TableContextMenuStrip.Name = "m_TableContextMenuStrip";
            m_TableContextMenuStrip.Items.AddRange(new ToolStripItem[]
            {
                m_OpenToolStripMenuItem, m_OpenWithToolStripMenuItem, m_CompareToolStripMenuItem, m_UndoToolStripMenuItem,
                m_RedoToolStripMenuItem, m_CopyToolStripMenuItem, m_PasteToolStripMenuItem, m_InsertToolStripMenuItem,
                m_DeleteToolStripMenuItem, m_FillColumnStripMenuItem, m_TableContextToolStripSeparatorEditItems,
                m_MenuItemLockInjections, m_MenuItemUnlockInjections, m_MenuItemFixRunningSequence,
                m_ShowAuditTrailToolStripMenuItem, m_PrintMenuItem, m_ExportMenuItem
            });
            m_TableContextMenuStrip.Opening += OnInjectionsContextMenuStripOpening;

            // the column headers' context menu
            m_ColumnManagerMenuItem.Name = "m_ColumnManagerMenuItem";
            m_ColumnManagerMenuItem.Text = "Column Manager";
            m_ColumnManagerMenuItem.Click += OnColumnManagerMenuItem;
            m_ShowGroupAreaToolStripMenuItem.Name = "m_ShowGroupAreaToolStripMenuItem";
            m_ShowGroupAreaToolStripMenuItem.Text = "Show Group Area";
            m_ShowGroupAreaToolStripMenuItem.Click += OnShowGroupAreaToolStripMenuItemClick;
            m_OptimizeColumnWidthsMenuItem.Name = "m_OptimizeColumnWidthsMenuItem";
            m_OptimizeColumnWidthsMenuItem.Text = "Optimize Column Widths";
            m_OptimizeColumnWidthsMenuItem.Click += OnOptimizeColumnWidths;
            m_OptimizeRowHeightsMenuItem.Name = "m_OptimizeRowHeightsMenuItem";
            m_OptimizeRowHeightsMenuItem.Text = "Optimize Row Heights";
            m_OptimizeRowHeightsMenuItem.Click += OnOptimizeRowHeights;
            m_CustomColumnsToolStripMenuItem.Name = "m_CustomColumnsToolStripMenuItem";
            m_CustomColumnsToolStripMenuItem.Text = "Custom Columns";
            m_CustomColumnsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[]
            {
                m_InsertCustomInjectionColumn, m_InsertReportColumnToolStripMenuItem, m_ModifyCustomColumnToolStripMenuItem,
                m_DeleteCustomColumnToolStripMenuItem
            });
            m_CustomColumnsToolStripMenuItem.DropDownOpening += OnCustomColumnDropDownOpening;
            m_CustomColumnsToolStripMenuItem.DropDownOpened += OnCustomColumnDropDownOpened;
            m_CustomColumnsToolStripMenuItem.DropDownClosed += OnCustomColumnDropDownClosed;
            m_InsertCustomInjectionColumn.Name = "m_InsertCustomInjectionColumn";
            m_InsertCustomInjectionColumn.Text = "Insert Custom Variable";
            m_InsertCustomInjectionColumn.Click += OnInsertCustomInjectionColumn;
            m_InsertReportColumnToolStripMenuItem.Name = "m_InsertReportColumnToolStripMenuItem";
            m_InsertReportColumnToolStripMenuItem.Text = "Insert Report Column";
            m_InsertReportColumnToolStripMenuItem.Click += OnInsertReportColumn;
            m_ModifyCustomColumnToolStripMenuItem.Name = "m_ModifyCustomColumnToolStripMenuItem";
            m_ModifyCustomColumnToolStripMenuItem.Text = "Modify";
            m_ModifyCustomColumnToolStripMenuItem.Click += OnEditCustomColumn;
            m_DeleteCustomColumnToolStripMenuItem.Name = "m_DeleteCustomColumnToolStripMenuItem";
            m_DeleteCustomColumnToolStripMenuItem.Text = "Delete";
            m_DeleteCustomColumnToolStripMenuItem.Click += OnDeleteCustomColumn;
            m_ColumnHeaderContextMenuStrip.Name = "m_ColumnHeaderContextMenuStrip";
            m_ColumnHeaderContextMenuStrip.Items.AddRange(new ToolStripItem[]
            {
                m_ColumnManagerMenuItem, m_ShowGroupAreaToolStripMenuItem, m_OptimizeColumnWidthsMenuItem,
                m_OptimizeRowHeightsMenuItem, m_CustomColumnsToolStripMenuItem
            });
            m_ColumnHeaderContextMenuStrip.Opening += OnColumnHeaderContextMenuOpening;

            // the mini plots' channels (their items come with the injection), the new row's and the statistics' menus
            m_ChromatogramChannelsContextMenu.Name = "m_ChromatogramChannelsContextMenu";
            m_ChromatogramChannelsContextMenu.Opening += OnChannelsContextMenuOpening;
            m_ChromatogramChannelsContextMenu.ItemClicked += OnChannelsContextMenuItemClicked;
            m_PasteAddNewRowToolStripMenuItem.Name = "m_PasteAddNewRowToolStripMenuItem";
            m_PasteAddNewRowToolStripMenuItem.Text = "Paste";
            m_PasteAddNewRowToolStripMenuItem.Click += OnPasteMenuItemClick;
            m_AddNewRowContextMenuStrip.Name = "m_AddNewRowContextMenuStrip";
            m_AddNewRowContextMenuStrip.Items.Add(m_PasteAddNewRowToolStripMenuItem);
            m_CopyStatToolStripMenuItem.Name = "m_CopyStatToolStripMenuItem";
            m_CopyStatToolStripMenuItem.Text = "Copy";
            m_CopyStatToolStripMenuItem.Click += OnCopyMenuItemClick;
            m_StatisticsContextMenuStrip.Name = "m_StatisticsContextMenuStrip";
            m_StatisticsContextMenuStrip.Items.Add(m_CopyStatToolStripMenuItem);

            Controls.Add(m_GridGroupingControl);
            Name = "SequenceEditorViewControl";
            ResumeLayout(false);
        }
    }
}
