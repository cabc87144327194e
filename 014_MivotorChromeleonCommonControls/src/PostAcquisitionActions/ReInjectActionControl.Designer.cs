namespace Mivotor.Chromeleon.CommonControls.PostAcquisitionActions
{
    partial class ReInjectActionControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReInjectActionControl));
            this.m_cbaPrevious = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.m_cbaInjectionType = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.m_nudInjections = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
            this.m_rbaFirstPrev = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.label3 = new System.Windows.Forms.Label();
            this.m_rbaSingleInjection = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.m_rbaEntireSequence = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            ((System.ComponentModel.ISupportInitialize)(this.m_cbaPrevious)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_cbaInjectionType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_nudInjections)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_rbaFirstPrev)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_rbaSingleInjection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_rbaEntireSequence)).BeginInit();
            this.SuspendLayout();
            // 
            // m_cbaPrevious
            // 
            resources.ApplyResources(this.m_cbaPrevious, "m_cbaPrevious");
            this.m_cbaPrevious.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_cbaPrevious.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cbaPrevious.DropDownWidth = 180;
            this.m_cbaPrevious.Items.AddRange(new object[] {
            resources.GetString("m_cbaPrevious.Items"),
            resources.GetString("m_cbaPrevious.Items1")});
            this.m_cbaPrevious.ItemsImageIndexes.Add(new Syncfusion.Windows.Forms.Tools.ComboBoxAdv.ImageIndexItem(this.m_cbaPrevious, "block"));
            this.m_cbaPrevious.ItemsImageIndexes.Add(new Syncfusion.Windows.Forms.Tools.ComboBoxAdv.ImageIndexItem(this.m_cbaPrevious, "injection"));
            this.m_cbaPrevious.Name = "m_cbaPrevious";
            this.m_cbaPrevious.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.m_cbaPrevious.Style = Syncfusion.Windows.Forms.VisualStyle.Metro;
            this.m_cbaPrevious.SelectedIndexChanged += new System.EventHandler(this.m_cbaPrevious_SelectedIndexChanged);
            // 
            // m_cbaInjectionType
            // 
            resources.ApplyResources(this.m_cbaInjectionType, "m_cbaInjectionType");
            this.m_cbaInjectionType.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_cbaInjectionType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cbaInjectionType.DropDownWidth = 180;
            this.m_cbaInjectionType.Name = "m_cbaInjectionType";
            this.m_cbaInjectionType.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.m_cbaInjectionType.Style = Syncfusion.Windows.Forms.VisualStyle.Metro;
            this.m_cbaInjectionType.SelectedIndexChanged += new System.EventHandler(this.m_cbaInjectionType_SelectedIndexChanged);
            // 
            // m_nudInjections
            // 
            this.m_nudInjections.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_nudInjections.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
            this.m_nudInjections.ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            resources.ApplyResources(this.m_nudInjections, "m_nudInjections");
            this.m_nudInjections.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            0});
            this.m_nudInjections.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
            this.m_nudInjections.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_nudInjections.Name = "m_nudInjections";
            this.m_nudInjections.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_nudInjections.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Metro;
            this.m_nudInjections.ValueChanged += new System.EventHandler(this.m_nudInjections_ValueChanged);
            // 
            // m_rbaFirstPrev
            // 
            resources.ApplyResources(this.m_rbaFirstPrev, "m_rbaFirstPrev");
            this.m_rbaFirstPrev.MetroColor = System.Drawing.Color.Empty;
            this.m_rbaFirstPrev.Name = "m_rbaFirstPrev";
            this.m_rbaFirstPrev.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.m_rbaFirstPrev.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
            this.m_rbaFirstPrev.TabStop = false;
            this.m_rbaFirstPrev.ThemesEnabled = false;
            this.m_rbaFirstPrev.CheckChanged += new System.EventHandler(this.m_rba_CheckChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // m_rbaSingleInjection
            // 
            this.m_rbaSingleInjection.Checked = true;
            resources.ApplyResources(this.m_rbaSingleInjection, "m_rbaSingleInjection");
            this.m_rbaSingleInjection.MetroColor = System.Drawing.Color.Empty;
            this.m_rbaSingleInjection.Name = "m_rbaSingleInjection";
            this.m_rbaSingleInjection.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.m_rbaSingleInjection.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
            this.m_rbaSingleInjection.ThemesEnabled = false;
            this.m_rbaSingleInjection.CheckChanged += new System.EventHandler(this.m_rba_CheckChanged);
            // 
            // m_rbaEntireSequence
            // 
            this.m_rbaEntireSequence.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            resources.ApplyResources(this.m_rbaEntireSequence, "m_rbaEntireSequence");
            this.m_rbaEntireSequence.MetroColor = System.Drawing.Color.Empty;
            this.m_rbaEntireSequence.Name = "m_rbaEntireSequence";
            this.m_rbaEntireSequence.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.m_rbaEntireSequence.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
            this.m_rbaEntireSequence.TabStop = false;
            this.m_rbaEntireSequence.ThemesEnabled = false;
            this.m_rbaEntireSequence.CheckChanged += new System.EventHandler(this.m_rba_CheckChanged);
            // 
            // ReInjectActionControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_cbaPrevious);
            this.Controls.Add(this.m_cbaInjectionType);
            this.Controls.Add(this.m_nudInjections);
            this.Controls.Add(this.m_rbaFirstPrev);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.m_rbaSingleInjection);
            this.Controls.Add(this.m_rbaEntireSequence);
            this.Name = "ReInjectActionControl";
            ((System.ComponentModel.ISupportInitialize)(this.m_cbaPrevious)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_cbaInjectionType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_nudInjections)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_rbaFirstPrev)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_rbaSingleInjection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_rbaEntireSequence)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_nudInjections;
        private System.Windows.Forms.Label label3;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_rbaFirstPrev;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_rbaSingleInjection;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_rbaEntireSequence;
        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_cbaInjectionType;
        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_cbaPrevious;

    }
}
