using Mivotor.Common.Controls;
using Syncfusion.Windows.Forms.Tools;
using System.ComponentModel;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Tube
{
    internal partial class TubeReportTablePropertiesControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TubeReportTablePropertiesControl));
            this.labelPropertiesControlTitle = new System.Windows.Forms.Label();
            this.separatorLineFilter = new Mivotor.Common.Controls.SeparatorLine();
            this.m_TubesOutsideFractionsCheckBox = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.gradientPanel = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_TubesOutsideFractionsCheckBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gradientPanel)).BeginInit();
            this.gradientPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelPropertiesControlTitle
            // 
            resources.ApplyResources(this.labelPropertiesControlTitle, "labelPropertiesControlTitle");
            this.labelPropertiesControlTitle.BackColor = System.Drawing.Color.Transparent;
            this.labelPropertiesControlTitle.Name = "labelPropertiesControlTitle";
            // 
            // separatorLineFilter
            // 
            resources.ApplyResources(this.separatorLineFilter, "separatorLineFilter");
            this.separatorLineFilter.BackColor = System.Drawing.Color.Transparent;
            this.separatorLineFilter.Image = null;
            this.separatorLineFilter.LineColor = System.Drawing.Color.LightGray;
            this.separatorLineFilter.Name = "separatorLineFilter";
            this.separatorLineFilter.TabStop = false;
            // 
            // m_TubesOutsideFractionsCheckBox
            // 
            resources.ApplyResources(this.m_TubesOutsideFractionsCheckBox, "m_TubesOutsideFractionsCheckBox");
            this.m_TubesOutsideFractionsCheckBox.MetroColor = System.Drawing.Color.Empty;
            this.m_TubesOutsideFractionsCheckBox.Name = "m_TubesOutsideFractionsCheckBox";
            this.m_TubesOutsideFractionsCheckBox.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)((((((((((((((System.Int32)(Syncfusion.Windows.Forms.Office2007Theme.Blue)) 
            | (System.Int32)(Syncfusion.Windows.Forms.Office2007Theme.Silver)) 
            | (System.Int32)(Syncfusion.Windows.Forms.Office2007Theme.Black)) 
            | (System.Int32)(Syncfusion.Windows.Forms.Office2007Theme.Blue2007)) 
            | (System.Int32)(Syncfusion.Windows.Forms.Office2007Theme.Silver2007)) 
            | (System.Int32)(Syncfusion.Windows.Forms.Office2007Theme.Black2007)) 
            | (System.Int32)(Syncfusion.Windows.Forms.Office2007Theme.Blue2007r2)) 
            | (System.Int32)(Syncfusion.Windows.Forms.Office2007Theme.Silver2007r2)) 
            | (System.Int32)(Syncfusion.Windows.Forms.Office2007Theme.Black2007r2)) 
            | (System.Int32)(Syncfusion.Windows.Forms.Office2007Theme.Blue2010)) 
            | (System.Int32)(Syncfusion.Windows.Forms.Office2007Theme.Black2010)) 
            | (System.Int32)(Syncfusion.Windows.Forms.Office2007Theme.Silver2010)) 
            | (System.Int32)(Syncfusion.Windows.Forms.Office2007Theme.Custom)));
            this.m_TubesOutsideFractionsCheckBox.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
            this.m_TubesOutsideFractionsCheckBox.ThemesEnabled = false;
            this.m_TubesOutsideFractionsCheckBox.CheckStateChanged += new System.EventHandler(this.OnTubesOutsideFractionsCheckBoxCheckStateChanged);
            // 
            // gradientPanel
            // 
            this.gradientPanel.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Vertical, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(((System.Int32)(((System.Byte)(231)))), ((System.Int32)(((System.Byte)(243)))), ((System.Int32)(((System.Byte)(255))))));
            this.gradientPanel.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.gradientPanel.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.gradientPanel.Controls.Add(this.m_TubesOutsideFractionsCheckBox);
            this.gradientPanel.Controls.Add(this.separatorLineFilter);
            this.gradientPanel.Controls.Add(this.labelPropertiesControlTitle);
            resources.ApplyResources(this.gradientPanel, "gradientPanel");
            this.gradientPanel.Name = "gradientPanel";
            this.gradientPanel.Office2007ColorSchema = ((Syncfusion.Windows.Forms.Office2007Theme)((((((((((((((System.Int32)(Syncfusion.Windows.Forms.Office2007Theme.Blue)) 
            | (System.Int32)(Syncfusion.Windows.Forms.Office2007Theme.Silver)) 
            | (System.Int32)(Syncfusion.Windows.Forms.Office2007Theme.Black)) 
            | (System.Int32)(Syncfusion.Windows.Forms.Office2007Theme.Blue2007)) 
            | (System.Int32)(Syncfusion.Windows.Forms.Office2007Theme.Silver2007)) 
            | (System.Int32)(Syncfusion.Windows.Forms.Office2007Theme.Black2007)) 
            | (System.Int32)(Syncfusion.Windows.Forms.Office2007Theme.Blue2007r2)) 
            | (System.Int32)(Syncfusion.Windows.Forms.Office2007Theme.Silver2007r2)) 
            | (System.Int32)(Syncfusion.Windows.Forms.Office2007Theme.Black2007r2)) 
            | (System.Int32)(Syncfusion.Windows.Forms.Office2007Theme.Blue2010)) 
            | (System.Int32)(Syncfusion.Windows.Forms.Office2007Theme.Black2010)) 
            | (System.Int32)(Syncfusion.Windows.Forms.Office2007Theme.Silver2010)) 
            | (System.Int32)(Syncfusion.Windows.Forms.Office2007Theme.Custom)));
            // 
            // TubeReportTablePropertiesControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.gradientPanel);
            this.DoubleBuffered = true;
            this.Name = "TubeReportTablePropertiesControl";
            ((System.ComponentModel.ISupportInitialize)(this.m_TubesOutsideFractionsCheckBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gradientPanel)).EndInit();
            this.gradientPanel.ResumeLayout(false);
            this.gradientPanel.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        protected Label labelPropertiesControlTitle;
        protected FormBackgroundPanel gradientPanel;
        private SeparatorLine separatorLineFilter;
        private CheckBoxAdv m_TubesOutsideFractionsCheckBox;
    }
}
