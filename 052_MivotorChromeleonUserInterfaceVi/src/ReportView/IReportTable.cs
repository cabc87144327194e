/*
 * Contracts for a report table shown in a ReportBook. They cover identity, row and column counts
 * split into header, body and footer, and the cell renderer and environment it draws into. They
 * also cover rendering, column and cell editing, formatting, the property window, ribbon and
 * printer layout, plus change and render events. IReportTableCreator builds instances,
 * IReportEnvironmentSettings takes one when judging footer rows, and ViewOptions reads its header
 * row count. A separate internal interface carries the sort settings.
 */
using System;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.CommonControls.ChartingBase.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.Serialization.Cm6Legacy;
using Mivotor.Common.Serialization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView
{
    /// <summary>
    /// Implementations also take on disposal, CM6 deserialization, change command targeting and
    /// formatted serialization; ViewOptions shows the last as a WriteTo method that writes named
    /// properties to a target.
    /// </summary>
    public interface IReportTable : IDisposable, IObjectWithTypeId,
        ICM6Deserializable, IChangeCommandTarget, ICmFormattedSerializable
    {

        Guid TableGuid { get; }

        string ShortTableName { get; }

        int NumberOfRows { get; }

        int NumberOfColumns { get; }

        /// <summary>
        /// A ViewOptions built from a table fixes exactly this many rows and turns fixed rows on.
        /// </summary>
        int NumberOfHeaderRows { get; }

        int NumberOfBodyRows { get; }

        int NumberOfFooterRows { get; }

        ICellRenderer Renderer { get; set; }

        IDataPresentationEnvironment Environment { get; set; }

        IReportEnvironmentSettings ReportEnvironmentSettings { get; set; }

        bool IsFormulaCustomizationAllowed { get; }

        bool ShowFormulas { get; set; }

        void Render();

        bool RenderIfChanged();
        /// <summary>
        /// Unlike Render and RenderIfChanged, this takes the number of body rows to render.
        /// </summary>
        void RenderForComparison(int numberOfBodyRows);

        bool IsChromeleonFormula(int rowIndex, int columnIndex);
        /// <summary>
        /// Gets or sets a value indicating whether this report table is visible.
        /// </summary>
        /// <remarks>
        /// <p class="p OASIS">
        /// If <see cref="Visible"/> is <c>false</c>, the table is not shown in the
        /// ReportBook.
        /// </p>
        /// <p class="p INS">
        /// Gets or sets a value indicating whether this table is visible in the ReportBook.
        /// </p>
        /// </remarks>
        bool Visible { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether the table is currently edited in interactive mode.
        /// </summary>
        /// <remarks>
        /// If <see cref="InteractiveMode"/> is <kw targetKind="html">true</kw>, 
        /// editing is allowed in the ReportBook. 
        /// </remarks>
        bool InteractiveMode { get; set; }

        HelpTopicId GetHelpTopicId (int columnIndex);

        #region *** Property Window Support ***

        bool HasEditableProperties { get; }

        IPropertyWindowContent CreateReportTablePropertyWindowContent ();

        #endregion

        IReportTableRibbon CreateReportTableRibbon ();

        #region *** Printer Layout support ***

        Frame.MainWindow.IPrinterLayoutObjectControls CreatePrinterLayoutObjectControls();

        #endregion

        void ApplyAutoFormat(TableAutoFormatStyle style);

        void ApplyTableFormat(TableFormatInfo formatInfo);

        void ApplyInitFormat();

        TableFormatInfo GetTableFormatInfo(ContentOption option);
        
        #region *** Event support ***

        bool IsDuringInitialize { get; set; }

        /// <summary>
        /// Column editing comes as query and action pairs that take the same argument; deletion
        /// works on a ColumnSelection rather than a single index.
        /// </summary>
        bool CanEditColumn(int columnIndex);
        void EditColumn(int columnIndex);

        bool CanInsertColumn(int columnIndex);
        void InsertColumn(int columnIndex);
        void InsertAndEditColumn(int columnIndex);

        bool CanDeleteColumn(ColumnSelection selection);
        void DeleteColumn(ColumnSelection selection);

        /// <summary>
        /// Both methods take the same row, column and text and return a CellContentChangeType
        /// rather than a plain flag; GetCellContent reads a cell by the same row and column pair.
        /// </summary>
        CellContentChangeType CanChangeCellContent(int row, int column, string newValue);
        CellContentChangeType ChangeCellContent(int row, int column, string newValue);
        string GetCellContent(int row, int column);

        #endregion

        void BeginFormatUpdate();
        void FinishedFormatUpdate();

        bool SupportsAutorepeating(Frame.AutorepeatType autorepeatType);

        event EventHandler ReportTableChanged;

        bool IsValidColumnIndex (int columnIndex);

        SupportsDataTrendingResult SupportsDataTrending ();

        void ApplyToTrendPlot ( ChartType3DModePair chartTypeInfo );

        event EventHandler BeginRender;
        event EventHandler EndRender;

        IFormattableCellRange GetFormattableCellRange();
        void SelectFormattableCellRange(IFormattableCellRange range);
    }

    /// <summary>
    /// Internal, so only code in this assembly can see or implement these sort settings;
    /// IReportTable does not inherit them.
    /// </summary>
    internal interface ISortableReportTable
    {
        bool SortByFormula { get; set; }

        string SortFormula { get; set; }

        bool IgnoreCase { get; set; }
    }
}
