/*
 * Builds a read-only text block describing the running user manager version and every user
 * management server in a chain, and shows it in a borderless text box. On data initialization,
 * UpdateVersionInfo formats a header from the logon data, then follows each server info to its
 * inner one, adding one paragraph per server with its type mapped to a localized name where known.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.AdminConsole.UserManager.Properties;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Help;

namespace Mivotor.AdminConsole.UserManager.UserDBPolicies
{
    /// <summary>
    /// Control to show the version info.
    /// </summary>
    internal class VersionInfoControl : EditControlBase
    {
        private IContainer components;
        private TextBox textBoxVersionInfo;

        #region Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="VersionInfoControl"/> class.
        /// </summary>
        public VersionInfoControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Provide the HelpTopic that should be shown when the user wants help for this control.
        /// </summary>
        public override HelpTopicId HelpTopic => HelpTopicId.ServerMaintenance;

        /// <summary>
        /// Called when the control has to initialize its data.
        /// </summary>
        public override void OnInitializeData()
        {
            base.OnInitializeData();
            UpdateVersionInfo();
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Only the two known type codes get localized names; any other value, null included, is
        /// returned unchanged, so unknown types still show as their raw code.
        /// </summary>
        internal static string GetModuleTypeName(string type)
        {
            switch (type)
            {
                case "Proxy":
                    return Resources.SERVER_TYPE_PROXY;
                case "XML":
                    return Resources.SERVER_TYPE_XML;
                default:
                    return type;
            }
        }

        private void UpdateVersionInfo()
        {
            StringBuilder version = new StringBuilder();

            version.Append(string.Format(CultureInfo.CurrentCulture, Resources.VERSION_INFO_USER_MANAGER_1, LogonData.ApplicationVersion));
            // Follows InnerServerInfo until it is null, so a chain of two servers yields two
            // paragraphs; if UserServerInfo is null only the header is shown.
            for (UserServerInfo serverInfo = CmUserAccess.UserServerInfo; serverInfo != null; serverInfo = serverInfo.InnerServerInfo)
            {
                // Blank line between each server paragraph and the text before it.
                version.Append("\r\n\r\n");
                version.Append(string.Format(CultureInfo.CurrentCulture, Resources.VERSION_INFO_USER_MANAGEMENT_SERVER_4, GetModuleTypeName(serverInfo.ConfigurationType), serverInfo.ModuleVersion, serverInfo.ComputerName, serverInfo.OperatingSystem));
            }

            // Replaces earlier text, so repeated initialization does not pile up entries.
            textBoxVersionInfo.Text = version.ToString();
        }

        /// <summary>Clean up any resources being used.</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(VersionInfoControl));
            textBoxVersionInfo = new TextBox();
            SuspendLayout();
            // 
            // textBoxVersionInfo
            // 
            resources.ApplyResources(textBoxVersionInfo, "textBoxVersionInfo");
            textBoxVersionInfo.BackColor = System.Drawing.SystemColors.Control;
            textBoxVersionInfo.BorderStyle = BorderStyle.None;
            textBoxVersionInfo.Name = "textBoxVersionInfo";
            textBoxVersionInfo.ReadOnly = true;
            // 
            // Version
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(textBoxVersionInfo);
            Name = "Version";
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
