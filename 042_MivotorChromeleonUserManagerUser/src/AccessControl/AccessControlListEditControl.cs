using Syncfusion.Windows.Forms.Grid.Grouping;
using System;
using System.Collections.Generic;
using System.ComponentModel;

using System.Text;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;

using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;

namespace Mivotor.Chromeleon.UserManager.UserInterface.AccessControl
{
  /// <summary>
  /// Use this to edit an access control list.
  /// </summary>
  public partial class AccessControlListEditControl : UserControl
  {
    #region Construction and Init

    /// <summary>
    /// Creates a new instance
    /// </summary>
    public AccessControlListEditControl()
    {
      InitializeComponent();

      // "Turn off" the style of the base control (RichListBox) instead of using 
      // our own style.
      richListBoxUserAndGroups.Name = string.Empty;
      richListBoxUserAndGroups.BackColor = Office2007Colors.Default.ColorUIAdvBackColor;
      this.gridGroupingControlRoles.TableOptions.GridLineBorder =
        new GridBorder(GridBorderStyle.None);
      this.gridGroupingControlRoles.TableOptions.ShowRowHeader = false;
      this.gridGroupingControlRoles.TableOptions.ShowRecordPreviewRow = false;
      this.gridGroupingControlRoles.TopLevelGroupOptions.ShowCaption = false;
      this.gridGroupingControlRoles.TopLevelGroupOptions.
        ShowAddNewRecordBeforeDetails = false;
      this.gridGroupingControlRoles.TopLevelGroupOptions.
        ShowAddNewRecordAfterDetails = false;

      int index = this.gridGroupingControlRoles.TableDescriptor.Columns.Add("RoleName");
      m_ColumnRoleName = this.gridGroupingControlRoles.TableDescriptor.Columns[index];
      this.InitOwnColumnProperties(m_ColumnRoleName);
      m_ColumnRoleName.HeaderText = Properties.Resources.COL_HEADER_ROLE_NAME;
      m_ColumnRoleName.ReadOnly = true;
      m_ColumnRoleName.Appearance.AnyRecordFieldCell.CellType = "Label";

      index = this.gridGroupingControlRoles.TableDescriptor.Columns.Add("Allow");
      m_ColumnAllow = this.gridGroupingControlRoles.TableDescriptor.Columns[index];
      m_ColumnAllow.Appearance.AnyRecordFieldCell.CellType = "CheckBox";
      this.InitOwnColumnProperties(m_ColumnAllow);
      m_ColumnAllow.HeaderText = Properties.Resources.COL_HEADER_ALLOW;
      m_ColumnAllow.Appearance.AnyRecordFieldCell.HorizontalAlignment =
        Syncfusion.Windows.Forms.Grid.GridHorizontalAlignment.Center;

      index = this.gridGroupingControlRoles.TableDescriptor.Columns.Add("Deny");
      m_ColumnDeny = this.gridGroupingControlRoles.TableDescriptor.Columns[index];
      m_ColumnDeny.Appearance.AnyRecordFieldCell.CellType = "CheckBox";
      this.InitOwnColumnProperties(m_ColumnDeny);
      m_ColumnDeny.HeaderText = Properties.Resources.COL_HEADER_DENY;
      m_ColumnDeny.Appearance.AnyRecordFieldCell.HorizontalAlignment =
        Syncfusion.Windows.Forms.Grid.GridHorizontalAlignment.Center;

      m_CheckData = new BindingList<RoleCheckBoxData>();
      this.gridGroupingControlRoles.DataSource = m_CheckData;

      this.AdaptColumnWidth();
      m_UserAndGroupList = new Dictionary<Guid, UserAndGroupListItem>();

      labelEmptyInfo.Visible = false; // shown if empty and text set.

      // The list box is still empty at this point, so only the add button and the grid take the
      // read-only state.
      ReadOnly = !LogonData.IsUserModeEnabled;

      if (LogonData.AreOrgUnitsEnabled)
      {
        // The filter is captured once here, so a later change of the active org unit is not seen
        // by this control. With org units disabled or the common org unit active, all roles are
        // shown.
        m_FilterOrgUnits = !LogonData.ActiveOrgUnit.IsCommonOrgUnit;
        m_OrgUnitFilter = LogonData.ActiveOrgUnitId;
      }
      else
        m_FilterOrgUnits = false;
    }

    #endregion

    #region Private Class RoleCheckBoxData

    /// <summary>
    /// A UI helper class that is used as a binding source for the 
    /// check boxes using data binding.
    /// </summary>
    [SuppressMessage(
      "Microsoft.Performance",
      "CA1812:AvoidUninstantiatedInternalClasses")]
    private class RoleCheckBoxData : INotifyPropertyChanged
    {
      private PropertyChangedEventHandler m_PropertyChanged;

      /// <summary>
      /// Raised if a property changes
      /// </summary>
      public event PropertyChangedEventHandler PropertyChanged
      {
        add
        {
          m_PropertyChanged += value;
        }

        remove
        {
          m_PropertyChanged -= value;
        }
      }

      /// <summary>
      /// Raises the PropertyChanged event
      /// </summary>
      /// <param name="e">Arguments of the event</param>
      protected virtual void OnPropertyChanged(
        System.ComponentModel.PropertyChangedEventArgs e)
      {
        if (m_PropertyChanged != null)
          m_PropertyChanged(this, e);
      }

      private IRole m_Role;
      /// <summary>
      /// Role shown in the data object
      /// </summary>
      public IRole Role
      {
        get
        {
          return m_Role;
        }
        set
        {
          m_Role = value;
          // The org unit is resolved before RoleName is announced, so listeners read the new name.
          UpdateRoleOrgUnit();
          this.OnPropertyChanged(new PropertyChangedEventArgs("RoleName"));
        }
      }

      /// <summary>
      /// Returns the name of the role
      /// </summary>
      public string RoleName
      {
        get
        {
          // m_OrgUnit is set only for a role of an org unit other than the active one. For
          // example, role "Analyst" of org unit "B" is shown as "B\Analyst".
          if (m_OrgUnit != null)
            return m_OrgUnit.Name + "\\" + Role.Name;
          return Role.Name;
        }
      }

      private bool m_Allow;
      /// <summary>
      /// Allow flag shown in the data object
      /// </summary>
      public bool Allow
      {
        get
        {
          return m_Allow;
        }
        set
        {
          // This early return stops the two setters from calling each other without end:
          // Allow=true sets Deny=false, and Deny's setter then sees no change when it tries to
          // clear Allow.
          if (m_Allow == value)
            return;
          m_Allow = value;
          this.OnPropertyChanged(new PropertyChangedEventArgs("Allow"));
          // "Allow" is raised before Deny is cleared, so a listener sees "Allow" first and then,
          // only if Deny was set, "Deny".
          if (m_Allow) // rule: allow and deny are exclusive
            this.Deny = false;
        }
      }

      private bool m_Deny;
      /// <summary>
      /// Deny flag shown in the data object
      /// </summary>
      public bool Deny
      {
        get
        {
          return m_Deny;
        }
        set
        {
          if (m_Deny == value)
            return;
          m_Deny = value;
          this.OnPropertyChanged(new PropertyChangedEventArgs("Deny"));
          if (m_Deny)   // rule: allow and deny are exclusive
            this.Allow = false;
        }
      }

      private OrgUnit m_OrgUnit;

      private void UpdateRoleOrgUnit()
      {
        m_OrgUnit = null;

        if (!LogonData.AreOrgUnitsEnabled)
          return;

        var roleWithOrg = m_Role as Role;
        // Only Role carries an org unit. Other IRole objects are shown without a prefix.
        if (roleWithOrg == null)
          return; // unknown

        if (roleWithOrg.OrgUnit != LogonData.ActiveOrgUnitId)
          m_OrgUnit = LogonData.GetOrgUnit(roleWithOrg.OrgUnit);
      }
    }
    #endregion

    private Dictionary<Guid, UserAndGroupListItem> m_UserAndGroupList;
    private Dictionary<Guid, Mivotor.Chromeleon.Common.UserManagement.Data.AccessGroup> m_AllAccessGroups; 
    private Dictionary<Guid, UserData> m_AllUsers;
    private Dictionary<Guid, IRole> m_AllRoles; 
    private BindingList<RoleCheckBoxData> m_CheckData;
    private bool m_ChangingCheckValuesMyself;
    private GridColumnDescriptor m_ColumnRoleName;
    private GridColumnDescriptor m_ColumnAllow;
    private GridColumnDescriptor m_ColumnDeny;
    private bool m_ReadOnly;

    private bool m_FilterOrgUnits;
    private Guid m_OrgUnitFilter;

    /// <summary>
    /// List of entries to edit for this user or group.
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.DesignerSerializationVisibility(
       System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public IEnumerable<IAccessControlEntry> AccessControlEntries
    {
      get
      {
        var result = new List<IAccessControlEntry>();
        // Only identities with at least one entry contribute. An identity whose Acl is empty drops
        // out of the result, which is what ShowIdentitiesWithoutRoleWarning asks the user to
        // confirm.
        foreach (var kvp in m_UserAndGroupList)
        {
          var item = kvp.Value;
          result.AddRange(item.Acl);
        }

        return result;
      }
      set
      {
        m_UserAndGroupList = new Dictionary<Guid, UserAndGroupListItem>();
        if (value == null)
          return;

        // An identity listed several times gets a single item, created at its first occurrence.
        foreach (var entry in value)
        {
          var id = entry.Identity.Id;
          if (!m_UserAndGroupList.ContainsKey(id))
            m_UserAndGroupList.Add(id,
              new UserAndGroupListItem(entry.Identity, this, value));
        }

        // Roles referenced by the loaded entries are added to the role list if it is still built
        // lazily, before SyncView fills the grid.
        LoadRolesIfRequired();
        this.SyncView();
      }
    }

    /// <summary>
    /// Returns a list of all identities which have no role yet.
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.DesignerSerializationVisibility(
       System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public IEnumerable<IIdentity> IdentitiesWithoutRole
    {
      get
      {
        var result = new List<IIdentity>();
        foreach (var kvp in m_UserAndGroupList)
        {
          var item = kvp.Value;
          if (item.Acl.Count < 1)
            result.Add(item.Identity);
        }

        return result;
      }
    }

    /// <summary>
    /// List of entries to edit for this user or group.
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.DesignerSerializationVisibility(
       System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public string AccessControlEntriesAsString
    {
      get
      {
        return AccessControlHelper.AclToString(this.AccessControlEntries);
      }
      set
      {
        this.AccessControlEntries = AccessControlHelper.StringToAcl(value);
      }
    }

    /// <summary>
    /// All available access groups, which should be shown in lists.
    /// An access group consists of - maybe - several users
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.DesignerSerializationVisibility(
       System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public IEnumerable<Mivotor.Chromeleon.Common.UserManagement.Data.AccessGroup> AllAccessGroups
    {
      get
      {
        LoadAccessGroupsIfRequired();
        return m_AllAccessGroups.Values;
      }
      set
      {
        // Null drops the list, so the next read loads it again from LogonData. The same holds for
        // users and roles.
        if (value == null)
        {
          m_AllAccessGroups = null;
          return;
        }

        m_AllAccessGroups = new Dictionary<Guid, Mivotor.Chromeleon.Common.UserManagement.Data.AccessGroup>();
        RegisterAccessGroups(value);
      }
    }

    /// <summary>
    /// Use this to define the users the user may shoose from.
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.DesignerSerializationVisibility(
      System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public IEnumerable<UserData> AllUsers
    {
      get
      {
        LoadUsersIfRequired();
        return m_AllUsers.Values;
      }
      set
      {
        if (value == null)
        {
          m_AllUsers = null;
          return;
        }
        m_AllUsers = new Dictionary<Guid, UserData>();
        RegisterUsers(value);
      }
    }

    /// <summary>
    /// All roles which should be shown in lists.
    /// A role consists of different privileges. 
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.DesignerSerializationVisibility(
       System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public IEnumerable<IRole> AllRoles
    {
      get
      {
        LoadRolesIfRequired();
        return m_AllRoles.Values;
      }
      set
      {
        if (value == null)
        {
          m_AllRoles = null;
          return;
        }

        m_AllRoles = new Dictionary<Guid, IRole>();
        RegisterRoles(value);
      }
    }

    /// <summary>
    /// Info text, which is shown inside this control if no ACE is in the list,
    /// i.e. everyone has access. If empty, no info message is shown.
    /// </summary>
    [System.ComponentModel.Localizable(true)]
    public string InfoTextForEmptyAccessControlList
    {
      get
      {
        return this.labelEmptyInfo.Text;
      }
      set
      {
        this.labelEmptyInfo.Text = value;
        // The label shows only with a non-empty text and an empty list. UpdateSelectedItem applies
        // the same rule after each change.
        if (string.IsNullOrEmpty(value))
          labelEmptyInfo.Visible = false;
        else
          labelEmptyInfo.Visible = richListBoxUserAndGroups.Items.Count == 0;
      }
    }

    /// <summary>
    /// Set to true, to have a readonly view.
    /// </summary>
    public bool ReadOnly
    {
      get
      {
        return m_ReadOnly;
      }
      set
      {
        m_ReadOnly = value;
        this.UpdateReadOnlyState();
      }
    }

    /// <summary>
    /// Determines if the current logged on user is locked out (i.e. cannot change security settings) 
    /// because of the ACL of a protected folder.
    /// </summary>
    /// <remarks>
    /// Note: This checks only for account lock out. Use IsCurrentUserLockedOutAndCannotBreakLock to
    /// determine if an administrator account workaround is allowed to change user settings.
    /// </remarks>
    /// <remarks>Requires UseLogonDialog() which has been called before.</remarks>
    public bool IsCurrentUserLockedOut
    {
      get
      {
        return this.IsLoggedOnUserLockedOut("ModifyFolderSecuritySettings");
      }
    }

    /// <summary>
    /// Determines if 
    /// <list type="bullet">
    /// <item><description>
    /// The current logged on user is locked out (i.e. cannot change security settings) because of the ACL of a protected folder and.
    /// </description></item>
    /// <item><description>
    /// The user is not an administrator, which could be allowed to change security settings anyway.
    /// </description></item>
    /// </list>
    /// </summary>
    /// <remarks>Requires UseLogonDialog() which has been called before.</remarks>
    public bool IsCurrentUserLockedOutAndCannotBreakLock
    {
      get
      {
        return this.IsLoggedOnUserLockedOutAndCannotBreakLock("ModifyFolderSecuritySettings");
      }
    }

    private Guid m_OrgUnitOfAcl;
    
    /// <summary>
    /// Must be set to the org unit id of the folder which contains the ACL, or Chromeleon items referencing the ACL, 
    /// such as a sequence or instrument method. Set this after AccessControlEntriesAsString.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Guid OrgUnitOfAcl
    {
      get { return m_OrgUnitOfAcl; }
      set { m_OrgUnitOfAcl = value; }
    }

    /// <summary>
    /// Sets the OrgUnitOfAcl by org unit control name, set this after AccessControlEntriesAsString.
    /// </summary>
    /// <param name="orgUnitName">The org unit NAME.</param>
    public void SetOrgUnitOfAclByName(string orgUnitName)
    {
      // An empty or unknown name leaves the ACL in the common org unit.
      m_OrgUnitOfAcl = OrgUnit.CommonOrgUnit.Id;

      if (string.IsNullOrEmpty(orgUnitName))
        return;

      OrgUnit orgUnit = LogonData.TryGetOrgUnit(orgUnitName);

      if (orgUnit == null)
        return;

      m_OrgUnitOfAcl = orgUnit.Id;
    }

    /// <summary>
    /// Determines if the current logged on user is locked out (i.e. cannot change security settings) 
    /// because of the ACL.
    /// </summary>
    /// <param name="regularModifyPrivilege">The "regular" privilege required to edit the security
    /// settings, i.e. the modify privilege that would allow a user to edit security settings if he is 
    /// not locked out. </param>
    /// <remarks>
    /// Note: This checks only for account lock out. Use IsCurrentUserLockedOutAndCannotBreakLock to
    /// determine if an administrator account workaround is allowed to change user settings.
    /// </remarks>
    /// <remarks>Requires UseLogonDialog() which has been called before.</remarks>
    public bool IsLoggedOnUserLockedOut(string regularModifyPrivilege)
    {
      var entries = new List<Chromeleon.Common.UserManagement.AccessControl.IAccessControlEntry>(
        this.AccessControlEntries);
      // An empty ACL means everyone has access. The checks run on the entries as currently edited
      // in this control.
      if (entries.Count < 1)
        return false; // There are no ACEs, so we are not locked out.

      // Still there are entries. Do we have access?
      if (!LogonData.HasAccess(entries))
        return true;  // No, so we are locked out.

      // Now we have access. Do we have the necessary "modify" privilege?
      if (!LogonData.HasPrivilege(entries, regularModifyPrivilege))
        return true;  // No, so we are locked out;

      return false; // All fine
    }

    /// <summary>
    /// Determines if 
    /// <list type="bullet">
    /// <item><description>
    /// The current logged on user is locked out (i.e. cannot change security settings) because of the ACL and.
    /// </description></item>
    /// <item><description>
    /// The user is not an administrator, which could be allowed to change security settings anyway.
    /// </description></item>
    /// </list>
    /// </summary>
    /// <param name="regularModifyPrivilege">The "regular" privilege required to edit the security
    /// settings, i.e. the modify privilege that would allow a user to edit security settings if he is 
    /// not locked out.</param>
    /// <remarks>Requires UseLogonDialog() which has been called before.</remarks>
    public bool IsLoggedOnUserLockedOutAndCannotBreakLock(string regularModifyPrivilege)
    {
      // If the user has the global modify privilege, he can modify in every context.
      if (LogonData.HasPrivilegeForOrgUnit("ModifyGlobalSecuritySettings", m_OrgUnitOfAcl))
        return false;
      // Without the global privilege for OrgUnitOfAcl, the answer is the ordinary lock-out check
      // on the edited entries.
      return IsLoggedOnUserLockedOut(regularModifyPrivilege);
    }

    #region Public Methods

    /// <summary>
    /// This method calls is used to ask the user an confirmation in case
    /// there are identities without rights. If there are identities without
    /// any roles, a message box is shown with a list of all affected identities.
    /// </summary>
    /// <param name="allowCancel">If set to true, cancel button is possible.</param>
    /// <returns>False, if user has canceled. True if no error.</returns>
    public bool ShowIdentitiesWithoutRoleWarning(bool allowCancel)
    {
      var noRoles = new List<IIdentity>(this.IdentitiesWithoutRole);
      if (noRoles.Count < 1)
        return true;  // no error

      var buffer = new StringBuilder();
      var comma = false;
      foreach (var id in noRoles)
      {
        if (comma)
          buffer.Append(", ");

        // An identity without a name is listed by its Id. For example, names "A" and "B" give "A,
        // B".
        if (string.IsNullOrEmpty(id.Name))
          buffer.Append(id.Id.ToString());
        else
          buffer.Append(id.Name);
        comma = true;
      }

      // Without allowCancel there is no Cancel button, so the user can only acknowledge.
      MessageBoxButtons buttons = allowCancel ?
        MessageBoxButtons.OKCancel : MessageBoxButtons.OK;

      var message = string.Format(
        System.Globalization.CultureInfo.CurrentCulture, 
        Properties.Resources.MSG_ACL_EDIT_REMOVING_IDENTITIES_1,
        buffer.ToString());
      var result = MessageBox.Show(this, message, null, buttons);

      return result == DialogResult.OK;
    }

    #endregion

    private void DeleteSelectedEntry()
    {
      // In a read-only view the Delete key changes nothing.
      if (m_ReadOnly)
        return;

      var item = richListBoxUserAndGroups.SelectedItem as UserAndGroupListItem;
      if (item == null)
        return;

      this.RemoveIdentityFromAcl(item.Identity.Id);
    }

    private void InitOwnColumnProperties(GridColumnDescriptor column)
    {
      // Values are not cached in the cells, so the grid reads them from the bound RoleCheckBoxData
      // and shows changes made in code, such as Deny cleared by ticking Allow.
      column.Appearance.AnyRecordFieldCell.CacheValues = false;
      column.Appearance.AnyRecordFieldCell.CheckBoxOptions.CacheValues = false;
    }

    private void AdaptColumnWidth()
    {
      if (this.DesignMode)
        return;

      // InitializeComponent runs before the constructor creates the columns, so a size change can
      // arrive while they are still null.
      if (m_ColumnRoleName == null)
        return; // not yet loaded...

      int w = gridGroupingControlRoles.ClientRectangle.Width;

      int sbWidth = SystemInformation.VerticalScrollBarWidth;
      w -= sbWidth;

      // Worked example: a client width of 400 and a 17-pixel scroll bar leave 383. The role name
      // gets 191, Allow 96 and Deny the remaining 96, so the three always add up to the width
      // minus the scroll bar.
      int w1 = w / 2;
      m_ColumnRoleName.Width = w1;
      w -= w1;

      int w2 = w / 2;
      m_ColumnAllow.Width = w2;
      w -= w2;
      m_ColumnDeny.Width = w;
    }

    private void SyncView()
    {
      richListBoxUserAndGroups.Items.Clear();
      var items = new List<UserAndGroupListItem>();

      foreach (var entry in m_UserAndGroupList)
      {
        var value = entry.Value;
        // Items get the current read-only state here because UpdateReadOnlyState only reaches
        // items already in the list box.
        value.ReadOnly = this.ReadOnly;
        items.Add(value);
      }

      items.Sort(UserAndGroupListItem.CreateComparer(true, true));

      foreach (UserAndGroupListItem item in items)
      {
        richListBoxUserAndGroups.Items.Add(item);
      }

      UpdateSelectedItem();
    }

    private void LoadAccessGroupsIfRequired()
    {
      if (m_AllAccessGroups == null)
      {
        m_AllAccessGroups = new Dictionary<Guid, Mivotor.Chromeleon.Common.UserManagement.Data.AccessGroup>();
        if (this.DesignMode)
          return;

        RegisterAccessGroups(LogonData.AllAccessGroups);
      }
    }

    private void LoadRolesIfRequired()
    {
      if (m_AllRoles == null)
      {
        m_AllRoles = new Dictionary<Guid, IRole>();
        if (!this.DesignMode)
          RegisterRoles(LogonData.AllRoles);

        // Roles that appear only in the ACL are added as well, so their entries still show up in
        // the grid. In design mode these are the only roles.
        this.AddRolesOfAceList();
      }
    }

    private void LoadUsersIfRequired()
    {
      if (m_AllUsers == null)
      {
        m_AllUsers = new Dictionary<Guid, UserData>();
        if (this.DesignMode)
          return;
        RegisterUsers(LogonData.UserList);
      }
    }

    private void RegisterAccessGroup(Mivotor.Chromeleon.Common.UserManagement.Data.AccessGroup ag)
    {
      if (ag == null)
        return;

      // Removing first lets a repeated Id replace the earlier object instead of making
      // Dictionary.Add throw. The last duplicate wins.
      if (m_AllAccessGroups.ContainsKey(ag.Id))
        m_AllAccessGroups.Remove(ag.Id);
      m_AllAccessGroups.Add(ag.Id, ag);
    }

    private void RegisterAccessGroups(IEnumerable<Mivotor.Chromeleon.Common.UserManagement.Data.AccessGroup> list)
    {
      if (list == null)
        return;

      foreach (var item in list)
      {
        RegisterAccessGroup(item);
      }
    }

    private void RegisterUser(UserData user)
    {
      if (user == null)
        return;

      if (m_AllUsers.ContainsKey(user.Id))
        m_AllUsers.Remove(user.Id);
      m_AllUsers.Add(user.Id, user);
    }

    private void RegisterUsers(IEnumerable<UserData> list)
    {
      if (list == null)
        return;

      foreach (var item in list)
      {
        RegisterUser(item);
      }
    }

    private void RegisterRole(IRole role)
    {
      if (role == null)
        return;

      if (m_AllRoles.ContainsKey(role.Id))
        m_AllRoles.Remove(role.Id);
      m_AllRoles.Add(role.Id, role);
    }

    private void RegisterRoles(IEnumerable<IRole> list)
    {
      if (list == null)
        return;

      foreach (var item in list)
      {
        RegisterRole(item);
      }
    }

    private void RegisterRoles(IEnumerable<Mivotor.Chromeleon.Common.UserManagement.Data.Role> list)
    {
      if (list == null)
        return;

      foreach (var item in list)
      {
        RegisterRole(item);
      }
    }

    private void AddRolesOfAceList()
    {
      if (m_UserAndGroupList == null)
        return;

      foreach (var kvp in m_UserAndGroupList)
      {
        var entry = kvp.Value;
        foreach (var ace in entry.Acl)
        {
          var role = ace.Role;
          if (!m_AllRoles.ContainsKey(role.Id))
            RegisterRole(role);
        }
      }
    }

    private RoleCheckBoxData FindOrCreateRoleCheckBoxData(IRole roleToFind)
    {
      foreach (var cbData in m_CheckData)
      {
        if (cbData.Role.Id == roleToFind.Id)
          return cbData;
      }

      var result = new RoleCheckBoxData();
      result.Role = roleToFind; // RoleName property is updated here, too.
      m_CheckData.Add(result);

      return result;
    }

    private static void GetAllowDeny(UserAndGroupListItem item, IRole role,
      out bool allow, out bool deny)
    {
      allow = false;
      deny = false;

      // With no item both flags stay false. Entries for other roles are skipped.
      if (item == null)
        return;

      foreach (var entry in item.Acl)
      {
        if (entry.Role.Id == role.Id)
        {
          switch (entry.EntryType)
          {
            case AccessControlEntryType.Allow:
              allow = true;
              break;

            case AccessControlEntryType.Deny:
              deny = true;
              break;
          }
        }
      }
    }

    /// <summary>
    /// Checks if the role is referenced in the current ACl.
    /// </summary>
    /// <param name="roleId">Role id which shold be checked.</param>
    /// <returns>True, if role is used in current ACL.</returns>
    private bool IsRoleInUse(Guid roleId)
    {
      if (m_UserAndGroupList == null)
        return false;

      foreach (var item in m_UserAndGroupList.Values)
      {
        if (item.Acl != null)
        {
          foreach (var entry in item.Acl)
          {
            if (entry.Role.Id == roleId)
              return true;
          }
        }
      }

      return false;
    }

    private void SetRoleCheckBoxes(UserAndGroupListItem item)
    {
      var oldVal = this.m_ChangingCheckValuesMyself;
      this.m_ChangingCheckValuesMyself = true;
      try
      {
        // A fresh list replaces the old one and is bound below. With no selected item the grid
        // ends up empty.
        this.m_CheckData = new BindingList<RoleCheckBoxData>();

        if (item != null)
        {
          // Roles of other org units stay listed when any identity in the ACL uses them, not just
          // the selected one, so existing entries can still be seen and cleared. With the filter
          // off every role is listed.
          foreach (var role in this.AllRoles)
          {
            // filter user can only edit roles which are of selected or common org unit
            // filter OrgUnits.
            if (!m_FilterOrgUnits
              || (role.GetOrgUnitId() == m_OrgUnitFilter)
              || (role.GetOrgUnitId() == OrgUnit.CommonOrgUnit.Id)
              || IsRoleInUse(role.Id))
            {
              var data = new RoleCheckBoxData();

              data.Role = role; // Rolename is updated here, too.

              bool allow, deny;
              GetAllowDeny(item, role, out allow, out deny);
              // If the ACL holds both an Allow and a Deny entry for this role, setting Deny second
              // clears Allow, so the grid shows only Deny. The ACL itself stays as it was until
              // the user clicks.
              data.Allow = allow;
              data.Deny = deny;

              this.m_CheckData.Add(data);
              // The handler is attached only after Allow and Deny have been loaded from the ACL,
              // so filling the grid raises no change that would be written back into the item's
              // entries.
              data.PropertyChanged += RoleCheckBoxData_PropertyChanged;
            }
          }
        }

        gridGroupingControlRoles.DataSource = this.m_CheckData;
      }
      finally
      {
        this.m_ChangingCheckValuesMyself = oldVal;
      }
    }

    private void UpdateSelectedItem()
    {
      var item = richListBoxUserAndGroups.SelectedItem as UserAndGroupListItem;
      // With no selection the first item is selected, so the grid shows some identity's roles
      // whenever the list is not empty.
      if ((item == null) && (richListBoxUserAndGroups.Items.Count > 0))
      {
        richListBoxUserAndGroups.SelectedIndex = 0;
        item = richListBoxUserAndGroups.SelectedItem as UserAndGroupListItem;
      }

      foreach (UserAndGroupListItem loopItem in richListBoxUserAndGroups.Items)
      {
        // Every item's Selected flag follows the list box selection, and the list is repainted to
        // show it.
        loopItem.Selected = (item == loopItem);
      }
      richListBoxUserAndGroups.Invalidate();
      this.SetRoleCheckBoxes(item);

      if (!string.IsNullOrEmpty(this.labelEmptyInfo.Text))
      {
        // Show message only if empty.
        this.labelEmptyInfo.Visible = richListBoxUserAndGroups.Items.Count == 0;
      }
      else
        labelEmptyInfo.Visible = false;
    }

    private void AddNewIdentityUI()
    {
      if (this.ReadOnly)
        return;

      using (SelectIdentityDialog dlg = new SelectIdentityDialog())
      {
        dlg.Owner = this.ParentForm;
        dlg.StartPosition = FormStartPosition.CenterParent;

        dlg.AllAccessGroups = this.AllAccessGroups;
        dlg.AllUsers = this.AllUsers;

        var result = dlg.ShowDialog();
        if (result != DialogResult.OK)
          return;

        var id = dlg.SelectedIdentity;
        if (id == null)
          return;

        // Each identity may appear only once, since the list is keyed by identity Id.
        if (m_UserAndGroupList.ContainsKey(id.Id))
        {
          MessageBox.Show(Properties.Resources.ERR_USER_OR_GROUP_ALREADY_IN_LIST);
          return;
        }

        // OK, add this identity...
        var newItem = new UserAndGroupListItem(id, this);

        // Allow all roles of the identity's own org unit.
        foreach (var role in this.AllRoles)
        {
          // A new identity starts with Allow on every role of its own org unit. If that org unit
          // has no roles, it is listed by IdentitiesWithoutRole.
          if (role.GetOrgUnitId() == id.GetOrgUnitId())
          {
            newItem.Acl.Add(new AccessControlEntry(
              id, role,
              Mivotor.Chromeleon.Common.UserManagement.AccessControl.AccessControlEntryType.Allow));
          }
        }
        m_UserAndGroupList.Add(id.Id, newItem);

        // The new item is appended, not sorted. Sorting happens only when SyncView rebuilds the
        // whole list.
        richListBoxUserAndGroups.Items.Add(newItem);

        richListBoxUserAndGroups.SelectedItem = newItem;

        // show our new item
        UpdateSelectedItem();
      }
    }

    private void UpdateReadOnlyState()
    {
      this.buttonAdvAddIdentity.Enabled = !ReadOnly;
      this.gridGroupingControlRoles.Enabled = !ReadOnly;

      foreach (UserAndGroupListItem item in richListBoxUserAndGroups.Items)
      {
        if (item != null)
          item.ReadOnly = ReadOnly;
      }
    }

    #region ChromeleonCom Support

    /// <summary>
    /// Tries to detect the identiy type.
    /// </summary>
    internal IdentityType TryDetectIdentityType(IIdentity identity)
    {
      LoadUsersIfRequired();
      // Users are checked before groups, so an Id found in both is reported as a user.
      if (m_AllUsers.ContainsKey(identity.Id))
        return IdentityType.User;

      LoadAccessGroupsIfRequired();
      if (m_AllAccessGroups.ContainsKey(identity.Id))
        return IdentityType.Group;

      return IdentityType.Unknown;
    }

    internal void RemoveIdentityFromAcl(Guid identityId)
    {
      if (m_UserAndGroupList == null)
        return;

      if (!m_UserAndGroupList.ContainsKey(identityId))
        return;

      var item = m_UserAndGroupList[identityId];
      m_UserAndGroupList.Remove(identityId);

      richListBoxUserAndGroups.Items.Remove(item);

      // If the removed item was selected, selection falls back to the first remaining item. With
      // no items left, the grid empties.
      UpdateSelectedItem();
    }

    #endregion

    #region Event Handlers

    /// <summary>
    /// Raises the SizeChanged event
    /// </summary>
    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      this.AdaptColumnWidth();
    }


    private void richListBoxUserAndGroups_SelectedIndexChanged(object sender, EventArgs e)
    {
      UpdateSelectedItem();
    }

    private void buttonAdvAddIdentity_Click(object sender, EventArgs e)
    {
      this.AddNewIdentityUI();
    }

    private void RoleCheckBoxData_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      var selItem = richListBoxUserAndGroups.SelectedItem as UserAndGroupListItem;
      if (selItem == null)
        return;

      var data = sender as RoleCheckBoxData;
      if (data == null)
        return;

      // Ticking Allow while Deny is ticked raises two events, so SetAccess runs twice: Allow set
      // to true, then Deny set to false. "RoleName" matches neither branch and is ignored.
      if (e.PropertyName == "Allow")
      {
        selItem.SetAccess(data.Role,
          AccessControlEntryType.Allow, data.Allow);
      }
      else if (e.PropertyName == "Deny")
      {
        selItem.SetAccess(data.Role,
          AccessControlEntryType.Deny, data.Deny);
      }
    }

    private void richListBoxUserAndGroups_KeyDown(object sender, KeyEventArgs e)
    {
      // Only a plain Delete key removes the entry. It is ignored while Shift, Ctrl or Alt is held.
      if ((e.Modifiers == 0) && (e.KeyCode == Keys.Delete))
        this.DeleteSelectedEntry();
    }
    #endregion
  }
}
