/*
 * Edits the level percentage of width parameters. Four preset radio buttons keep their percentage
 * in Tag and, when checked, copy it into the numeric box. FillControls checks the preset that
 * matches the stored level, or the custom button if none does. GetValues reads the level back from
 * the box, and InitializeFor writes the variable's name into the header using the designer text as
 * a format template.
 */
using System;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
    internal partial class WidthParameterEditorControl : BaseParameterEditorControl
    {
        private string m_HeaderFormat;

        public WidthParameterEditorControl()
        {
            InitializeComponent();

            // Read before InitializeFor overwrites the header text, so every later call formats
            // from the designer's template.
            this.m_HeaderFormat = this.m_HeaderSeparatorLine.Text;  //used to localize text template to ============ {0} ==============
            
            m_PercentageNumericUpDown.ValueChanged += this.OnParameterChanged;

            // Tags must be doubles, because both the handler and CheckIfValueIsNear unbox them as
            // double; the custom button gets neither a tag nor the handler.
            m_ZeroPercentRadioButton.Tag = 0.0;
            m_ZeroPercentRadioButton.CheckChanged += RadioButton_CheckChanged;

            m_FivePercentRadioButton.Tag = 5.0;
            m_FivePercentRadioButton.CheckChanged += RadioButton_CheckChanged;

            m_TenPercentRadioButton.Tag = 10.0;
            m_TenPercentRadioButton.CheckChanged += RadioButton_CheckChanged;

            m_FiftyPercentRadioButton.Tag = 50.0;
            m_FiftyPercentRadioButton.CheckChanged += RadioButton_CheckChanged;
        }

        private void RadioButton_CheckChanged(object sender, EventArgs e)
        {
            var rb = (RadioButtonAdv)sender;

            // Unchecking also raises the event, so only the newly checked button writes its value.
            if (rb.Checked)
            {
                m_PercentageNumericUpDown.SafeSetValue((double)rb.Tag);
                this.OnParameterChanged();
            }
        }

        /// <summary>
        /// Checks or unchecks the button depending on whether actual lies within 0.001 of its
        /// preset. For example, 10.0004 checks the 10 percent button and 10.01 does not.
        /// </summary>
        private bool CheckIfValueIsNear(RadioButtonAdv rb, double actual)
        {
            var desired = (double)rb.Tag;

            rb.Checked = (Math.Abs(actual - desired) < 0.001);

            return rb.Checked;
        }

        protected override void FillControls(IParameterContainer iparameters)
        {
            var parameters = (WidthParameters)iparameters;

            bool anyRBchecked = false;

            // Uses |= rather than || so every button is evaluated and stale checks are cleared. A
            // level such as 7.5 matches none, and the custom button ends up checked.
            anyRBchecked |= CheckIfValueIsNear(m_ZeroPercentRadioButton, parameters.Level);
            anyRBchecked |= CheckIfValueIsNear(m_FivePercentRadioButton, parameters.Level);
            anyRBchecked |= CheckIfValueIsNear(m_TenPercentRadioButton, parameters.Level);
            anyRBchecked |= CheckIfValueIsNear(m_FiftyPercentRadioButton, parameters.Level);

            m_CustomRadioButton.Checked = !anyRBchecked;
            // Set last so the exact level, e.g. 5.0004, replaces the preset value the check
            // handler may have just written.
            m_PercentageNumericUpDown.SafeSetValue(parameters.Level);
        }

        protected override void GetValues(IParameterContainer iparameters)
        {
            var parameters = (WidthParameters)iparameters;
            parameters.Level = m_PercentageNumericUpDown.GetDisplayedValue();
        }

        public override void InitializeFor(IReportVariableDescription description, Type parameterContainerType)
        {
            if (description == null)
            {
                throw new ArgumentNullException(nameof(description));
            }

            this.m_HeaderSeparatorLine.Text = String.Format(m_HeaderFormat, description.Name);          
        }
    }
}
