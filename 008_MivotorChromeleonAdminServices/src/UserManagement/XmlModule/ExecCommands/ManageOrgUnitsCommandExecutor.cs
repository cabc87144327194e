/*
 * Carries out one org-unit management command against the XML user module. Execute runs these
 * steps in a fixed order: validate, create, change, dismount, list unmounted folders, mount one
 * folder. Mounting reads an org unit's data from its folder. It resolves ID and name clashes with
 * the module's current objects by giving out fresh GUIDs or numbered names. Each object's before
 * and after state goes into two parallel serialization trees, which become the audit-trail
 * details. Changes are made through the module and flagged with its Mark…AsDirty calls, and
 * outputs build up in the Result created with the executor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.FileAccess;

using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Common.Serialization.Implementation;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.XmlModule.ExecCommands
{
  /// <summary>
  /// Each instance pairs one module with one command; the step methods share no state except
  /// Module, Command and the Result object they fill.
  /// </summary>
  class ManageOrgUnitsCommandExecutor
  {
    #region Construction

    /// <summary>
    /// Both arguments are required. Result starts as an empty ManageOrgUnitsResult, so steps that
    /// do nothing leave their result properties unset.
    /// </summary>
    public ManageOrgUnitsCommandExecutor(XmlCmUserModule module, ManageOrgUnitsCommand command)
    {
      if (module == null)
        throw new ArgumentNullException("module");
      if (command == null)
        throw new ArgumentNullException("command");
      m_Module = module;
      m_Command = command;
      m_Result = new ManageOrgUnitsResult();
    }

    #endregion


    #region Attributes

    private XmlCmUserModule m_Module;
    public XmlCmUserModule Module
    {
      get { return m_Module; }
    }

    private ManageOrgUnitsCommand m_Command;
    public ManageOrgUnitsCommand Command
    {
      get { return m_Command; }
    }

    private ManageOrgUnitsResult m_Result;
    public ManageOrgUnitsResult Result
    {
      get { return m_Result; }
    }

    #endregion


    #region Mount OrgUnit

    #region Conflicts

    /// <summary>
    /// Compares the folder's content with what the module already holds and stores the findings on
    /// ctx. The org unit can get both a SameId and a SameName entry. Each user, access group or
    /// role gets at most one entry, checked as SameId, then SameName, then (users only)
    /// ForbiddenName. A forbidden entry whose LastUserId equals the user's own ID is not a
    /// conflict, because that user is reclaiming its own old name.
    /// </summary>
    private void ComputeConflicts(MountOrgUnitContext ctx, CmUserOrgUnitData fileData)
    {
      List<MountConflict> conflicts = new List<MountConflict>();

      // When the file holds no OrgUnit, the one that CreateMountInfo built from the folder name is
      // checked instead.
      OrgUnit unitInFile = fileData.OrgUnit ?? ctx.MountInfo.OrgUnit;

      XmlModuleOrgUnitData existingUnitModuleData = Module.FindOrgUnitModuleData(unitInFile.Id);
      if (existingUnitModuleData != null)
        conflicts.Add(new MountConflict(MountConflict.ConflictType.SameId, unitInFile));

      OrgUnit existingUnit = Module.FindOrgUnit(unitInFile.Name);
      if (existingUnit != null)
        conflicts.Add(new MountConflict(MountConflict.ConflictType.SameName, unitInFile));

      if (fileData.Users != null)
      {
        foreach (FullUserData user in fileData.Users)
        {
          if (Module.FindUser(user.Id) != null)
            conflicts.Add(new MountConflict(MountConflict.ConflictType.SameId, user));
          else if (Module.FindUser(user.Name) != null)
            conflicts.Add(new MountConflict(MountConflict.ConflictType.SameName, user));
          else if (!Module.UserDatabasePoliciesOfCommonOrgUnit.AllowReuseUserNames)
          {
            ForbiddenUserNameEntry fune = Module.FindForbiddenUserNameEntry(user.Name);
            if (fune != null && fune.LastUserId != user.Id)
              conflicts.Add(new MountConflict(MountConflict.ConflictType.ForbiddenName, user));
          }
        }
      }

      if (fileData.AccessGroups != null)
      {
        foreach (AccessGroup ag in fileData.AccessGroups)
        {
          if (Module.FindAccessGroup(ag.Id) != null)
            conflicts.Add(new MountConflict(MountConflict.ConflictType.SameId, ag));
          else if (Module.FindAccessGroup(ag.Name) != null)
            conflicts.Add(new MountConflict(MountConflict.ConflictType.SameName, ag));
        }
      }

      if (fileData.Roles != null)
      {
        foreach (Role role in fileData.Roles)
        {
          if (Module.FindRole(role.Id) != null)
            conflicts.Add(new MountConflict(MountConflict.ConflictType.SameId, role));
          else if (Module.FindRole(role.Name) != null)
            conflicts.Add(new MountConflict(MountConflict.ConflictType.SameName, role));
        }
      }
      // Stored as null rather than an empty list when nothing clashes, so callers test for null.
      ctx.MountConflicts = (conflicts.Count > 0) ? conflicts : null;
    }

    #endregion


    #region Helpers to create mount context and unique names

    /// <summary>
    /// ComputeConflicts needs ctx.MountInfo set first, because it falls back to MountInfo.OrgUnit
    /// when the file has no OrgUnit.
    /// </summary>
    private MountOrgUnitContext CreateMountOrgUnitContext(OrgUnitMountInfo mountInfo, CmUserOrgUnitData fileContent)
    {
      MountOrgUnitContext context = new MountOrgUnitContext();

      context.MountInfo = mountInfo;
      ComputeConflicts(context, fileContent);

      return context;
    }

    /// <summary>
    /// Borrows the OrgUnit ID of the first user, else the first access group, else the first role.
    /// Each foreach returns on its first element. Example: no users and two groups gives the first
    /// group's OrgUnit. A null or fully empty fileContent gets a fresh GUID.
    /// </summary>
    private static Guid TryGetOrgUnitId(CmUserOrgUnitData fileContent)
    {
      if (fileContent == null)
        return Guid.NewGuid();

      Guid id;

      if (fileContent.Users != null)
      {
        foreach (FullUserData user in fileContent.Users)
        {
          id = user.OrgUnit;
          return id;
        }
      }

      if (fileContent.AccessGroups != null)
      {
        foreach (AccessGroup ag in fileContent.AccessGroups)
        {
          id = ag.OrgUnit;
          return id;
        }
      }

      if (fileContent.Roles != null)
      {
        foreach (Role role in fileContent.Roles)
        {
          id = role.OrgUnit;
          return id;
        }
      }

      return Guid.NewGuid();
    }

    /// <summary>
    /// Used when scanning folders. If the file lacks its own OrgUnit, one is made with the borrowed
    /// or fresh ID, the folder name as its name, and a null third argument.
    /// </summary>
    private OrgUnitMountInfo CreateMountInfo(CmUserOrgUnitData fileContent, string directoryName)
    {
      if (fileContent.OrgUnit == null)
      {
        Guid orgUnitId = TryGetOrgUnitId(fileContent);
        return new OrgUnitMountInfo(new OrgUnit(orgUnitId, directoryName, null), directoryName);
      }
      return new OrgUnitMountInfo(fileContent.OrgUnit, directoryName);
    }

    #endregion


    #region Helpers to find existing names

    /// <summary>
    /// Deferred LINQ: each enumeration reads Module.OrgUnits again, so it sees units added since it
    /// was obtained.
    /// </summary>
    private IEnumerable<string> AllOrgUnitNames
    {
      get
      {
        return Module.OrgUnits.Cast<OrgUnit>().Select(unit => unit.Name);
      }
    }

    /// <summary>
    /// Unlike the other name helpers this builds a list at once. It adds forbidden user names when
    /// reuse is disallowed, so CreateNewName never produces a name that is still blocked.
    /// </summary>
    private IEnumerable<string> AllUserNames
    {
      get
      {
        List<string> userNames = new List<string>(Module.Users.Cast<UserData>().Select(user => user.Name));
        if (!Module.UserDatabasePoliciesOfCommonOrgUnit.AllowReuseUserNames)
          userNames.AddRange(Module.ForbiddenUserNames.Cast<ForbiddenUserNameEntry>().Select(entry => entry.UserName));
        return userNames;
      }
    }

    private IEnumerable<string> AllAccessGroupNames
    {
      get
      {
        return Module.AccessGroups.Cast<AccessGroup>().Select(ag => ag.Name);
      }
    }

    private IEnumerable<string> AllRoleNames
    {
      get
      {
        return Module.Roles.Cast<Role>().Select(role => role.Name);
      }
    }

    #endregion


    #region Helpers to create unique names

    /// <summary>
    /// Linear scan, case-insensitive with invariant culture, so "Lab" and "LAB" count as the same
    /// name.
    /// </summary>
    private static bool IsNameInUse(string name, IEnumerable<string> namesInUse)
    {
      foreach (string nm in namesInUse)
      {
        if (name.Equals(nm, StringComparison.InvariantCultureIgnoreCase))
          return true;
      }
      return false;
    }

    /// <summary>
    /// Appends or bumps a numeric suffix until the result is free. Example: "Lab" tries "Lab.1",
    /// "Lab.2", … ; "Lab.3" drops the suffix and starts at "Lab.4"; "Lab.x" keeps the whole base
    /// and tries "Lab.x.1". A null or empty base becomes "Name".
    /// </summary>
    private static string CreateNewName(string nameBase, IEnumerable<string> namesInUse)
    {
      if (string.IsNullOrEmpty(nameBase))
        nameBase = "Name";

      int startCount = 1;

      int pos = nameBase.LastIndexOf('.');
      // pos > 0 means a dot at index 0 is never read as a suffix separator, so ".5" gives ".5.1".
      if (pos > 0)
      {
        string strCount = nameBase.Substring(pos + 1);
        int prevCount;
        if (int.TryParse(strCount, out prevCount))
        {
          startCount = prevCount + 1;
          nameBase = nameBase.Substring(0, pos);
        }
      }
      string newName;
      do
      {
        newName = nameBase + "." + startCount.ToString();
        startCount++;
      } while (IsNameInUse(newName, namesInUse));

      return newName;
    }

    /// <summary>
    /// Returns null when the unit has no module data or no mount info, rather than throwing.
    /// </summary>
    private string GetFolderName(Guid orgUnitId)
    {
      XmlModuleOrgUnitData orgUnitModuleData = Module.FindOrgUnitModuleData(orgUnitId);
      if (orgUnitModuleData == null)
        return null;
      OrgUnitMountInfo mountInfo = orgUnitModuleData.MountInfo;
      if (mountInfo == null)
        return null;
      return mountInfo.DirectoryName;
    }

    /// <summary>
    /// Renames the unit's directory under the user-management root to a free name derived from the
    /// unit, then records the new name in fresh mount info. The rename happens before the mount
    /// info is replaced, so if it throws, the mount info still names the old folder. Any exception
    /// is logged and yields null, and ManageOrgUnits_Change then keeps the old folder name.
    /// </summary>
    private string ChangeOrgUnitFolderAccordingNewName(OrgUnit unit)
    {
      if (unit == null)
        return null;

      try
      {
        XmlModuleOrgUnitData orgUnitModuleData = Module.FindOrgUnitModuleData(unit.Id);
        OrgUnitMountInfo currentMountInfo = orgUnitModuleData.MountInfo;

        string parentFolder = CmUserFileAccess.UserManagementRootFolder;
        string oldFolderName = currentMountInfo.DirectoryName;
        string newFolderName = CmUserFileAccess.GetFreeDirectoryNameFor(unit);
        CmUserFileAccess.FileAccessLayer.RenameDirectory(parentFolder, oldFolderName, newFolderName);
        orgUnitModuleData.MountInfo = new OrgUnitMountInfo(unit, newFolderName);
        return newFolderName;
      }
      catch (Exception ex)
      {
        XmlCmUserModule.Log.Error("Error changing org unit folder of \"" + unit.Name + "\".", ex);
        return null;
      }
    }

    #endregion


    #region Mount OrgUnit - OrgUnit

    /// <summary>
    /// Settles the org unit's identity before its members are mounted. A registered ID is replaced
    /// with a new GUID, and a used name gets a numbered suffix. Both changes alter the OrgUnit
    /// object in place. The old tree gets the original ID and name, the new tree the adjusted ones.
    /// Description and folder are written the same to both. Example: mounting "QC" while "qc"
    /// exists gives "QC.1".
    /// </summary>
    private XmlModuleOrgUnitData MountOrgUnit_OrgUnit(MountOrgUnitContext mountContext, CmUserOrgUnitData fileContent,
      ICmFormattedSerializationTarget oldOrgUnitTarget, ICmFormattedSerializationTarget newOrgUnitTarget)
    {
      OrgUnit origOrgUnit = (fileContent.OrgUnit != null) ? fileContent.OrgUnit : mountContext.MountInfo.OrgUnit;

      Guid origOrgUnitId = origOrgUnit.Id;
      XmlModuleOrgUnitData existingUnitModuleData = Module.FindOrgUnitModuleData(origOrgUnitId);
      bool thereIsAnOrgUnitWithSameIdRegistered = existingUnitModuleData != null;
      if (thereIsAnOrgUnitWithSameIdRegistered)
        origOrgUnit.Id = Guid.NewGuid();

      oldOrgUnitTarget.WriteProperty("OrgUnitId", origOrgUnitId.ToString());
      newOrgUnitTarget.WriteProperty("OrgUnitId", origOrgUnit.Id.ToString());

      // Make sure that no other org unit with same name exists
      IEnumerable<string> existingOrgUnitNames = AllOrgUnitNames;

      string orgUnitName = origOrgUnit.Name;
      // The incoming unit is not registered yet, so its own name is not among AllOrgUnitNames.
      bool orgUnitNameIsInUse = IsNameInUse(orgUnitName, AllOrgUnitNames);
      if (orgUnitNameIsInUse)
        origOrgUnit.Name = CreateNewName(orgUnitName, AllOrgUnitNames);

      oldOrgUnitTarget.WriteProperty("OrgUnitName", orgUnitName);
      newOrgUnitTarget.WriteProperty("OrgUnitName", origOrgUnit.Name);

      oldOrgUnitTarget.WriteProperty("OrgUnitDescription", origOrgUnit.Description);
      newOrgUnitTarget.WriteProperty("OrgUnitDescription", origOrgUnit.Description);

      oldOrgUnitTarget.WriteProperty("OrgUnitFolder", mountContext.MountInfo.DirectoryName);
      newOrgUnitTarget.WriteProperty("OrgUnitFolder", mountContext.MountInfo.DirectoryName);

      // Replaced so the user, group and role steps that follow read the possibly new ID from
      // mountContext.MountInfo.OrgUnit.
      mountContext.MountInfo = new OrgUnitMountInfo(origOrgUnit, mountContext.MountInfo.DirectoryName);

      XmlModuleOrgUnitData orgUnitModuleData = new XmlModuleOrgUnitData(mountContext.MountInfo);

      // The unit's policies are built from the file's policies, not from the module's.
      UserDatabasePolicies udp = new UserDatabasePolicies(fileContent.UserDatabasePolicies);
      orgUnitModuleData.UserDatabasePolicies = udp;

      // Registered only after ID and name have been settled.
      Module.AddOrgUnitModule(orgUnitModuleData);

      return orgUnitModuleData;
    }

    #endregion

    #region Mount OrgUnit - Users

    /// <summary>
    /// Adds the file's users to the module. A user whose ID already exists is skipped entirely: it
    /// is not added, and its new-tree entry stays empty. For the others, a name clash gives a
    /// numbered name. When reuse is disallowed, a forbidden entry for the name is removed if it
    /// belongs to this same user ID; otherwise the user is renamed. When reuse is allowed, any
    /// forbidden entry for the name is dropped.
    /// </summary>
    private void MountOrgUnit_Users(MountOrgUnitContext mountContext, CmUserOrgUnitData fileContent,
      ICmFormattedSerializationTarget oldUsersTarget, ICmFormattedSerializationTarget newUsersTarget, IUserObjectNameResolver userObjectNameResolver)
    {
      if (fileContent.Users == null)
        return;
      OrgUnit unit = mountContext.MountInfo.OrgUnit;
      foreach (FullUserData user in fileContent.Users)
      {
        string origId = user.Id.ToString();
        // Both sub-objects are keyed by the original name and ID, so old and new entries line up
        // even after a rename.
        ICmFormattedSerializationTarget oldUserTarget = oldUsersTarget.AddSubObjectNotLocalizable(user.Name, typeof(FullUserData).Name, origId);
        ICmFormattedSerializationTarget newUserTarget = newUsersTarget.AddSubObjectNotLocalizable(user.Name, typeof(FullUserData).Name, origId);

        // Write the original user data to the old target
        FullUserData clone = new FullUserData(user);
        // The clone is written because the user object itself is renamed and reassigned below, and
        // the old tree must show the file's state.
        clone.WriteTo(oldUserTarget, userObjectNameResolver);

        // Merge
        UserData existingUser = Module.FindUser(user.Id);
        if (existingUser == null)
        {
          UserData existingUserWithSameName = Module.FindUser(user.Name);
          if (existingUserWithSameName != null)
          {
            string origName = user.Name;
            // AllUserNames also holds forbidden names when reuse is disallowed, so the new name
            // avoids them too.
            user.Name = CreateNewName(origName, AllUserNames);
          }
          else if (!Module.UserDatabasePoliciesOfCommonOrgUnit.AllowReuseUserNames)
          {
            ForbiddenUserNameEntry fune = Module.FindForbiddenUserNameEntry(user.Name);
            if (fune != null)
            {
              if (user.Id == fune.LastUserId)
              {
                // The returning user reclaims its own blocked name, so the entry is removed and
                // management data is flagged for saving.
                Module.RemoveForbiddenUserNameEntry(user.Name);
                Module.MarkManagementDataAsDirty();
              }
              else
              {
                // use another user name
                string origName = user.Name;
                user.Name = CreateNewName(origName, AllUserNames);
              }
            }
          }
          else
          {
            // Management data is flagged only when an entry was actually removed.
            bool removedFune = Module.RemoveForbiddenUserNameEntry(user.Name);
            if (removedFune)
              Module.MarkManagementDataAsDirty();
          }
          // unit.Id may be the fresh GUID given out in MountOrgUnit_OrgUnit, not the ID stored in
          // the file.
          user.OrgUnit = unit.Id;
          Module.AddUser(user);

          // Write the modified user data to the new target
          user.WriteTo(newUserTarget, userObjectNameResolver);
        }
      }
    }

    #endregion

    #region Mount OrgUnit - Roles

    /// <summary>
    /// Same merge pattern as for users, without forbidden-name handling. A role whose ID exists is
    /// skipped, and a clashing name gets a numbered suffix. Roles run after access groups in
    /// MountOrgUnit.
    /// </summary>
    private void MountOrgUnit_Roles(MountOrgUnitContext mountContext, CmUserOrgUnitData fileContent,
      ICmFormattedSerializationTarget oldRolesTarget, ICmFormattedSerializationTarget newRolesTarget, IUserObjectNameResolver userObjectNameResolver)
    {
      if (fileContent.Roles == null)
        return;
      OrgUnit unit = mountContext.MountInfo.OrgUnit;
      foreach (Role role in fileContent.Roles)
      {
        string origId = role.Id.ToString();
        ICmFormattedSerializationTarget oldRoleTarget = oldRolesTarget.AddSubObjectNotLocalizable(role.Name, typeof(Role).Name, origId);
        ICmFormattedSerializationTarget newRoleTarget= newRolesTarget.AddSubObjectNotLocalizable(role.Name, typeof(Role).Name, origId);

        // Write the original role data to the old target
        Role clone = new Role(role);
        // The clone keeps the file's state for the old tree before the role is renamed or
        // reassigned.
        clone.WriteTo(oldRoleTarget, userObjectNameResolver);

        // Merge
        Role existingRole = Module.FindRole(role.Id);
        if (existingRole == null)
        {
          Role roleWithSameName = Module.FindRole(role.Name);
          if (roleWithSameName != null)
          {
            string origName = role.Name;
            role.Name = CreateNewName(origName, AllRoleNames);
          }

          // Moves the role to the mounted unit's current ID before it is added.
          role.OrgUnit = unit.Id;
          Module.AddRole(role);

          // Write the modified role data to the new target
          role.WriteTo(newRoleTarget, userObjectNameResolver);
        }
      }
    }

    #endregion

    #region Mount OrgUnit - AccessGroups

    /// <summary>
    /// Same merge pattern as for roles. Existing IDs are skipped and clashing names are numbered.
    /// </summary>
    private void MountOrgUnit_AccessGroups(MountOrgUnitContext mountContext, CmUserOrgUnitData fileContent,
      ICmFormattedSerializationTarget oldGroupsTarget, ICmFormattedSerializationTarget newGroupsTarget, IUserObjectNameResolver userObjectNameResolver)
    {
      if (fileContent.AccessGroups == null)
        return;
      OrgUnit unit = mountContext.MountInfo.OrgUnit;
      foreach (AccessGroup ag in fileContent.AccessGroups)
      {
        string origId = ag.Id.ToString();
        ICmFormattedSerializationTarget oldGroupTarget = oldGroupsTarget.AddSubObjectNotLocalizable(ag.Name, typeof(AccessGroup).Name, origId);
        ICmFormattedSerializationTarget newGroupTarget = newGroupsTarget.AddSubObject(ag.Name, typeof(AccessGroup).Name, origId);

        // Write the original AG data to the old target
        AccessGroup clone = new AccessGroup(ag);
        // Written from a clone so that renaming ag below does not change what the old tree shows.
        clone.WriteTo(oldGroupTarget, userObjectNameResolver);

        // Merge
        AccessGroup existingGroup = Module.FindAccessGroup(ag.Id);
        if (existingGroup == null)
        {
          AccessGroup agWithSameName = Module.FindAccessGroup(ag.Name);
          if (agWithSameName != null)
          {
            string origName = ag.Name;
            ag.Name = CreateNewName(origName, AllAccessGroupNames);
          }

          ag.OrgUnit = unit.Id;
          Module.AddAccessGroup(ag);

          // Write the modified AG data to the new target
          ag.WriteTo(newGroupTarget, userObjectNameResolver);
        }
      }
    }

    #endregion


    #region Mount OrgUnit Main Methods

    /// <summary>
    /// Starts from the module's default resolver. When file content is given, it also adds the
    /// file's org unit, users, groups and roles, so WriteTo can resolve objects that are not yet in
    /// the module. Dismount passes nothing because everything is already in the module.
    /// </summary>
    private UserObjectNameResolver CreateNameResolver(CmUserOrgUnitData fileContent = null)
    {
      UserObjectNameResolver result = Module.CreateDefaultNameResolver();

      if (fileContent != null)
      {
        result.AddOrgUnits(new OrgUnit[] { fileContent.OrgUnit });

        if (fileContent.Users != null)
          result.AddUsers(fileContent.Users);

        if (fileContent.AccessGroups != null)
          result.AddAccessGroups(fileContent.AccessGroups);

        if (fileContent.Roles != null)
          result.AddRoles(fileContent.Roles);
      }

      return result;
    }

    /// <summary>
    /// Reads the folder's content, binary form first and then the other form, and throws if neither
    /// yields data. The org unit step must run first, because users, groups and roles take their
    /// unit ID from the mount info it replaces. Both trees end up with OrgUnit holding Users,
    /// AccessGroups and Roles, and they form the audit record's old and new versions.
    /// </summary>
    private void MountOrgUnit(MountOrgUnitContext mountContext)
    {
      CmUserOrgUnitData fileContent = CmUserFileAccess.ReadOrgUnitDataBinary(mountContext.MountInfo);
      if (fileContent == null)
        fileContent = CmUserFileAccess.ReadOrgUnitData(mountContext.MountInfo);
      if (fileContent == null)
        throw new Mivotor.Chromeleon.Common.UserManagement.Core.UserManagementException(String.Format(System.Globalization.CultureInfo.CurrentCulture,
          UserManagementResources.ERR_NO_ORGUNIT_FOUND_IN_FOLDER_1,
          CmUserFileAccess.GetOrgUnitFolderPathName(mountContext.MountInfo)));

      // Built from the file's objects before the merge steps rename or reassign any of them.
      UserObjectNameResolver userObjectNameResolver = CreateNameResolver(fileContent);

      CmUnifiedDataWriter oldContentRoot = new CmUnifiedDataWriter();
      CmUnifiedDataWriter newContentRoot = new CmUnifiedDataWriter();

      ICmFormattedSerializationTarget oldOrgUnitTarget = oldContentRoot.Target.AddSubObject("OrgUnit", typeof(OrgUnit).Name);
      ICmFormattedSerializationTarget newOrgUnitTarget = newContentRoot.Target.AddSubObject("OrgUnit", typeof(OrgUnit).Name);

      XmlModuleOrgUnitData orgUnitModuleData = MountOrgUnit_OrgUnit(mountContext, fileContent, oldOrgUnitTarget, newOrgUnitTarget);


      ICmFormattedSerializationTarget oldUsersTarget = oldOrgUnitTarget.AddSubObject("Users", typeof(IEnumerable<FullUserData>).Name);
      ICmFormattedSerializationTarget newUsersTarget = newOrgUnitTarget.AddSubObject("Users", typeof(IEnumerable<FullUserData>).Name);

      MountOrgUnit_Users(mountContext, fileContent, oldUsersTarget, newUsersTarget, userObjectNameResolver);


      ICmFormattedSerializationTarget oldGroupsTarget = oldOrgUnitTarget.AddSubObject("AccessGroups", typeof(IEnumerable<AccessGroup>).Name);
      ICmFormattedSerializationTarget newGroupsTarget = newOrgUnitTarget.AddSubObject("AccessGroups", typeof(IEnumerable<AccessGroup>).Name);

      MountOrgUnit_AccessGroups(mountContext, fileContent, oldGroupsTarget, newGroupsTarget, userObjectNameResolver);


      ICmFormattedSerializationTarget oldRolesTarget = oldOrgUnitTarget.AddSubObject("Roles", typeof(IEnumerable<Role>).Name);
      ICmFormattedSerializationTarget newRolesTarget = newOrgUnitTarget.AddSubObject("Roles", typeof(IEnumerable<Role>).Name);

      MountOrgUnit_Roles(mountContext, fileContent, oldRolesTarget, newRolesTarget, userObjectNameResolver);


      // The record names the unit by its possibly renamed name and notes the folder the unit was
      // mounted from.
      AdminAuditTrailRecord record = Module.CreateAuditTrailRecordFromCommand(Command, null);
      record.Operation = "MountedOrgUnit";
      record.AffectedObject = orgUnitModuleData.OrgUnit.Name;
      record.AdditionalInformation = mountContext.MountInfo.DirectoryName;

      DetailsPair details = new DetailsPair();
      details.OriginalVersion = oldContentRoot.RootNode;
      details.ChangedVersion = newContentRoot.RootNode;
      record.SetDetails(details);

      // Filed with both the mounted unit's ID and the common org unit's ID.
      Module.AddAuditTrail(orgUnitModuleData.Id, OrgUnit.CommonOrgUnit.Id, "Organizational Unit", record);
    }

    #endregion

    #endregion


    #region Create

    /// <summary>
    /// Runs before any change, so a failed check throws before Execute creates, changes or
    /// dismounts anything. New units must not share a name with an existing unit. Changed units
    /// must have a valid ID, and may only match their own name. A non-empty dismount ID must be
    /// valid.
    /// </summary>
    private void ManageOrgUnits_CheckCommand()
    {
      // Check for new names of all created org units        
      if (Command.Create != null)
      {
        foreach (OrgUnit orgUnitCreate in Command.Create)
        {
          OrgUnit existingSameName = Module.FindOrgUnit(orgUnitCreate.Name);
          if (existingSameName != null)
            throw new UserManagementException(String.Format(UserManagementResources.ERR_DUPLICATE_ORGUNIT_NAME_1, orgUnitCreate.Name), UserManagementErrorCode.DuplicateOrgUnitName);
        }
      }

      if (Command.Change != null)
      {
        foreach (OrgUnit command in Command.Change)
        {
          Module.CheckValidOrgUnitId(command.Id);
          OrgUnit existingSameName = Module.FindOrgUnit(command.Name);
          // Matching only itself lets a change keep the unit's current name.
          if ((existingSameName != null) && (existingSameName.Id != command.Id))
            throw new UserManagementException(String.Format(UserManagementResources.ERR_DUPLICATE_ORGUNIT_NAME_1, command.Name), UserManagementErrorCode.DuplicateOrgUnitName);
        }
      }

      if (Command.DismountOrgUnit != Guid.Empty)
        Module.CheckValidOrgUnitId(Command.DismountOrgUnit);
    }

    /// <summary>
    /// For each requested unit: a fresh ID, a free folder name, folder initialisation,
    /// registration, an audit record, and dirty flags. The audit details have an empty old tree and
    /// the new unit plus folder in the new tree.
    /// </summary>
    private void ManageOrgUnits_Create()
    {
      if (Command.Create == null)
        return;

      foreach (OrgUnit unit in Command.Create)
      {
        // For security reasons always create new IDs even if user specified some
        unit.Id = Guid.NewGuid();

        // Create folder
        string folderName = CmUserFileAccess.GetFreeDirectoryNameFor(unit);
        // The folder name comes from the unit after its ID was replaced, so
        // GetFreeDirectoryNameFor sees the final unit.
        OrgUnitMountInfo mountInfo = new OrgUnitMountInfo(unit, folderName);
        CmUserFileAccess.InitializeNewOrgUnitFolder(mountInfo);

        // Mount new org unit
        XmlModuleOrgUnitData orgUnitModuleData = new XmlModuleOrgUnitData(mountInfo);
        Module.AddOrgUnitModule(orgUnitModuleData);

        // Add audit trail
        AdminAuditTrailRecord record = Module.CreateAuditTrailRecordFromCommand(Command, null);
        record.Operation = "CreatedOrgUnit";
        record.AdditionalInformation = folderName;
        record.AffectedObject = unit.Name;
        record.SetDetails(CreateCreationDetails(mountInfo));
        Module.AddAuditTrail(orgUnitModuleData.Id, OrgUnit.CommonOrgUnit.Id, "Organizational Unit", record);

        // Make sure that data is saved
        Module.MarkOrgUnitDataAsDirty(unit.Id);
        Module.MarkGlobalPoliciesDataAsDirty(unit.Id);
        Module.MarkCoreDataAsDirty();
      }
    }

    #endregion

    #region Change

    /// <summary>
    /// Applies the new name and description to each existing unit; IDs the module cannot find are
    /// skipped. Before any change it clones the unit and records its folder, for the audit's old
    /// version. The folder is renamed only when the name changes beyond letter case, and a failed
    /// rename keeps the old folder. Core data is flagged once after the loop, even for an empty
    /// list.
    /// </summary>
    private void ManageOrgUnits_Change()
    {
      if (Command.Change == null)
        return;

      foreach (OrgUnit unit in Command.Change)
      {
        OrgUnit origUnit = Module.FindOrgUnit(unit.Id);
        if (origUnit != null)
        {
          OrgUnit origOrgUnitClone = new OrgUnit(origUnit);
          string origFolderName = GetFolderName(unit.Id);

          bool nameOnlyChanged = false;
          // Example: "Lab"→"lab" leaves the flag false and the folder untouched, while
          // "Lab"→"Lab2" sets it and renames the folder.
          if (origUnit.Name != unit.Name)
            nameOnlyChanged = !origUnit.Name.Equals(unit.Name, StringComparison.InvariantCultureIgnoreCase);
          origUnit.Name = unit.Name;
          origUnit.Description = unit.Description;

          string newFolderName = origFolderName;
          if (nameOnlyChanged)
          {
            newFolderName = ChangeOrgUnitFolderAccordingNewName(origUnit);
            if (newFolderName == null)
              newFolderName = origFolderName;
          }
          Module.MarkOrgUnitDataAsDirty(origUnit.Id);
          // The audit-trail manager is told only when the folder name really changed, not when the
          // rename failed or was skipped.
          if (origFolderName != newFolderName)
            Module.AuditTrailManager.OnOrgUnitFolderChanged(origUnit.Id);

          // Add audit trail
          AdminAuditTrailRecord record = Module.CreateAuditTrailRecordFromCommand(Command, null);
          record.Operation = "ChangedOrgUnit";
          record.AffectedObject = unit.Name;
          record.AdditionalInformation = newFolderName;

          CmUnifiedDataWriter oldContentRoot = new CmUnifiedDataWriter();
          CmUnifiedDataWriter newContentRoot = new CmUnifiedDataWriter();

          ICmFormattedSerializationTarget oldOrgUnitTarget = oldContentRoot.Target.AddSubObject("OrgUnit", typeof(OrgUnit).Name);
          origOrgUnitClone.WriteTo(oldOrgUnitTarget, false);
          oldOrgUnitTarget.WriteProperty("OrgUnitFolder", origFolderName);

          ICmFormattedSerializationTarget newOrgUnitTarget = newContentRoot.Target.AddSubObject("OrgUnit", typeof(OrgUnit).Name);
          origUnit.WriteTo(newOrgUnitTarget, false);
          newOrgUnitTarget.WriteProperty("OrgUnitFolder", newFolderName);

          DetailsPair details = new DetailsPair();
          details.OriginalVersion = oldContentRoot.RootNode;
          details.ChangedVersion = newContentRoot.RootNode;
          record.SetDetails(details);

          // Unlike create, mount and dismount, this is filed under the changed unit's ID alone.
          Module.AddAuditTrail(unit.Id, "Organizational Unit", record);
        }
      }

      // Make sure that data is saved
      Module.MarkCoreDataAsDirty();
    }

    #endregion


    #region Dismount

    /// <summary>
    /// Builds the audit details for a dismount. The old tree holds the unit, its folder and every
    /// user, access group and role whose OrgUnit matches. The new tree holds only the empty
    /// containers. It reads the module's collections, so it must run before they are filtered. The
    /// parameter is a unit's module data, not the executor's Module.
    /// </summary>
    private DetailsPair CreateDismountDetails(XmlModuleOrgUnitData module)
    {
      OrgUnit unit = module.OrgUnit;
      Guid unitId = unit.Id;
      OrgUnitMountInfo mountInfo = module.MountInfo;

      UserObjectNameResolver userObjectNameResolver = CreateNameResolver();

      CmUnifiedDataWriter oldContentRoot = new CmUnifiedDataWriter();
      CmUnifiedDataWriter newContentRoot = new CmUnifiedDataWriter();

      // OrgUnit
      ICmFormattedSerializationTarget oldOrgUnitTarget = oldContentRoot.Target.AddSubObject("OrgUnit", typeof(OrgUnit).Name);
      ICmFormattedSerializationTarget newOrgUnitTarget = newContentRoot.Target.AddSubObject("OrgUnit", typeof(OrgUnit).Name);
      unit.WriteTo(oldOrgUnitTarget, true);
      oldOrgUnitTarget.WriteProperty("OrgUnitFolder", mountInfo.DirectoryName);

      // Users
      ICmFormattedSerializationTarget oldUsersTarget = oldOrgUnitTarget.AddSubObject("Users", typeof(IEnumerable<FullUserData>).Name);
      newOrgUnitTarget.AddSubObject("Users", typeof(IEnumerable<FullUserData>).Name); // Dummy to keep structure of target as minimum the same

      // Users are read as FullUserData here, the same as in ManageOrgUnits_Dismount.
      List<FullUserData> users = new List<FullUserData>(Module.Users.Cast<FullUserData>().Where(user => user.OrgUnit == unitId));
      foreach (FullUserData user in users)
      {
        ICmFormattedSerializationTarget oldUserTarget = oldUsersTarget.AddSubObjectNotLocalizable(user.Name, typeof(FullUserData).Name);
        user.WriteTo(oldUserTarget, userObjectNameResolver);
      }

      // Access Groups
      ICmFormattedSerializationTarget oldGroupsTarget = oldOrgUnitTarget.AddSubObject("AccessGroups", typeof(IEnumerable<AccessGroup>).Name);
      newOrgUnitTarget.AddSubObject("AccessGroups", typeof(IEnumerable<AccessGroup>).Name); // Dummy to keep structure of target as minimum the same

      List<AccessGroup> agGroups = new List<AccessGroup>(Module.AccessGroups.Cast<AccessGroup>().Where(ag => ag.OrgUnit == unitId));
      foreach (AccessGroup ag in agGroups)
      {
        ICmFormattedSerializationTarget oldGroupTarget = oldGroupsTarget.AddSubObjectNotLocalizable(ag.Name, typeof(AccessGroup).Name);
        ag.WriteTo(oldGroupTarget, userObjectNameResolver);
      }

      // Roles
      ICmFormattedSerializationTarget oldRolesTarget = oldOrgUnitTarget.AddSubObject("Roles", typeof(IEnumerable<Role>).Name);
      newOrgUnitTarget.AddSubObject("Roles", typeof(IEnumerable<Role>).Name);  // Dummy to keep structure of target as minimum the same

      List<Role> roles = new List<Role>(Module.Roles.Cast<Role>().Where(role => role.OrgUnit == unitId));
      foreach (Role role in roles)
      {
        ICmFormattedSerializationTarget oldRoleTarget = oldRolesTarget.AddSubObjectNotLocalizable(role.Name, typeof(Role).Name);
        role.WriteTo(oldRoleTarget, userObjectNameResolver);
      }

      return new DetailsPair()
      {
        OriginalVersion = oldContentRoot.RootNode,
        ChangedVersion = newContentRoot.RootNode
      };
    }

    /// <summary>
    /// Mirror image of the dismount details: the old tree holds only an empty OrgUnit node, and the
    /// new tree holds the unit and its folder.
    /// </summary>
    private DetailsPair CreateCreationDetails(OrgUnitMountInfo mountInfo)
    {
      OrgUnit orgUnit = mountInfo.OrgUnit;

      CmUnifiedDataWriter oldContentRoot = new CmUnifiedDataWriter();
      CmUnifiedDataWriter newContentRoot = new CmUnifiedDataWriter();

      oldContentRoot.Target.AddSubObject("OrgUnit", typeof(OrgUnit).Name);
      ICmFormattedSerializationTarget newOrgUnitTarget = newContentRoot.Target.AddSubObject("OrgUnit", typeof(OrgUnit).Name);
      orgUnit.WriteTo(newOrgUnitTarget, true);
      newOrgUnitTarget.WriteProperty("OrgUnitFolder", mountInfo.DirectoryName);

      return new DetailsPair()
      {
        OriginalVersion = oldContentRoot.RootNode,
        ChangedVersion = newContentRoot.RootNode
      };
    }

    /// <summary>
    /// Removes one unit and all its users, roles and access groups from the module. Dirty data is
    /// saved first, so the unit's folder keeps its latest state. Forbidden-name entries and the
    /// audit details are both taken from the module before the collections are filtered. After the
    /// removal those users would no longer be found.
    /// </summary>
    private void ManageOrgUnits_Dismount()
    {
      Guid unitId = Command.DismountOrgUnit;
      if (unitId == Guid.Empty)
        return;

      XmlModuleOrgUnitData orgUnitModuleData = Module.GetOrgUnitModuleData(unitId);
      OrgUnit unit = orgUnitModuleData.OrgUnit;

      // Save all changes beforehand
      Module.SaveAllDirtyDataOfOrgUnit(unitId);

      // Remove data
      List<ForbiddenUserNameEntry> forbiddenNames = new List<ForbiddenUserNameEntry>(Module.Users.Cast<FullUserData>().Where(user => user.OrgUnit == unit.Id).Select(user => new ForbiddenUserNameEntry(user, ForbiddenUserNameEntry.EntryType.UserDeleted, unit.Name)));

      // Audit trail
      AdminAuditTrailRecord record = Module.CreateAuditTrailRecordFromCommand(Command, null);
      record.Operation = "DismountedOrgUnit";
      record.AffectedObject = unit.Name;
      record.AdditionalInformation = orgUnitModuleData.MountInfo.DirectoryName;
      record.SetDetails(CreateDismountDetails(orgUnitModuleData));
      Module.AddAuditTrail(unit.Id, OrgUnit.CommonOrgUnit.Id, "Organizational Unit", record);

      // Each collection is reassigned to the deferred Where of its previous value, keeping only
      // objects from other units.
      Module.Users = Module.Users.Cast<FullUserData>().Where(user => user.OrgUnit != unitId);
      Module.Roles = Module.Roles.Cast<Role>().Where(role => role.OrgUnit != unitId);
      Module.AccessGroups = Module.AccessGroups.Cast<AccessGroup>().Where(ag => ag.OrgUnit != unitId);
      Module.RemoveOrgUnit(unitId);
      Module.AddForbiddenUserNameEntries(forbiddenNames);

      // Make sure save saves core and management data
      Module.MarkCoreDataAsDirty();
      Module.MarkManagementDataAsDirty();
    }

    #endregion

    #region GetUnmountedOrgUnits

    /// <summary>
    /// Lists folders under the user-management root with the ".OrgUnit" extension (any letter case)
    /// that no mounted unit uses. Each one is read and turned into a mount context with its
    /// conflicts computed. A folder that fails to load is logged and skipped, and the scan goes on.
    /// Result.UnmountedOrgUnits stays null when nothing qualifies, because the list is created on
    /// the first hit.
    /// </summary>
    private void ManageOrgUnits_GetUnmountedOrgUnits()
    {
      if (!Command.WantUnmountedOrgUnits)
        return;

      const string ORG_UNIT_FOLDER_EXTENSION = ".OrgUnit";

      IEnumerable<string> dirs = CmUserFileAccess.FileAccessLayer.GetDirectoriesOfDirectory(CmUserFileAccess.UserManagementRootFolder);

      List<MountOrgUnitContext> unmountedUnits = null;
      foreach (string path in dirs)
      {
        string extension = Path.GetExtension(path);
        if (ORG_UNIT_FOLDER_EXTENSION.Equals(extension, StringComparison.InvariantCultureIgnoreCase))
        {
          // It is a candidate
          string folder = Path.GetFileName(path);
          XmlModuleOrgUnitData existingMountedModule = Module.FindOrgUnitMountedToDirectory(folder);
          if (existingMountedModule == null)
          {
            try
            {
              // This temporary mount info only locates the folder for reading. CreateMountInfo
              // replaces it with one based on the file's own org unit.
              OrgUnitMountInfo mountInfo = new OrgUnitMountInfo(new OrgUnit(Guid.NewGuid(), folder, null), folder);
              CmUserOrgUnitData fileContent = CmUserFileAccess.ReadOrgUnitDataBinary(mountInfo);
              if (fileContent == null)
                fileContent = CmUserFileAccess.ReadOrgUnitData(mountInfo);
              if (fileContent == null)
                throw new UserManagementException(String.Format(System.Globalization.CultureInfo.CurrentCulture,
                  UserManagementResources.ERR_NO_ORGUNIT_FOUND_IN_FOLDER_1, folder));

              mountInfo = CreateMountInfo(fileContent, folder);
              MountOrgUnitContext ctx = CreateMountOrgUnitContext(mountInfo, fileContent);

              if (unmountedUnits == null)
                unmountedUnits = new List<MountOrgUnitContext>();
              unmountedUnits.Add(ctx);
            }
            catch (Exception ex)
            {
              XmlCmUserModule.Log.Error("Error loading OrgUnit data from folder \"" + folder + "\".", ex);
            }
          }
        }
      }

      Result.UnmountedOrgUnits = unmountedUnits;
    }

    #endregion


    #region MountOrgUnit

    /// <summary>
    /// Mounts the context supplied with the command, then clears its conflicts, since the mount
    /// resolved them by new IDs and numbered names. The same context object, with MountInfo
    /// updated, is returned as Result.MountResult.
    /// </summary>
    private void ManageOrgUnits_MountOrgUnit()
    {
      MountOrgUnitContext context = Command.MountOrgUnit;
      if (context == null)
        return;

      MountOrgUnit(context);

      context.MountConflicts = null;

      Result.MountResult = context;

      Module.MarkCoreDataAsDirty();
      Module.MarkOrgUnitDataAsDirty(context.OrgUnitId);
    }

    #endregion


    /// <summary>
    /// The order matters. The check comes first so an invalid command changes nothing. Create runs
    /// before Change, and Dismount runs before the folder scan, so the scan sees the module after
    /// the dismount. The org-unit list is taken last, so it reflects every step.
    /// </summary>
    public void Execute()
    {
      ManageOrgUnits_CheckCommand();

      ManageOrgUnits_Create();

      ManageOrgUnits_Change();

      ManageOrgUnits_Dismount();

      ManageOrgUnits_GetUnmountedOrgUnits();

      ManageOrgUnits_MountOrgUnit();

      if (Command.ReturnOrgUnitList)
        Result.OrgUnits = Module.OrgUnits;
    }

  }
}
