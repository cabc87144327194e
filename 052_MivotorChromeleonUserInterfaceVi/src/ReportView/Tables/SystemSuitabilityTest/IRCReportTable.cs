/*
 * Renders a report table that lists, for the current sample's processing method, each system
 * suitability test with its IRC pass and fail actions, their displayed parameters, and its error
 * actions on pass and fail. A filter change travels from a command through Execute into
 * Properties, whose Changed event marks dependencies changed, re-renders and notifies listeners,
 * while Execute records the command for undo. DoRender counts the body rows the filtered tests
 * need, sizes the body once, then writes each test's block; the counting and the writing advance
 * by the same rule. The properties are saved and loaded under the "Properties" id alongside the
 * base table state.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Windows.Forms;

using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;

using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;

using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SystemSuitabilityTest
{
    /// <summary>
    /// <para>
    /// This class extends the <see cref="ReportTableBase"/> class.
    /// It contains all specific features of a IRC report.
    /// </para>
    /// </summary>
    internal class IRCReportTable
        : ReportTableBase
    {
        /// <summary>
        /// The unique Id for this table. THIS MUST NEVER BE CHANGED!
        /// </summary>
        public const string TableId = "system_suitability_test_IRC";

        /// <summary>
        /// The Xml id of this table's properties.
        /// </summary>
        private const string PropertiesXmlId = "Properties";

        /// <summary>
        /// Backing field for Commands, created on first use and tied to this table as its command
        /// target.
        /// </summary>
        public IRCReportTableCommands m_Commands;

        protected override string TableType
        {
            get
            {
                return TableId;
            }
        }

        protected override int NumberOfHeaderRows
        {
            get
            {
                return 1;
            }
        }

        protected override int NumberOfFooterRows
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// The eight columns are number, name, pass action, its parameters, fail action, its
        /// parameters, pass error action and fail error action, matching the header cells written
        /// in DoRender.
        /// </summary>
        protected override int NumberOfColumns
        {
            get
            {
                return 8;
            }
        }

        protected IRCReportTableCommands Commands
        {
            get
            {
                return m_Commands ?? (m_Commands = new IRCReportTableCommands(this));
            }
        }

        public IRCReportTableProperties Properties { get; private set; }

        #region constructor & destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="IRCReportTable"/> class.
        /// </summary>
        public IRCReportTable()
        {
            // This subscription is what turns a property change into a re-render; see
            // Properties_Changed.
            this.Properties = new IRCReportTableProperties();
            this.Properties.Changed += Properties_Changed;
        }

        #endregion
        #region methods that do some real work

        protected override IReportObject CreateReportContext()
        {
            return null;
        }

        protected override IReportTableRibbon CreateReportTableRibbon()
        {
            GenericReportTableRibbon ribbon = new GenericReportTableRibbon(Commands);
            ribbon.InteractiveAccelerator = "TS";
            ribbon.Title = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.RIBBON_TAB_TITLE_SST_IRC;

            ribbon.Add(new IRCCaseFilterRibbonToolStrip());
            return ribbon;
        }

        /// <summary>
        /// The case filter command is always allowed here; every other command is left to the base
        /// class.
        /// </summary>
        public override MayExecuteResult MayExecute(IChangeCommand command)
        {
            if (command.CommandId == IRCReportTableCommands.CommandId_CasesTypesToShow)
            {
                return MayExecuteResult.OK;
            }

            return base.MayExecute(command);
        }

        public override void Execute(IChangeCommand command)
        {
            // This call is important, because it must update the (internal) TableProperties
            // object with the properties of all potential column-level properties dialogs
            PrepareCommandExecution();

            // The cast needs the command to be a ChangeCommand of the case-type enum, which is how
            // CreateSetCaseTypesToShowCommand builds it; the value is then applied through
            // SetCaseTypesToShow.
            if (command.CommandId == IRCReportTableCommands.CommandId_CasesTypesToShow)
            {
                SetCaseTypesToShow((ChangeCommand<IRCReportTableProperties.IRCCaseTypesToShowEnum>)command);
            }
            else
            {
                base.Execute(command);
            }

            // Recording happens after the change is applied, and only when an environment is set;
            // without one the change still takes effect but cannot be undone.
            if (Environment != null)
            {
                Environment.UndoRedo.AddCommand(command, this);
            }
        }

        /// <summary>
        /// IRCReportTableCommands finds the table through the "Table" id, and its
        /// QueryId_Properties has the same text as PropertiesXmlId, so both of its queries are
        /// answered here.
        /// </summary>
        public override object QueryStatus(string statusId, object parameter)
        {
            switch (statusId)
            {
                case PropertiesXmlId:
                    return Properties;

                case IRCReportTableCommands.QueryId_Table:
                    return this;

                default:
                    return base.QueryStatus(statusId, parameter);
            }
        }

        /// <summary>
        /// Runs when the properties object raises Changed. The order matters: dependencies are
        /// marked changed, the table is rendered with the new filter, and only then are listeners
        /// told through the status and properties-changed notifications, so they see the new
        /// contents.
        /// </summary>
        private void Properties_Changed(object sender, EventArgs e)
        {
            ItemDependencies.HasSomethingChanged = true;

            Render();

            OnStatusChanged(new StatusChangedEventArgs(IRCReportTableCommands.StatusChanged_TableProperties));
            OnReportTablePropertiesChanged();

        }

        private void SetCaseTypesToShow(ChangeCommand<IRCReportTableProperties.IRCCaseTypesToShowEnum> command)
        {
            Properties.CaseTypesToShow = command.Value;
        }

        /// <summary>
        /// The property window holds one page, the case type filter dialog with its help topic,
        /// bound to commandTarget so the dialog's buttons send their commands to it.
        /// </summary>
        protected override IPropertyWindowContent CreateTableProperties(IChangeCommandTarget commandTarget)
        {
            PropertyWindowContent propertyWindowContents = new PropertyWindowContent()
            {
                ChangeCommandTarget = commandTarget
            };

            propertyWindowContents.SourceName = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.RIBBON_TAB_TITLE_SST_IRC;

            propertyWindowContents.Add(Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.PAGE_NAME_SST_CASE_TYPE_FILTER, typeof(IRCFilterByCasePropertiesDialog), HelpTopicId.RepTab_SystemSuitabilityTest_CaseTypeFilter);

            return propertyWindowContents;
        }

        /// <summary>
        /// Running test number written into column 0; RenderIRCReportTableRows resets it to 1 and
        /// RenderSST increments it once per test.
        /// </summary>
        protected int Counter = 1;

        /// <summary>
        /// Renders this report table instance.
        /// </summary>
        protected override void DoRender()
        {
            // Add all application objects used in the report.
            // For details see description of 'ItemDependencies' property.
            ItemDependencies.Clear();

            // Returning here happens after ItemDependencies is cleared but before
            // EraseCurrentTable, so the grid keeps its earlier cell values.
            IInjection injection = ContextHelper.CurrentSample;

            if (injection == null)
            {
                // Table cannot be rendered, all in result sets deselected
                return;
            }

            try
            {
                EraseCurrentTable();

                // This call restores the table cells which were deleted by the previous call.
                CurrentSelection.Restore();

                // A null result skips the rows and shows a message instead; which message depends
                // on whether the injection names an instrument method.
                IProcessingMethod processingMethod = injection.TryGetProcessingMethod();
                ItemDependencies.AddProcessingMethod(processingMethod);

                // Header Row
                SetHeaderCellValue(0, 0, Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.IRC_REPORT_HEADER_NUMBER);
                SetHeaderCellValue(0, 1, Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.IRC_REPORT_HEADER_NAME);
                SetHeaderCellValue(0, 2, Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.IRC_REPORT_HEADER_PASS_ACTIONS);
                SetHeaderCellValue(0, 3, Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.IRC_REPORT_HEADER_PARAMETERS);
                SetHeaderCellValue(0, 4, Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.IRC_REPORT_HEADER_FAIL_ACTIONS);
                SetHeaderCellValue(0, 5, Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.IRC_REPORT_HEADER_PARAMETERS);
                SetHeaderCellValue(0, 6, Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.IRC_REPORT_HEADER_PASS_ERROR_ACTION);
                SetHeaderCellValue(0, 7, Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.IRC_REPORT_HEADER_FAIL_ERROR_ACTION);

                if (processingMethod != null)
                {
                    // Counting comes first because the body is sized once, through
                    // ChangeNumberOfBodyRows, before RenderSST writes into it.
                    int rows = IRCReportTableRows(processingMethod);

                    RenderIRCReportTableRows(processingMethod, rows);
                }
                else
                {
                    if (string.IsNullOrEmpty(injection.InstrumentMethodName))
                    {
                        RenderErrorMessage(Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.ERROR_PROCESSING_METHOD_NOT_SPECIFIED);
                    }
                    else
                    {
                        string content = string.Format(
                            CultureInfo.CurrentCulture,
                            Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.ERROR_PROCESSING_METHOD_NOT_AVAILABLE,
                            injection.InstrumentMethodName);
                        RenderErrorMessage(content);
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from reading the method or writing rows replaces the body with one
                // message row carrying the instrument method name and the exception text;
                // injection cannot be null here because that case returned before the try.
                string content = string.Format(
                    CultureInfo.CurrentCulture,
                    Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.ERROR_PROCESSING_METHOD_READING,
                    injection.InstrumentMethodName,
                    e.Message);
                RenderErrorMessage(content);
            }
        }

        /// <summary>
        /// Writes an empty string into every cell of all NumberOfColumns columns and NumberOfRows
        /// rows, so no value from the last render survives into the new one.
        /// </summary>
        private void EraseCurrentTable()
        {
            for (int i = 0; i < NumberOfColumns; ++i)
            {
                for (int j = 0; j < NumberOfRows; ++j)
                {
                    SetCellValue(j, i, "");
                }
            }
        }

        /// <summary>
        /// Must count rows exactly as RenderSST advances them. For each filtered test it sums the
        /// display properties of its pass actions and of its fail actions and adds the larger sum,
        /// or 1 if both are 0. Example: pass actions with 2 and 1 properties give 3, one fail
        /// action with 1 property gives 1, so the test takes 3 rows; a test with no properties at
        /// all takes 1.
        /// </summary>
        private int IRCReportTableRows(IProcessingMethod processingMethod)
        {
            int rowCount = 0;
            // The enum maps to the two filter flags as SSTCases (true, false), UnconditionalCases
            // (false, true) and AllCases (true, true); UnknownEnumValue sets both false.
            bool showSSTCases = Properties.CaseTypesToShow == IRCReportTableProperties.IRCCaseTypesToShowEnum.SSTCases ||
                Properties.CaseTypesToShow == IRCReportTableProperties.IRCCaseTypesToShowEnum.AllCases;
            bool showUnconditionalCases = Properties.CaseTypesToShow == IRCReportTableProperties.IRCCaseTypesToShowEnum.UnconditionalCases ||
                Properties.CaseTypesToShow == IRCReportTableProperties.IRCCaseTypesToShowEnum.AllCases;

            foreach (ISystemSuitabilityTest i in processingMethod.SystemSuitabilityTests.FilteredTestList(showSSTCases, showUnconditionalCases))
            {
                Mivotor.Chromeleon.Data.SystemSuitabilityTest test = (Mivotor.Chromeleon.Data.SystemSuitabilityTest)i;
                // Rendering advances by DisplayProperties, so these totals count them as well.
                int j = test.IRCStep.PassActions.Sum(action => action.DisplayProperties.Count);
                int k = test.IRCStep.FailActions.Sum(action => action.DisplayProperties.Count);

                if (j == 0 && k == 0)
                {
                    rowCount += 1;
                }
                else
                {
                    rowCount += Math.Max(j, k);
                }
            }

            return rowCount;
        }

        /// <summary>
        /// Uses the same filter flags as IRCReportTableRows, so the tests that were counted are the
        /// ones rendered into those rows; each RenderSST call returns the first row of the next
        /// test.
        /// </summary>
        private void RenderIRCReportTableRows(IProcessingMethod processingMethod, int rows)
        {
            ChangeNumberOfBodyRows(rows);
            int rowIndex = 0;
            Counter = 1;
            bool showSSTCases = Properties.CaseTypesToShow == IRCReportTableProperties.IRCCaseTypesToShowEnum.SSTCases ||
                Properties.CaseTypesToShow == IRCReportTableProperties.IRCCaseTypesToShowEnum.AllCases;
            bool showUnconditionalCases = Properties.CaseTypesToShow == IRCReportTableProperties.IRCCaseTypesToShowEnum.UnconditionalCases ||
                Properties.CaseTypesToShow == IRCReportTableProperties.IRCCaseTypesToShowEnum.AllCases;

            foreach (ISystemSuitabilityTest i in processingMethod.SystemSuitabilityTests.FilteredTestList(showSSTCases, showUnconditionalCases))
            {
                Mivotor.Chromeleon.Data.SystemSuitabilityTest test = (Mivotor.Chromeleon.Data.SystemSuitabilityTest)i;
                rowIndex = RenderSST(test, rowIndex);
            }
        }

        /// <summary>
        /// Writes the number, name and both error actions on the test's first row, then lays pass
        /// actions in columns 2 and 3 and fail actions in columns 4 and 5 side by side from that
        /// row. With the counting example starting at row 5, pass rendering ends at 8 and fail at
        /// 6, so the next test starts at 8; if neither side wrote any parameter, both return 5 and
        /// the test still takes one row, matching the count of 1.
        /// </summary>
        private int RenderSST(Mivotor.Chromeleon.Data.SystemSuitabilityTest test, int row)
        {
            int nextRow = row;
            int colNumber = 0;
            SetBodyCellValue(nextRow, colNumber, Counter++);
            SetBodyCellValue(row, 1, test.Name);
            SetBodyCellValue(row, 6, test.IRCStep.ErrorActionPass.ToLocalizedString());
            SetBodyCellValue(row, 7, test.IRCStep.ErrorActionFail.ToLocalizedString());
            int rowIndexPassActions = RenderPassActions(test, row);
            int rowIndexFailActions = RenderFailActions(test, row);
            int nextRows = Math.Max(rowIndexPassActions, rowIndexFailActions);
            if (nextRows == row)
            {
                row += 1;
            }
            else
            {
                row = nextRows;
            }

            return row;
        }

        private int RenderPassActions(Mivotor.Chromeleon.Data.SystemSuitabilityTest test, int row)
        {
            int newRow = row;

            // Each action's name goes on its first parameter row and each parameter value takes
            // its own row in column 3; an action with no display properties advances no row.
            foreach (IRCAction i in test.IRCStep.PassActions)
            {
                SetBodyCellValue(newRow, 2, i.Name);

                foreach (string j in i.DisplayProperties.Values.Cast<object>().Select(Convert.ToString))
                {
                    SetBodyCellValue(newRow++, 3, j);
                }
            }

            return newRow;
        }

        private int RenderFailActions(Mivotor.Chromeleon.Data.SystemSuitabilityTest test, int row)
        {
            int newRow = row;

            // Mirrors RenderPassActions for columns 4 and 5; the two sides start at the same row
            // and advance independently.
            foreach (IRCAction i in test.IRCStep.FailActions)
            {
                SetBodyCellValue(newRow, 4, i.Name);

                foreach (string j in i.DisplayProperties.Values.Cast<object>().Select(Convert.ToString))
                {
                    SetBodyCellValue(newRow++, 5, j);
                }
            }

            return newRow;
        }

        /// <summary>
        /// Shrinks the body to a single row with the message in column 0 and blanks the other seven
        /// cells, so no cell of an earlier render remains in that row.
        /// </summary>
        private void RenderErrorMessage(string errorMessage)
        {
            ChangeNumberOfBodyRows(1);
            SetBodyCellValue(0, 0, errorMessage);
            SetBodyCellValue(0, 1, string.Empty);
            SetBodyCellValue(0, 2, string.Empty);
            SetBodyCellValue(0, 3, string.Empty);
            SetBodyCellValue(0, 4, string.Empty);
            SetBodyCellValue(0, 5, string.Empty);
            SetBodyCellValue(0, 6, string.Empty);
            SetBodyCellValue(0, 7, string.Empty);

        }

        #endregion

        #region IReportTable Implementation

        public override void ReadFrom(ICmSerializationSource source)
        {
            base.ReadFrom(source);

            // Not required, so that tables saved without properties load. They keep the constructor
            // defaults, which show SSTCases.
            source.ReadObject(PropertiesXmlId, Properties, false);
        }

        /// <summary>
        /// Properties are stored under the "Properties" id that ReadFrom reads back.
        /// </summary>
        public override void WriteTo(ICmSerializationTarget target)
        {
            target.WriteObject(PropertiesXmlId, Properties);

            base.WriteTo(target);
        }

        /// <summary>
        /// The formatted output adds the case filter as a named property after the base table's
        /// content.
        /// </summary>
        public override void WriteTo(ICmFormattedSerializationTarget target)
        {
            base.WriteTo(target);

            ((ICmFormattedSerializable)Properties).WriteTo(target);
        }

        #endregion
        #region Embedded windows support

        public override bool CanEditColumn(int columnIndex)
        {
            return IsValidColumnIndex(columnIndex);
        }

        /// <summary>
        /// The column index is not used: every column opens the same case type filter page.
        /// </summary>
        public override void EditColumn(int columnIndex)
        {
            IRCReportTableCommands.ShowColumnProperties(this);
        }

        #endregion

        #region Events

        /// <summary>
        /// Handling report table doubleclicks
        /// </summary>
        /// <param name="row">Physical row index</param>
        /// <param name="column">Physical column index</param>
        protected override void OnDoubleClick(int row, int column)
        {
            // Editing opens only in interactive mode, for a valid column, and for a click in a
            // header row; body clicks get only the base handling.
            base.OnDoubleClick(row, column);

            if (!InteractiveMode)
            {
                return;
            }

            if (!IsValidColumnIndex(column))
            {
                return;
            }

            if (row < NumberOfHeaderRows)
            {
                EditColumn(column);
            }
        }

        #endregion
    }
}
