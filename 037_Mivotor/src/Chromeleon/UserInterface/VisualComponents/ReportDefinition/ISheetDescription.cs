using Mivotor.Chromeleon.UserInterface.VisualComponents.InjectionResultCharting.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.InjectionResultCharting;
using System.Collections.Generic;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Collections;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization.Cm6Legacy;
using Mivotor.Common.Controls;
using System;
using System.Drawing;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.CommonControls.ChartingBase.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition
{
    /// <summary>
    /// Interface for a description of a single sheet of a report definition
    /// </summary>
    public interface ISheetDescription
        : IChangeCommandTarget
        , ICM6Deserializable
        , ICloneable
    {
        /// <summary>
        /// Gets the report definition, the sheet description belongs to.
        /// </summary>
        /// <value>The parent.</value>
        IReportDefinition Parent { get; }

        /// <summary>
        /// Gets a value indicating whether the sheet is protected.
        /// </summary>
        /// <value><c>true</c> if protected; otherwise, <c>false</c>.</value>
        bool Protected { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the sheet is visible.
        /// </summary>
        /// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
        bool Visible { get; set; }

        /// <summary>
        /// Gets an collection of all sheet objects on this sheet.
        /// </summary>
        /// <value>The sheet object collection.</value>
        ISheetObjectCollection SheetObjectCollection { get; }

        /// <summary>
        /// Gets a list of all currently selected sheet objects.
        /// </summary>
        /// <value>The selected sheet objects.</value>
        IList<ISheetObject> SelectedSheetObjects { get;}

        /// <summary>
        /// Gets a list of all currently selected graphical objects.
        /// </summary>
        /// <value>The selected graphical objects.</value>
        IList<IGraphicalObject> SelectedGraphicalObjects { get;}

        /// <summary>
        /// Yields all Report Objects which can be source of a grouping
        /// </summary>
        IEnumerable<ILinkSource> GetLinkSourceObjects();

        /// <summary>
        /// Yields all Report Objects for a given grouping
        /// </summary>
        IEnumerable<ILinkTarget> GetLinkedTargetObjects(ILinkSource linkSource);

        /// <summary>
        /// Gets all sheet objects belonging to a link
        /// </summary>
        /// <param name="linkSource">The link source.</param>
        /// <returns></returns>
        IEnumerable<ISheetObject> GetLinkedSheetObjects(ILinkSource linkSource);

        /// <summary>
        /// Yields all signature report formulas which are used on this sheet.
        /// Embedded report formulas are not returned.
        /// </summary>
        IEnumerable<SignatureReportFormulaInfo> SignatureReportFormulas { get; }

        /// <summary>
        /// Yields all report time operator formulas which are used on this sheet.
        /// Embedded report formulas are not returned.
        /// </summary> 
        IEnumerable<ReportFormulaInfo> ReportTimeOperatorFormulas { get; }

        /// <summary>
        /// Gets the data presentation environment.
        /// </summary>
        /// <value>The environment.</value>
        IDataPresentationEnvironment Environment { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the sheet is modified.
        /// </summary>
        /// <value><c>true</c> if modified; otherwise, <c>false</c>.</value>
        bool IsModified { get; set; }

        /// <summary>
        /// Gets the name of the sheet described by this description.
        /// </summary>
        /// <value>The name.</value>
        string Name { get; }

        /// <summary>
        /// Gets id which identifies this description
        /// </summary>
        /// <value>The id.</value>
        string Id { get; }

        /// <summary>
        /// Gets or sets the renderer.
        /// </summary>
        /// <value>The renderer.</value>
        ISheet Renderer { get; set; }

        /// <summary>
        /// Gets a value which indicates, whether this sheet description references
        /// external objects.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if external references exist; otherwise, <c>false</c>.
        /// </value>
        bool HasExternalReferences { get; }

        /// <summary>
        /// Adds an image object.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <returns>The created sheet object instance</returns>
        IImageObject AddImageObject(Image image);

        /// <summary>
        /// Adds a shape object.
        /// </summary>
        /// <param name="shapeType">Type of the shape.</param>
        /// <returns>The created sheet object instance</returns>
        IShapeObject AddShapeObject(ShapeType shapeType);

        /// <summary>
        /// Adds a plot object.
        /// </summary>
        /// <param name="plotType">Type of the plot.</param>
        /// <returns>The created sheet object instance</returns>
        IPlotObject AddPlotObject(string plotType);

        /// <summary>
        /// Adds an multiple injection result chart object.
        /// </summary>
        /// <param name="chartTemplate">The chart template.</param>
        /// <returns>The created sheet object instance</returns>
        IResultChartObject AddResultChartObject(ResultChartingTemplate chartTemplate);

        /// <summary>
        /// Adds a chart object
        /// </summary>
        /// <param name="chartTypeInfo">The chart type.</param>
        /// <returns>The created sheet object instance</returns>
        IChartObject AddChartObject(ChartType3DModePair chartTypeInfo);

        /// <summary>
        /// Adds a report table object.
        /// </summary>
        /// <param name="reportTableType">Type of the report table.</param>
        /// <returns>The created sheet object instance</returns>
        IReportTableObject AddReportTableObject(string reportTableType);

        /// <summary>
        /// Adds a report formula object
        /// </summary>
        /// <param name="reportFormula">The report formula.</param>
        /// <returns> The created sheet object instance</returns>
        IReportFormulaObject AddReportFormulaObject(string reportFormula);

        /// <summary>
        /// Deletes the object.
        /// </summary>
        /// <param name="sheetObject">The sheet object.</param>
        void DeleteObject(ISheetObject sheetObject);

        /// <summary>
        /// Renders the sheet with the specified options.
        /// </summary>
        /// <param name="options">The options.</param>
        void Render(RenderOptions options);

        /// <summary>
        /// Gets the autorepeat area description.
        /// </summary>
        /// <value>The autorepeat area description.</value>
        IAutoRepeatAreaDescription AutoRepeatAreaDescription { get; }

        /// <summary>
        /// Copies to clipboard.
        /// </summary>
        /// <param name="cellRange">The cell range.</param>
        void CopyToClipboard(CellRange cellRange);

        /// <summary>
        /// Pastes from clipboard.
        /// </summary>
        /// <param name="cellRange">The region to which the clipboard content is pasted</param>
        /// <returns>List of sheet object's which were inserted by the paste operation. Can be null if paste operation inserted no sheet objects.</returns>
        IList<ISheetObject> PasteFromClipboard(CellRange cellRange);

        /// <summary>
        /// Removes the chart range selection.
        /// </summary>
        void RemoveChartRangeSelection();

        /// <summary>
        /// Applies the report table charting data.
        /// </summary>
        /// <param name="data">The data.</param>
        void ApplyReportTableChartingData(ReportTableChartingData data);

        /// <summary>
        /// Yields all ISheetDescriptions which are referenced by report formulas and
        /// embedded report formulas.
        /// </summary>
        /// <returns>A list of all referenced sheets</returns>
        IEnumerable<ISheetDescription> GetReferencedSheets();
    }

    /// <summary>
    /// RenderOptions for render call of sheet.
    /// </summary>
    [Flags]
    public enum RenderOptions
    {
        /// <summary>
        /// Render cell objects.
        /// </summary>
        RenderCellObjects = 0x1,

        /// <summary>
        /// Render graphical objects.
        /// </summary>
        RenderGraphicalObjects = 0x2,

        /// <summary>
        /// Render all sheet objects.
        /// </summary>
        RenderAllSheetObjects = RenderCellObjects | RenderGraphicalObjects,

        /// <summary>
        /// Render autorepeat area.
        /// </summary>
        RenderAutorepeatArea = 0x4,

        /// <summary>
        /// Render only objects which have changed since last rendering
        /// </summary>
        RenderOnlyIfChanged = 0x8
    }
}
