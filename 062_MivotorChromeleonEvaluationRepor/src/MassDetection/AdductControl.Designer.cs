namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassDetection
{
    partial class AdductControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdductControl));
            this.separatorLine4 = new Mivotor.Common.Controls.SeparatorLine();
            this.m_RadioButtonUseInjectionAdducts = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.m_RadioButtonSelectAdduct = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.m_ComboBoxCharge = new Mivotor.Common.Controls.SpecialCaseComboBox();
            this.m_ComboBoxAdduct = new Mivotor.Common.Controls.SpecialCaseComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonUseInjectionAdducts)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonSelectAdduct)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxCharge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxAdduct)).BeginInit();
            this.SuspendLayout();
            // 
            // separatorLine4
            // 
            this.separatorLine4.BackColor = global::System.Drawing.Color.Transparent;
            this.separatorLine4.Image = null;
            this.separatorLine4.LineColor = global::System.Drawing.Color.LightGray;
            resources.ApplyResources(this.separatorLine4, "separatorLine4");
            this.separatorLine4.Name = "separatorLine4";
            this.separatorLine4.TabStop = false;
            // 
            // m_RadioButtonUseInjectionAdducts
            // 
            resources.ApplyResources(this.m_RadioButtonUseInjectionAdducts, "m_RadioButtonUseInjectionAdducts");
            this.m_RadioButtonUseInjectionAdducts.MetroColor = global::System.Drawing.Color.Empty;
            this.m_RadioButtonUseInjectionAdducts.Name = "m_RadioButtonUseInjectionAdducts";
            this.m_RadioButtonUseInjectionAdducts.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(((Syncfusion.Windows.Forms.Office2007Theme.Default | Syncfusion.Windows.Forms.Office2007Theme.Office2007Black) 
            | Syncfusion.Windows.Forms.Office2007Theme.Office2007White)));
            this.m_RadioButtonUseInjectionAdducts.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Red;
            this.m_RadioButtonUseInjectionAdducts.ThemesEnabled = false;
            // 
            // m_RadioButtonSelectAdduct
            // 
            resources.ApplyResources(this.m_RadioButtonSelectAdduct, "m_RadioButtonSelectAdduct");
            this.m_RadioButtonSelectAdduct.MetroColor = global::System.Drawing.Color.Empty;
            this.m_RadioButtonSelectAdduct.Name = "m_RadioButtonSelectAdduct";
            this.m_RadioButtonSelectAdduct.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(((Syncfusion.Windows.Forms.Office2007Theme.Default | Syncfusion.Windows.Forms.Office2007Theme.Office2007Black) 
            | Syncfusion.Windows.Forms.Office2007Theme.Office2007White)));
            this.m_RadioButtonSelectAdduct.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Red;
            this.m_RadioButtonSelectAdduct.ThemesEnabled = false;
            // 
            // m_ComboBoxCharge
            // 
            resources.ApplyResources(this.m_ComboBoxCharge, "m_ComboBoxCharge");
            this.m_ComboBoxCharge.BackColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_ComboBoxCharge.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_ComboBoxCharge.Name = "m_ComboBoxCharge";
            this.m_ComboBoxCharge.Office2007ColorTheme = ((Syncfusion.Windows.Forms.Office2007Theme)(((Syncfusion.Windows.Forms.Office2007Theme.Default | Syncfusion.Windows.Forms.Office2007Theme.Office2007Black) 
            | Syncfusion.Windows.Forms.Office2007Theme.Office2007White)));
            this.m_ComboBoxCharge.Style = Syncfusion.Windows.Forms.VisualStyle.Office2010;
            this.m_ComboBoxCharge.TextValue = null;
            // 
            // m_ComboBoxAdduct
            // 
            resources.ApplyResources(this.m_ComboBoxAdduct, "m_ComboBoxAdduct");
            this.m_ComboBoxAdduct.BackColor = global::System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_ComboBoxAdduct.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_ComboBoxAdduct.Name = "m_ComboBoxAdduct";
            this.m_ComboBoxAdduct.Office2007ColorTheme = ((Syncfusion.Windows.Forms.Office2007Theme)(((Syncfusion.Windows.Forms.Office2007Theme.Default | Syncfusion.Windows.Forms.Office2007Theme.Office2007Black) 
            | Syncfusion.Windows.Forms.Office2007Theme.Office2007White)));
            this.m_ComboBoxAdduct.Style = Syncfusion.Windows.Forms.VisualStyle.Office2010;
            this.m_ComboBoxAdduct.TextValue = null;
            // 
            // AdductControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_ComboBoxAdduct);
            this.Controls.Add(this.m_ComboBoxCharge);
            this.Controls.Add(this.m_RadioButtonSelectAdduct);
            this.Controls.Add(this.m_RadioButtonUseInjectionAdducts);
            this.Controls.Add(this.separatorLine4);
            this.Name = "AdductControl";
            ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonUseInjectionAdducts)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonSelectAdduct)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxCharge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxAdduct)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        private Mivotor.Common.Controls.SeparatorLine separatorLine4;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_RadioButtonUseInjectionAdducts;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_RadioButtonSelectAdduct;
        private Mivotor.Common.Controls.SpecialCaseComboBox m_ComboBoxCharge;
        private Mivotor.Common.Controls.SpecialCaseComboBox m_ComboBoxAdduct;
    }
}
