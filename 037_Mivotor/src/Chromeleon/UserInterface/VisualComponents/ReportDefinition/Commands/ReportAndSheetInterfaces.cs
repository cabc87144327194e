using Mivotor.Chromeleon.UserInterface.VisualComponents.SheetCharting.View;
using Mivotor.Chromeleon.UserInterface.VisualComponents.SheetCharting.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.SheetCharting.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;

using Mivotor.Common.Serialization.Cm6Legacy;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Controls;

using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Commands;
using Mivotor.Chromeleon.UserInterface.CommonControls.ChartingBase.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands
{
    // If you decide to assign identical ids for sheet and sheet object commands, please adapt at least:
    // - LC Instrument Track Commands.cs files
    // - AD Instrument Track Commands.cs files
    // - ECD Instrument Track Commands.cs files

    #region Command class for report definition
    public static class ReportDefinitionCommands
    {
        #region Command Prefixes
        /// <summary>
        /// Every id below is this prefix plus a suffix, for example "ReportDefinition" +
        /// "InsertSheet" gives "ReportDefinitionInsertSheet". Changing the prefix changes every id
        /// built from it.
        /// </summary>
        internal const string CommandPrefix = "ReportDefinition";
        #endregion

        #region Command Ids
        public const string CommandId_InsertSheet = CommandPrefix + "InsertSheet";
        public const string CommandId_RemoveSheet = CommandPrefix + "RemoveSheet";
        public const string CommandId_MoveSheet = CommandPrefix + "MoveSheet";
        public const string CommandId_ChangeCurrentSheet = CommandPrefix + "ChangeCurrentSheet";
        public const string CommandId_UpdateExternalReferences = CommandPrefix + "UpdateExternalReferences";
        public const string CommandId_ChangeAutoUpdateExternalReferences = CommandPrefix + "ChangeAutoUpdateExternalReferences";
        public const string CommandId_ShowFormulas = CommandPrefix + "ShowFormulas";
        /// <summary>
        /// Unlike its siblings this id carries no "ReportDefinition" prefix, so its value is just
        /// "ChangeLinkedSourceIdOfSheetObject". Anything matching on the prefixed form will not see
        /// it.
        /// </summary>
        public const string CommandId_ChangeLinkedSourceIdOfSheetObject = "ChangeLinkedSourceIdOfSheetObject";
        #endregion

        #region Query Ids
        public const string QueryId_CurrentSheet = CommandPrefix + "CurrentSheet";
        public const string QueryId_CurrentReportContext = CommandPrefix + "CurrentReportContext";
        /// <summary>
        /// Returns a bool.
        /// </summary>
        public const string QueryId_HasAllowFormulaCustomizationPrivilege = CommandPrefix + "AllowFormulaCustomization";
        public const string QueryId_HasModifyReportTemplatePrivilege = CommandPrefix + "ModifyReportTemplatePrivilege";
        public const string QueryId_SheetCollection = CommandPrefix + "SheetCollection";
        public const string QueryId_NumberOfSelectedSheets = CommandPrefix + "NumberOfSelectedSheets";
        public const string QueryId_IsReadOnly = CommandPrefix + "IsReadOnly";
        public const string QueryId_NeedUpdateExternalReferences = CommandPrefix + "NeedUpdateExternalReferences";
        /// <summary>
        /// Query and event ids built from the same concept are given distinct suffixes ("Current…",
        /// "…Changed") so that they never collide with the command id
        /// "ReportDefinitionChangeAutoUpdateExternalReferences".
        /// </summary>
        public const string QueryId_AutoUpdateExternalReferences = CommandPrefix + "CurrentAutoUpdateExternalReferences";
        /// <summary>
        /// "ReportDefinitionCurrentShowFormulas" differs from the command id
        /// "ReportDefinitionShowFormulas" only by "Current". Dropping that word would make the
        /// query and the command the same string.
        /// </summary>
        public const string QueryId_ShowFormulas = CommandPrefix + "CurrentShowFormulas";
        public const string QueryId_SelectedLinkedSheetObjectInfoCollection = CommandPrefix + "SelectedLinkedSheetObjectInfoCollection";
        #endregion

        #region Event Ids
        public const string StatusChanged_CurrentSheetChanged = CommandPrefix + "CurrentSheetChanged";
        /// <summary>
        /// The constant name says "WorkbookReinitialized" but its value is
        /// "ReportDefinitionCurrentWorkbookChanged". Listeners match on the value, so renaming the
        /// constant alone changes nothing on the wire.
        /// </summary>
        public const string StatusChanged_WorkbookReinitialized = CommandPrefix + "CurrentWorkbookChanged";
        public const string StatusChanged_ParentChanged = CommandPrefix + "ParentChanged";
        public const string StatusChanged_NeedUpdateExternalReferencesChanged = CommandPrefix + "NeedUpdateExternalReferencesChanged";
        public const string StatusChanged_AutoUpdateExternalReferences = CommandPrefix + "AutoUpdateExternalReferencesChanged";
        public const string StatusChanged_ShowFormulas = CommandPrefix + "ShowFormulasChanged";
        #endregion
    }
    #endregion

    #region Command class for sheets
    public static class SheetCommands
    {
        #region Command Prefixes
        /// <summary>
        /// This prefix gives ids such as "SheetCopy". The sheet event ids further down do not use
        /// it.
        /// </summary>
        internal const string CommandPrefix = "Sheet";
        #endregion

        #region Command Ids
        public const string CommandId_Copy = CommandPrefix + "Copy";
        public const string CommandId_Cut = CommandPrefix + "Cut";
        public const string CommandId_Paste = CommandPrefix + "Paste";
        public const string CommandId_UndoPaste = CommandPrefix + "UndoPaste";
        public const string CommandId_PaintFormat = CommandPrefix + "PaintFormat";
        public const string CommandId_UndoPaintFormat = CommandPrefix + "UndoPaintFormat";

        public const string CommandId_InsertImage = CommandPrefix + "InsertImage";
        public const string CommandId_InsertShape = CommandPrefix + "InsertShape";
        public const string CommandId_InsertPlotObject = CommandPrefix + "InsertPlotObject";
        public const string CommandId_InsertPlot = CommandPrefix + "InsertPlot";
        public const string CommandId_InsertTrendPlot = CommandPrefix + "InsertTrendPlot";
        public const string CommandId_InsertReportTable = CommandPrefix + "InsertReportTable";
        public const string CommandId_InsertReportTableObject = CommandPrefix + "InsertReportTableObject";
        public const string CommandId_InsertReportFormula = CommandPrefix + "InsertReportFormula";
        public const string CommandId_InsertChart = CommandPrefix + "InsertChart";

        public const string CommandId_InsertCells = CommandPrefix + "InsertCells";
        public const string CommandId_InsertRows = CommandPrefix + "InsertRows";
        public const string CommandId_InsertColumns = CommandPrefix + "InsertColumns";
        public const string CommandId_UndoInsertRows = CommandPrefix + "UndoInsertRows";
        public const string CommandId_UndoInsertColumns = CommandPrefix + "UndoInsertColumns";

        public const string CommandId_RemoveImage = CommandPrefix + "RemoveImage";
        public const string CommandId_RemoveShape = CommandPrefix + "RemoveShape";
        public const string CommandId_RemovePlot = CommandPrefix + "RemovePlot";
        public const string CommandId_RemoveReportTable = CommandPrefix + "RemoveReportTable";
        public const string CommandId_RemoveReportFormula = CommandPrefix + "RemoveReportFormula";
        public const string CommandId_RemoveCells = CommandPrefix + "RemoveCells";
        public const string CommandId_RemoveRows = CommandPrefix + "RemoveRows";
        public const string CommandId_UndoRemoveRows = CommandPrefix + "UndoRemoveRows";
        public const string CommandId_RemoveColumns = CommandPrefix + "RemoveColumns";
        public const string CommandId_UndoRemoveColumns = CommandPrefix + "UndoRemoveColumns";

        public const string CommandId_Sort = CommandPrefix + "Sort";
        public const string CommandId_Clear = CommandPrefix + "Clear";
        public const string CommandId_UndoClear = CommandPrefix + "UndoClear";

        public const string CommandId_RowHeight = CommandPrefix + "RowHeight";
        public const string CommandId_ColumnWidth = CommandPrefix + "ColumnWidth";
        public const string CommandId_DefaultColumnWidth = CommandPrefix + "DefaultColumnWidth";
        public const string CommandId_AutoFitRowHeight = CommandPrefix + "AutoFitRowHeight";
        public const string CommandId_AutoFitColumnWidth = CommandPrefix + "AutoFitColumnWidth";
        public const string CommandId_RenameSheet = CommandPrefix + "RenameSheet";
        public const string CommandId_Protection = CommandPrefix + "Protection";
        public const string CommandId_LockCell = CommandPrefix + "LockCell";
        public const string CommandId_LockGraphicalObject = CommandPrefix + "LockGraphicalObject";
        public const string CommandId_ShowRows = CommandPrefix + "ShowRows";
        public const string CommandId_HideRows = CommandPrefix + "HideRows";
        public const string CommandId_ShowColumns = CommandPrefix + "ShowColumns";
        public const string CommandId_HideColumns = CommandPrefix + "HideColumns";
        /// <summary>
        /// Test if object can be inserted before inserting it.
        /// </summary>
        public const string CommandId_TryInsert = CommandPrefix + "TryInsert";

        #region Cell related
        public const string CommandId_ChangeCellValue = CommandPrefix + "ChangeCellValue";
        #endregion

        #region Selection related
        public const string CommandId_SetSelection = CommandPrefix + "SetSelection";
        public const string CommandId_SelectGraphicalObject = CommandPrefix + "SelectGraphicalObject";
        #endregion

        #region Graphical object conversion related
        public const string CommandId_Replace = CommandPrefix + "Replace";
        // This command is not intended for use outside the UserInterface.dll in 
        // Chromeleon. Various operations rely on having all datastreams of that command 
        // contained within the single datastream. If such a command were to be send by 
        // Sheet to a remote peer it would cause all future operations to become unstable. 
        // External commands therefore must not use this command directly! If such 
        // functionality is required, a separate command must be created to prevent 
        // issues with Remoting - e.g. FindReplaceCommand.
        internal const string CommandId_ChangeGraphicalObjectsCellRange = CommandPrefix + "ChangeGraphicalObjectsCellRange";
        #endregion

        #region Group report objects related
        public const string CommandId_MakeSameSizeOfGraphicalObjects = CommandPrefix + "MakeSameSizeOfGraphicalObjects";
        public const string CommandId_MakeSameHeightOfGraphicalObjects = CommandPrefix + "MakeSameHeightOfGraphicalObjects";
        public const string CommandId_MakeSameWidthOfGraphicalObjects = CommandPrefix + "MakeSameWidthOfGraphicalObjects";
        public const string CommandId_VerticalAlignmentOfGraphicalObjects = CommandPrefix + "VerticalAlignmentOfGraphicalObjects";
        public const string CommandId_HorizontalAlignmentOfGraphicalObjects = CommandPrefix + "HorizontalAlignmentOfGraphicalObjects";
        #endregion

        public const string CommandId_ResizeGraphicalObject = CommandPrefix + "ResizeGraphicalObject";
        public const string CommandId_MoveGraphicalObject = CommandPrefix + "MoveGraphicalObject";
        public const string CommandId_MoveRange = CommandPrefix + "MoveRange";
        public const string CommandId_FillRange = CommandPrefix + "FillRange";
        public const string CommandId_RemoveGraphicalObject = CommandPrefix + "RemoveGraphicalObject";
        public const string CommandId_UndoRemoveGraphicalObject = CommandPrefix + "UndoRemoveGraphicalObject";
        public const string CommandId_ChangeCellFormat = CommandPrefix + "ChangeCellFormat";

        // The selected columns of the first selected table within the current sheet selection are added to the currently selected chart.
        public const string CommandId_ApplySelectedReportTableColumnsToChart = CommandPrefix + "ApplySelectedReportTableColumnsToChart";
        #endregion

        #region Query Ids
        /// <summary>
        /// Returns true if the current selection only contains complete rows.
        /// </summary>
        public const string QueryId_IsRowSelected = CommandPrefix + "IsRowSelected";
        /// <summary>
        /// Returns true if the current selection only contains complete columns.
        /// </summary>
        public const string QueryId_IsColumnSelected = CommandPrefix + "IsColumnSelected";
        /// <summary>
        /// Returns true if the current selection contains all rows and all columns of the sheet.
        /// </summary>
        public const string QueryId_IsSheetSelected = CommandPrefix + "IsSheetSelected";

        /// <summary>
        /// Returns the height (ToReal) in points of the last selected row.
        /// </summary>
        public const string QueryId_RowHeight = CommandPrefix + "CurrentRowHeight";
        /// <summary>
        /// Returns the width (ToReal) in points of the last selected column.
        /// </summary>
        public const string QueryId_ColumnWidth = CommandPrefix + "CurrentColumnWidth";
        /// <summary>
        /// The value reads "SheetCurrentDefaultColumnWidth", so it differs from the command id
        /// "SheetDefaultColumnWidth".
        /// </summary>
        public const string QueryId_DefaultColumnWidth = CommandPrefix + "CurrentDefaultColumnWidth";
        public const string QueryId_SheetName = CommandPrefix + "SheetName";
        /// <summary>
        /// The value is "SheetIsProtected", not "SheetProtection", which keeps it apart from the
        /// command id.
        /// </summary>
        public const string QueryId_Protection = CommandPrefix + "IsProtected";
        /// <summary>
        /// Returns true if full protection is enabled or if the IsThisSheetVisible of at least one CellObject is true
        /// </summary>
        public const string QueryId_CellsLocked = CommandPrefix + "CellsLocked";
        /// <summary>
        /// Returns true if full protection is enabled or if the IsThisSheetVisible of at least one GraphicalObject is true
        /// </summary>
        public const string QueryId_GraphicalObjectsLocked = CommandPrefix + "GraphicalObjectsLocked";
        public const string QueryId_CurrentSelection = CommandPrefix + "CurrentSelection";
        /// <summary>
        /// A second selection query id sits beside "SheetCurrentSelection". The two are separate
        /// strings and must stay distinct.
        /// </summary>
        public const string QueryId_CurrentSelection_Optimized = CommandPrefix + "CurrentSelection_Optimized";
        public const string QueryId_CurrentCellRangeAttributes = CommandPrefix + "CurrentCellRangeAttributes";
        public const string QueryId_CellRangeContent = CommandPrefix + "CellRangeContent";
        public const string QueryId_NumberOfOverlyingReportTableRows = CommandPrefix + "NumberOfOverlyingReportTableRows";
        public const string QueryId_FirstSelectedGraphicalObjectId = CommandPrefix + "FirstSelectedGraphicalObjectId";
        public const string QueryId_ExternalLinkSourceNotificationMessage = CommandPrefix + "ExternalLinkSourceNotificationMessage";
        public const string QueryId_ExternalLinkTargetsNotificationMessage = CommandPrefix + "ExternalLinkTargetsNotificationMessage";
        public const string QueryId_SelectionContainsReportFormulaOrTable = CommandPrefix + "SelectionContainsReportFormulaOrTable";
        #endregion

        #region Event Ids
        /// <summary>
        /// Sheet event ids carry no "Sheet" prefix, so "CurrentCellChanged" here is the bare
        /// string. Any other class defining the same bare name produces an identical id.
        /// </summary>
        public const string StatusChanged_CurrentCellChanged = "CurrentCellChanged";
        public const string StatusChanged_GraphicalObjectSelectionChanged = "GraphicalObjectSelectionChanged";
        public const string StatusChanged_CellObjectSelectionChanged = "CellObjectSelectionChanged";
        public const string StatusChanged_SheetObjectRemoved = "SheetObjectRemoved";
        public const string StatusChanged_ReportFormulaDoubleClicked = "ReportFormulaDoubleClicked";
        public const string StatusChanged_VisibilityChanged = "VisibilityChanged";
        public const string StatusChanged_RendererChanged = "RendererChanged";
        public const string StatusChanged_RowsColumnsChanged = "RowsColumnsChanged";
        public const string StatusChanged_ProtectionChanged = "ProtectionChanged";
        public const string StatusChanged_CellsLockChanged = "CellsLockChanged";
        public const string StatusChanged_GraphicalObjectLockChanged = "GraphicalObjectLockChanged";
        /// <summary>
        /// This event is fired when a user doubleclicked the tab of a sheet.
        /// </summary>
        public const string StatusChanged_SheetTabDoubleClicked = "SheetTabDoubleClicked";
        /// <summary>
        /// Fired when the user clicks on mouse up event on the sheet.
        /// </summary>
        public const string StatusChanged_MouseUp = "MouseUp";
        public const string StatusChanged_ExternalLinkSourceNotificationMessageChanged = "ExternalLinkSourceNotificationMessageChanged";
        public const string StatusChanged_ExternalLinkTargetsNotificationMessageChanged = "ExternalLinkTargetsNotificationMessageChanged";
        public const string StatusChanged_CellFormatChanged = "CellFormatChanged";
        #endregion
    }
    #endregion

    #region Command class for sheet view options related things
    public static class SheetViewOptionsCommands
    {
        #region Command Prefixes
        /// <summary>
        /// This gives ids such as "ViewOptionsViewHeadings". Only the event id below goes without
        /// the prefix.
        /// </summary>
        internal const string CommandPrefix = "ViewOptions";
        #endregion

        #region Command Ids
        public const string CommandId_ShowHeadings = CommandPrefix + "ViewHeadings";
        public const string CommandId_ShowGridlines = CommandPrefix + "ViewGridlines";
        public const string CommandId_ViewScaleFactor = CommandPrefix + "ViewScaleFactor";
        #endregion

        #region Query Ids
        public const string QueryId_ShowGridlines = CommandPrefix + "CurrentViewGridlines";
        public const string QueryId_ShowHeadings = CommandPrefix + "CurrentViewHeadings";
        public const string QueryId_ViewScaleFactor = CommandPrefix + "CurrentViewScaleFactor";
        #endregion

        #region Event Ids
        /// <summary>
        /// The bare string "SheetViewChanged" has no "ViewOptions" prefix.
        /// </summary>
        public const string StatusChanged_SheetViewChanged = "SheetViewChanged";
        #endregion
    }
    #endregion

    #region IReportFormulaObjectCommand
    public static class ReportFormulaObjectCommands
    {
        /// <summary>
        /// None of these ids has a prefix, so "ShowPropertyPage" or "Formula" equal any other
        /// unprefixed id with the same text.
        /// </summary>
        public const string CommandId_ShowPropertyPage = "ShowPropertyPage";
        public const string CommandId_UpdatePropertyPage = "UpdatePropertyPage";
        public const string CommandId_Formula = "Formula";
        /// <summary>
        /// The command string is "Channel" while the matching query is "FixedChannel". Keep each
        /// pair's strings as they are, because code comparing by value depends on them.
        /// </summary>
        public const string CommandId_FixedChannel = "Channel";
        public const string CommandId_FixedComponent = "Component";

        public const string QueryId_CurrentFormula = "CurrentFormula";
        public const string QueryId_FixedComponent = "FixedComponent";
        public const string QueryId_FixedChannel = "FixedChannel";
        public const string QueryId_CurrentReportDefinition = "CurrentReportDefinition";

        /// <summary>
        /// These status ids reuse the query strings, so "CurrentFormula", "FixedComponent" and
        /// "FixedChannel" each appear twice with the same value. Dispatch has to tell them apart by
        /// whether a query or an event is being handled.
        /// </summary>
        public const string StatusChanged_CurrentFormula = "CurrentFormula";
        public const string StatusChanged_FixedComponent = "FixedComponent";
        public const string StatusChanged_FixedChannel = "FixedChannel";
    }
    #endregion
}

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects
{
    #region ICellObject
    /// <summary>
    /// An interface every "non-overlapping" girdded object must implement, so a graph can be updated when
    /// data is moved. This includes chromatograms, text cells, images, etc.
    /// </summary>
    /// <remarks>
    /// Although a chromatogram object may be missing, a graph should NOT change it's appearance
    /// unless the user has tagged it as "fit on page" and has changed columns, or added/removed rows.
    /// </remarks>
    public interface ICellObject : ISheetObject, IChangeCommandTarget, ICloneable
    {
        /// <summary>
        /// Does this object intesect with the given range?
        /// </summary>
        bool IntersectsWithRange(CellRange range);
        /// <summary>
        /// Does fall inside the range?
        /// </summary>
        bool IsIncludedByRange(CellRange range);

        /// <summary>
        /// Move the object to the new cell (relative move)
        /// </summary>
        void Move(int column, int row);

        /// <summary>
        /// Move the object to the new cell (absolute move)
        /// </summary>
        void MoveTo(int column, int row);

        /// <summary>
        /// Try to move an object to the new cell (absolute movement). This method causes no command
        /// to surface, and caller is responsible for checking if the move is possible before executing it.
        /// </summary>
        bool TryMove(int column, int row, IList<ICellObject> cellObjects);

        /// <summary>
        /// Assign an original renderer (represents the original appearance of the cell)
        /// </summary>
        ICellRangeRenderer Renderer { get; set; }

        /// <summary>
        /// Range occupied by the object
        /// </summary>
        CellRange Range { get; }

        /// <summary>
        /// The environment in which the DataPresentation module was created.
        /// </summary>
        IDataPresentationEnvironment Environment { get; }
    }
    #endregion

    #region IGraphicalObject
    /// <summary>
    /// An interface any "overlapping" objects must implement. Examples are:
    /// HTML links
    /// Plots
    /// Scale bars
    /// Text boxes (these are not part of Chromeleon)
    /// etc.
    /// </summary>
    /// <remarks>
    /// These object may not snap to cell boundaries.
    /// If needed, an interface can be made for highlighting, for example.
    /// </remarks>
    public interface IGraphicalObject : ISheetObject, IChangeCommandTarget
    {
        /// <summary>
        /// The size of this display object in points
        /// </summary>
        Size SizeInPoints { get; }

        /// <summary>
        /// Position within the sheet.
        /// </summary>
        GraphicalObjectCellRange CellCoordinates { get; set; }

        /// <summary>
        /// True if the graphical object is not movable and/or not resizable.
        /// </summary>
        bool Locked { get; set; }

        /// <summary>
        /// Type of shape. Needed for storing shape objects in the appropriate
        /// list of sheet objects and updating imported/exported files.
        /// </summary>
        ShapeType ShapeType { get; }

        void BringToFront();

        void SendToBack();

        /// <summary>
        /// Line outline (for DisplayObjects only)
        /// </summary>
        LineFormat Outline { get; set; }

        /// <summary>
        /// Fill surface (for DisplayObjects only)
        /// </summary>
        FillFormat Fill { get; set; }

        IGraphicalObjectRenderer Renderer { get; set; }

        /// <summary>
        /// Move the canvas object to the new position (relative move)
        /// </summary>
        void Move(double column, double row);

        /// <summary>
        /// Move the object to the new position (absolute move)
        /// </summary>
        void MoveTo(double column, double row);

        Metafile CreateMetafile();
    }
    #endregion

    #region IImageObject
    public interface IImageObject : IGraphicalObject, ISheetObject, IChangeCommandTarget
    {
        /// <summary>
        /// Rotate the Image 90 degree to the right
        /// </summary>
        void RotateRight90();

        /// <summary>
        /// Rotate the Image 90 degree to the left
        /// </summary>
        void RotateLeft90();

        void FlipVertical();
        
        void FlipHorizontal();
        
        Image Image { get; }
    }
    #endregion

    #region IPlotObject
    public interface IPlotObject : IGraphicalObject, ISheetObject, IChangeCommandTarget, ICM6Deserializable, ICloneable
    {
        IPrinterLayoutPresentationPlot Plot { get; }

        /// <summary>
        /// The environment in which the DataPresentation module was created.
        /// </summary>
        IDataPresentationEnvironment Environment { get; }
    }
    #endregion

    #region IChartObject
    /// <summary>
    /// This interface extends IPlotObject, so every chart is also a plot object with a Plot and an
    /// Environment.
    /// </summary>
    public interface IChartObject : IPlotObject, IGraphicalObject, ISheetObject, IChangeCommandTarget, ICM6Deserializable, ICloneable
    {
        /// <summary>
        /// Assigns cell renderer that renders formatted chartray sheet range text strings.
        /// </summary>
        void AssignCellRenderer(ICellRenderer cellRenderer);

        /// <summary>
        /// This method is called during the restoration process of serialized SheetObject sheet references.
        /// </summary>
        void UpdateSheetReferences(ISheet oldSheet, ISheet newSheet);

        /// <summary>
        /// Defines a chart range and updates chart accordingly
        /// </summary>
        /// <param name="range">chart cell range that will be used for building new chart</param>
        /// <param name="cellRenderer">cell renderer that will be used for building new chart</param>
        /// <param name="chartTypeInfo">chart type / chart mode pair</param>
        void DefineChartingRange(CellRange range, ICellRenderer cellRenderer, ChartType3DModePair chartTypeInfo);

        /// <summary>
        /// Returns a chart cell range.
        /// </summary>
        /// <returns></returns>
        CellRange GetChartingRange();

        void SelectChartingRange(ChartRangeSelector chartRangeSelector);

        /// <summary>
        /// Returns a collection of SheetChartingVariables.
        /// </summary>
        IList<SheetChartingVariable> ChartingVariables { get; }
    }
    #endregion

    #region IReportTableObject
    public interface IReportTableObject : ICellObject, ISheetObject, IChangeCommandTarget, ICloneable, ICM6Deserializable
    {
        IPrinterLayoutPresentationReportTable Table { get; }

        void SelectTableColumns();
        /// <summary>
        /// This is the count of rows the table occupies beyond Range, which GetExtendedRange takes
        /// into account.
        /// </summary>
        int NumberOfAdditionalRows { get; }
        int NumberOfAdditionalColumns { get; }
        /// <summary>
        /// The extended range reaches past Range by the additional rows and columns reported above.
        /// </summary>
        CellRange GetExtendedRange();
    }
    #endregion

    #region IReportFormulaObject
    public interface IReportFormulaObject: ICellObject, ISheetObject, IChangeCommandTarget, ICloneable, ICM6Deserializable
    {
        string Formula { get; set; }

        string FixedChannel { get; set; }
        string FixedComponent { get; set; }

        bool IsSignatureFormula { get; }
        /// <summary>
        /// These are read-only flags that classify the formula text. Callers cannot set them.
        /// </summary>
        bool IsReportTimeOperatorFormula { get; }
    }
    #endregion

    #region ISheetObject
    /// <summary>
    /// A common interface all objects on a report sheet must support (drawing objects, cell objects and sheets).
    /// </summary>
    public interface ISheetObject: IChangeCommandTarget
    {
        /// <summary>
        /// The sheet description to which this object belongs (null if no sheet).
        /// </summary>
        ISheetDescription Parent { get; }

        /// <summary>
        /// A unique ID generated for each object, and restored upon deserialization.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// The user-assigned name
        /// </summary>
        string Name { get; }

        string ObjectType { get; }

        void Select(SelectionType selectionType);
        bool Selected { get; }
        
        /// <summary>
        /// Can request to show the group marker in the click area.
        /// Gets or sets a value indicating whether [show group markers].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show group markers]; otherwise, <c>false</c>.
        /// </value>
        bool ShowGroupMarkers { get; set; }

        /// <summary>
        /// Connects two Sheet Objects together in an explorer.
        /// Source sheet object is capable of sending a link to a target sheet object.
        /// </summary>
        ILinkSource LinkSourceObject { get; }

        /// <summary>
        /// Connects two Sheet Objects together in an explorer.
        /// Target sheet object is capable of receiving a link from a source sheet object.
        /// </summary>
        ILinkTarget LinkTargetObject { get; }
        bool Visible { get; }

        /// <summary>
        /// True if some setting was changed in the object, and it thus can be serialized.
        /// </summary>
        bool IsModified { get; set; }

        bool ShowExternalLinkMessage { get; set; }

        HelpTopicId HelpTopicId { get; }
        
        /// <summary>
        /// Render the report sheet object.
        /// </summary>
        void Render(); // Causes snapping. Do not remove, since it is applicable if an object is changed by a command, for example.

        /// <summary>
        /// Render the report sheet object if it is visible and it's dirty flag is set.
        /// </summary>
        void RenderIfChanged();// Causes snapping.

        /// <summary>
        /// Render the report sheet object and if needed send a marker event.
        /// </summary>
        /// <param name="sendLinkingEvents">If set true, a marker from the peer environment is waited for before returning.</param>
        void Render(bool sendLinkingEvents);// No snapping unless acknowledged.

        /// <summary>
        /// Render the report sheet object (that may have its reference link set to true) if it is visible, its dirty flag is set,
        /// and if needed send a marker event.
        /// </summary>
        /// <param name="sendLinkingEvents">If set true, a marker from the peer environment is waited for before returning.</param>
        void RenderIfChanged(bool sendLinkingEvents);// No snapping unless acknowledged.


        /// <summary>
        /// The object reports per AutorepeatType whether it supports autorepeating, so callers must
        /// ask for each type.
        /// </summary>
        bool SupportsAutorepeating(AutorepeatType autorepeatType);
    }
    #endregion

    #region IEnvironmentSettingObject
    /// <summary>
    /// The object represents the function to set IDataPresentationEnvironment object to the class implemented IPlotObject interface after object create
    /// </summary>
    /// <remarks>
    /// This interface is intended for internal use and for common sheet object which is created using IDataPresentationEnvironment.CreatePlotObject(...) function.
    /// </remarks>
    interface IEnvironmentSettingObject
    {
        void SetEnvironment(IDataPresentationEnvironment environment);
    }
    #endregion

    #region IParentAssignable
    internal interface IParentAssignable
    {
        /// <summary>
        /// The parent and the object type number are assigned together in one call.
        /// </summary>
        void AssignParent(ISheetDescription parent, int objectTypeNumber);
    }
    #endregion
}
