namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary
{
    partial class SummaryReportTableInjectionFilterDialog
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
            if( disposing && (components != null) )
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SummaryReportTableInjectionFilterDialog));
            Mivotor.Chromeleon.Common.InjectionQuery.InjectionQueryDataModel injectionQueryDataModel1 = new Mivotor.Chromeleon.Common.InjectionQuery.InjectionQueryDataModel();
            this.formBackgroundPanel1 = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
            this.customInjectionFilterControl = new Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary.CustomInjectionFilterControl();
            this.injectionTypeFilterControl = new Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary.InjectionTypeFilterControl();
            this.labelTitle = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).BeginInit();
            this.formBackgroundPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // formBackgroundPanel1
            // 
            this.formBackgroundPanel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Horizontal, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255))))));
            this.formBackgroundPanel1.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.formBackgroundPanel1.Controls.Add(this.customInjectionFilterControl);
            this.formBackgroundPanel1.Controls.Add(this.injectionTypeFilterControl);
            this.formBackgroundPanel1.Controls.Add(this.labelTitle);
            resources.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
            this.formBackgroundPanel1.Name = "formBackgroundPanel1";
            this.formBackgroundPanel1.Office2007ColorSchema = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            // 
            // customInjectionFilterControl
            // 
            resources.ApplyResources(this.customInjectionFilterControl, "customInjectionFilterControl1");
            this.customInjectionFilterControl.BackColor = System.Drawing.Color.Transparent;
            this.customInjectionFilterControl.CustomConditionsEnabled = false;
            this.customInjectionFilterControl.Name = "customInjectionFilterControl1";
            injectionQueryDataModel1.AllowFormulaValues = true;
            injectionQueryDataModel1.ExtensionData = null;
            injectionQueryDataModel1.LogicalOperator = Mivotor.Chromeleon.Common.InjectionQuery.LogicalOperator.And;
            injectionQueryDataModel1.QueryDataSource = null;
            this.customInjectionFilterControl.QueryModel = injectionQueryDataModel1;
            this.customInjectionFilterControl.QueryChanged += new System.EventHandler(this.OnCustomConditionsQueryChanged);
            this.customInjectionFilterControl.CustomConditionsEnabledChanged += new System.EventHandler(this.OnCustomConditionEnableChanged);
            // 
            // injectionTypeFilterControl
            // 
            resources.ApplyResources(this.injectionTypeFilterControl, "injectionTypeFilterControl");
            this.injectionTypeFilterControl.BackColor = System.Drawing.Color.Transparent;
            this.injectionTypeFilterControl.Name = "injectionTypeFilterControl";
            this.injectionTypeFilterControl.TypeBlankRunChecked = false;
            this.injectionTypeFilterControl.TypeMatrixBlankChecked = false;
            this.injectionTypeFilterControl.TypeSpikedChecked = false;
            this.injectionTypeFilterControl.TypeStandardChecked = false;
            this.injectionTypeFilterControl.TypeUnknownChecked = false;
            this.injectionTypeFilterControl.TypeUnspikedChecked = false;
            this.injectionTypeFilterControl.TypeValidationChecked = false;
            this.injectionTypeFilterControl.InjectionTypeCheckBoxChanged += new System.EventHandler<Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary.InjectionTypeFilterControl.InjectionTypeChangedEventArgs>(this.OnInjectionTypeCheckBoxChanged);
            // 
            // labelTitle
            // 
            resources.ApplyResources(this.labelTitle, "labelTitle");
            this.labelTitle.BackColor = System.Drawing.Color.Transparent;
            this.labelTitle.Name = "labelTitle";
            // 
            // SummaryReportTableInjectionFilterDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.formBackgroundPanel1);
            this.Name = "SummaryReportTableInjectionFilterDialog";
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).EndInit();
            this.formBackgroundPanel1.ResumeLayout(false);
            this.formBackgroundPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        private Mivotor.Common.Controls.FormBackgroundPanel formBackgroundPanel1;
        private System.Windows.Forms.Label labelTitle;
        private Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary.InjectionTypeFilterControl injectionTypeFilterControl;
        private Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary.CustomInjectionFilterControl customInjectionFilterControl;
    }
}
