using System;
using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.XmlModule
{
    /// <summary>
    /// Module-side implementation of <see cref="ChangeUserCommand"/>.
    /// </summary>
    /// <remarks>
    /// Note that the XML module intentionally provides some proprietary
    /// objects and methods, solely for the purpose of testing, so keep the
    /// XmlCmUserModule public.
    /// </remarks>
    internal class ChangeUserCommandExecutor
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ChangeUserCommandExecutor(XmlCmUserModule module, ChangeUserCommand command)
        {
            if (module == null)
            {
                throw new ArgumentNullException("module");
            }
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            this.m_Module = module;
            this.m_Command = command;
            this.m_Result = new ChangeUserResult();
        }

        /// <summary>
        /// The current module.
        /// </summary>
        public XmlCmUserModule Module
        {
            get { return this.m_Module; }
        }

        /// <summary>
        /// The command being executed.
        /// </summary>
        public ChangeUserCommand Command
        {
            get { return m_Command; }
        }

        /// <summary>
        /// The result of the command. To be returned to the caller.
        /// </summary>
        public ChangeUserResult Result
        {
            get { return this.m_Result; }
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        public void Execute()
        {
            // For consistency we treat ChangeUserCommand and BulkChangeUserCommand the same
            // and let BulkChangeUserCommandExecutor do the job for us.

            BulkChangeUserCommand command = new BulkChangeUserCommand(this.Command);
            command.AddUser(this.Command.UserData);

            Guid userId = this.Command.UserData.Id;
            FullUserData oldUser = this.Module.FindUser(userId);
            if (oldUser == null)
            {
                throw new UserManagementException(UserManagementResources.ERR_INVALID_USER,
                                                  UserManagementExceptionKind.InvalidUser);
            }
            // When ChangeUser is false, every field flag stays false, so only group and role
            // membership can change.
            bool changeUser = this.Command.ChangeUser;

            // If the user is being retired, then no other changes are allowed/applied.
            // But only if the user is currently not retired.
            bool retire = changeUser && !oldUser.IsRetired && this.Command.UserData.IsRetired;

            if (retire)
            {
                command.ChangeRetired = true;
            }
            else
            {
                command.ChangeName = changeUser;
                command.ChangeFullName = changeUser;
                command.ChangeJobTitle = changeUser;
                command.ChangeEmailAddress = changeUser;
                command.ChangeOrgUnit = changeUser;
                command.ChangeRetired = false;
                command.ChangeInteractive = changeUser;
                // The default logon role is written only when the client reports the
                // "DefaultLogonRole" feature, so an older client's empty value does not overwrite
                // the stored role.
                command.ChangeDefaultRole = changeUser && this.Module.ClientSupportsFeature("DefaultLogonRole");

                command.ChangeLogonPassword = changeUser;
                command.ChangeLogonPasswordChangeInterval = changeUser;
                command.ChangeLogonPasswordLocked = changeUser;
                command.ChangeLogonPasswordCantBeChanged = changeUser;
                command.ChangeLogonPasswordMustBeChanged = changeUser;
                // Gated on the client's "Dont use LDAP" feature; a client without it leaves the
                // stored LDAP setting for the logon password untouched.
                command.ChangeLogonPasswordUseLDAP = changeUser && this.Module.ClientSupportsFeature("Dont use LDAP");

                command.ChangeSignaturePassword = changeUser;
                command.ChangeSignaturePasswordChangeInterval = changeUser;
                command.ChangeSignaturePasswordLocked = changeUser;
                command.ChangeSignaturePasswordCantBeChanged = changeUser;
                command.ChangeSignaturePasswordMustBeChanged = changeUser;
                // Follows the logon LDAP flag, so both passwords change their LDAP setting
                // together or not at all.
                command.ChangeSignaturePasswordUseLDAP = (changeUser && command.ChangeLogonPasswordUseLDAP);

                command.ChangeAccessGroupMembership = this.Command.ChangeAccessGroups;
                command.ChangeRoleMembership = this.Command.ChangeRoles;
            }

            // Let the other executor do the job.
            BulkChangeUserCommandExecutor bulkExecutor = new BulkChangeUserCommandExecutor(this.Module, command);
            bulkExecutor.Execute();

            // The user is read again after the bulk executor ran so the result reflects what was
            // actually stored, not the submitted data.
            FullUserData newUser = this.Module.FindUser(userId);

            this.m_Result = new ChangeUserResult();
            if (newUser != null)
            {
                // The result gets a new FullUserData built from the stored user rather than the
                // module's own instance.
                this.m_Result.UserData = new FullUserData(newUser);
            }
        }

        /// <summary>
        /// The data module (not owned).
        /// </summary>
        private XmlCmUserModule m_Module;

        /// <summary>
        /// The command being executed (not owned).
        /// </summary>
        private ChangeUserCommand m_Command;

        /// <summary>
        /// Result data.
        /// </summary>
        private ChangeUserResult m_Result;
    }
}
