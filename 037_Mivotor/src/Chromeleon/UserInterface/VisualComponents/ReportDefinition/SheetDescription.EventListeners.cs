using Mivotor.Chromeleon.UserInterface.VisualComponents.SheetCharting.View;
using Mivotor.Chromeleon.UserInterface.VisualComponents.SheetCharting.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.SheetCharting.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Mivotor.Chromeleon;
using Mivotor.Chromeleon.CommonControls.FormulaManager;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Environment;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Collections;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
using Mivotor.Common;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.LogicUtil;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition
{
	/// <summary>
	/// A sheet description represents a spreadsheet within Chromeleon. It provides properties and
	/// methods to manipulate a sheet but also contains a virtual configurable spreadsheet element
	/// that is used to define the rendered spreadsheet of a chart or report. This virtual
	/// spreadsheet can be accessed by the <see cref="ISheetDescription.Renderer"/> property.
	/// </summary>
	/// <remarks>
	/// A sheet description contains all sheet objects located on a sheet.
	/// </remarks>
	internal partial class SheetDescription : ISheetDescription, IChangeCommandTarget, ICM6Deserializable, ICloneable
	{
		#region ISheetDescription Members

		/// <summary>
		/// Protects a sheet by locking the sheet description and the cell renderer, while the cells and
		/// graphical objects occupied by sheet objects stay unlocked.
		/// </summary>
		internal void LockSheetWithoutSheetObjects()
		{
			Renderer.Protected = true;
			CellRange currentRange = Renderer.CellRenderer.Selection;

			// This triggers SetCellProtection for all the cells and sets their lock state.
			// We use a special overload of SetCellProteciton to speed up the process.
			// We know that we want to reset the cell protection for all cells.
			if (Renderer.LastColumn >= 0 && Renderer.LastRow >= 0)
			{
				Renderer.CellRenderer.Selection = new CellRange(0, 0, Renderer.LastColumn, Renderer.LastRow);
			}

			// Every cell in the selection is locked first. The cells of each cell object are
			// unlocked after that, so object cells end up unlocked even though the whole sheet was
			// locked.
			Renderer.CellRenderer.SetCellProtection(true);

			// Excel behavior:
			// Locks the cells (as for the overall table) but allows unlocking any cell that is really occupied by an object.
			foreach (ISheetObject sheetObject in SheetObjectCollection)
			{
				ICellObject cellObject = sheetObject as ICellObject;
				if (cellObject != null)
				{
					// SetCellProtection acts on the current selection, so the selection is moved
					// onto each object's range before the call. The user's selection is put back
					// at the end.
					Renderer.CellRenderer.Selection = cellObject.Range;
					Renderer.CellRenderer.SetCellProtection(false);
				}

				IGraphicalObject graphObj = sheetObject as IGraphicalObject;
				if (graphObj != null)
				{
					graphObj.Locked = false; // Remove lock state for graphical objects.
				}
			}

			// This flag is set before the original selection is restored.
			m_CheckedCurrentSelectionProtected = true;
			Renderer.CellRenderer.Selection = currentRange;
		}
		/// <summary>
		/// Returns the SheetDescriptions of the external sheets referenced by the charting variables of the basic charts
		/// on this sheet.
		/// </summary>
		/// <param name="stopAtFirstFoundSheet">if true the enumerator returns as soon as the first sheet is found, 
		/// which is more efficient than the caller enumerating through all elements and testing for the first element 
		/// itself.</param>
		/// <returns>An enumerator enumerating the ISheetDescriptions of the referenced sheets.</returns>
		private IEnumerable<ISheetDescription> GetExternalSheetsReferencedByGeneralCharts(bool stopAtFirstFoundSheet)
		{
			List<ISheetDescription> referencedSheetsList = new List<ISheetDescription>();

			foreach (ISheetObject sheetObject in SheetObjectCollection)
			{
				IChartObject chartObject = sheetObject as IChartObject;
				if (chartObject != null)
				{
					foreach (SheetChartingVariable variable in chartObject.ChartingVariables)
					{
						// References that have no sheet id, or that point to this sheet, are not
						// external. Sheet ids the workbook cannot resolve are skipped without
						// adding anything.
						if (!string.IsNullOrEmpty(variable.SheetId) && !variable.SheetId.Equals(Renderer.Id))
						{
							ISheet variableSheet = Renderer.Workbook.GetSheet(variable.SheetId);
							if (variableSheet != null)
							{
								// Map from the workbook sheet to its description through the sheet
								// index. The list holds each description only once.
								ISheetDescription sheet = Parent.SheetCollection[variableSheet.SheetIndex];
								if (!referencedSheetsList.Contains(sheet))
								{
									referencedSheetsList.Add(sheet);
								}

								// The method returns after the first resolved external sheet, so
								// CheckIfSheetHasExternalReferences does not scan all charts.
								if (stopAtFirstFoundSheet)
								{
									return referencedSheetsList;
								}
							}
						}
					}
				}
			}

			return referencedSheetsList;
		}
		/// <summary>
		/// Determines whether this sheets has external references.
		/// </summary>
		/// <returns>true if there exist external references, false otherwise.</returns>
		private bool CheckIfSheetHasExternalReferences()
		{
			// First check all object references preceding a potential automatic update of all formulas
			if (Renderer != null)
			{
				// Formula references are checked first, and a hit returns at once. Chart variables
				// are scanned only when no formula is external.
				bool hasExternalReferences = Renderer.HasExternalReferences();
				if (hasExternalReferences)
				{
					return true;
				}
			}

			// Now check cross worksheet references of charting variables of each basic chart potentially containing a link
			return GetExternalSheetsReferencedByGeneralCharts(true).Any();
		}

		#region IChangeCommandTarget Members

		/// <summary>
		/// Resets the referenced sheets.
		/// </summary>
		internal void ResetReferencedSheets()
		{
			m_ReferencedSheets = null;
		}

		/// <summary>
		/// Gets the undo redo change command target.
		/// </summary>
		/// <value>The undo redo change command target.</value>
		/// <remarks>I've added this to IChangeCommandTarget to allow SheetObjects to participate in undo/redo. Saves me
		/// explicitly adding each Sheet Object type into sheet changed events. Pass the command off to Sheet Collection (which acts
		/// differently depending on report/chart etc). It then passes it off to report manager (which passes DataItem). DataItem should
		/// know what to do with it. Read UndoRedoCommandScope with regard to your CommandName and the other region. 
		/// </remarks>
		internal IChangeCommandTarget UndoRedoChangeCommandTarget
		{
			get { return Parent == null ? null : Parent.UndoRedoChangeCommandTarget; }
		}
		#endregion IChangeCommandTarget Members

		#endregion ISheetDescription Members

		#region Helper Methods and Properties
		private ChartRangeSelector ChartRangeSelector
		{
			// Created lazily on first use and bound to the current Renderer.
			get { return m_ChartRangeSelector ?? (m_ChartRangeSelector = new ChartRangeSelector(Renderer)); }
		}

		/// <summary>
		/// Helper property that retrieves the first selected graphical object in the object collection.
		/// </summary>
		/// <value>The first selected object.</value>
		private IGraphicalObject FirstSelectedObject
		{
			get
			{
				// Return the cached value
				if (m_FirstSelectedObject != null)
					return m_FirstSelectedObject;

				// If cache test turns out to be null then do a more expansive find 
				foreach (ISheetObject sheetObject in SheetObjectCollection)
				{
					IGraphicalObject candidateObject = sheetObject as IGraphicalObject;
					if (candidateObject != null && candidateObject.Selected)
					{
						m_FirstSelectedObject = candidateObject;
						return m_FirstSelectedObject;
					}
				}

				// If you've reached down here then you've not found a selected object.
				return null;
			}
		}
		#endregion

		#region Event Listeners

		#region ISheet Event Listeners

		/// <summary>
		/// Called when [parent status changed].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="StatusChangedEventArgs"/> instance containing the event data.</param>
		private void OnParentStatusChanged(object sender, StatusChangedEventArgs e)
		{
			if (m_Disposed)
				throw new ObjectDisposedException(m_SheetName, String.Format(CultureInfo.CurrentCulture, Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT, "SheetDescription.OnParentStatusChanged"));

			if (e.StatusId.Equals("VisibilityChanged"))
			{
				NotifyStatusChanged(e.StatusId);
			}
		}


		/// <summary>
		/// Called when [auto repeat area description status changed].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="StatusChangedEventArgs"/> instance containing the event data.</param>
		private void OnAutoRepeatAreaDescriptionStatusChanged(object sender, StatusChangedEventArgs e)
		{
			NotifyStatusChanged(e.StatusId);
		}

		/// <summary>
		/// Called when [object selection changed].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="Mivotor.Common.Controls.ObjectSelectionChangedEventArgs"/> instance containing the event data.</param>
		private void OnObjectSelectionChanged(object sender, ObjectSelectionChangedEventArgs e)
		{
			if (m_Disposed)
				throw new ObjectDisposedException(m_SheetName, String.Format(CultureInfo.CurrentCulture, Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT, "SheetDescription.OnObjectSelectionChanged"));

			// A selection change notification
			NotifyStatusChanged("GraphicalObjectSelectionChanged");

			// Remember to reset original location. On OnObjectResized this will be tested, and then reset
			if (e.SelectedObjects.Count > 0)
			{
				// Only the first entry of the event's selection is cached. It is null if that
				// object is not graphical.
				m_FirstSelectedObject = m_SheetObjectCollection[e.SelectedObjects[0]] as IGraphicalObject;
			}
			else
			{
				m_FirstSelectedObject = null;
			}

			if (m_FirstSelectedObject != null)
			{
				// The object's cell range is stored before any move. OnObjectMouseUp compares
				// against it to decide between a resize command and a move command.
				m_BackupGraphicalObjectCellRange = m_FirstSelectedObject.CellCoordinates;

				/* Selected range for general charts can change in case
				 * the selection changes from a single selected chart to another 
				 * selection of any kind or to no selection at all.
				 * Otherwise the selected range for chart stays the same.
				 */

				bool refreshSelectedRange = true;
				// A single selected chart sets its own charting range. Any other selection
				// restores the selector's previous range after the linking objects are
				// highlighted.
				if (e.SelectedObjects.Count == 1)
				{
					IChartObject selectedChart = m_FirstSelectedObject as IChartObject;
					if (selectedChart != null)
					{
						selectedChart.SelectChartingRange(ChartRangeSelector);
						refreshSelectedRange = false;
					}
				}

				HighlightLinkingObjects();

				if (refreshSelectedRange)
				{
					ChartRangeSelector.Restore();
				}
			}
		}

		/// <summary>
		/// Called when [sheet renderer double click].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="Mivotor.Common.Controls.SpreadsheetControl.RowColumnEventArgs"/> instance containing the event data.</param>
		/// <remarks>Detect the double click of a <see cref="IReportFormulaObject">report formula object</see> and send notification.
		/// In a subsequent call this will be handled by the SheetDefinitionView.</remarks>
		private void OnSheetRendererDoubleClick(object sender, RowColumnEventArgs e)
		{
			if (m_Disposed)
				throw new ObjectDisposedException(m_SheetName, String.Format(CultureInfo.CurrentCulture, Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT, "SheetDescription.OnSheetRendererDoubleClick"));

			// We're looking for report formulas doubleclicked.
			CellRange clickedCellRange = new CellRange(e.Column, e.Row);

			foreach (ISheetObject sheetObj in SheetObjectCollection)
			{
				// One can only click on cell objects
				ICellObject cellObject = sheetObj as ICellObject;
				if (cellObject != null && cellObject.IntersectsWithRange(clickedCellRange))
				{
					// nuke out if sheet is read only
					if ((Environment != null && Environment.IsReadOnly(Parent.DataItem)) || (Protected && cellObject.Renderer.IsActiveCellProtected))
						break;

					// Check for report formula (There can't be two sheet objects at the same position.)
					IReportFormulaObject reportFormulaObject = cellObject as IReportFormulaObject;
					if (reportFormulaObject != null)
					{
						NotifyStatusChanged("ReportFormulaDoubleClicked");
						break;
					}

					// The method "OnSheetDoubleClick" of the sheet definition view has no access to the sheet object
					// required to handle clicks on columns of the report table object. So, we handle such clicks here.
					IReportTableObject reportTableObject = cellObject as IReportTableObject;
					if (reportTableObject != null)
					{
						// Well, maybe it's a report table object
						int columnIndex = e.Column - cellObject.Range.Left;
						reportTableObject.Table.ReportTable.EditColumn(columnIndex);
						break;
					}

					// No Report Formula! Well at least make sure that the Property Window is up!
					if (Environment == null)
						break;
					Environment.PropertyWindow.Visible = true; // Note: this doesn't automatically give it the focus
					break;
				}
			}
		}

		/// <summary>
		/// Called when [object double clicked].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="Mivotor.Common.Controls.ObjectClickEventArgs"/> instance containing the event data.</param>
		private void OnObjectDoubleClicked(object sender, ObjectClickEventArgs e)
		{
			if (m_Disposed)
				throw new ObjectDisposedException(m_SheetName, String.Format(CultureInfo.CurrentCulture, Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT, "SheetDescription.OnObjectDoubleClicked"));

			if (Environment != null && SheetObjectCollection.Contains(e.ClickedObject))
			{
				// double-clicked on a cell object causes the property window to appear
				IGraphicalObject graphicalObject = SheetObjectCollection[e.ClickedObject] as IGraphicalObject;
				// nuke out if sheet is read only, protected and point at a protected object
				if ((graphicalObject != null) && 
					(!Environment.IsReadOnly(Parent.DataItem) && 
					(!Protected || !graphicalObject.Locked)))
				{
					if (!Environment.PropertyWindow.Visible)
					{
						Environment.PropertyWindow.Visible = true; // Note: this doesn't automatically give it the focus
					}
				}
			}
		}

		/// <summary>
		/// Called when [object removed].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="Mivotor.Common.Controls.ObjectRemovedEventArgs"/> instance containing the event data.</param>
		private void OnObjectRemoved(object sender, ObjectRemovedEventArgs e)
		{
			if (m_Disposed)
				throw new ObjectDisposedException(m_SheetName, String.Format(CultureInfo.CurrentCulture, Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT, "SheetDescription.OnObjectRemoved"));

			if (Environment != null)
			{
				IChangeCommand command;
				// Removal and highlighting run inside one undo scope. The command is pushed only
				// when the event handlers are allowed to record undo entries.
				using (UndoRedoCommandScope undoRedoCommandScope = new UndoRedoCommandScope(Environment.UndoRedo, "SheetRemoveGraphicalObject", "SheetUndoRemoveGraphicalObject"))
				{
					command = RemoveGraphicalObjects(e, false);
					HighlightLinkingObjects();
					if (m_AddCommandToUndoStackByEventHandlers)
					{
						AddCommandToUndoStack(command);
					}
				}
			}
		}

		/// <summary>
		/// Called when [range cleared].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="Mivotor.Common.Controls.RangeClearedEventArgs"/> instance containing the event data.</param>
		private void OnRangeCleared(object sender, RangeClearedEventArgs e)
		{
			if (m_Disposed)
				throw new ObjectDisposedException(m_SheetName, String.Format(CultureInfo.CurrentCulture, Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT, "SheetDescription.OnRangeCleared"));

			// External references are recomputed and the referenced sheet cache is reset before
			// the cells are cleared, even when Environment is null.
			HasExternalReferences = CheckIfSheetHasExternalReferences();
			ResetReferencedSheets();

			if (Environment != null)
			{
				IChangeCommand command = ClearCellObjects(e, true);
				if (m_AddCommandToUndoStackByEventHandlers)
				{
					AddCommandToUndoStack(command);
				}
			}
		}

		/// <summary>
		/// Called when the mouse button is released after an object was moved or resized.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="Mivotor.Common.Controls.ObjectResizedEventArgs"/> instance containing the event data.</param>
		private void OnObjectMouseUp(object sender, ObjectResizedEventArgs e)
		{
			if (m_Disposed)
				throw new ObjectDisposedException(m_SheetName, String.Format(CultureInfo.CurrentCulture, Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT, "SheetDescription.OnObjectResized"));

			// This event is ignored unless this sheet is the workbook's current sheet.
			if (Renderer != Renderer.Workbook.CurrentSheet)
			{
				// Suppress this event on a background sheet (happens only during Paste From Special Paste Values) see ticket #124816
				return;
			}

			if (SheetObjectCollection.Contains(e.ObjName))
			{
				IGraphicalObject graphicalObject = m_SheetObjectCollection[e.ObjName] as IGraphicalObject;
				if (graphicalObject != null)
				{
					// A change in size alone only re-renders the object. It does not record an
					// undo entry or mark the sheet modified.
					if (!e.NewSizeInPoints.Equals(graphicalObject.SizeInPoints))
						graphicalObject.Render();

					// A change in cell coordinates is recorded as a resize command. The else
					// branch handles an unchanged range whose top-left corner moved, and records
					// that as a move.
					if (m_BackupGraphicalObjectCellRange != null && !m_BackupGraphicalObjectCellRange.Equals(graphicalObject.CellCoordinates))
					{
						graphicalObject.Render();
						IsModified = true;

						if (m_AddCommandToUndoStackByEventHandlers && m_BackupGraphicalObjectCellRange != null && Environment != null)
						{
							IChangeCommand command = CreateGraphicalObjectResizeCommand(graphicalObject);
							AddCommandToUndoStack(command);
						}
					}
					else if (m_AddCommandToUndoStackByEventHandlers && m_BackupGraphicalObjectCellRange != null && Environment != null)
					{
						var dataCellRange = graphicalObject.CellCoordinates;
						if (dataCellRange.Left != m_BackupGraphicalObjectCellRange.Left || dataCellRange.Top != m_BackupGraphicalObjectCellRange.Top)
						{
							IChangeCommand command = CreateGraphicalObjectMoveCommand(graphicalObject);
							AddCommandToUndoStack(command);
							IsModified = true;
						}
					}

					// The backup is refreshed after every mouse-up, so the next drag is compared
					// with this position.
					m_BackupGraphicalObjectCellRange = graphicalObject.CellCoordinates;
				}
			}
		}

		private void OnRangeMoved(object sender, RangeMovedEventArgs e)
		{
			if (m_Disposed)
				throw new ObjectDisposedException(m_SheetName, String.Format(CultureInfo.CurrentCulture, Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT, "SheetDescription.OnRangeMoved"));
			// When this flag is off, range moves are not applied to the cell objects.
			if (m_HandleRangeMovedEvent)
			{
				MoveCellObjects(e);
			}
		}

		/// <summary>
		/// Called when [range filled].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="RangeFilledEventArgs"/> instance containing the event data.</param>
		private void OnRangeFilled(object sender, RangeFilledEventArgs e)
		{
			if (m_Disposed)
				throw new ObjectDisposedException(m_SheetName, String.Format(CultureInfo.CurrentCulture, Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT, "SheetDescription.OnRangeFilled"));

			FillCellObjects(e);
		}

		#endregion ISheet Event Listeners

		#region ICellRenderer Event Listeners

		/// <summary>
		/// Called when rows or columns of the sheet or of a report table were inserted or deleted.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="Mivotor.Common.Controls.SheetChangedEventArgs"/> instance containing the event data.</param>
		private void OnRowsColumnsChanged(object sender, SheetChangedEventArgs e)
		{
			if (m_Disposed)
				throw new ObjectDisposedException(m_SheetName, String.Format(CultureInfo.CurrentCulture, Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT, "SheetDescription.OnRowsColumnsChanged"));

			ICellRenderer renderer = sender as ICellRenderer;
			IReportTableObject reportTableObject = null;
			// A sender other than the sheet's own cell renderer means a report table's renderer
			// raised the event. Only the table whose renderer matches is moved. If none matches,
			// no cell objects are moved, and the auto-repeat areas get a null table.
			if (renderer != m_SheetRenderer.CellRenderer)
			{
				foreach (ISheetObject sheetObject in SheetObjectCollection)
				{
					IReportTableObject table = sheetObject as IReportTableObject;
					if (table != null && table.Table.ReportTable.Renderer == sender)
					{
						// It was a report table object that caused the row change                                
						reportTableObject = table as IReportTableObject;
						MoveCellObjects(table, e);

						break;
					}
				}
			}
			else
			{
				// The sheet's own rows or columns changed, so every cell object is moved and no
				// table is singled out.
				MoveCellObjects((IReportTableObject)null, e);
			}
			// Update all auto-repeat-areas
			m_AutoRepeatAreaDescription.OnRowColumnsChanged(e, reportTableObject);

			// Print area needs to be updated, especially in case of manual insertion or deletion
			// of rows or columns by the user
			if (e.ChangedType == SheetChangedType.RowsInserted || e.ChangedType == SheetChangedType.RowsDeleted)
			{
				if (Renderer.PageSetup.PrintArea != null)
				{
					// A print area with sub-ranges is updated one sub-range at a time. A sub-range
					// for which UpdateRange returns null is dropped, and the area is rebuilt from
					// the rest.
					if (Renderer.PageSetup.PrintArea.NumberOfSubRanges > 0)
					{
						//a test case {262AE472-42B6-4034-A54A-BF89DB1A0BCB)
						IList<CellRange> newRangeList = new List<CellRange>();
						foreach (CellRange subRange in Renderer.PageSetup.PrintArea.SubRanges)
						{
							var newRange = subRange.UpdateRange(e);
							if (newRange != null) {
								newRangeList.Add(newRange);
							}
						}
						Renderer.PageSetup.PrintArea = new CellRange(newRangeList);
					}
					else
					{
						Renderer.PageSetup.PrintArea = Renderer.PageSetup.PrintArea.UpdateRange(e);
					}
				}
			}

			// Whenever columns or rows are inserted or deleted we need to check and update formulas
			// that were possibly placed on the workbook sheet
			CellRange deletedRange = null;
			CellRange insertedRange = null;

			if (e.ChangedType == SheetChangedType.RowsDeleted || e.ChangedType == SheetChangedType.RowsInserted)
			{
				int lastRow = Renderer.LastRow;
				if (e.ChangedType == SheetChangedType.RowsDeleted)
				{
					// After a row deletion Renderer.LastRow already reflects the shrunk sheet, so
					// the deleted height is added back to reach the old last row. Example: LastRow
					// 20 after deleting 3 rows gives 23.
					lastRow += e.Range.Height;
				}

				// If the old last row lies above the change, no cells below it can hold formulas,
				// so no inserted range is built.
				if (lastRow >= e.Range.Top)
				{
					insertedRange = new CellRange(e.Range.Left, e.Range.Top,
						Math.Max(e.Range.Left, Math.Min(e.Range.Right, Renderer.LastColumn)), lastRow);
				}

				if (e.ChangedType == SheetChangedType.RowsDeleted)
				{
					// The deleted range keeps the event's own rows, but its columns are clamped in
					// the same way as the inserted range.
					deletedRange = new CellRange(e.Range.Left, e.Range.Top, Math.Max(e.Range.Left, Math.Min(e.Range.Right, Renderer.LastColumn)), e.Range.Bottom);
				}
			}
			else if (e.ChangedType == SheetChangedType.ColumnsDeleted || e.ChangedType == SheetChangedType.ColumnsInserted)
			{
				int lastColumn = Renderer.LastColumn;
				if (e.ChangedType == SheetChangedType.ColumnsDeleted)
				{
					// Same as the row case: after a column deletion the deleted width is added
					// back so the range reaches the old last column.
					lastColumn += e.Range.Width;
				}

				if (lastColumn >= e.Range.Left)
				{
					insertedRange = new CellRange(e.Range.Left, e.Range.Top, lastColumn,
						Math.Max(e.Range.Top, Math.Min(e.Range.Bottom, Renderer.LastRow)));
				}

				if (e.ChangedType == SheetChangedType.ColumnsDeleted)
				{
					// For a column deletion the columns come from the event and the rows are
					// clamped to the last used row.
					deletedRange = new CellRange(e.Range.Left, e.Range.Top, e.Range.Right, Math.Max(e.Range.Top, Math.Min(e.Range.Bottom, Renderer.LastRow)));
				}
			}

			if (deletedRange != null)
			{
				NotifySpreadsheetFormulasDeleted(deletedRange);
			}

			if (insertedRange != null)
			{
				// First notify delete of old formulas and then notify change of new formulas
				NotifySpreadsheetFormulasDeleted(insertedRange);
				NotifySpreadsheetFormulasChanged(insertedRange);
			}

			NotifyStatusChanged("RowsColumnsChanged");
		}

        #endregion ICellRenderer Event Listeners

        #endregion  // Event Listeners
    }  // class SheetDescription
}
