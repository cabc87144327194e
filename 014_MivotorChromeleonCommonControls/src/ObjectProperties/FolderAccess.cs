/*
 * Edits the access-control list of one folder or data source and reports to a host what saving it
 * needs. The folder's list is loaded into the editor at construction. IsAccessControlListChanged
 * compares the editor's entries with the folder's list, and NeedsSaving, Save and GetSaveInfo all
 * act only when the two differ. With the parameterless constructor Folder stays null, so nothing
 * ever counts as changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.CommonControls.ObjectProperties
{
  public partial class FolderAccess: UserControl, ISavableControl
  {
    bool IsAccessControlListChanged
    {
      get
      {
        // SequenceEqual compares entries in order, so the same entries in a different order also
        // count as a change.
        return Folder != null &&
          !m_AccessControlListEditor.AccessControlEntries.SequenceEqual(Folder.AccessControlList);
      }
    }

    /// <summary>
    /// returns true, if the current user is locked out of the folder, false if not
    /// </summary>
    [Browsable(false)]
    public bool IsCurrentUserLockedOut
    {
      get { return m_AccessControlListEditor.IsCurrentUserLockedOut; }
    }

    /// <summary>
    /// returns true, if the current user is logged in to a read-only datasource and locked out of the folder, false if not.
    /// </summary>
    [Browsable(false)]
    public bool IsCurrentUserLockedOutAndCannotBreakLock
    {
      get { return m_AccessControlListEditor.IsCurrentUserLockedOutAndCannotBreakLock; }
    }

    [Browsable(false)]
    public IFolder Folder { get; private set; }


    public FolderAccess()
    {
      InitializeComponent();
    }

    /// <summary>
    /// A null folder throws; the editor's org unit is set only when the folder has a data source.
    /// </summary>
    public FolderAccess(IFolder folder)
      : this()
    {
      if(folder == null)
      {
        throw new ArgumentNullException("folder");
      }

      Folder = folder;
      m_AccessControlListEditor.AccessControlEntries = Folder.AccessControlList;
      if(Folder.DataSource != null)
        m_AccessControlListEditor.SetOrgUnitOfAclByName(Folder.DataSource.OrgUnit);
    }

    public void Save()
    {
      if(IsAccessControlListChanged)
      {
        // The list is cleared and then refilled, so the folder ends with exactly the editor's
        // entries in the editor's order.
        Folder.AccessControlList.Clear();
        foreach(IAccessControlEntry controlEntry in m_AccessControlListEditor.AccessControlEntries)
        {
          Folder.AccessControlList.Add(controlEntry);
        }
      }
    }

    [Browsable(false)]
    public bool NeedsSaving
    {
      get
      {
        return IsAccessControlListChanged;
      }
    }

    [Browsable(false)]
    public void GetSaveInfo(out IList<string> privilegeIds, out IList<string> privilegedActionIds)
    {
      // Both lists always come back non-null, and they are empty when nothing has changed.
      privilegeIds = new List<string>();
      privilegedActionIds = new List<string>();
      if(IsAccessControlListChanged)
      {
        // The data-vault or folder action id is chosen by whether the folder is itself a data
        // source.
        bool isDs = Folder is IDataSource;
        if(CanModifyGlobalSecuritySettings())
        {
          if(isDs)
          {
            privilegedActionIds.Add(PrivilegedActions.DataVault.ModifySecuritySettings);
          }
          else
          {
            privilegedActionIds.Add(PrivilegedActions.Folder.ModifySecuritySettings);
          }
        }
        else
        {
          // Without the global privilege for the org unit, the per-item privilege id is listed
          // along with the action id.
          if (isDs)
          {
            privilegeIds.Add("ModifyDataVaultSecuritySettings");
            privilegedActionIds.Add(PrivilegedActions.DataVault.ModifySecuritySettings);}
          else
          {
            privilegeIds.Add("ModifyFolderSecuritySettings");
            privilegedActionIds.Add(PrivilegedActions.Folder.ModifySecuritySettings);
          }
        }
      }
    }

    public bool CheckBlankRoles()
    {
      return m_AccessControlListEditor.ShowIdentitiesWithoutRoleWarning(true);
    }

    private bool CanModifyGlobalSecuritySettings()
    {
      //savety check to avoid exception
      try
      {
        // With no data source, or if the privilege lookup throws, this returns false, and
        // GetSaveInfo then asks for the per-item privilege.
        return Folder.DataSource != null && LogonData.HasPrivilegeForOrgUnit("ModifyGlobalSecuritySettings", Folder.DataSource.OrgUnit);
      }
      catch
      {
        return false;
      }

    }
  }
}
