/*
 * Tree node for one user. Its label and icon come from the user record, and it supplies a single
 * UserEditControl shared by all nodes as its view. Activating the node sets the status bar and
 * loads this node's user into that shared control.
 */
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.AdminConsole.UserManager.Properties;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.UserManager.UserInterface;

namespace Mivotor.AdminConsole.UserManager.Users
{
  class UserEditNode : ViewObjectNode
  {
    #region Construction

    public UserEditNode()
    {
    }


    public UserEditNode( UserData userData )
      : this()
    {
      UserData = userData;
    }

    #endregion
    //--------------------------------
    #region Properties

    public UserData UserData
    {
      get { return m_UserData; }
      set
      {
        // No equality check: every assignment refreshes the label and icon.
        m_UserData = value;

        UpdateText();
      }
    }

    /// <summary>
    /// Update the node text.
    /// </summary>
    private void UpdateText()
    {
      // Icon priority is retired, then locked, then normal; a user who is both retired and locked
      // shows the retired icon. Without a user the label is "---".
      if( UserData == null )
      {
        Name = "---";
        Image = UserManagementImages.UserImage_16x16;
        return;
      }

      // Label format is "name (full name)".
      Name = UserData.Name + " (" + UserData.FullName + ")";
      if( UserData.IsRetired )
      {
        Image = UserManagementImages.RetiredUserImage_16x16;
        return;
      }
      if( UserData.LogonPassword.IsLocked )
      {
        Image = UserManagementImages.LockedUserImage_16x16;
        return;
      }
      Image = UserManagementImages.UserImage_16x16;
    }


    public override ViewObjectControl View
    {
      get
      {
        // The control is static, so every node shares it. It is created on first use with that
        // node's user, and OnActivate later loads each activated node's user into it.
        if( m_EditControl == null )
        {
          m_EditControl = new UserEditControl();

          m_EditControl.UserData = UserData;
        }
        return m_EditControl;
      }
    }


    internal void UpdateUser()
    {
      // Reloads this node's user from the editor by Id; without a user there is nothing to look
      // up.
      if( UserData == null )
        return;
      UserManagementEditor editor = AdminConsoleServices.GetService<UserManagementEditor>();
      UserData = editor.FindUser( UserData.Id );
    }

    #endregion
    //--------------------------------
    #region Methods

    /// <summary>
    /// Sets the default status bar text.
    /// </summary>
    public void SetDefaultStatusBarText()
    {
      if( UserData == null )
        return;

      string text = string.Format( Resources.STATUSBAR_USERDB_USER_1, UserData.ToCombinedString() );

      AdminConsoleCommands.StatusBarText = text;
    }


    public override void OnActivate()
    {
        SetDefaultStatusBarText();
        base.OnActivate();
        // The shared control is null until View is first read.
        if (m_EditControl != null)
        {
            m_EditControl.UserData = UserData;
        }
    }

    #endregion
    //--------------------------------
    #region Data

    private UserData m_UserData;
    /// <summary>
    /// Static and therefore shared by all UserEditNode instances.
    /// </summary>
    static UserEditControl m_EditControl;

    #endregion
  }
}
