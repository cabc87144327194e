/*
 * Connects a formatting ribbon tab to a change-command target and keeps its buttons in step with
 * it. Initialize swaps the target and moves the StatusChanged subscription, stores the sheet
 * dialogs, loads an optional color palette and then calls UpdateCurrentState. That refresh asks
 * the target whether each formatting command may run, using string IDs, and reads current values
 * through QueryStatus. Commands such as the format painter, the cell format dialog and the sheet
 * rename are built here and executed through the same target, while sample, channel and peak
 * navigation goes through m_ContextHelper instead.
 */
using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using SheetObjects = Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using Syncfusion.Windows.Forms.Tools;
using System.Collections.Generic;
using Syncfusion.Windows.Forms.Grid;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using System.Windows.Forms;
using Mivotor.Common.LogicUtil.Commands;
using CellVerticalAlign = Mivotor.Common.Controls.CellVerticalAlign;
using Mivotor.Common.LogicUtil;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    public partial class FormattingTab : UserControl
    {
        /// <summary>
        /// Painter mode that keeps the format painter button's checked state and the workbook's
        /// painter cursor in step with the stored mode.
        /// </summary>
        internal FormatPainterMode PainterMode
        {
            get { return m_PainterMode; }
            set
            {
                // The mode is stored before the sheet check, so it changes even when there is no
                // sheet; only the visual state depends on a sheet being present.
                m_PainterMode = value;
                ISheetDescription sheet = CurrentSheet;
                if (sheet != null)
                {
                    switch (value)
                    {
                        // Single and Multiple look the same here; they differ only in
                        // TryExecuteFormatPainter, which resets Single to None after one paint.
                        case FormatPainterMode.Single:
                        case FormatPainterMode.Multiple:
                            m_BtFormatPainter.Checked = true;
                            sheet.Renderer.Workbook.UseFormatPainterCursor = true;
                            break;

                        case FormatPainterMode.None:
                        // Any value other than Single or Multiple falls through to the None
                        // handling, so the button is unchecked and the normal cursor is restored.
                        default:
                            m_BtFormatPainter.Checked = false;
                            sheet.Renderer.Workbook.UseFormatPainterCursor = false;
                            break;
                    }
                }
                else
                {
                    // With no current sheet there is no workbook to set a cursor on, so only the
                    // button is unchecked, whatever mode was stored.
                    m_BtFormatPainter.Checked = false;
                }
            }
        }

        /// <summary>
        /// Rebinds the tab to a new command target; it can be called again, and passing null
        /// disables the whole ribbon through UpdateCurrentState.
        /// </summary>
        public void Initialize(IChangeCommandTarget cellFormatTarget, ISheetDialogs sheetDialogs,
            Color[] defaultColorPalette)
        {
            // let's disconnect before we switch the underlying range operation object
            if (m_CellFormatCommandTarget != null)
            {
                // Detaching from the old target first means a replaced target can no longer push
                // status changes into this tab.
                m_CellFormatCommandTarget.StatusChanged -= OnCommandTargetStatusChanged;
            }

            m_CellFormatCommandTarget = cellFormatTarget;
            // The link settings control is given the same target, so both parts of the ribbon act
            // on one command source.
            m_GeneralLinkSettingsRibbonToolStripControl.ChangeCommandTarget = cellFormatTarget;

            // reconnect
            if (m_CellFormatCommandTarget != null)
            {
                m_CellFormatCommandTarget.StatusChanged += OnCommandTargetStatusChanged;
            }

            m_SheetDialogs = sheetDialogs;

            // A null palette leaves both color drop-downs with whatever palette they already had.
            if (defaultColorPalette != null)
            {
                m_SplitBackColor.InitializeColorPalette(defaultColorPalette);
                m_SplitFontColor.InitializeColorPalette(defaultColorPalette);
                // The drop-downs are refreshed right after the new palette is loaded, so they
                // redraw with the new colors.
                m_SplitBackColor.DropDown.Refresh();
                m_SplitFontColor.DropDown.Refresh();
            }

            // Runs last, after the target, dialogs and palette are set, so the refresh reads state
            // from the new target.
            UpdateCurrentState();
        }

        /// <summary>
        /// The clear option and the range are packed into one Tuple because QueryStatus takes a
        /// single parameter object; the `as` cast yields null if the status is not a
        /// CellRangeContent.
        /// </summary>
        private CellRangeContent GetCellRangeContent(ClearOption clearOption, CellRange range)
        {
            return m_CellFormatCommandTarget.QueryStatus("SheetCellRangeContent",
                new Tuple<ClearOption, CellRange>(clearOption, range)) as CellRangeContent;
        }

        /// <summary>
        /// Builds a list with one height per row from Top to Bottom inclusive, in row order. For
        /// example Top=2 and Bottom=4 gives three queries and three entries; if Bottom is less than
        /// Top the list is empty.
        /// </summary>
        private IList<double> GetRowHeights(CellRange range)
        {
            IList<double> rowHeights = new List<double>();

            for (int row = range.Top; row <= range.Bottom; ++row)
            {
                // The status for each row must be a boxed double, because the cast unboxes it
                // directly.
                double rowHeight = (double) m_CellFormatCommandTarget.QueryStatus("SheetCurrentRowHeight",
                                                                                  row);
                rowHeights.Add(rowHeight);
            }

            return rowHeights;
        }

        /// <summary>
        /// Same pattern as GetRowHeights, but across columns: Left=0 and Right=2 gives three widths
        /// in left-to-right order.
        /// </summary>
        private IList<double> GetColumnWidths(CellRange range)
        {
            IList<double> columnWidths = new List<double>();

            for (int col = range.Left; col <= range.Right; ++col)
            {
                double columnWidth = (double) m_CellFormatCommandTarget.QueryStatus("SheetCurrentColumnWidth",
                                                                                    col);
                columnWidths.Add(columnWidth);
            }

            return columnWidths;
        }

        /// <summary>
        /// Opens the rename dialog for the current sheet and returns a rename command when the user
        /// confirms; on cancel it returns null and changes nothing.
        /// </summary>
        private IChangeCommand ShowEditSheetNameDialog()
        {
            ISheetDescription sheet = m_CellFormatCommandTarget.QueryStatus("ReportDefinitionCurrentSheet", null)
                as ISheetDescription;
            // The dialog is disposed when the using block ends, after its SheetName has been read
            // to build the command.
            using (Mivotor.Common.Controls.SpreadsheetControl.EditSheetName renameDialog =
                new Mivotor.Common.Controls.SpreadsheetControl.EditSheetName(sheet.Renderer))
            {
                if (renameDialog.ShowDialog(m_PrinterLayoutEditor) == DialogResult.OK)
                {
                    return CreateRenameSheetCommand(renameDialog.SheetName);
                }
            }
            return null;
        }

        /// <summary>
        /// Fills the font name list from the fonts installed on the machine, clearing it first so
        /// that repeated calls do not add duplicates.
        /// </summary>
        private void InitializeFontNames()
        {
            m_FontNameList.Items.Clear();
            var fonts = new System.Drawing.Text.InstalledFontCollection();
            foreach (FontFamily font in fonts.Families)
            {
                m_FontNameList.Items.Add(font.Name);
            }
        }

        /// <summary>
        /// Lists every NumberFormatType value except Custom, in enum declaration order, using the
        /// type converter's display text rather than the raw enum names.
        /// </summary>
        private void InitializeNumberFormats()
        {
            m_NumberFormatList.Items.Clear();
            TypeConverter converter = TypeDescriptor.GetConverter(typeof (NumberFormatType));
            Array array = Enum.GetValues(typeof (NumberFormatType));
            foreach (NumberFormatType value in array)
            {
                if (value != NumberFormatType.Custom)
                {
                    m_NumberFormatList.Items.Add(converter.ConvertToString(value));
                }
            }
        }

        /// <summary>
        /// Binds key accelerators to every ribbon control for the active category, and does nothing
        /// unless the environment, its frame controls and an active category are all present.
        /// </summary>
        private void InitAcceleratorKeys()
        {
            if ((m_Environment == null) || (m_Environment.FrameControls == null) ||
                (m_Environment.ActiveCategory == null))
            {
                return;
            }

            // The accelerator set is looked up by the active category's object type ID; a category
            // with no accelerator set leaves the keys unbound.
            SuperAccelerator acc = m_Environment.FrameControls.GetKeyAccelerator(
                m_Environment.ActiveCategory.ObjectTypeID);

            if (acc == null)
            {
                return;
            }

            // "TH" will ALWAYS be the tab header, NEVER be changed!
            acc.SetAccelerator(RibbonTab, "TH");

            // In case the Acc is empty, we set it to it's original value, in order to have it overridden
            // here in case the given category had set it already as accelerator for something else.
            // In this case the given category will actually execute this function AFTER rebinding.

            acc.SetAccelerator(m_BtCopy, superAccelerator.GetAccelerator(m_BtCopy));
            // Each control's key is read from superAccelerator and written into the category's
            // set, one call per control, so adding a ribbon control means adding a line here.
            acc.SetAccelerator(m_BtCut, superAccelerator.GetAccelerator(m_BtCut));
            acc.SetAccelerator(m_SplitPaste, superAccelerator.GetAccelerator(m_SplitPaste));
            acc.SetAccelerator(m_BtFormatPainter, superAccelerator.GetAccelerator(m_BtFormatPainter));
            acc.SetAccelerator(m_BtPasteAll, superAccelerator.GetAccelerator(m_BtPasteAll));
            acc.SetAccelerator(m_BtPasteFormat, superAccelerator.GetAccelerator(m_BtPasteFormat));
            acc.SetAccelerator(m_BtPasteFormulas, superAccelerator.GetAccelerator(m_BtPasteFormulas));
            acc.SetAccelerator(m_BtPasteValues, superAccelerator.GetAccelerator(m_BtPasteValues));
            acc.SetAccelerator(toolStripButtonPreviousInjection, superAccelerator.GetAccelerator(toolStripButtonPreviousInjection));
            acc.SetAccelerator(toolStripButtonNextInjection, superAccelerator.GetAccelerator(toolStripButtonNextInjection));
            acc.SetAccelerator(toolStripButtonPreviousChannel, superAccelerator.GetAccelerator(toolStripButtonPreviousChannel));
            acc.SetAccelerator(toolStripButtonNextChannel, superAccelerator.GetAccelerator(toolStripButtonNextChannel));
            acc.SetAccelerator(toolStripButtonPreviousComponent, superAccelerator.GetAccelerator(toolStripButtonPreviousComponent));
            acc.SetAccelerator(toolStripButtonNextComponent, superAccelerator.GetAccelerator(toolStripButtonNextComponent));
            acc.SetAccelerator(m_BtFontBold, superAccelerator.GetAccelerator(m_BtFontBold));
            acc.SetAccelerator(m_BtFontItalic, superAccelerator.GetAccelerator(m_BtFontItalic));
            acc.SetAccelerator(m_BtFontUnderline, superAccelerator.GetAccelerator(m_BtFontUnderline));
            acc.SetAccelerator(m_FontSizeList, superAccelerator.GetAccelerator(m_FontSizeList));
            acc.SetAccelerator(m_FontNameList, superAccelerator.GetAccelerator(m_FontNameList));
            acc.SetAccelerator(m_SplitBackColor, superAccelerator.GetAccelerator(m_SplitBackColor));
            acc.SetAccelerator(m_SplitFontColor, superAccelerator.GetAccelerator(m_SplitFontColor));
            acc.SetAccelerator(m_BtFontSizeIncrease, superAccelerator.GetAccelerator(m_BtFontSizeIncrease));
            acc.SetAccelerator(m_BtFontSizeDecrease, superAccelerator.GetAccelerator(m_BtFontSizeDecrease));
            acc.SetAccelerator(m_CellBorders, superAccelerator.GetAccelerator(m_CellBorders));
            acc.SetAccelerator(m_BtAlignBottom, superAccelerator.GetAccelerator(m_BtAlignBottom));
            acc.SetAccelerator(m_BtAlignTop, superAccelerator.GetAccelerator(m_BtAlignTop));
            acc.SetAccelerator(m_BtAlignMiddle, superAccelerator.GetAccelerator(m_BtAlignMiddle));
            acc.SetAccelerator(m_BtAlignLeft, superAccelerator.GetAccelerator(m_BtAlignLeft));
            acc.SetAccelerator(m_BtAlignCenter, superAccelerator.GetAccelerator(m_BtAlignCenter));
            acc.SetAccelerator(m_BtAlignRight, superAccelerator.GetAccelerator(m_BtAlignRight));
            acc.SetAccelerator(m_BtIncreaseIndent, superAccelerator.GetAccelerator(m_BtIncreaseIndent));
            acc.SetAccelerator(m_BtDecreaseIndent, superAccelerator.GetAccelerator(m_BtDecreaseIndent));
            acc.SetAccelerator(m_BtWrapText, superAccelerator.GetAccelerator(m_BtWrapText));
            acc.SetAccelerator(m_NumberFormatList, superAccelerator.GetAccelerator(m_NumberFormatList));
            acc.SetAccelerator(m_BtPercentNumberFormat, superAccelerator.GetAccelerator(m_BtPercentNumberFormat));
            acc.SetAccelerator(m_BtUseThousandsSeparator, superAccelerator.GetAccelerator(m_BtUseThousandsSeparator));
            acc.SetAccelerator(m_BtIncreaseDecimals, superAccelerator.GetAccelerator(m_BtIncreaseDecimals));
            acc.SetAccelerator(m_BtDecreaseDecimals, superAccelerator.GetAccelerator(m_BtDecreaseDecimals));
            acc.SetAccelerator(m_SplitInsertCells, superAccelerator.GetAccelerator(m_SplitInsertCells));
            acc.SetAccelerator(m_SplitDeleteCells, superAccelerator.GetAccelerator(m_SplitDeleteCells));
            acc.SetAccelerator(m_DropDownFormatCells, superAccelerator.GetAccelerator(m_DropDownFormatCells));
            acc.SetAccelerator(m_DropDownFind, superAccelerator.GetAccelerator(m_DropDownFind));
            acc.SetAccelerator(m_DropDownSort, superAccelerator.GetAccelerator(m_DropDownSort));
            acc.SetAccelerator(m_DropDownClearCells, superAccelerator.GetAccelerator(m_DropDownClearCells));
            acc.SetAccelerator(toolStripButtonProtectSheet, superAccelerator.GetAccelerator(toolStripButtonProtectSheet));
            acc.SetAccelerator(toolStripButtonLockCell, superAccelerator.GetAccelerator(toolStripButtonLockCell));
            acc.SetAccelerator(toolStripButtonLockGraphicalObject, superAccelerator.GetAccelerator(toolStripButtonLockGraphicalObject));
            acc.SetAccelerator(toolStripButtonUpdateExternalReferences, superAccelerator.GetAccelerator(toolStripButtonUpdateExternalReferences));
            acc.SetAccelerator(toolStripCheckBoxAutomaticUpdate, superAccelerator.GetAccelerator(toolStripCheckBoxAutomaticUpdate));
            acc.SetAccelerator(toolStripButtonShowFormulas, superAccelerator.GetAccelerator(toolStripButtonShowFormulas));
            acc.SetAccelerator(toolStripButtonCheckFormulas, superAccelerator.GetAccelerator(toolStripButtonCheckFormulas));

            // The link settings control assigns its own button key under the "LL" prefix inside
            // the same accelerator set.
            m_GeneralLinkSettingsRibbonToolStripControl.SetLinkButtonAcceleratorKey(acc, "LL");
        }

        /// <summary>
        /// Calls SelectTableColumns on each selected sheet object that is a report table; other
        /// kinds of object are skipped. CurrentSheet must not be null.
        /// </summary>
        private void SelectReportTableDataColumns()
        {
            ISheetDescription sheet = CurrentSheet;

            foreach (SheetObjects.ISheetObject sheetObject in sheet.SelectedSheetObjects)
            {
                SheetObjects.IReportTableObject reportTable = sheetObject as SheetObjects.IReportTableObject;
                if (reportTable != null)
                {
                    reportTable.SelectTableColumns();
                }
            }
        }

        /// <summary>
        /// Like SelectReportTableDataColumns, but selects the whole report table, replacing the
        /// current selection.
        /// </summary>
        private void SelectReportTable()
        {
            ISheetDescription sheet = CurrentSheet;

            foreach (SheetObjects.ISheetObject sheetObject in sheet.SelectedSheetObjects)
            {
                SheetObjects.IReportTableObject reportTable = sheetObject as SheetObjects.IReportTableObject;
                if (reportTable != null)
                {
                    reportTable.Select(SelectionType.Replace);
                }
            }
        }

        /// <summary>
        /// Applies the format painter after the selection changes; the caller and the event that
        /// triggers it are not in this part.
        /// </summary>
        private void TryExecuteFormatPainter()
        {
            // A pending sheet change swallows exactly one call: the flag is cleared and nothing is
            // painted, and the next call goes on as normal.
            if (m_SheetChanged)
            {
                m_SheetChanged = false;
                return;
            }

            if (PainterMode == FormatPainterMode.None)
            {
                return;
            }

            // The report table columns are selected before the command is built, so the painter
            // command is created from that selection.
            SelectReportTableDataColumns();
            IChangeCommand command = CreateFormatPainterCommand();

            // The command is executed only when the target answers Yes; otherwise nothing is
            // painted, but Single mode still ends below.
            if (m_CellFormatCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
            {
                m_CellFormatCommandTarget.Execute(command);
            }

            // Single mode ends after one attempt by going back to None through the property, which
            // unchecks the button and resets the cursor. Multiple mode stays active.
            if (PainterMode == FormatPainterMode.Single)
            {
                PainterMode = FormatPainterMode.None;
            }
        }

        /// <summary>
        /// A null range returns null without querying; otherwise the target's answer is cast to a
        /// nullable int, so a null status also comes back as null.
        /// </summary>
        private int? GetNumberOfOverlyingReportTableRows(CellRange range)
        {
            if (range == null)
            {
                return null;
            }

            return (int?) m_CellFormatCommandTarget.QueryStatus("SheetNumberOfOverlyingReportTableRows", range);
        }

        /// <summary>
        /// Shows the cell format dialog and returns a change command holding the cell contents
        /// before and after; it returns null when there is no selection or the dialog is cancelled.
        /// </summary>
        private IChangeCommand ShowCellFormatDialog(FormatCellsDialogPages pages, FormatCellsDialogPages selectPage)
        {
            if (!IsFormulaCustomizationEnabledForCurrentSelection)
            {
                // The pages value is a flag set, so each line clears one page bit. For example
                // Number|Border|Font becomes Font when customization is off.
                pages &= ~FormatCellsDialogPages.Number;
                pages &= ~FormatCellsDialogPages.Border;

                // Although the background of an empty cell in a report query region is not locked it must be set. Due to
                // this fact the cell format dialog cannot not be opened at a query region cell.
                pages &= ~FormatCellsDialogPages.Background;
            }

            IChangeCommand command = null;

            ISheetDescription sheet = CurrentSheet;

            // The optimized selection query is the source of the range; the renderer's own
            // selection is overwritten with it below.
            CellRange range = m_CellFormatCommandTarget.QueryStatus("SheetCurrentSelection_Optimized", null) as CellRange;
            if (range == null)
            {
                return null;
            }

            // The renderer's selection is pointed at the queried range before the snapshot and the
            // dialog, so both use the same cells.
            sheet.Renderer.CellRenderer.Selection = range;

            // Format, values and borders are all captured, so the command can hold every kind of
            // change the dialog might make.
            const ContentOption options = ContentOption.CellFormat | ContentOption.CellValue | ContentOption.CellBorder;
            CellRangeContent before = sheet.Renderer.CellRenderer.SaveCellContents(range, options, false);

            if (m_SheetDialogs.ShowCellFormatDialog(pages, selectPage))
            {
                // A second snapshot is taken only after a confirmed dialog; the command is built
                // from the after and before pair, in that argument order.
                CellRangeContent after = sheet.Renderer.CellRenderer.SaveCellContents(range, options, false);
                command = CreateChangeCellFormatCommand(after,
                                                        before);
            }

            return command;
        }

        /// <summary>
        /// Runs a command through m_ContextHelper, not the cell format target; a status that is not
        /// an IChangeCommand, or null, does nothing.
        /// </summary>
        private void QueryAndExecuteCommand(string commandStatusQueryId)
        {
            IChangeCommand command = m_ContextHelper.QueryStatus(commandStatusQueryId, null) as IChangeCommand;
            if (command == null)
            {
                return;
            }

            if (m_ContextHelper.MayExecute(command) == MayExecuteResult.Yes)
            {
                m_ContextHelper.Execute(command);
            }
        }

        /// <summary>
        /// Each Goto method checks its Has flag before querying, so a disabled direction never asks
        /// the helper for a command.
        /// </summary>
        private void GotoPreviousSample()
        {
            if (!HasPreviousSample)
            {
                return;
            }

            QueryAndExecuteCommand("PreviousSampleCommand");
        }

        private void GotoNextSample()
        {
            if (!HasNextSample)
            {
                return;
            }

            QueryAndExecuteCommand("NextSampleCommand");
        }

        private void GotoPreviousChannel()
        {
            if (!HasPreviousChannel)
            {
                return;
            }

            QueryAndExecuteCommand("PreviousChannelCommand");
        }

        private void GotoNextChannel()
        {
            if (!HasNextChannel)
            {
                return;
            }

            QueryAndExecuteCommand("NextChannelCommand");
        }

        private void GotoPreviousPeak()
        {
            if (!HasPreviousPeak)
            {
                return;
            }

            QueryAndExecuteCommand("PreviousPeakCommand");
        }

        private void GotoNextPeak()
        {
            if (!HasNextPeak)
            {
                return;
            }

            QueryAndExecuteCommand("NextPeakCommand");
        }

        /// <summary>
        /// Refreshes every ribbon group from the current command target; with no target the whole
        /// container is disabled and nothing else runs.
        /// </summary>
        internal void UpdateCurrentState()
        {
            if (m_CellFormatCommandTarget == null)
            {
                m_RibbonMergeContainer.Enabled = false;
                return;
            }

            m_RibbonMergeContainer.Enabled = true;
            // Clipboard buttons are not refreshed in this method; only this flag is set, and
            // UpdateCurrentState_Clipboard does the work.
            m_UpdateClipboardControls = true;

            // The alignment and word wrap updates can each enable m_AlignmentGroup, so the group's
            // final state depends on all three running.
            UpdateCurrentState_VerticalAlignment();
            UpdateCurrentState_HorizontalAlignment();
            UpdateCurrentState_WordWrap();
            UpdateCurrentState_Indent();
            UpdateCurrentState_Font();
            UpdateCurrentState_BackColor();
            UpdateCurrentState_FontColor();
            UpdateCurrentState_CellBorderFormat();

            UpdateCurrentState_NumberFormat();

            UpdateCurrentState_InsertDelete();
            UpdateCurrentState_FormatCells();
            UpdateCurrentState_Sort();
            UpdateCurrentState_Replace();
            UpdateCurrentState_Clear(false);

            UpdateCurrentState_SheetProtection();

            UpdateSampleContextButtons();
            UpdateChannelContextButtons();
            UpdatePeakContextButtons();
            UpdateExternalReferencesButtons();
            UpdateFormulasButtons();

            m_GeneralLinkSettingsRibbonToolStripControl.UpdateControls();

            // Cleared only on the path with a target; the early return above leaves
            // m_ControlsOutdated as it was.
            m_ControlsOutdated = false;
        }

        /// <summary>
        /// Enables each paste variant by asking whether a paste command for the current sheet and
        /// selection may run, then derives the combined paste items from them; it does nothing when
        /// there is no sheet.
        /// </summary>
        private void UpdateCurrentState_Clipboard()
        {
            ISheetDescription sheet = CurrentSheet;
            if (sheet == null)
            {
                return;
            }

            CellRange selection = CurrentCellSelection;

            // Each of the four checks builds a fresh paste command only to ask MayExecute; none of
            // them is executed here.
            if (m_CellFormatCommandTarget.MayExecute(CreatePasteCommand(PasteOption.Content, sheet, selection)) ==
                MayExecuteResult.Yes)
            {
                m_BtPasteAll.Enabled = true;
            }
            else
            {
                m_BtPasteAll.Enabled = false;
            }

            if (m_CellFormatCommandTarget.MayExecute(CreatePasteCommand(PasteOption.CellFormat, sheet, selection)) ==
                MayExecuteResult.Yes)
            {
                m_BtPasteFormat.Enabled = true;
            }
            else
            {
                m_BtPasteFormat.Enabled = false;
            }

            if (m_CellFormatCommandTarget.MayExecute(CreatePasteCommand(PasteOption.Formulas, sheet, selection)) ==
                MayExecuteResult.Yes)
            {
                m_BtPasteFormulas.Enabled = true;
            }
            else
            {
                m_BtPasteFormulas.Enabled = false;
            }

            if (m_CellFormatCommandTarget.MayExecute(CreatePasteCommand(PasteOption.ValuesFormulas, sheet, selection)) ==
                MayExecuteResult.Yes)
            {
                m_BtPasteValues.Enabled = true;
            }
            else
            {
                m_BtPasteValues.Enabled = false;
            }

            // The bar paste item and the split button are enabled when at least one paste variant
            // is; with all four disabled both go off.
            barItemPaste.Enabled = m_BtPasteAll.Enabled || m_BtPasteFormat.Enabled || m_BtPasteFormulas.Enabled ||
                                   m_BtPasteValues.Enabled;
            m_SplitPaste.Enabled = barItemPaste.Enabled;

            // Note for users of the splitbutton:
            // We don't decide on the VISIBLE buttons inside the drop down list, but rather all of them are shown,
            // while we define the new DEFAULT item to be the first ENABLED item in a fixed order.
            // This if-elseif-elseif-elseif construct provides exactly this behavior.
            if (m_BtPasteAll.Enabled)
            {
                m_SplitPaste.DefaultItem = m_BtPasteAll;
            }
            else if (m_BtPasteFormat.Enabled)
            {
                m_SplitPaste.DefaultItem = m_BtPasteFormat;
            }
            else if (m_BtPasteFormulas.Enabled)
            {
                m_SplitPaste.DefaultItem = m_BtPasteFormulas;
            }
            else if (m_BtPasteValues.Enabled)
            {
                // If no variant is enabled, DefaultItem keeps its previous value, because no
                // branch assigns it.
                m_SplitPaste.DefaultItem = m_BtPasteValues;
            }

            // Cut, copy and format painter availability is refreshed together with paste here.
            UpdateCurrentState_Copy();
        }

        /// <summary>
        /// Each button and its matching bar item get the same enabled state from one MayExecute
        /// check on a freshly built command.
        /// </summary>
        private void UpdateCurrentState_Copy()
        {
            if (m_CellFormatCommandTarget.MayExecute(CreateCutCommand(CurrentSheet)) == MayExecuteResult.Yes)
            {
                m_BtCut.Enabled = true;
                barItemCut.Enabled = true;
            }
            else
            {
                m_BtCut.Enabled = false;
                barItemCut.Enabled = false;
            }

            if (m_CellFormatCommandTarget.MayExecute(CreateCopyCommand()) == MayExecuteResult.Yes)
            {
                m_BtCopy.Enabled = true;
                barItemCopy.Enabled = true;
            }
            else
            {
                m_BtCopy.Enabled = false;
                barItemCopy.Enabled = false;
            }

            // Only Enabled is set for the painter button; its Checked state is left to the
            // PainterMode property.
            if (m_CellFormatCommandTarget.MayExecute(CreateFormatPainterCommand()) == MayExecuteResult.Yes)
            {
                m_BtFormatPainter.Enabled = true;
            }
            else
            {
                m_BtFormatPainter.Enabled = false;
            }
        }

        /// <summary>
        /// When vertical alignment may run, the panel shows the current value and the alignment
        /// group is enabled; otherwise the panel is disabled and UpdateCurrentState_AlignmentGroup
        /// decides the group's state.
        /// </summary>
        private void UpdateCurrentState_VerticalAlignment()
        {
            if (m_CellFormatCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("FormatVerticalAlignment")) ==
                MayExecuteResult.Yes)
            {
                // The status is unboxed straight to CellVerticalAlign, so the target must return
                // that enum type for this ID.
                VerticalAlignment = (CellVerticalAlign) m_CellFormatCommandTarget.QueryStatus(
                    "FormatCurrentVerticalAlignment", null);

                m_AlignmentGroup.Enabled = true;
                m_VerticalAlignmentPanel.Enabled = true;
            }
            else
            {
                m_VerticalAlignmentPanel.Enabled = false;
                UpdateCurrentState_AlignmentGroup();
            }
        }

        /// <summary>
        /// Mirrors the vertical alignment update for horizontal alignment, using its own command
        /// and status IDs.
        /// </summary>
        private void UpdateCurrentState_HorizontalAlignment()
        {
            if (
                m_CellFormatCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("FormatHorizontalAlignment")) ==
                MayExecuteResult.Yes)
            {
                HorizontalAlignment = (CellHorizontalAlign) m_CellFormatCommandTarget.QueryStatus(
                    "FormatCurrentHorizontalAlignment", null);

                m_AlignmentGroup.Enabled = true;
                m_HorizontalAlignmentPanel.Enabled = true;
            }
            else
            {
                m_HorizontalAlignmentPanel.Enabled = false;
                UpdateCurrentState_AlignmentGroup();
            }
        }

        /// <summary>
        /// Even when font formatting may run, the group stays disabled unless formula customization
        /// is enabled for the selection; the current font is still read either way.
        /// </summary>
        private void UpdateCurrentState_Font()
        {
            if (m_CellFormatCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("FormatFont")) ==
                MayExecuteResult.Yes)
            {
                m_FontGroup.Enabled = IsFormulaCustomizationEnabledForCurrentSelection;
                CellFont = (Font) m_CellFormatCommandTarget.QueryStatus("FormatCurrentFont", null);
            }
            else
            {
                m_FontGroup.Enabled = false;
            }
        }

        /// <summary>
        /// Follows the alignment pattern: the current wrap flag is shown and the group enabled when
        /// the command may run, otherwise the button is disabled and the group decision is
        /// delegated.
        /// </summary>
        private void UpdateCurrentState_WordWrap()
        {
            if (m_CellFormatCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("FormatWordWrap")) ==
                MayExecuteResult.Yes)
            {
                // The status must be a boxed bool, because the cast unboxes it directly.
                WordWrap = (bool) m_CellFormatCommandTarget.QueryStatus("FormatCurrentWordWrap", null);
                m_AlignmentGroup.Enabled = true;
                m_BtWrapText.Enabled = true;
            }
            else
            {
                m_BtWrapText.Enabled = false;
                UpdateCurrentState_AlignmentGroup();
            }
        }
    }
}
