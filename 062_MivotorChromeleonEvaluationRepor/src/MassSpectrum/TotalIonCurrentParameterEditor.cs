/*
 * A WinForms editor control that lets the user choose between a complete total ion current and one
 * restricted to four mass ranges, and writes that choice into a TotalIonCurrentParameters object.
 * GetValues keeps a reference to the parameter object, and FillControls copies its ranges into the
 * controls while m_Binding suppresses write-back. After that, each radio-button or up-down change
 * rebuilds the object's MassRanges list from the controls. The range panel is enabled only while
 * that list is non-empty.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrum
{
    public class TotalIonCurrentParameterEditor : BaseParameterEditorControl
    {
        /// <summary>
        /// The parameter object captured by GetValues; UpdateMassRanges edits its MassRanges list
        /// in place.
        /// </summary>
        TotalIonCurrentParameters m_Parameters;
        /// <summary>
        /// True only while FillControls is pushing values into the controls, so that the change
        /// events this raises do not rebuild MassRanges.
        /// </summary>
        bool m_Binding;
        System.ComponentModel.IContainer components;

        /// <summary>
        /// The two radio buttons share OnTypeChanged; only the Restricted state is read when
        /// rebuilding the ranges.
        /// </summary>
        Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_RadioButtonComplete;
        Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_RadioButtonRestricted;

        /// <summary>
        /// Each row is a Low/High pair with a Maximum of 2000 set in InitializeComponent, and every
        /// box raises OnRangeChanged.
        /// </summary>
        Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_UpDownRange1Low;
        Syncfusion.Windows.Forms.Tools.AutoLabel autoLabel1;
        Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_UpDownRange1High;
        Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_UpDownRange2High;
        Syncfusion.Windows.Forms.Tools.AutoLabel autoLabel2;
        Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_UpDownRange2Low;
        Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_UpDownRange3High;
        Syncfusion.Windows.Forms.Tools.AutoLabel autoLabel3;
        Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_UpDownRange3Low;
        Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_UpDownRange4High;
        Syncfusion.Windows.Forms.Tools.AutoLabel autoLabel4;
        Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_UpDownRange4Low;
        private System.Windows.Forms.Panel m_PanelMassRanges;

        public TotalIonCurrentParameterEditor()
        {
            // Wires every radio button and up-down to its handler.
            InitializeComponent();
        }

        protected override void GetValues(IParameterContainer parameters)
        {
            m_Parameters = parameters as TotalIonCurrentParameters;

            // Enables the range panel only when a parameter object of the expected type is present
            // and already holds at least one range.
            m_PanelMassRanges.Enabled = m_Parameters != null && m_Parameters.MassRanges.Any();
        }

        protected override void FillControls(IParameterContainer parameters)
        {
            TotalIonCurrentParameters p = parameters as TotalIonCurrentParameters;

            try
            {
                // The finally block resets the flag even if UpdateControls throws, so later user
                // edits are still written back.
                m_Binding = true;

                UpdateControls(p);
            }
            finally
            {
                m_Binding = false;
            }
        }

        void OnTypeChanged(object sender, EventArgs e)
        {
            UpdateMassRanges();
        }

        void OnRangeChanged(object sender, EventArgs e)
        {
            UpdateMassRanges();

            // After the ranges are rebuilt, a changed Low value becomes the lowest value its
            // paired High box allows.
            if(sender == m_UpDownRange1Low)
            {
                m_UpDownRange1High.Minimum = m_UpDownRange1Low.Value;
            }
            else if(sender == m_UpDownRange2Low)
            {
                m_UpDownRange2High.Minimum = m_UpDownRange2Low.Value;
            }
            else if (sender == m_UpDownRange3Low)
            {
                m_UpDownRange3High.Minimum = m_UpDownRange3Low.Value;
            }
            else if (sender == m_UpDownRange4Low)
            {
                m_UpDownRange4High.Minimum = m_UpDownRange4Low.Value;
            }
        }

        void UpdateMassRanges()
        {
            if(!m_Binding)
            {
                // Restricted mode always writes exactly four ranges, one per row. If two ranges
                // were loaded, rows 3 and 4 keep their earlier control values, and the first edit
                // saves four ranges.
                m_Parameters.MassRanges.Clear();

                if(m_RadioButtonRestricted.Checked)
                {
                    m_Parameters.MassRanges.Add(new MassRange((double)m_UpDownRange1Low.Value, (double)m_UpDownRange1High.Value));
                    m_Parameters.MassRanges.Add(new MassRange((double)m_UpDownRange2Low.Value, (double)m_UpDownRange2High.Value));
                    m_Parameters.MassRanges.Add(new MassRange((double)m_UpDownRange3Low.Value, (double)m_UpDownRange3High.Value));
                    m_Parameters.MassRanges.Add(new MassRange((double)m_UpDownRange4Low.Value, (double)m_UpDownRange4High.Value));
                }
            }

            // Runs even while binding, so the panel state follows the parameter list as the
            // controls are filled.
            m_PanelMassRanges.Enabled = m_Parameters != null && m_Parameters.MassRanges.Any();
        }

        void UpdateControls(TotalIonCurrentParameters parameters)
        {
            // Setting this box raises CheckChanged. FillControls has set m_Binding, so
            // OnTypeChanged only refreshes the panel state and leaves the list as it is.
            m_RadioButtonRestricted.Checked = parameters.MassRanges.Any();

            m_PanelMassRanges.Enabled = parameters.MassRanges.Any();
            if(parameters.MassRanges.Any())
            {
                m_UpDownRange1Low.Value = (decimal)parameters.MassRanges[0].Low;
                m_UpDownRange1High.Value = (decimal)parameters.MassRanges[0].High;

                // Rows are filled only for ranges that exist; any range past the fourth is not
                // shown.
                if(parameters.MassRanges.Count > 1)
                {
                    m_UpDownRange2Low.Value = (decimal)parameters.MassRanges[1].Low;
                    m_UpDownRange2High.Value = (decimal)parameters.MassRanges[1].High;
                }

                if(parameters.MassRanges.Count > 2)
                {
                    m_UpDownRange3Low.Value = (decimal)parameters.MassRanges[2].Low;
                    m_UpDownRange3High.Value = (decimal)parameters.MassRanges[2].High;
                }

                if(parameters.MassRanges.Count > 3)
                {
                    m_UpDownRange4Low.Value = (decimal)parameters.MassRanges[3].Low;
                    m_UpDownRange4High.Value = (decimal)parameters.MassRanges[3].High;
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Designer-created components are disposed only on an explicit Dispose, not during
            // finalization.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TotalIonCurrentParameterEditor));
            this.m_RadioButtonComplete = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.m_RadioButtonRestricted = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.m_UpDownRange1Low = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
            this.autoLabel1 = new Syncfusion.Windows.Forms.Tools.AutoLabel();
            this.m_UpDownRange1High = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
            this.m_UpDownRange2High = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
            this.autoLabel2 = new Syncfusion.Windows.Forms.Tools.AutoLabel();
            this.m_UpDownRange2Low = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
            this.m_UpDownRange3High = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
            this.autoLabel3 = new Syncfusion.Windows.Forms.Tools.AutoLabel();
            this.m_UpDownRange3Low = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
            this.m_UpDownRange4High = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
            this.autoLabel4 = new Syncfusion.Windows.Forms.Tools.AutoLabel();
            this.m_UpDownRange4Low = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
            this.m_PanelMassRanges = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonComplete)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonRestricted)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_UpDownRange1Low)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_UpDownRange1High)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_UpDownRange2High)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_UpDownRange2Low)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_UpDownRange3High)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_UpDownRange3Low)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_UpDownRange4High)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_UpDownRange4Low)).BeginInit();
            this.m_PanelMassRanges.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_RadioButtonComplete
            // 
            resources.ApplyResources(this.m_RadioButtonComplete, "m_RadioButtonComplete");
            this.m_RadioButtonComplete.Name = "m_RadioButtonComplete";
            this.m_RadioButtonComplete.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
            this.m_RadioButtonComplete.ThemesEnabled = false;
            this.m_RadioButtonComplete.CheckChanged += new System.EventHandler(this.OnTypeChanged);
            // 
            // m_RadioButtonRestricted
            // 
            resources.ApplyResources(this.m_RadioButtonRestricted, "m_RadioButtonRestricted");
            this.m_RadioButtonRestricted.Name = "m_RadioButtonRestricted";
            this.m_RadioButtonRestricted.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
            this.m_RadioButtonRestricted.ThemesEnabled = false;
            this.m_RadioButtonRestricted.CheckChanged += new System.EventHandler(this.OnTypeChanged);
            // 
            // m_UpDownRange1Low
            // 
            this.m_UpDownRange1Low.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_UpDownRange1Low.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
            resources.ApplyResources(this.m_UpDownRange1Low, "m_UpDownRange1Low");
            this.m_UpDownRange1Low.Maximum = new decimal(new int[] {
            2000,
            0,
            0,
            0});
            this.m_UpDownRange1Low.Name = "m_UpDownRange1Low";
            this.m_UpDownRange1Low.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2010Black;
            this.m_UpDownRange1Low.ValueChanged += new System.EventHandler(this.OnRangeChanged);
            // 
            // autoLabel1
            // 
            this.autoLabel1.DX = -55;
            this.autoLabel1.DY = 3;
            this.autoLabel1.LabeledControl = this.m_UpDownRange1Low;
            resources.ApplyResources(this.autoLabel1, "autoLabel1");
            this.autoLabel1.Name = "autoLabel1";
            // 
            // m_UpDownRange1High
            // 
            this.m_UpDownRange1High.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_UpDownRange1High.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
            resources.ApplyResources(this.m_UpDownRange1High, "m_UpDownRange1High");
            this.m_UpDownRange1High.Maximum = new decimal(new int[] {
            2000,
            0,
            0,
            0});
            this.m_UpDownRange1High.Name = "m_UpDownRange1High";
            this.m_UpDownRange1High.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2010Black;
            this.m_UpDownRange1High.ValueChanged += new System.EventHandler(this.OnRangeChanged);
            // 
            // m_UpDownRange2High
            // 
            this.m_UpDownRange2High.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_UpDownRange2High.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
            resources.ApplyResources(this.m_UpDownRange2High, "m_UpDownRange2High");
            this.m_UpDownRange2High.Maximum = new decimal(new int[] {
            2000,
            0,
            0,
            0});
            this.m_UpDownRange2High.Name = "m_UpDownRange2High";
            this.m_UpDownRange2High.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2010Black;
            this.m_UpDownRange2High.ValueChanged += new System.EventHandler(this.OnRangeChanged);
            // 
            // autoLabel2
            // 
            this.autoLabel2.DX = -55;
            this.autoLabel2.DY = 3;
            this.autoLabel2.LabeledControl = this.m_UpDownRange2Low;
            resources.ApplyResources(this.autoLabel2, "autoLabel2");
            this.autoLabel2.Name = "autoLabel2";
            // 
            // m_UpDownRange2Low
            // 
            this.m_UpDownRange2Low.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_UpDownRange2Low.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
            resources.ApplyResources(this.m_UpDownRange2Low, "m_UpDownRange2Low");
            this.m_UpDownRange2Low.Maximum = new decimal(new int[] {
            2000,
            0,
            0,
            0});
            this.m_UpDownRange2Low.Name = "m_UpDownRange2Low";
            this.m_UpDownRange2Low.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2010Black;
            this.m_UpDownRange2Low.ValueChanged += new System.EventHandler(this.OnRangeChanged);
            // 
            // m_UpDownRange3High
            // 
            this.m_UpDownRange3High.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_UpDownRange3High.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
            resources.ApplyResources(this.m_UpDownRange3High, "m_UpDownRange3High");
            this.m_UpDownRange3High.Maximum = new decimal(new int[] {
            2000,
            0,
            0,
            0});
            this.m_UpDownRange3High.Name = "m_UpDownRange3High";
            this.m_UpDownRange3High.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2010Black;
            this.m_UpDownRange3High.ValueChanged += new System.EventHandler(this.OnRangeChanged);
            // 
            // autoLabel3
            // 
            this.autoLabel3.DX = -55;
            this.autoLabel3.DY = 3;
            this.autoLabel3.LabeledControl = this.m_UpDownRange3Low;
            resources.ApplyResources(this.autoLabel3, "autoLabel3");
            this.autoLabel3.Name = "autoLabel3";
            // 
            // m_UpDownRange3Low
            // 
            this.m_UpDownRange3Low.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_UpDownRange3Low.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
            resources.ApplyResources(this.m_UpDownRange3Low, "m_UpDownRange3Low");
            this.m_UpDownRange3Low.Maximum = new decimal(new int[] {
            2000,
            0,
            0,
            0});
            this.m_UpDownRange3Low.Name = "m_UpDownRange3Low";
            this.m_UpDownRange3Low.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2010Black;
            this.m_UpDownRange3Low.ValueChanged += new System.EventHandler(this.OnRangeChanged);
            // 
            // m_UpDownRange4High
            // 
            this.m_UpDownRange4High.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_UpDownRange4High.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
            resources.ApplyResources(this.m_UpDownRange4High, "m_UpDownRange4High");
            this.m_UpDownRange4High.Maximum = new decimal(new int[] {
            2000,
            0,
            0,
            0});
            this.m_UpDownRange4High.Name = "m_UpDownRange4High";
            this.m_UpDownRange4High.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2010Black;
            this.m_UpDownRange4High.ValueChanged += new System.EventHandler(this.OnRangeChanged);
            // 
            // autoLabel4
            // 
            this.autoLabel4.DX = -55;
            this.autoLabel4.DY = 3;
            this.autoLabel4.LabeledControl = this.m_UpDownRange4Low;
            resources.ApplyResources(this.autoLabel4, "autoLabel4");
            this.autoLabel4.Name = "autoLabel4";
            // 
            // m_UpDownRange4Low
            // 
            this.m_UpDownRange4Low.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_UpDownRange4Low.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
            resources.ApplyResources(this.m_UpDownRange4Low, "m_UpDownRange4Low");
            this.m_UpDownRange4Low.Maximum = new decimal(new int[] {
            2000,
            0,
            0,
            0});
            this.m_UpDownRange4Low.Name = "m_UpDownRange4Low";
            this.m_UpDownRange4Low.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2010Black;
            this.m_UpDownRange4Low.ValueChanged += new System.EventHandler(this.OnRangeChanged);
            // 
            // m_PanelMassRanges
            // 
            this.m_PanelMassRanges.Controls.Add(this.m_UpDownRange1High);
            this.m_PanelMassRanges.Controls.Add(this.m_UpDownRange4High);
            this.m_PanelMassRanges.Controls.Add(this.m_UpDownRange1Low);
            this.m_PanelMassRanges.Controls.Add(this.autoLabel4);
            this.m_PanelMassRanges.Controls.Add(this.autoLabel1);
            this.m_PanelMassRanges.Controls.Add(this.m_UpDownRange4Low);
            this.m_PanelMassRanges.Controls.Add(this.m_UpDownRange2Low);
            this.m_PanelMassRanges.Controls.Add(this.m_UpDownRange3High);
            this.m_PanelMassRanges.Controls.Add(this.autoLabel2);
            this.m_PanelMassRanges.Controls.Add(this.autoLabel3);
            this.m_PanelMassRanges.Controls.Add(this.m_UpDownRange2High);
            this.m_PanelMassRanges.Controls.Add(this.m_UpDownRange3Low);
            resources.ApplyResources(this.m_PanelMassRanges, "m_PanelMassRanges");
            this.m_PanelMassRanges.Name = "m_PanelMassRanges";
            // 
            // TotalIonCurrentParameterEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_PanelMassRanges);
            this.Controls.Add(this.m_RadioButtonRestricted);
            this.Controls.Add(this.m_RadioButtonComplete);
            this.Name = "TotalIonCurrentParameterEditor";
            ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonComplete)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonRestricted)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_UpDownRange1Low)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_UpDownRange1High)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_UpDownRange2High)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_UpDownRange2Low)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_UpDownRange3High)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_UpDownRange3Low)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_UpDownRange4High)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_UpDownRange4Low)).EndInit();
            this.m_PanelMassRanges.ResumeLayout(false);
            this.m_PanelMassRanges.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
