/*
 * Edits which tube of a fraction a report variable uses: the first, the last, or one chosen by
 * number. FillControls copies a TubeParameters into the three radio buttons and the number box,
 * and GetValues copies them back. Any radio or number change turns the number box on or off and
 * reports a parameter change to the editor base class.
 */
using System;
using System.Windows.Forms;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Fraction.ParameterControls
{
    /// <summary>
    /// Parameter control for the tube of a fraction - based upon the TubeParameters class: the
    /// first tube, the last tube, or a tube chosen by number.
    /// </summary>
    public class TubeSelectionControl : BaseParameterEditorControl
    {
        #region Private Fields

        private RadioButton m_FirstRadioButton;
        private RadioButton m_LastRadioButton;
        private RadioButton m_NumberRadioButton;
        private NumericUpDown m_NumberUpDown;

        #endregion

        #region Constructors

        public TubeSelectionControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Gets the values from the control and puts them into the parameter dictionary.
        /// </summary>
        protected override void GetValues(IParameterContainer parameters)
        {
            base.GetValues(parameters);

            TubeParameters tubeParameters = parameters as TubeParameters;
            if (tubeParameters != null)
            {
                // The buttons are checked from most specific to least, so when no button is
                // checked the selection falls back to First.
                if (m_NumberRadioButton.Checked)
                {
                    tubeParameters.Selection = TubeParameters.TubeSelection.Number;
                    // The number is stored only for the Number selection; with First or Last the
                    // earlier TubeNumber is kept.
                    tubeParameters.TubeNumber = (int)m_NumberUpDown.Value;
                }
                else if (m_LastRadioButton.Checked)
                {
                    tubeParameters.Selection = TubeParameters.TubeSelection.Last;
                }
                else
                {
                    tubeParameters.Selection = TubeParameters.TubeSelection.First;
                }
            }
        }

        /// <summary>
        /// Fills the controls with values from the parameter dictionary.
        /// </summary>
        protected override void FillControls(IParameterContainer parameters)
        {
            base.FillControls(parameters);

            TubeParameters tubeParameters = parameters as TubeParameters;
            if (tubeParameters != null)
            {
                m_FirstRadioButton.Checked = tubeParameters.Selection == TubeParameters.TubeSelection.First;
                m_LastRadioButton.Checked = tubeParameters.Selection == TubeParameters.TubeSelection.Last;
                m_NumberRadioButton.Checked = tubeParameters.Selection == TubeParameters.TubeSelection.Number;
                // NumericUpDown throws for a value outside Minimum..Maximum, so the stored number
                // is clamped into that range first.
                m_NumberUpDown.Value = Math.Max(m_NumberUpDown.Minimum, Math.Min(m_NumberUpDown.Maximum, tubeParameters.TubeNumber));
                // The number box can only be edited while "Number" is the chosen selection.
                m_NumberUpDown.Enabled = m_NumberRadioButton.Checked;
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Switching buttons raises CheckedChanged on both the cleared and the newly checked
        /// button, so one switch reports two changes. Number edits go through this handler as well.
        /// </summary>
        private void OnSelectionChanged(object sender, EventArgs e)
        {
            m_NumberUpDown.Enabled = m_NumberRadioButton.Checked;
            OnParameterChanged();
        }

        #endregion

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.m_FirstRadioButton = new RadioButton();
            this.m_LastRadioButton = new RadioButton();
            this.m_NumberRadioButton = new RadioButton();
            this.m_NumberUpDown = new NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.m_NumberUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // m_FirstRadioButton
            // 
            this.m_FirstRadioButton.AutoSize = true;
            this.m_FirstRadioButton.Location = new System.Drawing.Point(3, 3);
            this.m_FirstRadioButton.Name = "m_FirstRadioButton";
            this.m_FirstRadioButton.Text = TubeParameters.FirstValue;
            this.m_FirstRadioButton.CheckedChanged += new EventHandler(this.OnSelectionChanged);
            // 
            // m_LastRadioButton
            // 
            this.m_LastRadioButton.AutoSize = true;
            this.m_LastRadioButton.Location = new System.Drawing.Point(3, 27);
            this.m_LastRadioButton.Name = "m_LastRadioButton";
            this.m_LastRadioButton.Text = TubeParameters.LastValue;
            this.m_LastRadioButton.CheckedChanged += new EventHandler(this.OnSelectionChanged);
            // 
            // m_NumberRadioButton
            // 
            this.m_NumberRadioButton.AutoSize = true;
            this.m_NumberRadioButton.Location = new System.Drawing.Point(3, 51);
            this.m_NumberRadioButton.Name = "m_NumberRadioButton";
            this.m_NumberRadioButton.Text = FractionVariableResources.NUMBER;
            this.m_NumberRadioButton.CheckedChanged += new EventHandler(this.OnSelectionChanged);
            // 
            // m_NumberUpDown
            // 
            this.m_NumberUpDown.Location = new System.Drawing.Point(120, 50);
            this.m_NumberUpDown.Minimum = int.MinValue;
            this.m_NumberUpDown.Maximum = int.MaxValue;
            this.m_NumberUpDown.Name = "m_NumberUpDown";
            this.m_NumberUpDown.Size = new System.Drawing.Size(80, 20);
            this.m_NumberUpDown.ValueChanged += new EventHandler(this.OnSelectionChanged);
            // 
            // TubeSelectionControl
            // 
            this.Controls.Add(this.m_FirstRadioButton);
            this.Controls.Add(this.m_LastRadioButton);
            this.Controls.Add(this.m_NumberRadioButton);
            this.Controls.Add(this.m_NumberUpDown);
            this.Name = "TubeSelectionControl";
            this.Size = new System.Drawing.Size(210, 76);
            ((System.ComponentModel.ISupportInitialize)(this.m_NumberUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
