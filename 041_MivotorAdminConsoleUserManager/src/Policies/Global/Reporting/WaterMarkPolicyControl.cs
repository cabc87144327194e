/*
 * Edits one global policy, whether printing uses a watermark, through a single check box.
 * LoadSettingsToControls copies PrintWithWaterMark from the current policy set into the box.
 * StoreInputTo writes the box state into the context's set through a GlobalPolicies wrapper.
 * Toggling the box raises the policy-settings-changed event.
 */
using System;
using System.Windows.Forms;

using Mivotor.AdminConsole.UserManager.Properties;

using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.AdminConsole.UserManager.Policies.Global.Reporting
{
  internal partial class WaterMarkPolicyControl : SinglePolicyEditControl
  {
    public WaterMarkPolicyControl()
    {
      InitializeComponent();
    }

    protected override void LoadSettingsToControls()
    {
      GlobalPolicies globalPolicies = new GlobalPolicies(this.CurrentPoliciesSet);

      checkBoxPrintWaterMark.Checked = globalPolicies.PrintWithWaterMark;

      base.LoadSettingsToControls();
    }

    /// <summary>
    /// Reads the input from the controls and stores the settings to the PoliciesSet
    /// </summary>
    public override bool StoreInputTo(IEditPoliciesContext context)
    {
      if (context == null) throw new ArgumentNullException("context");

      PoliciesSet pSet = context.CurrentPoliciesSet;
      GlobalPolicies globalPolicies = new GlobalPolicies(pSet);

      // Writes to the set from the context passed in, not to this control's CurrentPoliciesSet.
      globalPolicies.PrintWithWaterMark = checkBoxPrintWaterMark.Checked;

      return base.StoreInputTo(context);
    }

    /// <summary>
    /// CheckedChanged also fires when LoadSettingsToControls sets a value that differs from the
    /// box's current state, so loading can raise this event too.
    /// </summary>
    private void checkBoxPrintWaterMark_CheckedChanged(object sender, EventArgs e)
    {
      this.RaisePolicySettingsChangedEvent();
    }
  }
}
