/*
 * Builds the modal dialogs the spreadsheet control shows: a base form with label-and-control rows
 * above OK and Cancel, dialogs for sheet name, column width, row height and insert or delete
 * direction, and an ISheetDialogs implementation for cell formatting, object colours and find or
 * replace. Each dialog is built, shown with ShowDialog and disposed by its caller, which reads the
 * typed properties only after an OK result. SheetDialogs always works on the workbook's current
 * sheet at the time of the call. It casts that sheet and its object renderer to Sheet and
 * GraphicalObjectRenderer to reach the engine's cells and objects.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using FormulaOneLib;

namespace Mivotor.Common.Controls.SpreadsheetControl
{
    /// <summary>A small dialog of labelled fields with OK and Cancel, laid out by code.</summary>
    public class SpreadsheetDialog : Form
    {
        /// <summary>
        /// Two-column grid that AddField fills one row at a time; RowCount doubles as the index of
        /// the next free row.
        /// </summary>
        private readonly TableLayoutPanel m_Fields;

        public SpreadsheetDialog(string title)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            m_Fields = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(8) };
            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Bottom, Padding = new Padding(8) };
            // A button with a DialogResult closes the modal form with that result, so no click
            // handlers are needed. Because the flow runs right to left and Cancel is added first,
            // OK ends up to its left.
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, AutoSize = true };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, AutoSize = true };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            // Enter presses OK and Escape presses Cancel.
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.Add(m_Fields);
            Controls.Add(buttons);
        }

        /// <summary>
        /// The label goes in column 0 and the control in column 1 of the same row, because RowCount
        /// is incremented only after both are placed. A control narrower than 160 pixels is widened
        /// to 160, and it is returned typed so a subclass can store it in one statement.
        /// </summary>
        protected T AddField<T>(string label, T control) where T : Control
        {
            m_Fields.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left }, 0, m_Fields.RowCount);
            control.Width = Math.Max(control.Width, 160);
            m_Fields.Controls.Add(control, 1, m_Fields.RowCount++);
            return control;
        }
    }

    /// <summary>Asks for a new name of a sheet; OK only with a name the sheet could take.</summary>
    public class EditSheetName : SpreadsheetDialog
    {
        private readonly TextBox m_Name;
        private readonly ISheet m_Sheet;

        public EditSheetName(ISheet sheet)
            : base("Rename Sheet")
        {
            m_Sheet = sheet;
            m_Name = AddField("Name:", new TextBox { Text = sheet.Name, MaxLength = Sheet.MaxNameLength });
        }

        public string SheetName
        {
            get { return m_Name.Text.Trim(); }
        }

        /// <summary>
        /// Validates only when closing with OK; a cancel, or a name exactly equal to the current
        /// one, closes at once. An empty name, or one matching another sheet while ignoring case,
        /// shows a message and sets e.Cancel so the dialog stays open. Example: with sheets "Data"
        /// and "Sum", renaming "Data" to "data" passes because the sheet itself is excluded, while
        /// " SUM " fails after trimming.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (DialogResult != DialogResult.OK || SheetName == m_Sheet.Name)
                return;
            bool taken = m_Sheet.Workbook.Sheets.Any(s => s != m_Sheet && string.Equals(s.Name, SheetName, StringComparison.OrdinalIgnoreCase));
            if (SheetName.Length == 0 || taken)
            {
                MessageBox.Show(this, taken ? "The workbook already has a sheet of this name." : "A sheet name cannot be empty.", Text);
                e.Cancel = true;
            }
        }
    }

    /// <summary>Asks for the width of columns (characters of the standard font).</summary>
    public class EditColumnWidth : SpreadsheetDialog
    {
        private readonly NumericUpDown m_Width;
        private readonly CheckBox m_Default;

        public EditColumnWidth(double width, bool defaultWidth)
            : base("Column Width")
        {
            // Minimum and Maximum are set before Value, and the width is clamped into 0–255
            // because NumericUpDown rejects a value outside its range; 300 shows as 255 and -1 as
            // 0.
            m_Width = AddField("Width:", new NumericUpDown { Minimum = 0, Maximum = 255, DecimalPlaces = 2, Value = (decimal)Math.Max(0, Math.Min(255, width)) });
            m_Default = AddField("Standard width:", new CheckBox { Checked = defaultWidth, AutoSize = true });
        }

        public double ColumnWidth
        {
            get { return (double)m_Width.Value; }
        }

        public bool DefaultWidth
        {
            get { return m_Default.Checked; }
        }
    }

    /// <summary>Asks for the height of rows (points).</summary>
    public class EditRowHeight : SpreadsheetDialog
    {
        private readonly NumericUpDown m_Height;

        public EditRowHeight(double height)
            : base("Row Height")
        {
            // Same clamping as the width dialog with 409 as the top, so a height of 500 shows as
            // 409.
            m_Height = AddField("Height:", new NumericUpDown { Minimum = 0, Maximum = 409, DecimalPlaces = 2, Value = (decimal)Math.Max(0, Math.Min(409, height)) });
        }

        public double RowHeight
        {
            get { return (double)m_Height.Value; }
        }
    }

    /// <summary>Asks whether cells are inserted (deleted) by moving the cells below or to the right, or whole rows or columns.</summary>
    public class InsertDeleteCells : SpreadsheetDialog
    {
        public enum Mode
        {
            Insert,
            Delete,
        }

        private readonly RadioButton[] m_Choices;
        /// <summary>
        /// Parallel by index to the option texts in the constructor for both modes: down or up,
        /// right or left, entire row, entire column.
        /// </summary>
        private static readonly ShiftType[] s_Shifts = { ShiftType.Vertical, ShiftType.Horizontal, ShiftType.ShiftRow, ShiftType.ShiftColumn };

        public InsertDeleteCells(Mode mode)
            : base(mode == Mode.Insert ? "Insert" : "Delete")
        {
            string[] texts = mode == Mode.Insert
                ? new[] { "Shift cells down", "Shift cells right", "Entire row", "Entire column" }
                : new[] { "Shift cells up", "Shift cells left", "Entire row", "Entire column" };
            // All radio buttons share the field panel, so WinForms lets only one be checked at a
            // time. The first starts checked, so a choice is always set. Their labels are empty.
            m_Choices = texts.Select((t, i) => AddField(string.Empty, new RadioButton { Text = t, Checked = i == 0, AutoSize = true })).ToArray();
        }

        public ShiftType ShiftType
        {
            // Maps the checked button's index through s_Shifts, so "Entire row" at index 2 gives
            // ShiftType.ShiftRow.
            get { return s_Shifts[Array.FindIndex(m_Choices, c => c.Checked)]; }
        }
    }

    /// <summary>The dialogs that format the current sheet's selection and find or replace its texts.</summary>
    internal sealed class SheetDialogs : ISheetDialogs
    {
        private readonly Workbook m_Workbook;

        public SheetDialogs(Workbook workbook)
        {
            m_Workbook = workbook;
        }

        private ICellRenderer Cells
        {
            get { return m_Workbook.CurrentSheet.CellRenderer; }
        }

        /// <summary>
        /// Apply runs only after OK, and only then can the result be true; on cancel the cells stay
        /// unchanged.
        /// </summary>
        public bool ShowCellFormatDialog(FormatCellsDialogPages pages, FormatCellsDialogPages selectPage)
        {
            using (var dialog = new CellFormatDialog(Cells, pages))
                return dialog.ShowDialog(m_Workbook.Control) == DialogResult.OK && dialog.Apply();
        }

        /// <summary>
        /// Shows a plain colour picker rather than format pages. With the Line flag in selectPage,
        /// the colour becomes each selected object's line colour. Otherwise it becomes the fill
        /// colour, with FillPattern set to 1. The result is true only if at least one selected
        /// object still exists, and the workbook is redrawn either way.
        /// </summary>
        public bool ShowObjectFormatDialog(FormatObjectDialogPages pages, FormatObjectDialogPages selectPage)
        {
            using (var colors = new ColorDialog())
            {
                if (colors.ShowDialog(m_Workbook.Control) != DialogResult.OK)
                    return false;
                var sheet = (Sheet)m_Workbook.CurrentSheet;
                IList<string> selected = ((GraphicalObjectRenderer)sheet.GraphicalObjectRenderer).Selected;
                var marked = sheet.Engine.Objects.Where(o => selected.Contains(o.Id)).ToList();
                foreach (F1Object obj in marked)
                {
                    if ((selectPage & FormatObjectDialogPages.Line) != 0)
                        obj.LineColor = colors.Color;
                    else
                    {
                        obj.FillPattern = 1;
                        obj.FillForeColor = colors.Color;
                    }
                }
                m_Workbook.Invalidate();
                return marked.Count > 0;
            }
        }

        public void ShowFindDialog()
        {
            using (var dialog = new FindReplaceDialog(false))
            {
                if (dialog.ShowDialog(m_Workbook.Control) == DialogResult.OK)
                    Find(dialog.FindText, null);
            }
        }

        public void ShowReplaceDialog()
        {
            using (var dialog = new FindReplaceDialog(true))
            {
                if (dialog.ShowDialog(m_Workbook.Control) == DialogResult.OK)
                    Find(dialog.FindText, dialog.ReplaceText);
            }
        }

        /// <summary>Selects the first cell after the active one whose entry holds the text; with a replacement, replaces it in all cells.</summary>
        private void Find(string text, string replacement)
        {
            if (string.IsNullOrEmpty(text))
                return;
            var sheet = (Sheet)m_Workbook.CurrentSheet;
            // Compares against each cell's entry form from EntryOf, ignoring case in the current
            // culture, so a formula cell shown as "=SUM(A1:A3)" matches "sum".
            var matches = sheet.Engine.Cells.Where(c => EntryOf(c.Item3).IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0).ToList();
            // A non-null replacement, even an empty one, means replace mode. Every matching cell
            // gets its rewritten entry through SetValue, and the selection is left alone.
            if (replacement != null)
            {
                foreach (var match in matches)
                    sheet.CellRenderer.SetValue(match.Item1, match.Item2, EntryOf(match.Item3).Replace(text, replacement));
                return;
            }
            CellRange active = sheet.CellRenderer.Selection;
            // Item1 is compared with the row and Item2 with the column. The first match in the
            // engine's order that lies on a later row, or to the right on the active row, is
            // taken; otherwise the first match overall, so the search wraps. Example: active (3,2)
            // with matches (1,5) and (3,4) selects (3,4), while active (3,4) selects (1,5).
            var next = matches.FirstOrDefault(c => c.Item1 > active.Top || c.Item1 == active.Top && c.Item2 > active.Left) ?? matches.FirstOrDefault();
            if (next != null)
            {
                sheet.CellRenderer.Selection = new CellRange(next.Item2, next.Item1);
                sheet.CellRenderer.ShowActiveCell();
            }
        }

        private static string EntryOf(F1Cell cell)
        {
            // A formula cell reads as "=" plus its formula; otherwise the value is formatted in
            // the current culture, and a null result becomes empty so IndexOf and Replace never
            // get null.
            return cell.Formula != null ? "=" + cell.Formula : Convert.ToString(cell.Value, CultureInfo.CurrentCulture) ?? string.Empty;
        }

        private sealed class FindReplaceDialog : SpreadsheetDialog
        {
            private readonly TextBox m_Find;
            private readonly TextBox m_Replace;

            public FindReplaceDialog(bool replace)
                : base(replace ? "Replace" : "Find")
            {
                m_Find = AddField("Find what:", new TextBox());
                if (replace)
                    m_Replace = AddField("Replace with:", new TextBox());
            }

            public string FindText
            {
                get { return m_Find.Text; }
            }

            public string ReplaceText
            {
                // Null in find mode, which is how Find tells the two modes apart.
                get { return m_Replace == null ? null : m_Replace.Text; }
            }
        }

        /// <summary>Number format, font, alignment and wrap of the selection, as the pages ask.</summary>
        private sealed class CellFormatDialog : SpreadsheetDialog
        {
            private readonly ICellRenderer m_Cells;
            private readonly TextBox m_NumberFormat;
            private readonly ComboBox m_Alignment;
            private readonly CheckBox m_Wrap;
            private readonly Button m_FontButton;
            private Font m_Font;

            public CellFormatDialog(ICellRenderer cells, FormatCellsDialogPages pages)
                : base("Format Cells")
            {
                m_Cells = cells;
                // Each group of fields exists only when its page flag is set; the others stay null
                // and Apply skips them.
                if ((pages & FormatCellsDialogPages.Number) != 0)
                    m_NumberFormat = AddField("Number format:", new TextBox { Text = cells.NumberFormat });
                if ((pages & FormatCellsDialogPages.Alignment) != 0)
                {
                    m_Alignment = AddField("Horizontal:", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
                    m_Alignment.Items.AddRange(new object[] { CellHorizontalAlign.General, CellHorizontalAlign.Left, CellHorizontalAlign.Center, CellHorizontalAlign.Right });
                    // Undefined is shown as General. If the current alignment is none of the four
                    // listed, SelectedIndex stays -1 and is reset to 0, so Apply's cast always has
                    // an item.
                    m_Alignment.SelectedItem = cells.HorizontalCellAlign == CellHorizontalAlign.Undefined ? CellHorizontalAlign.General : cells.HorizontalCellAlign;
                    if (m_Alignment.SelectedIndex < 0)
                        m_Alignment.SelectedIndex = 0;
                    // Created together with the alignment box, which is why Apply reads it without
                    // its own null check.
                    m_Wrap = AddField("Wrap text:", new CheckBox { Checked = cells.WordWrap, AutoSize = true });
                }
                if ((pages & FormatCellsDialogPages.Font) != 0)
                {
                    m_Font = cells.Font;
                    m_FontButton = AddField("Font:", new Button { Text = m_Font.Name + ", " + m_Font.SizeInPoints, AutoSize = true });
                    // The chosen font is only kept in m_Font and shown on the button as name and
                    // point size, such as "Arial, 10"; the cells change only in Apply.
                    m_FontButton.Click += (sender, e) =>
                    {
                        using (var fonts = new FontDialog { Font = m_Font })
                        {
                            if (fonts.ShowDialog(this) == DialogResult.OK)
                            {
                                m_Font = fonts.Font;
                                m_FontButton.Text = m_Font.Name + ", " + m_Font.SizeInPoints;
                            }
                        }
                    };
                }
            }

            public bool Apply()
            {
                // Writes back only the groups that were shown. Apply always returns true, so
                // ShowCellFormatDialog's result rests on the OK alone.
                if (m_NumberFormat != null)
                    m_Cells.NumberFormat = m_NumberFormat.Text;
                if (m_Alignment != null)
                {
                    m_Cells.HorizontalCellAlign = (CellHorizontalAlign)m_Alignment.SelectedItem;
                    m_Cells.WordWrap = m_Wrap.Checked;
                }
                if (m_FontButton != null)
                    m_Cells.Font = m_Font;
                return true;
            }
        }
    }
}
