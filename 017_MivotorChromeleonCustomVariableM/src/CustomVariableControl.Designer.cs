namespace Mivotor.Chromeleon.CustomVariableManager
{
    /// <summary>Code Behind for the control to edit custom variables</summary>
    public partial class CustomVariableControl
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomVariableControl));
            Syncfusion.Windows.Forms.BannerTextInfo bannerTextInfo1 = new Syncfusion.Windows.Forms.BannerTextInfo();
            this.m_CheckBoxEmptyValues = new System.Windows.Forms.CheckBox();
            this.m_LabelName = new System.Windows.Forms.Label();
            this.m_ComboBoxType = new System.Windows.Forms.ComboBox();
            this.m_LabelType = new System.Windows.Forms.Label();
            this.m_TextBoxDescription = new System.Windows.Forms.TextBox();
            this.m_LabelDescription = new System.Windows.Forms.Label();
            this.m_VariableName = new System.Windows.Forms.TextBox();
            this.m_ComboBoxContext = new System.Windows.Forms.ComboBox();
            this.m_LabelContext = new System.Windows.Forms.Label();
            this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.m_BannerTextProvider = new Syncfusion.Windows.Forms.BannerTextProvider(this.components);
            this.m_WarningProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.m_ListControl = new Mivotor.Chromeleon.CustomVariableManager.ListControl();
            this.m_TextControl = new Mivotor.Chromeleon.CustomVariableManager.TextControl();
            this.m_NumericControl = new Mivotor.Chromeleon.CustomVariableManager.NumericControl();
            this.m_DateTimeControl = new Mivotor.Chromeleon.CustomVariableManager.DateTimeControl();
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_WarningProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // m_CheckBoxEmptyValues
            // 
            resources.ApplyResources(this.m_CheckBoxEmptyValues, "m_CheckBoxEmptyValues");
            this.m_CheckBoxEmptyValues.Checked = true;
            this.m_CheckBoxEmptyValues.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_CheckBoxEmptyValues.Name = "m_CheckBoxEmptyValues";
            this.m_CheckBoxEmptyValues.UseVisualStyleBackColor = true;
            this.m_CheckBoxEmptyValues.CheckedChanged += new System.EventHandler(this.OnEmptyValues);
            // 
            // m_LabelName
            // 
            resources.ApplyResources(this.m_LabelName, "m_LabelName");
            this.m_LabelName.Name = "m_LabelName";
            // 
            // m_ComboBoxType
            // 
            this.m_ComboBoxType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_ComboBoxType.FormattingEnabled = true;
            resources.ApplyResources(this.m_ComboBoxType, "m_ComboBoxType");
            this.m_ComboBoxType.Name = "m_ComboBoxType";
            this.m_ComboBoxType.SelectedIndexChanged += new System.EventHandler(this.OnCustomVariableTypeChanged);
            // 
            // m_LabelType
            // 
            resources.ApplyResources(this.m_LabelType, "m_LabelType");
            this.m_LabelType.Name = "m_LabelType";
            // 
            // bannerTextInfo1
            // 
            resources.ApplyResources(bannerTextInfo1, "bannerTextInfo1");
            bannerTextInfo1.Visible = true;
            this.m_BannerTextProvider.SetBannerText(this.m_TextBoxDescription, bannerTextInfo1);
            // 
            // m_TextBoxDescription
            // 
            resources.ApplyResources(this.m_TextBoxDescription, "m_TextBoxDescription");
            this.m_TextBoxDescription.Name = "m_TextBoxDescription";
            this.m_TextBoxDescription.TextChanged += new System.EventHandler(this.OnControlTextChanged);
            this.m_TextBoxDescription.Enter += new System.EventHandler(this.OnControlEnter);
            this.m_TextBoxDescription.Validated += new System.EventHandler(this.OnDescriptionValidated);
            // 
            // m_LabelDescription
            // 
            resources.ApplyResources(this.m_LabelDescription, "m_LabelDescription");
            this.m_LabelDescription.Name = "m_LabelDescription";
            // 
            // m_VariableName
            // 
            resources.ApplyResources(this.m_VariableName, "m_VariableName");
            this.m_VariableName.Name = "m_VariableName";
            this.m_VariableName.TextChanged += new System.EventHandler(this.OnControlTextChanged);
            this.m_VariableName.Enter += new System.EventHandler(this.OnControlEnter);
            this.m_VariableName.Validated += new System.EventHandler(this.OnVariableNameValidated);
            // 
            // m_ComboBoxContext
            // 
            this.m_ComboBoxContext.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.m_ComboBoxContext, "m_ComboBoxContext");
            this.m_ComboBoxContext.FormattingEnabled = true;
            this.m_ComboBoxContext.Name = "m_ComboBoxContext";
            this.m_ComboBoxContext.SelectedIndexChanged += new System.EventHandler(this.OnCustomVariableContextChanged);
            // 
            // m_LabelContext
            // 
            resources.ApplyResources(this.m_LabelContext, "m_LabelContext");
            this.m_LabelContext.Name = "m_LabelContext";
            // 
            // m_ErrorProvider
            // 
            this.m_ErrorProvider.ContainerControl = this;
            // 
            // m_WarningProvider
            // 
            this.m_WarningProvider.ContainerControl = this;
            resources.ApplyResources(this.m_WarningProvider, "m_WarningProvider");
            // 
            // m_ListControl
            // 
            this.m_ListControl.AllowEditing = true;
            resources.ApplyResources(this.m_ListControl, "m_ListControl");
            this.m_ListControl.Name = "m_ListControl";
            this.m_ListControl.UsedValues = null;
            // 
            // m_TextControl
            // 
            this.m_TextControl.AllowEditing = true;
            resources.ApplyResources(this.m_TextControl, "m_TextControl");
            this.m_TextControl.Name = "m_TextControl";
            // 
            // m_NumericControl
            // 
            this.m_NumericControl.AllowEditing = true;
            resources.ApplyResources(this.m_NumericControl, "m_NumericControl");
            this.m_NumericControl.Name = "m_NumericControl";
            // 
            // m_DateTimeControl
            // 
            this.m_DateTimeControl.AllowEditing = true;
            resources.ApplyResources(this.m_DateTimeControl, "m_DateTimeControl");
            this.m_DateTimeControl.Name = "m_DateTimeControl";
            // 
            // CustomVariableControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.m_ListControl);
            this.Controls.Add(this.m_CheckBoxEmptyValues);
            this.Controls.Add(this.m_LabelContext);
            this.Controls.Add(this.m_ComboBoxContext);
            this.Controls.Add(this.m_LabelName);
            this.Controls.Add(this.m_ComboBoxType);
            this.Controls.Add(this.m_LabelType);
            this.Controls.Add(this.m_TextBoxDescription);
            this.Controls.Add(this.m_LabelDescription);
            this.Controls.Add(this.m_VariableName);
            this.Controls.Add(this.m_TextControl);
            this.Controls.Add(this.m_NumericControl);
            this.Controls.Add(this.m_DateTimeControl);
            this.Name = "CustomVariableControl";
            resources.ApplyResources(this, "$this");
            this.Load += new System.EventHandler(this.OnLoad);
            this.Enter += new System.EventHandler(this.OnControlEnter);
            this.Validating += new System.ComponentModel.CancelEventHandler(this.OnValidating);
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_WarningProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label m_LabelName;
        private System.Windows.Forms.CheckBox m_CheckBoxEmptyValues;
        private System.Windows.Forms.ComboBox m_ComboBoxType;
        private System.Windows.Forms.Label m_LabelType;
        private System.Windows.Forms.TextBox m_TextBoxDescription;
        private System.Windows.Forms.Label m_LabelDescription;
        private System.Windows.Forms.TextBox m_VariableName;
        private NumericControl m_NumericControl;
        private DateTimeControl m_DateTimeControl;
        private ListControl m_ListControl;
        private TextControl m_TextControl;
        private System.Windows.Forms.ComboBox m_ComboBoxContext;
        private System.Windows.Forms.Label m_LabelContext;
        private System.Windows.Forms.ErrorProvider m_ErrorProvider;
        private Syncfusion.Windows.Forms.BannerTextProvider m_BannerTextProvider;
        private System.Windows.Forms.ErrorProvider m_WarningProvider;       
    }
}
