using System;
using System.Drawing;

using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.InstrumentMethod
{
	internal static class ReportTableExtensions
	{
		/// <summary>
		/// Generates cell range for table header, if active.
		/// </summary>
		/// <param name="reportTable">The report table.</param>
		/// <returns><see cref="Mivotor.Common.Controls.CellRange" /> object or <see cref="System.Exception"/> if table has no header.</returns>
		public static CellRange HeaderCells(this IReportTable reportTable)
		{
			// With zero header rows the bottom index becomes -1, which is why callers check
			// NumberOfHeaderRows first.
			return new CellRange(0, 0, reportTable.NumberOfColumns - 1, reportTable.NumberOfHeaderRows - 1);
		}

		/// <summary>
		/// Generates cell range for whole table, including header, if active.
		/// </summary>
		/// <param name="reportTable">The report table.</param>
		/// <returns><see cref="Mivotor.Common.Controls.CellRange" /> object.</returns>
		public static CellRange AllTableCells(this IReportTable reportTable)
		{
			return new CellRange(0, 0, reportTable.NumberOfColumns - 1, reportTable.NumberOfRows - 1);
		}

		/// <summary>
		/// Sets background for table header.
		/// </summary>
		/// <param name="reportTable">The report table.</param>
		/// <param name="color">The color.</param>
		public static void SetTableHeaderBackground(this IReportTable reportTable, Color color)
		{
			if (reportTable.NumberOfHeaderRows > 0)
			{
				var range = reportTable.HeaderCells();
				reportTable.Renderer.SetCellBackground(range, new CellBackground(color));
			}
		}

		/// <summary>
		/// Applies thin black borders to whole report table, including header, if present.
		/// </summary>
		/// <param name="reportTable">The report table.</param>
		public static void SetTableBorders(this IReportTable reportTable)
		{
			var border = new CellBorderFormat(CellBorderStyle.Solid, CellBorderWeight.Normal, Color.Black);

			// All borders first, then header bottom border again, so the header separator is kept
			// even if the full-table call shares edges differently.
			reportTable.Renderer.SetCellBorderFormat(reportTable.AllTableCells(), border, CellBorder.AllBorder);

			if (reportTable.NumberOfHeaderRows > 0)
			{
				reportTable.Renderer.SetCellBorderFormat(reportTable.HeaderCells(), border, CellBorder.BottomBorder);
			}
		}

		/// <summary>
		/// Sets specific width for the given column.
		/// </summary>
		/// <param name="reportTable">The report table.</param>
		/// <param name="columnIndex">Index of the column.</param>
		/// <param name="width">The width.</param>
		public static void SetColumnWidth(this IReportTable reportTable, int columnIndex, int width)
		{
			// A single-cell range in row 0 selects the column whose width is set.
			CellRange range = new CellRange(columnIndex, 0);
			reportTable.Renderer.Sheet.SetColumnWidth(range, width, false);
		}

		/// <summary>
		/// Applies bold or regular font to the specified range of cells.
		/// </summary>
		/// <param name="reportTable">The report table.</param>
		/// <param name="range">The cell range.</param>
		/// <param name="newStyle">The new style.</param>
		public static void SetFontStyle(this IReportTable reportTable, CellRange range, FontStyle newStyle)
		{
			// Since default renderers don't allow fetching font objects of a cell range,
			// we fetch one cell font and use it's name and size to create new font and assign to those cells
			CellRange oneCell = new CellRange(range.Left, range.Top, range.Left, range.Top);
			// Only the top-left cell's font is read; the whole range gets its name and size with
			// the new style.
			Font oldFont = reportTable.Renderer.GetFont(oneCell);

			// The new font is disposed after SetFont, so the renderer must not keep the instance;
			// oldFont is not disposed here.
			using (Font newFont = new Font(oldFont, newStyle))
			{
				reportTable.Renderer.SetFont(range, newFont);
			}
		}

		/// <summary>
		/// Applies cell alignment options and adjust row height to text in the table cells.
		/// </summary>
		/// <param name="reportTable">The report table.</param>
		public static void AdjustCellAlignment(this IReportTable reportTable)
		{
			CellRange range = reportTable.AllTableCells();
			// Vertical centering with wrapping enabled; wrapping is why row heights are
			// auto-fitted afterwards.
			reportTable.Renderer.SetCellAlign(range, new CellAlignment(CellVerticalAlign.Center, true));

			ICellRangeRenderer rangeRenderer = reportTable.Renderer as ICellRangeRenderer;

			if (rangeRenderer != null)
			{
				// A range renderer draws at an offset in the sheet, so the table range is shifted
				// by that origin before fitting rows on the sheet.
				reportTable.Renderer.Sheet.AutoFitRowHeight(range.Shift(rangeRenderer.Range.Left, rangeRenderer.Range.Top));
			}
			else
			{
				reportTable.Renderer.Sheet.AutoFitRowHeight(range);
			}
		}

		/// <summary>
		/// Utility method that applies several post-processing methods to the report table:
		/// Header background, border lines, vertical/horizontal alignment, etc...
		/// </summary>
		/// <param name="reportTable">The report table.</param>
		public static void ApplyDefaultPrintLayout(this IReportTable reportTable)
		{
			// Order matters: background and borders before alignment, so the auto-fitted row
			// heights are computed last.
			reportTable.SetTableHeaderBackground(Color.LightGray);
			reportTable.SetTableBorders();
			reportTable.AdjustCellAlignment();
		}
	}
}
