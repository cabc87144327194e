using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.ComponentTable
{
    /// <summary>
    /// Sort Options Dialog
    /// </summary>
    internal partial class CompTableRprtTableSortOptionsDialog : IntegrationReportTablePropertiesDialog
    {
        /// <summary>
        /// Creates an instance of <see cref="CompTableRprtTableSortOptionsDialog"/>
        /// 
        /// </summary>
        public CompTableRprtTableSortOptionsDialog()
        {
            InitializeComponent();
            // The parser follows the current thread's culture, so the user types the formula in
            // local notation while the model keeps a culture-invariant copy.
            formulaTextBoxSortFormula.Model.ParserLocalization = Mivotor.Common.ReportFormula.ReportFormula.CreateCurrentThreadParserLocalization();
            // The sort formula is applied only when the edit is committed, not on each keystroke.
            formulaTextBoxSortFormula.Model.FormulaCommitted += Model_FormulaCommitted;
        }

        /// <summary>
        /// Updates all controls when the command target changes.
        /// </summary>
        protected override void OnCommandTargetChanged()
        {
            // The dialog may now point to a different table, so every control is reloaded from its
            // properties.
            UpdateAllControls();
        }

        /// <summary>
        /// Overridden as we need to update the dialog's display in response
        /// to the table's properties changing and the command target changing.
        /// </summary>
        /// <param name="sender">the sender</param>
        /// <param name="e">the event argsd</param>
        protected override void CommandTarget_StatusChanged(object sender, StatusChangedEventArgs e)
        {
            base.CommandTarget_StatusChanged(sender, e);
            // Only changes to table properties or to the target list can alter what this dialog
            // shows, so other status ids are ignored.
            if (e.StatusId == "TableProperties" || e.StatusId == "CommandTargetListChanged")
                UpdateAllControls();
        }

        // resharper is complaining about this unused "sender" param to no end; but as this is
        // the default form for event handlers, it is better to leave it there
        /// <summary>
        /// The Sort Formula textbox handles the model's commpletion of editing, i.e. pressing Enter
        /// to commit the contents of the textbox.
        /// </summary>
        /// <param name="sender">The source of the event; can be of type Object<br></br><see cref="FormulaModelBase"/>.
        /// "sender" is unused.</param>
        /// <param name="e">Event Arguments. Unused. "e" is unused.</param>
        public void Model_FormulaCommitted(object sender, EventArgs e)
        {
            // The culture-invariant text is stored, so the saved sort formula does not depend on
            // the user's locale.
            string cultureInvariantFormula = formulaTextBoxSortFormula.Model.CultureInvariantText;
            TryExecuteCommand(IntegrationReportTableCommands.BuildSortFormulaCommand(cultureInvariantFormula, TableProperties));
        }

        /// <summary>
        /// Raises event CheckChanged, which is handled to execute the <see cref="IntegrationReportTableCommands.BuildIgnoreCaseComparingTextResultsCommand"/>.
        /// </summary>
        /// <param name="sender">The source of the event; can be of type Object<br></br><see cref="FormulaModelBase"/>.
        /// "sender" is unused.</param>
        /// <param name="e">Event Arguments. Unused. "e" is unused.</param>
        private void checkBoxIgnoreCaseComparingTextResults_CheckedChanged(object sender, EventArgs e)
        {
            // Setting Checked from code in UpdateGroupingControls also raises this event and runs
            // the command again with the current value.
            TryExecuteCommand(IntegrationReportTableCommands.BuildIgnoreCaseComparingTextResultsCommand(checkBoxIgnoreCaseComparingTextResults.Checked, TableProperties));
        }

        /// <summary>
        /// Updates the sort formula textbox and the ignore-case checkbox based on the current
        /// <see cref="IntegrationReportTableProperties"/>.
        /// </summary>
        private void UpdateAllControls()
        {
            var properties = TableProperties;
            // Without table properties there is nothing to show, and the controls keep their
            // previous values.
            if (properties == null) return;
            // the formula textbox needs to be set before anything else, because otherwise the checkboxes will
            // be overwritten with values into the all table columns (and properties) when ColumnsChanged event is fired
            // from contents table

            var env = GetEnvironment();
            var helper = new DataPresentationContextHelper(env.Context);

            // the Formula Text-box handles the "Enter"-key 
            formulaTextBoxSortFormula.CustomFormulaSource = GetCustomFormulaSource();
            // The formula source and its manager are set before the formula text is loaded below.
            formulaTextBoxSortFormula.CustomFormulaSourceManager = helper.CurrentCustomFormulaSourceManager;
            
            // The formula text and the checkbox are filled after the formula sources are set.
            UpdateGroupingControls(properties);
        }
        /// <summary>
        /// Updates some controls based on the <see cref="IntegrationReportTableProperties"/>
        /// </summary>
        /// <param name="properties"></param>
        private void UpdateGroupingControls(IntegrationReportTableProperties properties)
        {
            if (properties == null)
                properties = TableProperties;

            EnableDisableGroupingControls(properties);

            // The invariant text is assigned, and the textbox displays it in the parser's local
            // notation.
            formulaTextBoxSortFormula.Model.CultureInvariantText = properties.SortFormula;
            formulaTextBoxSortFormula.Context = Context;

            checkBoxIgnoreCaseComparingTextResults.Checked = properties.IgnoreCaseComparingTextResults;
        }

        private void EnableDisableGroupingControls(IntegrationReportTableProperties properties)
        {
            if (properties == null)
                properties = TableProperties;

            // While sorting by peak number is on, the sort formula and the ignore-case option are
            // disabled because they do not apply.
            formulaTextBoxSortFormula.Enabled = !properties.SortByPeakNumber;
            checkBoxIgnoreCaseComparingTextResults.Enabled = !properties.SortByPeakNumber;
        }

        private ICustomFormulaSource GetCustomFormulaSource()
        {
            var env = GetEnvironment();
            var helper = new DataPresentationContextHelper(env.Context);
            // In the "DataProcessing" category formulas come from the current layout; in any other
            // category they come from the report definition. Either cast gives null when that
            // object is not an ICustomFormulaSource.
            return
                ((IObjectWithTypeId)env.ActiveCategory).ObjectTypeID == "DataProcessing"
                    ? helper.CurrentDataPresentationLayout as ICustomFormulaSource
                    : helper.CurrentReportDefinition as ICustomFormulaSource;
        }

        /// <summary>
        /// Queries the <see cref="IDataPresentationEnvironment"/> of the associated command implementation
        /// </summary>
        /// <returns></returns>
        private IDataPresentationEnvironment GetEnvironment()
        {
            // The environment is fetched from the command target each time, so it follows the
            // currently attached target.
            return ChangeCommandTarget.QueryStatusObject<IDataPresentationEnvironment>("Environment");
        }
    }
}
