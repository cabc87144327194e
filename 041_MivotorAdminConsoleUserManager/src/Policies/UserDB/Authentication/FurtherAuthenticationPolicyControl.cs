/*
 * Edits two user database policies, whether locking and unlocking injections require
 * authentication, through two check boxes. The constructor reads once whether injection locking is
 * supported; if not, both boxes are disabled and a warning icon and label are shown.
 * LoadSettingsToControls copies the current values into the boxes, StoreInputTo writes them back
 * through a UserDatabasePolicies wrapper, and every box change raises the settings changed event.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.AdminConsole.UserManager.Policies.UserDB.Authentication;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.AdminConsole.UserManager.Policies.UserDB.Authentication
{
  internal class FurtherAuthenticationPolicyControl : SinglePolicyEditControl
  {
    /// <summary>
    /// Read once in the constructor and combined with ReadOnly to decide whether the check boxes
    /// can be edited.
    /// </summary>
    private bool m_Available;

    private IContainer components;
    private PictureBox pictureBoxNotSupported;
    private Label labelNotSupported;
    private Label label1;
    private CheckBox checkBoxUnlockInjections;
    private CheckBox checkBoxLockInjections;

    /// <summary>Constructor</summary>
    public FurtherAuthenticationPolicyControl()
    {
      InitializeComponent();
      m_Available = Editor.IsInjectionLockingSupported;

      this.checkBoxLockInjections.Enabled = m_Available;
      this.checkBoxUnlockInjections.Enabled = m_Available;

      this.labelNotSupported.Visible = !m_Available;
      this.pictureBoxNotSupported.Visible = !m_Available;
    }

    protected override void LoadSettingsToControls()
    {
      // Load injection locking data
      UserDatabasePolicies currentPolicies = new UserDatabasePolicies(this.CurrentPoliciesSet);

      // Setting Checked fires the CheckedChanged handlers when the value differs, so loading can
      // raise the settings changed event.
      this.checkBoxLockInjections.Checked = currentPolicies.EnforceAuthenticationForLockInjections;
      this.checkBoxUnlockInjections.Checked = currentPolicies.EnforceAuthenticationForUnlockInjections;
      base.LoadSettingsToControls();

      EnableDisableControls();
    }

    private void EnableDisableControls()
    {
      bool readOnly = this.ReadOnly;

      // Editable only when both hold: supported but read-only gives a disabled box.
      this.checkBoxLockInjections.Enabled = !readOnly && m_Available;
      this.checkBoxUnlockInjections.Enabled = !readOnly && m_Available;
    }

    /// <summary>Called to save the control's Data to the Main-Data-Object</summary>
    /// <param name="context">The context for this edit operation</param>
    public override bool StoreInputTo(IEditPoliciesContext context)
    {
      if (context == null)
      {
        throw new ArgumentNullException("context");
      }

      PoliciesSet currentPolicies = context.CurrentPoliciesSet;

      UserDatabasePolicies userDatabasePolicies = new UserDatabasePolicies(currentPolicies);
      userDatabasePolicies.EnforceAuthenticationForLockInjections = this.checkBoxLockInjections.Checked;
      userDatabasePolicies.EnforceAuthenticationForUnlockInjections = this.checkBoxUnlockInjections.Checked;

      return base.StoreInputTo(context);
    }

    protected override void OnReadOnlyChanged(EventArgs e)
    {
      base.OnReadOnlyChanged(e);
      // The enabled state is recomputed after the base handling, so the boxes follow each
      // read-only change.
      EnableDisableControls();
    }

    private void checkBoxLockInjections_CheckedChanged(object sender, EventArgs e)
    {
      RaisePolicySettingsChangedEvent();
    }

    private void checkBoxUnlockInjections_CheckedChanged(object sender, EventArgs e)
    {
      RaisePolicySettingsChangedEvent();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the child controls, applies their layout and text from resources, and wires the
    /// CheckedChanged handlers.
    /// </summary>
    private void InitializeComponent()
    {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(FurtherAuthenticationPolicyControl));
      this.pictureBoxNotSupported = new PictureBox();
      this.labelNotSupported = new Label();
      this.label1 = new Label();
      this.checkBoxUnlockInjections = new CheckBox();
      this.checkBoxLockInjections = new CheckBox();
      ((ISupportInitialize)this.pictureBoxNotSupported).BeginInit();
      this.SuspendLayout();
      //
      // pictureBoxNotSupported
      //
      this.pictureBoxNotSupported.Image = Mivotor.AdminConsole.UserManager.Properties.Resources.Warning_16x16;
      resources.ApplyResources(this.pictureBoxNotSupported, "pictureBoxNotSupported");
      this.pictureBoxNotSupported.InitialImage = Mivotor.AdminConsole.UserManager.Properties.Resources.Warning_16x16;
      this.pictureBoxNotSupported.Name = "pictureBoxNotSupported";
      this.pictureBoxNotSupported.TabStop = false;
      //
      // labelNotSupported
      //
      resources.ApplyResources(this.labelNotSupported, "labelNotSupported");
      this.labelNotSupported.Name = "labelNotSupported";
      //
      // label1
      //
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      //
      // checkBoxUnlockInjections
      //
      resources.ApplyResources(this.checkBoxUnlockInjections, "checkBoxUnlockInjections");
      this.checkBoxUnlockInjections.Name = "checkBoxUnlockInjections";
      this.checkBoxUnlockInjections.UseVisualStyleBackColor = true;
      this.checkBoxUnlockInjections.CheckedChanged += new EventHandler(this.checkBoxUnlockInjections_CheckedChanged);
      //
      // checkBoxLockInjections
      //
      resources.ApplyResources(this.checkBoxLockInjections, "checkBoxLockInjections");
      this.checkBoxLockInjections.Name = "checkBoxLockInjections";
      this.checkBoxLockInjections.UseVisualStyleBackColor = true;
      this.checkBoxLockInjections.CheckedChanged += new EventHandler(this.checkBoxLockInjections_CheckedChanged);
      //
      // FurtherAuthenticationPolicyControl
      //
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Controls.Add(this.pictureBoxNotSupported);
      this.Controls.Add(this.labelNotSupported);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.checkBoxUnlockInjections);
      this.Controls.Add(this.checkBoxLockInjections);
      this.Name = "FurtherAuthenticationPolicyControl";
      ((ISupportInitialize)this.pictureBoxNotSupported).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
