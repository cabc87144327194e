/*
 * Edits a single retention-time parameter through a numeric spin box. The base editor calls
 * FillControls to show a parameter container's value and GetValues to write the box's value back.
 * GetValues also keeps the container, so later ValueChanged events write each edit straight into
 * it. Until then, edits stay only in the control.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

using Mivotor.Common.Controls;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;

using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.DetectionParameter
{
    public class MsDetectionParameterRetTimeParameterControl : BaseParameterEditorControl
    {
        #region Members

        /// <summary>
        /// Null until GetValues runs; afterwards it is the container that ValueChanged writes into.
        /// </summary>
        private MsDetectionParameterParameters m_Parameters;
        private IContainer components;
        private SeparatorLine m_SeparatorLineTitle;
        protected NumericUpDownExt m_NumericUpDownRetentionTime;
        protected Label m_LabelRetentionTimeUnit;
        protected Label m_LabelRetentionTime;

        #endregion

        #region Helper methods

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "3", Justification = "Method is internal and argument is checked higher up the callstack.")]
        protected override void GetValues(IParameterContainer parameters)
        {
            // A direct cast, so a container of another type throws InvalidCastException, whereas
            // FillControls skips such containers.
            m_Parameters = (MsDetectionParameterParameters)parameters;
            m_Parameters.RetentionTime = (double)m_NumericUpDownRetentionTime.Value;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Method is internal and argument is checked higher up the callstack.")]
        protected override void FillControls(IParameterContainer parameters)
        {
            base.FillControls(parameters);

            if (parameters is MsDetectionParameterParameters param)
            {
                // NumericUpDown rejects values outside its range (0 to 999 here) rather than
                // clamping them. Setting Value raises ValueChanged, which writes into any
                // container already stored by GetValues.
                m_NumericUpDownRetentionTime.Value = (decimal)param.RetentionTime;
            }
        }

        #endregion
        #region Event handlers

        private void OnNumericUpDownRetentionTime_ValueChanged(object sender, EventArgs e)
        {
            // Skips changes made before GetValues has stored a container, such as those from
            // designer setup or FillControls.
            if (m_Parameters == null)
            {
                return;
            }

            m_Parameters.RetentionTime = (double)m_NumericUpDownRetentionTime.Value;
        }

        #endregion

        #region Construction and disposal

        public MsDetectionParameterRetTimeParameterControl()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MsDetectionParameterRetTimeParameterControl));
            this.m_NumericUpDownRetentionTime = new NumericUpDownExt();
            this.m_LabelRetentionTime = new Label();
            this.m_LabelRetentionTimeUnit = new Label();
            this.m_SeparatorLineTitle = new SeparatorLine();
            ((ISupportInitialize)(this.m_NumericUpDownRetentionTime)).BeginInit();
            this.SuspendLayout();
            // 
            // m_NumericUpDownRetentionTime
            // 
            resources.ApplyResources(this.m_NumericUpDownRetentionTime, "m_NumericUpDownRetentionTime");
            this.m_NumericUpDownRetentionTime.BackColor = Color.FromArgb(234, 242, 251);
            this.m_NumericUpDownRetentionTime.BorderColor = Color.FromArgb(177, 197, 218);
            this.m_NumericUpDownRetentionTime.ColorScheme = (Office2007Theme)(-1);
            this.m_NumericUpDownRetentionTime.DecimalPlaces = 3;
            this.m_NumericUpDownRetentionTime.Increment = new decimal(new int[] { 5, 0, 0, 131072 });
            this.m_NumericUpDownRetentionTime.Maximum = new decimal(new int[] { 999, 0, 0, 0 });
            this.m_NumericUpDownRetentionTime.MetroColor = Color.FromArgb(17, 158, 218);
            this.m_NumericUpDownRetentionTime.Name = "m_NumericUpDownRetentionTime";
            this.m_NumericUpDownRetentionTime.VisualStyle = VisualStyle.Metro;
            this.m_NumericUpDownRetentionTime.ValueChanged += new EventHandler(this.OnNumericUpDownRetentionTime_ValueChanged);
            // 
            // m_LabelRetentionTime
            // 
            resources.ApplyResources(this.m_LabelRetentionTime, "m_LabelRetentionTime");
            this.m_LabelRetentionTime.Name = "m_LabelRetentionTime";
            // 
            // m_LabelRetentionTimeUnit
            // 
            resources.ApplyResources(this.m_LabelRetentionTimeUnit, "m_LabelRetentionTimeUnit");
            this.m_LabelRetentionTimeUnit.Name = "m_LabelRetentionTimeUnit";
            // 
            // m_SeparatorLineTitle
            // 
            resources.ApplyResources(this.m_SeparatorLineTitle, "m_SeparatorLineTitle");
            this.m_SeparatorLineTitle.BackColor = Color.Transparent;
            this.m_SeparatorLineTitle.Image = null;
            this.m_SeparatorLineTitle.LineColor = Color.LightGray;
            this.m_SeparatorLineTitle.Name = "m_SeparatorLineTitle";
            this.m_SeparatorLineTitle.TabStop = false;
            // 
            // MsDetectionParameterRetTimeParameterControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.m_SeparatorLineTitle);
            this.Controls.Add(this.m_LabelRetentionTimeUnit);
            this.Controls.Add(this.m_LabelRetentionTime);
            this.Controls.Add(this.m_NumericUpDownRetentionTime);
            this.Name = "MsDetectionParameterRetTimeParameterControl";
            ((ISupportInitialize)(this.m_NumericUpDownRetentionTime)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

    }

}
