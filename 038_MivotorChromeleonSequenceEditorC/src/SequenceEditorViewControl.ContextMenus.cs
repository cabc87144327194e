/*
 * Builds and drives the context menus of the sequence editor grid: the injection table menu with
 * its Compare and Open With submenus, the column header menu with its custom column submenu, and
 * the chromatogram channel menu. The dynamic submenus are rebuilt each time they open, and item
 * visibility and enabled state follow the current selection, read-only state, lock state and
 * instrument state. The column header opening handler stores the clicked cell in the custom
 * columns item's Tag, and the insert, modify, delete and column selection handlers read it back
 * from there. Switching channels demotes the background injection tasks for the old channel before
 * adding tasks for the new one.
 */
#region Using directives

using System;
using Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Syncfusion.Grouping;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Windows.Forms.Tools;

using Brimerel.Chromeleon.Sdk.Addins;

using Mivotor.Chromeleon;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.CustomVariableManager;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Spectrum;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.SequenceEditorControl.Dialogs;
using Mivotor.Chromeleon.UserInterface;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting;
using Mivotor.Chromeleon.UserInterface.CommonControls;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;

using Mivotor.Common.Forms;
#endregion

namespace Mivotor.Chromeleon.SequenceEditorControl {
    public partial class SequenceEditorViewControl : UserControl, IControlCmSerializable, ICommandContext, ISymbolValueWatcher {

        /// <summary>
        /// Rebuilds the Compare submenu on every opening, so its entries always match the current
        /// selection. The previous entries wired to OnCompareClick are removed first. Evaluated
        /// channels are listed before not-evaluated ones, and the separator appears only when both
        /// groups are non-empty.
        /// </summary>
        private void OnCompareDropDownOpening(object sender, EventArgs e) {
            SequenceEditorHelper.RemoveMenuItems(m_CompareToolStripMenuItem.DropDownItems, -1, OnCompareClick);

            var injections = this.GetSelectedInjections(true);

            IList<string> evaluatedChannelNames, nonEvaluatedChannelNames;
            // willUseData is true, so the two lists come back split by evaluation state and
            // sorted, ready for display.
            GetChannelNamesToCompare(injections, willUseData: true, evaluatedChannelNames: out evaluatedChannelNames, notEvaluatedChannelNames: out nonEvaluatedChannelNames);

            CompareChannelsMenuAddItems(injections, evaluatedChannelNames);
            if (evaluatedChannelNames.Any() && nonEvaluatedChannelNames.Any()) {
                m_CompareToolStripMenuItem.DropDownItems.Add(new ToolStripSeparator());
            }
            CompareChannelsMenuAddItems(injections, nonEvaluatedChannelNames);
        }

        /// <summary>
        /// Each channel name is turned into its display name and handed to AssignSignalMenuItem
        /// together with the injections, so the click handler can work on the same selection that
        /// built the menu.
        /// </summary>
        private void CompareChannelsMenuAddItems(IList<IInjection> injections, IList<string> channelNames) {
            foreach (var channelName in channelNames) {
                var channelDisplayName = ChannelHelpers.GetChannelDisplayName(channelName);
                SequenceEditorHelper.AssignSignalMenuItem(this.Sequence, m_CompareToolStripMenuItem.DropDownItems, channelDisplayName, OnCompareClick, injections);
            }
        }

        /// <summary>
        /// A cheap yes/no check used to decide whether Compare is shown. With willUseData false,
        /// both outputs are the same unsorted intersection list, so testing either one would give
        /// the same answer. Passing null makes the callee fetch the selected injections itself.
        /// </summary>
        private bool HaveChannelNamesToCompare() {
            IList<string> evaluatedChannelNames, nonEvaluatedChannelNames;
            GetChannelNamesToCompare(null, willUseData: false, evaluatedChannelNames: out evaluatedChannelNames, notEvaluatedChannelNames: out nonEvaluatedChannelNames);
            var haveChannelNamesToCompare = evaluatedChannelNames.Any() || nonEvaluatedChannelNames.Any();
            return haveChannelNamesToCompare;
        }

        /// <summary>
        /// Finds the channels common to all selected injections that have signals. Signals with no
        /// metadata, signals with a ComponentCopiedId, and service-level signals outside service
        /// mode are skipped. Names are de-duplicated case-insensitively, both per injection and
        /// across the evaluated and not-evaluated pools.
        /// </summary>
        private void GetChannelNamesToCompare(IList<IInjection> injections, bool willUseData, out IList<string> evaluatedChannelNames, out IList<string> notEvaluatedChannelNames) {
            // Lets callers pass null to mean the current grid selection.
            if (injections == null) {
                injections = this.GetSelectedInjections(true);
            }

            List<String> allEvaluatedChannelNames = new List<String>();
            List<String> allNotEvaluatedChannelNames = new List<String>();
            List<List<String>> allChannelNames = new List<List<String>>();
            foreach (var injection in injections) {
                // Injections without any signals add no list at all, so they don't shrink the
                // intersection to empty. An injection whose signals are all skipped still adds an
                // empty list, and that does empty the intersection.
                if (injection.Signals.Count != 0) {
                    var currentInjectionChannelNames = new List<String>();
                    foreach (var signal in injection.Signals) {
                        var channelName = signal.Name;
                        // An exception while reading one signal's metadata drops only that signal,
                        // because the name is added after all the checks. The loop goes on with
                        // the next signal.
                        try {
                            var signalMeta = signal.Metadata;
                            if (signalMeta == null) {
                                continue;
                            }

                            if (signalMeta.ComponentCopiedId.HasValue) {
                                continue;
                            }

                            if (ChannelHelpers.IsServiceLevelSignal(signalMeta) && !Mivotor.Chromeleon.Common.UserProfiles.UserProfiles.ServiceMode) {
                                continue;
                            }

                            if (signalMeta.IsEvaluated) {
                                if (!allEvaluatedChannelNames.Contains(channelName, StringComparer.CurrentCultureIgnoreCase)) {
                                    allEvaluatedChannelNames.Add(channelName);
                                }
                            } else {
                                if (!allNotEvaluatedChannelNames.Contains(channelName, StringComparer.CurrentCultureIgnoreCase)) {
                                    allNotEvaluatedChannelNames.Add(channelName);
                                }
                            }

                            if (!currentInjectionChannelNames.Contains(channelName, StringComparer.CurrentCultureIgnoreCase)) {
                                currentInjectionChannelNames.Add(channelName);
                            }
                        } catch (Exception) {
                        }
                    }
                    // Injections with MS data get the MS channel added both to the evaluated pool
                    // and to their own list, so MS can take part in the intersection.
                    var hasMsData = injection.HasMsData();
                    if (hasMsData) {
                        ChannelHelpers.AddMsChannelIfNotAlreadyExist(allEvaluatedChannelNames, false);
                        ChannelHelpers.AddMsChannelIfNotAlreadyExist(currentInjectionChannelNames, false);
                    }
                    allChannelNames.Add(currentInjectionChannelNames);
                }
            }

            // A comparison needs at least two injections with signals; with fewer, both lists are
            // empty and the Compare menu gets no entries.
            if (allChannelNames.Count < 2) {
                evaluatedChannelNames = new List<String>();
                notEvaluatedChannelNames = new List<String>();
                return;
            }

            // Folds the per-injection lists into their intersection. Example: {UV_1, UV_2}, {UV_1,
            // MS} and {UV_1, UV_2} give {UV_1}. Intersect uses default string equality here, which
            // is case-sensitive, unlike the de-duplication above.
            var intersectionNames = allChannelNames.Aggregate((acc, next) => acc.Intersect(next).ToList());

            // Both outputs are the same list instance in this branch, so a change to one is seen
            // through the other.
            if (!willUseData) {
                evaluatedChannelNames = intersectionNames;
                notEvaluatedChannelNames = intersectionNames;
                return;
            }

            // A name that was evaluated in one injection and not evaluated in another is in both
            // pools, so it appears in both groups of the menu.
            var intersectionEvaluated = allEvaluatedChannelNames.Intersect(intersectionNames).ToList();
            var intersectionNotEvaluated = allNotEvaluatedChannelNames.Intersect(intersectionNames).ToList();
            intersectionEvaluated.Sort(ChannelNameComparer.Instance);
            intersectionNotEvaluated.Sort(ChannelNameComparer.Instance);
            evaluatedChannelNames = intersectionEvaluated;
            notEvaluatedChannelNames = intersectionNotEvaluated;
        }

        /// <summary>
        /// Runs before the table menu shows. If the right-clicked cell lies outside the current
        /// selection, the selection is replaced. Only when the current cell is in column 0 is its
        /// whole row selected, so the later counts and commands refer to that row.
        /// </summary>
        private void OnInjectionsContextMenuStripOpening(object sender, CancelEventArgs e) {
            GridRangeInfo currentCellRangeInfo = this.GroupingGrid.TableControl.CurrentCell.RangeInfo;
            if (!this.GroupingGrid.TableControl.Selections.Ranges.AnyRangeContains(currentCellRangeInfo)) {
                this.GroupingGrid.TableControl.Selections.Clear();
                if (this.GroupingGrid.TableControl.CurrentCell.RangeInfo.Right == 0) {
                    var rowRange = this.GroupingGrid.TableModel.Rows.CreateRangeFromTo(currentCellRangeInfo.Top, currentCellRangeInfo.Top);
                    this.GroupingGrid.TableControl.Selections.Add(rowRange);
                }
            }
            int selectedRowCount = this.GetSelectedRowCount();
            // Short-circuit order matters: HaveChannelNamesToCompare walks the signal metadata of
            // every selected injection, and it only runs when more than one row is selected.
            m_CompareToolStripMenuItem.Visible = (selectedRowCount > 1) && HaveChannelNamesToCompare() && (!UndoRedoMixin.IsNonRecordRowSelected(this));
            m_TableContextToolStripSeparatorEditItems.Visible = !this.ReadOnly;
            m_InsertToolStripMenuItem.Enabled = this.EnableInsert;
            // Fill Column is disabled for exactly one selected row. Zero or several rows still
            // defer to EnableFillColumn.
            m_FillColumnStripMenuItem.Enabled = selectedRowCount != 1 && this.EnableFillColumn;
            m_DeleteToolStripMenuItem.Enabled = this.EnableDelete;
            m_PasteToolStripMenuItem.Enabled = this.EnablePaste;
            m_UndoToolStripMenuItem.Enabled = this.EnableUndo;
            m_RedoToolStripMenuItem.Enabled = this.EnableRedo;
            // Shown only when the instrument is ready with queue items ready, this sequence is not
            // running, and at least one injection in the list is preparing or running on that
            // instrument.
            m_MenuItemFixRunningSequence.Visible = Instrument != null && Instrument.Connection == Progress.Ready
                && Instrument.QueueItemsReady && !IsSequenceRunning && InjectionList.Cast<IInjection>().Any(injection => injection.IsPreparingOrRunning(Instrument));

            // The lock state is a flag set, so a mixed selection shows both Lock and Unlock. Each
            // is enabled only when the view is editable.
            var lockStates = this.SelectedInjectionLockStates;
            m_MenuItemLockInjections.Visible = ((lockStates & InjectionLockStates.NotLocked) == InjectionLockStates.NotLocked);
            m_MenuItemLockInjections.Enabled = !this.ReadOnly;
            m_MenuItemUnlockInjections.Visible = ((lockStates & InjectionLockStates.Locked) == InjectionLockStates.Locked);
            m_MenuItemUnlockInjections.Enabled = !this.ReadOnly;

            this.m_OpenWithToolStripMenuItem.Visible = DisplayOpenRawFileWith;

            // Top-level items that carry an IMenuCommandInfo in their Tag take their enabled state
            // from it. When disabled, the tooltip shows the reason instead of the description.
            foreach (var item in this.m_TableContextMenuStrip.Items) {
                var menu = item as ToolStripMenuItem;
                if (menu != null) {
                    var commandInfo = menu.Tag as IMenuCommandInfo;
                    if (commandInfo != null) {
                        string statusReason;
                        menu.Enabled = commandInfo.IsEnabled(out statusReason);
                        menu.ToolTipText = menu.Enabled ? commandInfo.Description : statusReason;
                    }
                }
            }
        }

        /// <summary>
        /// Asks for confirmation only while the sequence is running. Otherwise the running and
        /// preparing states are fixed without a prompt.
        /// </summary>
        private void OnFixRunningSequence(object sender, EventArgs e) {
            bool fix = true;
            if (IsSequenceRunning) {
                fix = MessageBox.Show(this, Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.FixRunningSequenceWarningText, Application.ProductName,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
            }
            if (fix) {
                SequenceEditorHelper.FixRunningPreparing(Sequence);
            }
        }

        /// <summary>
        /// Sets the column header menu state. The Tag update and the custom column controls depend
        /// on the mouse being over a grid cell. If it isn't, the Tag keeps whatever cell was stored
        /// before.
        /// </summary>
        private void OnColumnHeaderContextMenuOpening(object sender, CancelEventArgs e) {
            m_ColumnManagerMenuItem.Enabled = !ReadOnly;
            m_CustomColumnsToolStripMenuItem.Enabled = !ReadOnly && !ContainsLockedInjections;
            m_ShowGroupAreaToolStripMenuItem.Checked = ShowGroupDropArea;

            int row, col;
            // Control.MousePosition is in screen coordinates, so it is converted to grid client
            // coordinates before the hit test.
            if (GroupingGrid.TableControl.PointToRowCol(GroupingGrid.TableControl.GridPointToClient(Control.MousePosition), out row, out col)) {
                m_CustomColumnsToolStripMenuItem.Tag = GridRangeInfo.Cell(row, col);
                ReportVariableManager.UpdateCustomColumnControls(new List<ToolStripItem> { m_ModifyCustomColumnToolStripMenuItem, m_DeleteCustomColumnToolStripMenuItem }, col, ReadOnly || ContainsLockedInjections);
                m_InsertReportColumnToolStripMenuItem.Enabled = !ReadOnly && !ContainsLockedInjections;
                m_InsertCustomInjectionColumn.Enabled = !ReadOnly && !ContainsLockedInjections;
            }
        }

        #region Other methods

        /// <summary>
        /// Prints the Sequence.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPrintSequenceToolStripMenuItemClick(object sender, EventArgs e) {
            ConsoleHelper.PrintSequence(this.Sequence, this.FindForm());
        }

        private void OnShowAuditTrailClick(object sender, EventArgs e) {
            ShowInjectionAuditTrail();
        }

        /// <summary>
        /// The batch collection lives only for the export call; the using block disposes it
        /// afterward.
        /// </summary>
        private void OnExportMenuItemClick(object sender, EventArgs e) {
            IList<IInjection> injections;
            injections = GetSelectedInjections(false);

            using (var injCol = new BatchReportInjectionCollection(this.Sequence, injections))
                ConsoleHelper.ExportInjections(injCol, this.FindForm());
        }

        private void OnPrintMenuItemClick(object sender, EventArgs e) {
            PrintWithReport();
        }

        private void OnInsertContextMenuItemClick(object sender, EventArgs e) {
            UndoRedoMixin.OnInsertRows(this, 1);
        }

        /// <summary>
        /// After the rows are deleted, report values are flagged as possibly inconsistent so
        /// dependent report columns can be refreshed.
        /// </summary>
        private void OnDeleteToolStripMenuItemClick(object sender, EventArgs e) {
            UndoRedoMixin.OnDelete(this);
			NotifyInconsistentReportValues(true);
        }

        /// <summary>
        /// Rebuilds the Open With submenu from the applications recommended for the raw file
        /// extension, with the ExportToAMDIS item always last.
        /// </summary>
        private void OnOpenWithDropDownOpening(object sender, EventArgs e) {
            if (m_OpenWithToolStripMenuItem == null || m_OpenWithToolStripMenuItem.DropDownItems == null) {
                s_Logger.Error("OnOpenWithDropDownOpening - ToolStripMenuItem null");
                return;
            }

            try {
                // The ExportToAMDIS item is wired to OnOpenAMDISExport rather than
                // OnOpenWithProgramSelect, so it is removed separately here. It is recognised only
                // when it is the last item and its text matches the resource string. Its handler
                // is detached and the item disposed.
                var removeItem = m_OpenWithToolStripMenuItem.DropDownItems.Count > 0 ? m_OpenWithToolStripMenuItem.DropDownItems[m_OpenWithToolStripMenuItem.DropDownItems.Count - 1] : null;
                if (removeItem != null && removeItem.Text == Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.ExportToAMDIS) { // Don't enumerate last toolstrip item, which is 'Export to AMDIS' 
                    removeItem.Click -= OnOpenAMDISExport;
                    m_OpenWithToolStripMenuItem.DropDownItems.Remove(removeItem);
                    removeItem.Dispose();
                }

                SequenceEditorHelper.RemoveMenuItems(m_OpenWithToolStripMenuItem.DropDownItems, -1, OnOpenWithProgramSelect);

                const string rawExtension = RawFileExtensionWithoutDot;
                // Each application item's Tag holds its open command, which
                // OnOpenWithProgramSelect and the icon lookup read back.
                var recommendedApplications = GetRecommendedApplications(rawExtension);
                if (recommendedApplications != null) {
                    foreach (var application in recommendedApplications) {
                        AssignOpenWithProgramSubMenuItem(m_OpenWithToolStripMenuItem.DropDownItems, GetAssociatedShortApplicationName(application), OnOpenWithProgramSelect, GetAssociatedOpenCommand(application));
                    }
                    
                    // The ExportToAMDIS item is enabled only when m_AMDISPath is non-empty. Its
                    // Tag is the executable path built from that folder.
                    AssignOpenWithProgramSubMenuItem(m_OpenWithToolStripMenuItem.DropDownItems, Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.ExportToAMDIS, OnOpenAMDISExport, Path.Combine(m_AMDISPath, NistLibrary.AMDISForegroundExecutable), string.IsNullOrEmpty(m_AMDISPath) ? false : true);

                } else {
                    s_Logger.Error("OnOpenWithDropDownOpening - recommended applications list is null");
                }
            } catch (Exception ex) {
                s_Logger.Error(ex);
                s_Logger.Error("EnableOpenMenuItems", ex);
            }
        }

        /// <summary>
        /// Adds one text item and returns nothing. ImageScaling None keeps the icon at its native
        /// size. An icon is looked up from the Tag string only for enabled items, so disabled items
        /// show no image.
        /// </summary>
        private void AssignOpenWithProgramSubMenuItem(ToolStripItemCollection dropDownItems, string name, EventHandler onClick, object tag, bool enabled = true) {
            var item = dropDownItems.Add(name);
            item.Click += onClick;
            item.Tag = tag;
            item.Enabled = enabled;
            item.ImageScaling = ToolStripItemImageScaling.None;
            item.Image = enabled ? this.GetAssociatedIcon(tag as string) : null;
        }

        /// <summary>
        /// Uses the header cell stored in the Tag by OnColumnHeaderContextMenuOpening. Top and Left
        /// are its row and column.
        /// </summary>
        private void OnInsertReportColumn(object sender, EventArgs e) {
            if (m_CustomColumnsToolStripMenuItem.Tag != null) {
                GridRangeInfo cell = m_CustomColumnsToolStripMenuItem.Tag as GridRangeInfo;
                if (cell!= null)
                    ShowReportColumnWizard(cell.Top, cell.Left);
            }
        }

        /// <summary>
        /// Opens the custom variables wizard for the injection context at the stored header cell.
        /// </summary>
        private void OnInsertCustomInjectionColumn(object sender, EventArgs e) {
            if (m_CustomColumnsToolStripMenuItem.Tag != null) {
                GridRangeInfo cell = m_CustomColumnsToolStripMenuItem.Tag as GridRangeInfo;
                if (cell != null)
                    this.ShowCustomVariablesWizard(CustomFieldContext.Injection, CustomFieldContext.Injection, cell.Top, cell.Left);
            }
        }

        /// <summary>
        /// Edits the custom column at the header cell stored in the Tag; nothing happens when no
        /// cell is stored.
        /// </summary>
        private void OnEditCustomColumn(object sender, EventArgs e) {
            if (m_CustomColumnsToolStripMenuItem.Tag != null) {
                GridRangeInfo cell = m_CustomColumnsToolStripMenuItem.Tag as GridRangeInfo;
                if (cell != null)
                    EditCustomColumn(cell.Top, cell.Left);
            }
        }

        /// <summary>
        /// Deletes the custom column at the header cell stored in the Tag; nothing happens when no
        /// cell is stored.
        /// </summary>
        private void OnDeleteCustomColumn(object sender, EventArgs e) {
            if (m_CustomColumnsToolStripMenuItem.Tag != null) {
                GridRangeInfo cell = m_CustomColumnsToolStripMenuItem.Tag as GridRangeInfo;
                if (cell != null)
                    this.DeleteCustomColumn(cell.Top, cell.Left);
            }
        }

        private void OnCustomColumnDropDownOpening(object sender, EventArgs e) {
            bool isCustomFieldsOrReportColumn = true;
            var cell = m_CustomColumnsToolStripMenuItem.Tag as GridRangeInfo;
            // The header menu normally stored a cell in the Tag. With a null Tag no style is read
            // and the column is treated as a custom-field column.
            GridTableCellStyleInfo styleInfo = cell != null ? this.GroupingGrid.TableControl.GetTableViewStyleInfo(cell.Top, cell.Left) : null;
            if (styleInfo != null && styleInfo.TableCellIdentity != null &&
                styleInfo.TableCellIdentity.Column != null) {
                isCustomFieldsOrReportColumn = CustomColumnManager.IsCustomFieldColumn(styleInfo.TableCellIdentity.Column);
            }

            // Modify and Delete are disabled when the view is read-only or has locked injections.
            // They are also disabled while the sequence runs, but only on custom field columns.
            // Inserting a report column stays possible during a run; inserting a custom injection
            // column does not.
            var ishItemsDisabled = ReadOnly || ContainsLockedInjections || (IsSequenceRunning && isCustomFieldsOrReportColumn);
            this.ReportVariableManager.UpdateCustomColumnControls(new List<ToolStripItem> { m_ModifyCustomColumnToolStripMenuItem, m_DeleteCustomColumnToolStripMenuItem }, ishItemsDisabled);
            m_InsertReportColumnToolStripMenuItem.Enabled = !ReadOnly && !ContainsLockedInjections;
            m_InsertCustomInjectionColumn.Enabled = !ReadOnly && !ContainsLockedInjections && !IsSequenceRunning;
        }

        /// <summary>
        /// Highlights the target column while the submenu is open. OnCustomColumnDropDownClosed
        /// clears it again.
        /// </summary>
        private void OnCustomColumnDropDownOpened(object sender, EventArgs e) {
            // Select the column            
            if (m_CustomColumnsToolStripMenuItem.Tag != null) {
                GridRangeInfo cell = m_CustomColumnsToolStripMenuItem.Tag as GridRangeInfo;
                if (cell != null)
                    ReportVariableManager.SelectColumn(cell.Left);                    
            }
        }

        private void OnCustomColumnDropDownClosed(object sender, EventArgs e) {
            // Unselect the column
            ReportVariableManager.UnselectAllColumn();
        }

        private void OnOptimizeRowHeights(object sender, EventArgs e) {
            this.OptimizeRowHeights();
        }

        private void OnShowGroupAreaToolStripMenuItemClick(object sender, EventArgs e) {
            // Reads the item's Checked state after the click and applies it to the group drop
            // area.
            ShowGroupDropArea = m_ShowGroupAreaToolStripMenuItem.Checked;
        }

        private void OnColumnManagerMenuItem(object sender, EventArgs e) {
            ShowColumnManager();
        }

        private void OnOptimizeColumnWidths(object sender, EventArgs e) {
            this.OptimizeColumnWidths();
        }

        /// <summary>
        /// Rebuilds the channel menu from all channels of the sequence. The selected display name
        /// is read before clearing, so the current channel can be checked.
        /// </summary>
        private void OnChannelsContextMenuOpening(object sender, CancelEventArgs e) {
			string selectedChannelDisplayName = SelectedChannelDisplayName;

			this.m_ChromatogramChannelsContextMenu.Items.Clear();

			IList<string> evaluatedChannelNames, notEvaluatedChannelNames;
			SequenceHelper.GetChannelNames(Sequence, true, out evaluatedChannelNames, out notEvaluatedChannelNames);

			ChromatogramChannelsContextMenuAddItems(selectedChannelDisplayName, evaluatedChannelNames);
			if (evaluatedChannelNames.Any() && notEvaluatedChannelNames.Any()) {
                this.m_ChromatogramChannelsContextMenu.Items.Add(new ToolStripSeparator());
			}
			ChromatogramChannelsContextMenuAddItems(selectedChannelDisplayName, notEvaluatedChannelNames);

            // Cancelling when no channels exist keeps an empty menu from appearing.
            e.Cancel = m_ChromatogramChannelsContextMenu.Items.Count == 0;
            
        }

        private void ChromatogramChannelsContextMenuAddItems(string selectedChannelDisplayName, IList<string> channelNames) {
            foreach (var channelName in channelNames) {
                var channelDisplayName = ChannelHelpers.GetChannelDisplayName(channelName);
				var menuItem = new ToolStripMenuItem(channelDisplayName);
				// The check mark uses an exact, case-sensitive match of display names, while the
				// click handler compares channel names case-insensitively.
				menuItem.Checked = string.Equals(channelDisplayName, selectedChannelDisplayName, StringComparison.CurrentCulture);
                this.m_ChromatogramChannelsContextMenu.Items.Add(menuItem);
            }
            
        }


        private void OnChannelsContextMenuItemClicked(object sender, ToolStripItemClickedEventArgs e) {
            // Maps the clicked display text back to a channel name. The preferred channel is
            // stored on the sequence only when editable, but the column switches either way.
            var channelName = ChannelHelpers.GetChannelName(e.ClickedItem.Text);
            if (!string.Equals(SelectedChannel, channelName, StringComparison.CurrentCultureIgnoreCase)) {
                if (!this.ReadOnly) {
                    Sequence.PreferredChannel = channelName;
                }
                UpdateChannelColumn(channelName);
            }
        }

        /// <summary>
        /// Order matters: tasks for the old channel are demoted while SelectedChannel still holds
        /// it, and only then is the new channel set and its tasks added. The equality check makes a
        /// repeat call with the same channel a no-op.
        /// </summary>
        private void UpdateChannelColumn(string channelName) {
            if (!string.Equals(this.SelectedChannel, channelName, StringComparison.CurrentCultureIgnoreCase)) {
                // Remove current tasks
                DemoteInjectionTasks(Sequence, this.SelectedChannel);
                SelectedChannel = channelName;
                // Add new tasks
                AddInjectionTasks(Sequence, SelectedChannel);
            }
        }

        private void OnLockInjections(object sender, EventArgs e) {
            this.LockSelectedInjections();
        }

        private void OnUnlockInjections(object sender, EventArgs e) {
            this.UnlockSelectedInjections();
        }

        /// <summary>
        /// Convenience overload that uses the current sequence and selected channel.
        /// </summary>
        private void AddInjectionTasks() {
            AddInjectionTasks(this.Sequence, this.SelectedChannel);
        }

        /// <summary>
        /// Does nothing after disposal or without a sequence data source. Report column tasks are
        /// queued only when the layout has report columns, and plot tasks only when the plot column
        /// is visible.
        /// </summary>
        private void AddInjectionTasks(ISequence sequence, string selectedChannel) {
            if (!IsDisposed && sequence != null && sequence.DataSource != null) {
                if (ViewLayout != null && ViewLayout.ReportColumns.Count > 0) {
                    AddReportColumnTasks(sequence, selectedChannel, this.ViewLayout.ReportColumns);
                }
                if (IsChromatogramPlotColumnVisible()) {
                    this.ChromatogramPlotCellModel.AddChromatogramPlotTasks(sequence, selectedChannel);
                }
            }
        }

        /// <summary>
        /// Queues only the chromatogram plot tasks, under the same disposal and data source guard.
        /// </summary>
        private void AddChromatogramPlotInjectionTasks(ISequence sequence, string selectedChannel) {
            if (!IsDisposed && sequence != null && sequence.DataSource != null) {
                if (IsChromatogramPlotColumnVisible()) {
                    this.ChromatogramPlotCellModel.AddChromatogramPlotTasks(sequence, selectedChannel);
                }
            }
        }

        /// <summary>
        /// Removal skips the plot visibility check, so tasks can be removed even after the plot
        /// column is hidden.
        /// </summary>
        private void RemoveChromatogramPlotInjectionTasks(ISequence sequence, string selectedChannel) {
            if (!IsDisposed && sequence != null && sequence.DataSource != null) {
                this.ChromatogramPlotCellModel.RemoveChromatogramPlotTasks(sequence, selectedChannel);
            }
        }

        /// <summary>
        /// Clears the cached plot and report column values of one injection, so they are computed
        /// again.
        /// </summary>
        private void ResetInjectionCachedValues(IInjection injection) {
            if (!IsDisposed && injection != null) {
                this.ChromatogramPlotCellModel.ResetChromatogramPlot(injection);
                ResetReportColumnValues(injection);
            }
        }

        /// <summary>
        /// Withdraws this channel's background work for both the control's subscriber and the plot
        /// model's subscriber, when it has one. Sequence-level tasks are removed first, then
        /// per-injection tasks are demoted. Any exception is swallowed, so a channel switch goes
        /// on.
        /// </summary>
        private void DemoteInjectionTasks(ISequence sequence, string channel)
        {
            if (sequence != null)
            {
                try
                {
                    var subscribers = new List<InjectionTaskSubscriber> {TaskSubscriber};
                    if (this.ChromatogramPlotCellModel != null && this.ChromatogramPlotCellModel.TaskSubscriber != null)
                    {
                        subscribers.Add(this.ChromatogramPlotCellModel.TaskSubscriber);
                    }

                    InjectionTaskMaster.Instance.RemoveSequenceTasks(sequence.Url, channel, subscribers);
                    InjectionTaskMaster.Instance.DemoteInjectionTasks(sequence.Injections, channel, subscribers);
                }
                catch { }
            }
        }
        #endregion
    }
}
