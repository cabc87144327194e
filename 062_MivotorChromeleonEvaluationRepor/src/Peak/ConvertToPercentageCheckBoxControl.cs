using System;

using Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog;

using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
    /// <summary>
    /// Parameter editor choosing between percentage and offset computation.
    /// </summary>
    internal partial class ConvertToPercentageCheckBoxControl : ParameterControl
    {
        /// <summary>
        /// Gets or sets the compute mode.
        /// </summary>
        /// <value>Percentage if checked, otherwise offset.</value>
        public override Object Value
        {
            get
            {
                // Checked maps to Percentage; any other state maps to Number.
                return m_CheckBoxAdv.Checked ?
                    RelativeRetentionTimeParameters.ComputeModeEnum.Percentage :
                    RelativeRetentionTimeParameters.ComputeModeEnum.Number;
            }
            set
            {
                // Any value other than Percentage, including null, clears the box and so reads
                // back as Number.
                m_CheckBoxAdv.Checked = Equals(value, RelativeRetentionTimeParameters.ComputeModeEnum.Percentage);
            }
        }

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public ConvertToPercentageCheckBoxControl()
        {
            InitializeComponent();
            // Fires for both user clicks and the Value setter, so the editor sees every change of
            // mode.
            m_CheckBoxAdv.CheckedChanged += (s, e) => OnValueChanged();
        }
    }
}
