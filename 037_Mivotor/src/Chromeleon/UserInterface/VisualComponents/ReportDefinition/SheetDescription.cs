using Mivotor.Chromeleon.UserInterface.VisualComponents.SheetCharting.View;
using Mivotor.Chromeleon.UserInterface.VisualComponents.SheetCharting.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.SheetCharting.Model;
using System;
using Mivotor.Common.Serialization.Cm6Legacy;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Collections;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using System.Drawing;
using Mivotor.Common.LogicUtil;
using Mivotor.Chromeleon.CommonControls.FormulaManager;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition
{
    /// <summary>
    /// The description of a spreadsheet in a <see cref="ReportDefinition"/>.
    /// </summary>
    internal partial class SheetDescription : ISheetDescription, IChangeCommandTarget, ICM6Deserializable, ICloneable, ICmSerializable, IDisposable, IEnvironmentObject, ICmFormattedSerializable, IFormulaCheckObject, IFormulaSupportObject, Mivotor.Common.Controls.SpreadsheetControl.IRequiresSpreadsheetSerializationPreparation
    {
        private const int DefaultGraphicalObjectWidth = 4;
        private const int DefaultGraphicalObjectHeight = 14;

        /// <summary>
        /// The parameter which passes the condition which decides if graphical renderer data should be serialized or not.
        /// For example, when copying sheets to clipboard we can skip serializing renderer.
        /// </summary>
        internal const string SerializationCondition_IncludeGraphicalRendererData = "IncludeGraphicalRendererData";
        /// <summary>
        /// Deserialization condition that, when set, asks for new ids for sheet objects, e.g. so
        /// that pasted sheets do not collide with existing objects.
        /// </summary>
        private const string DeserializationCondition_GenerateNewSheetObjectIds = "GenerateNewSheetObjectIds";

        [CmDataMember(MemberName = "Id")]
        private string m_Id;
        private string m_SheetName = string.Empty;
        private ISheet m_SheetRenderer;
        private bool m_Disposed = false;

        /// <summary>
        ///  This flag is enabled after first serialization. If it is disabled, it means that a command has
        ///  been added on undo stack, which results in removing unnecessary undo/redo levels.
        /// </summary>
        private bool m_AddCommandToUndoStackByEventHandlers = true;

        private readonly SheetObjectCollection m_SheetObjectCollection;
        //This flag is introduced for Chromeleon to figure out if this sheet should be re-serialized
        private bool m_IsModified;
        //This flag would indicate whether the spreadsheet should be visible or not.
        //This also impacts whether the sheet is null or not
        private bool m_Visible;
        //This member variable is used to manage modifying document type in Report Definition
        //If sheet description is constructed from CM6 sheet, this flag would be set false
        //In such a case handling added commands should be left to the CmSpecificEventHandler of the Report Definition
        //In case of sheets created in scope of CE, when the underlying spreadsheet control is unavailable, this flag
        //would also be set to false
        private bool m_HandleRangeMovedEvent = true;
        private ReportDefinition m_Parent;
        private AutoRepeatAreaDescription m_AutoRepeatAreaDescription;

        private IGraphicalObject m_FirstSelectedObject;

        /// <summary>
        /// Event for notification of events within this sheet. The registered delegates
        /// should return immediately, starting a sequence of actions if required.
        /// </summary>
        private event EventHandler<StatusChangedEventArgs> m_StatusChanged;

        /// <summary>
        /// Constructs a new, empty <see cref="SheetDescription" />.
        /// </summary>
        public SheetDescription(ISheet sheetRenderer)
            : this()
        {
            Renderer = sheetRenderer;
        }

        /// <summary>
        /// Constructs a new, empty <see cref="SheetDescription" />.
        /// </summary>
        public SheetDescription()
            : base()
        {
            // The object collection and auto-repeat area are created here, so both are always
            // present after construction, also when no renderer is supplied.
            m_SheetObjectCollection = new SheetObjectCollection(this);
            m_AutoRepeatAreaDescription = new AutoRepeatAreaDescription(this);
            m_AutoRepeatAreaDescription.StatusChanged += OnAutoRepeatAreaDescriptionStatusChanged;
            // Every new sheet gets a unique id; deserialization may overwrite it through the "Id"
            // data member.
            m_Id = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Destructor for the sheet description.
        /// </summary>
        ~SheetDescription()
        {
            // The finalizer calls CleanUp too, so CleanUp must tolerate being run without an
            // earlier Dispose call.
            CleanUp();
        }

        private void MoveCellObject(SheetChangedType changedType, ICellObject cellObject, CellRange range)
        {
            // The flags are tested independently, so a change type combining several flags applies
            // each matching shift in turn.
            if ((changedType & SheetChangedType.RowsInserted) == SheetChangedType.RowsInserted)
            {
                // After inserted rows, the affected band spans all columns from the first inserted
                // row down to the last row, so every object at or below the insertion is shifted
                // down by the number of inserted rows.
                CellRange lineRange = new CellRange(Renderer.CellRenderer.MinimumColumn, range.Top, Renderer.CellRenderer.MaximumColumn, Renderer.CellRenderer.MaximumRow);
                if (cellObject.IsIncludedByRange(lineRange))
                {
                    cellObject.Move(0, range.Height);
                }
            }

            if ((changedType & SheetChangedType.RowsRemoved) == SheetChangedType.RowsRemoved)
            {
                // After removed rows, the same full-width band from the first removed row
                // downwards is used and objects in it are shifted up by the removed height, e.g.
                // three removed rows move an object from row 10 to row 7.
                CellRange lineRange = new CellRange(Renderer.CellRenderer.MinimumColumn, range.Top, Renderer.CellRenderer.MaximumColumn, Renderer.CellRenderer.MaximumRow);
                if (cellObject.IsIncludedByRange(lineRange))
                {
                    cellObject.Move(0, -range.Height);
                }
            }

            if ((changedType & SheetChangedType.ColumnsInserted) == SheetChangedType.ColumnsInserted)
            {
                // For columns the band is limited to the changed rows (range.Top to range.Bottom)
                // and reaches from the first changed column to the last column, so only objects to
                // the right within those rows are shifted.
                CellRange lineRange = new CellRange(range.Left, range.Top, Renderer.CellRenderer.MaximumColumn, range.Bottom);
                if (cellObject.IsIncludedByRange(lineRange))
                {
                    cellObject.Move(range.Width, 0);
                }
            }

            if ((changedType & SheetChangedType.ColumnsRemoved) == SheetChangedType.ColumnsRemoved)
            {
                CellRange lineRange = new CellRange(range.Left, range.Top, Renderer.CellRenderer.MaximumColumn, range.Bottom);
                if (cellObject.IsIncludedByRange(lineRange))
                {
                    cellObject.Move(-range.Width, 0);
                }
            }
        }

        private IEnumerable<ICellObject> GetCellObjectsSortedByPosition(SheetChangedType changedType)
        {
            IList<ICellObject> cellObjects = new List<ICellObject>();
            foreach (ISheetObject sheetObject in SheetObjectCollection)
            {
                ICellObject cellObject = sheetObject as ICellObject;
                if (cellObject != null)
                {
                    for (int i = 0; i < cellObjects.Count; i++)
                    {
                        ICellObject cellObjectT = cellObjects[i];
                        // The comparison uses ==, so a combined flag value (several change types
                        // at once) matches no branch and every object is simply appended in
                        // collection order.
                        if (changedType == SheetChangedType.RowsRemoved) //from top to bottom
                        {
                            // Sorting for removed rows goes top to bottom: equal tops go before
                            // the existing entry, so the first-seen object of a tie ends up later
                            // in the list.
                            if (cellObject.Range.Top > cellObjectT.Range.Top) continue;

                            cellObjects.Insert(i, cellObject);
                            break;
                        }
                        else if (changedType == SheetChangedType.RowsInserted) //from bottom to top
                        {
                            // Sorting for inserted rows goes bottom to top, so lower objects move
                            // first; with <= an object whose top equals an existing entry's top is
                            // placed after it.
                            if (cellObject.Range.Top <= cellObjectT.Range.Top) continue;

                            cellObjects.Insert(i, cellObject);
                            break;
                        }
                        else if (changedType == SheetChangedType.ColumnsRemoved) //from left to right
                        {
                            if (cellObject.Range.Left > cellObjectT.Range.Left) continue;

                            cellObjects.Insert(i, cellObject);
                            break;
                        }
                        else if (changedType == SheetChangedType.ColumnsInserted && cellObject.Range.Left > cellObjectT.Range.Left) //from right to left
                        {
                            cellObjects.Insert(i, cellObject);
                            break;
                        }

                    }

                    // An object that was not inserted ahead of any existing entry is appended at
                    // the end; this also covers the first object, when the list is still empty.
                    if (!cellObjects.Contains(cellObject))
                    {
                        cellObjects.Add(cellObject);
                    }
                }
            }
            return cellObjects;
        }

        private void MoveCellObjects(IReportTableObject reportTableObject, SheetChangedEventArgs e)
        {
            IEnumerable<ICellObject> cellObjects = GetCellObjectsSortedByPosition(e.ChangedType);
            foreach (ICellObject cellObject in cellObjects)
            {
                // The report table that raised the rows/columns change is skipped, because its own
                // renderer has already resized it.
                if (cellObject != reportTableObject)
                {
                    // A multi-area change is applied area by area; without sub-ranges the whole
                    // range is used as a single area.
                    if (e.Range.NumberOfSubRanges > 0)
                    {
                        foreach (CellRange subRange in e.Range.SubRanges)
                        {
                            MoveCellObject(e.ChangedType, cellObject, subRange);
                        }
                    }
                    else
                    {
                        MoveCellObject(e.ChangedType, cellObject, e.Range);
                    }
                }
            }

            foreach (ISheetObject sheetObject in SheetObjectCollection)
            {
                IGraphicalObject graphicalObject = sheetObject as IGraphicalObject;
                if (graphicalObject != null)
                {
                    foreach (CellRange cellRange in e.Range.ConvertToList())
                    {
                        CellRange cellRangeGraphObj = graphicalObject.CellCoordinates.ConvertToCellRange();
                        // Any graphical object anchored in a changed row band across all columns
                        // is re-rendered once; the break stops after the first matching area so it
                        // is not rendered repeatedly.
                        if (cellRangeGraphObj.Intersect(new CellRange(0, cellRange.Top, Renderer.CellRenderer.MaximumColumn, cellRange.Bottom)) != null)
                        {
                            // Render the object, so that it is either redrawn at its new anchor point,
                            // or invalidated (it will be redrawn after unprotecting the sheet)
                            graphicalObject.Render(false);
                            break;
                        }
                    }
                }
            }
        }

        internal void NotifyStatusChanged(string statusId)
        {
            // Link settings changes refresh the highlighting of linking objects before listeners
            // are told.
            if (statusId == "LinkSettingsChanged")
            {
                HighlightLinkingObjects();
            }
            else if (statusId == "Data_ChartVariableChanged" ||
                    statusId == "Data_ChartVariableCollectionChanged")
            {
                // Chart variable changes can add or remove references to other sheets, so the
                // cached external reference flag is recalculated before listeners are notified.
                HasExternalReferences = CheckIfSheetHasExternalReferences();
            }

            // The event is read once and checked for null, so raising it with no listeners does
            // nothing.
            if (m_StatusChanged != null)
            {
                m_StatusChanged(this, new StatusChangedEventArgs(statusId));
            }
        }

        /// <summary>
        /// Inserts a sheet object according to the given operation type.
        /// </summary>
        internal void InsertSheetObject(ISheetObject sheetObject, InsertObjectOperationType operationType)
        {
            // An object may implement both interfaces; in that case it is inserted as graphical
            // object and as cell object.
            IGraphicalObject graphicalObject = sheetObject as IGraphicalObject;
            if (graphicalObject != null)
            {
                InsertGraphicalObject(graphicalObject, operationType);
            }

            ICellObject cellObject = sheetObject as ICellObject;
            if (cellObject != null)
            {
                InsertCellObject(cellObject, operationType);
            }
        }

        private void InsertGraphicalObject(IGraphicalObject graphicalObject, InsertObjectOperationType operationType)
        {
            string graphicalObjectName = null;

            // For copy, undo/redo and paste between instances the renderer must create a new shape
            // or picture at the stored cell coordinates, and its returned name becomes the object
            // name.
            if (operationType == InsertObjectOperationType.MakeCopyOperation || operationType == InsertObjectOperationType.RedoUndoOperation || operationType == InsertObjectOperationType.PasteOperationBetweenInstances)
            {
                IShapeObject shapeObject = graphicalObject as IShapeObject;
                if (shapeObject != null)
                {
                    graphicalObjectName = Renderer.GraphicalObjectRenderer.AddShape(shapeObject.ShapeType, shapeObject.CellCoordinates);
                }
                else
                {
                    graphicalObjectName = Renderer.GraphicalObjectRenderer.CreatePicture(graphicalObject.CellCoordinates);
                }
            }
            else if (operationType == InsertObjectOperationType.PasteOperation)
            {
                //register that this object is in paste operation, so that the id can be replaced when serializing
                graphicalObjectName = m_SheetRenderer.GraphicalObjectRenderer.RegisterObjectAfterPasteOperation(graphicalObject.Id);
            }

            // Except for undo/redo, the object gets the renderer's name as its id and fresh
            // undo/redo ids, so a copy never shares ids with its source. Undo/redo keeps the old
            // ids so stored commands still find the object.
            if (operationType != InsertObjectOperationType.RedoUndoOperation)
            {
                GraphicalObject graphicalObjectDeriv = graphicalObject as GraphicalObject;
                graphicalObjectDeriv.Id = graphicalObjectName;
                graphicalObjectDeriv.UndoRedoId = Guid.NewGuid();
                graphicalObjectDeriv.FirstSubElementUndoRedoId = Guid.NewGuid();
            }

            // Fill and outline are saved before the renderer is assigned and written back
            // afterwards, so the formatting is pushed to the newly assigned renderer.
            FillFormat fill = graphicalObject.Fill;
            LineFormat outline = graphicalObject.Outline;
            (graphicalObject as IEnvironmentSettingObject).SetEnvironment(Environment);
            m_SheetObjectCollection.Add(graphicalObject);
            // The renderer must be assigned before the name is set for undo/redo, because
            // SetObjectName is called on this renderer.
            graphicalObject.Renderer = m_SheetRenderer.GraphicalObjectRenderer; //assign the graphical object before setting the id.

            if (operationType == InsertObjectOperationType.RedoUndoOperation)
            {
                // On undo/redo the renderer-created object is renamed to the preserved id so the
                // restored object keeps its old identity.
                graphicalObject.Renderer.SetObjectName(graphicalObjectName, graphicalObject.Id);
            }

            graphicalObject.Fill = fill;
            graphicalObject.Outline = outline;
            IChartObject chartObject = graphicalObject as IChartObject;
            if (chartObject != null)
            {
                // Charts read their data from cells, so they need the cell renderer of this sheet.
                chartObject.AssignCellRenderer(m_SheetRenderer.CellRenderer);
            }

            // Formula problems are reported only when the parent report definition asks for it;
            // without a parent nothing is reported.
            if (m_Parent != null && m_Parent.RequiresFormulasChangedNotification)
            {
                IFormulaCheckObject formulaCheckObject = graphicalObject as IFormulaCheckObject;
                if (formulaCheckObject != null)
                {
                    NotifyFormulasChanged(graphicalObject, formulaCheckObject.GetIncorrectFormulas());
                }
            }
        }

        private void InsertCellObject(ICellObject cellObject, InsertObjectOperationType operationType)
        {
            CellObject cellObjectDeriv = cellObject as CellObject;
            if (operationType != InsertObjectOperationType.RedoUndoOperation)
            {
                // New cell objects get an id with a "CellObject" prefix followed by a new GUID;
                // undo/redo keeps the existing ids.
                cellObjectDeriv.Id = "CellObject" + Guid.NewGuid().ToString();
                cellObjectDeriv.UndoRedoId = Guid.NewGuid();
                cellObjectDeriv.FirstSubElementUndoRedoId = Guid.NewGuid();
            }

            cellObjectDeriv.SetEnvironment(Environment);
            m_SheetObjectCollection.Add(cellObject);
            // The range renderer is created from the current range, so the object is added to the
            // collection before its renderer exists.
            cellObject.Renderer = m_SheetRenderer.CreateRangeRenderer(cellObject.Range);
            if (cellObject is IReportTableObject)
            {
                // Only report tables listen for row/column changes, since they can grow or shrink
                // and push other objects aside.
                cellObject.Renderer.RowsColumnsChanged += OnRowsColumnsChanged;
            }

            if (m_Parent != null && m_Parent.RequiresFormulasChangedNotification)
            {
                IFormulaCheckObject formulaCheckObject = cellObject as IFormulaCheckObject;
                if (formulaCheckObject != null)
                {
                    NotifyFormulasChanged(cellObject, formulaCheckObject.GetIncorrectFormulas());
                }
            }
        }

        private IShapeObject AddShapeObject(ShapeType shapeType, string id)
        {
            IGraphicalObjectRenderer graphicalObjectRenderer = null;
            // The renderer may be absent (for example while loading or when the spreadsheet
            // control is unavailable); the object is then added without a renderer.
            if (Renderer != null)
            {
                graphicalObjectRenderer = Renderer.GraphicalObjectRenderer;
            }

            IShapeObject shapeObject = new ShapeObject(id, shapeType, Environment);
            m_SheetObjectCollection.Add(shapeObject);
            shapeObject.Renderer = graphicalObjectRenderer;
            if (m_Parent != null && m_Parent.RequiresFormulasChangedNotification)
            {
                IFormulaCheckObject formulaCheckObject = shapeObject as IFormulaCheckObject;
                if (formulaCheckObject != null)
                {
                    NotifyFormulasChanged(shapeObject, formulaCheckObject.GetIncorrectFormulas());
                }
            }

            return shapeObject;
        }

        private IImageObject AddImageObject(Image image, string id)
        {
            IGraphicalObjectRenderer graphicalObjectRenderer = null;
            if (Renderer != null)
            {
                graphicalObjectRenderer = Renderer.GraphicalObjectRenderer;
            }

            IImageObject imageObject = new ImageObject(id, image, Environment);
            m_SheetObjectCollection.Add(imageObject);
            imageObject.Renderer = graphicalObjectRenderer;

            if (m_Parent != null && m_Parent.RequiresFormulasChangedNotification)
            {
                IFormulaCheckObject formulaCheckObject = imageObject as IFormulaCheckObject;
                if (formulaCheckObject != null)
                {
                    NotifyFormulasChanged(imageObject, formulaCheckObject.GetIncorrectFormulas());
                }
            }

            return imageObject;
        }

        private IPlotObject AddPlotObject(string plotType, string id)
        {
            IGraphicalObjectRenderer graphicalObjectRenderer = null;
            if (Renderer != null)
            {
                graphicalObjectRenderer = Renderer.GraphicalObjectRenderer;
            }

            IPlotObject plotObject = new PlotObject(id, plotType, Environment);
            m_SheetObjectCollection.Add(plotObject);
            plotObject.Renderer = graphicalObjectRenderer;

            if (m_Parent != null && m_Parent.RequiresFormulasChangedNotification)
            {
                IFormulaCheckObject formulaCheckObject = plotObject as IFormulaCheckObject;
                if (formulaCheckObject != null)
                {
                    NotifyFormulasChanged(plotObject, formulaCheckObject.GetIncorrectFormulas());
                }
            }
            return plotObject;
        }

        #region member variables - startEdit

        private string m_BackupEditString;
        private GraphicalObjectCellRange m_BackupGraphicalObjectCellRange;

        #endregion

        /// <summary>
        /// This flag is used to prevent cancel editing if sheet is changed (cell edited) due to event handling
        /// in the case when application handles SheetSelectionChanged event, and selects another cell in the event
        /// handling code (it may lead to undesired behavior: the modification is canceled).
        /// </summary>
        private bool m_HandlingEndEditEvent;

        #region member variables - real-time protection

        /// <summary>
        /// Indicates if the current selection is inside a protected range
        /// </summary>
        private bool m_IsCurrentSelectionProtected;

        /// <summary>
        /// Indicates if the current selection has been already verified if it is protected or not
        /// </summary>
        private bool m_CheckedCurrentSelectionProtected;

        #endregion

        /// <summary>
        /// This class stores the reference for the print area for the CM6 version.
        /// </summary>
        private CellRange m_CM6PrintArea;

        /// <summary>
        /// Cached instance of Print Title
        /// </summary>
        private CellRange m_CM6PrintTitles;

        private ChartRangeSelector m_ChartRangeSelector;
        private bool? m_HasExternalReferences = null;
        private IList<ISheetDescription> m_ReferencedSheets = null;
        private string m_ExternalLinkSourceNotificationMessage;
        private string m_ExternalLinkTargetsNotificationMessage;

        #region Known types

        private static List<Type> s_KnownTypeList = null;
        #endregion

    }
}
