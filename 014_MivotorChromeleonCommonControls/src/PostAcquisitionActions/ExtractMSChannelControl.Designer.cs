namespace Mivotor.Chromeleon.CommonControls.PostAcquisitionActions
{
    partial class ExtractMSChannelControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExtractMSChannelControl));
            this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.m_gridFilters = new Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl();
            this.m_contextMenuStripEx = new Syncfusion.Windows.Forms.Tools.ContextMenuStripEx();
            this.components.Add(this.m_contextMenuStripEx);
            this.m_deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_fillDownToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_errProvider = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_gridFilters)).BeginInit();
            this.m_contextMenuStripEx.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_errProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // m_gridFilters
            // 
            this.m_gridFilters.AllowResetTableDescriptorWhenDataSourceSetNull = false;
            resources.ApplyResources(this.m_gridFilters, "m_gridFilters");
            this.m_gridFilters.AutoPopulateRelations = false;
            this.m_gridFilters.BackColor = System.Drawing.SystemColors.Window;
            this.m_gridFilters.BindToCurrencyManager = false;
            this.m_gridFilters.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_gridFilters.GridOfficeScrollBars = Syncfusion.Windows.Forms.OfficeScrollBars.None;
            this.m_gridFilters.GridVisualStyles = Syncfusion.Windows.Forms.GridVisualStyles.Office2007Black;
            this.m_gridFilters.Name = "m_gridFilters";
            this.m_gridFilters.Office2007ScrollBars = true;
            this.m_gridFilters.Office2007ScrollBarsColorScheme = Syncfusion.Windows.Forms.Office2007ColorScheme.Default;
            this.m_gridFilters.ShowNestedPropertiesFields = false;
            this.m_gridFilters.TableDescriptor.Appearance.TopLeftHeaderCell.CellType = "Header";
            this.m_gridFilters.TableDescriptor.Appearance.TopLeftHeaderCell.HorizontalAlignment = Syncfusion.Windows.Forms.Grid.GridHorizontalAlignment.Right;
            this.m_gridFilters.TableDescriptor.Appearance.TopLeftHeaderCell.Text = "#";
            this.m_gridFilters.TableOptions.AllowDragColumns = false;
            this.m_gridFilters.TableOptions.AllowDropDownCell = false;
            this.m_gridFilters.TableOptions.AllowMultiColumnSort = false;
            this.m_gridFilters.TableOptions.AllowSelection = Syncfusion.Windows.Forms.Grid.GridSelectionFlags.None;
            this.m_gridFilters.TableOptions.AllowSortColumns = false;
            this.m_gridFilters.TableOptions.ListBoxSelectionColorOptions = Syncfusion.Windows.Forms.Grid.Grouping.GridListBoxSelectionColorOptions.ApplySelectionColor;
            this.m_gridFilters.TableOptions.ListBoxSelectionMode = System.Windows.Forms.SelectionMode.One;
            this.m_gridFilters.TopLevelGroupOptions.ShowAddNewRecordAfterDetails = true;
            this.m_gridFilters.TopLevelGroupOptions.ShowAddNewRecordBeforeDetails = false;
            this.m_gridFilters.TopLevelGroupOptions.ShowCaption = false;
            this.m_gridFilters.TopLevelGroupOptions.ShowStackedHeaders = false;
            this.m_gridFilters.TopLevelGroupOptions.ShowSummaries = false;
            this.m_gridFilters.VersionInfo = "11.3040.0.30";
            this.m_gridFilters.QueryCellStyleInfo += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableCellStyleInfoEventHandler(this.OnQueryCellStyleInfo);
            this.m_gridFilters.TableControlCurrentCellKeyDown += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlKeyEventHandler(this.OnTableControlCurrentCellKeyDown);
            this.m_gridFilters.TableControlCurrentCellValidating += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlCancelEventHandler(this.OnCurrentCellValidating);
            this.m_gridFilters.TableControlCurrentCellEditingComplete += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlEventHandler(this.OnTableControlCurrentCellEditingComplete);
            this.m_gridFilters.TableControlCurrentCellCloseDropDown += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlPopupClosedEventHandler(this.OnTableControlCurrentCellCloseDropDown);
            this.m_gridFilters.TableControlCellMouseHoverEnter += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlCellMouseEventHandler(this.OnTableControlCellMouseHoverEnter);
            this.m_gridFilters.TableControlResizingColumns += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlResizingColumnsEventHandler(this.OnTableControlResizingColumns);
            this.m_gridFilters.TableControlCurrentCellActivating += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlCurrentCellActivatingEventHandler(this.OnTableControlCurrentCellActivating);
            this.m_gridFilters.TableControlResizingRows += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlResizingRowsEventHandler(this.OnTableControlResizingRows);
            this.m_gridFilters.TableControlCellDrawn += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlDrawCellEventHandler(this.OnTableControlCellDrawn);
            this.m_gridFilters.TableControlCurrentCellShowingDropDown += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlCurrentCellShowingDropDownEventHandler(this.OnTableControlCurrentCellShowingDropDown);
            this.m_gridFilters.TableControlCellClick += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlCellClickEventHandler(this.OnTableControlCellClick);
            this.m_gridFilters.TableControlDrawCell += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlDrawCellEventHandler(this.OnGridDrawCell);
            this.m_gridFilters.TableControlCellMouseHoverLeave += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlCellMouseEventHandler(this.OnTableControlCellMouseHoverLeave);
            this.m_gridFilters.QueryValue += new Syncfusion.Grouping.FieldValueEventHandler(this.OnGridQueryValue);
            this.m_gridFilters.SaveValue += new Syncfusion.Grouping.FieldValueEventHandler(this.OnGridSaveValue);
            this.m_gridFilters.QueryCoveredRange += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableQueryCoveredRangeEventHandler(this.OnQueryCoveredRange);
            this.m_gridFilters.Validating += new System.ComponentModel.CancelEventHandler(this.OnGridFiltersValidating);
            // 
            // m_contextMenuStripEx
            // 
            this.m_contextMenuStripEx.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_deleteToolStripMenuItem,
            this.m_fillDownToolStripMenuItem});
            this.m_contextMenuStripEx.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
            this.m_contextMenuStripEx.Name = "m_contextMenuStripEx";
            resources.ApplyResources(this.m_contextMenuStripEx, "m_contextMenuStripEx");
            this.m_contextMenuStripEx.Style = Syncfusion.Windows.Forms.Tools.ContextMenuStripEx.ContextMenuStyle.Default;
            // 
            // m_deleteToolStripMenuItem
            // 
            this.m_deleteToolStripMenuItem.Name = "m_deleteToolStripMenuItem";
            resources.ApplyResources(this.m_deleteToolStripMenuItem, "m_deleteToolStripMenuItem");
            this.m_deleteToolStripMenuItem.Click += new System.EventHandler(this.OnDeleteToolStripMenuItemClick);
            // 
            // m_fillDownToolStripMenuItem
            // 
            this.m_fillDownToolStripMenuItem.Name = "m_fillDownToolStripMenuItem";
            resources.ApplyResources(this.m_fillDownToolStripMenuItem, "m_fillDownToolStripMenuItem");
            this.m_fillDownToolStripMenuItem.Click += new System.EventHandler(this.OnFillDownToolStripMenuItemClick);
            // 
            // m_errProvider
            // 
            this.m_errProvider.ContainerControl = this;
            // 
            // ExtractMSChannelControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_gridFilters);
            this.Name = "ExtractMSChannelControl";
            ((System.ComponentModel.ISupportInitialize)(this.m_gridFilters)).EndInit();
            this.m_contextMenuStripEx.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_errProvider)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.ToolTip m_toolTip;
        private Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl m_gridFilters;
        private Syncfusion.Windows.Forms.Tools.ContextMenuStripEx m_contextMenuStripEx;
        private System.Windows.Forms.ToolStripMenuItem m_deleteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_fillDownToolStripMenuItem;
        private System.Windows.Forms.ErrorProvider m_errProvider;
    }
}
