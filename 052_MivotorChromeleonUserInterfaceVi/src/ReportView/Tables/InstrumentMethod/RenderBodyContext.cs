/*
 * Tracks a body-row cursor while table content is produced and writes cells through the table
 * renderer, shifting rows past the header and columns by ColumnOffset; when QueryRowCountOnly is
 * set, writes are skipped so the same pass only counts rows via NextRow.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.InstrumentMethod
{
	internal class RenderBodyContext
	{
		private int m_CurrentRowIndex;

		public RenderBodyContext(IReportTable table, bool queryRowCountOnly)
		{
			Table = table;
			QueryRowCountOnly = queryRowCountOnly;
			ColumnOffset = 0;
		}

		public int ColumnOffset {get; set;}
		public IReportTable Table { get; private set; }
		public bool QueryRowCountOnly { get; private set; }

		public void NextRow()
		{
			++m_CurrentRowIndex;
		}

		public void SetCellValue(int colIndex, string value)
		{
			if (!QueryRowCountOnly)
			{
				// Skipped when QueryRowCountOnly is set, so the renderer is never touched then.
				Table.Renderer.SetValue(TableRowIndex, ColumnOffset + colIndex, value);
			}
		}

		public void ClearCell(int colIndex)
		{
			this.SetCellValue(colIndex, string.Empty);
		}

		public int CurrentRowIndex
		{
			get
			{
				return m_CurrentRowIndex;
			}
		}

		/// <summary>
		/// Row index in the table where the data cell will be written
		/// </summary>
		private int TableRowIndex
		{
			get
			{
				// For example, with 2 header rows and cursor 3, cells go to table row 5.
				return Table.NumberOfHeaderRows + m_CurrentRowIndex;
			}
		}
	}
}
