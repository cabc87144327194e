/*
 * Manages the report columns and custom-variable columns of the sequence editor's grouping grid.
 * It flags and colors invalid report values, keeps the grid's summary rows in line with the
 * layout, and applies column changes made through the report column wizard, the column manager or
 * a delete command. Most column edits follow the same pattern: layout events are unsubscribed,
 * ViewLayout.ReportColumns and the grid's table descriptor are changed, UpdateLayout and
 * UpdateGrid are called, the layout is saved, and events are resubscribed in a finally block.
 * After that, report column tasks are scheduled and the summary rows are rebuilt. Custom field
 * edits detach the CustomFieldAdded and CustomFieldRemoved handlers while they change the
 * collection.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.UserInterface.CommonControls;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Common.Controls;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using System;
using Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Mivotor.Chromeleon.CustomVariableManager;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    public partial class SequenceEditorViewControl : UserControl
    {
        /// <summary>
        /// Shows or clears one warning about invalid report values. The message id lives in
        /// m_InconsistentReportValuesMessageId, and AddMessage and ClearMessage both return the id
        /// to keep, so every branch reassigns it. The warning is raised only when the layout has
        /// report columns and at least one injection fails IsValidReportValue; every other path
        /// clears it.
        /// </summary>
        private void NotifyInconsistentReportValues(bool refreshGrid, IEnumerable<IDataItem> dataItems)
        {
            if (ViewLayout != null && ViewLayout.ReportColumns.Count > 0)
            {
                // Either source is enough to trigger the warning. OfType skips entries in
                // dataItems that are not IInjection, and a null dataItems or a null InjectionList
                // simply drops that half of the test.
                if (((dataItems != null) && dataItems.OfType<IInjection>().Any(item => !IsValidReportValue(item))) ||
                    ((InjectionList != null) && InjectionList.Cast<IInjection>().Any(item => !IsValidReportValue(item))))
                {
                    // Repainting lets the invalid-value coloring applied in UpdateReportCellsColor
                    // show up at the same time as the warning.
                    if (refreshGrid)
                    {
                        GroupingGrid.Refresh();
                    }

                    // The warning is held back while a cell is being edited, after disposal, or
                    // when there is no host. In those cases an existing message is cleared instead
                    // of being left in place.
                    if (!m_Disposed && SequenceViewHost != null && !GroupingGrid.TableControl.CurrentCell.IsEditing)
                    {
                        m_InconsistentReportValuesMessageId = AddMessage(m_InconsistentReportValuesMessageId, Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.InconsistentReportValues, MessageImportance.Warning);
                    }
                    else
                    {
                        m_InconsistentReportValuesMessageId = ClearMessage(m_InconsistentReportValuesMessageId);
                    }
                }
                else
                {
                    m_InconsistentReportValuesMessageId = ClearMessage(m_InconsistentReportValuesMessageId);
                }
            }
            else
            {
                m_InconsistentReportValuesMessageId = ClearMessage(m_InconsistentReportValuesMessageId);
            }
        }

        /// <summary>
        /// Paints a cell with s_InvalidReportValueCellColor during styling, but only when the cell
        /// belongs to a report column. A record cell is colored when its own injection is invalid.
        /// A caption (group header) is colored when any injection in InjectionList is invalid.
        /// Every argument and ViewLayout must be non-null, and mappingName must be non-empty, or
        /// nothing is changed.
        /// </summary>
        private void UpdateReportCellsColor(GridStyleInfo styleInfo, Element displayElement, string mappingName, IInjection injection)
        {
            if (styleInfo != null && displayElement != null && !string.IsNullOrEmpty(mappingName) && injection != null && ViewLayout != null)
            {
                // change Record and Group Header Color
                if (displayElement.Kind == DisplayElementKind.Record ||
                    displayElement.Kind == DisplayElementKind.Caption)
                {
                    // A null lookup result means the column is not a report column, and its style
                    // is left untouched.
                    ReportColumn reportColumn = ViewLayout.ReportColumns[mappingName];
                    if (reportColumn != null)
                    {
                        // change record color, if not valid value.
                        switch (displayElement.Kind)
                        {
                            case DisplayElementKind.Record:
                                {
                                    if (!IsValidReportValue(injection))
                                    {
                                        styleInfo.BackColor = s_InvalidReportValueCellColor;
                                    }
                                }
                                break;
                            case DisplayElementKind.Caption:
                                {
                                    // change group header color
                                    if (InjectionList != null)
                                    {
                                        // The whole InjectionList is checked, not only the
                                        // injections inside this group. As a result, every caption
                                        // turns the invalid color as soon as one injection
                                        // anywhere is invalid.
                                        if (InjectionList.Cast<IInjection>().Any(item => !IsValidReportValue(item)))
                                        {
                                            styleInfo.BackColor = s_InvalidReportValueCellColor;
                                        }
                                    }
                                }
                                break;
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Keeps the grid's summary rows in line with the layout. Summary rows are built only when
        /// global statistics are on, the layout has summary columns, and at least one visible grid
        /// column is a report column. If any of these is missing, all summary rows are removed and
        /// the summaries are refreshed.
        /// </summary>
        void UpdateSummaryRows()
        {
            if (ViewLayout == null || GroupingGrid == null)
            {
                return;
            }

            // Visible columns are matched by Name against report column Ids. The query is lazy and
            // is run by the Count() call below.
            var summaryCols = GroupingGrid.TableDescriptor.VisibleColumns.OfType<GridVisibleColumnDescriptor>().Where(column =>
                        ViewLayout.ReportColumns.Any(item => item.Id == column.Name));

            if (ViewLayout.ReportColumns.SummaryColumns.Count > 0 && ViewLayout.GlobalStatistics && (summaryCols == null || summaryCols.Count() > 0))
            {
                // Summary rows are built only when the descriptor has none yet. When rows already
                // exist, this call leaves them as they are.
                if (ViewLayout.GlobalStatistics && ViewLayout.ReportColumns.SummaryColumns.Count > 0 && GroupingGrid.TableDescriptor.SummaryRows.Count <= 0)
                {
                    // The summary column definitions must be pushed first, so that the refresh
                    // computes summaries for them.
                    this.ReportVariableManager.SummaryRowsColumns.UpdateSummaryColumns(ViewLayout.ReportColumns.SummaryColumns);
                    this.ReportVariableManager.RefreshGridSummaries();
                }
            }
            else
            {
                this.ReportVariableManager.SummaryRowsColumns.RemoveAllSummaryRows();
                this.ReportVariableManager.RefreshGridSummaries();
            }
        }

        /// <summary>
        /// Uses the grid's current cell as the anchor for inserting the new columns.
        /// </summary>
        public void ShowReportColumnWizard()
        {
            ShowReportColumnWizard(GroupingGrid.TableControl.CurrentCell.RowIndex, GroupingGrid.TableControl.CurrentCell.ColIndex);
        }

        /// <summary>
        /// Opens the report column wizard and inserts each newly chosen report column after the
        /// column at (rowIndex, colIndex). Without the ManageSequenceVariables privilege on the
        /// sequence, it returns silently. The dialog is disposed by the using block whatever the
        /// outcome.
        /// </summary>
        public void ShowReportColumnWizard(int rowIndex, int colIndex)
        {
            if (ViewLayout != null && Sequence != null && GroupingGrid.TableControl != null)
            {
                if (!ContainedObjectsHelper.HasItemPrivilege(Sequence, "ManageSequenceVariables"))
                {
                    return;
                }

                using (var reportColumnWizard = this.CreateReportColumnWizard())
                {
                    if (reportColumnWizard.ShowDialog() == DialogResult.OK)
                    {
                        try
                        {
                            // Layout events stay detached while ViewLayout and the grid are
                            // changed. The finally block re-attaches them even when an error is
                            // reported.
                            this.UnsubscribeLayoutEvents();
                            bool updated = false;

                            // By default new columns go at the end. If the anchor cell is in
                            // visible column 3, insertIndex becomes 4. If the anchor's name is not
                            // among the visible columns, IndexOf returns -1 and insertIndex
                            // becomes 0.
                            int insertIndex = GroupingGrid.TableDescriptor.VisibleColumns.Count;
                            GridTableCellStyleInfo style = GroupingGrid.TableControl.GetTableViewStyleInfo(rowIndex, colIndex);
                            if (style != null && style.TableCellIdentity != null && style.TableCellIdentity.Column != null)
                            {
                                insertIndex = GroupingGrid.TableDescriptor.VisibleColumns.IndexOf(style.TableCellIdentity.Column.Name) + 1;
                            }

                            string selectedChannelDisplayName = SelectedChannelDisplayName;
                            // Every selected column is passed the same insertIndex.
                            foreach (ReportColumn reportColumn in reportColumnWizard.SelectedReportFields)
                            {
                                // Columns already in the layout, matched by Id, are skipped, so
                                // selecting an existing field again does not duplicate it.
                                if (!ViewLayout.ReportColumns.Contains(reportColumn.Id))
                                {
                                    ViewLayout.ReportColumns.Add(insertIndex, GroupingGrid, reportColumn);
                                    // The first injection serves as a sample for the header text.
                                    // It is null when the list is empty.
                                    IInjection injection = InjectionList.Count > 0 ? InjectionList[0] : null;
                                    reportColumn.UpdateHeaderText(selectedChannelDisplayName, GroupingGrid, injection, null, true);
                                    updated = true;
                                }
                            }

                            // The layout is rebuilt, saved and given tasks only when at least one
                            // column was actually added.
                            if (updated)
                            {
                                ViewLayout.UpdateLayout(GroupingGrid, Sequence);
                                ViewLayout.SelectedChannel = this.SelectedChannel;
                                ViewLayout.UpdateGrid(GroupingGrid, Sequence);

                                SaveViewLayout();

                                // Tasks are added for every selected field, including fields
                                // skipped above because they were already present.
                                foreach (var reportColumn in reportColumnWizard.SelectedReportFields)
                                {
                                    AddReportColumnTasks(reportColumn);
                                }

                                UpdateSummaryRows();
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors are reported through the exception handler instead of being
                            // rethrown to the caller.
                            ChromeleonExceptionHandler.ReportError(ex);
                        }
                        finally
                        {
                            this.SubscribeLayoutEvents();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the column manager with a ReportColumnInfo that describes the current report
        /// columns, the selected column, the channel and a sample injection. On OK, the changes are
        /// applied through ProcessColumnInfo, and chromatogram plot tasks are added or removed if
        /// the plot column's visibility changed. Returns DialogResult.None when there is no layout.
        /// </summary>
        public DialogResult ShowColumnManager(string selectedColumnName, int rowIndex, int colIndex)
        {
            if (ViewLayout == null)
            {
                return DialogResult.None;
            }
            // The layout is refreshed from the grid before ViewLayout.ReportColumns is handed to
            // the dialog.
            ViewLayout.UpdateLayout(GroupingGrid, Sequence);

            IEnumerable<ICustomField> addedCustomFields;
            IEnumerable<string> removedCustomFieldNames;
            bool customFieldModified = false;

            ReportColumnInfo columnInfo = new ReportColumnInfo()
            {
                SelectedChannel = this.SelectedChannel,
                Columns = ViewLayout.ReportColumns,
                SelectedColumnName = selectedColumnName,
                ResultCallbackValues = GetSelectedReportVariableInfo,
                ContextSource = (Sequence.Url == null ? string.Empty : Sequence.Url.ToString())
            };

            GridCurrentCell currentCell = GroupingGrid.TableControl.GetNestedCurrentCell();
            // Out-of-range indexes fall back to the first injection. For example, a source index
            // of -1, or one equal to InjectionList.Count, becomes 0.
            int sourceIndex = RowIndexToSourceIndex(currentCell.RowIndex);
            if (sourceIndex <= 0 || sourceIndex >= InjectionList.Count)
            {
                sourceIndex = 0;
            }

            // When the list is empty, columnInfo.Injection is left unset.
            if (InjectionList.Count > 0)
            {
                columnInfo.Injection = InjectionList[sourceIndex];
            }

            // The out parameters return the custom field changes made in the dialog.
            // customFieldModified is passed to ProcessColumnInfo as its updated flag, so custom
            // field edits alone are enough to trigger the rebuild.
            DialogResult result = ViewLayout.ShowColumnManager(GroupingGrid, Sequence, IsSequenceRunning, columnInfo, out addedCustomFields, out removedCustomFieldNames, out customFieldModified);
            if (result == DialogResult.OK)
            {
                // Visibility is sampled before and after the changes, so that only an actual
                // change alters the plot tasks.
                var chromatogramPlotColumnVisibleBefore = IsChromatogramPlotColumnVisible();

                ProcessColumnInfo(rowIndex, colIndex, columnInfo, customFieldModified, addedCustomFields, removedCustomFieldNames);

                var chromatogramPlotColumnVisibleAfter = IsChromatogramPlotColumnVisible();

                UpdateChromatogramPlotTasks(chromatogramPlotColumnVisibleBefore, chromatogramPlotColumnVisibleAfter);
            }

            return result;
        }
        
        /// <summary>
        /// The plot column counts as visible when its name is found among the descriptor's visible
        /// columns.
        /// </summary>
        private bool IsChromatogramPlotColumnVisible()
        {
            return GroupingGrid.TableDescriptor.VisibleColumns.IndexOf(ColumnsSetupMixin.ColumnNameChromatogramPlot) >= 0;
        }

        /// <summary>
        /// Plot tasks are added when the column becomes visible and removed when it becomes hidden.
        /// Unchanged visibility, a null Sequence or a null SelectedChannel does nothing.
        /// </summary>
        private void UpdateChromatogramPlotTasks(bool chromatogramPlotColumnVisibleBefore, bool chromatogramPlotColumnVisibleAfter)
        {
            if (Sequence != null && this.SelectedChannel != null)
            {
                if (!chromatogramPlotColumnVisibleBefore && chromatogramPlotColumnVisibleAfter)
                {
                    this.AddChromatogramPlotInjectionTasks(this.Sequence, this.SelectedChannel);
                }
                else if (chromatogramPlotColumnVisibleBefore && !chromatogramPlotColumnVisibleAfter)
                {
                    this.RemoveChromatogramPlotInjectionTasks(this.Sequence, this.SelectedChannel);
                }
            }
        }

        /// <summary>
        /// Applies the column manager's result. It adds new report columns after the anchor column
        /// and removes deleted ones. If anything changed, or if updated came in as true, it applies
        /// the custom field changes, updates and saves the layout, schedules tasks for added and
        /// edited columns, and rebuilds the summaries. UpdateLayout is not called here, because
        /// ShowColumnManager calls it before the dialog opens.
        /// </summary>
        private void ProcessColumnInfo(int rowIndex, int colIndex, ReportColumnInfo columnInfo, bool updated, IEnumerable<ICustomField> addedCustomFields, IEnumerable<string> removedCustomFieldNames)
        {
            this.UnsubscribeLayoutEvents();
            try
            {
                string selectedChannelDisplayName = SelectedChannelDisplayName;
                foreach (ReportColumn reportColumn in columnInfo.AddedColumns)
                {
                    if (!ViewLayout.ReportColumns.Contains(reportColumn.Id))
                    {
                        // The anchor position is computed inside the loop, so each insertion sees
                        // the visible columns as earlier insertions left them.
                        int insertIndex = GroupingGrid.TableDescriptor.VisibleColumns.Count;
                        GridTableCellStyleInfo style = GroupingGrid.TableControl.GetTableViewStyleInfo(rowIndex, colIndex);
                        if (style != null && style.TableCellIdentity != null && style.TableCellIdentity.Column != null)
                        {
                            insertIndex = GroupingGrid.TableDescriptor.VisibleColumns.IndexOf(style.TableCellIdentity.Column.Name) + 1;
                        }
                        ViewLayout.ReportColumns.Add(insertIndex, GroupingGrid, reportColumn);
                        IInjection injection = InjectionList.Count > 0 ? InjectionList[0] : null;
                        reportColumn.UpdateHeaderText(selectedChannelDisplayName, GroupingGrid, injection, null, true);
                        updated = true;
                    }
                }
                foreach (string removedMappingName in columnInfo.RemovedColumns)
                {
                    // Removed names that are not in the layout are ignored and do not set updated.
                    ReportColumn reportColumn = ViewLayout.ReportColumns[removedMappingName];
                    if (reportColumn != null)
                    {
                        ViewLayout.ReportColumns.Remove(GroupingGrid, reportColumn);
                        updated = true;
                    }
                }

                if (updated)
                {
                    // Added custom fields are appended after the last visible column.
                    UpdateCustomColumns(addedCustomFields, removedCustomFieldNames);

                    ViewLayout.SelectedChannel = this.SelectedChannel;
                    ViewLayout.UpdateGrid(GroupingGrid, Sequence);
                    SaveViewLayout(true, true);
                    foreach (ReportColumn addedColumn in columnInfo.AddedColumns)
                    {
                        if (addedColumn != null)
                        {
                            AddReportColumnTasks(addedColumn);
                        }
                    }

                    // Edited columns get the same task scheduling as added ones.
                    foreach (ReportColumn editedColumn in columnInfo.EditedColumns)
                    {
                        if (editedColumn != null)
                        {
                            AddReportColumnTasks(editedColumn);
                        }
                    }

                    UpdateSummaryRows();
                }
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex);
            }
            finally
            {
                this.SubscribeLayoutEvents();
            }
        }

        /// <summary>
        /// Removes the report column under the given cell. Columns that CustomColumnManager does
        /// not treat as report columns are ignored. The column is looked up by MappingName and then
        /// checked by Id before removal.
        /// </summary>
        public void DeleteReportColumn(int rowIndex, int colIndex)
        {
            if (ViewLayout == null || Sequence == null || GroupingGrid.TableControl == null)
            {
                return;
            }

            ReportColumn reportColumn = null;

            GridTableCellStyleInfo style = GroupingGrid.TableControl.GetTableViewStyleInfo(rowIndex, colIndex);
            if (style != null && style.TableCellIdentity != null && style.TableCellIdentity.Column != null && CustomColumnManager.IsReportColumn(style.TableCellIdentity.Column))
            {
                reportColumn = ViewLayout.ReportColumns[style.TableCellIdentity.Column.MappingName];
            }

            if (reportColumn != null)
            {
                try
                {
                    UnsubscribeLayoutEvents();

                    bool updated = false;

                    if (ViewLayout.ReportColumns.Contains(reportColumn.Id))
                    {
                        ViewLayout.ReportColumns.Remove(GroupingGrid, reportColumn);
                        updated = true;
                    }

                    if (updated)
                    {
                        // The inner catch reports failures during the rebuild, while the outer
                        // finally always re-attaches layout events.
                        try
                        {
                            ViewLayout.UpdateLayout(GroupingGrid, Sequence);
                            ViewLayout.SelectedChannel = this.SelectedChannel;
                            ViewLayout.UpdateGrid(GroupingGrid, Sequence);

                            SaveViewLayout();

                            UpdateSummaryRows();
                        }
                        catch (Exception ex)
                        {
                            ChromeleonExceptionHandler.ReportError(ex);
                        }
                    }
                }
                finally
                {
                    this.SubscribeLayoutEvents();
                }
            }
        }

        /// <summary>
        /// Builds the per-record StatisticsSummary for a summary descriptor. For a report column,
        /// it uses ReportColumnCache's numeric value for the record's injection and the selected
        /// channel. If that fails, or the column is not a report column, it falls back to the
        /// descriptor's raw value parsed as a double. A null, DBNull, NaN or unparsable value gives
        /// an empty array, so the record adds no value to the statistic.
        /// </summary>
        private StatisticsSummary CreateSummaryMethod(SummaryDescriptor summaryDescriptor, Record record)
        {
            double[] values = null;
            if (summaryDescriptor != null && record != null)
            {
                if (this.ViewLayout != null)
                {
                    ReportColumn reportColumn = this.ViewLayout.ReportColumns[summaryDescriptor.MappingName];
                    if (reportColumn != null)
                    {
                        IInjection injection = record.GetData() as IInjection;
                        if (injection != null)
                        {
                            double numericValue;
                            if (ReportColumnCache.TryGetNumericReportValue(injection, this.SelectedChannel, reportColumn, null, out numericValue))
                            {
                                values = new double[] { numericValue };
                            }
                        }
                    }
                }

                // fallback to shared custom fields summary calculation
                if (values == null)
                {
                    object value = summaryDescriptor.GetValue(record);
                    // For example, the string "12.5" yields 12.5, while double.NaN, DBNull and
                    // null all leave values null.
                    if (value != null && !(value is System.DBNull) && (!(value is double) || (!double.IsNaN((double)value))))
                    {
                        double number;
                        // ToString and TryParse both use the current culture, so a double value
                        // survives the round trip.
                        if (double.TryParse(value.ToString(), out number))
                        {
                            values = new double[] { number };
                        }
                    }
                }
            }
            return new StatisticsSummary(values ?? new double[0]);
        }

        /// <summary>
        /// Recomputes the header text of every report column for the given channel. The first
        /// injection is used as the sample, or null when the list is empty.
        /// </summary>
        private void UpdateReportColumnsHeaderText(string selectedChannel)
        {
            if (ViewLayout != null && ViewLayout.ReportColumns != null)
            {
                string selectedChannelDisplayName = ChannelHelpers.GetChannelDisplayName(selectedChannel);
                IInjection injection = InjectionList.FirstOrDefault();
                foreach (ReportColumn reportColumn in this.ViewLayout.ReportColumns)
                {
                    reportColumn.UpdateHeaderText(selectedChannelDisplayName, GroupingGrid, injection, null, false);
                }
            }
        }

        /// <summary>
        /// Inserts the given custom variable columns at insertIndex, then updates, applies and
        /// saves the layout. Without the ManageSequenceVariables privilege it does nothing, and
        /// layout events are detached during the change.
        /// </summary>
        private void UpdateGridWithCustomVariables(int insertIndex, IEnumerable<ICustomField> selectedCustomFields)
        {
            if (ViewLayout != null && Sequence != null && ContainedObjectsHelper.HasItemPrivilege(Sequence, "ManageSequenceVariables"))
            {
                UnsubscribeLayoutEvents();
                try
                {
                    UpdateCustomColumns(insertIndex, selectedCustomFields, null);

                    ViewLayout.UpdateLayout(GroupingGrid, Sequence);
                    ViewLayout.SelectedChannel = this.SelectedChannel;
                    ViewLayout.UpdateGrid(GroupingGrid, Sequence);

                    SaveViewLayout();
                }
                catch (Exception ex)
                {
                    ChromeleonExceptionHandler.ReportError(ex);
                }
                finally
                {
                    this.SubscribeLayoutEvents();
                }
            }
        }

        /// <summary>
        /// Updates the custom fields and the grid columns with <paramref name="addedCustomFields" /> and <paramref name="removedCustomFieldNames" />.
        /// This method does not update <see cref="ViewLayout" /> or write <see cref="ViewLayout" /> back to sequence.
        /// </summary>
        /// <param name="insertIndex">
        /// An index in VisibleColumns collection where to insert added columns.
        /// </param>
        /// <param name="addedCustomFields">
        /// Newely added custom field definitions
        /// </param>
        /// <param name="removedCustomFieldNames">
        /// Names of recently removed custom field definitions.        
        /// </param>
        private void UpdateCustomColumns(int insertIndex, IEnumerable<ICustomField> addedCustomFields, IEnumerable<string> removedCustomFieldNames)
        {
            // A negative index is rejected before any collection or handler is touched.
            if (insertIndex < 0)
            {
                throw new ArgumentOutOfRangeException("insertIndex");
            }            

            // If any of these three is missing, no field or column is changed.
            if (InjectionList != null && this.TransactionContext != null && this.CustomFields != null)
            {
                try
                {
                    // The handlers are detached so that the additions and removals made here do
                    // not reach OnCustomFieldAdded or OnCustomFieldRemoved. The finally block
                    // always restores them.
                    this.CustomFields.CustomFieldAdded -= this.OnCustomFieldAdded;
                    this.CustomFields.CustomFieldRemoved -= this.OnCustomFieldRemoved;

                    if (addedCustomFields != null)
                    {
                        foreach (ICustomField addedCustomField in addedCustomFields)
                        {
                            CustomFields.Add(addedCustomField);
                            // The item properties are reset after each Add, so the descriptor
                            // knows the new field before its column is created.
                            GroupingGrid.TableDescriptor.SetItemProperties(InjectionList);

                            if (!GroupingGrid.TableDescriptor.Columns.Contains(addedCustomField.MappingName))
                            {
                                GridColumnDescriptor columnDescriptor = ColumnsSetupMixin.CreateCustomFieldColumn(InjectionList, addedCustomField.MappingName);
                                columnDescriptor.Appearance.AnyRecordFieldCell.VerticalAlignment = GridVerticalAlignment.Middle;
                                if (!GroupingGrid.TableDescriptor.Fields.Contains(columnDescriptor.Name))
                                {
                                    // The field is registered under the column Name, typed by the
                                    // runtime type of the field's TypeDefinition. The MappingName
                                    // is registered separately as a string when it differs.
                                    GroupingGrid.TableDescriptor.Fields.Add(new FieldDescriptor(columnDescriptor.Name, addedCustomField.TypeDefinition.GetType()));
                                }
                                // field descriptor uses mapping name 
                                // if mapping name is different from name, than add it alway to table descriptor.
                                if (!GroupingGrid.TableDescriptor.Fields.Contains(columnDescriptor.MappingName))
                                {
                                    GroupingGrid.TableDescriptor.Fields.Add(new FieldDescriptor(columnDescriptor.MappingName, typeof(string)));
                                }
                                GroupingGrid.TableDescriptor.Columns.Add(columnDescriptor);
                            }
                            if (!GroupingGrid.TableDescriptor.VisibleColumns.Contains(addedCustomField.MappingName))
                            {
                                // The post-increment keeps the selection order. With insertIndex 5
                                // and fields A and B, A goes to 5 and B to 6. Fields that are
                                // already visible do not take a slot.
                                GroupingGrid.TableDescriptor.VisibleColumns.Insert(insertIndex++, addedCustomField.MappingName);
                            }

                            // Marks the table for rebuilding so the grid picks up the changed
                            // columns.
                            GroupingGrid.Table.TableDirty = true;
                        }
                    }

                    if (removedCustomFieldNames != null)
                    {
                        // Matching fields are copied into a list first, because removing them from
                        // CustomFields while enumerating it would break the enumeration.
                        List<IField> deleteCustomFields = CustomFields.Where(field => removedCustomFieldNames.Contains(field.MappingName)).ToList();
                        foreach (ICustomField deleteCustomField in deleteCustomFields)
                        {
                            CustomFields.Remove(deleteCustomField.MappingName);
                            GroupingGrid.TableDescriptor.SetItemProperties(InjectionList);

                            if (GroupingGrid.TableDescriptor.VisibleColumns.Contains(deleteCustomField.MappingName))
                            {
                                GroupingGrid.TableDescriptor.VisibleColumns.Remove(deleteCustomField.MappingName);
                            }
                            if (GroupingGrid.TableDescriptor.Columns.Contains(deleteCustomField.MappingName))
                            {
                                GroupingGrid.TableDescriptor.Columns.Remove(deleteCustomField.MappingName);
                            }
                            
                            GroupingGrid.Table.TableDirty = true;
                        }
                    }
                }
                finally
                {
                    this.CustomFields.CustomFieldAdded += this.OnCustomFieldAdded;
                    this.CustomFields.CustomFieldRemoved += this.OnCustomFieldRemoved;
                }
            }
        }

        /// <summary>
        /// Overload that appends the added custom field columns after the last visible column.
        /// </summary>
        private void UpdateCustomColumns(IEnumerable<ICustomField> addedCustomFields, IEnumerable<string> removedCustomFieldNames)
        {
            int insertIndex = GroupingGrid.TableDescriptor.VisibleColumns.Count;
            UpdateCustomColumns(insertIndex, addedCustomFields, removedCustomFieldNames);
        }

        /// <summary>
        /// Creates a wizard to add or edit custom variables.
        /// </summary>
        /// <param name="customFieldContext">Indicates where custom variables are stored.</param>
        /// <param name="containerType">Indicates whether custom variables are for the sequence or just the sequence template.</param>
        /// <returns>A custom variables wizard.</returns>
        private CustomVariablesWizard CreateCustomVariablesWizard(CustomFieldContext customFieldContext, CustomFieldContext containerType)
        {
            // Chooses which field collection the wizard filters on. Injection and Sequence
            // contexts use the sequence's own collections, and every other context uses the data
            // source's global fields.
            ICustomFieldCollection customFields = null;
            // Any context other than injection or sequence variables uses the data source's global
            // custom fields.
            switch (customFieldContext)
            {
                case CustomFieldContext.Injection:
                    customFields = Sequence.Injections.CustomFields;
                    break;
                case CustomFieldContext.Sequence:
                    customFields = Sequence.CustomFields;
                    break;
                default:
                    customFields = Sequence.DataSource.GlobalCustomFields;
                    break;
            }

            // The wizard gets the data source, the field context, the container type and the
            // collection chosen above as FilteredFields.
            CustomVariablesWizard customVariablesWizard = new CustomVariablesWizard(new CustomVariablesContext()
            {
                DataSource = Sequence.DataSource,
                CustomFieldType = customFieldContext,
                ContainerType = containerType,
                FilteredFields = customFields
            });
            return customVariablesWizard;
        }

        /// <summary>
        /// Deletes the custom field column under the given cell, removing it from CustomFields, the
        /// visible columns and the descriptor's columns. The field is matched by comparing the
        /// column's Name with each field's MappingName, and non-custom-field columns are ignored.
        /// </summary>
        private void DeleteUserDefinedVariable(int rowIndex, int colIndex)
        {
            if (ViewLayout == null || Sequence == null || GroupingGrid.TableControl == null || CustomFields == null)
            {
                return;
            }

            GridTableCellStyleInfo style = GroupingGrid.TableControl.GetTableViewStyleInfo(rowIndex, colIndex);
            if (style != null && style.TableCellIdentity != null && style.TableCellIdentity.Column != null && CustomColumnManager.IsCustomFieldColumn(style.TableCellIdentity.Column))
            {
                // The matches are copied into a list before the loop removes them from
                // CustomFields.
                List<IField> customFields = CustomFields.Where(item => item.MappingName == style.TableCellIdentity.Column.Name).ToList();
                if (customFields != null)
                {
                    foreach (var customField in customFields)
                    {
                        CustomFields.Remove(customField.MappingName);

                        if (GroupingGrid.TableDescriptor.VisibleColumns.Contains(customField.MappingName))
                        {
                            GroupingGrid.TableDescriptor.VisibleColumns.Remove(customField.MappingName);
                        }
                        if (GroupingGrid.TableDescriptor.Columns.Contains(customField.MappingName))
                        {
                            GroupingGrid.TableDescriptor.Columns.Remove(customField.MappingName);
                        }
                    }
                }
            }
        }
    }
}
