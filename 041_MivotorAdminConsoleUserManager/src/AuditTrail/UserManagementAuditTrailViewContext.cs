/*
 * Filters the user-management audit trail so that slots in the "Logon" category can be hidden.
 * InitializeAuditTrailControl adds a checkable button to the control's main tool strip and keeps a
 * reference to the control. The Slots getter reads the button's state, and toggling the button
 * asks the kept control to refresh. Until a control has been initialized there is no button, so
 * every slot is returned.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager.Properties;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.UserManager.UserInterface;
using Mivotor.Chromeleon.UserManager.UserInterface.AdminAuditTrailView;

namespace Mivotor.AdminConsole.UserManager.AuditTrail
{
  internal class UserManagementAuditTrailViewContext : AuditTrailViewContext
  {
    public UserManagementAuditTrailViewContext()
      : base(ViewerContextType.UserManagement)
    {
    }

    private ToolStripButton m_buttonShowLogonEvents;
    private AuditTrailControl m_AuditTrailControl;

    /// <summary>
    /// True while no button exists, so filtering starts only after InitializeAuditTrailControl has
    /// run.
    /// </summary>
    private bool ShowLogonEvents
    {
      get
      {
        if (m_buttonShowLogonEvents == null)
          return true;

        return m_buttonShowLogonEvents.Checked;
      }
    }

    public override System.Collections.Generic.IEnumerable<AdminAuditTrailSlot> Slots
    {
      get
      {
        if (ShowLogonEvents) {
          return base.Slots;
        }

        // Exact, case-sensitive match on the category text; slots in other categories keep their
        // original order.
        return base.Slots.Cast<AdminAuditTrailSlot>().Where(slot => slot.Category != "Logon");
      }

      set
      {
        base.Slots = value;
      }
    }

    public override void InitializeAuditTrailControl(AuditTrailControl control)
    {
      base.InitializeAuditTrailControl(control);
      m_AuditTrailControl = control;
      ToolStrip toolStrip = control.MainToolStrip;

      toolStrip.Items.Add(new ToolStripSeparator());

      m_buttonShowLogonEvents = new ToolStripButton();
      m_buttonShowLogonEvents.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
      m_buttonShowLogonEvents.Text = Resources.TOOLBAR_BUTTON_SHOW_LOGON_EVENTS;
      m_buttonShowLogonEvents.Image = UserManagementImages.LogonImage_16x16;
      m_buttonShowLogonEvents.CheckOnClick = true;
      // Starts unchecked, so once the button exists, logon events are hidden by default.
      m_buttonShowLogonEvents.Checked = false;
      toolStrip.Items.Add(m_buttonShowLogonEvents);

      m_buttonShowLogonEvents.CheckedChanged += this.ButtonShowLogonEvents_CheckedChanged;
    }

    /// <summary>
    /// Ignored if the event is raised before a control has been stored.
    /// </summary>
    private void ButtonShowLogonEvents_CheckedChanged(object sender, EventArgs e)
    {
      if (m_AuditTrailControl == null)
        return;

      m_AuditTrailControl.RefreshAuditTrail();
    }
  }
}
