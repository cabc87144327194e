namespace Mivotor.Chromeleon.CommonControls.ObjectProperties
{
    partial class NotificationProperties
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NotificationProperties));
            this.gradientPanel1 = new Syncfusion.Windows.Forms.Tools.GradientPanel();
            this.separatorLineModifications = new Mivotor.Common.Controls.SeparatorLine();
            this.panel2 = new System.Windows.Forms.Panel();
            this.m_IncludeCreatorUser = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.m_EnableNotifications = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.label3 = new System.Windows.Forms.Label();
            this.m_RecipientCancelled = new Mivotor.Chromeleon.CommonControls.Notifications.EmailUserNameControl();
            this.label2 = new System.Windows.Forms.Label();
            this.m_RecipientAborted = new Mivotor.Chromeleon.CommonControls.Notifications.EmailUserNameControl();
            this.label1 = new System.Windows.Forms.Label();
            this.m_RecipientFinished = new Mivotor.Chromeleon.CommonControls.Notifications.EmailUserNameControl();
            this.m_IncludeCancelUser = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.m_NotifyFinished = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.m_NotifyAborted = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.m_NotifyCancelled = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.m_IncludeQueueUser = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            ((System.ComponentModel.ISupportInitialize)(this.gradientPanel1)).BeginInit();
            this.gradientPanel1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_IncludeCreatorUser)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_EnableNotifications)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_IncludeCancelUser)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_NotifyFinished)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_NotifyAborted)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_NotifyCancelled)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_IncludeQueueUser)).BeginInit();
            this.SuspendLayout();
            // 
            // gradientPanel1
            // 
            this.gradientPanel1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.gradientPanel1.Controls.Add(this.separatorLineModifications);
            this.gradientPanel1.Controls.Add(this.panel2);
            resources.ApplyResources(this.gradientPanel1, "gradientPanel1");
            this.gradientPanel1.Name = "gradientPanel1";
            // 
            // separatorLineModifications
            // 
            resources.ApplyResources(this.separatorLineModifications, "separatorLineModifications");
            this.separatorLineModifications.BackColor = System.Drawing.Color.Transparent;
            this.separatorLineModifications.Image = null;
            this.separatorLineModifications.LineColor = System.Drawing.Color.DarkGray;
            this.separatorLineModifications.Name = "separatorLineModifications";
            this.separatorLineModifications.TabStop = false;
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Controls.Add(this.m_IncludeCreatorUser);
            this.panel2.Controls.Add(this.m_EnableNotifications);
            this.panel2.Controls.Add(this.label3);
            this.panel2.Controls.Add(this.m_RecipientCancelled);
            this.panel2.Controls.Add(this.label2);
            this.panel2.Controls.Add(this.m_RecipientAborted);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Controls.Add(this.m_RecipientFinished);
            this.panel2.Controls.Add(this.m_IncludeCancelUser);
            this.panel2.Controls.Add(this.m_NotifyFinished);
            this.panel2.Controls.Add(this.m_NotifyAborted);
            this.panel2.Controls.Add(this.m_NotifyCancelled);
            this.panel2.Controls.Add(this.m_IncludeQueueUser);
            this.panel2.Name = "panel2";
            // 
            // m_IncludeCreatorUser
            // 
            resources.ApplyResources(this.m_IncludeCreatorUser, "m_IncludeCreatorUser");
            this.m_IncludeCreatorUser.AutoHeight = true;
            this.m_IncludeCreatorUser.MetroColor = System.Drawing.Color.Empty;
            this.m_IncludeCreatorUser.Name = "m_IncludeCreatorUser";
            this.m_IncludeCreatorUser.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Metro;
            this.m_IncludeCreatorUser.ThemesEnabled = false;
            this.m_IncludeCreatorUser.WrapText = false;
            this.m_IncludeCreatorUser.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnCheckBoxControlsChanged);
            // 
            // m_EnableNotifications
            // 
            this.m_EnableNotifications.AutoHeight = true;
            resources.ApplyResources(this.m_EnableNotifications, "m_EnableNotifications");
            this.m_EnableNotifications.MetroColor = System.Drawing.Color.Empty;
            this.m_EnableNotifications.Name = "m_EnableNotifications";
            this.m_EnableNotifications.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Metro;
            this.m_EnableNotifications.ThemesEnabled = false;
            this.m_EnableNotifications.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnCheckBoxControlsChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // m_RecipientCancelled
            // 
            this.m_RecipientCancelled.AllowEmptyValue = true;
            resources.ApplyResources(this.m_RecipientCancelled, "m_RecipientCancelled");
            this.m_RecipientCancelled.BackColor = System.Drawing.Color.Transparent;
            this.m_RecipientCancelled.Name = "m_RecipientCancelled";
            this.m_RecipientCancelled.OnlyAllowEmailAddresses = false;
            this.m_RecipientCancelled.ShowUserBrowseButton = true;
            this.m_RecipientCancelled.EmailAddressChanged += new System.EventHandler(this.m_RecipientCancelled_EmailChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // m_RecipientAborted
            // 
            this.m_RecipientAborted.AllowEmptyValue = true;
            resources.ApplyResources(this.m_RecipientAborted, "m_RecipientAborted");
            this.m_RecipientAborted.BackColor = System.Drawing.Color.Transparent;
            this.m_RecipientAborted.Name = "m_RecipientAborted";
            this.m_RecipientAborted.OnlyAllowEmailAddresses = false;
            this.m_RecipientAborted.ShowUserBrowseButton = true;
            this.m_RecipientAborted.EmailAddressChanged += new System.EventHandler(this.m_RecipientAborted_EmailChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // m_RecipientFinished
            // 
            this.m_RecipientFinished.AllowEmptyValue = true;
            resources.ApplyResources(this.m_RecipientFinished, "m_RecipientFinished");
            this.m_RecipientFinished.BackColor = System.Drawing.Color.Transparent;
            this.m_RecipientFinished.Name = "m_RecipientFinished";
            this.m_RecipientFinished.OnlyAllowEmailAddresses = false;
            this.m_RecipientFinished.ShowUserBrowseButton = true;
            this.m_RecipientFinished.EmailAddressChanged += new System.EventHandler(this.m_RecipientFinished_EmailChanged);
            // 
            // m_IncludeCancelUser
            // 
            resources.ApplyResources(this.m_IncludeCancelUser, "m_IncludeCancelUser");
            this.m_IncludeCancelUser.AutoHeight = true;
            this.m_IncludeCancelUser.MetroColor = System.Drawing.Color.Empty;
            this.m_IncludeCancelUser.Name = "m_IncludeCancelUser";
            this.m_IncludeCancelUser.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Metro;
            this.m_IncludeCancelUser.ThemesEnabled = false;
            this.m_IncludeCancelUser.WrapText = false;
            this.m_IncludeCancelUser.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnCheckBoxControlsChanged);
            // 
            // m_NotifyFinished
            // 
            this.m_NotifyFinished.AutoHeight = true;
            resources.ApplyResources(this.m_NotifyFinished, "m_NotifyFinished");
            this.m_NotifyFinished.MetroColor = System.Drawing.Color.Empty;
            this.m_NotifyFinished.Name = "m_NotifyFinished";
            this.m_NotifyFinished.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Metro;
            this.m_NotifyFinished.ThemesEnabled = false;
            this.m_NotifyFinished.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnCheckBoxControlsChanged);
            // 
            // m_NotifyAborted
            // 
            this.m_NotifyAborted.AutoHeight = true;
            resources.ApplyResources(this.m_NotifyAborted, "m_NotifyAborted");
            this.m_NotifyAborted.MetroColor = System.Drawing.Color.Empty;
            this.m_NotifyAborted.Name = "m_NotifyAborted";
            this.m_NotifyAborted.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Metro;
            this.m_NotifyAborted.ThemesEnabled = false;
            this.m_NotifyAborted.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnCheckBoxControlsChanged);
            // 
            // m_NotifyCancelled
            // 
            this.m_NotifyCancelled.AutoHeight = true;
            resources.ApplyResources(this.m_NotifyCancelled, "m_NotifyCancelled");
            this.m_NotifyCancelled.MetroColor = System.Drawing.Color.Empty;
            this.m_NotifyCancelled.Name = "m_NotifyCancelled";
            this.m_NotifyCancelled.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Metro;
            this.m_NotifyCancelled.ThemesEnabled = false;
            this.m_NotifyCancelled.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnCheckBoxControlsChanged);
            // 
            // m_IncludeQueueUser
            // 
            resources.ApplyResources(this.m_IncludeQueueUser, "m_IncludeQueueUser");
            this.m_IncludeQueueUser.AutoHeight = true;
            this.m_IncludeQueueUser.MetroColor = System.Drawing.Color.Empty;
            this.m_IncludeQueueUser.Name = "m_IncludeQueueUser";
            this.m_IncludeQueueUser.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Metro;
            this.m_IncludeQueueUser.ThemesEnabled = false;
            this.m_IncludeQueueUser.WrapText = false;
            this.m_IncludeQueueUser.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnCheckBoxControlsChanged);
            // 
            // NotificationProperties
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.gradientPanel1);
            this.Name = "NotificationProperties";
            ((System.ComponentModel.ISupportInitialize)(this.gradientPanel1)).EndInit();
            this.gradientPanel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_IncludeCreatorUser)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_EnableNotifications)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_IncludeCancelUser)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_NotifyFinished)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_NotifyAborted)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_NotifyCancelled)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_IncludeQueueUser)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Syncfusion.Windows.Forms.Tools.GradientPanel gradientPanel1;
        private System.Windows.Forms.Panel panel2;
        private Mivotor.Common.Controls.SeparatorLine separatorLineModifications;
        private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_IncludeCancelUser;
        private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_IncludeQueueUser;
        private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_NotifyFinished;
        private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_NotifyAborted;
        private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_NotifyCancelled;
        private System.Windows.Forms.Label label1;
        private Mivotor.Chromeleon.CommonControls.Notifications.EmailUserNameControl m_RecipientFinished;
        private System.Windows.Forms.Label label3;
        private Mivotor.Chromeleon.CommonControls.Notifications.EmailUserNameControl m_RecipientCancelled;
        private System.Windows.Forms.Label label2;
        private Mivotor.Chromeleon.CommonControls.Notifications.EmailUserNameControl m_RecipientAborted;
        private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_EnableNotifications;
        private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_IncludeCreatorUser;
    }
}
