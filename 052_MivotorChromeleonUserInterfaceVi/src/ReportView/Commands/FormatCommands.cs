/*
 * Undoable formatting commands for report tables. FormatCellsCommand is a template: DoExecute runs
 * the subclass's ApplyFormat on the table's renderer between BeginFormatUpdate and
 * FinishedFormatUpdate, then flags the visualization as modified. BuildInverseCommand snapshots
 * the selection's current attributes into a RestoreCellAttributesCommand, whose own inverse
 * snapshots that range again, so undo and redo can alternate. Each subclass only stores its
 * argument, sets its Name and names its restore. ChangeShowFormulasCommand acts on the whole
 * report view and builds its inverse itself.
 */
using System;
using System.Drawing;
using System.Globalization;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.TableCommands;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Commands
{
    /// <summary>
    /// Formats the selected cells of the current table. Its undo restores the formats (alignment,
    /// borders, font, colors, number format) the cells had before it first ran.
    /// </summary>
    internal abstract class FormatCellsCommand : TableCommand
    {
        /// <summary>
        /// Name given to the RestoreCellAttributesCommand that undoes this command.
        /// </summary>
        protected abstract string RestoreName { get; }

        /// <summary>
        /// Runs inside the format-update bracket and acts on the renderer's current selection.
        /// </summary>
        protected abstract void ApplyFormat(ICellRenderer renderer);

        protected override void DoExecute(IReportTable table)
        {
            // GetRenderer comes first, so a null table or a missing renderer throws before any
            // update begins.
            ICellRenderer renderer = GetRenderer(table);
            table.BeginFormatUpdate();
            try
            {
                ApplyFormat(renderer);
            }
            finally
            {
                // The finally block pairs FinishedFormatUpdate with BeginFormatUpdate even when
                // ApplyFormat throws.
                table.FinishedFormatUpdate();
            }
            // Reached only when ApplyFormat succeeded.
            MarkModified(table);
        }

        protected override TableCommand BuildInverseCommand(IReportTable table)
        {
            ICellRenderer renderer = GetRenderer(table);
            table.BeginFormatUpdate();
            try
            {
                // The range and attributes are taken from the selection at the moment the inverse
                // is built. The restore later targets this range even if the selection has
                // changed.
                CellRange range = renderer.Selection;
                // The return sits inside try, and the finally block still closes the update.
                return new RestoreCellAttributesCommand(RestoreName, range, renderer.SaveCellAttributes(range, false));
            }
            finally
            {
                table.FinishedFormatUpdate();
            }
        }

        /// <summary>
        /// Shared by all commands here. A null table throws ArgumentNullException; a table without
        /// a renderer throws InvalidOperationException.
        /// </summary>
        internal static ICellRenderer GetRenderer(IReportTable table)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }
            if (table.Renderer == null)
            {
                throw new InvalidOperationException();
            }
            return table.Renderer;
        }

        /// <summary>
        /// The table is not checked for null because callers invoke this only after GetRenderer has
        /// rejected a null table. Without an Environment, no flag is set.
        /// </summary>
        internal static void MarkModified(IReportTable table)
        {
            if (table.Environment != null)
            {
                table.Environment.VisualizationData.VisualizationModified = true;
            }
        }
    }

    /// <summary>Gives cells back the formats saved from them.</summary>
    internal class RestoreCellAttributesCommand : TableCommand
    {
        /// <summary>
        /// Fixed range saved when the command was built.
        /// </summary>
        private readonly CellRange m_Range;
        private readonly CellRangeAttributes m_Attributes;

        /// <summary>
        /// The caller supplies the name: the formatting command's RestoreName, or this command's
        /// own Name when it is built as the inverse of a restore.
        /// </summary>
        public RestoreCellAttributesCommand(string name, CellRange range, CellRangeAttributes attributes)
        {
            Name = name;
            m_Range = range;
            m_Attributes = attributes;
        }

        protected override void DoExecute(IReportTable table)
        {
            // Restores onto m_Range regardless of the current selection.
            ICellRenderer renderer = FormatCellsCommand.GetRenderer(table);
            table.BeginFormatUpdate();
            try
            {
                renderer.RestoreCellAttributes(m_Attributes, m_Range);
            }
            finally
            {
                table.FinishedFormatUpdate();
            }
            FormatCellsCommand.MarkModified(table);
        }

        protected override TableCommand BuildInverseCommand(IReportTable table)
        {
            ICellRenderer renderer = FormatCellsCommand.GetRenderer(table);
            // Snapshots the range's attributes as they are now, before restoring, so undoing the
            // undo puts the formatted state back. The same Name is reused.
            return new RestoreCellAttributesCommand(Name, m_Range, renderer.SaveCellAttributes(m_Range, false));
        }
    }

    /// <summary>Sets the horizontal or vertical alignment or the word wrap of the cells.</summary>
    internal class ChangeAlignmentCommand : FormatCellsCommand
    {
        /// <summary>
        /// One of three setters, chosen by the constructor that was called.
        /// </summary>
        private readonly Action<ICellRenderer> m_Apply;
        private readonly string m_RestoreName;

        public ChangeAlignmentCommand(CellHorizontalAlign horizontalAlign)
        {
            m_Apply = renderer => renderer.HorizontalCellAlign = horizontalAlign;
            // The alignment value is formatted into the command name, and the restore name depends
            // on the axis.
            Name = string.Format(CultureInfo.CurrentCulture, Properties.Resources.COMMAND_NAME_SET_HORIZONTAL_ALIGNMENT_TO_1, horizontalAlign);
            m_RestoreName = Properties.Resources.COMMAND_NAME_RESTORE_HORIZONTAL_ALIGNMENT;
        }

        public ChangeAlignmentCommand(CellVerticalAlign verticalAlign)
        {
            m_Apply = renderer => renderer.VerticalCellAlign = verticalAlign;
            Name = string.Format(CultureInfo.CurrentCulture, Properties.Resources.COMMAND_NAME_SET_VERTICAL_ALIGNMENT_TO_1, verticalAlign);
            m_RestoreName = Properties.Resources.COMMAND_NAME_RESTORE_VERTICAL_ALIGNMENT;
        }

        public ChangeAlignmentCommand(bool wordWrap)
        {
            m_Apply = renderer => renderer.WordWrap = wordWrap;
            Name = wordWrap ? Properties.Resources.COMMAND_NAME_ENABLE_WORD_WRAP : Properties.Resources.COMMAND_NAME_DISABLE_WORD_WRAP;
            // Word wrap uses the general alignment restore name.
            m_RestoreName = Properties.Resources.COMMAND_NAME_RESTORE_ALIGNMENT;
        }

        protected override string RestoreName
        {
            get { return m_RestoreName; }
        }

        protected override void ApplyFormat(ICellRenderer renderer)
        {
            m_Apply(renderer);
        }
    }

    /// <summary>Increases or decreases the indent of the cells.</summary>
    internal class ChangeIndentionCommand : FormatCellsCommand
    {
        private readonly bool m_Increase;

        public ChangeIndentionCommand(bool increase)
        {
            m_Increase = increase;
            Name = increase ? Properties.Resources.COMMAND_NAME_INCREASE_INDENTION : Properties.Resources.COMMAND_NAME_DECREASE_INDENTION;
        }

        protected override string RestoreName
        {
            get { return Properties.Resources.COMMAND_NAME_RESTORE_ALIGNMENT; }
        }

        protected override void ApplyFormat(ICellRenderer renderer)
        {
            // The step size of the indent is left to the renderer.
            if (m_Increase)
                renderer.IncreaseIndent();
            else
                renderer.DecreaseIndent();
        }
    }

    /// <summary>Sets one or two borders of the cells.</summary>
    internal class ChangeCellBorderCommand : FormatCellsCommand
    {
        private readonly CellBorder m_Border1;
        private readonly CellBorderFormat m_Format1;
        /// <summary>
        /// Nullable, so the one-border constructor leaves no second border; m_Format2 is used only
        /// when this has a value.
        /// </summary>
        private readonly CellBorder? m_Border2;
        private readonly CellBorderFormat m_Format2;

        public ChangeCellBorderCommand(string borderFormatName, CellBorder border, CellBorderFormat format)
        {
            Name = borderFormatName;
            m_Border1 = border;
            m_Format1 = format;
        }

        public ChangeCellBorderCommand(string borderFormatName, CellBorder border1, CellBorderFormat format1, CellBorder border2, CellBorderFormat format2)
            : this(borderFormatName, border1, format1)
        {
            m_Border2 = border2;
            m_Format2 = format2;
        }

        protected override string RestoreName
        {
            get { return Properties.Resources.COMMAND_NAME_RESTORE_CELL_BORDERS; }
        }

        protected override void ApplyFormat(ICellRenderer renderer)
        {
            // First border, then second, so if both name the same border the second format wins.
            renderer.SetCellBorderFormat(m_Format1, m_Border1);
            if (m_Border2.HasValue)
                renderer.SetCellBorderFormat(m_Format2, m_Border2.Value);
        }
    }

    /// <summary>Sets the font of the cells.</summary>
    internal class ChangeFontCommand : FormatCellsCommand
    {
        private readonly Font m_Font;

        public ChangeFontCommand(Font font)
        {
            // Rejected at construction, so ApplyFormat never assigns a null font.
            if (font == null)
            {
                throw new ArgumentNullException("font");
            }
            m_Font = font;
            Name = Properties.Resources.COMMAND_NAME_CHANGE_FONT;
        }

        protected override string RestoreName
        {
            get { return Properties.Resources.COMMAND_NAME_RESTORE_FONT; }
        }

        protected override void ApplyFormat(ICellRenderer renderer)
        {
            renderer.Font = m_Font;
        }
    }

    /// <summary>Sets the number format of the cells, as a format text or a kind of format.</summary>
    internal class ChangeNumberFormatCommand : FormatCellsCommand
    {
        private readonly Action<ICellRenderer> m_Apply;

        public ChangeNumberFormatCommand(string numberFormat)
        {
            // Only the text overload puts the format into the command name.
            m_Apply = renderer => renderer.NumberFormat = numberFormat;
            Name = string.Format(CultureInfo.CurrentCulture, Properties.Resources.COMMAND_NAME_CHANGE_NUMBER_FORMAT_TO_1, numberFormat);
        }

        public ChangeNumberFormatCommand(NumberFormatType numberFormat)
        {
            m_Apply = renderer => renderer.NumberFormatType = numberFormat;
            Name = Properties.Resources.COMMAND_NAME_CHANGE_NUMBER_FORMAT;
        }

        protected override string RestoreName
        {
            get { return Properties.Resources.COMMAND_NAME_RESTORE_NUMBER_FORMAT; }
        }

        protected override void ApplyFormat(ICellRenderer renderer)
        {
            m_Apply(renderer);
        }
    }

    /// <summary>Shows one decimal more or less in the cells.</summary>
    internal class IncreaseDecreaseDecimalsCommand : FormatCellsCommand
    {
        private readonly bool m_Increase;

        public IncreaseDecreaseDecimalsCommand(bool increase)
        {
            m_Increase = increase;
            Name = increase ? Properties.Resources.COMMAND_NAME_INCREASE_DECIMALS : Properties.Resources.COMMAND_NAME_DECREASE_DECIMALS;
        }

        protected override string RestoreName
        {
            get { return Properties.Resources.COMMAND_NAME_RESTORE_NUMBER_FORMAT; }
        }

        protected override void ApplyFormat(ICellRenderer renderer)
        {
            // The renderer decides how its decimal count changes.
            if (m_Increase)
                renderer.IncreaseDecimals();
            else
                renderer.DecreaseDecimals();
        }
    }

    /// <summary>Shows or hides the thousands separator in the cells' numbers.</summary>
    internal class ChangeThousandsSeparatorCommand : FormatCellsCommand
    {
        private readonly bool m_Show;

        public ChangeThousandsSeparatorCommand(bool show)
        {
            m_Show = show;
            Name = show ? Properties.Resources.COMMAND_NAME_USE_THOUSANDS_SEPARATOR : Properties.Resources.COMMAND_NAME_DONT_USE_THOUSANDS_SEPARATOR;
        }

        protected override string RestoreName
        {
            get { return Properties.Resources.COMMAND_NAME_RESTORE_NUMBER_FORMAT; }
        }

        protected override void ApplyFormat(ICellRenderer renderer)
        {
            renderer.UseThousandsSeparator = m_Show;
        }
    }

    /// <summary>Sets the text color of the cells.</summary>
    internal class ChangeTextColorCommand : FormatCellsCommand
    {
        private readonly Color m_Color;

        public ChangeTextColorCommand(Color color)
        {
            m_Color = color;
            // The color's Name is formatted into the command name.
            Name = string.Format(CultureInfo.CurrentCulture, Properties.Resources.COMMAND_NAME_CHANGE_TEXT_COLOR_TO_1, color.Name);
        }

        protected override string RestoreName
        {
            get { return Properties.Resources.COMMAND_NAME_RESTORE_TEXT_COLOR; }
        }

        protected override void ApplyFormat(ICellRenderer renderer)
        {
            renderer.FontColor = m_Color;
        }
    }

    /// <summary>Sets the fill color of the cells.</summary>
    internal class ChangeFillColorCommand : FormatCellsCommand
    {
        private readonly Color m_Color;

        public ChangeFillColorCommand(Color color)
        {
            m_Color = color;
            // The color's Name is formatted into the command name, as for the text color.
            Name = string.Format(CultureInfo.CurrentCulture, Properties.Resources.COMMAND_NAME_CHANGE_FILL_COLOR_TO_1, color.Name);
        }

        protected override string RestoreName
        {
            get { return Properties.Resources.COMMAND_NAME_RESTORE_FILL_COLOR; }
        }

        protected override void ApplyFormat(ICellRenderer renderer)
        {
            renderer.BackColor = m_Color;
        }
    }

    /// <summary>Shows the tables' formulas instead of their values, or their values again, on every page.</summary>
    internal class ChangeShowFormulasCommand : ReportViewCommand
    {
        private readonly bool m_Show;

        public ChangeShowFormulasCommand(bool show)
        {
            m_Show = show;
            Name = show ? Properties.Resources.FORMATTED_FORMULA : Properties.Resources.FORMATTED_CELL_CONTENT_FORMULA;
        }

        protected override void DoExecute(ReportViewControl reportView)
        {
            if (reportView == null)
            {
                throw new ArgumentNullException("reportView");
            }
            // The inverse is attached only once and holds the value from before the first run, so
            // a later run such as a redo keeps it. For example, with formulas hidden, executing
            // Show(true) attaches Show(false), which the undo runs.
            if (InverseCommand == null)
            {
                AttachInverseCommand(new ChangeShowFormulasCommand(reportView.ReportTables.CurrentShowFormulas));
            }
            // Applies to every page of the report, not only the current table.
            reportView.ReportTables.CurrentShowFormulas = m_Show;
        }
    }
}
