using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.Serialization;
// ReSharper disable InvalidXmlDocComment

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables
{
    /// <summary>
    /// ReportBuilder options for display of spreadsheet controls
    /// and headers and footers.
    /// </summary>
    /// <remarks>
    /// <p class="c OASIS">Optional element, however there can only be one such element.</p>
    /// <p class="p OASIS">
    /// Controls the display of visibility features :
    /// <tt class="LITERAL">formulabar</tt>,
    /// <tt class="LITERAL">headings</tt> and <tt class="LITERAL">gridlines</tt>
    /// (see Attributes),
    /// fixed rows / columns and print settings.
    /// </p>
    /// <p class="p INS">
    /// Controls the display of gridlines on cells and styles in a ReportTable, the
    /// ReportBook display, the display of the ReportBook FormulaBar,
    /// fixed rows / columns and print settings.
    /// </p>
    /// </remarks>
    [CmDataContract]
    public class ViewOptions : ICmExtensibleDataObject, ICmFormattedSerializable
    {
        #region *** ViewScale ***

        /// <summary>
        /// Allowed zoom range in percent; every value assigned to ViewScale is clamped into
        /// 10..400.
        /// </summary>
        public const int ViewScaleMax = 400;
        public const int ViewScaleMin = 10;

        int m_ViewScale;

        [CmDataMember]
        public int ViewScale
        {
            get { return m_ViewScale; }
            // Out-of-range values are clamped, not rejected, so deserialized or workbook-read
            // scales stay valid.
            set { m_ViewScale = ClampToValidViewScale(value); }
        }

        #endregion


        #region *** constructors ***

        /// <summary>
        /// A null table leaves fixed rows disabled with a count of zero; otherwise the header rows
        /// are frozen by default.
        /// </summary>
        public ViewOptions(IReportTable table)
        {
            if (table != null)
            {
                NumberOfFixedRows = table.NumberOfHeaderRows;
                EnableFixedRows = true;
            }
            DisplayFormulaBar = false;
            DisplayGridlines = true;
            DisplayHeadings = true;
            ViewScale = 100;
        }

        /// <summary>
        /// Creates a new <see cref="ViewOptions"/> object and initializes it with the values
        /// from the given <see cref="IWorkbook"/>.
        /// </summary>
        public ViewOptions(IWorkbook workbook)
        {
            // Unlike the table constructor, no defaults are set here, so every value comes from
            // the workbook; a null workbook throws.
            ReadValuesFrom(workbook);
        }

        /// <summary>
        /// Reads the values from the given <see cref="IWorkbook"/> into this object.
        /// </summary>
        public void ReadValuesFrom(IWorkbook workbook)
        {
            if (workbook == null)
                throw new ArgumentNullException("workbook");

            DisplayFormulaBar = workbook.ShowFormulaBar;
            var options = workbook.CurrentSheet.ViewOptions;
            DisplayGridlines = options.DisplayGridlines;
            // Headings count as shown if either the column or the row headings are on, so a sheet
            // with only one kind becomes true.
            DisplayHeadings = options.DisplayColumnHeadings || options.DisplayRowHeadings;
            NumberOfFixedColumns = options.FixedColumns;
            // A fixed count of zero is stored as disabled, so the Effective values match what the
            // sheet had.
            EnableFixedColumns = NumberOfFixedColumns > 0;
            NumberOfFixedRows = options.FixedRows;
            EnableFixedRows = NumberOfFixedRows > 0;
            ViewScale = options.ViewScale;
        }

        /// <summary>
        /// Writes the configured values into the given <see cref="IWorkbook"/>.
        /// </summary>
        public void WriteValuesTo(IWorkbook workbook)
        {
            if (workbook == null)
                throw new ArgumentNullException("workbook");

            var sheet = workbook.CurrentSheet;
            var options = sheet.ViewOptions;
            workbook.ShowFormulaBar = DisplayFormulaBar;
            // The formula bar is a workbook setting, while the remaining values go to the current
            // sheet's view options.
            ChangeDisplayHeadings(options);
            options.DisplayGridlines = DisplayGridlines;
            ChangeFixedColumns(sheet, options);
            ChangeFixedRows(sheet, options);
            options.ViewScale = ViewScale;
        }

        void ChangeDisplayHeadings(ISheetViewOptions options)
        {
            options.DisplayColumnHeadings = DisplayHeadings;
            options.DisplayRowHeadings = DisplayHeadings;
        }

        void ChangeFixedRows(ISheet sheet, ISheetViewOptions options)
        {
            // Positive when fewer rows will be frozen than now. For example, 3 frozen going to 1
            // gives 2, and TopRow moves up by 2 so the same rows stay in view.
            int scrollRows = options.FixedRows - EffectiveNumberOfFixedRows;
            if (scrollRows != 0)
            {
                sheet.TopRow -= scrollRows;
                // Only written when the count changes, so an unchanged sheet keeps its scroll
                // position.
                options.FixedRows = EffectiveNumberOfFixedRows;
            }
        }

        void ChangeFixedColumns(ISheet sheet, ISheetViewOptions options)
        {
            // Same as rows: the left column is shifted by the difference so unfrozen columns do
            // not jump.
            int scrollColumns = options.FixedColumns - EffectiveNumberOfFixedColumns;
            if (scrollColumns != 0)
            {
                sheet.LeftColumn -= scrollColumns;
                options.FixedColumns = EffectiveNumberOfFixedColumns;
            }
        }

        /// <summary>
        /// Creates a 1:1 copy of the current spreadsheet options object.
        /// </summary>
        /// <returns>Returns a spreadsheet options object that contains an identical copy of
        /// the current spreadsheet options.</returns>
        public ViewOptions Clone()
        {
            // A shallow copy; all serialized members are value types, but the extension data
            // object is shared with the clone.
            return MemberwiseClone() as ViewOptions;
        }

        #endregion

        // Transformation in a valid range
        public static int ClampToValidViewScale(int value)
        {
            // Example: 5 becomes 10, 1000 becomes 400, 150 stays 150.
            return Math.Max(Math.Min(value, ViewScaleMax), ViewScaleMin);
        }

        /// <summary>
        /// Display the formula bar.
        /// </summary>
        [CmDataMember]
        public bool DisplayFormulaBar { get; set; }

        /// <summary>
        /// Display row and column headings (index, name of columns and rows).
        /// </summary>
        /// <remarks>
        /// <p class="p OASIS">
        /// Row- and column-headers will be shown in the table in the Report Book.
        /// </p>
        /// </remarks>
        [CmDataMember]
        public bool DisplayHeadings { get; set; }

        /// <summary>
        /// Display cells and styles with gridlines.
        /// </summary>
        /// <remarks>
        /// <p class="p OASIS">
        /// Sets the gridlines of the whole table shown in the ReportBook.
        /// </p>
        /// </remarks>
        [CmDataMember]
        public bool DisplayGridlines { get; set; }

        /// <summary>
        /// Fixed rows.
        /// </summary>
        [CmDataMember]
        public bool EnableFixedRows { get; set; }

        [CmDataMember]
        public int NumberOfFixedRows { get; set; }

        /// <summary>
        /// The count that is actually applied: zero when fixing is disabled, regardless of the
        /// stored number.
        /// </summary>
        public int EffectiveNumberOfFixedRows
        {
            get { return EnableFixedRows ? NumberOfFixedRows : 0; }
        }

        /// <summary>
        /// Fixed columns.
        /// </summary>
        [CmDataMember]
        public bool EnableFixedColumns { get; set; }

        [CmDataMember]
        public int NumberOfFixedColumns { get; set; }

        public int EffectiveNumberOfFixedColumns
        {
            get { return EnableFixedColumns ? NumberOfFixedColumns : 0; }
        }

        /// <exclude/>
        CmExtensionDataObject ICmExtensibleDataObject.ExtensionData { get; set; }

        /// <exclude/>
        void ICmFormattedSerializable.WriteTo(ICmFormattedSerializationTarget target)
        {
            if (target == null)
                throw new ArgumentNullException("target");

            // Numbers are written in the current culture, so this output is for display and not
            // meant to be parsed back.
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            target.WriteProperty(Resources.FORMATTED_VIEWOPTIONS_VIEWSCALE, ViewScale.ToString(culture));

            target.WriteYesNo(Resources.FORMATTED_VIEWOPTIONS_DISPLAY_FORMULA_BAR, DisplayFormulaBar);
            target.WriteYesNo(Resources.FORMATTED_VIEWOPTIONS_DISPLAY_GRIDLINES, DisplayGridlines);
            target.WriteYesNo(Resources.FORMATTED_VIEWOPTIONS_DISPLAY_HEADINGS, DisplayHeadings);
            target.WriteYesNo(Resources.FORMATTED_VIEWOPTIONS_ENABLE_FIXED_COLUMNS, EnableFixedColumns);
            target.WriteProperty(Resources.FORMATTED_VIEWOPTIONS_NUMBER_OF_FIXED_COLUMNS, NumberOfFixedColumns.ToString(culture));
            target.WriteYesNo(Resources.FORMATTED_VIEWOPTIONS_ENABLE_FIXED_ROWS, EnableFixedRows);
            target.WriteProperty(Resources.FORMATTED_VIEWOPTIONS_NUMBER_OF_FIXED_ROWS, NumberOfFixedRows.ToString(culture));
        }
    }
}
