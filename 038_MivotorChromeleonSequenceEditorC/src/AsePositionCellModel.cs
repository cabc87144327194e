/*
 * Provides a combo-box cell type for whole-number positions: the model fills the drop-down with
 * each integer in the cell style's validation range and creates the renderer, which adds a tooltip
 * stating that range.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.SequenceEditorControl.Properties;
using Syncfusion.Windows.Forms.Grid;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
	// ReSharper disable UnusedMember.Global
	internal class AsePositionCellModel : GridComboBoxCellModel
	{
		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		protected AsePositionCellModel(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
		public AsePositionCellModel(GridModel grid) : base(grid)
		{
			// Double-clicking does not step the selection to the next list item.
			AllowDoubleClickChangeSelectedIndex = false;
		}

		public override GridCellRendererBase CreateRenderer(GridControlBase control)
		{
			return new AsePositionCellRenderer(control, this);
		}

		// ReSharper disable once OptionalParameterHierarchyMismatch
		public override void FillWithChoices(ListBox listBox, GridStyleInfo style, out bool exclusive)
		{
			exclusive = false;
			listBox.BeginUpdate();
			listBox.Items.Clear();
			// Minimum and maximum are cast to int and both are included, e.g. 1 to 5 gives a count
			// of 5 and items 1..5; a maximum below the minimum gives a negative count, which
			// Enumerable.Range rejects.
			listBox.Items.AddRange(Enumerable.Range((int)style.ValidateValue.Minimum, (int)(style.ValidateValue.Maximum - style.ValidateValue.Minimum + 1)).Cast<object>().ToArray());
			listBox.EndUpdate();
		}
	}

	internal class AsePositionCellRenderer : GridComboBoxCellRenderer
	{
		public AsePositionCellRenderer(GridControlBase grid, GridCellModelBase cellModel) : base(grid, cellModel)
		{
		}

		public override void OnPrepareViewStyleInfo(GridPrepareViewStyleInfoEventArgs e)
		{
			var gridStyleInfo = e.Style as Syncfusion.Windows.Forms.Grid.Grouping.GridTableCellStyleInfo;
			// Fills the resource format with the lower-cased column header, the minimum and the
			// maximum; the style must be a grouping table cell style, otherwise the cast yields
			// null.
			gridStyleInfo.CellTipText = string.Format(CultureInfo.CurrentCulture, Resources.AsePositionTooltipFormat, gridStyleInfo.TableCellIdentity.Column.HeaderText.ToLower(), (int)gridStyleInfo.ValidateValue.Minimum, (int)gridStyleInfo.ValidateValue.Maximum);
			base.OnPrepareViewStyleInfo(e);
		}
	}
}
