using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using log4net;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Brimerel.Chromeleon.Sdk.Addins;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.Forms;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.Symbols.Helper;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.SequenceEditorControl.Dialogs;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Chromeleon.UserInterface.InstrumentControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting;
using Mivotor.Chromeleon.UserManager.UserInterface;
using Mivotor.Common.LogicUtil.TrayLayout;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Common.Controls;
using System.Linq;
using Mivotor.Common.Utilities;
using System.Collections.Generic;
using Mivotor.Chromeleon.SequenceEditorControl.Properties;
using GridColumnDescriptor = Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor;
using GridTableControl = Syncfusion.Windows.Forms.Grid.Grouping.GridTableControl;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    /// <summary>
    /// The interface object for the grid used in the sequence view.
    /// </summary>
    public partial class SequenceEditorViewControl : UserControl, IControlCmSerializable, ICommandContext, ISymbolValueWatcher
    {
        #region Methods

        /// <summary>
        /// Toggles locking for the specified injections.
        /// </summary>
        /// <param name="injections">The injections to lock or unlock.</param>
        private void ToggleInjectionLock(IEnumerable<IInjection> injections)
        {
            if (injections != null && injections.Any() && Sequence != null && TransactionContext != null)
            {
                var oldCursor = Cursor.Current;
                try
                {
                    Cursor.Current = Cursors.WaitCursor;

                    bool updatesWereApplied = false;

                    // If any of the selected injections are locked, unlock all selected injections.
                    // Otherwise lock all selected injections.
                    IEnumerable<IInjection> lockedInjections = injections.Where(item => item.SingleInjectionLocked);
                    // When the selection is mixed, only the locked injections are unlocked and the
                    // unlocked ones are left as they are. Locking happens only when no selected
                    // injection is locked.
                    if (lockedInjections.Any())
                    {
                        updatesWereApplied = Sequence.UnlockInjections(lockedInjections);
                    }
                    else
                    {
                        IEnumerable<IInjection> unlockedInjections = injections.Where(item => !item.SingleInjectionLocked);
                        if (unlockedInjections.Any())
                        {
                            updatesWereApplied = Sequence.LockInjections(unlockedInjections);
                        }
                    }

                    // The grid is refreshed only when the sequence reports that a lock state
                    // actually changed.
                    if (updatesWereApplied)
                    {
                        GroupingGrid.Refresh();
                    }
                }
                catch (MissingPrivilegeException ex)
                {
                    MissingPrivilegeExceptionHandler.ReportMissingPrivilege(ex);
                }
                catch (InjectionLockFailedException ex)
                {
                    // A failed lock is reported in a mode that ends the operation, unlike the
                    // general errors below.
                    ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.ExceptionDlg);
                }
                catch (Exception ex)
                {
                    ChromeleonExceptionHandler.ReportError(ex);
                }
                finally
                {
                    // The previous cursor is restored only if one was captured and something else
                    // has not already replaced the wait cursor.
                    if (oldCursor != null && Cursor.Current != oldCursor)
                    {
                        Cursor.Current = oldCursor;
                    }
                }
            }
        }
 
        /// <summary>
        /// Determines whether the sequence contains any locked injections.
        /// </summary>
        internal bool ContainsLockedInjections
        {
            get
            {
                // The result is false when there is no injection list.
                return InjectionList != null && InjectionList.Cast<IInjection>().Any(injection => injection.SingleInjectionLocked);
            }
        }

        /// <summary>
        /// Loads the plugins.
        /// </summary>
        private void LoadPlugins()
        {
            try
            {
                var thirdPartyManager = ServiceLocator.GetService<IThirdPartyManager>();
                var pluginCommands = new List<ToolStripMenuItem>();
                // Each add-in command receives this control as its command context before it is
                // wrapped in a menu item. The command object is kept in the item's Tag for the
                // click handler.
                foreach (var command in thirdPartyManager.GetInjectionListContextMenuCommands())
                {
                    command.AssignCommandContext(this);
                    var mi = new ToolStripMenuItem(command.Name)
                    {
                        Tag = command,
                        Image = command.Image,
                        ToolTipText = command.Description
                    };
                    mi.Click += OnExtensionToolStripMenuItemClick;
                    pluginCommands.Add(mi);
                }

                // The separator is added only when there is at least one add-in command, so an
                // empty add-in list leaves the menu unchanged.
                if (pluginCommands.Count > 0)
                {
                    m_TableContextMenuStrip.Items.Add(new ToolStripSeparator());
                }

                foreach (var pluginCommand in pluginCommands)
                {
                    m_TableContextMenuStrip.Items.Add(pluginCommand);
                }
            }
            catch (Exception ex)
            {
                // Add-in loading errors are only logged, so the built-in menu items stay usable
                // even when this fails.
                s_Logger.Error(ex);
            }
        }

        /// <summary>
        /// Prints the selected injections preceeded by an injection report.
        /// </summary>
        private void PrintWithReport()
        {
            // Get the selected injections
            IList<IInjection> selectedInjections = GetSelectedInjections(true);
            // The report collection is disposed as soon as printing returns.
            using (var injections = new BatchReportInjectionCollection(Sequence, selectedInjections))
            {
                ConsoleHelper.PrintInjections(injections, FindForm());
            }
        }

        #region // IsSequenceReloading / SetSequenceReloading

        /// <summary>
        /// Determines whether the specified sequence is currently being reloaded.
        /// </summary>
        private static bool IsSequenceReloading(ISequence sequence)
        {
            bool lockTaken = false;
            try
            {
                // The set is static and shared by every instance of this control, so all access
                // goes through this lock. lockTaken makes sure Exit runs only if Enter actually
                // succeeded.
                Monitor.Enter(s_ReloadingSequenceIds, ref lockTaken);
                // A null sequence is never treated as reloading.
                return sequence != null && s_ReloadingSequenceIds.Contains(sequence.Id);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(s_ReloadingSequenceIds);
                }
            }
        }

        /// <summary>
        /// Marks the specified sequence as about to be reloaded (or about to not be reloaded).
        /// </summary>
        private static void SetSequenceReloading(ISequence sequence, bool value)
        {
            if (sequence != null)
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(s_ReloadingSequenceIds, ref lockTaken);
                    // Adding an id that is already present, or removing one that is absent, does
                    // nothing, so repeated calls with the same value are harmless.
                    bool wasReloaded = s_ReloadingSequenceIds.Contains(sequence.Id);
                    if (value && !wasReloaded)
                    {
                        s_ReloadingSequenceIds.Add(sequence.Id);
                    }
                    else if (!value)
                    {
                        if (wasReloaded)
                        {
                            s_ReloadingSequenceIds.Remove(sequence.Id);
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(s_ReloadingSequenceIds);
                    }
                }
            }
        }

        #endregion // IsSequenceReloading / SetSequenceReloading
        /// <summary>
        /// Saves the grouped columns and ungroups them so they are not lost when the 
        /// TableDescriptor is recreated
        /// </summary>
        private void SaveGroupedColumns()
        {
            // Save the grouped columns
            m_GroupedColumns.Clear();
            // Only the column names are stored, because the descriptors are discarded when the
            // TableDescriptor is recreated.
            m_GroupedColumns.AddRange(GroupingGrid.TableDescriptor.GroupedColumns.OfType<SortColumnDescriptor>().Select(column => column.Name));

            // Ungroup all columns so they don't get restored
            GroupingGrid.TableDescriptor.GroupedColumns.Clear();
        }

        /// <summary>
        /// Restores the previousily grouped columns
        /// </summary>
        private void RestoreGroupedColumns()
        {
            // If the group drop area is shown, put back any grouped columns
            if (GroupingGrid.ShowGroupDropArea)
            {
                // Names are re-added in their saved order, which keeps the original group nesting.
                // Columns missing from the new descriptor are skipped.
                foreach (string column in m_GroupedColumns)
                {
                    // Only group columns if it exists
                    if (GroupingGrid.TableDescriptor.Columns.FindByMappingName(column) != null)
                    {
                        GroupingGrid.TableDescriptor.GroupedColumns.Add(column);
                    }
                }
                GroupingGrid.RestoreGroupExpansions();
            }
        }

        /// <summary>
        /// This is a work around for having the control behind the FrameTransactionContext
        /// which means it is a private member of a public class, but is called from 
        /// another UI component.
        /// </summary>
        /// <param name="injection">The injection.</param>
        private void DiscardReloadInjection(IInjection injection)
        {
            try
            {
                var transactionContext = TransactionContext;
                if (transactionContext != null)
                {
                    // In case this is an unneeded injection that was restored in BeginEdit instead of deleted
                    transactionContext.DiscardItemModifications(injection);
                }

                if (injection.HasChangedExternally())
                {
                    // The table is marked dirty before the reload so the grid picks up the
                    // reloaded values on the following Refresh.
                    if (!GroupingGrid.Table.TableDirty)
                    {
                        GroupingGrid.Table.TableDirty = true;
                    }
                    injection.Reload();
                    GroupingGrid.Refresh();
                }
            }
            catch
            {
            } // avoid crash if user clicks away from sequence view before restore is complete 
        }

        #region // Position enumerator methods

        /// <summary>
        /// Moves the enumerator to he next position in the list, or returns the first position if it
        /// has moved past the end of the list.
        /// </summary>
        private string NextPositionEnumeration(IInjection curentInjection)
        {
            var parameters = FillColumnRenumberParameters.Load();

            // When renumbering is off, an inserted row copies the position of the row it is based
            // on.
            if (!parameters.Renumber)
            {
                return curentInjection.Position.BindingValue;
            }
            
            var thisEnum = FillColumnEnumerator.FillPositionEnumerator;
            
            int interval = thisEnum.FillColumnRenumberParameters.Interval;
            if (interval > 1)
            {
                // Keep the current position until the batch is big enough
                int curIndex = InjectionList.IndexOf(curentInjection) + 1;
                // With an interval above 1, the position only advances once the last "interval"
                // rows, ending at this one, all share its position. For example, with interval 3
                // the first two rows always keep their position, because curIndex is 1-based and
                // below 3.
                if (curIndex < interval)
                {
                    return (string)curentInjection.Position;
                }

                // This is the window of rows ending at the current injection. For example, at list
                // index 4 with interval 3, curIndex is 5, so the window is Skip(2).Take(3), which
                // is indices 2, 3 and 4.
                IEnumerable<IInjection> thisBatch = InjectionList.Cast<IInjection>().Skip(curIndex - interval).Take(interval);
                int dupsAsSpecified = thisBatch.Count(item => string.Equals(item.Position.BindingValue, curentInjection.Position.BindingValue));

                // If fewer than "interval" rows in the window share the position, the position is
                // repeated rather than advanced.
                if (dupsAsSpecified < interval)
                {
                    return (string)curentInjection.Position;
                }
            }

            // Our new position is: the index of current position + the step specified. Since positions may
            // be present more than once, we shouldn't do indexof again.
            int newIndex =
                PositionEnumeration.TakeWhile(item => !string.Equals(item.Name, curentInjection.Position.BindingValue)).Count() + thisEnum.FillColumnRenumberParameters.Step;
            // An index outside the enumeration, past the end or negative, also wraps to the first
            // entry.
            if (newIndex >= 0 && newIndex < PositionEnumeration.Count)
            {
                return PositionEnumeration.ElementAt(newIndex).Name;
            }

            // We didn't find our position in the enumeration. We should stick in the first one.
            return PositionEnumeration.First().Name;
        }

        #endregion // Position enumerator methods

        /// <summary>
        /// Gets the RowDisplayIndex of the top RecordsInTable
        /// </summary>
        /// <returns></returns>
        private int GetTopRecordRowDisplayIndex()
        {
            if (GroupingGrid.Table.Records.Count > 0)
            {
                var topElement = GroupingGrid.Table.Records[0].ParentElement;
                // The result is 0 when the grid has no records or when the first record has no
                // parent element.
                return topElement == null ? 0 : GroupingGrid.Table.DisplayElements.IndexOf(topElement);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Gets the display index of the column header element row.
        /// </summary>
        /// <returns>The display index of the column header element if found, otherwise 0.</returns>
        internal int GetColumnHeaderRowDisplayIndex()
        {
            // Find the column header element display index
            IEnumerable<Element> displayedElements = GroupingGrid.Table.DisplayElements.OfType<Element>();
            Element columnHeaderElement = displayedElements.
                FirstOrDefault(element => element.Kind == DisplayElementKind.ColumnHeader);
            // The result falls back to 0 when no column header row is currently displayed.
            return columnHeaderElement == null ? 0 : GroupingGrid.Table.DisplayElements.IndexOf(columnHeaderElement);
        }

        /// <summary>
        /// Determines whether this instance [can fill column].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance [can fill column]; otherwise, <c>false</c>.
        /// </returns>
        private bool CanFillColumn()
        {
            if (!ReadOnly)
            {
                // The RowIndex and ColIndex are not relative to the display elements
                var gridCurrentCell = GroupingGrid.TableControl.GetNestedCurrentCell();
                int rowIndex = gridCurrentCell.RowIndex;
                int colIndex = gridCurrentCell.ColIndex;

                // Don't fill the column header or if the grid is empty
                if (colIndex > 0 && rowIndex > 0 && rowIndex < GroupingGrid.Table.DisplayElements.Count)
                {
                    GridColumnDescriptor columnDescriptor = GroupingGrid.Table.GetColumnDescriptorAt(rowIndex, colIndex);
                    if (columnDescriptor != null)
                    {
                        // Filling follows the column's own read-only flag, and this check is
                        // reached only when the whole control is editable.
                        return !columnDescriptor.ReadOnly;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Determines whether [can delete].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [can delete]; otherwise, <c>false</c>.
        /// </returns>
        private bool CanDelete()
        {
            GridCurrentCell gridCurrentCell = GroupingGrid.TableControl.GetNestedCurrentCell();
            if (GroupingGrid.TableControl.Selections.GetSelectedRows(true, false).Count > 0)
            {
                // RowIndex is not relative to the DisplayElements
                int rowIndex = gridCurrentCell.RowIndex;

                // Ensure in the rows
                if (rowIndex > 0 && rowIndex < GroupingGrid.Table.DisplayElements.Count)
                {
                    Element element = GroupingGrid.Table.DisplayElements[rowIndex];
                    if (element.Kind == DisplayElementKind.Record)
                    {
                        Record record = element.GetRecord();
                        return SequenceEditorHelper.IsDeletable(Sequence, record, Instrument);
                    }
                }
            }
            // Without any selected rows, deletion depends only on whether the grid has a current
            // cell.
            return gridCurrentCell != null && gridCurrentCell.HasCurrentCell ? true : false;
        }
        /// <summary>
        /// Enable or disable open instrument and processing method menus
        /// </summary>
        private void EnableOpenMenuItems(IInjection injection)
        {
            try
            {
                // A KeyNotFoundException from the lookup is treated as "no method", so the menu
                // item is disabled rather than the error being raised.
                m_ProcessingMethodToolStripMenuItem.Enabled = !(null == injection.ProcessingMethod);
            }
            catch (KeyNotFoundException ex)
            {
                s_Logger.Error("EnableOpenMenuItems", ex);
                m_ProcessingMethodToolStripMenuItem.Enabled = false;
            }
            try
            {
                m_InstrumentMethodToolStripMenuItem.Enabled = !(null == injection.InstrumentMethod);
            }
            catch (KeyNotFoundException ex)
            {
                s_Logger.Warn("EnableOpenMenuItems", ex);
                m_InstrumentMethodToolStripMenuItem.Enabled = false;
            }
            m_InstrumentAuditTrailMenuItem.Enabled = !(null == injection.AuditTrail);
        }
        /// <summary>
        /// Gets the selected injections.
        /// </summary>
        /// <param name="rowsOnly">if set to <c>true</c> [rows only].</param>
        /// <returns></returns>
        private IList<IInjection> GetSelectedInjections(bool rowsOnly)
        {
            var selectedInjections = new List<IInjection>();

            // Get selections
            GridTableControl gridTableControl = GroupingGrid.TableControl;
            GridRangeInfoList selections = gridTableControl.Selections.GetSelectedRows(true, true);

            // Loop through all the selections and mark them as selected
            // If they are not displayed this does nothing
            foreach (GridRangeInfo selection in selections)
            {
                // Select all elements in the range
                for (int elementIndex = selection.Top; elementIndex <= selection.Bottom; elementIndex++)
                {
                    // For some reason sometimes the range is greater than the number of rows,
                    // so this really is needed
                    if (GroupingGrid.Table.DisplayElements.Count > elementIndex)
                    {
                        Element element = GroupingGrid.Table.DisplayElements[elementIndex];
                        // Only record rows produce injections. Captions, headers and rows whose
                        // data is not an IInjection are skipped.
                        if (element.Kind == DisplayElementKind.Record)
                        {
                            // Get the injection from the record; the ParentRecord can be null
                            if (element.ParentRecord != null)
                            {
                                var injection = element.ParentRecord.GetData() as IInjection;
                                if (injection != null)
                                {
                                    selectedInjections.Add(injection);
                                }
                            }
                        }
                    }
                }
            }
            return selectedInjections;
        }

        /// <summary>
        /// Copies any Instrument parameters to the view
        /// </summary>
        private void TransferInstrumentParameters()
        {
            // Populate the position combobox from the instrument if it is present
            if ((Instrument != null) && (Instrument.SymbolTable != null))
            {
                // If this is the ASE layout, get those positions, otherwise get the InjectionDevice's Rack Position
                if (ViewLayout.ViewType == SequenceEditorViewType.ASE)
                {
                    var positions = AseInstrumentHelper.GetPositions(Instrument.SymbolTable);
                    // When the instrument supplies no positions, the existing PositionEnumeration
                    // is kept.
                    if (positions.Any())
                    {
                        PositionEnumeration = InjectionDeviceHelper.ConvertToDiscreteValueCollection(positions);
                    }
                }
                else
                {
                    var positions = InjectionDeviceHelper.AssignInjectionDeviceParameters(Instrument.SymbolTable);
                    if (positions.Any())
                    {
                        PositionEnumeration = positions;
                    }
                }
            }

            // Get the injection volume type
            SetInjectVolumeType(Instrument, Sequence);
        }

        /// <summary>
        /// Sets the type of the inject volume and default value for the InjectVolume column.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        /// <param name="sequence"></param>
        private void SetInjectVolumeType(IInstrument instrument, ISequence sequence)
        {
            ITypeNumeric injectVolumeTypeFromSymbols = null;

            // Determine if any inject devices can be found from the instrument
            if (instrument != null)
            {
                ISymbolTable symbolTable = instrument.SymbolTable;
                // Inject devices are looked up only once the online symbol values are ready.
                // Otherwise the volume type comes from the sequence.
                bool symbolsExist = symbolTable != null && symbolTable.OnlineValuesReady;
                if (symbolsExist)
                {
                    // Get all the inject types
                    IEnumerable<IDevice> injectDevices = DeviceHelper.GetInjectDevices(symbolTable);

                    // Get the most specific inject volume type
                    injectVolumeTypeFromSymbols = ContainedObjectsHelper.GetInjectVolumeType(injectDevices);
                }
            }

            // Fall back to sequence if can't get it from the instrument.
            m_InjectVolumeType = injectVolumeTypeFromSymbols ?? GetInjectionVolumeType();
        }

        /// <summary>
        /// Updates the chromatogram column header text based on the selected channel name
        /// </summary>
        /// <param name="channelName">The name of the selected channel</param>
        private void UpdateChromatogramColumnHeaderText(string channelName)
        {
            string channelDisplayName = ChannelHelpers.GetChannelDisplayName(channelName);
            if (GroupingGrid.TableDescriptor.Columns.Contains(ColumnsSetupMixin.ColumnNameChromatogramPlot))
            {
                // An empty channel display name falls back to the default chromatogram caption.
                string headerText = string.IsNullOrEmpty(channelDisplayName)
                    ? ColumnCaptionText.ChromatogramPlot
                    : channelDisplayName;

                // The header is written only when the text differs, which avoids setting the same
                // caption again.
                if (!string.Equals(headerText, GroupingGrid.TableDescriptor.Columns[ColumnsSetupMixin.ColumnNameChromatogramPlot].HeaderText, StringComparison.CurrentCulture))
                {
                    GroupingGrid.TableDescriptor.Columns[ColumnsSetupMixin.ColumnNameChromatogramPlot].HeaderText = headerText;
                }
            }
        }

        /// <summary>
        /// Invokes the data presentation view.
        /// </summary>
        /// <param name="element">The element.</param>
        private void InvokeDataPresentationView(Element element)
        {
            // A data view is opened only for a record row whose sequence has both a data source
            // and a parent.
            if (Sequence.DataSource != null && Sequence.Parent != null && element != null)
            {
                if (element.ParentRecord != null && element.Kind == DisplayElementKind.Record)
                {
                    // Get the injections from the record
                    var injection = element.ParentRecord.GetData() as IInjection;
                    if (injection != null)
                    {
                        SequenceEditorHelper.TryOpenDataPresentationFrame(injection, SelectedChannel);
                    }
                }
            }
        }

        /// <summary>
        /// Inserts the rows internal.
        /// </summary>
        /// <param name="rowCount">The row count.</param>
        /// <param name="atRowIndex">The at row index.</param>
        /// <param name="start">The start.</param>
        private void InsertRowsInternal(int rowCount, int atRowIndex, int start)
        {
            // Every injection goes in at the same atRowIndex, so each insert pushes the previous
            // ones down. The loop runs rowCount minus start times, and none if start is already at
            // or past rowCount.
            for (; start < rowCount; start++)
            {
                InsertInjection(atRowIndex);
            }
        }

        /// <summary>
        /// Selects the added rows
        /// </summary>
        /// <param name="atRowIndex">Index of the at row.</param>
        /// <param name="rowCount">The row count.</param>
        private void FixUpRangeSelection(int atRowIndex, int rowCount)
        {
            // Clear the old selection and make newly selected rows the current selection
            GroupingGrid.TableControl.Selections.Clear(true);
            // The range is inclusive. For example, atRowIndex 5 with rowCount 3 selects rows 5 to
            // 7.
            GroupingGrid.TableControl.Selections.SelectRange(GridRangeInfo.Rows(atRowIndex, atRowIndex + rowCount - 1), true);
        }

        /// <summary>
        /// Inserts the injection at the specified row.
        /// </summary>
        /// <param name="row">The row.</param>
        private void InsertInjection(int row)
        {
            // Inserting at row 0 clamps to index 0, so the first injection becomes the template
            // for a row added at the top.
            var previousIndex = row - 1;
            if (previousIndex < 0)
            {
                previousIndex = 0;
            }

            var injection = InjectionList[previousIndex];

            // The new row's position is derived from the template injection before the insert, so
            // the list index it relies on is still valid.
            string position = NextPositionEnumeration(injection);

            SequenceEditorHelper.InsertInjection(Sequence, previousIndex, row, position);
            // The table is marked dirty before Refresh so the grid rebuilds its records and shows
            // the new injection.
            GroupingGrid.Table.TableDirty = true;
            GroupingGrid.Refresh();
        }

        /// <summary>
        /// Sets the error text of the current record properties that are in error.
        /// </summary>
        /// <param name="errorMsg">The error message.</param>
        private void SetErrorText(string errorMsg)
        {
            try
            {
                GroupingGrid.TableControl.Leave -= OnTableControlLeave;
                GroupingGrid.Enabled = false;
            }
            catch
            { 
            }
            finally
            {
                GroupingGrid.Enabled = true;
                GroupingGrid.TableControl.Leave += OnTableControlLeave;
            }

            var presentError = from x in ((Table) GroupingGrid.Table).CurrentRecordManager.Properties.OfType<CurrentRecordProperty>()
                where x.IsError
                select x; 
            
            presentError.ToList().ForEach(x =>
                    x.Exception = new CellException(errorMsg, x.Exception.InnerException));
        }


        /// <summary>
        /// Gets the cell value per record.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="gridTableCellStyleInfoIdentity">The grid table cell style info identity.</param>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        private static T GetCellValuePerRecord<T>(GridTableCellStyleInfoIdentity gridTableCellStyleInfoIdentity, string name) where T : IValue
        {
            Record currentRecord = gridTableCellStyleInfoIdentity.DisplayElement.GetRecord();
            // The cast throws if the stored value is not of type T.
            T getCurrentValue = (T) currentRecord.GetValue(name);
            return getCurrentValue;
        }

        /// <summary>
        /// Get the text for the Injection status based on the injection's status, whether or not it
        /// is running, preparing or Synchronizing.
        /// </summary>
        private string GetInjectionStatusText(IInjection injection, bool running, bool preparing)
        {
            var status = string.Empty;

            InjectionStatus injectionStatus;
            // An empty result means no override text is shown. This is also the result when the
            // status cannot be read.
            if (InjectionStatusHelper.TryGetStatus(injection, out injectionStatus))
            {
                // The running or preparing flag overrides the text only while the stored status
                // does not already say so.
                if (running)
                {
                    if (InjectionStatus.Running != injectionStatus)
                    {
                        status = EnumHelper.GetEnumDescription(InjectionStatus.Running);
                    }
                }
                else if (preparing)
                {
                    if (InjectionStatus.Preparing != injectionStatus)
                    {
                        status = EnumHelper.GetEnumDescription(InjectionStatus.Preparing);
                    }
                }
                else if (InjectionStatusHelper.IsSynchronizing(injection, Instrument))
                {
                    status = Resources.InjectionStatus_Synchronizing;
                }
                else if ((injectionStatus == InjectionStatus.Running) || (injectionStatus == InjectionStatus.Preparing))
                {
                    // A stored Running or Preparing status shows as unknown while the instrument
                    // connection is terminating, because that status may no longer be current.
                    if (Instrument != null && (Instrument.Connection == Mivotor.Chromeleon.Instruments.Client.Progress.Cancelled))
                    //if we get this event and we need to display status, and the instrument is terminating
                    {
                        status = Resources.InjectionStatus_Unknown;
                    }
                }
                //if none of these is true, its status is Aborting, Done, Time Out or Failed, and this suffices
            }
            return status;
        }

        /// <summary>
        /// Shows the copy data message as a confirmation dialog.
        /// If the user clicks OK, then insert copied data
        /// rows
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [show copy data message]; otherwise, <c>false</c>.
        /// </returns>
        private bool ShowCopyDataMessage()
        {
            // This returns true only when the user answers Yes.
            return (SequenceEditorHelper.ShowYesNoMessageBox(FindForm(), Resources.CopyInjectionDataMessage) == DialogResult.Yes);
        }

        /// <summary>
        /// Shows the paste warning as a confirmation dialog. If the
        /// user clicks OK, then we should carry out the default
        /// paste procedure.
        /// </summary>
        /// <returns></returns>
        private bool ShowPasteWarning()
        {
            // The warning text includes the number of currently selected rows. True (the user
            // answers No) cancels the paste; see CopyPasteMixin.ClipboardPasteInjections.
            var message = string.Format(CultureInfo.CurrentCulture, Resources.InjectionPasteWarningFormat, ColumnsSetupMixin.GetSelectedRowCount(this));
            return (SequenceEditorHelper.ShowYesNoMessageBox(FindForm(), message) == DialogResult.No);
        }

        private void ShowCannotInsertBeforePreparingInjection()
        {
            MessageBox.Show(FindForm(), Resources.CannotInsertBeforePreparingInjection, Application.ProductName,
                MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, 0);
        }

        private void ShowCannotDeleteMessage(ISequence sequence)
        {
            SequenceEditorHelper.ShowCannotDeleteMessageBox(sequence, FindForm());
        }

        private void ShowCannotSetToIdleMessage()
        {
            MessageBox.Show(FindForm(), Resources.CannotSetToIdleBeforePreparingInjection, Application.ProductName,
                MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, 0);
        }

        /// <summary>
        /// Displays the rollover message.
        /// </summary>
        /// <param name="baseValue">The base value.</param>
        private void DisplayRolloverMessage(string baseValue)
        {
            // The same base value fills both placeholders of the format string.
            var message = string.Format(CultureInfo.CurrentCulture, Resources.LastPossibleValue, baseValue, baseValue);
            MessageBox.Show(this, message, Application.ProductName, MessageBoxButtons.OK,
                MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, 0);
        }

        private static void OnCheckRunningOrPreparingRow(ColumnFillProcessingArgs e)
        {
            var injection = e.DestinationRecord.GetData() as IInjection;
            e.ProcessColumn = SequenceEditorHelper.IsModifiable(injection.Sequence, e.DestinationRecord) ? ColumnFillHelper.Result.Process : ColumnFillHelper.Result.DontProcess;
            // A row that is not the source and cannot be modified still advances both enumerators,
            // so later rows get the values they would have had if this row had been filled.
            if (!e.IsSourceRow && e.ProcessColumn == ColumnFillHelper.Result.DontProcess) 
            {
                FillColumnEnumerator.IncrementAll(); // increment the enumerator
                FillColumnFormatTemplateEnumerator.IncrementAll();
            }
            // Both enumerators are switched to read-only for rows that are not processed, so those
            // rows keep their current values.
            FillColumnEnumerator.SetReadOnly(e.ProcessColumn == ColumnFillHelper.Result.DontProcess);
            FillColumnFormatTemplateEnumerator.SetReadOnly(e.ProcessColumn == ColumnFillHelper.Result.DontProcess);
        }
        private static void OnInvokeColumnDialogs(ColumnFillProcessingArgs e)
        {
            // The fill dialogs run only once, on the source row. A cancel from either dialog
            // cancels the whole fill.
            if (e.IsSourceRow)
            {
                if (FillColumnEnumerator.ColumnFillDialog(e.ColumnName, e.SourceRecord) ==
                    ColumnFillHelper.Result.Cancel)
                {
                    e.ProcessColumn = ColumnFillHelper.Result.Cancel;
                }
                var templatePath = string.Empty;
                if (e.SourceRecord != null)
                {
                    // A null cell value becomes an empty template path instead of failing on
                    // ToString.
                    templatePath = (e.SourceRecord.GetValue(e.ColumnName) ?? string.Empty).ToString();
                }
                if (FillColumnFormatTemplateEnumerator.ColumnFillDialog(e.ColumnName, templatePath) ==
                    ColumnFillHelper.Result.Cancel)
                {
                    e.ProcessColumn = ColumnFillHelper.Result.Cancel;
                }
            }
        }
 
        #endregion Methods
    }
}
