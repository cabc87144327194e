/*
 * Property panel for choosing how the frame table is sorted, either by the default order or by a
 * user formula. User edits become commands from FrameTableCommand, which carry both the new and
 * the current value and go through TryExecuteCommand instead of writing Properties directly. The
 * controls are refilled from Properties whenever the command target changes or a TableProperties
 * or CommandTargetListChanged status arrives. The checkbox shows the inverse of
 * UseDefaultSortOrder.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.NonTargetedMS
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
    using Mivotor.Common.LogicUtil.Commands;
    using Mivotor.Common.ReportFormula;

    internal partial class FrameTableSortOptionsView : FrameTablePropertiesView
    {
        private IContainer components;
        private Label m_LabelTitle;
        private UserInterface.CommonControls.ReportFormulaEditor.EditLine.FormulaTextBox m_TextBoxSortFormula;
        private CheckBox m_CheckBoxSortByFormula;

        public FrameTableSortOptionsView()
        {
            InitializeComponent();
            // The formula is typed and shown in the current thread's culture, while the model's
            // CultureInvariantText is what is stored and read back.
            m_TextBoxSortFormula.Model.ParserLocalization = ReportFormula.CreateCurrentThreadParserLocalization();
            m_TextBoxSortFormula.Model.FormulaCommitted += OnSortFormulaCommitted;
        }

        protected override void HandleCommandTargetChanged()
        {
            base.HandleCommandTargetChanged();
            UpdateAllControls();
        }

        protected override void OnCommandTargetStatusChanged(object sender, StatusChangedEventArgs e)
        {
            base.OnCommandTargetStatusChanged(sender, e);
            if (e.StatusId == "TableProperties" || e.StatusId == "CommandTargetListChanged")
            {
                UpdateAllControls();
            }
        }

        private void OnSortByFormulaChanged(object sender, EventArgs e)
        {
            //if you select  the check that means you don't want to use the default sort order
            var newValue = !m_CheckBoxSortByFormula.Checked;
            var currentValue = Properties.UseDefaultSortOrder;
            // Example: checking the box gives newValue false while UseDefaultSortOrder is still
            // true, so the command goes from true to false. When UpdateAllControls sets Checked
            // and the event fires, both values are already equal.
            var command = FrameTableCommand.BuildSetUseDefaultSortOrderCommand(newValue, currentValue);
            TryExecuteCommand(command);
        }

        private void OnSortFormulaCommitted(object sender, EventArgs e)
        {
            var newValue = m_TextBoxSortFormula.Model.CultureInvariantText;
            var currentValue = Properties.SortFormula;
            var command = FrameTableCommand.BuildSetSortFormulaCommand(newValue, currentValue);
            TryExecuteCommand(command);
        }

        private void UpdateAllControls()
        {
            // Without a command target the whole panel is disabled and its controls keep their
            // last values.
            var hasCommandTarget = ChangeCommandTarget != null;
            Enabled = hasCommandTarget;
            if (!hasCommandTarget)
            {
                return;
            }
            m_CheckBoxSortByFormula.Checked = !Properties.UseDefaultSortOrder;

            var environment = GetEnvironment();
            var context = new DataPresentationContextHelper(environment.Context);
            // Formulas offered in the editor come from the current layout when the active
            // category's type id is NonTargetedMSProcessing, and from the current report
            // definition otherwise; the as cast leaves null if that object is not an
            // ICustomFormulaSource.
            var customFormulaSource = ((IObjectWithTypeId)(environment.ActiveCategory)).ObjectTypeID ==
                                      "NonTargetedMSProcessing"
                ? context.CurrentDataPresentationLayout as ICustomFormulaSource
                : context.CurrentReportDefinition as ICustomFormulaSource;

            // The formula box is editable only while the checkbox is checked.
            m_TextBoxSortFormula.Enabled = !Properties.UseDefaultSortOrder;
            m_TextBoxSortFormula.CustomFormulaSource = customFormulaSource;
            m_TextBoxSortFormula.CustomFormulaSourceManager = context.CurrentCustomFormulaSourceManager;
            m_TextBoxSortFormula.Model.CultureInvariantText = Properties.SortFormula;
            m_TextBoxSortFormula.Context = GetReportContext();
        }

        /// <summary>
        ///   Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
