/*
 * Draws icons and restyles text in the data grid's cells, and handles in-place renaming, drag
 * start, timed refreshes, recycle bin commands, plugin menu items and column menus for the
 * DataBrowser control. The start and cancel handlers of a rename share m_OldObjectName and
 * m_IsRenameTransactionContextModified: starting an edit sets them, and a cancel or rejection
 * clears them. OnRefreshTick rebinds the grid to DataObjects after looking up the parent item in
 * the item cache, and wraps that work in a selection save and restore and a pause in data-change
 * tracking. The recycle bin handlers funnel the selected URLs into RestoreDataItemUris. Attachment
 * icons are cached by name in m_AttachmentImageCache, and each refresh disposes that cache.
 */
using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Common;
using Mivotor.Common.Controls;
using Mivotor.Common.Forms;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using Syncfusion.Collections;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Brimerel.Chromeleon.Sdk.Addins;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
	public partial class DataBrowser : UserControl, IControlCmSerializable, ICommandContext
	{
		/// <summary>
		/// Runs after the grid has painted a cell and adds an icon to Name-column record cells.
		/// Attachments get the system icon for their file extension. Other items get an image from
		/// the shared image list, a running overlay in ExtendedDataMode, and badges for external
		/// objects.
		/// </summary>
		private void OnTableControlCellDrawn(object sender, GridTableControlDrawCellEventArgs e)
		{
			GridTableCellStyleInfo gridTableCellStyleInfo = e.Inner.Style as GridTableCellStyleInfo;
			if (gridTableCellStyleInfo != null && DataBrowser.IsRecordCell(gridTableCellStyleInfo) && gridTableCellStyleInfo.TableCellIdentity.Column != null && gridTableCellStyleInfo.TableCellIdentity.Column.Name == "Name" && gridTableCellStyleInfo.TableCellIdentity.DisplayElement.ParentRecord != null)
			{
				Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.IContainedObject containedObject = gridTableCellStyleInfo.TableCellIdentity.DisplayElement.ParentRecord.GetData() as Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.IContainedObject;
				if (containedObject != null)
				{
					Point location = e.Inner.Bounds.Location;
					// The icon area starts m_NameColumnLeftMargin pixels in, and the rectangle's
					// width shrinks by the same amount, so its right edge stays put. Example:
					// bounds at X=10 with width 120 and a margin of 4 give X=14 and width 116.
					location.Offset(DataBrowser.m_NameColumnLeftMargin, 0);
					Rectangle rectangle = new Rectangle(location, new Size(e.Inner.Bounds.Width - DataBrowser.m_NameColumnLeftMargin, e.Inner.Bounds.Height));
					if (containedObject.Type.TypeId == Mivotor.Chromeleon.Data.Common.ItemTypeId.AssociatedFile)
					{
						System.Drawing.Image image;
						// The cache is keyed by object name, so attachments with the same name
						// share the icon created for the first one. Entries live until
						// DisposeAttachmentImageCache runs during a refresh.
						if (!m_AttachmentImageCache.TryGetValue(containedObject.Name, out image))
						{
							IAssociatedFile associatedFile = containedObject.DataItem as IAssociatedFile;
							// The icon is disposed when the using block ends; the bitmap made by
							// ToBitmap is a separate object, and the cache owns it.
							using (Icon streamIcon = NativeMethods.GetIconFromExtension(Path.GetExtension(containedObject.Name), associatedFile.Shortcut, false))
							{
								image = streamIcon.ToBitmap();
							}
							m_AttachmentImageCache.Add(containedObject.Name, image);
						}
						if (image != null)
						{
							e.Inner.Graphics.DrawImage(image, location);
						}
					}
					else
					{
						int index;
						if (containedObject.DataItem != null)
						{
							// With a loaded data item, ExtendedDataMode picks the normal image
							// index and otherwise the default one.
							index = (ExtendedDataMode ? Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.ContainedObjectType.GetNormalImageIndex(containedObject.DataItem) : Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.ContainedObjectType.GetDefaultImageIndex(containedObject.DataItem));
						}
						else
						{
							// With no data item loaded, the image index comes from the type id
							// alone.
							index = Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.ContainedObjectType.GetNormalImageIndex(containedObject.Type.TypeId);
						}
						// A negative index means there is no image, and then no overlay or badge
						// is drawn either.
						if (index > -1)
						{
							GridStaticCellRenderer.DrawImage(e.Inner.Graphics, Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.ContainedObjectType.ImageList, index, rectangle, e.TableControl.IsRightToLeft());
							if (ExtendedDataMode && Mivotor.Chromeleon.ConsoleFramework.RunningSequencesTracker.Instance.IsRunning(containedObject.Url))
							{
								System.Drawing.Image runningOverlay = Mivotor.Chromeleon.ConsoleFramework.RunningSequencesTracker.RunningOverlay;
								// The overlay is anchored to the bottom-left of the icon area.
								// Example: a rectangle at Y=20 with height 18 and an 8-pixel
								// overlay puts the overlay at Y=30.
								e.Inner.Graphics.DrawImage(runningOverlay, rectangle.X, rectangle.Y + rectangle.Height - runningOverlay.Height);
							}
							Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.ContainedExternalObject containedExternalObject = containedObject as Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.ContainedExternalObject;
							if (containedExternalObject != null)
							{
								// External objects get a shortcut badge at the bottom, and a
								// not-available badge at the top when their loading state is
								// anything other than Available.
								ImageHelper.DrawImage(e.Inner.Graphics, rectangle, Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.Shortcut_7x7, VerticalAlignment.Bottom);
								if (containedExternalObject.LoadingState != Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.ExternalObjectLoadingState.Available)
								{
									ImageHelper.DrawImage(e.Inner.Graphics, rectangle, Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.NotAvailable_8x8, VerticalAlignment.Top);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Rewrites display text only for rows whose record is an external object. The Name column
		/// shows the URL shortened to fit the text rectangle's width in the cell's font. The Type
		/// column wraps the existing text in a resource format string.
		/// </summary>
		private void OnTableControlDrawCellDisplayText(object sender, GridTableControlDrawCellDisplayTextEventArgs e)
		{
			GridTableCellStyleInfo gridTableCellStyleInfo = e.Inner.Style as GridTableCellStyleInfo;
			if (gridTableCellStyleInfo != null && DataBrowser.IsRecordCell(gridTableCellStyleInfo) && gridTableCellStyleInfo.TableCellIdentity.Column != null && gridTableCellStyleInfo.TableCellIdentity.DisplayElement.ParentRecord != null)
			{
				Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.ContainedExternalObject containedExternalObject = gridTableCellStyleInfo.TableCellIdentity.DisplayElement.ParentRecord.GetData() as Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.ContainedExternalObject;
				if (containedExternalObject != null)
				{
					if (gridTableCellStyleInfo.TableCellIdentity.Column.Name == "Name")
					{
						Rectangle textRectangle = e.Inner.TextRectangle;
						e.Inner.DisplayText = Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.ContainedExternalObject.TruncateUri(containedExternalObject.Url, textRectangle.Width, e.Inner.Style.GdipFont, e.Inner.Graphics);
					}
					else if (gridTableCellStyleInfo.TableCellIdentity.Column.Name == "Type")
					{
						e.Inner.DisplayText = string.Format(Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.ContainedExternalObjectType, e.Inner.DisplayText);
					}
					// Italic text and the external-object color apply to every column of such a
					// row, not only Name and Type.
					e.Inner.Style.Font.Italic = true;
					e.Inner.Style.TextColor = s_ExternalObjectTextColor;
				}
			}
		}

		/// <summary>
		/// Clears the remembered name when the grid rejects the edit, so no stale value is left
		/// behind.
		/// </summary>
		private void OnTableControlCurrentCellRejectedChanges(object sender, GridTableControlEventArgs e)
		{
			this.m_OldObjectName = string.Empty;
		}

		/// <summary>
		/// Decides whether an in-place rename may start. It is refused when the parent is
		/// read-only, when an electronic report sits inside a sequence, when CanRename is false, or
		/// when the transaction context refuses the Rename action, in which case the reason is
		/// shown.
		/// </summary>
		private void OnTableControlCurrentCellStartEditing(object sender, GridTableControlCancelEventArgs e)
		{
			Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.IContainedObject dataObjectFromRowIndex = this.GetDataObjectFromRowIndex(e.TableControl.CurrentCell.RowIndex);
			e.Inner.Cancel = (this.IsParentItemReadOnly || (this.ParentItem is ISequence && dataObjectFromRowIndex.DataItem is IElectronicReport));
			if (!e.Inner.Cancel)
			{
				e.Inner.Cancel = !this.CanRename;
				// Objects with no loaded data item skip the transaction-context check.
				if (!e.Inner.Cancel && dataObjectFromRowIndex.DataItem != null)
				{
					Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.CanPerformResult canPerformResult = DataTransactionContext.CanPerform(dataObjectFromRowIndex.DataItem, Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.DataItemAction.Rename);
					if (!canPerformResult.Success)
					{
						MessageBox.Show(base.FindForm(), canPerformResult.Reason, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
						e.Inner.Cancel = true;
					}
				}
			}
			// Both rename fields are reset on cancel, so values from an earlier edit are not
			// carried over.
			if (e.Inner.Cancel)
			{
				this.m_OldObjectName = string.Empty;
				this.m_IsRenameTransactionContextModified = false;
				return;
			}
			// A started edit records the name before editing and whether the parent's transaction
			// context was already modified at that moment.
			this.m_OldObjectName = dataObjectFromRowIndex.Name;
			this.m_IsRenameTransactionContextModified = DataTransactionContext.IsTransactionContextModified(this.ParentItem);
		}

		/// <summary>
		/// Checks text typed into the Name column while the cell is editing, and cancels the event
		/// when the name is not valid for the item's type. Empty text, a cell that is not editing,
		/// or a missing parent item lets the text pass unchecked. The column is matched by
		/// MappingName here, not by Name.
		/// </summary>
		private void OnTableControlCurrentCellValidateString(object sender, GridTableControlCurrentCellValidateStringEventArgs e)
		{
			if (!string.IsNullOrEmpty(e.Inner.Text) && e.TableControl.CurrentCell.IsEditing && this.ParentItem != null)
			{
				GridTableCellStyleInfo tableViewStyleInfo = e.TableControl.GetTableViewStyleInfo(e.TableControl.CurrentCell.RowIndex, e.TableControl.CurrentCell.ColIndex);
				if (tableViewStyleInfo != null && tableViewStyleInfo.TableCellIdentity != null && tableViewStyleInfo.TableCellIdentity.DisplayElement != null && tableViewStyleInfo.TableCellIdentity.DisplayElement.ParentRecord != null && tableViewStyleInfo.TableCellIdentity.Column != null && tableViewStyleInfo.TableCellIdentity.Column.MappingName == "Name")
				{
					Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.IContainedObject containedObject = tableViewStyleInfo.TableCellIdentity.DisplayElement.ParentRecord.GetData() as Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.IContainedObject;
					if (containedObject.DataItem != null)
					{
						// Validation checks the trimmed form of the text, not the raw input.
						string text = ContainedObjectsHelper.TrimItemName(e.Inner.Text);
						if (!DataItemArgumentTester.IsValidItemName(text, containedObject.Type.TypeId))
						{
							e.Inner.Cancel = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// A left press on a record that is already selected starts a drag of every selected data
		/// item, using a picture built from those items. Presses on unselected rows start no drag.
		/// </summary>
		private void OnTableControlMouseDown(object sender, GridTableControlMouseEventArgs e)
		{
			if (e.Inner.Button == MouseButtons.Left)
			{
				Syncfusion.Grouping.Element element = e.TableControl.PointToNestedDisplayElement(e.Inner.Location);
				if (element != null && element.ParentRecord != null && this.m_GridDataObjects.Table.SelectedRecords.Contains(element.ParentRecord))
				{
					List<Mivotor.Chromeleon.Data.IDataItem> selectedDataItems = this.GetSelectedDataItems();
					if (selectedDataItems.Count > 0)
					{
						using (System.Drawing.Bitmap bitmap = DragDropHelper.CreatePictorialDragImage(selectedDataItems, this.m_GridDataObjects.TableControl.Font))
						{
							// A signed parent offers no drop effects; otherwise copy, move and
							// scroll are allowed.
							ConsoleDragDropHelper.InitiateDragDrop((from item in selectedDataItems
							select item.Url), this.ParentItem.IsSigned() ? DragDropEffects.None : (DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Scroll), bitmap);
						}
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds the grid from the current parent. The timer is stopped first so it does not
		/// fire again while the rebuild is running.
		/// </summary>
		private void OnRefreshTick(object sender, EventArgs e)
		{
			this.m_TimerRefresh.Stop();
			try
			{
				this.SaveSelections();
				this.SuspendDataChangeTracking();
				// The cached attachment icons are disposed before rebinding, and drawing creates
				// them again as needed.
				this.DisposeAttachmentImageCache();
				Uri url = (this.ParentItem != null) ? this.ParentItem.Url : null;
				// ParentItem is cleared first and set again only when the URL has a host, at least
				// one segment, and resolves in the item cache. Otherwise the grid is bound with no
				// parent.
				this.DataObjects.ParentItem = null;
				Mivotor.Chromeleon.Data.IDataItem dataItem;
				if (url != null && !string.IsNullOrEmpty(url.Host) && url.Segments.Length != 0 && Mivotor.Chromeleon.Data.ItemCache.TryGetItem(url, out dataItem))
				{
					this.DataObjects.ParentItem = (dataItem as Mivotor.Chromeleon.Data.IParentItem);
				}
				this.m_GridDataObjects.BeginUpdate();
				// Setting DataSource to null and then back forces a full rebind, even though
				// DataObjects is the same object.
				this.m_GridDataObjects.DataSource = null;
				this.m_GridDataObjects.DataSource = this.DataObjects;
				this.m_GridDataObjects.Table.TableDirty = true;
				this.m_GridDataObjects.EndUpdate(false);
				this.m_GridDataObjects.Update();
				// Read-only state and grid text are applied after binding, and selections are
				// restored last.
				this.m_GridDataObjects.TableModel.ReadOnly = this.IsParentItemReadOnly;
				this.UpdateGridText();
				this.RestoreSelections();
				// The pending flag is cleared only after the notification has been sent.
				if (this.m_NotifyLatestVersionCopyPending)
				{
					this.NotifyLatestVersionCopied();
					this.m_NotifyLatestVersionCopyPending = false;
				}
			}
			finally
			{
				// Tracking resumes and the view-optimize event is raised even when the rebuild
				// throws.
				this.ResumeDataChangeTracking();
				this.RaiseOptimizeConsoleView();
			}
		}

		/// <summary>
		/// Refreshes when the parent's data is disposed for any reason other than deletion.
		/// </summary>
		private void OnParentItemDataDisposed(object sender, DisposeEventArgs e)
		{
			if (e.Reason != DisposeReason.Deleted)
			{
				this.RefreshData();
			}
		}

		private void OnParentItemCommitted(object sender, DataItemCommittedEventArgs e)
		{
			this.RefreshData();
		}

		/// <summary>
		/// Restores selected items to their original locations. URLs are grouped by the OriginalUrl
		/// string, so each original parent is looked up once. Example: three items from folder A
		/// and one from folder B lead to two RestoreDataItemUris calls.
		/// </summary>
		private void OnRecycleBinRestore(object sender, EventArgs e)
		{
			Dictionary<string, List<Uri>> dictionary = new Dictionary<string, List<Uri>>();
			foreach (Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.IContainedObject containedObject in this.SelectedDataObjects)
			{
				// The cast gives access to OriginalUrl, which the grouping needs.
				Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.ContainedObject containedObject2 = (Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.ContainedObject)containedObject;
				List<Uri> list;
				if (!dictionary.TryGetValue(containedObject2.OriginalUrl, out list))
				{
					list = new List<Uri>
					{
						containedObject2.Url
					};
					dictionary.Add(containedObject2.OriginalUrl, list);
				}
				else
				{
					list.Add(containedObject2.Url);
				}
			}
			foreach (KeyValuePair<string, List<Uri>> keyValuePair in dictionary)
			{
				Uri uri;
				// Keys that are not absolute URIs are skipped without any message.
				if (Uri.TryCreate(keyValuePair.Key, UriKind.Absolute, out uri))
				{
					try
					{
						IParentItem parentItem = Mivotor.Chromeleon.Data.ItemCache.GetItem(uri) as IParentItem;
						if (parentItem != null)
						{
							this.RestoreDataItemUris(parentItem, keyValuePair.Value);
						}
					}
					catch (Exception ex)
					{
						// The first failure is reported and stops the remaining groups; groups
						// already restored stay restored.
						ChromeleonExceptionHandler.ReportError(ex.GetMeaningfulDataException(), ErrorReportMode.Message);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Restores every selected item into one folder chosen in a picker that accepts only
		/// folders, requires them to exist and allows a single selection.
		/// </summary>
		private void OnRecycleBinRestoreTo(object sender, EventArgs e)
		{
			using (IObjectPickerDialog objectPickerDialog = new ObjectPickerDialog())
			{
				objectPickerDialog.PickMode = PickMode.PickLocation;
				objectPickerDialog.PickButtonText = Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.RestorePickText;
				objectPickerDialog.Title = this.m_MenuItemRecycleBinRestoreTo.Text;
				objectPickerDialog.AddFilter(ItemTypeId.Folder);
				objectPickerDialog.CheckObjectExists = true;
				objectPickerDialog.MultiSelect = false;
				objectPickerDialog.DefaultView = ObjectPickerView.AllFolders;
				// The target is used only when the dialog returned OK with exactly one URL, and
				// only if that URL still exists and resolves to a parent item.
				if (objectPickerDialog.ShowDialog(base.FindForm()) == DialogResult.OK && objectPickerDialog.SelectedUrls.Count == 1)
				{
					Uri uri = objectPickerDialog.SelectedUrls[0];
					if (Mivotor.Chromeleon.Data.ItemCache.TryExists(uri))
					{
						IParentItem parentItem = Mivotor.Chromeleon.Data.ItemCache.GetItem(uri) as IParentItem;
						if (parentItem != null)
						{
							this.RestoreDataItemUris(parentItem, from item in this.SelectedDataObjects
							select item.Url);
						}
					}
				}
			}
		}

		private void OnRecycleBinDelete(object sender, EventArgs e)
		{
			this.DeleteSelectedItems();
		}

		/// <summary>
		/// Acts only when the current parent is a sub folder that is a recycle bin. Progress goes
		/// through ReportClipboardOperationProgress.
		/// </summary>
		private void OnRecycleBinEmpty(object sender, EventArgs e)
		{
			ISubFolder subFolder = this.ParentItem as ISubFolder;
			if (subFolder != null && RecycleBin.IsRecycleBin(subFolder))
			{
				DataOperator.EmptyRecycleBin(subFolder, this.FindForm(), new Action<ProgressCallbackType, Uri>(this.ReportClipboardOperationProgress), delegate(ClipboardOperationResult result, Uri parentUri, IEnumerable<Uri> affectedUris)
				{
					// The completion callback refreshes only on success, and it checks IsDisposed
					// because the control may be gone by the time the callback runs.
					if (result == ClipboardOperationResult.Success && !this.IsDisposed)
					{
						DataOperator.RefreshRecycleBin(this);
					}
				});
			}
		}

		/// <summary>
		/// Collects the working data item of each selected record whose data item is a sequence.
		/// Records with other item types are skipped.
		/// </summary>
		private IEnumerable<ISequence> GetSelectedSequencesList()
		{
			List<ISequence> list = new List<ISequence>();
			foreach (Syncfusion.Grouping.SelectedRecord selectedRecord in this.m_GridDataObjects.Table.SelectedRecords)
			{
				if (selectedRecord.Record != null)
				{
					Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.IContainedObject containedObject = selectedRecord.Record.GetData() as Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.IContainedObject;
					ISequence sequence = containedObject.DataItem as ISequence;
					if (sequence != null)
					{
						ISequence item = sequence.WorkingDataItem() as ISequence;
						list.Add(item);
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Prints the selected sequences. An empty selection does nothing, and errors are reported
		/// rather than thrown.
		/// </summary>
		private void OnPrintReport(object sender, EventArgs e)
		{
			try
			{
				IEnumerable<ISequence> selectedSequencesList = this.GetSelectedSequencesList();
				if (selectedSequencesList.Any<ISequence>())
				{
					ConsoleHelper.PrintSequence(selectedSequencesList, this.FindForm());
				}
			}
			catch (Exception exception)
			{
				ChromeleonExceptionHandler.ReportError(exception);
			}
		}

		/// <summary>
		/// Exports the selected sequences. An empty selection does nothing, and errors are reported
		/// rather than thrown.
		/// </summary>
		private void OnExport(object sender, EventArgs e)
		{
			try
			{
				IEnumerable<ISequence> selectedSequencesList = this.GetSelectedSequencesList();
				if (selectedSequencesList.Any<ISequence>())
				{
					ConsoleHelper.ExportSequence(selectedSequencesList, this.FindForm());
				}
			}
			catch (Exception exception)
			{
				ChromeleonExceptionHandler.ReportError(exception);
			}
		}

		/// <summary>
		/// Saves the browser settings each time the set of visible columns changes.
		/// </summary>
		private void OnGridVisibleColumnsChanged(object sender, ListPropertyChangedEventArgs e)
		{
			this.SaveDataBrowserSettings();
		}

		/// <summary>
		/// Removes the top border from summary field cells before they are drawn.
		/// </summary>
		private void OnGridDrawCell(object sender, GridTableControlDrawCellEventArgs e)
		{
			GridTableCellStyleInfo gridTableCellStyleInfo = e.Inner.Style as GridTableCellStyleInfo;
			if (gridTableCellStyleInfo != null && gridTableCellStyleInfo.TableCellIdentity != null && gridTableCellStyleInfo.TableCellIdentity.TableCellType == GridTableCellType.SummaryFieldCell)
			{
				gridTableCellStyleInfo.Borders.Top = GridBorder.Empty;
			}
		}

		/// <summary>
		/// MouseLeave can fire while the pointer is still over the grid. Tooltips are cleared only
		/// when the pointer, converted to client coordinates, lies outside GridBounds.
		/// </summary>
		private void OnTableControlMouseLeave(object sender, EventArgs e)
		{
			if (this.m_GridDataObjects.TableControl.CellToolTip.Active)
			{
				Point point = this.m_GridDataObjects.TableControl.PointToClient(Control.MousePosition);
				if (!this.m_GridDataObjects.TableControl.GridBounds.Contains(point))
				{
					this.m_GridDataObjects.TableControl.CellToolTip.RemoveAll();
				}
			}
		}

		/// <summary>
		/// Appends plugin commands to the data context menu. Each command is given this control as
		/// its context and is stored in its menu item's Tag for the click handler.
		/// </summary>
		private void LoadPlugins()
		{
			try
			{
				IThirdPartyManager service = ServiceLocator.GetService<IThirdPartyManager>();
				List<ToolStripMenuItem> list = new List<ToolStripMenuItem>();
				foreach (IMenuCommandInfo menuCommandInfo in service.GetDataBrowserContextMenuCommands())
				{
					menuCommandInfo.AssignCommandContext(this);
					ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem(menuCommandInfo.Name);
					toolStripMenuItem.Tag = menuCommandInfo;
					toolStripMenuItem.Image = menuCommandInfo.Image;
					toolStripMenuItem.ToolTipText = menuCommandInfo.Description;
					toolStripMenuItem.Click += this.OnExtensionToolStripMenuItemClick;
					list.Add(toolStripMenuItem);
				}
				// A separator is added only when there is at least one plugin item. An exception
				// during the loop means none are added, because items are added only after the
				// loop ends.
				if (list.Count > 0)
				{
					this.m_ContextMenuDataObjects.Items.Add(new ToolStripSeparator());
					this.m_ContextMenuDataObjects.Items.AddRange(list.ToArray());
				}
			}
			catch (Exception exception)
			{
				// Plugin loading failures are only logged, and the menu stays usable.
				DataBrowser.s_Logger.Error(exception);
			}
		}

		/// <summary>
		/// Adds files as attachments of the parent with change tracking paused and grid updates
		/// batched. The inner finally ends the grid update even when adding fails, and in that case
		/// the refresh and focus steps are skipped.
		/// </summary>
		private void AddAssociatedFiles(string[] filePaths, bool shortcut)
		{
			try
			{
				this.SuspendDataChangeTracking();
				this.m_GridDataObjects.BeginUpdate();
				try
				{
					AssociatedFileManager.AddAssociatedFiles(this.ParentItem, filePaths, shortcut, this);
				}
				finally
				{
					this.m_GridDataObjects.EndUpdate(false);
				}
				this.RefreshData();
				this.m_GridDataObjects.TableControl.Select();
			}
			finally
			{
				this.ResumeDataChangeTracking();
			}
		}

		/// <summary>
		/// Reapplies the binding list's current sort, or sorts by Name ascending when no sort
		/// property is set.
		/// </summary>
		private void ApplyCurrentSort()
		{
			IBindingList dataObjects = this.DataObjects;
			if (dataObjects.SortProperty != null)
			{
				this.SortColumn(dataObjects.SortProperty.Name, dataObjects.SortDirection);
				return;
			}
			this.SortColumn("Name", ListSortDirection.Ascending);
		}

		/// <summary>
		/// Decides whether dragged URIs may be dropped on a parent. It is false for no items or no
		/// destination. A sequence destination needs the ModifySequence privilege and must be
		/// unsigned. A single failing URI rejects the whole drop.
		/// </summary>
		private static bool CanDropInItem(ConsoleFramework.UriItems dragDropItems, IParentItem destinationItem)
		{
			bool flag = false;
			if (dragDropItems != null && dragDropItems.Count > 0 && destinationItem != null)
			{
				ISequence sequence = destinationItem as ISequence;
				flag = (sequence == null || (AccessCheck.HasPrivilege(sequence, "ModifySequence") && !sequence.IsSigned()));
				if (flag)
				{
					// The destination's runtime type is checked against each dragged item's class
					// type to see whether it may hold such children.
					Type type = destinationItem.GetType();
					foreach (Uri uri in dragDropItems)
					{
						if (UriHelper.IsUriMatch(destinationItem.Url, uri))
						{
							flag = false;
							break;
						}
						Uri uri2 = uri.ParentUri();
						// Dropping an item into the parent that already holds it is rejected, just
						// like dropping an item onto itself.
						if (UriHelper.IsUriMatch(destinationItem.Url, uri2))
						{
							flag = false;
							break;
						}
						ItemType itemTypeFromUri = Mivotor.Chromeleon.Data.ItemCache.GetItemTypeFromUri(uri);
						// An unknown item type also rejects the drop.
						if (itemTypeFromUri == null || !DataItem.IsParentOfType(type, itemTypeFromUri.ClassType))
						{
							flag = false;
							break;
						}
						// A recycle bin (here a folder of the vault) can never be moved or copied.
						if (Data.RecycleBin.IsRecycleBin(uri))
						{
							flag = false;
							break;
						}
					}
				}
			}
			return flag;
		}

		/// <summary>
		/// Rebuilds the column-header menu with one checkable item for each column after the frozen
		/// ones. Example: a frozen count of 1 and six columns give five items, for indices 1
		/// through 5.
		/// </summary>
		private void CreateColumnContextMenuItems()
		{
			this.m_ContextMenuColumnHeaders.Items.Clear();
			for (int j = ContainedObjectsCollection.FrozenColumnCount; j < this.m_GridDataObjects.TableDescriptor.Columns.Count; j++)
			{
				GridColumnDescriptor gridColumnDescriptor = this.m_GridDataObjects.TableDescriptor.Columns[j];
				ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem(gridColumnDescriptor.HeaderText);
				// The item's Name carries the column name, and its Checked state starts from
				// whether that column is currently visible.
				toolStripMenuItem.Name = gridColumnDescriptor.Name;
				toolStripMenuItem.Checked = this.m_GridDataObjects.TableDescriptor.VisibleColumns.Contains(gridColumnDescriptor.Name);
				toolStripMenuItem.CheckOnClick = true;
				toolStripMenuItem.CheckedChanged += this.OnColumnHeaderMenuItemCheckedChanged;
				this.m_ContextMenuColumnHeaders.Items.Add(toolStripMenuItem);
			}
		}

		/// <summary>
		/// Writes the attachment's content to a temporary path and returns that path. A failure to
		/// create the file is reported, but the path is still returned, so the file may not exist
		/// there. An empty path skips creation.
		/// </summary>
		private static string CreateTempAssociatedFile(IAssociatedFile associatedFile)
		{
			string tempFilePath = DataBrowser.GetTempFilePath(associatedFile.Name);
			if (!string.IsNullOrEmpty(tempFilePath))
			{
				try
				{
					associatedFile.Create(tempFilePath);
				}
				catch (Exception ex)
				{
					ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.Message);
				}
			}
			return tempFilePath;
		}

		/// <summary>
		/// Disposes every cached image and then clears the cache, so no disposed image stays in the
		/// dictionary.
		/// </summary>
		private void DisposeAttachmentImageCache()
		{
			foreach (System.Drawing.Image image in this.m_AttachmentImageCache.Values)
			{
				image.Dispose();
			}
			this.m_AttachmentImageCache.Clear();
		}
	}
}
