/*
 * Represents the tags of one org unit as a node in the admin console tree and picks the control it
 * shows. A missing org unit counts as the Common unit. Without the tag privilege the node shows a
 * cached access-denied message; otherwise it builds one TagsMainControl and links it back to this
 * node. RefreshData then forwards to that control, so a create or delete made in the control
 * reloads its list.
 */
namespace Mivotor.AdminConsole.UserManager.Tags
{
  using System;
  using Mivotor.AdminConsole.UserManager.Common;
  using Mivotor.AdminConsole.UserManager.Properties;
  using Mivotor.AdminConsole.UserManager.UserDBPolicies;
  using Mivotor.Chromeleon.Common.AdminConsole;
  using Mivotor.Chromeleon.Common.UserManagement;
  using Mivotor.Chromeleon.Common.UserManagement.Core;
  using Mivotor.Chromeleon.Common.UserManagement.Data;
  using Mivotor.Chromeleon.Common.UserManagement.Logon;
  using Mivotor.Chromeleon.UserManager.UserInterface;
  using Mivotor.Chromeleon.Help;
  using System.Globalization;

  internal class TagsMainNode: ViewObjectNode
  {
    private TagsMainControl m_View;
    private AccessDeniedControl m_AccessDeniedControl;
    /// <summary>
    /// Null stands for the Common org unit; OrgUnitId resolves it.
    /// </summary>
    private OrgUnit m_OrgUnit;

    /// <summary>
    /// Create a new TagsMainNode and assign the image and name for the TreeView
    /// </summary>
    public TagsMainNode(OrgUnit orgUnit)
    {
      m_OrgUnit = orgUnit;

      if( OrgUnitId == OrgUnit.CommonOrgUnit.Id )
      {
        Name = Resources.NODE_NAME_TAGS;
      }
      else
      {
        // Only reached with a non-null orgUnit, because a null one resolves to the Common id
        // above.
        Name = Resources.NODE_NAME_TAGS + " (" + orgUnit.Name + ")";
      }

      Image = UserManagementImages.EWorkflowTagsImage_16x16;
    }

    /// <summary>
    /// Gets the help topic ID for this folder.
    /// </summary>
    public override HelpTopicId HelpTopic
    {
      get
      {
        return HelpTopicId.UserMgr_Tags;
      }
    }

    public Guid OrgUnitId
    {
      get
      {
        return m_OrgUnit?.Id ?? OrgUnit.CommonOrgUnit.Id;
      }
    }

    public override bool MayHaveSubPlugins
    {
      get 
      {
        return false;
      }

    }

    private bool AccessDenied
    {
      get 
      {
        // Checked on every View access, so the node can switch between the two controls while it
        // exists.
        return !LogonData.HasPrivilege( "ManageEWorkflowTags" );
      }
    }

    /// <summary>
    /// Gets the <see cref="ViewObjectControl">View</see> for this node.
    /// </summary>
    public override ViewObjectControl View
    {
      get 
      {
        if( AccessDenied )
        {        
          // Built once and reused; its message names the missing privilege.
          if( m_AccessDeniedControl == null )
          {
            m_AccessDeniedControl = new AccessDeniedControl();
            m_AccessDeniedControl.MessageText = string.Format(
              System.Globalization.CultureInfo.CurrentCulture,
              Resources.ERR_ACCESS_DENIED_TO_TAGS, Privileges.GetPrivilegeName( "ManageEWorkflowTags" ) );
          }

          return m_AccessDeniedControl;
        }
      
        if( m_View == null )
        {
          // The control keeps the raw m_OrgUnit, including null, and resolves Common itself.
          m_View = new TagsMainControl(m_OrgUnit);
          m_View.Plugin = this;
        }
        return m_View; 

      }
    }


    /// <summary>
    /// Gets the index used to sort the nodes.
    /// </summary>
    public override int SortOrderIndex
    {
      get 
      {
        return 600;
      }
    }

    public void SetDefaultStatusBarText()
    {
      string orgUnitText = string.Empty;

      if( Editor.AreOrgUnitsEnabled )
      {
        // The org unit prefix and its trailing colon appear only when org units are enabled.
        orgUnitText = String.Format( Resources.STATUSBAR_ORG_UNIT_1, Editor.GetOrgUnitName( OrgUnitId ) ) + ": ";
      }

      AdminConsoleCommands.StatusBarText = orgUnitText + Resources.STATUSBAR_EWORKFLOW_TAGS;
    }

    public override void OnActivate()
    {
      SetDefaultStatusBarText();

      base.OnActivate();
    }

    public void RefreshData()
    {
      // Does nothing until View has built the control once.
      if( m_View != null )
      {
        m_View.RefreshData();
      }
    }
  }
}
