/*
 * Applies cell formatting commands to a spreadsheet cell renderer and answers status queries about
 * the current formatting. ExecuteCommand picks a branch by the command's id string. On the first
 * run the command's Value carries the requested setting, which is applied to the renderer's
 * selection. Value is then overwritten with a snapshot of the selection's alignment, attributes or
 * number format, taken after the change. On a later run Value no longer has the setting's type, so
 * the snapshot is restored onto the current selection instead. QueryStatus reads the renderer's
 * current properties or takes the same three kinds of snapshot, and neither method keeps state of
 * its own.
 */
using System;
using System.Drawing;

using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities
{
    /// <summary>
    /// UserInterface helper class for caching and restoring formattings.
    /// </summary>
    class CellFormatHelper
    {
        #region Public Methods

        /// <summary>
        /// Executes change commands in the cell renderer. Also supports undo functionality.
        /// </summary>
        /// <param name="command">
        /// Command which should be executed on the cell renderer.
        /// </param>
        /// <param name="cellRenderer">
        /// Cell renderer where commands should be executed on.
        /// </param>
        public static void ExecuteCommand(IChangeCommand command, ICellRenderer cellRenderer)
        {
            // Both arguments are checked before any branch runs, so a null argument throws
            // ArgumentNullException and leaves both the renderer and the command untouched.
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            if (cellRenderer == null)
            {
                throw new ArgumentNullException("cellRenderer");
            }

            // Ids are compared with string Equals, which is ordinal and case-sensitive. An id that
            // matches no branch falls through and changes nothing. CommandId itself must not be
            // null, because Equals is called on it.
            if (command.CommandId.Equals("FormatHorizontalAlignment"))
            {
                // The command's runtime type must be exactly CellRangeChangeCommand<object>; any
                // other type makes the as-cast yield null, and reading Value on the next line then
                // throws NullReferenceException.
                CellRangeChangeCommand<object> cellRangeChangeCommand = command as CellRangeChangeCommand<object>;
                // Example: a fresh command whose Value holds a CellHorizontalAlign sets that
                // alignment and then replaces Value with a SavedCellAlignments. Executing the same
                // command again fails this type test and takes the restore branch.
                if (cellRangeChangeCommand.Value is CellHorizontalAlign)
                {
                    cellRenderer.HorizontalCellAlign = (CellHorizontalAlign)cellRangeChangeCommand.Value;
                    // The snapshot is taken after the new alignment is set, so it records the
                    // changed state. Replacing Value with it is what switches this command from
                    // applying a setting to restoring a snapshot.
                    cellRangeChangeCommand.Value = cellRenderer.SaveCellAlignment(cellRenderer.Selection, true);
                }
                else
                {
                    // The snapshot is applied to the renderer's selection at the time of this
                    // call, which need not be the range it was taken from. A Value of any other
                    // type reaches the renderer as null through the as-cast.
                    cellRenderer.RestoreCellAlignment(cellRangeChangeCommand.Value
                        as SavedCellAlignments, cellRenderer.Selection);
                }
            }
            else if (command.CommandId.Equals("FormatVerticalAlignment"))
            {
                CellRangeChangeCommand<object> cellRangeChangeCommand =
                    command as CellRangeChangeCommand<object>;
                // This branch mirrors the horizontal case, and both store a SavedCellAlignments,
                // so one alignment snapshot carries both directions.
                if (cellRangeChangeCommand.Value is CellVerticalAlign)
                {
                    cellRenderer.VerticalCellAlign = (CellVerticalAlign)cellRangeChangeCommand.Value;
                    cellRangeChangeCommand.Value = cellRenderer.SaveCellAlignment(cellRenderer.Selection, true);
                }
                else
                {
                    cellRenderer.RestoreCellAlignment(cellRangeChangeCommand.Value
                        as SavedCellAlignments, cellRenderer.Selection);
                }
            }
            else if (command.CommandId.Equals("FormatFont"))
            {
                CellRangeChangeCommand<object> cellRangeChangeCommand =
                    command as CellRangeChangeCommand<object>;
                // A null Value fails this test just like a snapshot does, so it goes to the
                // restore branch as a null CellRangeAttributes.
                if (cellRangeChangeCommand.Value is Font)
                {
                    cellRenderer.Font = cellRangeChangeCommand.Value as Font;
                    // Font changes are captured as a CellRangeAttributes snapshot, the same kind
                    // used by the font color, back color and cell border branches.
                    cellRangeChangeCommand.Value = cellRenderer.SaveCellAttributes(cellRenderer.Selection, true);
                }
                else
                {
                    cellRenderer.RestoreCellAttributes(cellRangeChangeCommand.Value
                        as CellRangeAttributes, cellRenderer.Selection);
                }
            }
            else if (command.CommandId.Equals("FormatFontColor"))
            {
                CellRangeChangeCommand<object> cellRangeChangeCommand =
                    command as CellRangeChangeCommand<object>;
                // Color is a struct, so this tests for a boxed Color, and the cast below unboxes a
                // copy.
                if (cellRangeChangeCommand.Value is Color)
                {
                    cellRenderer.FontColor = (Color)cellRangeChangeCommand.Value;
                    cellRangeChangeCommand.Value = cellRenderer.SaveCellAttributes(cellRenderer.Selection, true);
                }
                else
                {
                    cellRenderer.RestoreCellAttributes(cellRangeChangeCommand.Value
                        as CellRangeAttributes, cellRenderer.Selection);
                }
            }
            else if (command.CommandId.Equals("FormatBackColor"))
            {
                CellRangeChangeCommand<object> cellRangeChangeCommand =
                    command as CellRangeChangeCommand<object>;
                if (cellRangeChangeCommand.Value is Color)
                {
                    cellRenderer.BackColor = (Color)cellRangeChangeCommand.Value;
                    cellRangeChangeCommand.Value = cellRenderer.SaveCellAttributes(cellRenderer.Selection, true);
                }
                else
                {
                    cellRenderer.RestoreCellAttributes(cellRangeChangeCommand.Value
                        as CellRangeAttributes, cellRenderer.Selection);
                }
            }
            else if (command.CommandId.Equals("FormatWordWrap"))
            {
                CellRangeChangeCommand<object> cellRangeChangeCommand =
                    command as CellRangeChangeCommand<object>;
                if (cellRangeChangeCommand.Value is Boolean)
                {
                    cellRenderer.WordWrap = (Boolean)cellRangeChangeCommand.Value;
                    // Word wrap is captured with the alignment snapshot, not with the attributes,
                    // so its restore path matches the two alignment branches.
                    cellRangeChangeCommand.Value = cellRenderer.SaveCellAlignment(cellRenderer.Selection, true);
                }
                else
                {
                    cellRenderer.RestoreCellAlignment(cellRangeChangeCommand.Value
                        as SavedCellAlignments, cellRenderer.Selection);
                }
            }
            else if (command.CommandId.Equals("FormatIncreaseIndent"))
            {
                // The indent and decimal commands carry no setting, so they are typed with
                // SavedCellFormats, and a null Value marks the first run. Generic types are
                // invariant, so a CellRangeChangeCommand<object> does not cast to this type and
                // leads to a NullReferenceException.
                CellRangeChangeCommand<SavedCellFormats> cellRangeChangeCommand =
                    command as CellRangeChangeCommand<SavedCellFormats>;
                if (cellRangeChangeCommand.Value == null)
                {
                    // The indent changes relative to its current level. Capturing the result means
                    // a later run restores the recorded level instead of indenting one more step.
                    cellRenderer.IncreaseIndent();
                    cellRangeChangeCommand.Value = cellRenderer.SaveCellFormat(
                        cellRenderer.Selection, true);
                }
                else
                {
                    cellRenderer.RestoreCellFormat(cellRangeChangeCommand.Value,
                        cellRenderer.Selection);
                }
            }
            else if (command.CommandId.Equals("FormatDecreaseIndent"))
            {
                CellRangeChangeCommand<SavedCellFormats> cellRangeChangeCommand =
                    command as CellRangeChangeCommand<SavedCellFormats>;
                if (cellRangeChangeCommand.Value == null)
                {
                    // This is the decreasing counterpart of the branch above, with the same
                    // null-means-first-run rule and the same SavedCellFormats snapshot.
                    cellRenderer.DecreaseIndent();
                    cellRangeChangeCommand.Value = cellRenderer.SaveCellFormat(
                        cellRenderer.Selection, true);
                }
                else
                {
                    cellRenderer.RestoreCellFormat(cellRangeChangeCommand.Value,
                        cellRenderer.Selection);
                }
            }
            else if (command.CommandId.Equals("FormatCellBorder"))
            {
                CellRangeChangeCommand<object> cellRangeChangeCommand = command as CellRangeChangeCommand<object>;
                // A CellBorderCommandValue marks the apply step. After a snapshot has been stored,
                // this as-cast yields null and the restore branch runs.
                CellBorderCommandValue cellBorderCommandValue = cellRangeChangeCommand.Value as CellBorderCommandValue;
                if (cellBorderCommandValue != null)
                {
                    // Format A is applied with its border whenever a border value is present.
                    cellRenderer.SetCellBorderFormat(cellBorderCommandValue.CellBorderFormatA,
                        cellBorderCommandValue.CellBorderA);

                    // A snapshot is stored only when a second format is given. With FormatB null,
                    // Value keeps the CellBorderCommandValue, so executing the command again
                    // applies format A again rather than restoring.
                    if (cellBorderCommandValue.CellBorderFormatB != null)
                    {
                        cellRenderer.SetCellBorderFormat(cellBorderCommandValue.CellBorderFormatB,
                            cellBorderCommandValue.CellBorderB);

                        cellRangeChangeCommand.Value = cellRenderer.SaveCellAttributes(cellRenderer.Selection, true);
                    }
                }
                else
                {
                    // Restores the CellRangeAttributes snapshot stored by the apply step onto the
                    // current selection.
                    cellRenderer.RestoreCellAttributes(cellRangeChangeCommand.Value
                        as CellRangeAttributes, cellRenderer.Selection);
                }
            }
            else if (command.CommandId.Equals("FormatIncreaseDecimals"))
            {
                CellRangeChangeCommand<SavedCellFormats> cellRangeChangeCommand =
                    command as CellRangeChangeCommand<SavedCellFormats>;
                if (cellRangeChangeCommand.Value == null)
                {
                    // The decimal count changes relative to its current value. Storing the
                    // resulting format lets a repeat run restore that exact result.
                    cellRenderer.IncreaseDecimals();
                    cellRangeChangeCommand.Value = cellRenderer.SaveCellFormat(
                        cellRenderer.Selection, true);
                }
                else
                {
                    cellRenderer.RestoreCellFormat(cellRangeChangeCommand.Value,
                        cellRenderer.Selection);
                }
            }
            else if (command.CommandId.Equals("FormatDecreaseDecimals"))
            {
                CellRangeChangeCommand<SavedCellFormats> cellRangeChangeCommand =
                    command as CellRangeChangeCommand<SavedCellFormats>;
                if (cellRangeChangeCommand.Value == null)
                {
                    // This mirrors the increase branch and stores the same kind of
                    // SavedCellFormats snapshot.
                    cellRenderer.DecreaseDecimals();
                    cellRangeChangeCommand.Value = cellRenderer.SaveCellFormat(
                        cellRenderer.Selection, true);
                }
                else
                {
                    cellRenderer.RestoreCellFormat(cellRangeChangeCommand.Value,
                        cellRenderer.Selection);
                }
            }
            else if (command.CommandId.Equals("FormatNumberFormatType"))
            {
                CellRangeChangeCommand<object> cellRangeChangeCommand =
                    command as CellRangeChangeCommand<object>;
                // Unlike the indent and decimal branches, this command is typed with object,
                // because Value first holds a NumberFormatType and later the SavedCellFormats
                // snapshot.
                if (cellRangeChangeCommand.Value is NumberFormatType)
                {
                    cellRenderer.NumberFormatType = (NumberFormatType)cellRangeChangeCommand.Value;
                    cellRangeChangeCommand.Value = cellRenderer.SaveCellFormat(cellRenderer.Selection, true);
                }
                else
                {
                    cellRenderer.RestoreCellFormat(cellRangeChangeCommand.Value
                        as SavedCellFormats, cellRenderer.Selection);
                }
            }
            else if (command.CommandId.Equals("FormatNumberFormat"))
            {
                CellRangeChangeCommand<object> cellRangeChangeCommand =
                    command as CellRangeChangeCommand<object>;
                // A null Value fails this test, so a null number format cannot be applied through
                // this command; it is passed to RestoreCellFormat as null.
                if (cellRangeChangeCommand.Value is String)
                {
                    cellRenderer.NumberFormat = cellRangeChangeCommand.Value as String;
                    cellRangeChangeCommand.Value = cellRenderer.SaveCellFormat(cellRenderer.Selection, true);
                }
                else
                {
                    cellRenderer.RestoreCellFormat(cellRangeChangeCommand.Value
                        as SavedCellFormats, cellRenderer.Selection);
                }
            }
            else if (command.CommandId.Equals("FormatUseThousandsSeparator"))
            {
                CellRangeChangeCommand<object> cellRangeChangeCommand =
                    command as CellRangeChangeCommand<object>;
                // Thousands-separator changes are stored with the number format snapshot, like the
                // other number formatting branches.
                if (cellRangeChangeCommand.Value is Boolean)
                {
                    cellRenderer.UseThousandsSeparator = (Boolean)cellRangeChangeCommand.Value;
                    cellRangeChangeCommand.Value = cellRenderer.SaveCellFormat(cellRenderer.Selection, true);
                }
                else
                {
                    cellRenderer.RestoreCellFormat(cellRangeChangeCommand.Value
                        as SavedCellFormats, cellRenderer.Selection);
                }
            }
        }

        /// <summary>
        /// Queries the current status on the cell renderer.
        /// </summary>
        /// <param name="statusId">
        /// ID of status for the command request to decide, what the returning object will be.
        /// </param>
        /// <param name="cellRenderer">
        /// Cell renderer where the status returning object will be from.
        /// </param>
        public static object QueryStatus(string statusId, ICellRenderer cellRenderer)
        {
            // The same null checks as in ExecuteCommand are done before any branch, so a null
            // argument throws ArgumentNullException.
            if (statusId == null)
            {
                throw new ArgumentNullException("statusId");
            }

            if (cellRenderer == null)
            {
                throw new ArgumentNullException("cellRenderer");
            }

            // Enum, bool and Color results are returned boxed, so callers must unbox them to the
            // matching type.
            if (statusId.Equals("FormatCurrentVerticalAlignment"))
            {
                return cellRenderer.VerticalCellAlign;
            }
            else if (statusId.Equals("FormatCurrentHorizontalAlignment"))
            {
                return cellRenderer.HorizontalCellAlign;
            }
            else if (statusId.Equals("FormatCurrentFont"))
            {
                return cellRenderer.Font;
            }
            else if (statusId.Equals("FormatCurrentWordWrap"))
            {
                return cellRenderer.WordWrap;
            }
            else if (statusId.Equals("FormatCurrentCellBorderFormat"))
            {
                // This id returns null, which is also the result for an unknown id, so callers
                // cannot tell the two cases apart.
                return null;
            }
            else if (statusId.Equals("FormatCurrentFontColor"))
            {
                return cellRenderer.FontColor;
            }
            else if (statusId.Equals("FormatCurrentBackColor"))
            {
                return cellRenderer.BackColor;
            }
            else if (statusId.Equals("FormatCurrentNumberFormatType"))
            {
                return cellRenderer.NumberFormatType;
            }
            else if (statusId.Equals("FormatNumberFormat"))
            {
                // This id is the same string as the number format command id in ExecuteCommand.
                return cellRenderer.NumberFormat;
            }
            else if (statusId.Equals("FormatCurrentUseThousandsSeparator"))
            {
                return cellRenderer.UseThousandsSeparator;
            }
            else if (statusId.Equals("FormatSelectedFontAttributes"))
            {
                // This returns the same snapshot types that ExecuteCommand stores into a command's
                // Value, taken with the same true argument, so a caller gets the state in the form
                // the restore branches accept.
                return cellRenderer.SaveCellAttributes(cellRenderer.Selection, true);
            }
            else if (statusId.Equals("FormatSelectedCellAlignment"))
            {
                return cellRenderer.SaveCellAlignment(cellRenderer.Selection, true);
            }
            else if (statusId.Equals("FormatSelectedNumberFormat"))
            {
                return cellRenderer.SaveCellFormat(cellRenderer.Selection, true);
            }

            // Any id that matches no branch returns null rather than throwing.
            return null;
        }

        #endregion
    }
}
