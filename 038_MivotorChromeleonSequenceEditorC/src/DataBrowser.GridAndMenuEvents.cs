#region Using Directives

using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.UserProfiles;
using Mivotor.Chromeleon.CommonControls.ObjectProperties;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.SequenceEditorControl.Properties;
using Mivotor.Chromeleon.UserInterface.CommonControls;
using Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.DataTypeControls.ObjectAudittrail;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Common.Forms;
using Mivotor.Common.GridExtensions.Syncfusion;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using Brimerel.Chromeleon.Sdk.Addins;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;

#endregion Using Directives

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    /// <summary>
	/// This control displays the contained objects of a data item in a grid.
	/// </summary>
    public partial class DataBrowser : UserControl, IControlCmSerializable, ICommandContext
    {
        #region Methods

        /// <summary>
        /// Drop event used for cross-framework drag and drop and dropping physical files on the table
        /// </summary>
        private void OnGridDragDrop(object sender, DragEventArgs e)
        {
	        // Drop data can be null for a drop from another framework; nothing is done then.
	        if(e.Data == null)
                return;
	        
            // URI data is checked before the file list, so a drag that carries both is handled as
            // a data-object drop.
            if (DragDropHelper.GetUriDataPresent(e.Data)) {
                // Drop from Data Management or other applications
                var droppedUris = new UriItems();
                droppedUris.AddMany(DragDropHelper.GetUriData(e.Data));
                DropDataObjects(droppedUris, new Point(e.X, e.Y), e.Effect);
            }
            else if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
                // Drop from Windows Explorer
                DropFiles(e.Data.GetData(DataFormats.FileDrop) as string[], e.Effect);
            }
        }

        /// <summary>
        /// Drop event used for cross-framework drag and drop and dropping physical files on the table
        /// </summary>
        private void OnGridDragOver(object sender, DragEventArgs e)
        {
            // dropMove starts true so a URI drop that passes keeps Move unless the vault check
            // below clears it.
            bool dropMove = true;
            var dragDropEffect = DragDropEffects.None;

            // Avoid processing when data is null or data from Recycle Bin
            if (e.Data != null && !IsRecycleBin) {
	            bool canDrop = false;

                bool isDropFiles = e.Data.GetDataPresent(DataFormats.FileDrop);
                if (isDropFiles) {
                    // Files from Explorer are never moved, so the profile setting and the Shift
                    // key can only give Copy or Link for them.
                    dropMove = false;
                    canDrop = !IsParentItemReadOnly &&  
                               DataItem.IsParentOfType(ParentItem.GetType(), typeof(AssociatedFile)) &&
                               CanDropFiles(e.Data.GetData(DataFormats.FileDrop) as string[]);
                }
                else if (DragDropHelper.GetUriDataPresent(e.Data)) {
                    // Physical and logical object case
                    IContainedObject targetItemUri;
                    // When the pointer is over a contained item that is itself a parent item, the
                    // drop targets that item; otherwise it targets the folder shown by this grid.
                    // A target that is not an IParentItem yields null, and the drop is refused.
                    IParentItem parentToDrop =
                    TryGetDragDropDestination(new Point(e.X, e.Y), out targetItemUri)
                            ? targetItemUri.DataItem as IParentItem
                            : ParentItem;
                    
                    if ((parentToDrop != null) && !IsReadOnly(parentToDrop)) {
                        var droppedUris = new UriItems();
                        droppedUris.AddMany(DragDropHelper.GetUriData(e.Data));
                        canDrop = CanDropInItem(droppedUris, parentToDrop);

                        if (canDrop) {
                            var destinationUri = ContainedObjectsHelper.GetDataVaultUri(parentToDrop.Url);
                            // Only the first dropped URI is compared, so a mixed drop from several
                            // vaults is judged by its first item alone.
                            var sourceUri = ContainedObjectsHelper.GetDataVaultUri(droppedUris[0]);

                            // A move is offered only when source and destination resolve to the
                            // same data vault; a drop across vaults, or one where either vault URI
                            // cannot be resolved, is a copy.
                            dropMove = sourceUri != null && destinationUri != null &&
                                       sourceUri.IsUriMatch(destinationUri);
                        }
                    }
                }

                if (canDrop) {
	                // The profile option sets the starting effect. AllowAll reports All so the drag
	                // source may accept any effect, while MoveInSameDataVault picks Move only within one
	                // vault.
	                switch (UserProfiles.DragDropOption)          // default value is "MoveInSameDataVault"
                    {
                        case DragDropOption.AllowAll:
	                        dragDropEffect = DragDropEffects.All;
	                        break;
                        case DragDropOption.MoveInSameDataVault:
	                        dragDropEffect = dropMove ? DragDropEffects.Move : DragDropEffects.Copy;
	                        break;
                        case DragDropOption.AlwaysCopy:
                        default:
	                        dragDropEffect = DragDropEffects.Copy;
	                        break;
                    }
                    
                    // user defined keys
                    if ((e.KeyState & m_AltMask) != 0) {
                        dragDropEffect = DragDropEffects.Link;
                    } else if ((dragDropEffect != DragDropEffects.Move) && (dropMove != false) &&
                               ((e.KeyState & m_ShiftMask) != 0))
                    {
                        dragDropEffect = DragDropEffects.Move;
                    } else if ((dragDropEffect != DragDropEffects.Copy) && ((e.KeyState & m_CtrlMask) != 0)) {
                        dragDropEffect = DragDropEffects.Copy;
                    }
                }
            }
            // Effect stays None when the data is null, the view is the recycle bin, or no drop
            // rule passed; that shows the no-drop cursor.
            e.Effect = dragDropEffect;
        }

        /// <summary>
        /// QueryCellStyleInfo event.
        /// 1. Sets Tag for headers to sorted ListSortDirection (to draw sort arrows). 
        /// 2. For the Name column, sets CtrlTip property on the cell to the redirect URL of the ContainedObject.
        /// </summary>
        private void OnGridQueryCellStyleInfo(object sender, GridTableCellStyleInfoEventArgs e)
		{
			// Indicates if the style is for column headers.
            if (e.TableCellIdentity.TableCellType == GridTableCellType.ColumnHeaderCell) {
				// Check for a sorted column.
                var dataObjects = DataObjects;
                // SortProperty is null when the list is unsorted; no header gets a sort tag then.
                if ((dataObjects.SortProperty != null) &&
                    (e.TableCellIdentity.Column.Name == dataObjects.SortProperty.Name)) {
                    // Set tag equals ListSortDirection.
                    e.Style.Tag = dataObjects.SortDirection;
                }
            }
            else {
                // Indicates if the style is for the Comment column.
                if ((e.TableCellIdentity?.Column != null) &&
                    (e.TableCellIdentity.Column.Name == "Comment")) {
                    // Set tooltip equals comment text.
                    e.Style.CellTipText = e.Style.Text;
                }
            }
            
            // Set tooltip for various columns in the grouping grid
            if ((e.Style != null) &&
	            IsRecordCell(e.Style) &&
	            (e.Style.TableCellIdentity.Column != null) &&
	            (e.Style.TableCellIdentity.DisplayElement.ParentRecord != null))
            {
                // Indicates if the record is for a contained object.
                if (e.Style.TableCellIdentity.DisplayElement.ParentRecord.GetData() is ContainedObject obj) {
                    if (e.Style.TableCellIdentity.Column.Name == "Name") {
                        // Indicates if the contained object is for an external sequence.
                        if (obj is ContainedExternalObject) {
	                        var dataItem = obj.DataItem;
	                        
	                        // For an external object, the tooltip shows the redirect's original
	                        // URL when there is one. Otherwise it shows the object's own URL,
	                        // unescaped for reading.
	                        if ((dataItem != null) && dataItem.TryGetRedirectInfo(out var redirectInfo) &&
	                            (redirectInfo.OriginalUrl != null)) {
                                e.Style.CellTipText = Uri.UnescapeDataString(redirectInfo.OriginalUrl.ToString());
                            }
                            else {
                                e.Style.CellTipText = Uri.UnescapeDataString(obj.Url.AbsoluteUri);
                            }
                        }
                    }
                    else if ((e.Style.TableCellIdentity.Column.Name == "Type") &&
                             (obj.Type.TypeId == ItemTypeId.AssociatedFile)) {
	                    // Attachment rows show a resource text in the Type column in place of the
	                    // stored type value.
	                    e.Style.CellValue = Resources.Attachment;
                    }

                    // Set tooltips on certain fields in the DCS backup dialog because it's possible that conversion into
                    // the display time-zone loses the offset info if the time-zone is unknown
                    var record = e.Style.TableCellIdentity.DisplayElement.GetRecord();
                    // The time tooltip applies to every column whose value is a
                    // DateTimeOffsetValue. An unknown time zone gets a fixed tooltip, because the
                    // offset may have been lost when converting to the display zone.
                    if (record != null) {
	                    var value = record.GetValue(e.TableCellIdentity.Column.Name) as DateTimeOffsetValue;
	                    if (value?.Value != null) {
                            e.Style.CellTipText = value.UnknownTimeZone
		                                            ? Resources.UnknownTimeZoneOffsetTooltip
		                                            : value.Value.Value.GetLocalTimeTooltip();
	                    }
                    }
                }
            }
        }

        /// <summary>
        /// Redraw the header (scroll arrows) after the user resizes a column.
        /// </summary>
        private void OnGridColWidthsChanged(object sender, GridRowColSizeChangedEventArgs e)
        {
            // Only the top row, which holds the headers, is refit after a width change.
            int rowIndex = m_GridDataObjects.TableControl.GridCellsRange.Top;
            m_GridDataObjects.TableModel.RowHeights.ResizeToFit(GridRangeInfo.Row(rowIndex));
        }

        /// <summary>
        /// Keeps the current selection when a selected record is right-clicked.
        /// </summary>
        private void OnGridSelectedRecordsChanging(object sender, SelectedRecordsChangedEventArgs e)
        {
	        // This only acts for a right click, so a context menu can open over the current
	        // multi-selection without collapsing it.
	        if (MouseButtons != MouseButtons.Right)
                return;
	        
	        var mousePos = m_GridDataObjects.TableControl.GridPointToClient(MousePosition);
	        var rowIndex = m_GridDataObjects.TableControl.ViewLayout.PointToClientRow(mousePos, GridCellSizeKind.VisibleCells);
	        
	        // The row index can fall outside the display elements, for example below the last row;
	        // selection then changes as usual.
	        if ((rowIndex >= 0) &&
                (rowIndex < m_GridDataObjects.Table.DisplayElements.Count)) {
		        // Cancel record selection if the current record was clicked.
		        e.Cancel = m_GridDataObjects.Table.SelectedRecords.Contains(
			        m_GridDataObjects.Table.DisplayElements[rowIndex].ParentRecord);
	        }
        }
        
        /// <summary>
        /// KeyDown event.
        /// Opens or delete the selected objects, or copy/cut/paste the selected objects.
        /// Note that the associated menu items respond to the key strokes and open properties, 
        /// rename the object etc.
        /// </summary>
        private void OnGridCommandKeyDown(object sender, KeyEventArgs e)
        {
            // Keys are ignored while a cell is being edited, so Ctrl+C or Delete act on the edit
            // text rather than on items.
            if (!m_GridDataObjects.TableControl.CurrentCell.IsEditing && ParentItem != null) {
                var isRecycleBin = IsRecycleBin;

                // e.KeyData holds the modifiers, so each case matches only its exact combination;
                // Ctrl+Shift+C, for example, does nothing here.
                switch (e.KeyData) {
                    case Keys.Enter:
                        OpenSelectedItems();
                        return;

                    case Keys.C | Keys.Control:         // Ctrl + C
                        OnMenuItemCopy(this, EventArgs.Empty);
                        return;
                    case Keys.X | Keys.Control:         // Ctrl + X
                        OnMenuItemCut(this, EventArgs.Empty);
                        return;
                    case Keys.V | Keys.Control:         // Ctrl + V
                        OnMenuItemPaste(this, EventArgs.Empty);
                        return;
                    case Keys.A | Keys.Control:         // Ctrl + A
                        OnMenuItemSelectAll(this, EventArgs.Empty);
                        return;
                    case Keys.Delete:                   // Del
                    case Keys.Shift | Keys.Delete:      // Shift + Del
                        // In the recycle bin, Delete and Shift+Delete both run the recycle-bin
                        // delete; elsewhere both run the normal delete.
                        if (isRecycleBin)
                            OnRecycleBinDelete(this, EventArgs.Empty);
                        else
                            OnMenuItemDelete(this, EventArgs.Empty);
                        return;
                    
                    // Ctrl+R and Ctrl+T are handled, and do nothing, outside the recycle bin.
                    case Keys.R | Keys.Control:         // Ctrl + R
                        if (isRecycleBin)
                            OnRecycleBinRestore(sender, EventArgs.Empty);
                        return;
                    case Keys.T | Keys.Control:         // Ctrl + T
                        if (isRecycleBin)
                            OnRecycleBinRestoreTo(sender, EventArgs.Empty);
                        return;
                }
            }
        }
        
        /// <summary>
        /// Configures the grid and restores column widths.
        /// </summary>
		private void OnLoad(object sender, EventArgs e)
		{
			if (DesignMode) return;

            // Record values are not cached, so each repaint reads current object data such as a
            // changed lock state.
            m_GridDataObjects.CacheRecordValues = false;
            m_GridDataObjects.UpdateDisplayFrequency = 1000;
            m_GridDataObjects.AllowSetCurrentRecordOnFocus = true;
            m_GridDataObjects.TableModel.Options.ActivateCurrentCellBehavior =
                    GridCellActivateAction.None;
            // The tooltip delay is in milliseconds, so 5000 is five seconds.
            m_GridDataObjects.TableControl.CellToolTip.AutomaticDelay = 5000;

            // Restores column widths.
            m_GridDataObjects.TableDescriptor.VisibleColumns.Changed += OnGridVisibleColumnsChanged;
            m_GridDataObjects.TableModel.ColWidthsChanged += OnGridColWidthsChanged;
            m_GridDataObjects.TableControlDrawCell += OnGridDrawCell;
            m_GridDataObjects.TableControl.MouseLeave += OnTableControlMouseLeave;

            m_LastColumnAutosizer = new GridLastColumnAutosizer(m_GridDataObjects);
            SetupGridColumns();
            // Running-sequence changes repaint the grid.
            RunningSequencesTracker.Instance.RunningSequencesChanged += OnRunningSequencesChanged;
        }

        private void OnRunningSequencesChanged(object sender, EventArgs e)
        {
            m_GridDataObjects.Refresh();
        }

        /// <summary>
        /// Loads more secure information after the events have been processed.
        /// </summary>
        private void OnApplicationIdle(object sender, EventArgs e)
		{
			// With no parent item, no rows, or a disposed control, there is nothing to preload, so
			// idle monitoring is turned off for good instead of retried.
			if (IsDisposed || (ParentItem == null) || (DataObjects.Count == 0)) {
				MonitorApplicationIdle(false);
				return;
			}

			// A missing handle or a loading console only skips this idle pass; monitoring stays
			// on, so the work runs on a later idle event.
			if (!IsHandleCreated || ConsoleLoading) return;

			// We dump all the properties because we're messing with the cache because we want the secure information for the grid
            BulkLoadingParentScope buldLoading = null;
			try {
				Cursor.Current = Cursors.WaitCursor;
				// Monitoring is turned off before the slow work so that idle events raised during
				// the refresh do not run this handler again.
				MonitorApplicationIdle(false);
				ExtendedDataMode = true;

				// This is a temp workaround to tell the cache/version to start doing DB reads in bulk.  Eventually,
				// it'd be nice to have a general API to do this with more context but it'll be difficult to design.
                if (ParentItem is IFolder) {
                    // The bulk scope is created only for folders and is disposed in finally, so
                    // the cache returns to single reads even when a step throws.
                    buldLoading = new BulkLoadingParentScope(ParentItem);
					// Reading one property of the first object is what starts the bulk read for
					// all siblings; the value itself is discarded.
					var firstdObj = DataObjects.FirstOrDefault();
					if (firstdObj != null) {
						// Ask for a property to preload all the others.  Version should be available for all
                        _ = firstdObj.Version;
					}
				}

				// This recalculates the whole thing so secure information is available for the grid.
                m_GridDataObjects.Refresh();

				// Look for CDO sequences and initialize their instrument Uri
				for (int i = 0; i < DataObjects.Count; i++) {
					var obj = DataObjects[i];

                    // This might be needed when the user has copied a CDO sequence from another folder and pasted it in the current folder   
					var seq = (obj.DataItem as ISequence);
					// Only sequences whose instrument URI has a non-empty host get a DNS cache
					// entry; other objects are skipped.
					if ((seq?.InstrumentUri != null) && !string.IsNullOrEmpty(seq.InstrumentUri.Host))
						seq.InstrumentUri.Host.CacheDnsHostEntry(false);
				}
			}
			catch {
                // Swallow any exceptions, there is very limited control over application Idle,
                // in the worst case we exit the application with an error.
            }
			finally {
				// Disposing ends bulk loading; the null check covers the non-folder case where no
				// scope was created.
				buldLoading?.Dispose();	// Return to normal
				Cursor.Current = DefaultCursor;
			}
		}

        /// <summary>
		///  Attachments menu item event.
		///  Brings up a dialog box to allow the user to select attachments to add to the selected item.
		/// </summary>
		private void OnMenuItemAddAttachments(object sender, EventArgs e)
        {
			using (var d = new OpenFileDialog()) {
				d.Title = Resources.AddAttachmentsTitleText;
				d.Filter = Resources.AddAttachmentsFilter;
				d.Multiselect = true;
				d.CheckFileExists = true;
				if (d.ShowDialog(FindForm()) == DialogResult.OK) {
					AddAssociatedFiles(d.FileNames, false);
				}
			}
		}

		/// <summary>
		///  Save Attachments menu event.
		///  Saves an associated file at a locaion specified by the user.
		/// </summary>
		private void OnMenuItemSaveAttachments(object sender, EventArgs e)
		{
			AssociatedFileManager.SaveAssociatedFiles(SelectedAssociatedFiles);
		}

        /// <summary>
        /// Copy menu item event; Performs a copy to ClipBoard
        /// </summary>
        private void OnMenuItemCopy(object sender, EventArgs e)
        {
            CopySelectedItems();
        }

        /// <summary>
        /// Cut menu item event: performs a cut to ClipBoard
        /// </summary>
        private void OnMenuItemCut(object sender, EventArgs e)
        {
            CutSelectedItems();
        }

        /// <summary>
		/// Delete the selected object(s).
		/// </summary>
		private void OnMenuItemDelete(object sender, EventArgs e)
        {
            DeleteSelectedItems();
        }

        /// <summary>
		///  Lock/unlock the selected object.
		/// </summary>
		private void OnMenuItemLock(object sender, EventArgs e)
		{
			if (m_GridDataObjects.Table.SelectedRecords.Count == 1) {
				var obj = ((Element)m_GridDataObjects.Table.SelectedRecords[0].Record).GetData() as IContainedObject;
				if ((obj != null) && (obj.DataItem != null)) {
                    // Only locking is checked up front; unlocking goes ahead with canLock left
                    // null, so no error is shown.
                    var canLock = !obj.Locked
						? DataTransactionContext.CanPerform(obj.DataItem, DataItemAction.Lock)
						: null;
                    
                    if ((canLock != null) && (!canLock.Success)) {
                        MessageBox.Show(FindForm(), canLock.Reason, Application.ProductName, MessageBoxButtons.OK,
                                        MessageBoxIcon.Error);
                        return;
                    }
                    
					try {
						// Change tracking is suspended around the toggle and save so the grid does
						// not react to its own change; finally always resumes it.
						SuspendDataChangeTracking();

						// This is read before the toggle, so it tells whether the parent already
						// had pending changes from elsewhere.
						var parentInTransaction =
							DataTransactionContext.IsTransactionContextModified(ParentItem);
						obj.Locked = !obj.Locked;

						// Don't save the folder until the parent item is saved
						if (!parentInTransaction && !IsFolder(ParentItem)) {
							DataTransactionContext.DoSaveAll(ParentItem, this);
						}
						RefreshData();
					}
					finally {
						ResumeDataChangeTracking();
					}
				}
			}
		}

		/// <summary>
        /// Open menu item event
        /// </summary>
		private void OnMenuItemOpen(object sender, EventArgs e)
        {
            // Not editing, since during mouse double click on a cell to edit it, it tries to open the item
            if (!m_GridDataObjects.TableControl.CurrentCell.IsEditing) {
                OpenSelectedItems();
            }
        }

		/// <summary>
        /// Paste menu item; paste from clipboard
        /// </summary>
        private void OnMenuItemPaste(object sender, EventArgs e)
        {
            PasteSelectedItems();
        }

		/// <summary>
		/// Properties menu item event.
		/// Display properties dialog.
		/// </summary>
		private void OnMenuItemProperties(object sender, EventArgs e)
		{
			if (m_GridDataObjects.Table.SelectedRecords.Count == 1) {
				var obj = ((Element)m_GridDataObjects.Table.SelectedRecords[0].Record).GetData() as IContainedObject;
				if ((obj != null) && (obj.DataItem != null)) {
					var item = obj.DataItem.WorkingDataItem();

					// Indicates if the item is already participating in a transaction.
					var hasParentTransaction = DataTransactionContext.IsTransactionContextModified(item);

					// Show the Properties dialog box.
                    DialogResult result = item.ShowItemProperties(this);
					if (result == DialogResult.OK) {
                        if (!hasParentTransaction) {
                            DataTransactionContext.DoSaveAll(item, this);

                            // Don't leave anything in an untracked CM transaction
                            if (DataTransactionContext.IsTransactionContextModified(item)) {
                                DataTransactionContext.RollbackAllItems(item);
                            }
                        }
					} else if (!hasParentTransaction) {
						// Cancelling rolls back the dialog's edits, and the table is marked dirty
						// so the rows show the restored values.
						DataTransactionContext.RollbackAllItems(item);
						m_GridDataObjects.Table.TableDirty = true;
						m_GridDataObjects.Update();
					}
				}
			}
		}

        /// <summary>
		/// Rename menu item event.
		/// Rename the object (essentially same as pressing F2).
		/// </summary>
		private void OnMenuItemRename(object sender, EventArgs e)
        {
            RenameSelectedItem();
        }

        /// <summary>
        /// Select All menu item; perform select all
        /// </summary>
        private void OnMenuItemSelectAll(object sender, EventArgs e)
        {
            SelectAllItems();
        }

        /// <summary>
        /// Send item as backup to DCS
        /// </summary>
        private void OnMenuItemSendTo(object sender, EventArgs e)
        {
            BackupSelectedItems();
        }

        /// <summary>
		/// Show the audit trail for the currently selected object.
		/// </summary>
		private void OnMenuItemShowAuditTrail(object sender, EventArgs e) {
			if (!m_GridDataObjects.TableControl.CurrentCell.IsEditing && (m_GridDataObjects.Table.SelectedRecords.Count == 1)) {
				var obj = ((Element)m_GridDataObjects.Table.SelectedRecords[0].Record).GetData() as IContainedObject;
				// obj is not null-checked here, unlike in the lock and properties handlers.
				if (obj.DataItem != null) {
					var item = obj.DataItem.WorkingDataItem();
					if (item != null)
						ObjectAudittrail.Instance.OpenObjectAudittrail(item.Url);
				}
			}
		}

        /// <summary>
        /// When the parent window gets focused, enables the object grid
        /// </summary>
        private void OnParentFormActivated(object sender, EventArgs e)
        {
	        if (!m_GridDataObjects.Enabled)
	        {
                m_GridDataObjects.Enabled = true;
	        }
        }

        /// <summary>
        /// Executed when the parent item is changed.
        /// </summary>
        private void OnParentItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // For child collections, only added or deleted items refresh the list; edits inside an
            // element do not.
            if (m_ChildCollectionNames.Contains(e.PropertyName))
            {
                // Indicates if the property was modified by adding or removing a child collection element.
                var args = e as Mivotor.Chromeleon.Common.NestedPropertyChangedEventArgs;
                
                if (args?.InnerArgs is ListChangedEventArgs listChanged && 
                    (listChanged.ListChangedType == ListChangedType.ItemAdded ||
                     listChanged.ListChangedType == ListChangedType.ItemDeleted)) {
                    RefreshData();
                }
            }
            else if (e.PropertyName.Equals("PreferredReportDefinitionName") ||
                     e.PropertyName.Equals("PreferredDataPresentationLayoutName")) {
                RefreshData();
            }
        }

		/// <summary>
        /// CellClick event. Opens a context menu on a right click on a header and sorts the list on a left click.
        /// </summary>
        private void OnTableControlCellClick(object sender, GridTableControlCellClickEventArgs e)
        {
            var style = e.TableControl.GetTableViewStyleInfo(e.Inner.RowIndex, e.Inner.ColIndex);
            if (style.TableCellIdentity.TableCellType == GridTableCellType.ColumnHeaderCell) {
                // Right-clicked on a header cell, drop a context menu.
                if (e.Inner.MouseEventArgs.Button == MouseButtons.Right) {
                    var p = e.TableControl.PointToClient(Cursor.Position);
                    m_ContextMenuColumnHeaders.Show(e.TableControl, p);
                    e.Inner.Cancel = true;
                    return;
                }
	            
                // Sort by the clicked column.
	            var colIndex = e.Inner.ColIndex - m_GridDataObjects.TableDescriptor.GetColumnIndentCount();
	            if ((colIndex >= 0) && (colIndex < m_GridDataObjects.TableDescriptor.VisibleColumns.Count))
	            {
		            var dataObjects = DataObjects;
		            // Each click flips the current direction whether or not the clicked column is
		            // the current sort column. The first click on a new column may therefore sort
		            // it descending.
		            var sortDirection = dataObjects.SortDirection == ListSortDirection.Ascending
				            ? ListSortDirection.Descending
				            : ListSortDirection.Ascending;
                    
                    m_GridDataObjects.BeginUpdate();
                    // Selections are saved before sorting and restored after, because sorting
                    // reorders the records.
                    SaveSelections();
                    SortColumn(m_GridDataObjects.TableDescriptor.VisibleColumns[colIndex].Name, sortDirection);
                    RestoreSelections();

                    // Resets the style so that the text of the header cell changes.
                    m_GridDataObjects.EndUpdate(false);
                    m_GridDataObjects.Update();
	            }
            }
        }

		/// <summary>
		/// Opens an item with the double-clicking.
		/// </summary>
		private void OnTableControlCellDoubleClick(object sender, GridTableControlCellClickEventArgs e)
		{
			if (!IsRecycleBin) {
                // This is turned on before opening so that the activation event can enable the
                // grid again.
                MonitorFormActivated(true);
                // The grid is disabled after an item opens; OnParentFormActivated enables it again
                // when this form regains focus.
                m_GridDataObjects.Enabled = !TryOpenDataObject(e.Inner.RowIndex);
            }
		}
		#endregion Methods
	}
}
