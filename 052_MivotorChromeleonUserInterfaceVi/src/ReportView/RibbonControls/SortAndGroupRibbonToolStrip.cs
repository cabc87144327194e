/*
 * Ribbon group for sorting and grouping a report table. It copies the state of an
 * ISortAndGroupViewModel into a sort-by-formula toggle button, a formula edit line and two option
 * buttons, and writes user changes back through that view model. UpdateAllControls fills the
 * controls from the view model, and UpdateControls calls it when a status notification with a
 * matching id arrives. Each click or formula edit goes through Do, which acts only while the
 * studio is running and the view model supports sorting and grouping. The custom formula source is
 * looked up through the environment and cached.
 */
using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Syncfusion.Windows.Forms.Tools;
using Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls
{
    public partial class SortAndGroupRibbonToolStrip : RibbonToolStrip
    {
        #region Construction

        public SortAndGroupRibbonToolStrip()
        {
            InitializeComponent();
            toolStripExSortAndGroup.CollapsedDropDownButtonText = Resources.CollapsedDropDownButtonText_RibbonGroup_SortAndGroup;
            // The formula edit line parses formulas with the current thread's localization
            // settings.
            toolStripFormulaTextBoxSortFormula.ParserLocalization = ReportFormula.CreateCurrentThreadParserLocalization();
        }

        #endregion Construction

        /// <summary>
        /// The as cast yields null when the base class view model does not implement
        /// ISortAndGroupViewModel, and every caller tests for that.
        /// </summary>
        private ISortAndGroupViewModel SortAndGroupViewModel
        {
            get { return ViewModel as ISortAndGroupViewModel; }
        }

        protected override void UpdateAllControls()
        {
            ISortAndGroupViewModel viewModel = SortAndGroupViewModel;
            if (viewModel != null)
            {
                ISortAndGroupViewModelOptions viewModelOptions = viewModel as ISortAndGroupViewModelOptions;
                // A view model without the options interface is treated as supporting grouping.
                // For example, one whose EnableGrouping is false hides the panel holding the two
                // option buttons and titles the group Sort instead of Sort and Group.
                bool enableGrouping = viewModelOptions == null || viewModelOptions.EnableGrouping;
                toolStripPanelItem3.Visible = enableGrouping;
                toolStripExSortAndGroup.Text = enableGrouping ?
                    Resources.SortAndGroup : Resources.Sort;

                // Sorting by formula is the inverse of UseDefaultSortOrder, so the button is
                // checked when the default order is off.
                bool sortByFormula = !viewModel.UseDefaultSortOrder;
                toolStripButtonSortByFormula.Checked = sortByFormula;
                toolStripFormulaTextBoxSortFormula.InvariantFormula = viewModel.SortFormula;
                toolStripFormulaTextBoxSortFormula.Context = viewModel.ReportContext;
                toolStripButtonRenderLastGroupRowsOnly.Checked = viewModel.ReportOnlyLastRowOfGroup;
                toolStripButtonIgnoreCaseComparingText.Checked = viewModel.IgnoreCaseComparingTextResults;
                EnableDisableGroupingControls(sortByFormula);
            }

            // This block needs only some view model, not the sort-and-group one, because it
            // reaches the environment through the view model's change command target.
            if (ViewModel != null)
            {
                IDataPresentationEnvironment env = GetEnvironment();
                DataPresentationContextHelper contextHelper = new DataPresentationContextHelper(env.Context);
                toolStripFormulaTextBoxSortFormula.CustomFormulaSource = GetCustomFormulaSource();
                toolStripFormulaTextBoxSortFormula.CustomFormulaSourceManager = contextHelper.CurrentCustomFormulaSourceManager;
            }
        }

        /// <summary>
        /// The formula line and both option buttons are usable only while sorting by formula. The
        /// sort-by-formula button itself is not touched here, so the mode can always be switched
        /// back.
        /// </summary>
        private void EnableDisableGroupingControls(bool sortByFormula)
        {
            toolStripFormulaTextBoxSortFormula.Enabled = sortByFormula;
            toolStripButtonRenderLastGroupRowsOnly.Enabled = sortByFormula;
            toolStripButtonIgnoreCaseComparingText.Enabled = sortByFormula;
        }

        /// <summary>
        /// Only the listed status ids trigger a full refresh; any other id leaves the controls as
        /// they are.
        /// </summary>
        protected override void UpdateControls(string statusId)
        {
            if (statusId == "TableProperties" ||
                statusId == "TableProperties" ||
                statusId == "TableProperties" ||
                statusId == "CommandTargetListChanged")
            {
                UpdateAllControls();
            }
        }

        public override ToolStripEx ToolStrip
        {
            get
            {
                return toolStripExSortAndGroup;
            }
        }

        /// <summary>
        /// Gives the formula line and the three buttons two-letter key sequences in the shared
        /// accelerator.
        /// </summary>
        public override void InitAcceleratorKeys(SuperAccelerator accelerator)
        {
            accelerator.SetAccelerator(toolStripFormulaTextBoxSortFormula, "SS");
            accelerator.SetAccelerator(toolStripButtonSortByFormula, "SF");
            accelerator.SetAccelerator(toolStripButtonIgnoreCaseComparingText, "SC");
            accelerator.SetAccelerator(toolStripButtonRenderLastGroupRowsOnly, "SG");
        }

        /// <summary>
        /// This stays null until a lookup yields a source. While the current layout is not an
        /// ICustomFormulaSource, the lookup is repeated on the next call.
        /// </summary>
        private ICustomFormulaSource m_CustomFormulaSource = null;

        private ICustomFormulaSource GetCustomFormulaSource()
        {
            if (m_CustomFormulaSource == null)
            {
                var env = GetEnvironment();
                var contextHelper = new DataPresentationContextHelper(env.Context);
                m_CustomFormulaSource = contextHelper.CurrentDataPresentationLayout as ICustomFormulaSource;
            }
            return m_CustomFormulaSource;
        }

        /// <summary>
        /// Asks the view model's change command target for the status object registered as
        /// "Environment".
        /// </summary>
        private IDataPresentationEnvironment GetEnvironment()
        {
            return ViewModel.ChangeCommandTarget.QueryStatusObject<IDataPresentationEnvironment>("Environment");
        }

        /// <summary>
        /// Each toggle handler reads the current flag from the view model and writes its negation.
        /// The new value therefore comes from the view model, not from the button's own Checked
        /// state.
        /// </summary>
        private void toolStripButtonSortByFormula_Click(object sender, EventArgs e)
        {
            Do(vm => vm.UseDefaultSortOrder = !SortAndGroupViewModel.UseDefaultSortOrder);
        }

        /// <summary>
        /// Stores the edit line's invariant form of the formula in the view model each time the
        /// formula changes.
        /// </summary>
        private void toolStripFormulaEditLineSortFormula_FormulaChanged(object sender, EventArgs e)
        {
            Do(vm => vm.SortFormula = toolStripFormulaTextBoxSortFormula.InvariantFormula);
        }

        private void toolStripButtonIgnoreCaseComparingText_Click(object sender, EventArgs e)
        {
            Do(vm => vm.IgnoreCaseComparingTextResults = !SortAndGroupViewModel.IgnoreCaseComparingTextResults);
        }

        private void toolStripButtonRenderLastGroupRowsOnly_Click(object sender, EventArgs e)
        {
            Do(vm => vm.ReportOnlyLastRowOfGroup = !SortAndGroupViewModel.ReportOnlyLastRowOfGroup);
        }

        /// <summary>
        /// The launcher button of the ribbon group opens the full sort and group properties dialog.
        /// </summary>
        private void toolStripExSortAndGroup_LauncherClick(object sender, EventArgs e)
        {
            Do(vm => vm.ShowSortAndGroupPropertiesDialog());
        }

        /// <summary>
        /// The action is skipped without notice when the studio is not running or the view model is
        /// not an ISortAndGroupViewModel.
        /// </summary>
        private void Do(Action<ISortAndGroupViewModel> action)
        {
            if (IsStudioRunning)
            {
                ISortAndGroupViewModel viewModel = SortAndGroupViewModel;
                if (viewModel != null)
                {
                    action(viewModel);
                }
            }
        }
    }
}
