using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
    partial class PeakConfResultParametersControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PeakConfResultParametersControl));
            this.label1 = new System.Windows.Forms.Label();
            this.m_AllRadioButton = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.m_TraceRadioButton = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.m_TraceNoNumericUpDown = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
            ((System.ComponentModel.ISupportInitialize)(this.m_AllRadioButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_TraceRadioButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_TraceNoNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // m_AllRadioButton
            // 
            resources.ApplyResources(this.m_AllRadioButton, "m_AllRadioButton");
            this.m_AllRadioButton.Checked = true;
            this.m_AllRadioButton.MetroColor = System.Drawing.Color.Empty;
            this.m_AllRadioButton.Name = "m_AllRadioButton";
            this.m_AllRadioButton.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(((((((((Syncfusion.Windows.Forms.Office2007Theme.Black | Syncfusion.Windows.Forms.Office2007Theme.Blue)
                        | Syncfusion.Windows.Forms.Office2007Theme.Silver)
                        | Syncfusion.Windows.Forms.Office2007Theme.Document)
                        | Syncfusion.Windows.Forms.Office2007Theme.Professional)
                        | Syncfusion.Windows.Forms.Office2007Theme.Violet)
                        | Syncfusion.Windows.Forms.Office2007Theme.Teal)
                        | Syncfusion.Windows.Forms.Office2007Theme.ExplorerBlue)
                        | Syncfusion.Windows.Forms.Office2007Theme.Ocean)));
            this.m_AllRadioButton.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Metro;
            this.m_AllRadioButton.ThemesEnabled = false;
            this.m_AllRadioButton.CheckChanged += new System.EventHandler(this.OnRadioButton_CheckChanged);
            // 
            // m_TraceRadioButton
            // 
            this.m_TraceRadioButton.AutoHeight = true;
            resources.ApplyResources(this.m_TraceRadioButton, "m_TraceRadioButton");
            this.m_TraceRadioButton.MetroColor = System.Drawing.Color.Empty;
            this.m_TraceRadioButton.Name = "m_TraceRadioButton";
            this.m_TraceRadioButton.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(((((((((Syncfusion.Windows.Forms.Office2007Theme.Black | Syncfusion.Windows.Forms.Office2007Theme.Blue)
                        | Syncfusion.Windows.Forms.Office2007Theme.Silver)
                        | Syncfusion.Windows.Forms.Office2007Theme.Document)
                        | Syncfusion.Windows.Forms.Office2007Theme.Professional)
                        | Syncfusion.Windows.Forms.Office2007Theme.Violet)
                        | Syncfusion.Windows.Forms.Office2007Theme.Teal)
                        | Syncfusion.Windows.Forms.Office2007Theme.ExplorerBlue)
                        | Syncfusion.Windows.Forms.Office2007Theme.Ocean)));
            this.m_TraceRadioButton.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Metro;
            this.m_TraceRadioButton.TabStop = false;
            this.m_TraceRadioButton.ThemesEnabled = false;
            this.m_TraceRadioButton.CheckChanged += new System.EventHandler(this.OnRadioButton_CheckChanged);
            // 
            // m_TraceNoNumericUpDown
            // 
            resources.ApplyResources(this.m_TraceNoNumericUpDown, "m_TraceNoNumericUpDown");
            this.m_TraceNoNumericUpDown.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_TraceNoNumericUpDown.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
            this.m_TraceNoNumericUpDown.ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(((((((((Syncfusion.Windows.Forms.Office2007Theme.Black | Syncfusion.Windows.Forms.Office2007Theme.Blue)
                        | Syncfusion.Windows.Forms.Office2007Theme.Silver)
                        | Syncfusion.Windows.Forms.Office2007Theme.Document)
                        | Syncfusion.Windows.Forms.Office2007Theme.Professional)
                        | Syncfusion.Windows.Forms.Office2007Theme.Violet)
                        | Syncfusion.Windows.Forms.Office2007Theme.Teal)
                        | Syncfusion.Windows.Forms.Office2007Theme.ExplorerBlue)
                        | Syncfusion.Windows.Forms.Office2007Theme.Ocean)));
            this.m_TraceNoNumericUpDown.Maximum = new decimal(new int[] {
            1215752191,
            23,
            0,
            0});
            this.m_TraceNoNumericUpDown.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
            this.m_TraceNoNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_TraceNoNumericUpDown.Name = "m_TraceNoNumericUpDown";
            this.m_TraceNoNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_TraceNoNumericUpDown.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.OutlookExpress;
            this.m_TraceNoNumericUpDown.Validated += new System.EventHandler(this.OnTraceNoNumericUpDown_Validated);
            // 
            // PeakConfResultParametersControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_TraceNoNumericUpDown);
            this.Controls.Add(this.m_TraceRadioButton);
            this.Controls.Add(this.m_AllRadioButton);
            this.Controls.Add(this.label1);
            this.Name = "PeakConfResultParametersControl";
            ((System.ComponentModel.ISupportInitialize)(this.m_AllRadioButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_TraceRadioButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_TraceNoNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Label label1;
        private RadioButtonAdv m_AllRadioButton;
        private RadioButtonAdv m_TraceRadioButton;
        private NumericUpDownExt m_TraceNoNumericUpDown;
    }
}
