/*
 * A tree node for the global policies of one org unit. Construction sets the icon and a display
 * name, which is the plain resource text for the common org unit and that text plus the unit's
 * name for any other unit. View checks the logged-on user's "ManageGlobalPolicies" privilege and
 * returns one of two controls, each created on first use and then cached: an editor started on the
 * stored org unit id, or a notice. Setting OrgUnitId restarts an editor that already exists.
 * OnActivate writes the default status bar text before running the base activation.
 */
using System;

using Mivotor.AdminConsole.UserManager.Common;

using Mivotor.AdminConsole.UserManager.Policies.Global;

namespace Mivotor.AdminConsole.UserManager
{
  internal class GlobalPoliciesNode : ViewObjectNode
  {

    public GlobalPoliciesNode(Guid orgUnitId)
    {
      Image = Mivotor.Chromeleon.UserManager.UserInterface.UserManagementImages.GlobalPoliciesImage_16x16;
      m_OrgUnitId = orgUnitId;
      // The common org unit gets the bare name and returns early, so Editor.FindOrgUnit is never
      // called for it.
      if (orgUnitId == Mivotor.Chromeleon.Common.UserManagement.Data.OrgUnit.CommonOrgUnit.Id) {
        Name = Properties.Resources.NODE_NAME_GLOBAL_POLICIES;
        return;
      }
      Mivotor.Chromeleon.Common.UserManagement.Data.OrgUnit orgUnit = Editor.FindOrgUnit(orgUnitId);
      // If the unit cannot be found, the name uses the Guid's text, giving "<policies name>
      // (<guid>)".
      String orgUnitName = orgUnit == null ? orgUnitId.ToString() : orgUnit.Name;

      Name = Properties.Resources.NODE_NAME_GLOBAL_POLICIES + " (" + orgUnitName + ")";
    }

    public GlobalPoliciesNode(Mivotor.Chromeleon.Common.UserManagement.Data.OrgUnit unit)
    {
      // A null unit is rejected before any state is set, because unit.Id and unit.Name are read
      // below.
      if (null == unit)
        throw new ArgumentNullException("unit");

      Image = Mivotor.Chromeleon.UserManager.UserInterface.UserManagementImages.GlobalPoliciesImage_16x16;
      m_OrgUnitId = unit.Id;

      if (m_OrgUnitId == Mivotor.Chromeleon.Common.UserManagement.Data.OrgUnit.CommonOrgUnit.Id) {
        Name = Properties.Resources.NODE_NAME_GLOBAL_POLICIES;
        return;
      }

      Name = Properties.Resources.NODE_NAME_GLOBAL_POLICIES + " (" + unit.Name + ")";
    }

    internal EditGlobalPoliciesControl EditGlobalPoliciesControl 
    {
      get    
      {
        // StartEditPolicies runs only when the editor is first created. Later id changes reach an
        // existing editor through the OrgUnitId setter.
        if (null == m_EditGlobalPoliciesControl) 
        {
          m_EditGlobalPoliciesControl = new EditGlobalPoliciesControl();
          m_EditGlobalPoliciesControl.StartEditPolicies(m_OrgUnitId);
        }
        return m_EditGlobalPoliciesControl;
      }
    }

    internal GlobalPoliciesNotAvailableControl GlobalPoliciesNotAvailableControl 
    {
      get 
      {
        if (null == m_GlobalPoliciesNotAvailableControl) 
        {
          m_GlobalPoliciesNotAvailableControl = new GlobalPoliciesNotAvailableControl();
        }
        return m_GlobalPoliciesNotAvailableControl;
      }
    }

    public Guid OrgUnitId 
    {
      get
      {
        return m_OrgUnitId;
      }
      set
      {
        m_OrgUnitId = value;
        // If no editor exists yet, nothing more is needed, because the getter starts it later with
        // the updated m_OrgUnitId.
        if (null != m_EditGlobalPoliciesControl) 
        {
          m_EditGlobalPoliciesControl.StartEditPolicies(value);
        }
      }
    }

    public override int SortOrderIndex
    {
      get { return 400; }
    }

    

    private EditGlobalPoliciesControl m_EditGlobalPoliciesControl;
    private GlobalPoliciesNotAvailableControl m_GlobalPoliciesNotAvailableControl;
    private Guid m_OrgUnitId;



    public override ViewObjectControl View
    {
      get
      {
        // The privilege is checked on every read, so a change in privilege picks the other cached
        // control on the next request.
        if (!Mivotor.Chromeleon.Common.UserManagement.Logon.LogonData.HasPrivilege("ManageGlobalPolicies"))
          return GlobalPoliciesNotAvailableControl;  // user restricted to view Global Policies

        return EditGlobalPoliciesControl;
      }
    }


    public void SetDefaultStatusBarText() 
    {
      String defaultStatusBarText = String.Empty;
      // With org units enabled, the text becomes "<formatted org unit text>: <global policies
      // text>". Otherwise it is only the global policies text.
      if (Editor.AreOrgUnitsEnabled) {
        defaultStatusBarText = String.Format(Properties.Resources.STATUSBAR_ORG_UNIT_1, Editor.GetOrgUnitName(OrgUnitId)) + ": ";
      }
      defaultStatusBarText += Properties.Resources.STATUSBAR_GLOBAL_POLICIES;
      
      Mivotor.Chromeleon.Common.AdminConsole.AdminConsoleCommands.StatusBarText = defaultStatusBarText;
    }

    

    public override void OnActivate()
    {
      // The status bar is updated before the base activation runs.
      SetDefaultStatusBarText();
      base.OnActivate();
    }
    
  }

}
