/*
 * Edits a confirmation-channel parameter through a combo box whose text is the parameter value.
 * SetContext fills the list from the report context, and each text change raises OnValueChanged.
 */
using Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
    internal partial class ConfirmationChannelControl : ParameterControl
    {
        public ConfirmationChannelControl()
        {
            InitializeComponent();
            m_ComboBox.TextChanged += (o, e) => OnValueChanged();
        }

        public override object Value
        {
            get { return m_ComboBox.TextValue; }
            // The setter casts directly, so a non-string value throws InvalidCastException, while
            // null passes the cast.
            set { m_ComboBox.TextValue = (string)value; }
        }

        public override void SetContext(IReportObject context, IFormulaTreeNode triggerFormulaNode)
        {
            // The list is rebuilt on each call, with the bracketed selected-channel text passed
            // apart from the context's channel names.
            m_ComboBox.Populate(GetSelectedChannelText(), ParameterEditorControlUtilities.GetChannelNames(context));
        }

        private string GetSelectedChannelText()
        {
            return string.Format("<{0}>", PeakVariableResources.SelectedChannel);
        }
    }
}
