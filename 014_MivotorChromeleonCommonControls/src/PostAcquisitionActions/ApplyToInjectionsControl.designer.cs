namespace Mivotor.Chromeleon.CommonControls.PostAcquisitionActions
{
    partial class ApplyToInjectionsControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ApplyToInjectionsControl));
            this.m_lblApplyInjections = new System.Windows.Forms.Label();
            this.m_cbaInjType = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.m_rbaType = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.m_rbaSelected = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.m_rbaCurrent = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.m_rbaAll = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.m_cbOverwriteChannel = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.m_cbaInjType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_rbaType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_rbaSelected)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_rbaCurrent)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_rbaAll)).BeginInit();
            this.SuspendLayout();
            // 
            // m_lblApplyInjections
            // 
            resources.ApplyResources(this.m_lblApplyInjections, "m_lblApplyInjections");
            this.m_lblApplyInjections.Name = "m_lblApplyInjections";
            // 
            // m_cbaInjType
            // 
            this.m_cbaInjType.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_cbaInjType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.m_cbaInjType, "m_cbaInjType");
            this.m_cbaInjType.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
            this.m_cbaInjType.Name = "m_cbaInjType";
            this.m_cbaInjType.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.m_cbaInjType.Style = Syncfusion.Windows.Forms.VisualStyle.Metro;
            // 
            // m_rbaType
            // 
            resources.ApplyResources(this.m_rbaType, "m_rbaType");
            this.m_rbaType.MetroColor = System.Drawing.Color.Empty;
            this.m_rbaType.Name = "m_rbaType";
            this.m_rbaType.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.m_rbaType.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office12;
            this.m_rbaType.ThemesEnabled = false;
            this.m_rbaType.CheckChanged += new System.EventHandler(this.OnTypeButtonCheckChanged);
            // 
            // m_rbaSelected
            // 
            resources.ApplyResources(this.m_rbaSelected, "m_rbaSelected");
            this.m_rbaSelected.MetroColor = System.Drawing.Color.Empty;
            this.m_rbaSelected.Name = "m_rbaSelected";
            this.m_rbaSelected.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.m_rbaSelected.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office12;
            this.m_rbaSelected.ThemesEnabled = false;
            // 
            // m_rbaCurrent
            // 
            resources.ApplyResources(this.m_rbaCurrent, "m_rbaCurrent");
            this.m_rbaCurrent.MetroColor = System.Drawing.Color.Empty;
            this.m_rbaCurrent.Name = "m_rbaCurrent";
            this.m_rbaCurrent.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.m_rbaCurrent.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office12;
            this.m_rbaCurrent.ThemesEnabled = false;
            // 
            // m_rbaAll
            // 
            resources.ApplyResources(this.m_rbaAll, "m_rbaAll");
            this.m_rbaAll.MetroColor = System.Drawing.Color.Empty;
            this.m_rbaAll.Name = "m_rbaAll";
            this.m_rbaAll.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.m_rbaAll.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office12;
            this.m_rbaAll.ThemesEnabled = false;
            // 
            // m_cbOverwriteChannel
            // 
            resources.ApplyResources(this.m_cbOverwriteChannel, "m_cbOverwriteChannel");
            this.m_cbOverwriteChannel.CausesValidation = false;
            this.m_cbOverwriteChannel.Name = "m_cbOverwriteChannel";
            this.m_cbOverwriteChannel.UseVisualStyleBackColor = true;
            // 
            // ApplyToInjectionsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_cbOverwriteChannel);
            this.Controls.Add(this.m_lblApplyInjections);
            this.Controls.Add(this.m_cbaInjType);
            this.Controls.Add(this.m_rbaType);
            this.Controls.Add(this.m_rbaSelected);
            this.Controls.Add(this.m_rbaCurrent);
            this.Controls.Add(this.m_rbaAll);
            this.Name = "ApplyToInjectionsControl";
            this.Load += new System.EventHandler(this.OnApplyToInjectionsLoad);
            ((System.ComponentModel.ISupportInitialize)(this.m_cbaInjType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_rbaType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_rbaSelected)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_rbaCurrent)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_rbaAll)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label m_lblApplyInjections;
        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_cbaInjType;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_rbaType;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_rbaSelected;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_rbaCurrent;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_rbaAll;
        private System.Windows.Forms.CheckBox m_cbOverwriteChannel;
    }
}
