using System.Drawing;

using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.UserManager.UserInterface;
using Resources = Mivotor.AdminConsole.UserManager.Properties.Resources;

namespace Mivotor.AdminConsole.UserManager.AccessGroups
{
  /// <summary>
  /// Helper object to encapsulate an editing tree node, edit control and the linkage
  /// between the 2
  /// </summary>
  internal class AccessGroupEditNode : ViewObjectNode
  {
    private AccessGroup m_AccessGroup;    //the underlying (model) object

    /// <summary>
    /// A single edit control is shared by all access group nodes of this type; each node only swaps
    /// the group it shows.
    /// </summary>
    private static AccessGroupEditControl m_EditControl = null;

    public AccessGroupEditNode()
    {
      Image = UserManagementImages.AccessGroupImage_16x16;
    }


    public AccessGroup AccessGroup
    {
      get
      {
        return m_AccessGroup;
      }
      set
      {
        // A null group leaves the previous tree name unchanged.
        m_AccessGroup = value;

        if( m_AccessGroup != null )
          Name = m_AccessGroup.Name;

        //if it is now, set the actual data for current control
        if( ( m_EditControl != null )
          && ( m_EditControl.AccessGroup != null )
          && ( m_AccessGroup != null )
          && ( m_AccessGroup.Id == m_EditControl.AccessGroup.Id ) )
        {
          //set method will not do anything if object is identical
          m_EditControl.AccessGroup = m_AccessGroup;
        }
      }
    }


    /// <summary>
    /// returns the mutual UserControl
    /// </summary>
    public override ViewObjectControl View
    {
      get
      {
        if( m_EditControl == null )
        {
          m_EditControl = new AccessGroupEditControl();
          // The first node to request the view fills the shared control; later nodes set their
          // group when activated.
          m_EditControl.AccessGroup = AccessGroup;
        }

        return m_EditControl;
      }
    }


    /// <summary>
    /// set text to all user datanode (e.g. "Access group 'foo.bar.bla' is selected for editing")
    /// </summary>
    public void SetDefaultStatusBarText()
    {
      if( AccessGroup == null )
        return;

      //Create default test
      string statusBarText = string.Format( Resources.STATUSBAR_USERDB_AGROUP_1, AccessGroup.Name );

      AdminConsoleCommands.StatusBarText = statusBarText;
    }


    /// <summary>
    /// this is the editing tree node that has been activated. it simply sets the internal values
    /// and delegates to the editing control by setting its Current... property
    /// </summary>
    public override void OnActivate()
    {
      SetDefaultStatusBarText();

      // A control not yet created picks up the group when View builds it.
      if( m_EditControl != null )
        m_EditControl.AccessGroup = AccessGroup;

      base.OnActivate();
    }


    public void UpdateAccessGroup()
    {
      if( m_AccessGroup == null )
        return;

      // Reloads this group from the editor by id; a group no longer found gives null, which keeps
      // the old name.
      AccessGroup = Editor.FindAccessGroup( m_AccessGroup.Id );
    }
  }
}
