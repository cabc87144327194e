/*
 * Stands in for a report table whose type id is not recognised. It keeps the stored cell content
 * and size so the table can be written back, but it shows only a red warning naming the type id.
 * The first render snapshots every row, blanks cells that have no formula, and writes the warning
 * into cell (0,0). Around serialization, the snapshot is put back before saving and the values are
 * blanked again afterwards. The size comes from ReadFrom or the CM6 data and must be set before
 * the first render, because SetSize throws once a snapshot exists.
 */
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Common.ReportFormula;
using System;
using System.Drawing;
using System.Globalization;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;
using Mivotor.Common.LogicUtil.Commands;
using System.Xml;
using Mivotor.Common;
using Mivotor.Chromeleon.Help;
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Unknown
{
	internal class UnknownReportTable : ReportTableBase, IRequiresSpreadsheetSerializationPreparation
	{
		/// <summary>
		/// ReadFrom reads the stored size under this same key, but it uses its own copy of the
		/// literal, so both must stay equal.
		/// </summary>
		public static string TableSizeForUnknownReportTable = "TableSizeForUnknownReportTable";
		private string m_TableTypeId;
		/// <summary>
		/// The default of 20 columns is also the fallback width in ReadFrom and the fixed width in
		/// DeserializeCM6Data.
		/// </summary>
		private int m_ColumnCount = 20;
		private int m_RowCount;
		private int m_HeaderRowCount;
		private int m_FooterRowCount;
		private string m_ShortTableName;
		private CellRangeContent m_ContentBeforeModification;
		/// <summary>
		/// This is true only when ReadFrom found a stored size. WriteTo hands it to the base
		/// WriteTo overload as that call's flag.
		/// </summary>
		private bool m_IsCorrectSizeKnown;
		protected override string TableType
		{
			get
			{
				return this.m_TableTypeId;
			}
		}
		protected override string ShortTableName
		{
			get
			{
				// A null or empty short name falls back to the base name.
				if (string.IsNullOrEmpty(this.m_ShortTableName))
				{
					return base.ShortTableName;
				}
				return this.m_ShortTableName;
			}
		}
		protected override int NumberOfColumns
		{
			get
			{
				return this.m_ColumnCount;
			}
		}
		protected override int NumberOfHeaderRows
		{
			get
			{
				return this.m_HeaderRowCount;
			}
		}
		protected override int NumberOfFooterRows
		{
			get
			{
				return this.m_FooterRowCount;
			}
		}
		private CellRange ClearableRange
		{
			get
			{
				// This is all columns of row 0 only. With 20 columns it covers cells (0,0) to
				// (19,0), which are the cells the warning row clears.
				return new CellRange(0, 0, this.NumberOfColumns - 1, 0);
			}
		}
		public bool IsCorrectSizeKnown
		{
			get
			{
				return this.m_IsCorrectSizeKnown;
			}
		}
		public UnknownReportTable(string tableTypeId) : this(tableTypeId, null, Guid.NewGuid())
		{
		}
		public UnknownReportTable(string tableTypeId, string shortTableName) : this(tableTypeId, shortTableName, Guid.NewGuid())
		{
		}
		public UnknownReportTable(string tableTypeId, Guid tableGuid) : this(tableTypeId, null, tableGuid)
		{
		}
		public UnknownReportTable(string tableTypeId, string shortTableName, Guid tableGuid)
		{
			this.m_TableTypeId = tableTypeId;
			this.m_ShortTableName = shortTableName;
			base.TableGuid = tableGuid;
		}
		protected override void DoRender()
		{
			base.DoRender();
			if (this.m_ContentBeforeModification == null)
			{
				// The first render snapshots all rows (the values below are blanked, and the warning
				// overwrites the first row) before anything is cleared. The null check makes this
				// happen once, so later renders never snapshot the warning itself.
				this.m_ContentBeforeModification = this.Renderer.SaveCellContents(new CellRange(0, 0, this.NumberOfColumns - 1, Math.Max(this.NumberOfRows, 1) - 1), ContentOption.Formula | ContentOption.Data | ContentOption.NumberFormat | ContentOption.ColorsAndFonts, false);
				this.ClearValues();
			}
			// The warning is drawn on every render, after base.DoRender has filled the cells
			// again.
			this.RenderWarningMessage();
		}
		private void RenderWarningMessage()
		{
			// Row 0 is cleared first so that no stored value stays beside the warning. Then the
			// font of cell (0,0) is set to red and the formatted text is written there.
			this.Renderer.ClearRange(this.ClearableRange, ClearOption.AllValues);
			string value = string.Format(CultureInfo.CurrentCulture, Resources.ERR_UNKNOWN_REPORT_TABLE_WARNING, this.m_TableTypeId);
			this.Renderer.SetFontColor(new CellRange(0, 0, 0, 0), Color.Red);
			this.Renderer.SetValue(0, 0, value);
		}
		/// <summary>
		/// Only cells without a formula are blanked, so formulas stay in place. The blanked values
		/// still live in the snapshot and come back in PrepareForSerialization.
		/// </summary>
		private void ClearValues()
		{
			for (int i = 0; i < this.NumberOfRows; i++)
			{
				for (int j = 0; j < this.NumberOfColumns; j++)
				{
					string formula = this.Renderer.GetFormula(i, j);
					if (string.IsNullOrEmpty(formula))
					{
						this.Renderer.SetValue(i, j, string.Empty);
					}
				}
			}
		}
		/// <summary>
		/// Before saving, the snapshot is put back so the stored table keeps the original rows
		/// rather than the warning.
		/// </summary>
		void IRequiresSpreadsheetSerializationPreparation.PrepareForSerialization()
		{
			if (this.m_ContentBeforeModification != null)
			{
				this.Renderer.RestoreCellContents(this.m_ContentBeforeModification);
			}
		}
		/// <summary>
		/// After saving, the restored values are blanked and the warning is shown again. It is
		/// skipped if nothing was ever snapshotted, because then nothing was restored.
		/// </summary>
		void IRequiresSpreadsheetSerializationPreparation.UndoPrepareForSerialization()
		{
			if (this.m_ContentBeforeModification != null)
			{
				this.ClearValues();
				this.RenderWarningMessage();
			}
		}
		public override void ReadFrom(ICmSerializationSource source)
		{
			base.ReadFrom(source);
			Size size;
			if (source.ReadSize("TableSizeForUnknownReportTable", out size))
			{
				// For example, a stored size of 5 x 8 gives 5 columns and 8 rows, and SetSize puts
				// every row beyond the body rows into the header. The size is marked as correct.
				this.SetSize(size.Width, size.Height, true);
				return;
			}
			// When no stored size exists, the table gets 20 columns and exactly the body row
			// count, so there are 0 header rows and the size is marked as not known.
			this.SetSize(20, this.NumberOfBodyRows, false);
		}
		public override void WriteTo(ICmSerializationTarget target)
		{
			this.WriteTo(target, this.IsCorrectSizeKnown);
		}
		protected override void DeserializeCM6Data(XmlNode node)
		{
			// The CM6 path reads the header and footer counts from XML and sums them with the body
			// rows. It fixes the width at 20 and leaves m_IsCorrectSizeKnown as it was.
			base.DeserializeCM6Data(node);
			this.m_HeaderRowCount = ReadXmlUtilities.GetInt(node, "Header");
			this.m_FooterRowCount = ReadXmlUtilities.GetInt(node, "Footer");
			this.m_RowCount = this.m_HeaderRowCount + this.m_FooterRowCount + this.NumberOfBodyRows;
			this.m_ColumnCount = 20;
		}
		private void SetSize(int width, int height, bool isCorrect)
		{
			// The snapshot range was fixed by the old size, so resizing after the first render is
			// refused.
			if (this.m_ContentBeforeModification != null)
			{
				throw new InvalidOperationException("the size of the unknown report table can't be changed anymore, because it was already used");
			}
			this.m_ColumnCount = width;
			this.m_RowCount = height;
			// The footer is always 0 and every non-body row counts as header. Height 10 with 7
			// body rows gives 3 header rows, and height 5 with 7 body rows gives 0.
			this.m_HeaderRowCount = Math.Max(0, this.m_RowCount - this.NumberOfBodyRows);
			this.m_FooterRowCount = 0;
			this.m_IsCorrectSizeKnown = isCorrect;
		}
		protected override IReportObject CreateReportContext()
		{
			return null;
		}
	}
}
