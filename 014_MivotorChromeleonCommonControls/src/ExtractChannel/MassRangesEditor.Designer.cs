namespace Mivotor.Chromeleon.CommonControls.ExtractChannel
{
    partial class MassRangesEditor
    {
        #region Component Designer generated code
        private System.ComponentModel.IContainer components;
        private Syncfusion.Windows.Forms.ButtonAdv m_ButtonDelete;
        private Syncfusion.Windows.Forms.ButtonAdv m_ButtonInsert;
        private Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl m_GridMassRanges;


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MassRangesEditor));
            this.m_ButtonDelete = new Syncfusion.Windows.Forms.ButtonAdv();
            this.m_ButtonInsert = new Syncfusion.Windows.Forms.ButtonAdv();
            this.m_GridMassRanges = new Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl();
            ((System.ComponentModel.ISupportInitialize)(this.m_GridMassRanges)).BeginInit();
            this.SuspendLayout();
            // 
            // m_ButtonDelete
            // 
            resources.ApplyResources(this.m_ButtonDelete, "m_ButtonDelete");
            this.m_ButtonDelete.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Metro;
            this.m_ButtonDelete.Name = "m_ButtonDelete";
            this.m_ButtonDelete.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.m_ButtonDelete.Click += new System.EventHandler(this.OnDeleteInterval);
            // 
            // m_ButtonInsert
            // 
            resources.ApplyResources(this.m_ButtonInsert, "m_ButtonInsert");
            this.m_ButtonInsert.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Metro;
            this.m_ButtonInsert.Name = "m_ButtonInsert";
            this.m_ButtonInsert.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.m_ButtonInsert.Click += new System.EventHandler(this.OnInsertMassRange);
            // 
            // m_GridMassRanges
            // 
            this.m_GridMassRanges.AllowResetTableDescriptorWhenDataSourceSetNull = false;
            this.m_GridMassRanges.AllowSetCurrentRecordOnFocus = true;
            resources.ApplyResources(this.m_GridMassRanges, "m_GridMassRanges");
            this.m_GridMassRanges.Appearance.AddNewRecordRowHeaderCell.CellType = "Header";
            this.m_GridMassRanges.AutoPopulateRelations = false;
            this.m_GridMassRanges.BackColor = System.Drawing.SystemColors.Window;
            this.m_GridMassRanges.BindToCurrencyManager = false;
            this.m_GridMassRanges.GridOfficeScrollBars = Syncfusion.Windows.Forms.OfficeScrollBars.Default;
            this.m_GridMassRanges.GridVisualStyles = Syncfusion.Windows.Forms.GridVisualStyles.Office2007Silver;
            this.m_GridMassRanges.Name = "m_GridMassRanges";
            this.m_GridMassRanges.Office2007ScrollBars = true;
            this.m_GridMassRanges.Office2007ScrollBarsColorScheme = ((Syncfusion.Windows.Forms.Office2007ColorScheme)(-1));
            this.m_GridMassRanges.ShowNestedPropertiesFields = false;
            this.m_GridMassRanges.TableDirtyOnSourceListReset = true;
            this.m_GridMassRanges.TableOptions.AllowDragColumns = false;
            this.m_GridMassRanges.TableOptions.AllowDropDownCell = false;
            this.m_GridMassRanges.TableOptions.AllowMultiColumnSort = false;
            this.m_GridMassRanges.TableOptions.AllowSelection = Syncfusion.Windows.Forms.Grid.GridSelectionFlags.Any;
            this.m_GridMassRanges.TableOptions.AllowSortColumns = false;
            this.m_GridMassRanges.TableOptions.ColumnHeaderRowHeight = 26;
            this.m_GridMassRanges.TableOptions.RowHeaderWidth = 20;
            this.m_GridMassRanges.TopLevelGroupOptions.ShowAddNewRecordAfterDetails = true;
            this.m_GridMassRanges.TopLevelGroupOptions.ShowAddNewRecordBeforeDetails = false;
            this.m_GridMassRanges.TopLevelGroupOptions.ShowCaption = false;
            this.m_GridMassRanges.TopLevelGroupOptions.ShowStackedHeaders = false;
            this.m_GridMassRanges.TopLevelGroupOptions.ShowSummaries = false;
            this.m_GridMassRanges.UpdateDisplayFrequency = 1000;
            this.m_GridMassRanges.VersionInfo = "7.403.0.20";
            this.m_GridMassRanges.QueryCellStyleInfo += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableCellStyleInfoEventHandler(this.OnGridQueryCellStyleInfo);
            this.m_GridMassRanges.TableControlCurrentCellKeyDown += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlKeyEventHandler(this.OnGridTableControlCurrentCellKeyDown);
            this.m_GridMassRanges.TableControlCurrentCellAcceptedChanges += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlCancelEventHandler(this.OnGridTableControlCurrentCellAcceptedChanges);
            this.m_GridMassRanges.TableControlCurrentCellErrorMessage += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlCurrentCellErrorMessageEventHandler(this.OnTableControlCurrentCellErrorMessage);
            this.m_GridMassRanges.TableControlCurrentCellValidateString += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlCurrentCellValidateStringEventHandler(this.OnGridTableControlCurrentCellValidateString);
            this.m_GridMassRanges.TableControlCurrentCellMoved += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlCurrentCellMovedEventHandler(this.OnGridTableControlCurrentCellMoved);
            this.m_GridMassRanges.TableControlCellClick += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlCellClickEventHandler(this.OnGridTableControlCellClick);
            this.m_GridMassRanges.TableControlDrawCell += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlDrawCellEventHandler(this.OnGridTableControlDrawCell);
            this.m_GridMassRanges.SourceListListChangedCompleted += new Syncfusion.Grouping.TableListChangedEventHandler(this.OnGridSourceListChangedCompleted);
            this.m_GridMassRanges.QueryCoveredRange += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableQueryCoveredRangeEventHandler(this.OnGridQueryCoveredRange);
            // 
            // MassRangesEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_ButtonDelete);
            this.Controls.Add(this.m_ButtonInsert);
            this.Controls.Add(this.m_GridMassRanges);
            this.Name = "MassRangesEditor";
            ((System.ComponentModel.ISupportInitialize)(this.m_GridMassRanges)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
