/*
 * Shows admin audit trail entries in a read-only Syncfusion grouping grid that is backed by a
 * DataTable. Setting Context rebuilds the grid columns from the context's column list and adds any
 * missing matching columns to GridData. FillDataTable then turns each record of each slot into one
 * row and asks the slot's visualizer for every column value. SetDataTable binds the filled table,
 * disposes the previous one and hides the old_value/new_value columns when no row has text in
 * them. While the grid paints, OnQueryCellStyleInfo adds timestamp tooltips and per-cell images
 * from the same visualizers, and the grouping and sorting handlers give user_name a
 * case-insensitive comparer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.UserManagement.AuditTrail;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.UserManager.UserInterface.Properties;
using Mivotor.Common.GridExtensions.Syncfusion;
using Mivotor.Common.LogicUtil.Progress;
using Mivotor.Common.Utilities;
using Syncfusion.Collections;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.Chromeleon.UserManager.UserInterface.AdminAuditTrailView
{
    /// <summary>
    /// Each row carries its slot and record objects in the audit_trail_slot and audit_trail_record
    /// columns, so cell styling can reach the visualizer and the record directly.
    /// </summary>
    public class AuditTrailRecordListControl : UserControl
    {
        /// <summary>
        /// Backing table for the grid, created lazily by the GridData getter and replaced by
        /// SetDataTable.
        /// </summary>
        private DataTable m_GridData;
        /// <summary>
        /// Set only through Context, whose setter also rebuilds the grid columns.
        /// </summary>
        private AuditTrailViewContext m_Context;
        private ImagesLookupContainer m_Images;
        /// <summary>
        /// Created once, on the first grouping by user_name, and reused for every later grouping.
        /// </summary>
        private UserNameColumnCategorizer m_UserNameColumnCategorizer;
        private System.ComponentModel.IContainer components;
        private Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl gridGroupingControl1;

        #region constructors


        public AuditTrailRecordListControl()
        {
            // InitGrid must run after InitializeComponent because it configures
            // gridGroupingControl1, which InitializeComponent creates.
            InitializeComponent();

            InitGrid();
        }

        #endregion constructors

        #region properties


        public GridGroupingControl Grid
        {
            get { return gridGroupingControl1; }
        }


        public DataTable GridData
        {
            get
            {
                // Lazy creation means GridData never returns null here, even before SetDataTable
                // has been called.
                if (m_GridData == null)
                {
                    InitGridDataTable();
                }
                return m_GridData;
            }
        }


        /// <summary>
        /// Assigning null clears all grid columns and leaves GridData's columns as they are.
        /// </summary>
        public AuditTrailViewContext Context
        {
            get { return m_Context; }
            set
            {
                m_Context = value;
                CreateGridColumns();
            }
        }


        private ImagesLookupContainer Images
        {
            get
            {
                if (m_Images == null)
                {
                    // Created on first use, which is the first cell that shows an image.
                    m_Images = new ImagesLookupContainer();
                }
                return m_Images;
            }
        }


        private IEnumerable<string> UserNamesList
        {
            get
            {
                // Deferred LINQ query, so the user list is read when it is enumerated, not when
                // the property is read; Cast throws if an entry is not a UserData.
                return LogonData.UserList
                    .Cast<UserData>()
                    .Select(user => user.Name);
            }
        }


        #endregion properties

        #region public functions


        private void InitGridDataTable()
        {
            // The table starts with only the two object columns; the context-specific columns are
            // added later by AddColumn.
            m_GridData = new DataTable();

            // "user_name" is part of column "audit_trail_record":
            // "user_name" will only be added to the table if we know the context
            m_GridData.Columns.Add("audit_trail_slot", typeof(AdminAuditTrailSlot));
            m_GridData.Columns.Add("audit_trail_record", typeof(AdminAuditTrailRecord));
        }


        private void InitGrid()
        {
            Grid.GridGroupDropArea.DragColumnHeaderText = Resources.DragColumnHeaderText;
            // Scales the header row to 140 percent with integer arithmetic, for example 20 becomes
            // 2800 / 100 = 28 and 21 becomes 2940 / 100 = 29.
            Grid.TableOptions.ColumnHeaderRowHeight = (Grid.TableOptions.ColumnHeaderRowHeight * 140) / 100;

            Grid.TableControl.CellToolTip.AutomaticDelay = 20000; // milliseconds

            // Add support for column filter dropdown
            string filterBarCellType = "GridMultiSelectFilter";
            // The cell model is registered under a name, and the filter bar cell type then refers
            // to that same name, so the two strings must match.
            Grid.TableModel.CellModels.Add(filterBarCellType, new GridMultiSelectFilterCellModel(Grid.TableModel));
            Grid.TableDescriptor.Appearance.FilterBarCell.CellType = filterBarCellType;

            Grid.QueryCellStyleInfo += OnQueryCellStyleInfo;

            // Both handlers run while a column is being added to the group or sort list, so they
            // can adjust its descriptor before the grid uses it.
            Grid.TableDescriptor.GroupedColumns.Changing += (GroupedColumns_Changing);
            Grid.TableDescriptor.SortedColumns.Changing += (SortedColumns_Changing);
        }


        /// <summary>
        /// Value caching is turned off for the cell and its check box options, and the colors are
        /// set to the system window colors.
        /// </summary>
        public GridColumnDescriptor AddAndPrepareGridColumn(string name)
        {
            int columnIndex = Grid.TableDescriptor.Columns.Add(name);
            GridColumnDescriptor newColumn = Grid.TableDescriptor.Columns[columnIndex];

            newColumn.Appearance.AnyRecordFieldCell.CacheValues = false;
            newColumn.Appearance.AnyRecordFieldCell.CheckBoxOptions.CacheValues = false;
            newColumn.Appearance.AnyRecordFieldCell.BackColor = SystemColors.Window;
            newColumn.Appearance.AnyRecordFieldCell.TextColor = SystemColors.WindowText;

            // allow filtering by default; disable this if not desired
            newColumn.AllowFilter = true;

            return newColumn;
        }


        /// <summary>
        /// Adds the grid column and, when needed, a DataTable column of the same name, so that
        /// FillDataTable later finds the column and fills it.
        /// </summary>
        public GridColumnDescriptor AddColumn(string name, string cellType, Type valueType, string headerText, int width)
        {
            GridColumnDescriptor newColumn = AddAndPrepareGridColumn(name);
            newColumn.HeaderText = headerText;
            newColumn.Width = width;

            newColumn.Appearance.AnyRecordFieldCell.CellType = cellType;

            // A name that already exists in GridData is kept, since only the grid columns are
            // cleared when the context changes.
            if (!GridData.Columns.Contains(name))
                GridData.Columns.Add(name, valueType);

            return newColumn;
        }





        private void CreateGridColumns()
        {
            // Clearing first means a new context replaces the old columns and does not append to
            // them.
            Grid.TableDescriptor.Columns.Clear();
            if (m_Context == null)
                return;

            foreach (AuditTrailColumnInfo columnInfo in m_Context.Columns)
            {
                Type valueType = columnInfo.ValueType;
                // Every context column is shown as a Static cell, with its id used both as the
                // grid column name and as the DataTable column name.
                AddColumn(columnInfo.Id, "Static", valueType, columnInfo.HeaderText, columnInfo.DefaultWidth);
            }
        }





        /// <summary>
        /// Returns true as soon as one row has non-empty text in old_value or new_value; a DBNull
        /// cell turns into an empty string and so counts as empty.
        /// </summary>
        private bool HasAnyValueInCompatibilityColumns()
        {
            DataTable dataSource = GridData;
            if (dataSource == null)
                return false;

            bool hasOldValueColumn = dataSource.Columns.Contains("old_value");
            bool hasNewValueColumn = dataSource.Columns.Contains("new_value");
            // With neither column present there is nothing to scan, so every row is skipped.
            if (!hasOldValueColumn && !hasNewValueColumn)
                return false;

            foreach (DataRow row in dataSource.Rows)
            {
                if (hasOldValueColumn)
                {
                    object valueOld1 = row["old_value"];
                    string valueOld2 = valueOld1 == null ? null : valueOld1.ToString();
                    if (!string.IsNullOrEmpty(valueOld2))
                        return true;
                }
                if (hasNewValueColumn)
                {
                    object valueNew1 = row["new_value"];
                    string valueNew2 = valueNew1 == null ? null : valueNew1.ToString();
                    if (!string.IsNullOrEmpty(valueNew2))
                        return true;
                }
            }

            return false;
        }





        /// <summary>
        /// Width is used as the visibility switch: 0 hides a column, and any width of at least 1
        /// counts as shown.
        /// </summary>
        private void ShowHideCompatibilityColumns()
        {
            DataTable dataSource = GridData;
            if (dataSource == null)
                return;

            GridColumnDescriptor columnOld = Grid.TableDescriptor.Columns.FindByMappingName("old_value");
            GridColumnDescriptor columnNew = Grid.TableDescriptor.Columns.FindByMappingName("new_value");
            // Nothing to do when the context defines neither compatibility column.
            if (columnOld == null && columnNew == null)
                return;

            bool hasAnyValueInCompatibilityColumns = HasAnyValueInCompatibilityColumns();
            if (hasAnyValueInCompatibilityColumns)
            {
                // Show the compatibility columns; in case they are currently hidden.
                if (columnOld != null && columnOld.Width < 1)
                {
                    // The default width is taken from a fresh column info for that id, so a column
                    // that is shown again gets its default width, not the width it had before it
                    // was hidden.
                    AuditTrailColumnInfo ci = new AuditTrailColumnInfo("old_value");
                    columnOld.Width = ci.DefaultWidth;
                }
                if (columnNew != null && columnNew.Width < 1)
                {
                    AuditTrailColumnInfo ci = new AuditTrailColumnInfo("new_value");
                    columnNew.Width = ci.DefaultWidth;
                }
            }
            else
            {
                // Hide the compatibility columns; in case they are currently shown.
                if (columnOld != null && columnOld.Width > 0)
                {
                    columnOld.Width = 0;
                }
                if (columnNew != null && columnNew.Width > 0)
                {
                    columnNew.Width = 0;
                }
            }
        }


        /// <summary>
        /// Fills rows into any table that has an audit_trail_slot and an audit_trail_record column,
        /// because both are written for every row. A null records object, or one with no entries,
        /// leaves the table unchanged.
        /// </summary>
        public static void FillDataTable(DataTable dataTable, AdminAuditTrailRecords records,
            IProgressNotifier progressNotifier = null)
        {
            // When no record have been loaded do nothing.
            if (records == null)
                return;

            #region Get columns of data table

            var columns = new Dictionary<string, Type>();
            foreach (DataColumn column in dataTable.Columns)
            {
                string id = column.ColumnName;
                // The target type comes from the column id's default type, not from the
                // DataColumn's own DataType.
                Type valueType = AuditTrailColumnInfo.GetDefaultColumnType(id);
                columns[id] = valueType;
            }

            #endregion

            #region Count the number of entries

            // Entries are counted first so that each row can advance the progress by an equal
            // share; slots whose list is null are skipped, both here and in the fill loop.
            int entryCount = 0;
            foreach (var kvp in records.Records)
            {
                if (kvp.Value != null)
                    entryCount += kvp.Value.Count;
            }

            #endregion

            #region Fill the data table

            if (entryCount > 0)
            {
                double progress = 0.0;
                // With 4 entries, each step adds 25, so the updates report 0, 25, 50 and 75, and
                // the final call afterwards sets 100.
                double unitProgress = 100.0 / entryCount;
                foreach (var kvp in records.Records)
                {
                    if (kvp.Value == null)
                        continue;

                    var slot = kvp.Key;
                    foreach (var record in kvp.Value)
                    {
                        var newRow = dataTable.NewRow();

                        // In a first step, we set all "built-in" column values.
                        foreach (var item in columns)
                        {
                            string columnId = item.Key;
                            Type requiredValueType = item.Value;
                            var value = ComputeValue(columnId, slot, record);
                            // A value that CorrectValueType cannot convert becomes null, which
                            // leaves that cell empty.
                            newRow[columnId] = CorrectValueType(value, requiredValueType);
                        }

                        // Now we need to add some column values in order
                        // to be able to get those values for double-click
                        // and tooltip.
                        newRow["audit_trail_slot"] = slot;
                        // These assignments overwrite whatever the loop above stored in the two
                        // object columns, so the row always holds the real slot and record.
                        newRow["audit_trail_record"] = record;
                        dataTable.Rows.Add(newRow);

                        // For a potential progress bar (which may for example
                        // be displayed on top of the table) update its progress.
                        if (progressNotifier != null)
                        {
                            // On cancel the method returns at once; the rows added so far stay in
                            // the table and the final 100 percent update is not sent.
                            if (progressNotifier.IsCancelled)
                                return;
                            progressNotifier.UpdateProgress(progress,
                                Resources.LoadingProgressDialog_Line2_UpdatingUI);
                            progress += unitProgress;
                        }
                    }
                }
                // Remove the progress bar (e.g. when it is displayed on top of the table).
                if (progressNotifier != null)
                    progressNotifier.UpdateProgress(100.0, null);
            }

            #endregion

        }


        public void SetDataTable(DataTable dataTable)
        {
            try
            {
                Grid.SuspendLayout();

                // The grid is bound to the new table before the old one is cleared and disposed,
                // so it never shows a disposed source.
                Grid.DataSource = dataTable;
                GridData.Clear();
                GridData.Dispose();
                // From here on GridData returns the table passed in, so
                // ShowHideCompatibilityColumns scans the new rows.
                m_GridData = dataTable;

                ShowHideCompatibilityColumns();
            }
            finally
            {
                // In finally, so the grid's layout is resumed even if binding or the column check
                // throws.
                Grid.ResumeLayout();
            }
        }


        #endregion public functions

        #region private functions


        /// <summary>
        /// A value of the required type passes through unchanged, and for string columns any other
        /// value is turned into text. For example, the integer 5 becomes "5" in a string column and
        /// null in a DateTime column.
        /// </summary>
        private static object CorrectValueType(object value, Type requiredValueType)
        {
            #region null check

            if (value == null)
                return null;

            #endregion

            // if the required type is string we want to make sure that all data
            // is converted to a valid string rather not be null.
            var valueType = value.GetType();
            if (requiredValueType.IsInstanceOfType(value))
                return value;
            if (requiredValueType == typeof(string))
                return value.ToString();
            return null;
        }


        /// <summary>
        /// Every column value is taken from the visualizer that AuditTrailVisualizerManager returns
        /// for the slot.
        /// </summary>
        internal static object ComputeValue(string columnKey, AdminAuditTrailSlot slot, AdminAuditTrailRecord record)
        {
            // First case: Maybe a visualizer has a special implementation (i.e. has some "overwrite" for this column)?
            var visualizer = AuditTrailVisualizerManager.GetVisualizer(slot);
            return visualizer.GetColumnValue(slot, record, columnKey);
        }


        /// <summary>
        /// Runs for each cell the grid styles; cells without a column or without a record, such as
        /// headers, are left unchanged.
        /// </summary>
        private void OnQueryCellStyleInfo(object sender, GridTableCellStyleInfoEventArgs e)
        {
            GridColumnDescriptor column = e.TableCellIdentity.Column;
            if (column == null)
                return;

            Record record = e.TableCellIdentity.DisplayElement.GetRecord();
            if (record == null)
                return;

            // The cast gives null when the row holds no AdminAuditTrailRecord, and the later
            // checks handle that case.
            AdminAuditTrailRecord adminRecord = record["audit_trail_record"] as AdminAuditTrailRecord;

            // For "time_stamp" column we also want to display a tooltip
            // with local time information
            string columnName = column.Name;
            if (columnName == "time_stamp")
            {
                DateTimeOffset? timeStampValue = record[columnName] as DateTimeOffset?;
                if (timeStampValue.HasValue)
                {
                    // When we display converted history-audit-trail entries we only want to display the timestamp, nothing else
                    string customFieldValue = null;
                    if (adminRecord != null)
                        customFieldValue = adminRecord.GetCustomFieldValue("ConvertedHistoryEntry");
                    if (!string.IsNullOrEmpty(customFieldValue))
                    {
                        // Converted history entries show the general date and time format with a
                        // fixed tooltip, not the local time tooltip.
                        e.Style.Format = "G";
                        e.Style.CellTipText = Resources.TOOLTIP_TIMESTAMP_WITHOUT_TIMEZONE;
                    }
                    else
                    {
                        e.Style.CellTipText =
                            DateTimeOffsetExtensions.GetLocalTimeTooltip(timeStampValue.Value);
                    }
                }
            }

            AdminAuditTrailSlot slot = record["audit_trail_slot"] as AdminAuditTrailSlot;
            Image image = null;
            // An image is only requested when both the slot and the record are present in the row.
            if (slot != null && adminRecord != null)
            {
                IAuditTrailVisualizer visualizer = AuditTrailVisualizerManager.GetVisualizer(slot);
                image = visualizer.GetColumnImage(slot, adminRecord, columnName);
            }

            if (image == null)
            {
                // The index and list are cleared explicitly, so a cell that has no image shows
                // none.
                e.Style.ImageIndex = -1;
                e.Style.ImageList = null;
                return;
            }
            e.Style.ImageList = Images.ImageList;
            // The shared image list gives each image an index, and the cell uses that index.
            e.Style.ImageIndex = Images.LookupImageIndex(image);
        }


        private void GroupedColumns_Changing(object sender, ListPropertyChangedEventArgs e)
        {
            // Only columns that are being added or inserted get configured; removals and other
            // changes pass through.
            if (e.Action != ListPropertyChangedType.Add &&
                e.Action != ListPropertyChangedType.Insert)
                return;

            SortColumnDescriptor descriptor = e.Item as SortColumnDescriptor;
            if (descriptor == null)
                return;

            // user_name (not case sensitive)
            if (descriptor.Name == "user_name")
            {
                if (m_UserNameColumnCategorizer == null)
                {
                    m_UserNameColumnCategorizer = new UserNameColumnCategorizer();
                    // The user names are registered once, when the categorizer is created, so
                    // users added to the logon data later are not registered.
                    m_UserNameColumnCategorizer.RegisterUserNames(UserNamesList);
                }
                descriptor.Categorizer = m_UserNameColumnCategorizer;
                // The categorizer and the comparer are set together, so grouping by user name
                // ignores case.
                descriptor.Comparer = StringComparer.InvariantCultureIgnoreCase;
            }
        }


        private void SortedColumns_Changing(object sender, ListPropertyChangedEventArgs e)
        {
            if (e.Action != ListPropertyChangedType.Add &&
                e.Action != ListPropertyChangedType.Insert)
                return;

            SortColumnDescriptor descriptor = e.Item as SortColumnDescriptor;
            if (descriptor == null)
                return;

            // user_name (not case sensitive)
            if (descriptor.Name == "user_name")
            {
                // Only the comparer is set here; sorting does not use the categorizer.
                descriptor.Comparer = StringComparer.InvariantCultureIgnoreCase;
            }
        }


        #endregion private functions

        #region control events


        #endregion control events

        #region Windows Form Designer generated code


        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is only non-null when the designer has added components to it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AuditTrailRecordListControl));
            gridGroupingControl1 = new Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl();
            ((ISupportInitialize)(gridGroupingControl1)).BeginInit();
            SuspendLayout();
            // 
            // gridGroupingControl1
            // 
            gridGroupingControl1.BackColor = SystemColors.Window;
            resources.ApplyResources(gridGroupingControl1, "gridGroupingControl1");
            gridGroupingControl1.GridOfficeScrollBars = OfficeScrollBars.None;
            gridGroupingControl1.GridVisualStyles = GridVisualStyles.Office2003;
            gridGroupingControl1.Name = "gridGroupingControl1";
            gridGroupingControl1.Office2007ScrollBars = true;
            gridGroupingControl1.Office2007ScrollBarsColorScheme = ((Office2007ColorScheme)(-1));
            gridGroupingControl1.TableDescriptor.AllowEdit = false;
            gridGroupingControl1.TableDescriptor.AllowNew = false;
            gridGroupingControl1.TableDescriptor.AllowRemove = false;
            gridGroupingControl1.TableDescriptor.TopLevelGroupOptions.ShowGroupHeader = false;
            gridGroupingControl1.TableOptions.AllowDropDownCell = false;
            gridGroupingControl1.TableDescriptor.TableOptions.ListBoxSelectionColorOptions = GridListBoxSelectionColorOptions.AlwaysBlueSelectionColor;
            gridGroupingControl1.TableDescriptor.TableOptions.ListBoxSelectionCurrentCellOptions = GridListBoxSelectionCurrentCellOptions.None;
            gridGroupingControl1.TableOptions.ListBoxSelectionMode = SelectionMode.MultiExtended;
            gridGroupingControl1.TableOptions.ShowRecordPreviewRow = false;
            gridGroupingControl1.TableOptions.ShowRowHeader = true;
            gridGroupingControl1.TopLevelGroupOptions.ShowAddNewRecordAfterDetails = false;
            gridGroupingControl1.TopLevelGroupOptions.ShowAddNewRecordBeforeDetails = false;
            gridGroupingControl1.TopLevelGroupOptions.ShowCaption = false;
            gridGroupingControl1.TopLevelGroupOptions.ShowCaptionPlusMinus = false;
            gridGroupingControl1.TopLevelGroupOptions.ShowColumnHeaders = true;
            gridGroupingControl1.TopLevelGroupOptions.ShowEmptyGroups = false;
            gridGroupingControl1.TopLevelGroupOptions.ShowFilterBar = false;
            gridGroupingControl1.TopLevelGroupOptions.ShowGroupFooter = false;
            gridGroupingControl1.TopLevelGroupOptions.ShowStackedHeaders = false;
            gridGroupingControl1.TopLevelGroupOptions.ShowSummaries = false;
            gridGroupingControl1.VersionInfo = "11.4451.0.26";
            // 
            // AuditTrailRecordListControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(gridGroupingControl1);
            Name = "AuditTrailRecordListControl";
            ((ISupportInitialize)(gridGroupingControl1)).EndInit();
            ResumeLayout(false);
        }
        #endregion Windows Form Designer generated code
    }
}
