namespace Mivotor.Chromeleon.SequenceEditorControl.Dialogs
{
    partial class FillColumnFormattedDialog
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose( bool disposing )
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FillColumnFormattedDialog));
            this.m_ButtonCancel = new System.Windows.Forms.Button();
            this.m_ButtonOk = new System.Windows.Forms.Button();
            this.m_GroupBoxFillMode = new System.Windows.Forms.GroupBox();
            this.m_TextBoxTemplateFormat = new System.Windows.Forms.TextBox();
            this.m_ColumnFillTemplateFormatChooser = new ColumnFillTemplateChooserControl();
            this.m_CheckBoxSaveAsDefault = new System.Windows.Forms.CheckBox();
            this.m_RadioButtonUseTemplate = new System.Windows.Forms.RadioButton();
            this.m_RadioButtonCopy = new System.Windows.Forms.RadioButton();
            this.m_GroupBoxUserIndex = new System.Windows.Forms.GroupBox();
            this.m_NumericUpDownRepeat = new System.Windows.Forms.NumericUpDown();
            this.m_LabeRepeat = new System.Windows.Forms.Label();
            this.m_LabelStart = new System.Windows.Forms.Label();
            this.m_NumericUpDownStart = new System.Windows.Forms.NumericUpDown();
            this.m_NumericUpDownStep = new System.Windows.Forms.NumericUpDown();
            this.m_LabelStep = new System.Windows.Forms.Label();
            this.m_Tooltip = new System.Windows.Forms.ToolTip(this.components);
            this.m_SimpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(this.components);
            this.m_GroupBoxFillMode.SuspendLayout();
            this.m_GroupBoxUserIndex.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_NumericUpDownRepeat)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_NumericUpDownStart)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_NumericUpDownStep)).BeginInit();
            this.SuspendLayout();
            // 
            // m_ButtonCancel
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonCancel, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_ButtonCancel.CausesValidation = false;
            this.m_ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.m_ButtonCancel, "m_ButtonCancel");
            this.m_ButtonCancel.Name = "m_ButtonCancel";
            this.m_ButtonCancel.UseVisualStyleBackColor = true;
            // 
            // m_ButtonOk
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonOk, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_ButtonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.m_ButtonOk, "m_ButtonOk");
            this.m_ButtonOk.Name = "m_ButtonOk";
            this.m_ButtonOk.UseVisualStyleBackColor = true;
            this.m_ButtonOk.Click += new System.EventHandler(this.OnOk);
            // 
            // m_GroupBoxFillMode
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_GroupBoxFillMode, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_GroupBoxFillMode.Controls.Add(this.m_TextBoxTemplateFormat);
            this.m_GroupBoxFillMode.Controls.Add(this.m_ColumnFillTemplateFormatChooser);
            this.m_GroupBoxFillMode.Controls.Add(this.m_CheckBoxSaveAsDefault);
            this.m_GroupBoxFillMode.Controls.Add(this.m_RadioButtonUseTemplate);
            this.m_GroupBoxFillMode.Controls.Add(this.m_RadioButtonCopy);
            this.m_GroupBoxFillMode.Controls.Add(this.m_GroupBoxUserIndex);
            resources.ApplyResources(this.m_GroupBoxFillMode, "m_GroupBoxFillMode");
            this.m_GroupBoxFillMode.Name = "m_GroupBoxFillMode";
            this.m_GroupBoxFillMode.TabStop = false;
            // 
            // m_TextBoxTemplateFormat
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_TextBoxTemplateFormat, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.m_TextBoxTemplateFormat, "m_TextBoxTemplateFormat");
            this.m_TextBoxTemplateFormat.Name = "m_TextBoxTemplateFormat";
            this.m_Tooltip.SetToolTip(this.m_TextBoxTemplateFormat, resources.GetString("m_TextBoxTemplateFormat.ToolTip"));
            // 
            // m_ColumnFillTemplateFormatChooser
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ColumnFillTemplateFormatChooser, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.m_ColumnFillTemplateFormatChooser, "m_ColumnFillTemplateFormatChooser");
            this.m_ColumnFillTemplateFormatChooser.Name = "m_ColumnFillTemplateFormatChooser";
            // 
            // m_CheckBoxSaveAsDefault
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_CheckBoxSaveAsDefault, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.m_CheckBoxSaveAsDefault, "m_CheckBoxSaveAsDefault");
            this.m_CheckBoxSaveAsDefault.Name = "m_CheckBoxSaveAsDefault";
            this.m_CheckBoxSaveAsDefault.UseVisualStyleBackColor = true;
            // 
            // m_RadioButtonUseTemplate
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_RadioButtonUseTemplate, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.m_RadioButtonUseTemplate, "m_RadioButtonUseTemplate");
            this.m_RadioButtonUseTemplate.Name = "m_RadioButtonUseTemplate";
            this.m_RadioButtonUseTemplate.TabStop = true;
            this.m_RadioButtonUseTemplate.UseVisualStyleBackColor = true;
            this.m_RadioButtonUseTemplate.CheckedChanged += new System.EventHandler(this.OnUseTemplateCheckedChanged);
            // 
            // m_RadioButtonCopy
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_RadioButtonCopy, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.m_RadioButtonCopy, "m_RadioButtonCopy");
            this.m_RadioButtonCopy.Name = "m_RadioButtonCopy";
            this.m_RadioButtonCopy.TabStop = true;
            this.m_RadioButtonCopy.UseVisualStyleBackColor = true;
            // 
            // m_GroupBoxUserIndex
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_GroupBoxUserIndex, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_GroupBoxUserIndex.Controls.Add(this.m_NumericUpDownRepeat);
            this.m_GroupBoxUserIndex.Controls.Add(this.m_LabeRepeat);
            this.m_GroupBoxUserIndex.Controls.Add(this.m_LabelStart);
            this.m_GroupBoxUserIndex.Controls.Add(this.m_NumericUpDownStart);
            this.m_GroupBoxUserIndex.Controls.Add(this.m_NumericUpDownStep);
            this.m_GroupBoxUserIndex.Controls.Add(this.m_LabelStep);
            resources.ApplyResources(this.m_GroupBoxUserIndex, "m_GroupBoxUserIndex");
            this.m_GroupBoxUserIndex.Name = "m_GroupBoxUserIndex";
            this.m_GroupBoxUserIndex.TabStop = false;
            // 
            // m_NumericUpDownRepeat
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_NumericUpDownRepeat, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.m_NumericUpDownRepeat, "m_NumericUpDownRepeat");
            this.m_NumericUpDownRepeat.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            0});
            this.m_NumericUpDownRepeat.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_NumericUpDownRepeat.Name = "m_NumericUpDownRepeat";
            this.m_NumericUpDownRepeat.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_NumericUpDownRepeat.Enter += new System.EventHandler(this.OnNumericUpDownEnter);
            // 
            // m_LabeRepeat
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_LabeRepeat, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.m_LabeRepeat, "m_LabeRepeat");
            this.m_LabeRepeat.Name = "m_LabeRepeat";
            // 
            // m_LabelStart
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_LabelStart, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.m_LabelStart, "m_LabelStart");
            this.m_LabelStart.Name = "m_LabelStart";
            // 
            // m_NumericUpDownStart
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_NumericUpDownStart, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.m_NumericUpDownStart, "m_NumericUpDownStart");
            this.m_NumericUpDownStart.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            0});
            this.m_NumericUpDownStart.Minimum = new decimal(new int[] {
            9999,
            0,
            0,
            -2147483648});
            this.m_NumericUpDownStart.Name = "m_NumericUpDownStart";
            this.m_NumericUpDownStart.Enter += new System.EventHandler(this.OnNumericUpDownEnter);
            // 
            // m_NumericUpDownStep
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_NumericUpDownStep, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.m_NumericUpDownStep, "m_NumericUpDownStep");
            this.m_NumericUpDownStep.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            0});
            this.m_NumericUpDownStep.Minimum = new decimal(new int[] {
            9999,
            0,
            0,
            -2147483648});
            this.m_NumericUpDownStep.Name = "m_NumericUpDownStep";
            this.m_NumericUpDownStep.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_NumericUpDownStep.Enter += new System.EventHandler(this.OnNumericUpDownEnter);
            // 
            // m_LabelStep
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_LabelStep, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.m_LabelStep, "m_LabelStep");
            this.m_LabelStep.Name = "m_LabelStep";
            // 
            // FillColumnFormattedDialog
            // 
            this.AcceptButton = this.m_ButtonOk;
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this, Mivotor.Chromeleon.Help.HelpTopicId.FillColumnFormattedDialog);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_ButtonCancel;
            this.Controls.Add(this.m_GroupBoxFillMode);
            this.Controls.Add(this.m_ButtonCancel);
            this.Controls.Add(this.m_ButtonOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FillColumnFormattedDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.OnLoad);
            this.m_GroupBoxFillMode.ResumeLayout(false);
            this.m_GroupBoxFillMode.PerformLayout();
            this.m_GroupBoxUserIndex.ResumeLayout(false);
            this.m_GroupBoxUserIndex.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_NumericUpDownRepeat)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_NumericUpDownStart)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_NumericUpDownStep)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Button m_ButtonCancel;
        private System.Windows.Forms.Button m_ButtonOk;
        private System.Windows.Forms.GroupBox m_GroupBoxFillMode;
        private System.Windows.Forms.Label m_LabeRepeat;
        private System.Windows.Forms.NumericUpDown m_NumericUpDownStart;
        private System.Windows.Forms.Label m_LabelStep;
        private System.Windows.Forms.CheckBox m_CheckBoxSaveAsDefault;
        private System.Windows.Forms.NumericUpDown m_NumericUpDownRepeat;
        private System.Windows.Forms.NumericUpDown m_NumericUpDownStep;
        private System.Windows.Forms.Label m_LabelStart;
        private System.Windows.Forms.RadioButton m_RadioButtonUseTemplate;
        private System.Windows.Forms.RadioButton m_RadioButtonCopy;
        private System.Windows.Forms.TextBox m_TextBoxTemplateFormat;
        private ColumnFillTemplateChooserControl m_ColumnFillTemplateFormatChooser;
        private System.Windows.Forms.ToolTip m_Tooltip;
        private System.Windows.Forms.GroupBox m_GroupBoxUserIndex;
        private Mivotor.Chromeleon.Help.SimpleHelpManagerProvider m_SimpleHelpManagerProvider;
    }
}
