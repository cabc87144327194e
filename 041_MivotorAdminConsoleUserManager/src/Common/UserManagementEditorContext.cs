/*
 * Holds a user comment for the user-management editor; the value starts as null and is stored as
 * given.
 */
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.AdminConsole.UserManager.Common
{
  internal class UserManagementEditorContext
  {
    public UserManagementEditorContext()
    {
    }

    public string UserComment
    {
      get { return m_UserComment; }
      set { m_UserComment = value; }
    }

    private string m_UserComment;
  }
}
