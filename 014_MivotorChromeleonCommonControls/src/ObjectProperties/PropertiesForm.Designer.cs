namespace Mivotor.Chromeleon.CommonControls.ObjectProperties
{
    partial class PropertiesForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertiesForm));
            this.m_ButtonOK = new System.Windows.Forms.Button();
            this.m_ButtonCancel = new System.Windows.Forms.Button();
            this.m_TabControlAdv = new Syncfusion.Windows.Forms.Tools.TabControlAdv();
            this.m_SimpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_TabControlAdv)).BeginInit();
            this.SuspendLayout();
            // 
            // m_ButtonOK
            // 
            resources.ApplyResources(this.m_ButtonOK, "m_ButtonOK");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonOK, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_ButtonOK.Name = "m_ButtonOK";
            this.m_ButtonOK.UseVisualStyleBackColor = true;
            this.m_ButtonOK.Click += new System.EventHandler(this.OnOK);
            // 
            // m_ButtonCancel
            // 
            resources.ApplyResources(this.m_ButtonCancel, "m_ButtonCancel");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonCancel, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_ButtonCancel.Name = "m_ButtonCancel";
            this.m_ButtonCancel.UseVisualStyleBackColor = true;
            this.m_ButtonCancel.Click += new System.EventHandler(this.OnCancel);
            // 
            // m_TabControlAdv
            // 
            resources.ApplyResources(this.m_TabControlAdv, "m_TabControlAdv");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_TabControlAdv, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_TabControlAdv.Name = "m_TabControlAdv";
            this.m_TabControlAdv.ThemesEnabled = true;
            this.m_TabControlAdv.SelectedIndexChanged += new System.EventHandler(this.OnTabControlSelectedIndexChanged);
            // 
            // PropertiesForm
            // 
            this.AcceptButton = this.m_ButtonOK;
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.CancelButton = this.m_ButtonCancel;
            this.Controls.Add(this.m_TabControlAdv);
            this.Controls.Add(this.m_ButtonCancel);
            this.Controls.Add(this.m_ButtonOK);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PropertiesForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnFormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.m_TabControlAdv)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button m_ButtonOK;
        private System.Windows.Forms.Button m_ButtonCancel;
        private Syncfusion.Windows.Forms.Tools.TabControlAdv m_TabControlAdv;
        private Mivotor.Chromeleon.Help.SimpleHelpManagerProvider m_SimpleHelpManagerProvider;
    }
}
