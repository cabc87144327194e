namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    partial class AutorepeatComponentSettings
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutorepeatComponentSettings));
            this.checkedListBoxComponents = new System.Windows.Forms.CheckedListBox();
            this.radioButtonAdvRepeatSelectedComponents = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.radioButtonAdvRepeatAllComponents = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.radioButtonAdvRepeatUnderCertainConditions = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.customConditionsControl = new Mivotor.Chromeleon.UserInterface.DataTypeControls.InjectionQueryControl();
            this.labelTitle = new System.Windows.Forms.Label();
            this.radioButtonAdvRepeatUnderCertainCM6CustomConditions = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.textBoxCM6CustomConditions = new System.Windows.Forms.TextBox();
            this.autorepeatInfoBox = new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.AutorepeatInfoBox();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvRepeatSelectedComponents)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvRepeatAllComponents)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvRepeatUnderCertainConditions)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvRepeatUnderCertainCM6CustomConditions)).BeginInit();
            this.SuspendLayout();
            // 
            // checkedListBoxComponents
            // 
            resources.ApplyResources(this.checkedListBoxComponents, "checkedListBoxComponents");
            this.checkedListBoxComponents.CheckOnClick = true;
            this.checkedListBoxComponents.FormattingEnabled = true;
            this.checkedListBoxComponents.Name = "checkedListBoxComponents";
            this.checkedListBoxComponents.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
            // 
            // radioButtonAdvRepeatSelectedComponents
            // 
            resources.ApplyResources(this.radioButtonAdvRepeatSelectedComponents, "radioButtonAdvRepeatSelectedComponents");
            this.radioButtonAdvRepeatSelectedComponents.AutoHeight = true;
            this.radioButtonAdvRepeatSelectedComponents.Name = "radioButtonAdvRepeatSelectedComponents";
            this.radioButtonAdvRepeatSelectedComponents.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.radioButtonAdvRepeatSelectedComponents.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Default;
            this.radioButtonAdvRepeatSelectedComponents.ThemesEnabled = false;
            this.radioButtonAdvRepeatSelectedComponents.CheckChanged += new System.EventHandler(this.OnRadioCheckChanged);
            // 
            // radioButtonAdvRepeatAllComponents
            // 
            resources.ApplyResources(this.radioButtonAdvRepeatAllComponents, "radioButtonAdvRepeatAllComponents");
            this.radioButtonAdvRepeatAllComponents.AutoHeight = true;
            this.radioButtonAdvRepeatAllComponents.Name = "radioButtonAdvRepeatAllComponents";
            this.radioButtonAdvRepeatAllComponents.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.radioButtonAdvRepeatAllComponents.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Default;
            this.radioButtonAdvRepeatAllComponents.ThemesEnabled = false;
            this.radioButtonAdvRepeatAllComponents.CheckChanged += new System.EventHandler(this.OnRadioCheckChanged);
            // 
            // radioButtonAdvRepeatUnderCertainConditions
            // 
            resources.ApplyResources(this.radioButtonAdvRepeatUnderCertainConditions, "radioButtonAdvRepeatUnderCertainConditions");
            this.radioButtonAdvRepeatUnderCertainConditions.AutoHeight = true;
            this.radioButtonAdvRepeatUnderCertainConditions.Name = "radioButtonAdvRepeatUnderCertainConditions";
            this.radioButtonAdvRepeatUnderCertainConditions.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.radioButtonAdvRepeatUnderCertainConditions.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Default;
            this.radioButtonAdvRepeatUnderCertainConditions.ThemesEnabled = false;
            this.radioButtonAdvRepeatUnderCertainConditions.CheckChanged += new System.EventHandler(this.OnRadioCheckChanged);
            // 
            // customConditionsControl
            // 
            resources.ApplyResources(this.customConditionsControl, "customConditionsControl");
            this.customConditionsControl.BackColor = System.Drawing.Color.Transparent;
            this.customConditionsControl.HideRuleType = false;
            this.customConditionsControl.Name = "customConditionsControl";
            this.customConditionsControl.Office2007Theme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.customConditionsControl.QueryChanged += new System.EventHandler(this.OnCustomConditionChanged);
            // 
            // labelTitle
            // 
            resources.ApplyResources(this.labelTitle, "labelTitle");
            this.labelTitle.Name = "labelTitle";
            // 
            // radioButtonAdvRepeatUnderCertainCM6CustomConditions
            // 
            resources.ApplyResources(this.radioButtonAdvRepeatUnderCertainCM6CustomConditions, "radioButtonAdvRepeatUnderCertainCM6CustomConditions");
            this.radioButtonAdvRepeatUnderCertainCM6CustomConditions.AutoHeight = true;
            this.radioButtonAdvRepeatUnderCertainCM6CustomConditions.Name = "radioButtonAdvRepeatUnderCertainCM6CustomConditions";
            this.radioButtonAdvRepeatUnderCertainCM6CustomConditions.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.radioButtonAdvRepeatUnderCertainCM6CustomConditions.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Default;
            this.radioButtonAdvRepeatUnderCertainCM6CustomConditions.ThemesEnabled = false;
            this.radioButtonAdvRepeatUnderCertainCM6CustomConditions.CheckChanged += new System.EventHandler(this.OnRadioCheckChanged);
            // 
            // textBoxCM6CustomConditions
            // 
            resources.ApplyResources(this.textBoxCM6CustomConditions, "textBoxCM6CustomConditions");
            this.textBoxCM6CustomConditions.Name = "textBoxCM6CustomConditions";
            this.textBoxCM6CustomConditions.Validated += new System.EventHandler(this.OnCustomLegacyConditionValidated);
            // 
            // autorepeatInfoBox
            // 
            resources.ApplyResources(this.autorepeatInfoBox, "autorepeatInfoBox");
            this.autorepeatInfoBox.Name = "autorepeatInfoBox";
            // 
            // AutorepeatComponentSettings
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.autorepeatInfoBox);
            this.Controls.Add(this.textBoxCM6CustomConditions);
            this.Controls.Add(this.radioButtonAdvRepeatUnderCertainCM6CustomConditions);
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.customConditionsControl);
            this.Controls.Add(this.radioButtonAdvRepeatUnderCertainConditions);
            this.Controls.Add(this.checkedListBoxComponents);
            this.Controls.Add(this.radioButtonAdvRepeatSelectedComponents);
            this.Controls.Add(this.radioButtonAdvRepeatAllComponents);
            this.MinimumSize = new System.Drawing.Size(306, 257);
            this.Name = "AutorepeatComponentSettings";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvRepeatSelectedComponents)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvRepeatAllComponents)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvRepeatUnderCertainConditions)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvRepeatUnderCertainCM6CustomConditions)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckedListBox checkedListBoxComponents;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv radioButtonAdvRepeatSelectedComponents;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv radioButtonAdvRepeatAllComponents;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv radioButtonAdvRepeatUnderCertainConditions;
        private DataTypeControls.InjectionQueryControl customConditionsControl;
        private System.Windows.Forms.Label labelTitle;
        private System.Windows.Forms.TextBox textBoxCM6CustomConditions;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv radioButtonAdvRepeatUnderCertainCM6CustomConditions;
        private AutorepeatInfoBox autorepeatInfoBox;
    }
}
