/*
 * Lets the user pick one custom variable from a list for a CustomVariableParameters container.
 * InitializeFor learns which data type supplies the variables, and each context change refills the
 * list from that context. FillControls selects the stored name, and GetValues writes the selection
 * back. CanCommit follows whether the list has a valid selection after every change.
 */
using System;
using System.Windows.Forms;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities
{
    public partial class CustomVariableParameterEditorControl : BaseParameterEditorControl
    {
        /// <summary>
        /// Holds the provider type that OnContextChanged passes when fetching the variables. It
        /// stays null until InitializeFor runs.
        /// </summary>
        private Type m_CustomVariableProviderType;

        public CustomVariableParameterEditorControl()
        {
            InitializeComponent();
            base.AttachEventHandlerToControls();
        }

        protected override void FillControls(IParameterContainer iparameters)
        {
            CustomVariableParameters parameters = (CustomVariableParameters)iparameters;

            var item = m_CustomVariablesListBox.FindItem(parameters.Name);
            m_CustomVariablesListBox.SelectedItem = item;
            // A stored name that is not in the list falls back to the first entry.
            if (item == null)
                m_CustomVariablesListBox.SelectFirstItem();

            base.CanCommit = m_CustomVariablesListBox.HasValidSelection;
        }

        protected override void GetValues(IParameterContainer iparameters)
        {
            CustomVariableParameters parameters = (CustomVariableParameters)iparameters;

            var item = m_CustomVariablesListBox.SelectedItem;
            parameters.Name = item != null ? item.ShortName : string.Empty;
        }

        public override void InitializeFor(IReportVariableDescription description, Type parameterContainerType)
        {
            // A temporary container is created only to read its provider type, which is fixed by
            // the concrete generic class. The cast throws for any other container type.
            var container = (CustomVariableParameters)Activator.CreateInstance(parameterContainerType);
            m_CustomVariableProviderType = container.CustomVariableProviderType;

            base.InitializeFor(description, parameterContainerType);
        }

        protected override void OnContextChanged()
        {
            var variables = ParameterEditorControlUtilities.GetCustomVariables(base.Context, m_CustomVariableProviderType);
            SetItems(variables);
            base.OnContextChanged();
        }

        private void SetItems(System.Collections.Generic.IEnumerable<CustomVariable> variables)
        {
            if (variables != null)
                m_CustomVariablesListBox.SetItems(variables);
            else
                m_CustomVariablesListBox.ClearItems();

            base.CanCommit = m_CustomVariablesListBox.HasValidSelection;
        }

        private void m_CustomVariablesListBox_SelectedItemChanged(object sender, EventArgs e)
        {
            base.CanCommit = m_CustomVariablesListBox.HasValidSelection;
            OnParameterChanged();
        }
    }
}
