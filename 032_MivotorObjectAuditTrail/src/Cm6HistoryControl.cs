/*
 * Shows a list of history entries in an upper grid and the changes recorded for the selected entry
 * in a lower grid. Setting History copies the entries and calls RefreshList, which fills a
 * DataTable bound to the entries grid and clears the detail grid. Selecting an entry reads the
 * entry object back from a hidden column and passes its details to RefreshDetailList. The toolbar
 * switches filter bars and grouping on both grids at once, keeping the filters and grouped column
 * names while switched off so that switching back on restores them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping;
using Mivotor.Common;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Tools;
using Syncfusion.Collections;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Common;

namespace Mivotor.ObjectAuditTrail
{
    public partial class Cm6HistoryControl : UserControl
    {

        /// <summary>
        /// Each of these names is both a DataTable column name built below and a MappingName of a
        /// grid column descriptor in InitializeComponent, so a rename must change both sides or the
        /// grid column no longer binds.
        /// </summary>
        private const string MAPID_NAME = "HistoryName";
        private const string MAPID_VERSION = "HistoryVersion";
        private const string MAPID_TIME = "HistoryTime";
        private const string MAPID_OPERATOR = "HistoryOperator";
        private const string MAPID_OPERATION = "HistoryOperation";
        private const string MAPID_COMMENT = "HistoryComment";
        /// <summary>
        /// Holds the entry object itself; no grid column descriptor maps it, so it is not shown,
        /// but GetDetailsOf reads it back from the selected record.
        /// </summary>
        private const string MAPID_ENTRY = "HistoryEntry";
        private const string MAPID_DETAIL_NUMBER = "HistoryDetailNumber";
        private const string MAPID_DETAIL_OBJECT = "HistoryDetailObject";
        private const string MAPID_DETAIL_COLUMN = "HistoryDetailColumn";
        private const string MAPID_DETAIL_OLDVALUE = "HistoryDetailOldValue";
        private const string MAPID_DETAIL_NEWVALUE = "HistoryDetailNewValue";
        private const string MAPID_DETAIL_COMMENT = "HistoryDetailComment";


        /// <summary>
        /// Copy of the sequence last given to History, or null when none was given or null was set.
        /// </summary>
        private List<ICm6HistoryEntry> m_History;
        /// <summary>
        /// Grouped column names saved when grouping is switched off, and re-applied to the entries
        /// grid when it is switched on.
        /// </summary>
        private List<string> m_GroupedColumns = new List<string>();
        private List<string> m_GroupedColumnsDetails = new List<string>();
        

        public Cm6HistoryControl()
        {

            InitializeComponent();
            // Binds the find box to the entries grid only, so Find Next and Find Previous search
            // the entries and never the details.
            m_ToolStripTextBoxFindText.Grid = m_GridControlEntries.TableControl;

            m_GridControlEntries.GridGroupDropArea.DragColumnHeaderText = Properties.Resources.DragColumnHeaderText;
            m_GridControlDetails.GridGroupDropArea.DragColumnHeaderText = Properties.Resources.DragColumnHeaderText;


            // Both grids report filter changes to the same handler, which counts the filters of
            // both grids to enable the Clear Filters button.
            m_GridControlEntries.TableDescriptor.RecordFilters.Changed += new ListPropertyChangedEventHandler(RecordFilters_Changed);
            m_GridControlDetails.TableDescriptor.RecordFilters.Changed += new ListPropertyChangedEventHandler(RecordFilters_Changed);
        }

        /// <summary>
        /// The getter returns the internal list itself, not a copy. The setter copies the given
        /// sequence, so later changes to the caller's collection don't show, and every set,
        /// including null, rebuilds both grids.
        /// </summary>
        public IEnumerable<ICm6HistoryEntry> History
        {
            get
            {
                return m_History;
            }
            set
            {
                if (value == null)
                {
                    m_History = null;
                }
                else
                {
                    m_History = new List<ICm6HistoryEntry>(value);
                }
                RefreshList();
            }
        }




        /// <summary>
        /// For a chromatogram moniker, the path segments except the last are joined with
        /// backslashes, then the 1-based position of the injection in its list, the injection name
        /// and the moniker name are added. Example: path "A/B/C", injection at index 2 named "X",
        /// moniker name "Y" gives "A\B #3 X (Y)". Other monikers give PathNameWithExtension.
        /// </summary>
        private static string GetDisplayName(ICm6HistoryEntry entry)
        {
            string result;
            string objMoniker = entry.Object;
            try
            {
                Chromeleon6Moniker objMon = new Chromeleon6Moniker(objMoniker, true);
                if (objMon.IsChromatogram)
                {
                    // With a single segment the path stays empty; the last segment is dropped in
                    // every case.
                    string[] splitPath = objMon.Path.Split('/');
                    string path = string.Empty;
                    if (splitPath.Length > 1)
                    {
                        path = splitPath[0];
                        for (int i = 1; i < splitPath.Length - 1; ++i)
                        {
                            path += @"\" + splitPath[i];
                        }
                    }
                    IInjection inj = entry.DataItem as IInjection;
                    if (inj != null)
                    {
                        // Stays -1 when there is no containing list or the injection is not found
                        // in it, and then no number is added.
                        int n = -1;
                        if (inj.ContainingList != null)
                        {
							n = inj.ContainingList.IndexOf(inj);
                        }
                        if (n >= 0)
                        {
							path += " #" + (n + 1).ToString(CultureInfo.CurrentCulture);
                        }
                        path += " " + inj.Name;
                    }

                    if (!string.IsNullOrEmpty(objMon.Name))
                    {
                        path += " (" + objMon.Name + ")";
                    }
                    result = path;
                }
                else
                {
                    result = objMon.PathNameWithExtension;
                }
            }
            catch
            {
                // Any exception while parsing or reading the moniker falls back to the raw moniker
                // string.
                result = objMoniker;
            }

            return result;
        }
        
        /// <summary>
        /// The first call builds the table and binds it to the grid; later calls only clear the
        /// rows, keeping the binding, filters and grouping. It ends by clearing the detail grid,
        /// because the earlier selection no longer matches the new rows.
        /// </summary>
        private void RefreshList()
        {
            if (m_HistoryData == null)
            {
                m_HistoryData = new System.Data.DataTable();
                m_HistoryData.Columns.Add(MAPID_NAME, typeof(string));
                m_HistoryData.Columns.Add(MAPID_VERSION, typeof(int));
                m_HistoryData.Columns.Add(MAPID_TIME, typeof(DateTime));
                m_HistoryData.Columns.Add(MAPID_OPERATOR, typeof(string));
                m_HistoryData.Columns.Add(MAPID_OPERATION, typeof(string));
                m_HistoryData.Columns.Add(MAPID_COMMENT, typeof(string));
                m_HistoryData.Columns.Add(MAPID_ENTRY, typeof(ICm6HistoryEntry));
                m_GridControlEntries.DataSource = m_HistoryData;
                // Runs once, after binding, so the filter button text matches the current filter
                // bar state from the start.
                UpdateFilterEnabled();
            }
            else
            {
                m_HistoryData.Rows.Clear();
            }
            if (m_History != null)
            {
                foreach (var entry in m_History)
                {
                    System.Data.DataRow newRow = m_HistoryData.NewRow();
                    newRow[MAPID_NAME] = GetDisplayName(entry);
                    newRow[MAPID_VERSION] = entry.Version;
                    newRow[MAPID_TIME] = entry.Time;
                    newRow[MAPID_OPERATOR] = entry.Operator;
                    newRow[MAPID_OPERATION] = Cm6HistoryConstants.GetOperationDisplayName(entry);
                    newRow[MAPID_COMMENT] = CleanupDisplayString(entry.Comment);
                    // Stores the entry object so the selection handler can reach its details
                    // without looking it up again.
                    newRow[MAPID_ENTRY] = entry;
                    m_HistoryData.Rows.Add(newRow);
                }
            }
            RefreshDetailList(null);
        }

        /// <summary>
        /// Null becomes an empty string, and each line feed becomes a space so a value fits one
        /// grid row; for example "a\nb" becomes "a b". Other characters are left as they are.
        /// </summary>
        private static string CleanupDisplayString(string s)
        {
            if (s == null)
            {
                return string.Empty;
            }
            return s.Replace("\n", " ");
        }

        /// <summary>
        /// Null details only clear the grid, creating the table on the first call. Otherwise rows
        /// are numbered from 1 in the order the details are enumerated.
        /// </summary>
        private void RefreshDetailList(IEnumerable<ICm6HistoryDetail> details)
        {
            if (m_HistoryDetailData == null)
            {
                m_HistoryDetailData = new System.Data.DataTable();
                m_HistoryDetailData.Columns.Add(MAPID_DETAIL_NUMBER, typeof(int));
                m_HistoryDetailData.Columns.Add(MAPID_DETAIL_OBJECT, typeof(string));
                m_HistoryDetailData.Columns.Add(MAPID_DETAIL_COLUMN, typeof(string));
                m_HistoryDetailData.Columns.Add(MAPID_DETAIL_OLDVALUE, typeof(string));
                m_HistoryDetailData.Columns.Add(MAPID_DETAIL_NEWVALUE, typeof(string));
                m_HistoryDetailData.Columns.Add(MAPID_DETAIL_COMMENT, typeof(string));
                m_GridControlDetails.DataSource = m_HistoryDetailData;
            }
            else
            {
                m_HistoryDetailData.Rows.Clear();
            }

            if (details == null)
            {
                return;
            }

            int num = 1;
            foreach (var detail in details)
            {
                System.Data.DataRow newRow = m_HistoryDetailData.NewRow();
                newRow[MAPID_DETAIL_NUMBER] = num;
                newRow[MAPID_DETAIL_OBJECT] = InjectionIdToDisplayName(detail.RowId);
                newRow[MAPID_DETAIL_COLUMN] = detail.ColumnId;
                newRow[MAPID_DETAIL_OLDVALUE] = CleanupDisplayString(detail.OldValue);
                newRow[MAPID_DETAIL_NEWVALUE] = CleanupDisplayString(detail.NewValue);
                newRow[MAPID_DETAIL_COMMENT] = CleanupDisplayString(detail.Comment);
                m_HistoryDetailData.Rows.Add(newRow);
                ++num;
            }
        }

        /// <summary>
        /// Returns null when there is no selection, no record or no entry object in the record,
        /// which makes RefreshDetailList empty the detail grid.
        /// </summary>
        private static IEnumerable<ICm6HistoryDetail> GetDetailsOf(SelectedRecord selection)
        {
            if (selection == null)
            {
                return null;
            }
            var rec = selection.Record;
            if (rec == null)
            {
                return null;
            }
            var entry = rec.GetValue(MAPID_ENTRY) as ICm6HistoryEntry;
            if (entry == null)
            {
                return null;
            }
            return entry.Details;
        }

        #region Toolbar
        

        /// <summary>
        /// Sets the filter button text from the entries grid's filter bar state. The Clear Filters
        /// button is enabled only if the bar is shown and the entries grid has at least one filter.
        /// </summary>
        private void UpdateFilterEnabled()
        {
            bool filterEnabled = m_GridControlEntries.TopLevelGroupOptions.ShowFilterBar;
            if (filterEnabled)
            {
                m_ToolStripButtonEnableFilters.Text = Properties.Resources.ButtonTextDisableFilter;
            }
            else
            {
                m_ToolStripButtonEnableFilters.Text = Properties.Resources.ButtonTextEnableFilter;
            }
            m_ToolStripButtonClearFilters.Enabled = filterEnabled && m_GridControlEntries.TableDescriptor.RecordFilters.Count > 0;
        }

        /// <summary>
        /// Like UpdateFilterEnabled, but the filters of either grid enable the Clear Filters
        /// button, as long as the entries grid shows its filter bar.
        /// </summary>
        private void UpdateClearFilterEnabled()
        {
            bool filterEnabled = m_GridControlEntries.TopLevelGroupOptions.ShowFilterBar;
            bool filter1Enabled = m_GridControlEntries.TableDescriptor.RecordFilters.Count > 0;
            bool filter2Enabled = m_GridControlDetails.TableDescriptor.RecordFilters.Count > 0;
            m_ToolStripButtonClearFilters.Enabled = filterEnabled && (filter1Enabled || filter2Enabled);
        }

        /// <summary>
        /// Converts an injection moniker to a displayable name.
        /// </summary>
        /// <param name="injectionId">injection id</param>
        /// <returns>Display name of the moniker id</returns>
        private static string InjectionIdToDisplayName(string injectionId)
        {
            // An id that does not parse as valid is shown unchanged.
            var inj = new Chromeleon6HistoryInjectionId(injectionId);
            if (!inj.IsValid)
            {
                return injectionId;
            }
            return inj.ToString();
        }
        #endregion

        #region Mousehandling

        private void GridControlEntries_SelectedRecordsChanged(object sender, SelectedRecordsChangedEventArgs e)
        {
            // Only an added selection reloads the details; any other action leaves the detail grid
            // as it is.
            if (e.Action != SelectedRecordsChangedType.Added)
            {
                return;
            }
            RefreshDetailList(GetDetailsOf(e.SelectedRecord));
        }

        #endregion

        #region Filters

        /// <summary>
        /// The button checks on click, so Checked already holds the new state when this runs. If
        /// the entries grid already matches it, nothing happens. Turning the bar off saves copies
        /// of both grids' filters and clears them, so no rows stay hidden behind a hidden bar.
        /// Turning it on restores any saved copies.
        /// </summary>
        private void m_ToolStripButtonEnableFilters_Click(object sender, EventArgs e)
        {
            if (m_GridControlEntries.TopLevelGroupOptions.ShowFilterBar == m_ToolStripButtonEnableFilters.Checked)
            {
                return;
            }
            bool state = m_ToolStripButtonEnableFilters.Checked;
            m_GridControlEntries.TopLevelGroupOptions.ShowFilterBar = state;
            m_GridControlDetails.TopLevelGroupOptions.ShowFilterBar = state;
            if (state)
            {
                if (m_FiltersEntries != null)
                {
                    m_GridControlEntries.TableDescriptor.RecordFilters = m_FiltersEntries;
                }
                if (m_FiltersDetails != null)
                {
                    m_GridControlDetails.TableDescriptor.RecordFilters = m_FiltersDetails;
                }
            }
            else
            {
                // Copies are taken before Clear, because clearing the live collections would
                // otherwise lose the filters to be restored.
                m_FiltersEntries = m_GridControlEntries.TableDescriptor.RecordFilters.Clone();
                m_FiltersDetails = m_GridControlDetails.TableDescriptor.RecordFilters.Clone();
                m_GridControlEntries.TableDescriptor.RecordFilters.Clear();
                m_GridControlDetails.TableDescriptor.RecordFilters.Clear();
            }
            UpdateFilterEnabled();
        }

        private void m_ToolStripButtonClearFilters_Click(object sender, EventArgs e)
        {
            m_GridControlEntries.TableDescriptor.RecordFilters.Clear();
            m_GridControlDetails.TableDescriptor.RecordFilters.Clear();
            // Dropping the saved copies keeps the next switch of the filter bar from bringing the
            // cleared filters back.
            m_FiltersEntries = null;
            m_FiltersDetails = null;
        }

        #endregion

        /// <summary>
        /// Switching grouping off saves the grouped column names of each grid and then removes the
        /// grouping. Switching it on clears any grouping and re-adds the saved names.
        /// </summary>
        private void m_ToolStripButtonGrouping_Click(object sender, EventArgs e)
        {
            bool show = m_ToolStripButtonGrouping.Checked;
            m_GridControlEntries.ShowGroupDropArea = show;
            m_GridControlDetails.ShowGroupDropArea = show;

            if (!show)
            {
                m_GroupedColumns.Clear();
                foreach (SortColumnDescriptor col in m_GridControlEntries.TableDescriptor.GroupedColumns)
                {
                    m_GroupedColumns.Add(col.Name);
                }
                m_GridControlEntries.TableDescriptor.GroupedColumns.Clear();

                m_GroupedColumnsDetails.Clear();
                foreach (SortColumnDescriptor col in m_GridControlDetails.TableDescriptor.GroupedColumns)
                {
                    m_GroupedColumnsDetails.Add(col.Name);
                }
                m_GridControlDetails.TableDescriptor.GroupedColumns.Clear();
            }
            else
            {
                m_GridControlEntries.TableDescriptor.GroupedColumns.Clear();
                foreach (var col in m_GroupedColumns)
                {
                    // Names no longer among the descriptor's fields are skipped instead of being
                    // added.
                    if (m_GridControlEntries.TableDescriptor.Fields.Contains(col))
                    {
                        m_GridControlEntries.TableDescriptor.GroupedColumns.Add(col);
                    }
                }

                m_GridControlDetails.TableDescriptor.GroupedColumns.Clear();
                foreach (var col in m_GroupedColumnsDetails)
                {
                    if (m_GridControlDetails.TableDescriptor.Fields.Contains(col))
                    {
                        m_GridControlDetails.TableDescriptor.GroupedColumns.Add(col);
                    }
                }
            }
        }


        private void m_ToolStripButtonFindNext_Click(object sender, EventArgs e)
        {
            m_ToolStripTextBoxFindText.FindNext();
        }

        private void m_ToolStripButtonFindPrevious_Click(object sender, EventArgs e)
        {
            m_ToolStripTextBoxFindText.FindPrevious();
        }

        /// <summary>
        /// Raised when the filter collection of either grid changes; it only refreshes the Clear
        /// Filters button.
        /// </summary>
        void RecordFilters_Changed(object sender, ListPropertyChangedEventArgs e)
        {
            UpdateClearFilterEnabled();
        }
    }
}
