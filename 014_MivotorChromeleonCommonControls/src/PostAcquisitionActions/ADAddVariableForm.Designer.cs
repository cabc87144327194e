using System.Resources;

namespace Mivotor.Chromeleon.CommonControls.PostAcquisitionActions
{
    partial class ADAddVariableForm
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ADAddVariableForm));
            this.cbaVariableName = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.simpleHelpManagerProvider = new Chromeleon.Help.SimpleHelpManagerProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.cbaVariableName)).BeginInit();
            this.SuspendLayout();
            // 
            // cbaVariableName
            // 
            this.cbaVariableName.AllowNewText = false;
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.cbaVariableName, Chromeleon.Help.HelpTopicId.None);
            this.cbaVariableName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cbaVariableName, "cbaVariableName");
            this.cbaVariableName.Name = "cbaVariableName";
            this.cbaVariableName.Sorted = true;
            // 
            // buttonOK
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.buttonOK, Chromeleon.Help.HelpTopicId.None);
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.buttonCancel, Chromeleon.Help.HelpTopicId.None);
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // ADAddVariableForm
            // 
            this.AcceptButton = this.buttonOK;
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this, Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Blue;
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.cbaVariableName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ADAddVariableForm";
            this.ShowIcon = false;
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.OnHelpButtonClicked);
            this.Load += new System.EventHandler(this.ADAddVariableForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.cbaVariableName)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv cbaVariableName;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private Chromeleon.Help.SimpleHelpManagerProvider simpleHelpManagerProvider;
    }
}
