namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    partial class AutorepeatInjectionSettings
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutorepeatInjectionSettings));
            Mivotor.Chromeleon.Common.InjectionQuery.InjectionQueryDataModel injectionQueryDataModel1 = new Mivotor.Chromeleon.Common.InjectionQuery.InjectionQueryDataModel();
            this.checkBoxAdvLimitNumberOfRepeats = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.labelLimitNumberOfRepeats = new System.Windows.Forms.Label();
            this.numericUpDownMaxRepeats = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
            this.separatorLine = new Mivotor.Common.Controls.SeparatorLine();
            this.injectionTypeFilterControl = new Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary.InjectionTypeFilterControl();
            this.customInjectionFilterControl = new Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary.CustomInjectionFilterControl();
            this.labelTitle = new System.Windows.Forms.Label();
            this.autorepeatInfoBox = new AutorepeatInfoBox();
            ((System.ComponentModel.ISupportInitialize)(this.checkBoxAdvLimitNumberOfRepeats)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaxRepeats)).BeginInit();
            this.SuspendLayout();
            // 
            // checkBoxAdvLimitNumberOfRepeats
            // 
            resources.ApplyResources(this.checkBoxAdvLimitNumberOfRepeats, "checkBoxAdvLimitNumberOfRepeats");
            this.checkBoxAdvLimitNumberOfRepeats.AutoHeight = true;
            this.checkBoxAdvLimitNumberOfRepeats.Name = "checkBoxAdvLimitNumberOfRepeats";
            this.checkBoxAdvLimitNumberOfRepeats.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.checkBoxAdvLimitNumberOfRepeats.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
            this.checkBoxAdvLimitNumberOfRepeats.ThemesEnabled = false;
            this.checkBoxAdvLimitNumberOfRepeats.CheckStateChanged += new System.EventHandler(this.OnCheckStateChanged);
            // 
            // labelLimitNumberOfRepeats
            // 
            resources.ApplyResources(this.labelLimitNumberOfRepeats, "labelLimitNumberOfRepeats");
            this.labelLimitNumberOfRepeats.Name = "labelLimitNumberOfRepeats";
            // 
            // numericUpDownMaxRepeats
            // 
            resources.ApplyResources(this.numericUpDownMaxRepeats, "numericUpDownMaxRepeats");
            this.numericUpDownMaxRepeats.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.numericUpDownMaxRepeats.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
            this.numericUpDownMaxRepeats.ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.numericUpDownMaxRepeats.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            0});
            this.numericUpDownMaxRepeats.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownMaxRepeats.Name = "numericUpDownMaxRepeats";
            this.numericUpDownMaxRepeats.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownMaxRepeats.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2007;
            this.numericUpDownMaxRepeats.ValueChanged += new System.EventHandler(this.OnValueChanged);
            // 
            // separatorLine
            // 
            resources.ApplyResources(this.separatorLine, "separatorLine");
            this.separatorLine.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine.Image = null;
            this.separatorLine.LineColor = System.Drawing.Color.DimGray;
            this.separatorLine.Name = "separatorLine";
            this.separatorLine.TabStop = false;
            // 
            // injectionTypeFilterControl
            // 
            resources.ApplyResources(this.injectionTypeFilterControl, "injectionTypeFilterControl");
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
            // customInjectionFilterControl
            // 
            resources.ApplyResources(this.customInjectionFilterControl, "customInjectionFilterControl");
            this.customInjectionFilterControl.CustomConditionsEnabled = false;
            this.customInjectionFilterControl.Name = "customInjectionFilterControl";
            injectionQueryDataModel1.AllowFormulaValues = false;
            injectionQueryDataModel1.ExtensionData = null;
            injectionQueryDataModel1.LogicalOperator = Mivotor.Chromeleon.Common.InjectionQuery.LogicalOperator.And;
            injectionQueryDataModel1.QueryDataSource = null;
            this.customInjectionFilterControl.QueryModel = injectionQueryDataModel1;
            this.customInjectionFilterControl.QueryChanged += new System.EventHandler(this.OnCustomConditionChanged);
            this.customInjectionFilterControl.CustomConditionsEnabledChanged += new System.EventHandler(this.OnCustomConditionChanged);
            // 
            // labelTitle
            // 
            resources.ApplyResources(this.labelTitle, "labelTitle");
            this.labelTitle.Name = "labelTitle";
            // 
            // autorepeatInfoBox
            // 
            resources.ApplyResources(this.autorepeatInfoBox, "autorepeatInfoBox");
            this.autorepeatInfoBox.Name = "autorepeatInfoBox";
            // 
            // AutorepeatInjectionSettings
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
            this.Controls.Add(this.autorepeatInfoBox);
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.customInjectionFilterControl);
            this.Controls.Add(this.injectionTypeFilterControl);
            this.Controls.Add(this.numericUpDownMaxRepeats);
            this.Controls.Add(this.labelLimitNumberOfRepeats);
            this.Controls.Add(this.checkBoxAdvLimitNumberOfRepeats);
            this.Controls.Add(this.separatorLine);
            resources.ApplyResources(this, "$this");
            this.Name = "AutorepeatInjectionSettings";
            ((System.ComponentModel.ISupportInitialize)(this.checkBoxAdvLimitNumberOfRepeats)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaxRepeats)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private Mivotor.Common.Controls.SeparatorLine separatorLine;
        private Syncfusion.Windows.Forms.Tools.CheckBoxAdv checkBoxAdvLimitNumberOfRepeats;
        private System.Windows.Forms.Label labelLimitNumberOfRepeats;
        private Syncfusion.Windows.Forms.Tools.NumericUpDownExt numericUpDownMaxRepeats;
        private System.Windows.Forms.Label labelTitle;
        private Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary.CustomInjectionFilterControl customInjectionFilterControl;
        private Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary.InjectionTypeFilterControl injectionTypeFilterControl;
        private AutorepeatInfoBox autorepeatInfoBox;
    }
}
