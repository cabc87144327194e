using System;
using System.Windows.Forms;
using Mivotor.Common.Controls;
using Mivotor.Common.ReportFormula;
using Mivotor.Chromeleon.UserInterface.DataTypeControls;
using Mivotor.Chromeleon.Common.InjectionQuery;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary
{
    public partial class CustomInjectionFilterControl : UserControl
    {
        public CustomInjectionFilterControl()
        {
            InitializeComponent();
            // The rule type is hidden in the designer, so new conditions need this default.
            this.injectionQueryControlCustomConditions.DefaultRuleType = RuleType.Injection;

            // We use a (more or less) transparent BackColor on this control.
            // Hence the TransparentBackColor style has to be set. This forces
            // the control to respond to WM_PAINT from the parent. Failing to
            // do so is leading to GUI corruption when the control is children
            // of some Tabbed Form used e.g. by the report template manager.
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }

        public bool CustomConditionsEnabled
        {
            get { return this.checkBoxEnableCustomConditions.Checked; }
            set
            {
                // Checked raises CheckedChanged only when the value changes. The explicit Enabled
                // assignment keeps the editor in sync even when it doesn't.
                this.checkBoxEnableCustomConditions.Checked = value;
                this.injectionQueryControlCustomConditions.Enabled = value;
            }
        }

        public IInjectionQueryDataModel QueryModel
        {
            // Returns null if the inner model is not an IInjectionQueryDataModel.
            get { return injectionQueryControlCustomConditions.QueryModel as IInjectionQueryDataModel; }
            set
            {
                injectionQueryControlCustomConditions.QueryModel = value;
            }
        }

        public bool IsValidated
        {
            get { return this.injectionQueryControlCustomConditions.IsValidated; }
        }

        /// <summary>
        /// Re-raised with this control as the sender, so subscribers never see the inner query
        /// control.
        /// </summary>
        private void OnQueryChanged(object sender, EventArgs e)
        {
            if (QueryChanged != null)
            {
                this.QueryChanged(this, e);
            }
        }

        private void OnCheckedChanged(object sender, EventArgs e)
        {
            // Covers user toggles as well as the property setter. The editor's enabled state
            // always follows the checkbox.
            this.injectionQueryControlCustomConditions.Enabled = this.checkBoxEnableCustomConditions.Checked;
            if (this.CustomConditionsEnabledChanged != null)
            {
                this.CustomConditionsEnabledChanged(this, e);
            }
        }

        public event EventHandler QueryChanged;
        
        public event EventHandler CustomConditionsEnabledChanged;
    }
}
