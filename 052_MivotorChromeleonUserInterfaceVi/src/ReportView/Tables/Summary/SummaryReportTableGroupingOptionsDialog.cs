/*
 * Edits a summary table's grouping and sort options. Values are read from and written to the table
 * through a lazily created SummaryReportTableCommands, and each control's change handler calls the
 * matching setter. UpdateStatus refreshes every control whenever a different ChangeCommandTarget
 * is assigned, or when the command interface reports a "TableProperties" or
 * "CommandTargetListChanged" status. While the table sorts by injection number, the formula box
 * and the other grouping options stay disabled, but their stored values are still shown.
 */
using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;

using Syncfusion.Windows.Forms.Tools;

using IReportObject = Mivotor.Common.ReportFormula.IReportObject;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary
{
    public partial class SummaryReportTableGroupingOptionsDialog : UserControl, IObjectWithChangeCommandTarget
    {
        /// <summary>
        /// Stays null until CommandInterface is first read.
        /// </summary>
        SummaryReportTableCommands m_CommandInterface;

        internal SummaryReportTableCommands CommandInterface
        {
            get
            {
                // Creating the instance on first access means StatusChanged is subscribed exactly
                // once, because later reads return the stored instance. It starts with no target,
                // and the target is set later through ChangeCommandTarget.
                if (m_CommandInterface == null)
                {
                    m_CommandInterface = new SummaryReportTableCommands (null);
                    m_CommandInterface.StatusChanged += CommandInterface_StatusChanged;
                }

                return m_CommandInterface;
            }
        }

        /// <summary>
        /// Sets the command target.
        /// </summary>
        public IChangeCommandTarget ChangeCommandTarget
        {
            get { return CommandInterface.ChangeCommandTarget; }
            set
            {
                // Assigning the target that is already set returns here without refreshing the
                // controls.
                if (CommandInterface.ChangeCommandTarget == value)
                    return;

                CommandInterface.ChangeCommandTarget = value;
                // A new target can carry different table properties, so all controls are reloaded
                // from it.
                UpdateStatus ();
            }
        }

        /// <summary>
        /// Get the context used for the expression editor.
        /// </summary>
        protected IReportObject Context
        {
            get
            {
                // Without a target there is no report context, so the formula box gets a null
                // context.
                if (ChangeCommandTarget == null)
                    return null;

                return ChangeCommandTarget.QueryStatusObject<IReportObject> (
                                                "ReportContext");
            }
        }

        public SummaryReportTableGroupingOptionsDialog ()
        {
            InitializeComponent ();

            // The parser follows the current thread's culture, so formulas are typed in the user's
            // notation, while CultureInvariantText is what gets stored.
            formulaTextBoxSortFormula.Model.ParserLocalization = ReportFormula.CreateCurrentThreadParserLocalization();
            // The sort formula reaches the table only when the model raises FormulaCommitted.
            formulaTextBoxSortFormula.Model.FormulaCommitted +=
                Model_FormulaCommitted;
        }

        private IDataPresentationEnvironment GetEnvironment ()
        {
            // Reached only through UpdateStatus, which returns early when ChangeCommandTarget is
            // null.
            return ChangeCommandTarget.QueryStatusObject<IDataPresentationEnvironment> (
                                    "Environment");
        }

        private ICustomFormulaSource GetCustomFormulaSource ()
        {
            var environment = GetEnvironment ();
            var helper = new DataPresentationContextHelper (environment.Context);
            // In the "DataProcessing" category, custom formulas come from the current layout; in
            // any other category they come from the current report definition. The as-cast yields
            // null when that object is not an ICustomFormulaSource.
            if (((IObjectWithTypeId) environment.ActiveCategory).ObjectTypeID == "DataProcessing")
            {
                return helper.CurrentDataPresentationLayout as ICustomFormulaSource;
            }
            else
            {
                return helper.CurrentReportDefinition as ICustomFormulaSource;
            }
        }

        private void radioButtonSortByInjectionNumber_CheckedChanged (object sender, EventArgs e)
        {
            // always update the table's property: this way you can trigger the setting
            // by a click at the radios label, too.
            CommandInterface.SetSortByInjectionNumber (radioButtonSortByInjectionNumber.Checked);
        }

        private void radioButtonSortByFormula_CheckedChanged (object sender, EventArgs e)
        {
        }

        private void Model_FormulaCommitted (object sender, EventArgs e)
        {
            // The culture-invariant text is stored, so the saved formula does not depend on the
            // editing user's locale.
            CommandInterface.SetSortFormula (formulaTextBoxSortFormula.Model.CultureInvariantText);
        }

        private void checkBoxReportOnlyLastRowOfGroup_CheckedChanged (object sender, EventArgs e)
        {
            // Passes the new check state straight to the table.
            CommandInterface.SetReportOnlyLastRowOfGroup (checkBoxReportOnlyLastRowOfGroup.Checked);
        }

        private void checkBoxIgnoreCaseComparingTextResults_CheckedChanged (object sender, EventArgs e)
        {
            // Passes the new check state straight to the table.
            CommandInterface.SetIgnoreCaseComparingTextResults (checkBoxIgnoreCaseComparingTextResults.Checked);
        }

        private void checkBoxCm6SortOrder_CheckedChanged(object sender, EventArgs e)
        {
            // Passes the new check state straight to the table.
            CommandInterface.SetCm6SortOrder(checkBoxCm6SortOrder.Checked);
        }

        void UpdateStatus ()
        {
            if (ChangeCommandTarget == null)
                return;

            // Every control below is filled from this one properties object.
            var properties = CommandInterface.TableProperties;

            // Group options
            //
            radioButtonSortByFormula.Checked = !properties.SortByInjectionNumber;
            // Both radios are set from the same flag, so exactly one of them ends up checked.
            radioButtonSortByInjectionNumber.Checked = properties.SortByInjectionNumber;

            DataPresentationContextHelper helper = new DataPresentationContextHelper (GetEnvironment().Context);

            // update the sort formula text box
            //
            formulaTextBoxSortFormula.Enabled = !properties.SortByInjectionNumber;
            // The text is loaded even while the box is disabled, so it reappears when formula
            // sorting is chosen.
            formulaTextBoxSortFormula.Model.CultureInvariantText = properties.SortFormula;

            // The report context and the custom formula source give the editor the variables and
            // custom formulas it can offer.
            formulaTextBoxSortFormula.Model.Context = Context;
            formulaTextBoxSortFormula.CustomFormulaSource = GetCustomFormulaSource();
            formulaTextBoxSortFormula.CustomFormulaSourceManager = helper.CurrentCustomFormulaSourceManager;

            // Ignore-case, last-row-only and the CM6 sort option apply only to formula sorting, so
            // they are disabled whenever SortByInjectionNumber is true.
            checkBoxIgnoreCaseComparingTextResults.Enabled = !properties.SortByInjectionNumber;
            checkBoxIgnoreCaseComparingTextResults.Checked = properties.IgnoreCaseComparingTextResults;

            // checkbox in Group options for the new option
            //
            checkBoxReportOnlyLastRowOfGroup.Enabled = !properties.SortByInjectionNumber;
            checkBoxReportOnlyLastRowOfGroup.Checked = properties.ReportOnlyLastRowOfGroup;

            checkBoxCm6SortOrder.Enabled = !properties.SortByInjectionNumber;
            checkBoxCm6SortOrder.Checked = properties.Cm6SortOrder;
        }

        private void CommandInterface_StatusChanged (object sender, StatusChangedEventArgs e)
        {
            // Only these two status ids cause a refresh; any other status change is ignored.
            if (e.StatusId == "TableProperties" || e.StatusId == "CommandTargetListChanged")
            {
                UpdateStatus ();
            }
        }
    }
}
