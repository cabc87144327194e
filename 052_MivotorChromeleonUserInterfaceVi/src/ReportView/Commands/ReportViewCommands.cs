/*
 * Turns user-interface requests into change commands and runs them against the ReportViewControl
 * through its IChangeCommandTarget interface. MayExecute is checked first, and the command runs
 * only when the answer is OK. Most format requests build one command per call. View-option
 * requests go through ExecuteSheetViewOptionsCommand, which clones the current options twice and
 * changes one clone, so ChangeViewOptionsCommand can switch between the two copies. The format
 * dialog works differently: it snapshots the whole report view before and after the dialog and
 * places a ReplaceAllReportViewDataCommand on the undo stack. Events are forwarded to
 * ReportTables.
 */
using System;
using System.Drawing;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables;
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Commands
{
    #region ReportViewCommands

    /// <summary>
    /// Provides ReportView commands.
    /// </summary>
    internal class ReportViewCommands: IReportViewCommands
    {
        /// <summary>
        /// The control that every command targets; it is set once in the constructor and is never
        /// null.
        /// </summary>
        private ReportViewControl m_ReportView;


        public ReportViewCommands(ReportViewControl reportView)
        {
            if (reportView == null)
            {
                throw new ArgumentNullException("reportView");
            }

            m_ReportView = reportView;
        }


        /// <summary>
        /// Returns the MayExecute answer whether or not the command ran, so callers can tell a
        /// refused command from an executed one.
        /// </summary>
        private MayExecuteResult ExecuteCommand(IChangeCommand command)
        {
            IChangeCommandTarget commandTarget = m_ReportView;
            MayExecuteResult mayExecuteResult = commandTarget.MayExecute(command);

            if (mayExecuteResult == MayExecuteResult.OK)
            {
                commandTarget.Execute(command);
            }

            return mayExecuteResult;
        }


        #region Report table related Commands
        public void InsertTable(string tableTypeId)
        {
            // The new table is inserted at the workbook's current sheet index.
            int currentSheetIndex = m_ReportView.Workbook.CurrentSheetIndex;

            InsertTableCommand insertTableCommand = new InsertTableCommand(currentSheetIndex, tableTypeId);
            ExecuteCommand(insertTableCommand);
        }

        public void DeleteTable()
        {
            DeleteTableCommand removeTableCommand = CreateDeleteTableCommand();
            ExecuteCommand(removeTableCommand);
        }

        /// <summary>
        /// Builds a delete command that is never run, only to ask MayExecute, so the answer matches
        /// what DeleteTable would get.
        /// </summary>
        public bool CanDeleteTable
        {
            get { return ((IChangeCommandTarget)m_ReportView).MayExecute(CreateDeleteTableCommand()) == MayExecuteResult.OK; }
        }


        /// <summary>
        /// The workbook's current sheet index is used directly as the index into ReportTables, so
        /// sheet and table numbering are treated as the same.
        /// </summary>
        private DeleteTableCommand CreateDeleteTableCommand()
        {
            int currentSheetIndex = m_ReportView.Workbook.CurrentSheetIndex;
            IReportTable currentReportTable = m_ReportView.ReportTables[currentSheetIndex];
            DeleteTableCommand deleteTableCommand = new DeleteTableCommand(currentSheetIndex, currentReportTable);
            return deleteTableCommand;
        }


        public void AutoformatTable(TableAutoFormatStyle style)
        {
            AutoFormatTableCommand autoFormatTableCommand = new AutoFormatTableCommand(style);
            ExecuteCommand(autoFormatTableCommand);
        }
        #endregion


        #region Format Commands
        /// <summary>
        /// ChangeAlignmentCommand has one constructor overload per aspect: horizontal alignment
        /// here, vertical alignment and word wrap (bool) in the next two methods.
        /// </summary>
        public void ChangeHorizontalAlignment(CellHorizontalAlign horizontalAlign)
        {
            ChangeAlignmentCommand command = new ChangeAlignmentCommand(horizontalAlign);
            ExecuteCommand(command);
        }


        public void ChangeVerticalAlignment(CellVerticalAlign verticalAlign)
        {
            ChangeAlignmentCommand command = new ChangeAlignmentCommand(verticalAlign);
            ExecuteCommand(command);
        }


        public void ChangeWordWrap(bool wordWrap)
        {
            ChangeAlignmentCommand command = new ChangeAlignmentCommand(wordWrap);
            ExecuteCommand(command);
        }


        public void ChangeIndention(bool increase)
        {
            ChangeIndentionCommand command = new ChangeIndentionCommand(increase);
            ExecuteCommand(command);
        }


        public void ChangeCellBorder(string borderFormatName, CellBorder border, CellBorderFormat format)
        {
            ChangeCellBorderCommand command = new ChangeCellBorderCommand(borderFormatName, border, format);
            ExecuteCommand(command);
        }


        /// <summary>
        /// Both border and format pairs go into one command.
        /// </summary>
        public void ChangeCellBorder(string borderFormatName, CellBorder border1, CellBorderFormat format1,
                                     CellBorder border2, CellBorderFormat format2)
        {
            ChangeCellBorderCommand command = new ChangeCellBorderCommand(borderFormatName, border1, format1, border2, format2);
            ExecuteCommand(command);
        }
        #endregion

        #region Font Commands
        public void ChangeFont(Font font)
        {
            ChangeFontCommand command = new ChangeFontCommand(font);
            ExecuteCommand(command);
        }
        #endregion


        #region NumberFormat Commands
        public void ChangeNumberFormat(string numberFormat)
        {
            ChangeNumberFormatCommand command = new ChangeNumberFormatCommand(numberFormat);
            ExecuteCommand(command);
        }


        public void ChangeNumberFormat(NumberFormatType numberFormat)
        {
            ChangeNumberFormatCommand command = new ChangeNumberFormatCommand(numberFormat);
            ExecuteCommand(command);
        }


        public void IncreaseDecimals()
        {
            // Increasing and decreasing share one command type, told apart by the named flag.
            IncreaseDecreaseDecimalsCommand command = new IncreaseDecreaseDecimalsCommand(increase: true);
            ExecuteCommand(command);
        }


        public void DecreaseDecimals()
        {
            IncreaseDecreaseDecimalsCommand command = new IncreaseDecreaseDecimalsCommand(increase: false);
            ExecuteCommand(command);
        }


        public void ShowThousandsSeparator(bool show)
        {
            ChangeThousandsSeparatorCommand command = new ChangeThousandsSeparatorCommand(show);
            ExecuteCommand(command);
        }
#endregion


        #region Color Commands
        public void ChangeTextColor(Color color)
        {
            ChangeTextColorCommand command = new ChangeTextColorCommand(color);
            ExecuteCommand(command);
        }


        public void ChangeFillColor(Color color)
        {
            ChangeFillColorCommand command = new ChangeFillColorCommand(color);
            ExecuteCommand(command);
        }
        #endregion


        #region View Commands
        public void ChangeViewScaleAbsolute(int newValue)
        {
            // The new absolute value is formatted into the command name, and the scale is replaced
            // rather than adjusted.
            string name = string.Format(Properties.Resources.COMMAND_NAME_CHANGE_VIEW_SCALE, newValue);
            ExecuteSheetViewOptionsCommand(name, options => options.ViewScale = newValue);
        }


        public void ChangeViewScaleRelative(int newValue)
        {
            // newValue is added to the current scale. For example, 100 with -10 becomes 90 and is
            // named zoom out; zero or a positive value is named zoom in. No bounds are applied
            // here.
            string name = newValue < 0 ? Properties.Resources.COMMAND_NAME_ZOOM_OUT : Properties.Resources.COMMAND_NAME_ZOOM_IN;
            ExecuteSheetViewOptionsCommand(name, options => options.ViewScale += newValue);
        }

        public void ChangeDisplayFormulaBar(bool enabled)
        {
            string name = enabled
                              ? Properties.Resources.COMMAND_NAME_SHOW_FORMULA_BAR
                              : Properties.Resources.COMMAND_NAME_HIDE_FORMULA_BAR;
            ExecuteSheetViewOptionsCommand(name, options => options.DisplayFormulaBar = enabled);
        }

        public void ChangeDisplayHeadings(bool enabled)
        {
            string name = enabled
                              ? Properties.Resources.COMMAND_NAME_SHOW_HEADINGS
                              : Properties.Resources.COMMAND_NAME_HIDE_HEADINGS;
            ExecuteSheetViewOptionsCommand(name, options => options.DisplayHeadings = enabled);
        }

        public void ChangeDisplayGridlines(bool enabled)
        {
            string name = enabled
                              ? Properties.Resources.COMMAND_NAME_SHOW_GRIDLINES
                              : Properties.Resources.COMMAND_NAME_HIDE_GRIDLINES;
            ExecuteSheetViewOptionsCommand(name, options => options.DisplayGridlines = enabled);
        }

        public void ChangeEnableFixedColumns(bool enabled)
        {
            string name = enabled
                              ? Properties.Resources.COMMAND_NAME_ENABLE_FIXED_COLUMNS
                              : Properties.Resources.COMMAND_NAME_DISABLE_FIXED_COLUMNS;
            ExecuteSheetViewOptionsCommand(name, options => options.EnableFixedColumns = enabled);
        }

        /// <summary>
        /// Setting the count also sets the enable flag: 0 turns fixed columns off and any other
        /// number turns them on. For example, 3 gives NumberOfFixedColumns 3 and EnableFixedColumns
        /// true.
        /// </summary>
        public void ChangeNumberOfFixedColumns(int number)
        {
            string name = string.Format(Properties.Resources.COMMAND_NAME_CHANGE_FIXED_COLUMNS, number);
            ExecuteSheetViewOptionsCommand(name, options =>
                                                     {
                                                         options.NumberOfFixedColumns = number;
                                                         options.EnableFixedColumns = number != 0;
                                                     });
        }

        public void ChangeEnableFixedRows(bool enabled)
        {
            string name = enabled
                              ? Properties.Resources.COMMAND_NAME_ENABLE_FIXED_ROWS
                              : Properties.Resources.COMMAND_NAME_DISABLE_FIXED_ROWS;
            ExecuteSheetViewOptionsCommand(name, options => options.EnableFixedRows = enabled);
        }

        /// <summary>
        /// Showing formulas is not part of ViewOptions here; it has its own command and its own
        /// state, CurrentShowFormulas.
        /// </summary>
        public void ChangeShowFormulas(bool show)
        {
            ChangeShowFormulasCommand command = new ChangeShowFormulasCommand(show);
            ExecuteCommand(command);
        }
      
        /// <summary>
        /// Works like ChangeNumberOfFixedColumns: 0 disables fixed rows and any other count enables
        /// them.
        /// </summary>
        public void ChangeNumberOfFixedRows(int number)
        {
            string name = string.Format(Properties.Resources.COMMAND_NAME_CHANGE_FIXED_ROWS, number);
            ExecuteSheetViewOptionsCommand(name, options =>
                                                     {
                                                         options.NumberOfFixedRows = number;
                                                         options.EnableFixedRows = number != 0;
                                                     });
        }

        /// <summary>
        /// Records the current table index and two clones of the current options, then applies the
        /// action to one clone only. The live options stay unchanged until the command executes,
        /// and the "previous" clone stays unaffected by later edits.
        /// </summary>
        private void ExecuteSheetViewOptionsCommand(string name, Action<ViewOptions> action)
        {
            int tableIndex = m_ReportView.ReportTables.CurrentTableIndex;
            ViewOptions viewOptions = CurrentViewOptions; 
            ViewOptions previous = viewOptions.Clone();
            ViewOptions modified = viewOptions.Clone();
            action(modified);
            ChangeViewOptionsCommand command = new ChangeViewOptionsCommand(name, tableIndex, previous, modified);
            ExecuteCommand(command);
        }

        public ViewOptions CurrentViewOptions
        {
            get { return m_ReportView.ReportTables.CurrentViewOptions; }
        }

        public bool CurrentShowFormulas
        {
            get { return m_ReportView.ReportTables.CurrentShowFormulas; }
        }
        #endregion


        #region IReportViewCommands Members
        /// <summary>
        /// Uses the same sheet-index lookup as CreateDeleteTableCommand.
        /// </summary>
        public IReportTable CurrentReportTable
        {
            get 
            {
                int currentSheetIndex = m_ReportView.Workbook.CurrentSheetIndex;
                return m_ReportView.ReportTables[currentSheetIndex];
            }
        }

        /// <summary>
        /// These accessors pass handlers straight to ReportTables, so a handler must be removed
        /// through the same path it was added.
        /// </summary>
        public event EventHandler CurrentViewOptionsChanged
        {
            add { m_ReportView.ReportTables.CurrentViewOptionsChanged += value; }
            remove { m_ReportView.ReportTables.CurrentViewOptionsChanged -= value; }
        }

        public event EventHandler CurrentShowFormulasChanged
        {
            add { m_ReportView.ReportTables.CurrentShowFormulasChanged += value; }
            remove { m_ReportView.ReportTables.CurrentShowFormulasChanged -= value; }
        }

        public event EventHandler TableListChanged
        {
            add { m_ReportView.ReportTables.TableListChanged += value; }
            remove { m_ReportView.ReportTables.TableListChanged -= value; }
        }

        /// <summary>
        /// The RestoreCompleteReportViewCommand constructor captures the view state, so the
        /// snapshot reflects the moment this method is called.
        /// </summary>
        public RestoreCompleteReportViewCommand CreateRestoreCommand(string commandName)
        {
            RestoreCompleteReportViewCommand capturedReportViewData = new RestoreCompleteReportViewCommand(commandName, m_ReportView);
            return capturedReportViewData;
        }


        public bool OpenFormatDialog(FormatCellsDialogPages pages, FormatCellsDialogPages selectPage,
                                            string commandName, string inverseCommandName)
        {
            // The "before" snapshot is taken first and named with the inverse name; it is the
            // state that undo returns to. It also stores the selection the user had before it is
            // widened below.
            RestoreCompleteReportViewCommand capturedReportViewData = CreateRestoreCommand(inverseCommandName);

            IReportTable table = m_ReportView.ReportTables.CurrentTable;

            // Widens the selection to the table's formattable range, so the dialog works on that
            // range.
            ExtendSelectionToFormattableRange(table);

            // The try/finally pairs BeginFormatUpdate with FinishedFormatUpdate, even when the
            // dialog is cancelled or throws.
            try
            {
                table.BeginFormatUpdate();
                if (!m_ReportView.SheetDialogs.ShowCellFormatDialog(pages, selectPage))
                {
                    // On cancel, no undo entry is made, and the finally block still closes the
                    // format update.
                    return false;
                }
            }
            finally
            {
                table.FinishedFormatUpdate();
            }
           
            // The "after" snapshot is taken once the dialog has returned, so it holds the dialog's
            // changes.
            RestoreCompleteReportViewCommand finalCapturedReportViewData = CreateRestoreCommand(commandName);
            ReplaceAllReportViewDataCommand command = new ReplaceAllReportViewDataCommand(finalCapturedReportViewData,
                                                                                     capturedReportViewData);
            // The pair is added directly to the undo/redo stack instead of going through
            // MayExecute/Execute, because the "after" state is already in place.
            m_ReportView.AddCommandToUndoRedoStack(command);

            return true;
        }
        #endregion

        public void ShowCheckFormulasDialog()
        {
            m_ReportView.ShowCheckFormulasDialog();
        }

        #region Utility


        /// <summary>
        /// Selects exactly the range that the table reports as formattable.
        /// </summary>
        private static void ExtendSelectionToFormattableRange(IReportTable table)
        {
            table.SelectFormattableCellRange(table.GetFormattableCellRange());
        }
        #endregion
    }
    #endregion
}
