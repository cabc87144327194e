/*
 * Executes the change commands that insert or remove report tables, plots, result charts, charts,
 * shapes and images, and the command that rewrites cell formatting, and it also gathers formulas
 * for the formula support interface. Each insert handler works in two modes, chosen by whether the
 * command's Value is already a SheetObjectCommandValue. On the first run it builds a new object
 * from the raw payload. On replay it reinserts the object stored earlier. After the first run the
 * handler replaces Value and InverseValue with a wrapper of the created object, so every later
 * replay reuses that same instance. Every handler ends by setting IsModified and pushing the
 * command onto the undo stack.
 */
using Mivotor.Chromeleon.UserInterface.VisualComponents.InjectionResultCharting.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.InjectionResultCharting;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Mivotor.Chromeleon.CommonControls.FormulaManager;
using Mivotor.Chromeleon.UserInterface.CommonControls.ChartingBase.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Collections;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.LogicUtil;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition
{
  internal partial class SheetDescription : ISheetDescription,
    IChangeCommandTarget,
    ICM6Deserializable,
    ICloneable,
    ICmSerializable,
    IDisposable,
    IEnvironmentObject,
    ICmFormattedSerializable,
    IFormulaCheckObject,
    IFormulaSupportObject,
    IRequiresSpreadsheetSerializationPreparation
  {
    #region IChangeCommandTarget implementation

    #region InsertReportTable

    /// <summary>
    /// Inserts a copy of a report table into the sheet.
    /// </summary>
    private void InsertReportTable(IChangeCommand command)
    {
      // The command must be a CellRangeChangeCommand<Object>; with the "as" cast any other type
      // gives null, and the next line then throws.
      CellRangeChangeCommand<Object> rangeCommand = command as CellRangeChangeCommand<Object>;
      // Restores the renderer's cell selection from the command before the object is created or
      // reinserted.
      Renderer.CellRenderer.Selection = this.GetCurrentSelectionFromCommand(rangeCommand);

      // On the first run Value holds the raw payload (here a string), and the cast gives null; on
      // replay it holds the wrapper created further down.
      SheetObjectCommandValue sheetObjectValue = rangeCommand.Value as SheetObjectCommandValue;
      IReportTableObject newObject;

      if (sheetObjectValue == null)
      {
        // First run: the payload is cast directly to string, so a payload of any other type throws
        // InvalidCastException.
        newObject = this.AddReportTableObject((string)rangeCommand.Value);
      }
      else
      {
        newObject = sheetObjectValue.SheetObject as IReportTableObject;
        // Replay: the object is shifted by the count of overlying report table rows recorded in
        // the command before it is reinserted; this handler passes false where
        // InsertReportTableObject passes true.
        this.AdjustSheetObjectWithOverlyingReportTableRows(newObject, rangeCommand.NumberOfOverlyingReportTableRows, false);
        this.InsertCellObject(newObject, InsertObjectOperationType.RedoUndoOperation);
      }

      // Runs on both the first run and replay, so the initial table format is applied again on
      // every redo before the object is rendered.
      newObject.Table.ReportTable.ApplyInitFormat();
      newObject.Render();
      newObject.Select(SelectionType.Exclusive);
      this.HighlightLinkingObjects();

      this.NotifyStatusChanged("CellObjectSelectionChanged");

      // The same wrapper instance is stored as both Value and InverseValue, so do and undo refer
      // to one object; replays then take the else branch above.
      if (sheetObjectValue == null)
      {
        sheetObjectValue = new SheetObjectCommandValue(newObject);
        rangeCommand.Value = sheetObjectValue;
        rangeCommand.InverseValue = sheetObjectValue;
      }

      // Every handler ends with these two steps, including the remove handlers when nothing was
      // deleted.
      this.IsModified = true;
      this.AddCommandToUndoStack(command);
    }

    #endregion

    #region InsertReportTableObject

    /// <summary>
    /// Insert a copy of a report table into the sheet.
    /// </summary>
    private void InsertReportTableObject(IChangeCommand command)
    {
      CellRangeChangeCommand<Object> rangeCommand = command as CellRangeChangeCommand<Object>;
      // The selection is used only on the paste path, to place the clone at its top-left cell.
      CellRange range = this.GetCurrentSelectionFromCommand(rangeCommand);

      IReportTableObject newObject;
      CellObjectCommandValue commandValue = rangeCommand.Value as CellObjectCommandValue;
      CellRange addedRange = null;

      int lastRow;
      int lastColumn;
      // The last used row takes graphical objects into account; it decides below whether existing
      // cells have to be shifted down to make room.
      this.Renderer.GetLastRowIncludingGraphicalObjects(out lastRow, out lastColumn);

      if (commandValue == null)
      {
        // Paste path: Value is the source table object itself. It is cloned, so the command keeps
        // the clone and the source is left unchanged.
        IReportTableObject pasteObject = rangeCommand.Value as IReportTableObject;
        newObject = pasteObject.Clone() as IReportTableObject;

        // Only a ReportTableBase gets the IsNewTable flag; a null table, or another table type,
        // skips it.
        ReportTableBase newTable = newObject.Table != null ? newObject.Table.ReportTable as ReportTableBase : null;

        if (newTable != null)
        {
          newTable.IsNewTable = true;
        }

        newObject.MoveTo(range.Left, range.Top);

        // Cells are shifted down only when the object starts above the last used row. For example,
        // with lastRow 20 and an object top of 5, the object's range is inserted and rows 5 and
        // below move down; with a top of 20 or more nothing shifts.
        if (newObject.Range.Top < lastRow)
        {
          Renderer.CellRenderer.InsertRange(ShiftType.Down, newObject.Range, FixupType.None);
        }

        // A paste is inserted with PasteOperation, while a replay uses InsertCellObject with
        // RedoUndoOperation.
        this.InsertSheetObject(newObject, InsertObjectOperationType.PasteOperation);

        // The source's additional rows and columns widen the target range beyond the object's own
        // range. For example, Left 2, Right 6 and 3 additional columns give a new Right of 9.
        int numberOfAdditionalRows = pasteObject.NumberOfAdditionalRows;
        int numberOfAdditionalColumns = pasteObject.NumberOfAdditionalColumns;

        CellRange newRange = new CellRange(
          newObject.Range.Left,
          newObject.Range.Top,
          newObject.Range.Right + numberOfAdditionalColumns,                                             // table + table object + maybe remaining part of row
          newObject.Range.Bottom + numberOfAdditionalRows);                                              // table + table object + maybe remaining part of column

        // The source's extended range is copied cell by cell from the source object's own renderer
        // into the widened target range in this sheet.
        CellRange oldRange = pasteObject.GetExtendedRange();

        Renderer.CellRenderer.CopyRange(oldRange, (ICellRenderer)pasteObject.Renderer, newRange);

        // Kept so the command value created below records which cells the paste filled.
        addedRange = newRange;
      }
      else
      {
        // Replay path: the stored object is shifted by the overlying table rows (passing true
        // here), and then the same shift-down rule as the paste path is applied.
        newObject = commandValue.SheetObject as IReportTableObject;
        this.AdjustSheetObjectWithOverlyingReportTableRows(newObject, rangeCommand.NumberOfOverlyingReportTableRows, true);

        if (newObject.Range.Top < lastRow)
        {
          Renderer.CellRenderer.InsertRange(ShiftType.Down, newObject.Range, FixupType.None);
        }

        this.InsertCellObject(newObject, InsertObjectOperationType.RedoUndoOperation);
        // The cell contents saved in the command value are written back over the object's extended
        // range, in place of the cell copy done on the paste path.
        this.Renderer.CellRenderer.RestoreCellContents(commandValue.CellRangeContent, newObject.GetExtendedRange());
      }


      newObject.Render();
      newObject.Select(SelectionType.Exclusive);
      this.HighlightLinkingObjects();

      this.NotifyStatusChanged("CellObjectSelectionChanged");

      // Unlike the other insert handlers, the wrapper here is a CellObjectCommandValue, which
      // holds both the object and the range that the paste filled.
      if (commandValue == null)
      {
        commandValue = new CellObjectCommandValue(newObject, addedRange);
        rangeCommand.Value = commandValue;
        rangeCommand.InverseValue = commandValue;
      }

      this.IsModified = true;
      this.AddCommandToUndoStack(command);
    }

    #endregion

    #region RemovePlot

    /// <summary>
    /// Removes a plot object from the sheet.
    /// </summary>
    private void RemovePlot(IChangeCommand command)
    {
      CellRangeChangeCommand<Object> rangeCommand = command as CellRangeChangeCommand<Object>;
      SheetObjectCommandValue commandValue = rangeCommand.Value as SheetObjectCommandValue;

      // Deletion is by ObjectId and only if the object is still in the collection. If the id is
      // missing nothing is deleted, but the sheet is still marked modified and the command is
      // still pushed.
      if (this.SheetObjectCollection.Contains(commandValue.ObjectId))
      {
        this.DeleteObject(this.SheetObjectCollection[commandValue.ObjectId]);
        // Of the three remove handlers, only RemovePlot refreshes the highlighting of linking
        // objects after deleting.
        this.HighlightLinkingObjects();
      }

      this.IsModified = true;
      this.AddCommandToUndoStack(command);
    }
    #endregion

    #region InsertPlot

    /// <summary>
    /// Inserts a new plot object into the sheet.
    /// </summary>
    private void InsertPlot(IChangeCommand command)
    {
      CellRangeChangeCommand<Object> rangeCommand = command as CellRangeChangeCommand<Object>;

      // Plot, result chart and chart inserts change the selection only when the command has a
      // range; with a null range the current selection stays.
      if (rangeCommand.Range != null)
      {
        Renderer.CellRenderer.Selection = this.GetCurrentSelectionFromCommand(rangeCommand);
      }

      SheetObjectCommandValue sheetObjectValue = rangeCommand.Value as SheetObjectCommandValue;
      IPlotObject newObject;

      if (sheetObjectValue == null)
      {
        // First run: the payload is cast to string to create the plot.
        newObject = this.AddPlotObject((string)rangeCommand.Value);
      }
      else
      {
        newObject = sheetObjectValue.SheetObject as IPlotObject;
        this.AdjustSheetObjectWithOverlyingReportTableRows(newObject, rangeCommand.NumberOfOverlyingReportTableRows, false);
        this.InsertGraphicalObject(newObject, InsertObjectOperationType.RedoUndoOperation);
      }

      newObject.Render();
      newObject.Select(SelectionType.Exclusive);
      this.HighlightLinkingObjects();

      this.NotifyStatusChanged("GraphicalObjectSelectionChanged");

      if (sheetObjectValue == null)
      {
        sheetObjectValue = new SheetObjectCommandValue(newObject);
        rangeCommand.Value = sheetObjectValue;
        rangeCommand.InverseValue = sheetObjectValue;
      }

      this.IsModified = true;
      this.AddCommandToUndoStack(command);
    }

    #endregion

    #region InsertPlotObject

    /// <summary>
    /// Inserts a copy of a plot object into the sheet.
    /// </summary>
    private void InsertPlotObject(IChangeCommand command)
    {
      CellRangeChangeCommand<Object> rangeCommand = command as CellRangeChangeCommand<Object>;
      CellRange range = this.GetCurrentSelectionFromCommand(rangeCommand);

      IPlotObject newObject;
      SheetObjectCommandValue commandValue = rangeCommand.Value as SheetObjectCommandValue;

      if (commandValue == null)
      {
        IPlotObject pasteObject = rangeCommand.Value as IPlotObject;
        newObject = pasteObject.Clone() as IPlotObject;

        // If the selection spans more than one cell in both directions, the clone is stretched
        // over it, and the coordinates extend one past the selection's right and bottom. For
        // example, selection (2,3)-(5,7) gives coordinates (2,3,6,8). A single row, a single
        // column or a single cell only moves the clone to the top-left.
        if (range.Width > 1 && range.Height > 1)
        {
          newObject.CellCoordinates = new GraphicalObjectCellRange(range.Left, range.Top, range.Right + 1, range.Bottom + 1);
        }
        else
        {
          newObject.MoveTo(range.Left, range.Top);
        }

        // A pasted plot is inserted with MakeCopyOperation; the table paste uses PasteOperation.
        this.InsertSheetObject(newObject, InsertObjectOperationType.MakeCopyOperation);
      }
      else
      {
        // Replay: the wrapper is a SheetObjectCommandValue, as in InsertPlot, and it reinserts the
        // same instance created on the first paste.
        newObject = commandValue.SheetObject as IPlotObject;
        this.AdjustSheetObjectWithOverlyingReportTableRows(newObject, rangeCommand.NumberOfOverlyingReportTableRows, false);
        this.InsertGraphicalObject(newObject, InsertObjectOperationType.RedoUndoOperation);
      }

      newObject.Render();
      newObject.Select(SelectionType.Exclusive);
      this.HighlightLinkingObjects();

      this.NotifyStatusChanged("CellObjectSelectionChanged");

      if (commandValue == null)
      {
        commandValue = new SheetObjectCommandValue(newObject);
        rangeCommand.Value = commandValue;
        rangeCommand.InverseValue = commandValue;
      }

      this.IsModified = true;
      this.AddCommandToUndoStack(command);
    }

    #endregion

    #region InsertResultChart

    /// <summary>
    /// Insert a result chart object into the sheet.
    /// </summary>
    private void InsertResultChart(IChangeCommand command)
    {
      CellRangeChangeCommand<Object> rangeCommand = command as CellRangeChangeCommand<Object>;

      if (rangeCommand.Range != null)
      {
        Renderer.CellRenderer.Selection = this.GetCurrentSelectionFromCommand(rangeCommand);
      }

      SheetObjectCommandValue sheetObjectValue = rangeCommand.Value as SheetObjectCommandValue;
      IResultChartObject newObject;

      if (sheetObjectValue == null)
      {
        // The payload is read with "as", so a payload that is not a ResultChartingTemplate passes
        // null to AddResultChartObject.
        ResultChartingTemplate template = rangeCommand.Value as ResultChartingTemplate;
        newObject = this.AddResultChartObject(template);
      }
      else
      {
        newObject = sheetObjectValue.SheetObject as IResultChartObject;
        this.AdjustSheetObjectWithOverlyingReportTableRows(newObject, rangeCommand.NumberOfOverlyingReportTableRows, false);
        this.InsertGraphicalObject(newObject, InsertObjectOperationType.RedoUndoOperation);
      }

      newObject.Render();
      newObject.Select(SelectionType.Exclusive);

      this.HighlightLinkingObjects();

      this.NotifyStatusChanged("GraphicalObjectSelectionChanged");

      if (sheetObjectValue == null)
      {
        sheetObjectValue = new SheetObjectCommandValue(newObject);
        rangeCommand.Value = sheetObjectValue;
        rangeCommand.InverseValue = sheetObjectValue;
      }

      this.IsModified = true;
      this.AddCommandToUndoStack(command);
    }

    #endregion

    #region InsertChart

    /// <summary>
    /// Insert a chart object into the sheet.
    /// </summary>
    private void InsertChart(IChangeCommand command)
    {
      CellRangeChangeCommand<Object> rangeCommand = command as CellRangeChangeCommand<Object>;

      if (rangeCommand.Range != null)
      {
        Renderer.CellRenderer.Selection = this.GetCurrentSelectionFromCommand(rangeCommand);
      }

      SheetObjectCommandValue sheetObjectValue = rangeCommand.Value as SheetObjectCommandValue;
      IChartObject newObject;

      if (sheetObjectValue == null)
      {
        // First run: the payload is expected to be a ChartType3DModePair; with the "as" cast any
        // other value is passed on as null.
        newObject = this.AddChartObject(rangeCommand.Value as ChartType3DModePair);
      }
      else
      {
        // Replay follows the same adjust-then-insert order as the other graphical objects.
        newObject = sheetObjectValue.SheetObject as IChartObject;
        this.AdjustSheetObjectWithOverlyingReportTableRows(newObject, rangeCommand.NumberOfOverlyingReportTableRows, false);
        this.InsertGraphicalObject(newObject, InsertObjectOperationType.RedoUndoOperation);
      }

      newObject.Render();
      newObject.Select(SelectionType.Exclusive);

      this.HighlightLinkingObjects();

      this.NotifyStatusChanged("GraphicalObjectSelectionChanged");

      if (sheetObjectValue == null)
      {
        sheetObjectValue = new SheetObjectCommandValue(newObject);
        rangeCommand.Value = sheetObjectValue;
        rangeCommand.InverseValue = sheetObjectValue;
      }

      this.IsModified = true;
      this.AddCommandToUndoStack(command);
    }

    #endregion

    #region RemoveShape

    /// <summary>
    /// Removes a shape object from the sheet.
    /// </summary>
    private void RemoveShape(IChangeCommand command)
    {
      CellRangeChangeCommand<Object> rangeCommand = command as CellRangeChangeCommand<Object>;
      SheetObjectCommandValue commandValue = rangeCommand.Value as SheetObjectCommandValue;

      // Deletes only if the id is still present. Unlike RemovePlot, no highlight refresh follows.
      if (this.SheetObjectCollection.Contains(commandValue.ObjectId))
      {
        this.DeleteObject(this.SheetObjectCollection[commandValue.ObjectId]);
      }

      this.IsModified = true;
      this.AddCommandToUndoStack(command);
    }

    #endregion

    #region InsertShape

    /// <summary>
    /// Insert a shape object into the sheet.
    /// </summary>
    private void InsertShape(IChangeCommand command)
    {
      CellRangeChangeCommand<Object> rangeCommand = command as CellRangeChangeCommand<Object>;
      Renderer.CellRenderer.Selection = this.GetCurrentSelectionFromCommand(rangeCommand);

      SheetObjectCommandValue sheetObjectValue = rangeCommand.Value as SheetObjectCommandValue;
      IShapeObject newObject;

      if (sheetObjectValue == null)
      {
        // The payload is unboxed to ShapeType, so a payload of any other type throws
        // InvalidCastException.
        newObject = this.AddShapeObject((ShapeType)rangeCommand.Value);
      }
      else
      {
        newObject = sheetObjectValue.SheetObject as IShapeObject;
        this.AdjustSheetObjectWithOverlyingReportTableRows(newObject, rangeCommand.NumberOfOverlyingReportTableRows, false);
        this.InsertGraphicalObject(newObject, InsertObjectOperationType.RedoUndoOperation);
      }

      newObject.Render();
      newObject.Select(SelectionType.Exclusive);
      this.HighlightLinkingObjects();

      this.NotifyStatusChanged("GraphicalObjectSelectionChanged");

      if (sheetObjectValue == null)
      {
        sheetObjectValue = new SheetObjectCommandValue(newObject);
        rangeCommand.Value = sheetObjectValue;
        rangeCommand.InverseValue = sheetObjectValue;
      }

      this.IsModified = true;
      this.AddCommandToUndoStack(command);
    }

    #endregion

    #region InsertImage

    /// <summary>
    /// Insert a image object into the sheet.
    /// </summary>
    private void InsertImage(IChangeCommand command)
    {
      CellRangeChangeCommand<Object> rangeCommand = command as CellRangeChangeCommand<Object>;
      Renderer.CellRenderer.Selection = this.GetCurrentSelectionFromCommand(rangeCommand);

      SheetObjectCommandValue sheetObjectValue = rangeCommand.Value as SheetObjectCommandValue;
      IImageObject newObject;

      if (sheetObjectValue == null)
      {
        // The payload is cast to Image and passed to AddImageObject on the first run.
        newObject = this.AddImageObject((Image)rangeCommand.Value);
      }
      else
      {
        newObject = sheetObjectValue.SheetObject as IImageObject;
        AdjustSheetObjectWithOverlyingReportTableRows(newObject, rangeCommand.NumberOfOverlyingReportTableRows, false);
        this.InsertGraphicalObject(newObject, InsertObjectOperationType.RedoUndoOperation);
      }

      newObject.Render();
      newObject.Select(SelectionType.Exclusive);
      this.HighlightLinkingObjects();

      this.NotifyStatusChanged("GraphicalObjectSelectionChanged");

      if (sheetObjectValue == null)
      {
        sheetObjectValue = new SheetObjectCommandValue(newObject);
        rangeCommand.Value = sheetObjectValue;
        rangeCommand.InverseValue = sheetObjectValue;
      }

      this.IsModified = true;
      this.AddCommandToUndoStack(command);
    }

    /// <summary>
    /// Removes an image object from the sheet.
    /// </summary>
    private void RemoveImage(IChangeCommand command)
    {
      CellRangeChangeCommand<Object> rangeCommand = command as CellRangeChangeCommand<Object>;
      SheetObjectCommandValue commandValue = rangeCommand.Value as SheetObjectCommandValue;

      // Same rule as RemoveShape: deletion by id only when present, with no highlight refresh.
      if (this.SheetObjectCollection.Contains(commandValue.ObjectId))
      {
        this.DeleteObject(this.SheetObjectCollection[commandValue.ObjectId]);
      }

      this.IsModified = true;
      this.AddCommandToUndoStack(command);
    }

    #endregion

    #region ChangeCellFormat

    /// <summary>
    /// Changes the formatting of a cell range.
    /// </summary>
    /// <param name="command"></param>
    private void ChangeCellFormat(IChangeCommand command)
    {
      // This command carries CellRangeContent rather than Object. The stored contents are written
      // over the command's range, and no sheet objects are touched.
      CellRangeChangeCommand<CellRangeContent> rangeCommand = command as CellRangeChangeCommand<CellRangeContent>;
      Renderer.CellRenderer.RestoreCellContents(rangeCommand.Value, this.GetCurrentSelectionFromCommand(rangeCommand));
      this.IsModified = true;
      this.AddCommandToUndoStack(command);
    }

    #endregion

    #endregion

    #region IFormulaSupportObject implementation

    /// <summary>
    /// The add and remove accessors are empty, so handlers attached through the interface are
    /// dropped and are never called; this holds for all three events.
    /// </summary>
    event EventHandler IFormulaSupportObject.SelectionChanged
    {
      add { }
      remove { }
    }

    event EventHandler<FormulasChangedEventArgs> IFormulaSupportObject.FormulasChanged
    {
      add { }
      remove { }
    }

    event EventHandler<FormulasDeletedEventArgs> IFormulaSupportObject.FormulasDeleted
    {
      add { }
      remove { }
    }

    /// <summary>
    /// Returns a collection of all known formulas.
    /// </summary>
    public IEnumerable<IFormulaInfo> GetFormulas()
    {
      // The public overload returns every formula; the private overload also serves incorrect-only
      // requests through its flag.
      return this.GetFormulas(false);
    }

    /// <summary>
    /// Object formulas are collected first and renderer cell formulas after them; then the list is
    /// reordered so that report-cell formulas come first, sorted by top row.
    /// </summary>
    private IEnumerable<IFormulaInfo> GetFormulas(Boolean onlyIncorrectFormulas)
    {
      var result = new List<IFormulaInfo>();

      foreach (var sheetObject in this.SheetObjectCollection)
      {
        // Sheet objects that do not implement IFormulaCheckObject add no formulas.
        var formulaObject = sheetObject as IFormulaCheckObject;

        if (formulaObject != null)
        {
          IEnumerable<IFormulaInfo> formulas;

          if (onlyIncorrectFormulas)
          {
            formulas = formulaObject.GetIncorrectFormulas();
          }
          else
          {
            formulas = formulaObject.GetFormulas();
          }

          // Each object's formulas are passed to WrappLocation together with that object's Id, so
          // the results can be traced to the owning object.
          result.AddRange(this.WrappLocation(sheetObject.Id, formulas));
        }
      }

      // The same flag chooses between the renderer's incorrect formulas and all of its formulas,
      // so both sources stay consistent.
      if (onlyIncorrectFormulas)
      {
        result.AddRange(this.Renderer.GetIncorrectFormulas());
      }
      else
      {
        result.AddRange(this.Renderer.GetFormulas());
      }

      // Both queries are deferred, but result is not changed after this point, so they see the
      // complete list when resultCollection is built.
      IEnumerable<IFormulaInfo> cellFormulas = result.Where(f => f.Location is FormulaLocationReportCell);
      IEnumerable<IFormulaInfo> otherFormulas = result.Where(f => !(f.Location is FormulaLocationReportCell));

      // OrderBy is stable, so formulas that share a top row keep their collection order. For
      // example, tops 8, 3, 3 become 3, 3, 8, with the two 3s in their original order.
      cellFormulas = cellFormulas.OrderBy(f => (f.Location as FormulaLocationReportCell).Range.Top);

      // First report cells than shapes (order as in table design view)
      var resultCollection = new List<IFormulaInfo>(cellFormulas);

      // Formulas whose location is not a report cell are appended unsorted, in the order they were
      // collected.
      resultCollection.AddRange(otherFormulas);

      return resultCollection;
    }

    /// <summary>
    /// Returns a collection of all formulas that are affected by the selection.
    /// </summary>
    public IEnumerable<IFormulaInfo> GetSelectedFormulas()
    {
      // Unlike GetFormulas, the result is not reordered: formulas of the selected objects come
      // first, then those of the selected cells.
      var result = new List<IFormulaInfo>();

      var selectedShapes = this.SelectedSheetObjects;

      foreach (var sheetObject in selectedShapes)
      {
        var formulaObject = sheetObject as IFormulaCheckObject;

        if (formulaObject != null)
        {
          result.AddRange(this.WrappLocation(sheetObject.Id, formulaObject.GetSelectedFormulas()));
        }
      }

      CellRange cellSelection = this.Renderer.CellRenderer.Selection;

      // The cell selection is clipped to the used area. For example, rows 5 to 1000 with LastRow
      // 40 become rows 5 to 40, so formulas are only looked up where content exists.
      int right = Math.Min(this.Renderer.LastColumn, cellSelection.Right);
      int bottom = Math.Min(this.Renderer.LastRow, cellSelection.Bottom);

      // If the selection starts past the used area, no cell formulas are added. For example, Top
      // 50 with LastRow 40 gives bottom 40, which is less than 50.
      if (cellSelection.Left <= right && cellSelection.Top <= bottom)
      {
        cellSelection = new CellRange(cellSelection.Left, cellSelection.Top, right, bottom);

        result.AddRange(this.Renderer.GetFormulas(cellSelection));
      }

      // Returns an empty list when nothing is selected, or when the selection lies entirely
      // outside the used cells and no selected object has formulas.
      return result;
    }
    #endregion
  }
}
