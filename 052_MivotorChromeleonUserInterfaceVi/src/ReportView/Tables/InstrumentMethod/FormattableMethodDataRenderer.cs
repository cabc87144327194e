/*
 * Turns an instrument method data block into report table cells. The constructor parses the
 * block's formatted XML with CmFormattedDataReader. It then hands the parsed source to
 * GenericFormattedDataBodyRenderer, which flattens the tree once into two-column rows of indented
 * name and value. RenderTable writes the header text in the first row and the body rows below it,
 * shifted one column right. All cell writes add table.NumberOfHeaderRows, so the row indexes used
 * here count from the first body row.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.InstrumentMethod
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Mivotor.Chromeleon.InstrumentMethod.Interfaces.FormattedData;
    using Mivotor.Common.Serialization;

    /// <summary>
    /// Renders a simple, boring target.
    /// The first line is used for the header (which is also actually the first row).
    /// Each property is rendered to a new row.
    /// Sub target will be rendered indented below the property which holds it.
    /// </summary>
    class FormattableMethodDataRenderer
    {
        /// <summary>
        /// Parsing happens here, so any failure to read the XML is raised by the constructor.
        /// </summary>
        public FormattableMethodDataRenderer(IFormattableMethodDataBlock dataBlock)
        {
            DataBlock = dataBlock;
            HeaderText = dataBlock.TypeLongDisplayName;
            var reader = new StringReader(DataBlock.FormattedXmlData);
            var sr = CmFormattedDataReader.CreateReaderFromStream(reader, true);
            BodyRenderer = new GenericFormattedDataBodyRenderer(sr.Source);
        }

        public IFormattableMethodDataBlock DataBlock { get; private set; }

        public int NofHeaderRows
        {
            get { return 1; }
        }

        public string HeaderText { get; private set; }

        public void RenderTable(IReportTable table, int rowOffset, int columnOffset)
        {
            CleanBodyColumn(table, rowOffset, columnOffset);

            // The post-increment puts the header at rowOffset and the body from rowOffset + 1.
            // Example: rowOffset 5 and columnOffset 0 give the header at body row 5, column 0, and
            // the body from row 6 in columns 1 and 2.
            SetBodyCellValue(table, rowOffset++, columnOffset, HeaderText);
            BodyRenderer.RenderTable(table, rowOffset, columnOffset+1);
        }



        public GenericFormattedDataBodyRenderer BodyRenderer { get; private set; }

        public int RowCount
        {
            // Adds one for the header row; three body rows give 4.
            get { return BodyRenderer.Rows.Count + NofHeaderRows; }
        }

        private void SetBodyCellValue(IReportTable table, int row, int col, string value)
        {
            // Example: with 2 table header rows, body row 0 is written to table row 2.
            table.Renderer.SetValue(row + table.NumberOfHeaderRows, col, value);
        }

        private void CleanBodyColumn(IReportTable table, int firstBodyRow, int col)
        {
            // Clears Rows.Count cells in column col starting at firstBodyRow; an empty body clears
            // nothing.
            var lastBodyRow = firstBodyRow + BodyRenderer.Rows.Count;

            for (int r = firstBodyRow; r < lastBodyRow; r++)
            {
                SetBodyCellValue(table, r, col, string.Empty);
            }
        }

    }

    /// <summary>
    /// Renders a simple, boring target.
    /// Each property is rendered to a new row.
    /// Sub target will be rendered indented below the property which holds it.
    /// </summary>
    class GenericFormattedDataBodyRenderer
    {
        public GenericFormattedDataBodyRenderer()
        {
            Rows = new List<string[]>();
        }

        public GenericFormattedDataBodyRenderer(ICmFormattedSerializationSource source)
        {
            Rows = new List<string[]>();
            CreateRows(source);
        }

        public IList<string[]> Rows { get; private set; }

        /// <summary>
        /// Lengths include the indentation spaces. An index outside 0..1 throws, and an empty Rows
        /// gives 0.
        /// </summary>
        public int GetMaxCharactersInColumn(int columnIndex)
        {
            if (columnIndex >= ColumnCount || columnIndex < 0)
            {
                throw new IndexOutOfRangeException();
            }

            int maxWidth = 0;
            foreach (var row in Rows)
            {
                if (row[columnIndex].Length > maxWidth)
                {
                    maxWidth = row[columnIndex].Length;
                }
            }

            return maxWidth;
        }

        public int ColumnCount
        {
            get { return 2; }   // First column is for property names, second for it's values.
        }

        /// <summary>
        /// When false, as by default, the root gets no title row and every level is indented one
        /// step less.
        /// </summary>
        public bool RenderRootObject { get; set; }

        public void RenderTable(IReportTable table, int rowOffset, int columnOffset)
        {
            for (int r = 0; r < Rows.Count; r++)
            {
                var cellContent = Rows[r];
                for (int c = 0; c < cellContent.Length; c++)
                {
                    var tableRow = r + rowOffset;
                    var tableCol = c + columnOffset;
                    var val = cellContent[c];
                    SetBodyCellValue(table, tableRow, tableCol, val);
                }
            }
        }

        /// <summary>
        /// Clearing first means a repeated call replaces the rows instead of appending to them.
        /// </summary>
        public void CreateRows(ICmFormattedSerializationSource source)
        {
            if (source == null) throw new ArgumentNullException("source");
            Rows.Clear();
            RenderSubTarget(source, 0);
        }

        private void SetBodyCellValue(IReportTable table, int row, int col, string value)
        {
            table.Renderer.SetValue(row + table.NumberOfHeaderRows, col, value);
        }

        /// <summary>
        /// Example: with RenderRootObject false, nesting 1 gives 0 and nesting 0 gives -1, which is
        /// clamped to 0.
        /// </summary>
        private int GetIndentation(int nestingLevel)
        {
            var indentationOffset = RenderRootObject ? nestingLevel : nestingLevel - 1;
            return indentationOffset >= 0 ? indentationOffset : 0;
        }

        private string GetIndentationString(int nestingLevel, int offsetChars)
        {
            // Four spaces per level plus offsetChars. Example: nesting 2 with the root hidden
            // gives 1 * 4 + 2 = 6 spaces for a property.
            var indentationSpaces = GetIndentation(nestingLevel) * 4;
            return new string(' ', indentationSpaces + offsetChars);
        }

        /// <summary>
        /// Depth-first: the title row comes first, then this source's own properties, then each
        /// sub-source one level deeper, so sub-targets appear below their parent's properties.
        /// </summary>
        private void RenderSubTarget(ICmFormattedSerializationSource source, int nestingLevel)
        {
            if (nestingLevel > 0 || RenderRootObject)
            {
                var indent = GetIndentationString(nestingLevel, 0);
                var row = new string[ColumnCount];
                row[0] = indent + source.DisplayName;
                row[1] = string.Empty;
                Rows.Add(row);
            }

            foreach (var property in source.Properties)
            {
                RenderProperty(property, nestingLevel);
            }

            ++nestingLevel;
            foreach (var subTarget in source.SubSources)
            {
                RenderSubTarget(subTarget, nestingLevel);
            }
        }

        private void RenderProperty(IObjectProperty property, int nestingLevel)
        {
            // The two extra spaces set a property name deeper than the title of the target that
            // holds it.
            var indent = GetIndentationString(nestingLevel, 2);
            var row = new string[ColumnCount];
            row[0] = indent + property.DisplayName;
            row[1] = property.Value;
            Rows.Add(row);
        }
    }
}
