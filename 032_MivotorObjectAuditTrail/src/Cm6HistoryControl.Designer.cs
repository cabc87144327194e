using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Mivotor.Chromeleon.Help;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.ObjectAuditTrail
{
    partial class Cm6HistoryControl
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Cm6HistoryControl));
            Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor gridColumnDescriptor1 = new Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor();
            Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor gridColumnDescriptor2 = new Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor();
            Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor gridColumnDescriptor3 = new Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor();
            Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor gridColumnDescriptor4 = new Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor();
            Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor gridColumnDescriptor5 = new Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor();
            Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor gridColumnDescriptor6 = new Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor();
            Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor gridColumnDescriptor7 = new Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor();
            Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor gridColumnDescriptor8 = new Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor();
            Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor gridColumnDescriptor9 = new Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor();
            Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor gridColumnDescriptor10 = new Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor();
            Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor gridColumnDescriptor11 = new Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor();
            Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor gridColumnDescriptor12 = new Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor();
            this.m_ToolStripLabelFind = new System.Windows.Forms.ToolStripLabel();
            this.m_GridControlEntries = new Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl();
            this.m_ToolStripButtonFindPrevious = new System.Windows.Forms.ToolStripButton();
            this.m_ToolStripButtonFindNext = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.m_ToolStripButtonGrouping = new System.Windows.Forms.ToolStripButton();
            this.m_ToolStripButtonHelp = new System.Windows.Forms.ToolStripButton();
            this.m_ContextMenu = new Syncfusion.Windows.Forms.Tools.ContextMenuStripEx(this.components);
            this.m_ContextMenuItemCompare = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ContextMenuItemShowAuditTrail = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ContextMenuItemRefresh = new System.Windows.Forms.ToolStripMenuItem();
            this.m_HelpProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(this.components);
            this.m_ToolStripEx = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.m_ToolStripButtonEnableFilters = new System.Windows.Forms.ToolStripButton();
            this.m_ToolStripButtonClearFilters = new System.Windows.Forms.ToolStripButton();
            this.m_ToolStripTextBoxFindText = new Mivotor.Common.Controls.ToolStripGridTextFinder();
            this.m_ErrorMessage = new System.Windows.Forms.Label();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.m_GridControlDetails = new Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_GridControlEntries)).BeginInit();
            this.m_ContextMenu.SuspendLayout();
            this.m_ToolStripEx.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_GridControlDetails)).BeginInit();
            this.SuspendLayout();
            // 
            // m_ToolStripLabelFind
            // 
            this.m_ToolStripLabelFind.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_ToolStripLabelFind.Image = global::Mivotor.ObjectAuditTrail.Properties.Resources.Find_16x16;
            this.m_ToolStripLabelFind.Name = "m_ToolStripLabelFind";
            resources.ApplyResources(this.m_ToolStripLabelFind, "m_ToolStripLabelFind");
            // 
            // m_GridControlEntries
            // 
            this.m_HelpProvider.SetAssociatedHelpTopic(this.m_GridControlEntries, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_GridControlEntries.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.m_GridControlEntries, "m_GridControlEntries");
            this.m_GridControlEntries.GridOfficeScrollBars = Syncfusion.Windows.Forms.OfficeScrollBars.Single;
            this.m_GridControlEntries.GridVisualStyles = Syncfusion.Windows.Forms.GridVisualStyles.Metro;
            this.m_GridControlEntries.IsDynamicData = false;
            this.m_GridControlEntries.Name = "m_GridControlEntries";
            this.m_GridControlEntries.NestedTableGroupOptions.ShowCaption = true;
            this.m_GridControlEntries.Office2007ScrollBars = true;
            this.m_GridControlEntries.Office2007ScrollBarsColorScheme = ((Syncfusion.Windows.Forms.Office2007ColorScheme)(-1));
            this.m_GridControlEntries.TableDescriptor.AllowNew = false;
            this.m_GridControlEntries.TableDescriptor.AllowRemove = false;
            this.m_GridControlEntries.TableDescriptor.Appearance.AnyRecordFieldCell.CellType = "Static";
            this.m_GridControlEntries.TableDescriptor.ChildGroupOptions.ShowCaption = true;
            this.m_GridControlEntries.TableDescriptor.ChildGroupOptions.ShowCaptionPlusMinus = true;
            gridColumnDescriptor1.AllowFilter = true;
            resources.ApplyResources(gridColumnDescriptor1, "gridColumnDescriptor1");
            gridColumnDescriptor1.MappingName = MAPID_NAME;
            gridColumnDescriptor1.Name = "ColName";
            gridColumnDescriptor1.ReadOnly = true;
            gridColumnDescriptor1.Width = 240;
            gridColumnDescriptor2.AllowFilter = true;
            resources.ApplyResources(gridColumnDescriptor2, "gridColumnDescriptor2");
            gridColumnDescriptor2.MappingName = MAPID_VERSION;
            gridColumnDescriptor2.Name = "ColVersion";
            gridColumnDescriptor2.ReadOnly = true;
            gridColumnDescriptor3.AllowDropDownCell = false;
            gridColumnDescriptor3.AllowFilter = true;
            gridColumnDescriptor3.AllowGroupByColumn = true;
            gridColumnDescriptor3.Appearance.AnyRecordFieldCell.Format = "G";
            resources.ApplyResources(gridColumnDescriptor3, "gridColumnDescriptor3");
            gridColumnDescriptor3.MappingName = MAPID_TIME;
            gridColumnDescriptor3.Name = "ColDateTime";
            gridColumnDescriptor3.ReadOnly = true;
            gridColumnDescriptor3.Width = 120;
            gridColumnDescriptor4.AllowFilter = true;
            resources.ApplyResources(gridColumnDescriptor4, "gridColumnDescriptor4");
            gridColumnDescriptor4.MappingName = MAPID_OPERATOR;
            gridColumnDescriptor4.Name = "ColOperator";
            gridColumnDescriptor4.ReadOnly = true;
            gridColumnDescriptor4.Width = 80;
            gridColumnDescriptor5.AllowFilter = true;
            resources.ApplyResources(gridColumnDescriptor5, "gridColumnDescriptor5");
            gridColumnDescriptor5.MappingName = MAPID_OPERATION;
            gridColumnDescriptor5.Name = "ColOperation";
            gridColumnDescriptor5.ReadOnly = true;
            gridColumnDescriptor5.Width = 80;
            gridColumnDescriptor6.AllowFilter = true;
            resources.ApplyResources(gridColumnDescriptor6, "gridColumnDescriptor6");
            gridColumnDescriptor6.MappingName = MAPID_COMMENT;
            gridColumnDescriptor6.Name = "ColComment";
            gridColumnDescriptor6.ReadOnly = true;
            gridColumnDescriptor6.Width = 200;
            this.m_GridControlEntries.TableDescriptor.Columns.AddRange(new Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor[] {
            gridColumnDescriptor1,
            gridColumnDescriptor2,
            gridColumnDescriptor3,
            gridColumnDescriptor4,
            gridColumnDescriptor5,
            gridColumnDescriptor6});
            this.m_GridControlEntries.TableDescriptor.TableOptions.ListBoxSelectionColorOptions = Syncfusion.Windows.Forms.Grid.Grouping.GridListBoxSelectionColorOptions.IgnoreCurrentCellStyle;
            this.m_GridControlEntries.TableDescriptor.TableOptions.ListBoxSelectionCurrentCellOptions = Syncfusion.Windows.Forms.Grid.Grouping.GridListBoxSelectionCurrentCellOptions.None;
            this.m_GridControlEntries.TableDescriptor.TableOptions.ListBoxSelectionMode = System.Windows.Forms.SelectionMode.One;
            this.m_GridControlEntries.TableDescriptor.TopLevelGroupOptions.ShowCaption = false;
            this.m_GridControlEntries.TableDescriptor.VisibleColumns.AddRange(new Syncfusion.Windows.Forms.Grid.Grouping.GridVisibleColumnDescriptor[] {
            new Syncfusion.Windows.Forms.Grid.Grouping.GridVisibleColumnDescriptor("ColName"),
            new Syncfusion.Windows.Forms.Grid.Grouping.GridVisibleColumnDescriptor("ColVersion"),
            new Syncfusion.Windows.Forms.Grid.Grouping.GridVisibleColumnDescriptor("ColDateTime"),
            new Syncfusion.Windows.Forms.Grid.Grouping.GridVisibleColumnDescriptor("ColOperator"),
            new Syncfusion.Windows.Forms.Grid.Grouping.GridVisibleColumnDescriptor("ColOperation"),
            new Syncfusion.Windows.Forms.Grid.Grouping.GridVisibleColumnDescriptor("ColComment")});
            this.m_GridControlEntries.TableOptions.RecordRowHeight = 18;
            this.m_GridControlEntries.TableOptions.ShowRowHeader = false;
            this.m_GridControlEntries.TableOptions.ShowTableIndent = true;
            this.m_GridControlEntries.VersionInfo = "6.303.0.30";
            this.m_GridControlEntries.SelectedRecordsChanged += new Syncfusion.Grouping.SelectedRecordsChangedEventHandler(this.GridControlEntries_SelectedRecordsChanged);
            // 
            // m_ToolStripButtonFindPrevious
            // 
            this.m_ToolStripButtonFindPrevious.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_ToolStripButtonFindPrevious.Image = global::Mivotor.ObjectAuditTrail.Properties.Resources.FindPrevious_16x16;
            resources.ApplyResources(this.m_ToolStripButtonFindPrevious, "m_ToolStripButtonFindPrevious");
            this.m_ToolStripButtonFindPrevious.Name = "m_ToolStripButtonFindPrevious";
            this.m_ToolStripButtonFindPrevious.Click += new System.EventHandler(this.m_ToolStripButtonFindPrevious_Click);
            // 
            // m_ToolStripButtonFindNext
            // 
            this.m_ToolStripButtonFindNext.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_ToolStripButtonFindNext.Image = global::Mivotor.ObjectAuditTrail.Properties.Resources.FindNext_16x16;
            resources.ApplyResources(this.m_ToolStripButtonFindNext, "m_ToolStripButtonFindNext");
            this.m_ToolStripButtonFindNext.Name = "m_ToolStripButtonFindNext";
            this.m_ToolStripButtonFindNext.Click += new System.EventHandler(this.m_ToolStripButtonFindNext_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // m_ToolStripButtonGrouping
            // 
            this.m_ToolStripButtonGrouping.CheckOnClick = true;
            this.m_ToolStripButtonGrouping.Image = global::Mivotor.ObjectAuditTrail.Properties.Resources.Group_16x16;
            resources.ApplyResources(this.m_ToolStripButtonGrouping, "m_ToolStripButtonGrouping");
            this.m_ToolStripButtonGrouping.Name = "m_ToolStripButtonGrouping";
            this.m_ToolStripButtonGrouping.Click += new System.EventHandler(this.m_ToolStripButtonGrouping_Click);
            // 
            // m_ToolStripButtonHelp
            // 
            this.m_ToolStripButtonHelp.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.m_ToolStripButtonHelp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_ToolStripButtonHelp.Image = global::Mivotor.ObjectAuditTrail.Properties.Resources.Help_16x16;
            resources.ApplyResources(this.m_ToolStripButtonHelp, "m_ToolStripButtonHelp");
            this.m_ToolStripButtonHelp.Name = "m_ToolStripButtonHelp";
            // 
            // m_ContextMenu
            // 
            this.m_HelpProvider.SetAssociatedHelpTopic(this.m_ContextMenu, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_ContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_ContextMenuItemCompare,
            this.m_ContextMenuItemShowAuditTrail,
            this.m_ContextMenuItemRefresh});
            this.m_ContextMenu.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
            this.m_ContextMenu.Name = "m_ContextMenu";
            resources.ApplyResources(this.m_ContextMenu, "m_ContextMenu");
            this.m_ContextMenu.Style = Syncfusion.Windows.Forms.Tools.ContextMenuStripEx.ContextMenuStyle.Metro;
            // 
            // m_ContextMenuItemCompare
            // 
            resources.ApplyResources(this.m_ContextMenuItemCompare, "m_ContextMenuItemCompare");
            this.m_ContextMenuItemCompare.Image = global::Mivotor.ObjectAuditTrail.Properties.Resources.Compare16x16;
            this.m_ContextMenuItemCompare.Name = "m_ContextMenuItemCompare";
            // 
            // m_ContextMenuItemShowAuditTrail
            // 
            this.m_ContextMenuItemShowAuditTrail.Image = global::Mivotor.ObjectAuditTrail.Properties.Resources.ObjectAudittrail_16x16;
            this.m_ContextMenuItemShowAuditTrail.Name = "m_ContextMenuItemShowAuditTrail";
            resources.ApplyResources(this.m_ContextMenuItemShowAuditTrail, "m_ContextMenuItemShowAuditTrail");
            // 
            // m_ContextMenuItemRefresh
            // 
            this.m_ContextMenuItemRefresh.Name = "m_ContextMenuItemRefresh";
            resources.ApplyResources(this.m_ContextMenuItemRefresh, "m_ContextMenuItemRefresh");
            // 
            // m_ToolStripEx
            // 
            this.m_HelpProvider.SetAssociatedHelpTopic(this.m_ToolStripEx, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_ToolStripEx.BorderStyle = System.Windows.Forms.ToolStripBorderStyle.Solid;
            this.m_ToolStripEx.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_ToolStripEx.Image = null;
            this.m_ToolStripEx.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_ToolStripButtonEnableFilters,
            this.m_ToolStripButtonClearFilters,
            this.m_ToolStripButtonGrouping,
            this.toolStripSeparator2,
            this.m_ToolStripLabelFind,
            this.m_ToolStripTextBoxFindText,
            this.m_ToolStripButtonFindNext,
            this.m_ToolStripButtonFindPrevious,
            this.m_ToolStripButtonHelp});
            resources.ApplyResources(this.m_ToolStripEx, "m_ToolStripEx");
            this.m_ToolStripEx.Name = "m_ToolStripEx";
            this.m_ToolStripEx.ShowCaption = false;
            this.m_ToolStripEx.ShowItemToolTips = true;
            // 
            // m_ToolStripButtonEnableFilters
            // 
            this.m_ToolStripButtonEnableFilters.CheckOnClick = true;
            this.m_ToolStripButtonEnableFilters.Image = global::Mivotor.ObjectAuditTrail.Properties.Resources.Filter_16x16;
            resources.ApplyResources(this.m_ToolStripButtonEnableFilters, "m_ToolStripButtonEnableFilters");
            this.m_ToolStripButtonEnableFilters.Name = "m_ToolStripButtonEnableFilters";
            this.m_ToolStripButtonEnableFilters.Click += new System.EventHandler(this.m_ToolStripButtonEnableFilters_Click);
            // 
            // m_ToolStripButtonClearFilters
            // 
            this.m_ToolStripButtonClearFilters.Image = global::Mivotor.ObjectAuditTrail.Properties.Resources.ClearFilters_16x16;
            resources.ApplyResources(this.m_ToolStripButtonClearFilters, "m_ToolStripButtonClearFilters");
            this.m_ToolStripButtonClearFilters.Name = "m_ToolStripButtonClearFilters";
            this.m_ToolStripButtonClearFilters.Click += new System.EventHandler(this.m_ToolStripButtonClearFilters_Click);
            // 
            // m_ToolStripTextBoxFindText
            // 
            this.m_ToolStripTextBoxFindText.Name = "m_ToolStripTextBoxFindText";
            resources.ApplyResources(this.m_ToolStripTextBoxFindText, "m_ToolStripTextBoxFindText");
            // 
            // m_ErrorMessage
            // 
            this.m_HelpProvider.SetAssociatedHelpTopic(this.m_ErrorMessage, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.m_ErrorMessage, "m_ErrorMessage");
            this.m_ErrorMessage.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.m_ErrorMessage.Name = "m_ErrorMessage";
            // 
            // splitContainer1
            // 
            this.m_HelpProvider.SetAssociatedHelpTopic(this.splitContainer1, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.m_HelpProvider.SetAssociatedHelpTopic(this.splitContainer1.Panel1, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.splitContainer1.Panel1.Controls.Add(this.m_GridControlEntries);
            // 
            // splitContainer1.Panel2
            // 
            this.m_HelpProvider.SetAssociatedHelpTopic(this.splitContainer1.Panel2, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.splitContainer1.Panel2.Controls.Add(this.m_GridControlDetails);
            // 
            // m_GridControlDetails
            // 
            this.m_HelpProvider.SetAssociatedHelpTopic(this.m_GridControlDetails, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_GridControlDetails.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.m_GridControlDetails, "m_GridControlDetails");
            this.m_GridControlDetails.GridOfficeScrollBars = Syncfusion.Windows.Forms.OfficeScrollBars.Single;
            this.m_GridControlDetails.GridVisualStyles = Syncfusion.Windows.Forms.GridVisualStyles.Metro;
            this.m_GridControlDetails.IsDynamicData = false;
            this.m_GridControlDetails.Name = "m_GridControlDetails";
            this.m_GridControlDetails.NestedTableGroupOptions.ShowCaption = true;
            this.m_GridControlDetails.Office2007ScrollBars = true;
            this.m_GridControlDetails.Office2007ScrollBarsColorScheme = ((Syncfusion.Windows.Forms.Office2007ColorScheme)(-1));
            this.m_GridControlDetails.TableDescriptor.AllowNew = false;
            this.m_GridControlDetails.TableDescriptor.AllowRemove = false;
            this.m_GridControlDetails.TableDescriptor.Appearance.AnyRecordFieldCell.CellType = "Static";
            this.m_GridControlDetails.TableDescriptor.ChildGroupOptions.ShowCaption = true;
            this.m_GridControlDetails.TableDescriptor.ChildGroupOptions.ShowCaptionPlusMinus = true;
            gridColumnDescriptor7.AllowFilter = true;
            resources.ApplyResources(gridColumnDescriptor7, "gridColumnDescriptor7");
            gridColumnDescriptor7.MappingName = MAPID_DETAIL_NUMBER;
            gridColumnDescriptor7.Name = "ColNumber";
            gridColumnDescriptor7.Width = 50;
            gridColumnDescriptor8.AllowFilter = true;
            resources.ApplyResources(gridColumnDescriptor8, "gridColumnDescriptor8");
            gridColumnDescriptor8.MappingName = MAPID_DETAIL_OBJECT;
            gridColumnDescriptor8.Name = "ColObject";
            gridColumnDescriptor8.Width = 200;
            gridColumnDescriptor9.AllowFilter = true;
            resources.ApplyResources(gridColumnDescriptor9, "gridColumnDescriptor9");
            gridColumnDescriptor9.MappingName = MAPID_DETAIL_COLUMN;
            gridColumnDescriptor9.Name = "ColColumn";
            gridColumnDescriptor9.Width = 90;
            gridColumnDescriptor10.AllowFilter = true;
            resources.ApplyResources(gridColumnDescriptor10, "gridColumnDescriptor10");
            gridColumnDescriptor10.MappingName = MAPID_DETAIL_OLDVALUE;
            gridColumnDescriptor10.Name = "ColOldValue";
            gridColumnDescriptor10.Width = 100;
            gridColumnDescriptor11.AllowFilter = true;
            resources.ApplyResources(gridColumnDescriptor11, "gridColumnDescriptor11");
            gridColumnDescriptor11.MappingName = MAPID_DETAIL_NEWVALUE;
            gridColumnDescriptor11.Name = "ColNewValue";
            gridColumnDescriptor11.Width = 100;
            gridColumnDescriptor12.AllowFilter = true;
            resources.ApplyResources(gridColumnDescriptor12, "gridColumnDescriptor12");
            gridColumnDescriptor12.MappingName = MAPID_DETAIL_COMMENT;
            gridColumnDescriptor12.Name = "ColComment";
            gridColumnDescriptor12.Width = 200;
            this.m_GridControlDetails.TableDescriptor.Columns.AddRange(new Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor[] {
            gridColumnDescriptor7,
            gridColumnDescriptor8,
            gridColumnDescriptor9,
            gridColumnDescriptor10,
            gridColumnDescriptor11,
            gridColumnDescriptor12});
            this.m_GridControlDetails.TableDescriptor.TableOptions.ListBoxSelectionColorOptions = Syncfusion.Windows.Forms.Grid.Grouping.GridListBoxSelectionColorOptions.IgnoreCurrentCellStyle;
            this.m_GridControlDetails.TableDescriptor.TableOptions.ListBoxSelectionCurrentCellOptions = Syncfusion.Windows.Forms.Grid.Grouping.GridListBoxSelectionCurrentCellOptions.None;
            this.m_GridControlDetails.TableDescriptor.TableOptions.ListBoxSelectionMode = System.Windows.Forms.SelectionMode.One;
            this.m_GridControlDetails.TableDescriptor.TopLevelGroupOptions.ShowCaption = false;
            this.m_GridControlDetails.TableDescriptor.VisibleColumns.AddRange(new Syncfusion.Windows.Forms.Grid.Grouping.GridVisibleColumnDescriptor[] {
            new Syncfusion.Windows.Forms.Grid.Grouping.GridVisibleColumnDescriptor("ColNumber"),
            new Syncfusion.Windows.Forms.Grid.Grouping.GridVisibleColumnDescriptor("ColObject"),
            new Syncfusion.Windows.Forms.Grid.Grouping.GridVisibleColumnDescriptor("ColColumn"),
            new Syncfusion.Windows.Forms.Grid.Grouping.GridVisibleColumnDescriptor("ColOldValue"),
            new Syncfusion.Windows.Forms.Grid.Grouping.GridVisibleColumnDescriptor("ColNewValue"),
            new Syncfusion.Windows.Forms.Grid.Grouping.GridVisibleColumnDescriptor("ColComment")});
            this.m_GridControlDetails.TableOptions.RecordRowHeight = 18;
            this.m_GridControlDetails.TableOptions.ShowRowHeader = false;
            this.m_GridControlDetails.TableOptions.ShowTableIndent = true;
            this.m_GridControlDetails.VersionInfo = "6.303.0.30";
            // 
            // imageList
            // 
            this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            resources.ApplyResources(this.imageList, "imageList");
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // Cm6HistoryControl
            // 
            this.m_HelpProvider.SetAssociatedHelpTopic(this, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.m_ToolStripEx);
            this.Controls.Add(this.m_ErrorMessage);
            this.Name = "Cm6HistoryControl";
            ((System.ComponentModel.ISupportInitialize)(this.m_GridControlEntries)).EndInit();
            this.m_ContextMenu.ResumeLayout(false);
            this.m_ToolStripEx.ResumeLayout(false);
            this.m_ToolStripEx.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_GridControlDetails)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Data.DataTable m_HistoryData;
        private DataTable m_HistoryDetailData;

        private GridGroupingControl m_GridControlEntries;
        private RecordFilterDescriptorCollection m_FiltersEntries;
        private RecordFilterDescriptorCollection m_FiltersDetails;
        private ToolStripButton m_ToolStripButtonFindPrevious;
        private ToolStripButton m_ToolStripButtonFindNext;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton m_ToolStripButtonGrouping;
        public SimpleHelpManagerProvider m_HelpProvider;
        private ToolStripButton m_ToolStripButtonHelp;
        private Syncfusion.Windows.Forms.Tools.ContextMenuStripEx m_ContextMenu;
        private System.Windows.Forms.ToolStripMenuItem m_ContextMenuItemCompare;
        private System.Windows.Forms.ToolStripMenuItem m_ContextMenuItemShowAuditTrail;
        private System.Windows.Forms.ToolStripMenuItem m_ContextMenuItemRefresh;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx m_ToolStripEx;
        private ToolStripButton m_ToolStripButtonEnableFilters;
        private ToolStripButton m_ToolStripButtonClearFilters;
        private Common.Controls.ToolStripGridTextFinder m_ToolStripTextBoxFindText;
        private Label m_ErrorMessage;
        private System.Windows.Forms.ImageList imageList;
        private SplitContainer splitContainer1;
        private ToolStripLabel m_ToolStripLabelFind;
        private GridGroupingControl m_GridControlDetails;
    }
}
