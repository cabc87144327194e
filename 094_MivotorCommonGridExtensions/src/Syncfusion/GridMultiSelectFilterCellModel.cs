/*
 * Supplies a filter bar cell type for grouping grids: the model holds which columns get a checked
 * value list, and it creates the renderer that draws the cell and handles its click. On a click
 * the renderer reads the column's current record filter and shows a drop-down under the cell,
 * holding either a text box or a checked list. When that drop-down closes, the column's record
 * filter is replaced with one built from the input. The filter is keyed by the column's mapping
 * name, falling back to its name, while the choice of drop-down goes by the column name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;
using global::Syncfusion.Grouping;
using global::Syncfusion.Windows.Forms.Grid;
using global::Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.Common.GridExtensions.Syncfusion
{
    /// <summary>
    /// The filter bar cell type of the grouping grids: a click lists the column's values with check boxes;
    /// the records shown are those whose value is one of the checked ones (all when none is checked).
    /// Once columns are named as drop-down columns (<see cref="AddDropDownColumn"/>), only those list their
    /// values; a click on another column's filter cell asks for a text its records' values must contain.
    /// </summary>
    [Serializable]
    public class GridMultiSelectFilterCellModel : GridStaticCellModel
    {
        public GridMultiSelectFilterCellModel(GridModel grid)
            : base(grid)
        {
        }

        protected GridMultiSelectFilterCellModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Column names added through AddDropDownColumn; while the set is empty, every column
        /// counts as a drop-down column.
        /// </summary>
        private readonly HashSet<string> m_DropDownColumns = new HashSet<string>();

        /// <summary>Makes the filter cell of the column <paramref name="name"/> list the column's values.</summary>
        public void AddDropDownColumn(string name)
        {
            m_DropDownColumns.Add(name);
        }

        /// <summary>Whether the filter cell of the column <paramref name="name"/> lists the column's values.</summary>
        public bool IsDropDownColumn(string name)
        {
            // With an empty set this is true for any name; after AddDropDownColumn("State") it is
            // true for State and false for every other column.
            return m_DropDownColumns.Count == 0 || m_DropDownColumns.Contains(name);
        }

        public override GridCellRendererBase CreateRenderer(GridControlBase control)
        {
            return new GridMultiSelectFilterCellRenderer(control, this);
        }
    }

    public class GridMultiSelectFilterCellRenderer : GridStaticCellRenderer
    {
        public GridMultiSelectFilterCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
            : base(grid, cellModel)
        {
        }

        protected override void OnDraw(Graphics g, Rectangle clientRectangle, int rowIndex, int colIndex, GridStyleInfo style)
        {
            // The base draws the cell's text in the cell minus its 14 rightmost pixels, and a
            // marker glyph is drawn centered in that strip, so the text never runs under it.
            base.OnDraw(g, Rectangle.FromLTRB(clientRectangle.Left, clientRectangle.Top, clientRectangle.Right - 14, clientRectangle.Bottom), rowIndex, colIndex, style);
            TextRenderer.DrawText(g, "\u25BE", style.GdipFont, Rectangle.FromLTRB(clientRectangle.Right - 14, clientRectangle.Top, clientRectangle.Right, clientRectangle.Bottom),
                SystemColors.ControlText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        /// <summary>Shows the column's values to check; closing the list sets the column's record filter.</summary>
        protected override void OnClick(int rowIndex, int colIndex, MouseEventArgs e)
        {
            var tableControl = Grid as GridTableControl;
            GridColumnDescriptor column = tableControl == null ? null : tableControl.TableDescriptor.ColIndexToColumn(colIndex);
            if (column == null)
            {
                return;
            }
            // The record filter is looked up and replaced under this field name, so both branches
            // below remove and add the same entry.
            string field = column.MappingName ?? column.Name;
            RecordFilterDescriptorCollection filters = tableControl.TableDescriptor.RecordFilters;
            RecordFilterDescriptor current = filters[field];
            Rectangle cellBounds = Grid.RangeInfoToRectangle(GridRangeInfo.Cell(rowIndex, colIndex));
            var model = (GridMultiSelectFilterCellModel)Model;
            if (!model.IsDropDownColumn(column.Name))
            {
                // Rebuilds the box's text from an existing filter by trimming the wildcards from
                // each condition's value, so a filter Like *abc* shows as abc.
                string currentText = current == null ? string.Empty : string.Join(string.Empty, current.Conditions.Select(c => Convert.ToString(c.CompareValue).Trim('*')));
                // The box is at least 120 pixels wide, or the column's width when that is larger.
                var textBox = new ToolStripTextBox { Text = currentText, AutoSize = false, Width = Math.Max(120, Grid.Model.ColWidths[colIndex]) };
                var textDropDown = new ToolStripDropDown { Padding = Padding.Empty };
                textDropDown.Items.Add(textBox);
                textBox.KeyDown += (sender, args) =>
                {
                    if (args.KeyCode == Keys.Enter)
                    {
                        textDropDown.Close();
                    }
                };
                // Closed fires however the drop-down closes (Enter or a click elsewhere), so every
                // close applies the box's text: an empty box just removes the filter, and any
                // other text becomes one Like condition with wildcards on both sides.
                textDropDown.Closed += (sender, args) =>
                {
                    filters.Remove(field);
                    if (textBox.Text.Length > 0)
                    {
                        filters.Add(new RecordFilterDescriptor(field, new[] { new FilterCondition(FilterCompareOperator.Like, "*" + textBox.Text + "*") }));
                    }
                };
                textDropDown.Show(Grid, new Point(cellBounds.Left, cellBounds.Bottom));
                return;
            }
            // Checked state is compared as strings, matching the string keys that the values are
            // grouped by below.
            var checkedValues = new HashSet<string>(current == null ? Enumerable.Empty<string>() : current.Conditions.Select(c => Convert.ToString(c.CompareValue)));
            // Distinct values by their string form, with null values skipped, ordered
            // case-insensitively; each group keeps the record values, so the filter can compare
            // against a value of the field's own type.
            var values = tableControl.Table.UnsortedRecords.Select(r => r.GetValue(field)).Where(v => v != null)
                .GroupBy(v => Convert.ToString(v)).OrderBy(g => g.Key, StringComparer.CurrentCultureIgnoreCase).ToList();
            var list = new CheckedListBox { CheckOnClick = true, BorderStyle = BorderStyle.None, IntegralHeight = false };
            foreach (var value in values)
            {
                list.Items.Add(value.Key, checkedValues.Contains(value.Key));
            }
            // The height fits the rows plus 4 pixels, at least one row and at most 200 pixels:
            // with 16-pixel rows, 3 values give 52, and 20 values would give 324, capped at 200.
            list.Size = new Size(Math.Max(120, Grid.Model.ColWidths[colIndex]), Math.Min(200, Math.Max(1, values.Count) * list.ItemHeight + 4));
            var host = new ToolStripControlHost(list) { AutoSize = false, Size = list.Size };
            var dropDown = new ToolStripDropDown { Padding = Padding.Empty };
            dropDown.Items.Add(host);
            dropDown.Closed += (sender, args) =>
            {
                filters.Remove(field);
                // Item i of the list is values[i], since the items were added in that order, so
                // the checked indexes pick their groups. Each checked group adds an Equals
                // condition on its first value, and with none checked the column is left
                // unfiltered.
                FilterCondition[] conditions = values.Where((v, i) => list.GetItemChecked(i))
                    .Select(v => new FilterCondition(FilterCompareOperator.Equals, v.First())).ToArray();
                if (conditions.Length > 0)
                {
                    filters.Add(new RecordFilterDescriptor(field, conditions));
                }
            };
            Rectangle bounds = Grid.RangeInfoToRectangle(GridRangeInfo.Cell(rowIndex, colIndex));
            dropDown.Show(Grid, new Point(bounds.Left, bounds.Bottom));
        }
    }
}
