/*
 * Applies a command that changes user database policies for several org units, and records every
 * change in the admin audit trail. Execute rejects a command with no policies map, then checks the
 * caller's rights once across all entries before anything is written. For each org unit it then
 * stamps save metadata, merges the set into the module, marks that org unit dirty and writes an
 * audit record with serialized before and after policies. A command whose every entry changes
 * exactly one policy, by turning password recovery on from Disabled, needs no admin rights; any
 * other command needs full admin rights or ManagePolicies.
 */
using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Implementation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.XmlModule.ExecCommands
{
  internal class SetUserDbPoliciesCommandExecutor
  {
    private XmlCmUserModule m_Module;
    private ChangePoliciesCommand m_Command;
    private ChangePoliciesResult m_Result;

    /// <summary>
    /// Both arguments are required; the result starts as an empty ChangePoliciesResult.
    /// </summary>
    public SetUserDbPoliciesCommandExecutor(XmlCmUserModule module, ChangePoliciesCommand command)
    {
      if (module == null)
        throw new ArgumentNullException("module");
      if (command == null)
        throw new ArgumentNullException("command");

      m_Module = module;
      m_Command = command;
      m_Result = new ChangePoliciesResult();
    }

    // property: Module
    public XmlCmUserModule Module
    {
      get
      {
        return m_Module;
      }
    }
    
    // property: Command
    public ChangePoliciesCommand Command
    {
      get
      {
        return m_Command;
      }
    }

    // property: Result
    public ChangePoliciesResult Result
    {
      get
      {
        return m_Result;
      }
    }

    // get changed policies
    private string GetChangedPoliciesList(UserDatabasePolicies oldPolicies, UserDatabasePolicies newPolicies)
    {
      // If either side is missing there is nothing to compare, so the audit record gets empty
      // additional information.
      if ((oldPolicies == null) || (newPolicies == null))
        return string.Empty;

      IEnumerable<string> changedPolicies = newPolicies.GetChangedPoliciesList(oldPolicies);
      int count = changedPolicies.Count();
      if (count < 1)
        return string.Empty;

      // The heading is chosen by count, e.g. one change gives "<singular heading>: A" and two give
      // "<plural heading>: A, B".
      if (count == 1)
        return UserManagementResources.AUDIT_TRAIL_CHANGED_POLICY + ": " + String.Join(", ", changedPolicies);

      return UserManagementResources.AUDIT_TRAIL_CHANGED_POLICIES + ": " + String.Join(", ", changedPolicies);
    }

    private void AddPoliciesAdminAuditTrail(Guid orgUnitId, UserDatabasePolicies oldPolicies, UserDatabasePolicies newPolicies)
    {
      // A record is written when at least one side exists; a missing side is serialized as an
      // empty UserDbPolicies sub-object.
      if ((oldPolicies == null) && (newPolicies == null))
        return;

      // Write on the ORG UNIT. THE ADMIN resource - this is for the policies and user rights for other admins
      AdminAuditTrailRecord record = Module.CreateAuditTrailRecordFromCommand(Command, null);
      record.Operation = "ChangedUserDbPolicies";
      record.AffectedObject = Module.GetOrgUnitName(orgUnitId);
      record.AdditionalInformation = GetChangedPoliciesList(oldPolicies, newPolicies);

      DetailsPair icp = new DetailsPair();
      CmUnifiedDataWriter writer;
      ICmFormattedSerializationTarget target;

      // Each version gets its own writer, so OriginalVersion and ChangedVersion are separate root
      // nodes with the same sub-object name.
      writer = new CmUnifiedDataWriter();
      target = writer.Target.AddSubObject("UserDbPolicies", typeof(UserDatabasePolicies).Name);
      if (oldPolicies != null)
        oldPolicies.WriteTo(target);
      icp.OriginalVersion = writer.RootNode;

      writer = new CmUnifiedDataWriter();
      target = writer.Target.AddSubObject("UserDbPolicies", typeof(UserDatabasePolicies).Name);
      if (newPolicies != null)
        newPolicies.WriteTo(target);
      icp.ChangedVersion = writer.RootNode;

      record.SetDetails(icp);             
      Module.AddAuditTrail(orgUnitId, "User Manager", record);
    }

    private void ChangePoliciesForOrgUnit(Guid orgUnitId, UserDatabasePolicies newPolicies)
    {
      if (newPolicies == null)
        throw new ArgumentNullException("newPolicies");

      // obtain old policies
      UserDatabasePolicies oldPolicies = new UserDatabasePolicies(Module.GetUserDatabasePolicies(orgUnitId));

      // Runs before the merge, so if this check throws, nothing for this org unit has been saved.
      SetGlobalPoliciesCommandExecutor.CheckPoliciesTransactionCounter(oldPolicies, newPolicies);

      // apply and save
      Module.MergeUserDatabasePolicies(orgUnitId, newPolicies);
      // The audit below compares the old policies against policies read back from the module after
      // the merge, not against the incoming set.
      Module.MarkOrgUnitDataAsDirty(orgUnitId);

      // obtain new policies
      newPolicies = Module.GetUserDatabasePolicies(orgUnitId);

      // write audit trail                                   
      AddPoliciesAdminAuditTrail(orgUnitId, oldPolicies, newPolicies);
    }

    private bool MustCheckAccessRightsForThisChange(Guid orgUnitId, UserDatabasePolicies oldPolicies, UserDatabasePolicies newPolicies)
    {
      // A count other than one, including zero changes, requires the rights check.
      List<string> changedPolicies = new List<string>(newPolicies.GetChangedPoliciesList(oldPolicies)); // read only
      if (changedPolicies.Count != 1)
        return true; // multiple policies changing -> must have full admin rights

      // With exactly one change, the only exempt case is password recovery moving from Disabled to
      // any other mode.
      if ((oldPolicies.PasswordRecoveryMode == UserDatabasePolicies.PasswordRecoveryType.Disabled) && (newPolicies.PasswordRecoveryMode != UserDatabasePolicies.PasswordRecoveryType.Disabled))
        return false;

      return true;
    }

    private void CheckUserManagementAccessRights()
    {
      // Stays false only if no org unit needs the check; the first one that does ends the loop.
      bool isFullAccessNeeded = false; // assume all users can do this, only admins with full rights, or admins with UserManagementRights.ManagePolicies needed
      UserDatabasePolicies newPolicies;

      foreach (KeyValuePair<Guid, PoliciesSet> currentOrgUnitPoliciesSet in Command.ChangePolicies)
      {
        newPolicies = new UserDatabasePolicies(currentOrgUnitPoliciesSet.Value);

        Guid orgUnitId = currentOrgUnitPoliciesSet.Key;
        UserDatabasePolicies oldPolicies = new UserDatabasePolicies(Module.GetUserDatabasePolicies(orgUnitId));

        if (MustCheckAccessRightsForThisChange(orgUnitId, oldPolicies, newPolicies))
        {
          isFullAccessNeeded = true;
          break;
        }
      }  // end foreach

      // At least one admin policy/setting has changed -> check rights
      if (isFullAccessNeeded)
      {
        // Verify, that the logged on user is an admin
        AdminAccessCheck.CheckLoggedOnUserIsAdmin(Module, Command);
        // Full admin rights are enough; otherwise ManagePolicies is required, after the logged-on
        // user has been confirmed as an admin.
        UserAdminRights ar = Module.FindOrCreateUserAdminRights(Command.LoggedOnUser);
        if (ar.FullAdminRights)
          return; // can change policies
        if (ar.ManagePolicies == false)
          throw UserManagementAdminAccessDeniedException.CannotChangeUserDbPolicies();
      }
    }

    public void Execute()
    {
      // A null map is treated as a request from an old client and refused.
      if (Command.ChangePolicies == null)
      {
        throw Module.NotSupportedForOldClientException();
      }

      // Rights are checked for all entries before the first change, so a denial leaves every org
      // unit untouched.
      CheckUserManagementAccessRights();

      UserDatabasePolicies newPolicies;
      foreach (KeyValuePair<Guid, PoliciesSet> currentOrgUnitPoliciesSet in Command.ChangePolicies)
      {
        newPolicies = new UserDatabasePolicies(currentOrgUnitPoliciesSet.Value);

        // Save metadata comes from the command and the local clock, and overwrites whatever the
        // incoming set carried.
        newPolicies.LastSaveComputer = Command.ComputerName;
        newPolicies.LastSaveOperator = Command.LoggedOnUserName;
        newPolicies.LastSaveTime = DateTime.Now;

        ChangePoliciesForOrgUnit(currentOrgUnitPoliciesSet.Key, newPolicies);
      }
    }
  }
}
