using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Common.GridExtensions.Syncfusion;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
	/// <summary>
	/// A specialized grid control for displaying a list of <see cref="InstrumentStatusItem"/> objects
	/// </summary>
	public class ProcedureInstrumentGrid : global::Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl
	{
		/// <summary>
		/// Creates an instance of the <see cref="ProcedureInstrumentGrid"/> class.
		/// </summary>
		public ProcedureInstrumentGrid()
		{
			CacheRecordValues = false;
			AllowResetTableDescriptorWhenDataSourceSetNull = false;
			TableDescriptor.ForceEmptyColumns = true;
		    // Cells never become current when clicked, which keeps the grid read-only in
		    // behaviour.
		    TableModel.Options.ActivateCurrentCellBehavior = GridCellActivateAction.None;

            TableModel.CellModels.Add(m_RowHeaderCellType, new GridRowHeaderCellModel(TableModel));
		}

	    /// <summary>
	    /// Gets the grid's instrument status collection.
	    /// </summary>
	    [Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public InstrumentStatusCollection InstrumentStatusCollection
		{
			get
			{
				if (m_InstrumentStatusCollection == null)
				{
					// The collection and its columns are created on first access, so the grid
					// stays empty until something reads this property.
					m_InstrumentStatusCollection = new InstrumentStatusCollection();
					// SetupGridColumns reads this property again; the field is already assigned
					// here, so that call returns the same collection instead of recursing.
					if (TableDescriptor.Columns.Count == 0)
					{
						SetupGridColumns();
					}
					// The data source is bound only after the columns exist, so the grid uses the
					// descriptors built by SetupGridColumns.
					DataSource = m_InstrumentStatusCollection;
				}
				return m_InstrumentStatusCollection;
			}
		}

		// overridden virtual functions

		/// <summary>
		/// The default implementation disposes the grid control and its resources.
		/// </summary>
		/// <param name="disposing">
		/// Set to <b>true</b> when explicitly called by your code or a Form's <see cref="M:System.Windows.Forms.Form.Dispose"/> method.
		/// <para>Set to <b>false</b> when being called from a finalizer.</para>
		/// </param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_LastColumnAutosizer != null)
				{
					// Detach must run before the grid goes away, as the note at its creation
					// requires.
					m_LastColumnAutosizer.Detach();
					m_LastColumnAutosizer = null;
				}
                if (m_InstrumentStatusCollection != null)
                {
					// The grid is unbound before the collection is disposed, so the grid does not
					// keep a reference to a disposed list.
					DataSource = null;
					m_InstrumentStatusCollection.Dispose();
					m_InstrumentStatusCollection = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// This function resizes the columns to fit their contents when the source list is reset.
		/// </summary>
		protected override void OnSourceListListChangedCompleted(TableListChangedEventArgs e)
		{
			base.OnSourceListListChangedCompleted(e);
			if (e.ListChangedType == ListChangedType.Reset)
			{
				// Column widths are refitted only on a full reset, not on single item changes.
				TableModel.ColWidths.ResizeToFit(GridRangeInfo.Table());
			}
		}

		/// <summary>
		/// This function makes sure that the cell tips are displayed as expected.
		/// </summary>
		protected override void OnQueryCellStyleInfo(GridTableCellStyleInfoEventArgs e)
		{
			// The tip list is filled during drawing, so a tip appears only after the text has been
			// drawn too wide at least once.
			if (e.TableCellIdentity != null && e.TableCellIdentity.Column != null && m_CellTips.Contains(e.Style.Text))
			{
				e.Style.CellTipText = e.Style.Text;
			}
			base.OnQueryCellStyleInfo(e);
		}

		/// <summary>
		/// Add the text to the cell-tip list, if the text is too long for the cell.
		/// </summary>
		protected override void OnTableControlDrawCellDisplayText(GridTableControlDrawCellDisplayTextEventArgs e)
		{
			base.OnTableControlDrawCellDisplayText(e);
			// Tips are keyed by text, not by cell, so equal text in two cells shares one entry,
			// and the cell measured last decides whether that text gets a tip.
			if (e.Inner.Graphics.MeasureString(e.Inner.DisplayText, e.Inner.Style.Font.GdipFont).Width > e.Inner.TextRectangle.Width)
			{
				if (!m_CellTips.Contains(e.Inner.Style.Text))
				{
					m_CellTips.Add(e.Inner.Style.Text);
				}
			}
			else
			{
				if (m_CellTips.Contains(e.Inner.Style.Text))
				{
					m_CellTips.Remove(e.Inner.Style.Text);
				}
			}
		}

		/// <summary>
		/// This function determines the text color for certain cells, depending on the state
		/// of the instrument in the record.
		/// </summary>
		protected override void OnTableControlPrepareViewStyleInfo(GridTableControlPrepareViewStyleInfoEventArgs e)
		{
			GridTableCellStyleInfo cell = e.Inner.Style as GridTableCellStyleInfo;
			if (
				cell != null &&
				cell.TableCellIdentity.DisplayElement != null &&
                cell.TableCellIdentity.DisplayElement.ParentRecord != null &&
				cell.TableCellIdentity.Column != null
			)
			{
				InstrumentStatusItem instrumentStatus = cell.TableCellIdentity.DisplayElement.ParentRecord.GetData() as InstrumentStatusItem;
				if (instrumentStatus != null)
				{
					// This sets the text colour of every record field cell from the row's status.
					e.Inner.Style.TextColor = instrumentStatus.StatusColor;
				}
			}
			base.OnTableControlPrepareViewStyleInfo(e);
		}

		/// <summary>
		/// This function allows us to override the border styling for each cell.
		/// </summary>
		protected override void OnTableControlDrawCell(GridTableControlDrawCellEventArgs e)
		{
			GridTableCellStyleInfo style = e.Inner.Style as GridTableCellStyleInfo;
			if (
                style != null && 
                style.TableCellIdentity != null && 
				style.TableCellIdentity.TableCellType == GridTableCellType.GroupCaptionCell
			)
			{
				// Group caption cells lose their top border before the base draws them.
				style.Borders.Top = GridBorder.Empty;
			}
			base.OnTableControlDrawCell(e);
		}

		/// <summary>
		/// This function adds a bitmap icon to the "InstrumentName" column, based on the
		/// image provided by the instrument status item record.
		/// </summary>
		protected override void OnTableControlCellDrawn(GridTableControlDrawCellEventArgs e)
		{
			// The icon is drawn after the base call, so it is painted over the cell's background
			// and text.
			base.OnTableControlCellDrawn(e);
			GridTableCellStyleInfo style = e.Inner.Style as GridTableCellStyleInfo;
			if (
                style != null &&
				style.TableCellIdentity.DisplayElement != null &&
                style.TableCellIdentity.DisplayElement.ParentRecord != null &&
                style.TableCellIdentity.Column != null &&
                style.TableCellIdentity.Column.Name == "InstrumentName"
			)
            {
                InstrumentStatusItem instrumentStatus = style.TableCellIdentity.DisplayElement.ParentRecord.GetData() as InstrumentStatusItem;
                if (instrumentStatus != null)
				{
					Image instrumentImage = instrumentStatus.InstrumentImage;
					if (instrumentImage != null)
					{
						Rectangle destRect = new Rectangle(
							e.Inner.Bounds.X + m_NameColumnLeftMargin,
							e.Inner.Bounds.Y + (e.Inner.Bounds.Height - instrumentImage.Height) / 2,
							instrumentImage.Width,
							instrumentImage.Height
						);
						e.Inner.Graphics.DrawImage(instrumentImage, destRect);
					}
				}
			}
		}

        // private functions

        private void SetupGridColumns()
		{
			TableDescriptor.Appearance.RowHeaderCell.CellType = m_RowHeaderCellType;
            TableDescriptor.Appearance.AnyRecordFieldCell.CellType = GridCellTypeName.Static;

			foreach (PropertyDescriptor childProperty in InstrumentStatusCollection.ItemProperties)
			{
				FieldDescriptor field = new FieldDescriptor(childProperty.Name);
				TableDescriptor.Fields.Add(field);

				GridColumnDescriptor col = new GridColumnDescriptor(field);
				col.HeaderText = childProperty.DisplayName;
				if (col.MappingName == "InstrumentName")
				{
					// The text starts after the left margin, the icon and a gap: 4 + 16 + 2 = 22
					// pixels. These values must match the drawing offset used in
					// OnTableControlCellDrawn.
					col.Appearance.AnyRecordFieldCell.TextMargins.Left = m_NameColumnLeftMargin + m_NameColumnImageWidth + m_NameColumnTextMargin;
				}
				TableDescriptor.Columns.Add(col);
			}
			if (m_LastColumnAutosizer == null)
			{
				// Note: MUST call Detach for this object when no longer needed
				m_LastColumnAutosizer = new GridLastColumnAutosizer(this);
			}
		}

		// private data

		private static readonly int m_NameColumnLeftMargin = 4;
		private static readonly int m_NameColumnImageWidth = 16;
		private static readonly int m_NameColumnTextMargin = 2;
		private static readonly string m_RowHeaderCellType = "GridRowHeader";

		private InstrumentStatusCollection m_InstrumentStatusCollection;
		private List<string> m_CellTips = new List<string>();
		private GridLastColumnAutosizer m_LastColumnAutosizer;
	}
}
