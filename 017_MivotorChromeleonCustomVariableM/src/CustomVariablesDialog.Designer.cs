namespace Mivotor.Chromeleon.CustomVariableManager
{
    using Mivotor.Chromeleon.Help;

    /// <summary>
    /// Definition of the display
    /// </summary>
    public partial class CustomVariablesDialog : System.Windows.Forms.Form
    {
        /// <summary>
        /// Contains the Designer's components
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Custom Variable Manager
        /// </summary>
        private CustomVariableManagerControl m_CustomVariableManagerControl;

        /// <summary>
        /// Button Add
        /// </summary>
        private System.Windows.Forms.Button m_ButtonAdd;

        /// <summary>
        /// Button Delete
        /// </summary>
        private System.Windows.Forms.Button m_ButtonDelete;

        /// <summary>
        /// Button Cancel
        /// </summary>
        private System.Windows.Forms.Button m_ButtonCancel;

        /// <summary>
        /// Button Ok
        /// </summary>
        private System.Windows.Forms.Button m_ButtonOk;

        /// <summary>
        /// Contextual help
        /// </summary>
        private SimpleHelpManagerProvider m_SimpleHelpManagerProvider;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // unregister from event
                CustomVariableManagerHelper.StateChanged -= new System.EventHandler<Mivotor.Common.Utilities.DataEventArgs<bool>>(this.OnStateChanged);

                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomVariablesDialog));
            this.m_ButtonAdd = new System.Windows.Forms.Button();
            this.m_ButtonDelete = new System.Windows.Forms.Button();
            this.m_ButtonCancel = new System.Windows.Forms.Button();
            this.m_ButtonOk = new System.Windows.Forms.Button();
            this.m_SimpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(this.components);
            this.m_CustomVariableManagerControl = new CustomVariableManagerControl();
            this.SuspendLayout();
            // 
            // m_ButtonAdd
            // 
            resources.ApplyResources(this.m_ButtonAdd, "m_ButtonAdd");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonAdd, HelpTopicId.None);
            this.m_ButtonAdd.Name = "m_ButtonAdd";
            this.m_ButtonAdd.UseVisualStyleBackColor = true;
            this.m_ButtonAdd.Click += new System.EventHandler(this.OnAdd);
            // 
            // m_ButtonDelete
            // 
            resources.ApplyResources(this.m_ButtonDelete, "m_ButtonDelete");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonDelete, HelpTopicId.None);
            this.m_ButtonDelete.Name = "m_ButtonDelete";
            this.m_ButtonDelete.UseVisualStyleBackColor = true;
            this.m_ButtonDelete.Click += new System.EventHandler(this.OnDelete);
            // 
            // m_ButtonCancel
            // 
            resources.ApplyResources(this.m_ButtonCancel, "m_ButtonCancel");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonCancel, HelpTopicId.None);
            this.m_ButtonCancel.CausesValidation = false;
            this.m_ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_ButtonCancel.Name = "m_ButtonCancel";
            this.m_ButtonCancel.UseVisualStyleBackColor = true;
            // 
            // m_ButtonOk
            // 
            resources.ApplyResources(this.m_ButtonOk, "m_ButtonOk");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonOk, HelpTopicId.None);
            this.m_ButtonOk.Name = "m_ButtonOk";
            this.m_ButtonOk.UseVisualStyleBackColor = true;
            this.m_ButtonOk.Click += new System.EventHandler(this.OnOk);
            // 
            // m_CustomVariableManagerControl
            // 
            resources.ApplyResources(this.m_CustomVariableManagerControl, "m_CustomVariableManagerControl");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_CustomVariableManagerControl, HelpTopicId.None);
            this.m_CustomVariableManagerControl.AutoValidate = System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
            this.m_CustomVariableManagerControl.CustomFieldCollection = null;
            this.m_CustomVariableManagerControl.Name = "m_CustomVariableManagerControl";
            // 
            // CustomVariablesDialog
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this, HelpTopicId.CustomVariablesDialog);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_ButtonCancel;
            this.Controls.Add(this.m_ButtonOk);
            this.Controls.Add(this.m_ButtonCancel);
            this.Controls.Add(this.m_ButtonDelete);
            this.Controls.Add(this.m_ButtonAdd);
            this.Controls.Add(this.m_CustomVariableManagerControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomVariablesDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnFormClosing);
            this.Load += new System.EventHandler(this.OnLoad);
            this.ResumeLayout(false);
        }
    }
}
