/*
 * Handles what happens when items are dropped onto or opened from the DataBrowser grid, plus grid
 * helpers those paths use. Dropped data items go through DropDataObjects, which resolves a target
 * container, turns the drag effect into a clipboard operation and hands the URLs to
 * ClipboardManager. Dropped files either start a backup restore or become associated files.
 * Opening, whether by row index or by the current selection, funnels into TryOpenDataObject, which
 * dispatches on the item type. The remaining helpers set up columns, sort, show the empty-grid
 * label, propagate method renames into injections and decide read-only state; all of them share
 * m_GridDataObjects.
 */
#region Using Directives

using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using Mivotor.BackupRestore.UI;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.InstrumentControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Common.Controls;
using Mivotor.Common.Forms;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Windows.Forms.Tools;
using Brimerel.Chromeleon.Sdk.Addins;

using IInstrument = Mivotor.Chromeleon.Instruments.Client.IInstrument;
using ISequenceQueueUiItem = Mivotor.Chromeleon.Instruments.Client.ISequenceQueueUiItem;

#endregion

namespace Mivotor.Chromeleon.SequenceEditorControl
{
	#region Types

	#region Classes

	#region DataBrowser

	/// <summary>
	/// This class represents the DataBrowser control.
	/// </summary>
	public partial class DataBrowser : UserControl, IControlCmSerializable, IHostableControl, ICommandContext
	{
		#region Methods

		#region DropDataObjects

		private void DropDataObjects(UriItems dropItems, Point dropLocation, DragDropEffects effects)
		{
			if (dropItems != null && dropItems.Count > 0)
			{
				IContainedObject destinationObject;

				// A drop onto a row targets that row's item, and a drop on empty space targets the
				// browsed ParentItem. A row whose item is not an IParentItem yields null here, so
				// the drop is ignored rather than falling back to ParentItem.
				IParentItem targetItem = TryGetDragDropDestination(dropLocation, out destinationObject) ? destinationObject.DataItem as IParentItem : ParentItem;
				if (targetItem != null && !IsReadOnly(targetItem))
				{
					List<IDataItem> dropDataItems = GetDataItems(dropItems).ToList();
					if (dropDataItems.Count > 0)
					{
						// If the source items cannot be deleted, a real move is impossible, so the
						// drop is treated as a transfer between sources. That flag later turns a
						// move into a copy.
						bool isTransferBetweenSources = !DataTransactionContext.CanPerform(dropDataItems, DataItemAction.Delete).Success;

						ClipboardOperation operation;
						// Mapping: All becomes DropToFolder, or CopyInsteadOfMove for a
						// cross-source transfer. Move becomes Cut, and any other effect (for
						// example Copy or Link) becomes Copy.
						switch (effects)
						{
							case DragDropEffects.All:
							{
								operation = isTransferBetweenSources
									            ? ClipboardOperation.CopyInsteadOfMove
									            : ClipboardOperation.DropToFolder;
							}
							break;

							case DragDropEffects.Move:
							{
								operation = ClipboardOperation.Cut;
							}
							break;

							default:
							{
								operation = ClipboardOperation.Copy;
							}
							break;
						}

						// When copying its OK to copy referenced items 
						bool proceedWithDrop = true;
						// A cut that cannot remove its sources asks the user first. No cancels the
						// drop, and Yes downgrades the operation to a plain Copy so the sources
						// stay in place.
						if (operation == ClipboardOperation.Cut)
						{
							if (isTransferBetweenSources)
							{
								if (MessageBox.Show(
									FindForm(),
									Properties.Resources.ObjectsInUseMovePrompt,
									Application.ProductName,
									MessageBoxButtons.YesNo,
									MessageBoxIcon.Question,
									MessageBoxDefaultButton.Button1) ==
									DialogResult.No)
								{
									proceedWithDrop = false;
								}
								else
								{
									operation = ClipboardOperation.Copy;
								}
							}
						}

						// Both copy variants are also checked against the Move permission. On
						// failure the reason is shown and the drop is cancelled. Cut and
						// DropToFolder skip this check.
						if (operation == ClipboardOperation.CopyInsteadOfMove || operation == ClipboardOperation.Copy)
						{
							CanPerformResult result = DataTransactionContext.CanPerform(dropDataItems, DataItemAction.Move);
							if (!result.Success)
							{
								MessageBox.Show(
									FindForm(),
									result.Reason,
									Application.ProductName,
									MessageBoxButtons.OK,
									MessageBoxIcon.Error,
									MessageBoxDefaultButton.Button1);
								proceedWithDrop = false;
							}
						}

						if (proceedWithDrop)
						{
							// Only URLs are passed to the clipboard manager. The completion
							// callback closes over the original item list and the final operation
							// so CompleteClipboardPaste can act on them.
							ClipboardManager.DropWithProgress(targetItem, dropDataItems.Select(item => item.Url), ParentForm, operation, ReportClipboardOperationProgress, (result, parentUri, affectedUris) => CompleteClipboardPaste(dropDataItems, operation, result, parentUri, affectedUris));
						}
					}
				}

				// Focus goes back to the grid whenever items were dropped, even if the drop was
				// rejected or cancelled.
				m_GridDataObjects.TableControl.Select();
			}
		}

		#endregion DropDataObjects

		#region DropFiles

		private void DropFiles(string[] dropItems, DragDropEffects effects)
		{
			if (dropItems != null && dropItems.Length > 0)
			{
				// Only the first file's extension is tested. If it is a backup file, only that
				// file is restored and any other dropped files are ignored.
				if (Path.GetExtension(dropItems[0]).Equals(m_BackupFileExtension, StringComparison.InvariantCultureIgnoreCase))
				{
					RestoreFromBackupFile(dropItems[0]);
				}
				else
				{
					// A Link effect, for example a drag with the shortcut-creating modifier, asks
					// for associated files that reference the originals rather than copying them.
					AddAssociatedFiles(dropItems, effects == DragDropEffects.Link);
				}
				m_GridDataObjects.TableControl.Select();
			}
		}

		private static bool CanDropFiles(string[] dropFiles)
		{
		    // Returns false for a null array or when any entry is an .ewfx file, a missing path or
		    // a directory. A single bad entry rejects the whole drop, and an empty array passes.
		    return dropFiles != null &&
		           !dropFiles.Any(
					   file => string.Equals(Path.GetExtension(file), ".ewfx", StringComparison.OrdinalIgnoreCase) || 
						   !File.Exists(file) || 
						   (File.GetAttributes(file) & FileAttributes.Directory) ==
						   FileAttributes.Directory);
		}

		#endregion  DropFiles

		#region GetDataObjectFromRowIndex

		private IContainedObject GetDataObjectFromRowIndex(int rowIndex)
		{
			IContainedObject containedObject = null;
			// The row index is used directly as a display-element index. Non-record rows have no
			// parent record, so they yield null.
			Record record = m_GridDataObjects.Table.DisplayElements[rowIndex].ParentRecord;
			if (record != null)
			{
				containedObject = record.GetData() as IContainedObject;
			}

			return containedObject;
		}

		#endregion GetDataObjectFromRowIndex

		#region GetSelectedItems

		/// <summary>
		/// Collects the data items behind the selected grid records, skipping records whose
		/// contained object has no data item.
		/// </summary>
		private List<IDataItem> GetSelectedDataItems()
		{
			List<IDataItem> selectedDataItems = new List<IDataItem>();
			foreach (SelectedRecord selectedRecord in m_GridDataObjects.Table.SelectedRecords)
			{
				IContainedObject containedObject = selectedRecord.Record.GetData() as IContainedObject;
				if (containedObject.DataItem != null)
				{
					selectedDataItems.Add(containedObject.DataItem);
				}
			}
			return selectedDataItems;
		}

		#endregion GetSelectedItems

		#region GetTempFilePath

		private static string GetTempFilePath(string name)
		{
			string tempFullPath = string.Empty;
			// When the name has no extension, the result is an empty string.
			string extension = Path.GetExtension(name);
			if (!string.IsNullOrEmpty(extension))
			{
				bool exists = false;
				while (!exists)
				{
					string tempFilePath = Path.GetTempFileName();
					tempFullPath = Path.GetFullPath(tempFilePath) +
					               Path.GetFileNameWithoutExtension(tempFullPath) + extension;
					exists = !File.Exists(tempFullPath);
				}
			}
			return tempFullPath;
		}

		#endregion GetTempFilePath

		#region IsFolder

		private static bool IsFolder(IDataItem dataItem)
		{
			return dataItem is IFolder;
		}
		#endregion IsFolder

		#region IsNameInUseBySequence

		/// <summary>
		/// True when any injection binds its processing or instrument method name to the given
		/// name, compared case-insensitively in the current culture.
		/// </summary>
		private static bool IsNameInUseBySequence(string name, ISequence sequence)
		{
			foreach (IInjection injection in sequence.Injections)
			{
				if ((injection.ProcessingMethodName != null && string.Equals(injection.ProcessingMethodName.BindingValue, name, StringComparison.CurrentCultureIgnoreCase)) ||
					(injection.InstrumentMethodName != null && string.Equals(injection.InstrumentMethodName.BindingValue, name, StringComparison.CurrentCultureIgnoreCase)))
				{
					return true;
				}
			}

			return false;
		}

		#endregion IsNameInUseBySequence

		#region LaunchAssociatedFile

		private bool LaunchAssociatedFile(IAssociatedFile associatedFile)
		{
			bool success = false;
			// Shortcuts launch their target path directly. Stored files are first written to a
			// temporary file by CreateTempAssociatedFile.
			string executeableFilePath = associatedFile.Shortcut ? associatedFile.ShortcutPath : CreateTempAssociatedFile(associatedFile);

			FileAttributes attributes;
			if (!associatedFile.Shortcut)
			{
				// Set the file to Read Only since changes will not be saved back to the associated file
				attributes = File.GetAttributes(executeableFilePath);
				File.SetAttributes(executeableFilePath, attributes | FileAttributes.ReadOnly);
			}

			// UseShellExecute opens the file with whatever application the system associates with
			// its extension.
			Process process = new Process();
			process.StartInfo = new ProcessStartInfo();
			process.StartInfo.UseShellExecute = true;
			process.StartInfo.FileName = executeableFilePath;
			process.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
			try
			{
				process.Start();
				success = true;
			}
			catch (Exception exception)
			{
				// A start failure is reported to the user in a message box, and the method returns
				// false.
				ChromeleonExceptionHandler.ReportError(exception, ErrorReportMode.MessageBox);
				success = false;
			}
			finally
			{
				// Disposing the Process object only releases its handle; the launched application
				// keeps running.
				process.Dispose();
			}
			return success;
		}

		#endregion

		#region IsSystemShortcut

		private static bool IsSystemShortcut(string name)
		{
			string extension = Path.GetExtension(name);
			// Case-insensitive comparison of the name's extension against
			// m_SystemShortcutExtensions. A name without an extension is compared as an empty
			// string.
			return m_SystemShortcutExtensions.Any(item => string.Equals(item, extension, StringComparison.CurrentCultureIgnoreCase));
		}

		#endregion IsSystemShortcut

		#region RefreshData

		private void RefreshData()
		{
			// Stop then Start restarts the timer's countdown. Several calls in quick succession
			// therefore collapse into a single Tick after the last one.
			m_TimerRefresh.Stop();
			m_TimerRefresh.Start();
		}

		#endregion RefreshData

		#region RaiseOptimizeConsoleView

		private void RaiseOptimizeConsoleView()
		{
			// Skips raising the event once the control is disposed or before its window handle
			// exists.
			if (!IsDisposed && IsHandleCreated)
			{
				m_OptimizeConsoleViewManager.RaiseEvent(EventArgs.Empty, this);
			}
		}

		#endregion RaiseOptimizeConsoleView

		#region RestoreFromBackupFile

		private void RestoreFromBackupFile(string path)
		{
			try
			{
				// Change tracking stays suspended for the whole dialog, and the finally block
				// resumes it even if the dialog throws.
				SuspendDataChangeTracking();
				using (RestoreOptionsForm restoreForm = new RestoreOptionsForm())
				{
					// The restore goes into the currently browsed container, identified by its
					// absolute URL.
					restoreForm.RestorePath = ParentItem.Url.AbsoluteUri;
					
					restoreForm.BackupFilePath = path;
					if (restoreForm.ShowDialog(FindForm()) == DialogResult.OK)
					{
						RefreshData();
					}
				}
				m_GridDataObjects.TableControl.Select();
			}
			finally
			{
				ResumeDataChangeTracking();
			}
		}

		#endregion RestoreFromBackupFile

		#region SetupGridColumns

		private void SetupGridColumns()
		{
			// Runs only while the descriptor has no columns, so repeated calls after the first
			// setup do nothing.
			if (m_GridDataObjects.TableDescriptor.Columns.Count == 0)
			{
				// The VisibleColumns handler is detached while columns are added, so the Visible
				// flags applied below do not trigger it. It is re-attached at the end.
				m_GridDataObjects.TableDescriptor.VisibleColumns.Changed -= OnGridVisibleColumnsChanged;

				m_GridDataObjects.TableDescriptor.Fields.Add("Locked");
				// Every record cell defaults to a static, non-editable cell. Only the Name column
				// is switched to a text box further down.
				m_GridDataObjects.TableDescriptor.Appearance.AnyRecordFieldCell.CellType = GridCellTypeName.Static;

				foreach (PropertyDescriptor propertyDescriptor in ContainedObjectsCollection.ItemProperties)
				{
					FieldDescriptor fieldDescriptor = new FieldDescriptor(propertyDescriptor.Name);
					m_GridDataObjects.TableDescriptor.Fields.Add(fieldDescriptor);

					GridColumnDescriptor columnDescriptor = m_GridDataObjects.TableDescriptor.Columns.FindByField(fieldDescriptor);
					if (columnDescriptor == null)
					{
						columnDescriptor = new GridColumnDescriptor(fieldDescriptor);
						m_GridDataObjects.TableDescriptor.Columns.Add(columnDescriptor);
					}
					columnDescriptor.HeaderText = propertyDescriptor.DisplayName;

					// Width and format are taken from the property's ColumnDataAttribute only when
					// set: a width of 0 or less and an empty format keep the grid defaults. A
					// property without the attribute is never added to the visible columns.
					ColumnDataAttribute columnAttribute = propertyDescriptor.Attributes[typeof(ColumnDataAttribute)] as ColumnDataAttribute;
					if (columnAttribute != null)
					{
						if (columnAttribute.Width > 0)
						{
							columnDescriptor.Width = columnAttribute.Width;
						}

						if (!string.IsNullOrEmpty(columnAttribute.Format))
						{
							columnDescriptor.Appearance.AnyRecordFieldCell.Format = columnAttribute.Format;
						}

						if (columnAttribute.Visible)
						{
							m_GridDataObjects.TableDescriptor.VisibleColumns.Add(columnDescriptor.Name);
						}
					}

					// Header-click sorting is disabled in the grid. Sorting goes through
					// SortColumn on the bound list instead.
					columnDescriptor.AllowSort = false;

					if (columnDescriptor.Name == "Name")
					{
						columnDescriptor.Appearance.AnyRecordFieldCell.CellType = GridCellTypeName.TextBox;
						// The left text margin leaves room for the item icon. With a 16-pixel
						// image and margins of 2 and 4, for example, the text starts 22 pixels in.
						columnDescriptor.Appearance.AnyRecordFieldCell.TextMargins.Left = m_NameColumnLeftMargin +  ContainedObjectType.ImageList.ImageSize.Width + m_NameColumnTextLeftMargin;
					}
				}

				m_GridDataObjects.TableDescriptor.VisibleColumns.Changed += OnGridVisibleColumnsChanged;
			}
		}

		#endregion  SetupGridColumns

		#region SortColumn

		private void SortColumn(string columnName, ListSortDirection sortDirection)
		{
			// The property is looked up by name ignoring case, and an unknown column name is
			// silently ignored.
			var property = ContainedObjectsCollection.ItemProperties.Find(columnName, true);
			if (property != null)
			{
			    IBindingList bindingList = DataObjects;

			    // Sorting is applied to the underlying binding list, so the grid shows the new
			    // order through data binding.
			    bindingList.ApplySort(property, sortDirection);
			}
		}

		#endregion SortColumn

		#region TryGetDragDropDestination

		private bool TryGetDragDropDestination(Point dragDropPoint, out IContainedObject destinationObject)
		{
			// The drop point arrives in screen coordinates and must be converted to table-control
			// client coordinates before hit-testing.
			Point cursorPoint = m_GridDataObjects.TableControl.PointToClient(dragDropPoint);
			Element element = m_GridDataObjects.TableControl.PointToNestedDisplayElement(cursorPoint);
			// Returns false when the point is over no element, or over an element that is not part
			// of a record, such as a header.
			destinationObject = (element != null && element.ParentRecord != null) ? element.ParentRecord.GetData() as IContainedObject : null;

			return destinationObject != null;
		}

		#endregion TryGetDragDropTarget

		#region OpenSelectedItems

		private void OpenSelectedItems()
		{
			if (!IsRecycleBin)
			{
				// Open the selected items, but stop after the first folder, sequence or query since opening it navigates to it.
				foreach (IContainedObject dataObject in SelectedDataObjects)
				{
					// The return value is ignored, so a failed open does not stop the loop.
					TryOpenDataObject(dataObject);
					if (dataObject.Type.TypeId == ItemTypeId.Folder || dataObject.Type.TypeId == ItemTypeId.Sequence || dataObject.Type.TypeId == ItemTypeId.InjectionQuery)
					{
						break;
					}
				}
			}
		}

		#endregion OpenSelectedItems

		#region TryOpenDataObject

		private bool TryOpenDataObject(int rowIndex)
		{
			IContainedObject dataObject = GetDataObjectFromRowIndex(rowIndex);
			if (dataObject != null)
			{
				return TryOpenDataObject(dataObject);
			}

			return false;
		}

		/// <summary>
		/// Returns true only when the item was actually opened. The wait cursor is restored in the
		/// finally block, and any exception thrown here is swallowed and reported as failure.
		/// </summary>
		private bool TryOpenDataObject(IContainedObject dataObject)
		{
			bool success = false;
			try
			{
				Cursor = Cursors.WaitCursor;
				switch (dataObject.Type.TypeId)
				{
					case ItemTypeId.ProcessingMethod:
					{
						success = SequenceEditorHelper.TryOpenDataPresentationFrame(dataObject.DataItem as IProcessingMethod);
					}
					break;
					case ItemTypeId.InstrumentMethod:
					{
						success = SequenceEditorHelper.TryOpenDataPresentationFrame(dataObject.DataItem as IInstrumentMethod);
					}
					break;
					case ItemTypeId.ReportDefinition:
					{
						// An external report definition is opened in the context of the browsed
						// sequence or query. If the parent is neither, nothing opens and the
						// result stays false.
						if (dataObject.IsExternal)
						{
							// double-clicking on an external ReportDefinition allows editing of the PrintTemplate in the context of a sequence or query item
							ISequence sequence = ParentItem as ISequence;
							if (sequence != null)
							{
								success = SequenceEditorHelper.TryOpenDataPresentationFrame(sequence, dataObject.DataItem as IReportDefinition);
							}
							else
							{
								IInjectionQueryDataItem query = ParentItem as IInjectionQueryDataItem;
								if (query != null)
								{
									try
									{
										// For a query, its frame is opened and switched to the
										// PrinterLayout category. Errors are reported and leave
										// success false.
										var frame = FrameManager.OpenQueryFrame(query);
										frame.ActivateFrame();
                                        frame.Window.Update();
                                        frame.SelectActiveCategory("PrinterLayout");
										success = true;
									}
									catch (Exception ex)
									{
										ChromeleonExceptionHandler.ReportError(ex);
									}
								}
							}
						}
						else
						{
							success = SequenceEditorHelper.TryOpenDataPresentationFrame(dataObject.DataItem as IReportDefinition);
						}
					}
					break;
					case ItemTypeId.ElectronicReport:
						{
							success = SequenceEditorHelper.TryOpenDataPresentationFrame(dataObject.DataItem as IElectronicReport);
						}
						break;
					case ItemTypeId.SpectraLibrary:
						{
							success = SequenceEditorHelper.TryOpenDataPresentationFrame(dataObject.DataItem as ISpectraLibrary);
						}
						break;
					case ItemTypeId.AssociatedFile:
					{
						success = LaunchAssociatedFile(dataObject.DataItem as IAssociatedFile);
					}
					break;
					case ItemTypeId.AuditTrail:
					{
						// Audit trails are shown in the instrument log viewer. If no
						// IInstrumentViewer service is registered, nothing is shown and the result
						// is false.
						IInstrumentViewer instrumentViewer = ServiceLocator.GetService<IInstrumentViewer>();
						if (instrumentViewer != null)
						{
							instrumentViewer.ShowInstrumentLog((dataObject.DataItem as IAuditTrail), string.Empty);
							success = true;
						}
					}
					break;
					case ItemTypeId.DataPresentationLayout:
						{
							// Layouts are not opened while browsing a plain folder; an
							// informational message is shown instead and the result is false.
							if (!IsFolder(ParentItem))
							{
								if (dataObject.IsExternal)
								{
									// double-clicking on an external layout allows editing of the layout in the context of a sequence or query item
									ISequence sequence = ParentItem as ISequence;
									if (sequence != null)
									{
										success = SequenceEditorHelper.TryOpenDataPresentationFrame(sequence, dataObject.DataItem as IDataPresentationLayout);
									}
									else
									{
										IInjectionQueryDataItem query = ParentItem as IInjectionQueryDataItem;
										if (query != null)
										{
											try
											{
												// An external layout inside a query opens the query
												// frame with that layout applied.
												var frame = FrameManager.OpenQueryFrame(query, dataObject.DataItem as IDataPresentationLayout);
												frame.ActivateFrame();
												success = true;
											}
											catch (Exception ex)
											{
												ChromeleonExceptionHandler.ReportError(ex);
											}
										}
									}
								}
								else
								{
									success = SequenceEditorHelper.TryOpenDataPresentationFrame(dataObject.DataItem as IDataPresentationLayout);
								}
							}
							else
							{
								MessageBox.Show(
									FindForm(),
									Properties.Resources.ViewSettingsOpenWarningText,
									Application.ProductName,
									MessageBoxButtons.OK,
									MessageBoxIcon.Information);
							}
						}
						break;
					default:
					{
						// Unhandled types are announced through the DataItemSelected event but
						// still count as not opened, so callers do not treat them as handled here.
						m_DataItemSelectedEvent.RaiseEvent(dataObject.DataItem, this);
						success = false;
					}
					break;
				}
			}
			catch
			{
				success = false;
			}
			finally
			{
				Cursor = DefaultCursor;
			}
			return success;
		}
		#endregion TryOpenDataObject

		#region UpdateInjectionReferences

		/// <summary>
		/// After a rename, re-points injections that still reference the old name to the renamed
		/// method. All three arguments must be set, otherwise nothing happens.
		/// </summary>
		private void UpdateInjectionReferences(ISequence sequence, string oldName, IContainedObject renamedObject)
		{
			if (sequence != null && !string.IsNullOrEmpty(oldName) && renamedObject != null)
			{
				try
				{
					// Only processing and instrument methods have injection references, so every
					// other type falls through the switch unchanged.
					ItemType type = ItemTypeCollection.KnownTypes[renamedObject.Type.TypeId];
					switch (type.ItemTypeId)
					{
						case Mivotor.Chromeleon.Data.Common.ItemTypeId.ProcessingMethod:
						{
							UpdateProcessingMethodReferences(sequence, oldName, renamedObject.DataItem as IProcessingMethod);
						}
						break;
						case Mivotor.Chromeleon.Data.Common.ItemTypeId.InstrumentMethod:
						{
							UpdateInstrumentMethodReferences(sequence, oldName, renamedObject.DataItem as IInstrumentMethod);
						}
						break;
					}
				}
				catch (Exception exception)
				{
					// Failures are shown in a message box rather than propagated to the caller.
					ChromeleonExceptionHandler.ReportError(exception, ErrorReportMode.MessageBox);
				}
			}
		}

		private static void UpdateInstrumentMethodReferences(ISequence sequence, string oldName, IInstrumentMethod instrumentMethod)
		{
			foreach (IInjection injection in sequence.Injections)
			{
				// Injections with SingleInjectionLocked set keep their old binding. The name
				// comparison is case-insensitive in the current culture, matching
				// IsNameInUseBySequence.
				if (injection.InstrumentMethodName != null && !injection.SingleInjectionLocked && string.Equals(injection.InstrumentMethodName.BindingValue, oldName, StringComparison.CurrentCultureIgnoreCase))
				{
					injection.InstrumentMethod = instrumentMethod;
				}
			}
		}

		private static void UpdateProcessingMethodReferences(ISequence sequence, string oldName, IProcessingMethod processingMethod)
		{
			foreach (IInjection injection in sequence.Injections)
			{
				if (injection.ProcessingMethodName != null && !injection.SingleInjectionLocked && string.Equals(injection.ProcessingMethodName.BindingValue, oldName, StringComparison.CurrentCultureIgnoreCase))
				{
					injection.ProcessingMethod = processingMethod;
				}
			}
		}
		#endregion UpdateInjectionReferences

		#region IsRecordCell

		private static bool IsRecordCell(GridTableCellStyleInfo style)
		{
			// Both the normal and the alternating row styles count as record cells.
			return (style.TableCellIdentity.TableCellType == GridTableCellType.RecordFieldCell || style.TableCellIdentity.TableCellType == GridTableCellType.AlternateRecordFieldCell);
		}
		#endregion IsRecordCell

		#region FindNextUnselectedRecord

		private Record FindNextUnselectedRecord()
		{
			// Scans forward from the current cell's row to the end of the display elements. It
			// returns the first record that is not selected, or null when every remaining record
			// is selected.
			for (int recordIndex = m_GridDataObjects.TableControl.CurrentCell.RowIndex; recordIndex < m_GridDataObjects.Table.DisplayElements.Count; recordIndex++)
			{
				Element element = m_GridDataObjects.Table.DisplayElements[recordIndex];
				if (element.ParentRecord != null && !element.ParentRecord.IsSelected())
				{
					return element.ParentRecord;
				}
			}

			return null;
		}

		private Record FindPreviousUnselectedRecord()
		{
			// Scans backward only down to TopRowIndex, the first visible row, so unselected
			// records scrolled above the view are not found.
			for (int recordIndex = m_GridDataObjects.TableControl.CurrentCell.RowIndex; recordIndex >= m_GridDataObjects.TableControl.TopRowIndex; recordIndex--)
			{
				Element element = m_GridDataObjects.Table.DisplayElements[recordIndex];
				if (element.ParentRecord != null && !element.ParentRecord.IsSelected())
				{
					return element.ParentRecord;
				}
			}

			return null;
		}
		#endregion FindNextUnselectedRecord

		#region UpdateGridText

		private void UpdateGridText()
		{
			if (!IsDisposed && ParentItem != null)
			{
				// An empty list shows an overlay label whose text depends on whether a sequence, a
				// query or a folder is being browsed.
				if (DataObjects.Count == 0)
				{
					string labelText;
					if (ParentItem is ISequence)
					{
						labelText = Properties.Resources.SequenceAssociatedItemsEmptyText;
					}
					else if (ParentItem is IInjectionQueryDataItem)
					{
						labelText = Properties.Resources.QueryAssociatedItemsEmptyText;
					}
					else
					{
						labelText = Properties.Resources.FolderEmptyText;
					}

					// The hint about creating items is appended everywhere except the recycle bin.
					if (!RecycleBin.IsRecycleBin(ParentItem))
					{
						labelText = labelText + " " + Properties.Resources.CreateItemsText;
					}

					m_LabelGridText.Text = labelText;
					m_LabelGridText.Visible = true;
					m_LabelGridText.BringToFront();
				}
				else
				{
					// The label is hidden only if it is currently visible, which avoids redundant
					// z-order and visibility changes.
					if (m_LabelGridText.Visible)
					{
						m_LabelGridText.SendToBack();
						m_LabelGridText.Visible = false;
					}
				}
			}
		}

		#endregion UpdateGridText

		#region IsReadOnly

		/// <summary>
		/// Determines whether a <paramref name="dataItem"/> is read-only 
		/// </summary>
		/// <param name="dataItem">item to check</param>
		/// <returns><see langword="true"/> if the item is read-only</returns>
		private static bool IsReadOnly(IDataItem dataItem)
		{
			// An item counts as read-only when it is null, has no data source, or lives on an
			// instrument data source. It also counts as read-only when it is deleted, inaccessible
			// to the current user, signed or locked, or belongs to a sequence that reports itself
			// read-only. That last check runs without any instrument or queue context.
			return dataItem == null
					|| dataItem.DataSource == null
					|| dataItem.DataSource.Type == Chromeleon.Data.Configuration.DataSourceType.Instrument
					|| dataItem.Deleted
					|| !AccessCheck.HasAccess(dataItem)
					|| dataItem.IsSigned()
					|| dataItem.Locked
					|| (dataItem.Sequence != null && dataItem.Sequence.IsReadOnly((IInstrument)null, (ISequenceQueueUiItem)null));
		}
		#endregion IsReadOnly

		#endregion Methods
	}
	#endregion DataBrowser
	#endregion Classes
	#endregion Types
}
