/*
 * Shows a list of setups in a Syncfusion grouping grid with three columns: Name, an Option
 * checkbox bound to IsActive, and a Condition drop-down. The constructor registers the custom
 * drop-down cell model under the cell type name the Condition column uses, then hooks the grid
 * events. Every time a cell is styled, QueryCellStyleInfo reads that row's ISetup, shows or hides
 * the Condition column according to the execution mode, and asks the virtual hooks
 * GetLocalizedSetupName and IsDisabled for text and editability. Checkbox toggles are written to
 * the record and committed immediately, so the next style query already sees the new IsActive
 * value. Hiding and re-showing Condition share m_OldOptionColumnWidth.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;
using Mivotor.Common.GridExtensions.Syncfusion;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;

// Resharper disable once CheckNamespace

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    public class SetupControl : UserControl
    {
        /// <summary>
        /// Remembers the last value pushed to the column descriptors and the drop-down model.
        /// </summary>
        private bool m_ReadOnly;
        /// <summary>
        /// Created and registered in the constructor, owned by this control and disposed in
        /// Dispose.
        /// </summary>
        private SetupConditionDropDownCellModel m_ConditionDropDownModel;
        /// <summary>
        /// Kept so the autosizer lives as long as the control; stays null when the constructor is
        /// passed false.
        /// </summary>
        private GridLastColumnAutosizer m_LastColumnAutosizer;

        /// <summary>
        /// The default constructor turns on last-column autosizing.
        /// </summary>
        public SetupControl()
            : this(true)
        {
        }

        /// <summary>
        /// The width given back to Option when Condition is shown again. It stays 100 until
        /// Condition has been hidden once.
        /// </summary>
        private int m_OldOptionColumnWidth = 100;
        public SetupControl(bool useLastColumnAutosizer)
        {
            InitializeComponent();
            // This has to follow InitializeComponent, because the model is built from the grid's
            // TableModel, and it has to be registered before any cell of type
            // "InjectionConditionCellType" is drawn.
            m_ConditionDropDownModel = new SetupConditionDropDownCellModel(gridGroupingControl.TableModel);
            gridGroupingControl.TableModel.CellModels.Add("InjectionConditionCellType", m_ConditionDropDownModel);

            gridGroupingControl.ShowNestedPropertiesFields = false;
            gridGroupingControl.TableOptions.AllowSelection = GridSelectionFlags.Row | GridSelectionFlags.AlphaBlend;
            gridGroupingControl.TableOptions.ListBoxSelectionColorOptions = GridListBoxSelectionColorOptions.None;

            gridGroupingControl.QueryCellStyleInfo += OnQueryCellStyleInfo;
            gridGroupingControl.TableControl.CurrentCellChanged += OnTableControl_CurrentCellChanged;
            gridGroupingControl.TableControl.CurrentCellCloseDropDown += OnTableControl_CurrentCellCloseDropDown;
            gridGroupingControl.TableControl.ResizingColumns += OnTableControl_ResizingColumns;

            // Assign images to Column 'Name'
            imageList.Images.Add("Sheet", Resources.Sheet_16x16);
            // Applies to every record cell of the Name column; subclasses can still clear the
            // image index.
            gridGroupingControl.TableDescriptor.Columns["Name"].Appearance.AnyRecordFieldCell.ImageList = imageList;
            gridGroupingControl.TableDescriptor.Columns["Name"].Appearance.AnyRecordFieldCell.ImageIndex = imageList.Images.IndexOfKey("Sheet");

            if (useLastColumnAutosizer)
            {
                m_LastColumnAutosizer = new GridLastColumnAutosizer(gridGroupingControl);
            }
        }

        public object DataSource
        {
            get
            {
                return gridGroupingControl.DataSource;
            }

            // When a source is already present and null is assigned, an empty List<string> takes
            // its place instead. The grid then shows no rows, and the getter returns that list,
            // not null. If no source is present, null is assigned as given.
            set
            {
                // We must not set the DataSource to null - otherwise the control will redraw incorrectly
                if (gridGroupingControl.DataSource != null && value == null)
                {
                    gridGroupingControl.DataSource = new List<string>();
                    return;
                }

                gridGroupingControl.DataSource = value;
            }
        }

        /// <summary>
        /// Returns null if there is no "Option" column; in that case the setter does nothing.
        /// </summary>
        public string OptionName
        {
            get
            {
                if (gridGroupingControl.TableDescriptor.Columns.Contains("Option"))
                {
                    GridColumnDescriptor col = gridGroupingControl.TableDescriptor.Columns["Option"];
                    return col.HeaderText;
                }
                return null;
            }

            set
            {
                if (gridGroupingControl.TableDescriptor.Columns.Contains("Option"))
                {
                    GridColumnDescriptor col = gridGroupingControl.TableDescriptor.Columns["Option"];
                    col.HeaderText = value;
                }
            }
        }

        /// <summary>
        /// Not stored here: it reads and writes the drop-down model, which supplies the Condition
        /// choices.
        /// </summary>
        public IList<IInjection> InjectionList
        {
            get
            {
                return m_ConditionDropDownModel.InjectionList;
            }

            set
            {
                m_ConditionDropDownModel.InjectionList = value;
            }
        }

        public bool ReadOnly
        {
            get
            {
                return m_ReadOnly;
            }

            // Sets the flag on every column descriptor. As a result, false also clears the
            // read-only flag the designer gave the Name descriptor. Per-cell read-only values set
            // in OnQueryCellStyleInfo are applied on top of this.
            set
            {
                m_ReadOnly = value;
                foreach (GridColumnDescriptor desc in gridGroupingControl.TableDescriptor.Columns)
                {
                    desc.ReadOnly = value;
                }
                m_ConditionDropDownModel.ReadOnly = value;
            }
        }

        /// <summary>
        /// Exposes the inner grid so that subclasses, such as the external program setup, can
        /// change columns and appearance.
        /// </summary>
        public GridGroupingControl GridGroupingControl
        {
            get
            {
                return gridGroupingControl;
            }
        }

        /// <summary>
        /// Runs on each cell style query, so it checks membership before removing or adding and
        /// repeated calls change nothing. The column's visibility follows the mode of the setup
        /// whose cell was styled most recently.
        /// </summary>
        private void UpdateColumnVisibility(ISetup setup)
        {
            var col = gridGroupingControl.TableDescriptor.Columns["Condition"];
            if (setup.Mode == ExecutionMode.CurrentSequence)
            {
                if (gridGroupingControl.TableDescriptor.VisibleColumns.Contains(col.Name))
                {
                    gridGroupingControl.TableDescriptor.VisibleColumns.Remove(col.Name);

                    GridColumnDescriptor optionColumn = gridGroupingControl.TableDescriptor.Columns["Option"];
                    // Widen the "Option" column
                    if (optionColumn.Width < optionColumn.Width + col.Width)
                    {
                        // Example: Option is 100 wide and Condition 246. Hiding Condition saves
                        // 100 and widens Option to 346; showing it again sets Option back to 100.
                        m_OldOptionColumnWidth = optionColumn.Width;
                        optionColumn.Width += col.Width;
                    }
                }
            }
            else
            {
                if (!gridGroupingControl.TableDescriptor.VisibleColumns.Contains(col.Name))
                {
                    gridGroupingControl.TableDescriptor.VisibleColumns.Add(col.Name);

                    GridColumnDescriptor optionColumn = gridGroupingControl.TableDescriptor.Columns["Option"];
                    optionColumn.Width = m_OldOptionColumnWidth;
                }
            }
        }

        /// <summary>
        /// By default the raw setup name is shown; subclasses override this to localize particular
        /// setups.
        /// </summary>
        protected virtual string GetLocalizedSetupName(ISetup setup)
        {
            return setup.Name;
        }

        /// <summary>
        /// By default every setup stays editable.
        /// </summary>
        protected virtual bool IsDisabled(ISetup setup)
        {
            return false;
        }

        private void OnQueryCellStyleInfo(object sender, GridTableCellStyleInfoEventArgs e)
        {
            if (e.TableCellIdentity.TableCellType == GridTableCellType.ColumnHeaderCell ||
                e.TableCellIdentity.TableCellType == GridTableCellType.RecordFieldCell ||
                e.TableCellIdentity.TableCellType == GridTableCellType.AlternateRecordFieldCell)
            {
                // The cell's row index is mapped to the display element to find the record behind
                // it. Rows with no parent record, or whose data is not an ISetup, keep their
                // designer style.
                var parentRecord = gridGroupingControl.Table.DisplayElements[e.Style.CellIdentity.RowIndex].ParentRecord;
                if (parentRecord != null)
                {
                    var setup = parentRecord.GetData() as ISetup;
                    if (setup != null)
                    {
                        // Changing visibility here is a side effect of painting, not of assigning
                        // the data.
                        UpdateColumnVisibility(setup);
                        bool disableSetup = IsDisabled(setup);
                        if (e.Style.TableCellIdentity.Column.Name == "Name")
                        {
                            e.Style.Text = GetLocalizedSetupName(setup);
                            // The displayed text is replaced, and the record's Name value is not
                            // changed.
                            e.Style.ReadOnly = disableSetup;
                        }
                        else if (e.Style.TableCellIdentity.Column.Name == "Option")
                        {
                            // Allows check box to be disabled rather than read-only on setups with disabled option
                            e.Style.Enabled = !disableSetup;
                            e.Style.ReadOnly = disableSetup;
                        }
                        else if (e.Style.TableCellIdentity.Column.Name == "Condition")
                        {
                            // Condition is editable only when the setup is enabled and active.
                            // Example: an enabled setup with IsActive false is read-only, and its
                            // button is shown on every row, not only on the current cell.
                            e.Style.ReadOnly = disableSetup || !setup.IsActive;
                            if (e.Style.ReadOnly == true)
                            {
                                e.Style.ShowButtons = GridShowButtons.Show;
                            }
                            else
                            {
                                e.Style.ShowButtons = GridShowButtons.ShowCurrentCell;
                            }
                        }
                        else
                        {
                            // Any other column only follows the disabled state.
                            e.Style.ReadOnly = disableSetup;
                        }
                        if (disableSetup)
                        {
                            // Disabled rows get grey text in every styled column, in addition to
                            // their per-column read-only settings.
                            e.Style.TextColor = Color.Gray;
                        }
                    }
                }
            }
        }

        private void OnTableControl_CurrentCellChanged(object sender, EventArgs e)
        {
            var cur = gridGroupingControl.TableControl.CurrentCell;
            var parentRecord = gridGroupingControl.Table.DisplayElements[cur.RowIndex].ParentRecord;
            // The bool test limits this to cells whose renderer holds a boolean, which in the
            // designer columns is only the Option checkbox.
            if (parentRecord != null && cur.Renderer.ControlValue != null && cur.Renderer.ControlValue is bool)
            {
                // "Option" maps to IsActive. The renderer's value is written and the edit
                // committed at once, because the Condition cell's read-only state depends
                // on IsActive.
                parentRecord.SetValue("Option", (bool)cur.Renderer.ControlValue);
                gridGroupingControl.Table.EndEdit();
            }
        }

        /// <summary>
        /// The drop-down selection is committed as soon as the popup closes, so the Condition value
        /// reaches the record without the user leaving the cell.
        /// </summary>
        private void OnTableControl_CurrentCellCloseDropDown(object sender, PopupClosedEventArgs e)
        {
            gridGroupingControl.Table.EndEdit();
        }

        /// <summary>
        /// Only a double-click on a column border is taken over: the default resize is cancelled,
        /// the descriptor width is reset, and the column is fitted to its content. Drag resizing
        /// goes ahead unchanged.
        /// </summary>
        private void OnTableControl_ResizingColumns(object sender, GridResizingColumnsEventArgs e)
        {
            var colName = gridGroupingControl.TableDescriptor.ColIndexToField(e.Columns.Left);
            // ColIndexToField returns an index into the visible columns, and it is bounds-checked
            // before it is used.
            if (colName < gridGroupingControl.TableDescriptor.VisibleColumns.Count)
            {
                GridVisibleColumnDescriptor visibleCol = gridGroupingControl.TableDescriptor.VisibleColumns[colName];
                GridColumnDescriptor column = gridGroupingControl.TableDescriptor.Columns[visibleCol.Name];
                if (e.Reason.Equals(GridResizeCellsReason.DoubleClick))
                {
                    e.Cancel = true;
                    column.ResetWidth();
                    gridGroupingControl.TableControl.Model.ColWidths.ResizeToFit(GridRangeInfo.Cols(e.Columns.Left, e.Columns.Left));
                }
            }
        }

        /// <summary>
        /// Disposes the designer container, which holds the image list, and the drop-down model
        /// created in the constructor, but only on explicit disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (disposing)
            {
                m_ConditionDropDownModel.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetupControl));
			Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor gridColumnDescriptor1 = new Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor();
			Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor gridColumnDescriptor2 = new Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor();
			Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor gridColumnDescriptor3 = new Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.gridGroupingControl = new Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl();
			((System.ComponentModel.ISupportInitialize)(this.gridGroupingControl)).BeginInit();
			this.SuspendLayout();
			// 
			// imageList
			// 
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			resources.ApplyResources(this.imageList, "imageList");
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// gridGroupingControl
			// 
			this.gridGroupingControl.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.gridGroupingControl, "gridGroupingControl");
			this.gridGroupingControl.GridVisualStyles = Syncfusion.Windows.Forms.GridVisualStyles.Office2007Black;
			this.gridGroupingControl.Name = "gridGroupingControl";
			this.gridGroupingControl.Office2007ScrollBars = true;
			this.gridGroupingControl.Office2007ScrollBarsColorScheme = ((Syncfusion.Windows.Forms.Office2007ColorScheme)(-1));
			this.gridGroupingControl.TableDescriptor.AllowNew = false;
			this.gridGroupingControl.TableDescriptor.AllowRemove = false;
			this.gridGroupingControl.TableDescriptor.Appearance.AnyRecordFieldCell.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
			this.gridGroupingControl.TableDescriptor.Appearance.AnyRecordFieldCell.WrapText = false;
			this.gridGroupingControl.TableDescriptor.Appearance.ColumnHeaderCell.WrapText = false;
			gridColumnDescriptor1.Appearance.AnyRecordFieldCell.BorderMargins.Left = 1;
			gridColumnDescriptor1.Appearance.AnyRecordFieldCell.CellType = "Static";
			gridColumnDescriptor1.Appearance.AnyRecordFieldCell.ImageIndex = -1;
			gridColumnDescriptor1.Appearance.AnyRecordFieldCell.ImageList = null;
			gridColumnDescriptor1.Appearance.AnyRecordFieldCell.ReadOnly = true;
			gridColumnDescriptor1.Appearance.AnyRecordFieldCell.TextMargins.Left = 1;
			gridColumnDescriptor1.Appearance.AnyRecordFieldCell.VerticalAlignment = Syncfusion.Windows.Forms.Grid.GridVerticalAlignment.Middle;
			resources.ApplyResources(gridColumnDescriptor1, "gridColumnDescriptor1");
			gridColumnDescriptor1.MappingName = "Name";
			gridColumnDescriptor1.Name = "Name";
			gridColumnDescriptor1.ReadOnly = true;
			gridColumnDescriptor1.Width = 150;
			gridColumnDescriptor2.AllowSort = false;
			gridColumnDescriptor2.Appearance.AnyRecordFieldCell.CellType = "CheckBox";
			gridColumnDescriptor2.Appearance.AnyRecordFieldCell.CellValueType = typeof(bool);
			gridColumnDescriptor2.Appearance.AnyRecordFieldCell.CheckBoxOptions.FlatLook = true;
			gridColumnDescriptor2.Appearance.AnyRecordFieldCell.HorizontalAlignment = Syncfusion.Windows.Forms.Grid.GridHorizontalAlignment.Center;
			gridColumnDescriptor2.Appearance.AnyRecordFieldCell.Themed = true;
			gridColumnDescriptor2.Appearance.AnyRecordFieldCell.VerticalAlignment = Syncfusion.Windows.Forms.Grid.GridVerticalAlignment.Middle;
			resources.ApplyResources(gridColumnDescriptor2, "gridColumnDescriptor2");
			gridColumnDescriptor2.MappingName = "IsActive";
			gridColumnDescriptor2.Name = "Option";
			gridColumnDescriptor3.Appearance.AnyRecordFieldCell.CellType = "InjectionConditionCellType";
			gridColumnDescriptor3.Appearance.AnyRecordFieldCell.DropDownStyle = Syncfusion.Windows.Forms.Grid.GridDropDownStyle.Exclusive;
			gridColumnDescriptor3.Appearance.AnyRecordFieldCell.ShowButtons = Syncfusion.Windows.Forms.Grid.GridShowButtons.ShowCurrentCell;
			resources.ApplyResources(gridColumnDescriptor3, "gridColumnDescriptor3");
			gridColumnDescriptor3.MappingName = "Condition";
			gridColumnDescriptor3.Name = "Condition";
			gridColumnDescriptor3.Width = 246;
			this.gridGroupingControl.TableDescriptor.Columns.AddRange(new Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor[] {
            gridColumnDescriptor1,
            gridColumnDescriptor2,
            gridColumnDescriptor3});
			this.gridGroupingControl.TableDescriptor.TableOptions.RecordRowHeight = 20;
			this.gridGroupingControl.TableOptions.AllowDragColumns = false;
			this.gridGroupingControl.TableOptions.AllowSortColumns = false;
			this.gridGroupingControl.TableOptions.RecordRowHeight = 27;
			this.gridGroupingControl.TableOptions.RowHeaderWidth = 27;
			this.gridGroupingControl.TableOptions.ShowRecordPlusMinus = false;
			this.gridGroupingControl.TableOptions.ShowRecordPreviewRow = false;
			this.gridGroupingControl.TableOptions.ShowRowHeader = false;
			this.gridGroupingControl.TableOptions.ShowTableIndent = false;
			this.gridGroupingControl.TableOptions.ShowTableIndentAsCoveredRange = false;
			this.gridGroupingControl.TableOptions.ShowTreeLines = false;
			this.gridGroupingControl.TopLevelGroupOptions.ShowCaption = false;
			this.gridGroupingControl.TopLevelGroupOptions.ShowColumnHeaders = true;
			this.gridGroupingControl.TopLevelGroupOptions.ShowStackedHeaders = true;
			this.gridGroupingControl.TopLevelGroupOptions.ShowSummaries = true;
			this.gridGroupingControl.VersionInfo = "6.303.1.8";
			// 
			// SetupControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.gridGroupingControl);
			this.Name = "SetupControl";
			((System.ComponentModel.ISupportInitialize)(this.gridGroupingControl)).EndInit();
			this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Holds the "Sheet" icon added in the constructor; it is created in the components
        /// container so it is disposed with that container.
        /// </summary>
        private System.Windows.Forms.ImageList imageList;
        private Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl gridGroupingControl;

        #endregion
    }
}
