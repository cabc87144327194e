/*
 * Lets an administrator choose which users log on through LDAP and which are exceptions that do
 * not. Two list views are filled from the editor's user list, optionally limited to one org unit:
 * users whose stored logon flag says LDAP go into listViewLDAP, the rest into listViewNoLDAP.
 * Buttons, double-clicks and the Space key move selected items between the lists without touching
 * the user data. On OK, SaveChanges compares each item's list with its stored flag, authorizes the
 * change for the affected org units, flips the flags and hands the changed users to the editor in
 * one call. The form itself acts as the case-insensitive text sorter for both lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserManager.UserInterface;
using Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction;
using Mivotor.Common.Controls;

namespace Mivotor.AdminConsole.UserManager.UserDBPolicies
{
  public partial class LDAPExceptionsDialog : Form, IComparer
  {
    /// <summary>
    /// When false, every user is shown regardless of m_OrgUnitFilter.
    /// </summary>
    private bool m_FilterByOrgUnit;
    private Guid m_OrgUnitFilter = Guid.Empty;

    /// <summary>
    /// The editor service must already be registered here, because the lists are filled during
    /// construction.
    /// </summary>
    public LDAPExceptionsDialog()
    {
      InitializeComponent();
      FillUserLists();
      listViewNoLDAP.SmallImageList = UserManagementImages.ImageList;
      listViewLDAP.SmallImageList = UserManagementImages.ImageList;
    }

    private UserManagementEditor Editor
    {
      get
      {
        return AdminConsoleServices.GetService<UserManagementEditor>();
      }
    }

    public void EnableOrgUnitFilter(Guid orgUnitId)
    {
      m_FilterByOrgUnit = true;
      m_OrgUnitFilter = orgUnitId;
      FillUserLists();
    }

    public void DisableOrgUnitFilter()
    {
      m_FilterByOrgUnit = false;
      FillUserLists();
    }

    private bool MatchOrgUnitFilter(UserData user)
    {
      // Example: with the filter enabled for org unit A, a user in org unit B is left out of both
      // lists.
      return !m_FilterByOrgUnit ? true : user.OrgUnit == m_OrgUnitFilter;
    }

    private void FillUserLists()
    {
      // Sorters are detached while items are cleared and added and attached again at the end,
      // which sorts each list once instead of on every add.
      listViewNoLDAP.ListViewItemSorter = null;
      listViewLDAP.ListViewItemSorter = null;

      listViewNoLDAP.Items.Clear();
      listViewLDAP.Items.Clear();
      foreach (UserData user in Editor.UserList)
      {
        if (MatchOrgUnitFilter(user))
        {
          System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem(user.ToCombinedString());

          // The item's Tag keeps the UserData so SaveChanges can read it back after the item has
          // been moved.
          item.ImageIndex = user.LogonPassword.IsLocked ?
            UserManagementImages.ImageIndexLockedUser : UserManagementImages.ImageIndexUser;
          item.Tag = user;

          if (user.LogonPassword.UseLDAP)
          {
            listViewLDAP.Items.Add(item);
          }
          else
          {
            listViewNoLDAP.Items.Add(item);
          }
        }
      }

      listViewNoLDAP.ListViewItemSorter = this;
      listViewLDAP.ListViewItemSorter = this;
    }

    private void AddSelectedExceptionUsers()
    {
      ListView.SelectedListViewItemCollection selItems = listViewLDAP.SelectedItems;
      if (selItems.Count < 1)
      {
        return;
      }

      listViewNoLDAP.ListViewItemSorter = null;
      listViewLDAP.ListViewItemSorter = null;

      foreach (ListViewItem item in selItems)
      {
        listViewLDAP.Items.Remove(item);
        // Moved items arrive unselected in the target list.
        item.Selected = false;
        listViewNoLDAP.Items.Add(item);
      }

      listViewNoLDAP.ListViewItemSorter = this;
      listViewLDAP.ListViewItemSorter = this;
    }

    private void RemoveSelectedExceptionUsers()
    {
      System.Windows.Forms.ListView.SelectedListViewItemCollection selItems = listViewNoLDAP.SelectedItems;
      if (selItems.Count < 1)
      {
        return;
      }

      listViewNoLDAP.ListViewItemSorter = null;
      listViewLDAP.ListViewItemSorter = null;

      foreach (ListViewItem item in selItems)
      {
        listViewNoLDAP.Items.Remove(item);
        item.Selected = false;
        listViewLDAP.Items.Add(item);
      }

      listViewNoLDAP.ListViewItemSorter = this;
      listViewLDAP.ListViewItemSorter = this;
    }

    private bool SaveChanges()
    {
      // Collects only users whose current list disagrees with their stored flag; items moved away
      // and back again are not collected.
      List<UserData> userDataList = new List<UserData>();

      foreach (ListViewItem item in listViewLDAP.Items)
      {
        UserData userData = item.Tag as UserData;
        if (userData == null)
        {
          // Ignore.
        }
        else
        {
          // Stored flag says no LDAP but the item sits in the LDAP list, so this user was moved
          // here.
          if (userData.LogonPassword.UseLDAP == false)
          {
            userDataList.Add(userData);
          }
        }
      }

      foreach (ListViewItem item in listViewNoLDAP.Items)
      {
        UserData userData = item.Tag as UserData;
        if (userData == null)
        {
          // Ignore.
        }
        else
        {
          if (userData.LogonPassword.UseLDAP == true)
          {
            userDataList.Add(userData);
          }
        }
      }

      // With no differences, OK succeeds without asking for authorization.
      if (userDataList.Count < 1)
      {
        return true;
      }

      // Each org unit is listed once, however many changed users belong to it.
      HashSet<Guid> orgUnits = new HashSet<Guid>();
      foreach (UserData user in userDataList)
      {
        if (user == null)
        {
          // Ignore.
        }
        else
        {
          if (!orgUnits.Contains(user.OrgUnit))
          {
            orgUnits.Add(user.OrgUnit);
          }
        }
      }

      PrivilegedActionResult result = Helpers.AuthorizeAndComment(
        orgUnits, PrivilegedActions.AdminUserDatabaseUsers.Modify, null);
      // A refused authorization leaves all user data unchanged and makes OK keep the dialog open.
      if (!result.IsAuthorized)
      {
        return false;
      }

      // Each collected user moves to the other list, so its stored flag is inverted.
      foreach (UserData user in userDataList)
      {
        // Logon and signature flags are always set to the same value.
        bool useLDAP = !user.LogonPassword.UseLDAP;
        user.LogonPassword.UseLDAP = useLDAP;
        user.SignaturePassword.UseLDAP = useLDAP;
      }

      UserManagementEditorContext context = new UserManagementEditorContext();
      context.UserComment = result.Comment;
      // The comment entered during authorization travels with the change to the editor.
      Editor.ChangeExcludeFromLDAP(userDataList, context);
      return true;
    }

    private static string GetItemTextFrom(object o)
    {
      // Anything that is not a ListViewItem compares as an empty string.
      string label = string.Empty;
      ListViewItem item = o as ListViewItem;
      if (item != null)
      {
        label = item.Text;
      }

      return label;
    }

    #region IComparer Members

    int IComparer.Compare(object x, object y)
    {
      string itemText1 = GetItemTextFrom(x);
      string itemText2 = GetItemTextFrom(y);
      // Ignores case under the current culture, so "anna" and "Anna" compare equal.
      return string.Compare(itemText1, itemText2, true, CultureInfo.CurrentCulture);
    }

    #endregion

    private void buttonAddException_Click(object sender, EventArgs e)
    {
      AddSelectedExceptionUsers();
    }

    private void buttonRemoveException_Click(object sender, EventArgs e)
    {
      RemoveSelectedExceptionUsers();
    }

    private void buttonOK_Click(object sender, EventArgs e)
    {
      try
      {
        if (SaveChanges())
        {
          DialogResult = DialogResult.OK;
        }
        else
        {
          // DialogResult None keeps the form open after a refused authorization.
          DialogResult = DialogResult.None;
        }
      }
      catch (Exception ex)
      {
        // On an exception the dialog stays open; flags already inverted in memory are not restored
        // here.
        ChromeleonExceptionHandler.ReportError(ex);
      }
    }

    private void listViewLDAP_MouseDoubleClick(object sender, MouseEventArgs e)
    {
      AddSelectedExceptionUsers();
    }

    private void listViewNoLDAP_MouseDoubleClick(object sender, MouseEventArgs e)
    {
      RemoveSelectedExceptionUsers();
    }

    private void listViewLDAP_SizeChanged(object sender, EventArgs e)
    {
      if (columnHeaderLDAPAuthentication.Width != listViewLDAP.Width)
      {
        // The single header-less column is kept as wide as the list.
        columnHeaderLDAPAuthentication.Width = listViewLDAP.Width;
        listViewLDAP.Invalidate();
      }
    }

    private void listViewNoLDAP_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Here the column width is matched to the list width whenever the selection changes.
      if (columnHeaderChromeleonAuthentication.Width != listViewNoLDAP.Width)
      {
        columnHeaderChromeleonAuthentication.Width = listViewNoLDAP.Width;
        listViewNoLDAP.Invalidate();
      }
    }

    private void listViewLDAP_KeyDown(object sender, KeyEventArgs e)
    {
      // Only a plain Space moves the selection; Space with Shift, Ctrl or Alt is ignored.
      if (e.Modifiers == Keys.None && e.KeyCode == Keys.Space)
      {
        AddSelectedExceptionUsers();
      }
    }

    private void listViewNoLDAP_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.Modifiers == Keys.None && e.KeyCode == Keys.Space)
      {
        RemoveSelectedExceptionUsers();
      }
    }
  }
}
