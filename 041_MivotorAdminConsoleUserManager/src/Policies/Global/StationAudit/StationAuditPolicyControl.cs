/*
 * A WinForms policy page with one check box that mirrors the global station audit logging flag.
 * Loading copies the flag from the current policy set into the box, storing writes the box state
 * into the edit context's set, and each toggle raises the settings-changed event.
 */
namespace Mivotor.AdminConsole.UserManager.Policies.Global.StationAudit
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    using Policies.Common;

    internal class StationAuditPolicyControl : SinglePolicyEditControl
    {
        private IContainer components;
        private CheckBox checkBoxEnableStationAuditLogging;

        public StationAuditPolicyControl()
        {
            this.InitializeComponent();
        }

        protected override void LoadSettingsToControls()
        {
            base.LoadSettingsToControls();
            // Wraps the policy set so the audit flag can be read as a property.
            var global = new Chromeleon.Common.UserManagement.Data.GlobalPolicies(this.CurrentPoliciesSet);

            this.checkBoxEnableStationAuditLogging.Checked = global.StationAuditEnableLogging;
        }

        public override bool StoreInputTo(IEditPoliciesContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            // Writes into the context's set rather than this control's CurrentPoliciesSet; a check
            // box has no invalid state, so true is returned.
            var set = context.CurrentPoliciesSet;
            var global = new Chromeleon.Common.UserManagement.Data.GlobalPolicies(set);
            global.StationAuditEnableLogging = this.checkBoxEnableStationAuditLogging.Checked;
            
            return true;
        }

        private void checkBoxEnableStationAuditLogging_CheckedChanged(object sender, EventArgs e)
        {
            // Also fires when LoadSettingsToControls changes Checked, not only on user clicks.
            this.RaisePolicySettingsChangedEvent();
        }

        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it stays null here.
            if (disposing && this.components != null)
                this.components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(StationAuditPolicyControl));
            this.checkBoxEnableStationAuditLogging = new CheckBox();
            this.SuspendLayout();
            // 
            // checkBoxEnableStationAuditLogging
            // 
            resources.ApplyResources(this.checkBoxEnableStationAuditLogging, "checkBoxEnableStationAuditLogging");
            this.checkBoxEnableStationAuditLogging.Name = "checkBoxEnableStationAuditLogging";
            this.checkBoxEnableStationAuditLogging.UseVisualStyleBackColor = true;
            this.checkBoxEnableStationAuditLogging.CheckedChanged += new EventHandler(this.checkBoxEnableStationAuditLogging_CheckedChanged);
            // 
            // StationAuditPolicyControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.checkBoxEnableStationAuditLogging);
            this.Name = "StationAuditPolicyControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
