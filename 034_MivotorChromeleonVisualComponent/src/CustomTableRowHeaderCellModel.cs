/*
 * Supplies a grid cell model and renderer for a grouping grid's row headers that label each record
 * row with its one-based position in the table's records. The model only creates the renderer. The
 * renderer finds the display element for the painted row and draws the number itself for record
 * rows that are not being edited. When the number does not fit, the renderer widens the row header
 * column. Any other row falls back to the base header drawing.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;


namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    //--------------------------------------------------------------CustomTableRowHeaderCellModel
    [Serializable]
    public class CustomTableRowHeaderCellModel : GridTableRowHeaderCellModel
    {
        /// <summary>
        /// Creates a new instance of <see cref="CustomTableRowHeaderCellModel"/> from Serialization
        /// </summary>
        protected CustomTableRowHeaderCellModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {

        }

        public CustomTableRowHeaderCellModel(GridModel grid)
            : base(grid)
        {
        }

        public override GridCellRendererBase CreateRenderer(GridControlBase control)
        {
            // Each renderer is tied to the model that created it.
            return new CustomTableRowHeaderCellRenderer(control, this);
        }
    }

    //--------------------------------------------------------------CustomTableRowHeaderCellRenderer
    public class CustomTableRowHeaderCellRenderer : GridTableRowHeaderCellRenderer
    {
        /// <summary>
        /// Cached table control, filled lazily on first access through TableControl.
        /// </summary>
        private GridTableControl m_TableControl;

        protected GridTableControl TableControl
        {
            get
            {
                if (m_TableControl == null)
                {
                    m_TableControl = this.Grid;
                }
                return m_TableControl;
            }
        }

        public CustomTableRowHeaderCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
            : base(grid, cellModel)
        {
        }

        protected override void OnDrawDisplayText(Graphics g, Rectangle textRectangle, int rowIndex, int colIndex, GridStyleInfo style)
        {
            bool bIsDrawn = false;
            // The element is looked up by the table cell identity's row index, not by the rowIndex
            // argument, so style must be a GridTableCellStyleInfo or the cast throws.
            Element e = TableControl.Table.DisplayElements[((GridTableCellStyleInfo)style).CellIdentity.RowIndex];
            if (e != null && e.Kind == DisplayElementKind.Record && e.ParentRecord != null)
            {
                Record record = e.GetRecord();
                // A record in edit mode is left to the base drawing.
                if (record != null && !record.IsEditing)
                {
                    // When printing in black-and-white mode, the text is forced to black and
                    // ignores the style colour.
                    Color textColor = ((PrintingMode && Grid.Model.Properties.BlackWhite)) ? Color.Black : style.TextColor;
                    StringFormat stringFormat = new StringFormat();

                    stringFormat.LineAlignment = GridUtil.ConvertToStringAlignment(style.VerticalAlignment);
                    stringFormat.Alignment = GridUtil.ConvertToStringAlignment(style.HorizontalAlignment);
                    stringFormat.HotkeyPrefix = style.HotkeyPrefix;
                    stringFormat.Trimming = style.Trimming;
                    // Wrapping is turned off only when the style disables it; otherwise the
                    // default format flags stay.
                    if (!style.WrapText)
                    {
                        stringFormat.FormatFlags = StringFormatFlags.NoWrap;
                    }

                    // Overwriting style.Text makes the measuring and drawing below use the row
                    // number rather than the cell's own text.
                    style.Text = GetRowHeaderText(rowIndex, colIndex, style);

                    // Text width plus both horizontal margins, e.g. a number measuring 14 px with
                    // margins of 2 and 2 needs 18 px.
                    int requiredWidth = TextRenderer.MeasureText(style.Text, style.Font.GdipFont).Width + style.TextMargins.Left + style.TextMargins.Right;
                    // The header only grows, so it keeps the width of the widest number drawn so
                    // far; column 0 is refreshed so the header repaints at the new width.
                    if (TableControl.GroupingControl.TableOptions.RowHeaderWidth < requiredWidth)
                    {
                        TableControl.GroupingControl.TableOptions.RowHeaderWidth = requiredWidth;
                        TableControl.RefreshRange(GridRangeInfo.Col(0));
                    }

                    Brush TextBrush = new SolidBrush(textColor);
                    g.DrawString(style.Text, style.GdipFont, TextBrush, textRectangle, stringFormat);

                    bIsDrawn = true;
                    TextBrush.Dispose();
                }
            }

            // Non-record rows, rows without a parent record and edited records use the base text.
            if (!bIsDrawn)
            {
                base.OnDrawDisplayText(g, textRectangle, rowIndex, colIndex, style);
            }
        }

        protected virtual string GetRowHeaderText(int rowIndex, int colIndex, GridStyleInfo style)
        {
            Element e = TableControl.Table.DisplayElements[((GridTableCellStyleInfo)style).CellIdentity.RowIndex];
            if (e.IsRecord())
            {
                Record record = e.GetRecord();
                if (record != null)
                {
                    // A record at index 4 of Records shows "5".
                    return (TableControl.Table.Records.IndexOf(record) + 1).ToString();
                }
            }
            // Non-record elements get no label.
            return string.Empty;
        }
    }
}
