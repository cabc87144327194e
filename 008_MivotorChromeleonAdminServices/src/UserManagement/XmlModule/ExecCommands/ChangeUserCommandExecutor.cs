/*
 * Turns a single-user change request into a bulk change command that carries just this one user,
 * then runs the bulk executor and reads the stored user back into the result. Execute looks up the
 * stored user by the request's id and compares it field by field with the requested data. A change
 * flag is raised only where a value really differs, so the bulk executor is told exactly which
 * fields to touch. Admin rights are compared separately and added only when they differ. The flags
 * must be computed before the bulk executor runs, because the comparison is against the stored
 * state at that moment.
 */
namespace Mivotor.Chromeleon.AdminServices.UserManagement.XmlModule.ExecCommands
{
    using Mivotor.Chromeleon.Common.UserManagement.Commands;
    using Mivotor.Chromeleon.Common.UserManagement.Core;
    using Mivotor.Chromeleon.Common.UserManagement.Data;
    using Mivotor.Common.Serialization;
    using System;

    /// <summary>
    /// Executes one ChangeUserCommand against the module; Result holds the re-read user data after
    /// Execute.
    /// </summary>
    internal class ChangeUserCommandExecutor
    {
        private XmlCmUserModule m_Module;
        private ChangeUserCommand m_Command;
        private ChangeUserResult m_Result;

        public ChangeUserCommandExecutor(
            XmlCmUserModule module,
            ChangeUserCommand command)
        {
            if (module == null)
            {
                throw new ArgumentNullException("module");
            }
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            m_Module = module;
            m_Command = command;
            m_Result = new ChangeUserResult();
        }

        public XmlCmUserModule Module
        {
            get { return m_Module; }
        }
        public ChangeUserCommand Command
        {
            get { return m_Command; }
        }
        public ChangeUserResult Result
        {
            get { return m_Result; }
        }

        public void Execute()
        {
            // The bulk command is built from the single command, and the one user added next is
            // the only user it carries.
            var bulkChangeCommand = new BulkChangeUserCommand(Command);

            var newUserData = Command.UserData;
            bulkChangeCommand.AddUser(newUserData);

            var userId = Command.UserData.Id;
            // The stored copy is the baseline for every comparison below; an unknown id throws
            // InvalidUser before anything is changed.
            var origUserData = Module.FindUser(userId);
            if (origUserData == null)
            {
                throw new UserManagementException(
                    UserManagementResources.ERR_INVALID_USER,
                    UserManagementResult.InvalidUser);
            }

            // When ChangeUser is false, every comparison flag below is false, so only the group
            // and role flags and the admin rights can still produce a change.
            bool changeUser = Command.ChangeUser;

            // Retiring means an active stored user whose new data is marked retired. For example,
            // stored IsRetired false, new IsRetired true and ChangeUser true gives retireUser
            // true.
            bool retireUser = 
                   changeUser && !origUserData.IsRetired && newUserData.IsRetired;

            // A retirement raises only ChangeRetired; none of the other field flags, nor the group
            // and role flags, are set in that case.
            if (retireUser)
            {
                bulkChangeCommand.ChangeRetired = true;
            }
            else
            {
                bulkChangeCommand.ChangeName = 
                    changeUser && origUserData.Name != newUserData.Name;

                bulkChangeCommand.ChangeFullName =
                    changeUser && origUserData.FullName != newUserData.FullName;

                bulkChangeCommand.ChangeJobTitle =
                    changeUser && origUserData.JobTitle != newUserData.JobTitle;

                bulkChangeCommand.ChangeEmailAddress =
                    changeUser && origUserData.EmailAddress != newUserData.EmailAddress;

                bulkChangeCommand.ChangeOrgUnit = 
                    changeUser && origUserData.OrgUnit != newUserData.OrgUnit;

                // Outside the retirement case, the retired state is never changed, even if the new
                // data differs from the stored data.
                bulkChangeCommand.ChangeRetired = false;

                bulkChangeCommand.ChangeInteractive = 
                    changeUser && origUserData.IsInteractive != newUserData.IsInteractive;

                // The default logon role counts only when the client reports the
                // "DefaultLogonRole" feature. Without it the flag is false even if the roles
                // differ.
                bulkChangeCommand.ChangeDefaultRole =
                    changeUser
                    && Module.ClientSupportsFeature("DefaultLogonRole")
                    && origUserData.DefaultLogonRole != newUserData.DefaultLogonRole;

                //
                // Logon password
                //
                bulkChangeCommand.ChangeLogonPassword
                    = changeUser
                    && origUserData.LogonPassword.PasswordHash != newUserData.LogonPassword.PasswordHash;

                // Change intervals are compared with Equals rather than !=, so two interval values
                // with equal content count as unchanged.
                bulkChangeCommand.ChangeLogonPasswordChangeInterval
                    = changeUser
                    && !origUserData.LogonPassword.ChangeInterval.Equals(
                        newUserData.LogonPassword.ChangeInterval);

                bulkChangeCommand.ChangeLogonPasswordLocked =
                    changeUser && origUserData.LogonPassword.IsLocked != newUserData.LogonPassword.IsLocked;

                bulkChangeCommand.ChangeLogonPasswordCantBeChanged =
                    changeUser
                    && origUserData.LogonPassword.CantBeChanged != newUserData.LogonPassword.CantBeChanged;

                bulkChangeCommand.ChangeLogonPasswordMustBeChanged =
                    changeUser
                    && origUserData.LogonPassword.MustBeChanged != newUserData.LogonPassword.MustBeChanged;

                // The LDAP flag also depends on the client feature check for the quoted name; both
                // password kinds use the same check.
                bulkChangeCommand.ChangeLogonPasswordUseLDAP =
                    changeUser
                    && Module.ClientSupportsFeature("Dont use LDAP")
                    && (origUserData.LogonPassword.UseLDAP != newUserData.LogonPassword.UseLDAP);

                //
                // Signature password
                //
                bulkChangeCommand.ChangeSignaturePassword =
                    changeUser
                    && origUserData.SignaturePassword.PasswordHash != newUserData.SignaturePassword.PasswordHash;

                bulkChangeCommand.ChangeSignaturePasswordChangeInterval
                    = changeUser
                    && !origUserData.SignaturePassword.ChangeInterval.Equals(
                        newUserData.SignaturePassword.ChangeInterval);

                bulkChangeCommand.ChangeSignaturePasswordLocked =
                    changeUser && origUserData.SignaturePassword.IsLocked != newUserData.SignaturePassword.IsLocked;

                bulkChangeCommand.ChangeSignaturePasswordCantBeChanged =
                    changeUser
                    && origUserData.SignaturePassword.CantBeChanged != newUserData.SignaturePassword.CantBeChanged;

                bulkChangeCommand.ChangeSignaturePasswordMustBeChanged =
                    changeUser
                    && origUserData.SignaturePassword.MustBeChanged != newUserData.SignaturePassword.MustBeChanged;

                bulkChangeCommand.ChangeSignaturePasswordUseLDAP =
                    changeUser
                    && Module.ClientSupportsFeature("Dont use LDAP")
                    && (origUserData.SignaturePassword.UseLDAP != newUserData.SignaturePassword.UseLDAP);

                // Group and role membership flags come straight from the request, not from a
                // comparison with stored data.
                bulkChangeCommand.ChangeAccessGroupMembership = Command.ChangeAccessGroups;
                bulkChangeCommand.ChangeRoleMembership = Command.ChangeRoles;
            }

            // Admin rights are handled in both branches, so a retirement can carry a rights
            // change. FindOrCreate always yields an object to compare with, and equal rights are
            // not resent.
            if (Command.UserAdminRights != null)
            {
                var origAdminRights = Module.FindOrCreateUserAdminRights(userId);
                if (!Command.UserAdminRights.Equals(origAdminRights))
                {
                    // Rights are keyed by user id in the bulk command's dictionary, alongside the
                    // flag that enables them.
                    bulkChangeCommand.AdminRights[userId] = Command.UserAdminRights;
                    bulkChangeCommand.ChangeAdminRights = true;
                }
            }

            var changeExecutor = new BulkChangeUserCommandExecutor(Module, bulkChangeCommand);
            changeExecutor.Execute();

            // The user is re-read after execution. If the lookup returns null, the result keeps
            // UserData unset.
            var finalUserData = Module.FindUser(userId);

            // A new result object replaces the previous one on each Execute.
            m_Result = new ChangeUserResult();
            if (finalUserData != null)
            {
                m_Result.UserData = new FullUserData(finalUserData);
            }
        }
    }
}
