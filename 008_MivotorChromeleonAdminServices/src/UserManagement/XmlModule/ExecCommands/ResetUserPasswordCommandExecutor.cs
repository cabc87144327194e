using System;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.UserManagement;
using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Implementation;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.XmlModule.ExecCommands
{
    internal class ResetUserPasswordCommandExecutor
    {
        public ResetUserPasswordCommandExecutor(XmlCmUserModule module, ResetUserPasswordCommand command)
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
            // Result is created here, so it is never null, even before Execute runs or when
            // Execute throws.
            this.m_Result = new ResetUserPasswordResult();
        }
        //-----------------------------------------------------------------------------------------
        public XmlCmUserModule Module
        {
            get
            {
                return this.m_Module;
            }
        }
        //-----------------------------------------------------------------------------------------
        public ResetUserPasswordCommand Command
        {
            get
            {
                return this.m_Command;
            }
        }
        //-----------------------------------------------------------------------------------------
        public ResetUserPasswordResult Result
        {
            get
            {
                return this.m_Result;
            }
        }
        //-----------------------------------------------------------------------------------------
        private void CheckCommand()
        {
            // A command that resets neither password is rejected. Otherwise DoExecute would still
            // mark the data dirty and write an audit trail with empty additional information.
            if (!this.Command.ResetLogonPassword && !this.Command.ResetSignaturePassword)
            {
                throw new UserManagementException(UserManagementResources.INVALID_COMMAND_PARAMETERS);
            }

            // check if user can be modified
            var user = this.Module.GetUser(this.Command.UserId);
            // Policies are looked up per org unit, so the same command can pass for one user and
            // fail for another.
            var policies = this.Module.GetActiveUserDatabasePolicies(user.OrgUnit);

            if (this.Command.ResetLogonPassword)
            {
                // Both the policy switch and the password's own flag must be set. With LDAP logon
                // disabled in the policies, a password flagged UseLDAP can still be reset.
                if (policies.LdapLogonEnabled && user.LogonPassword.UseLDAP)
                {
                    throw new UserManagementException(UserManagementResources.ERR_CANNOT_CHANGE_PASSWORD_LDAP_ENABLED);
                }

                if (user.LogonPassword.CantBeChanged)
                {
                    throw new UserManagementException(UserManagementResources.ERR_CANNOT_CHANGE_PASSWORD);
                }
            }

            if (this.Command.ResetSignaturePassword)
            {
                if (policies.LdapLogonEnabled && user.SignaturePassword.UseLDAP)
                {
                    throw new UserManagementException(UserManagementResources.ERR_CANNOT_CHANGE_PASSWORD_LDAP_ENABLED);
                }

                if (user.SignaturePassword.CantBeChanged)
                {
                    throw new UserManagementException(UserManagementResources.ERR_CANNOT_CHANGE_PASSWORD);
                }
            }

            if (!this.Command.AutogeneratePassword)
            {
                if (this.Command.ResetLogonPassword)
                {
                    policies.CheckPasswordRestrictions(user, this.Command.LogonPassword, false);
                }

                if (this.Command.ResetSignaturePassword)
                {
                    policies.CheckPasswordRestrictions(user, this.Command.SignaturePassword, true);
                }
            }
        }
        //-----------------------------------------------------------------------------------------
        static private string GeneratePassword(UserDatabasePolicies policies)
        {
            var generator = new PasswordGenerator(policies);
            return generator.GeneratePassword();
        }
        //-----------------------------------------------------------------------------------------
        private string GetAuditTrailAdditionalInfo()
        {
            // With both flags set, the result is the logon resource text and the signature
            // resource text joined by ", ". With only one flag set, it is that single text.
            List<string> resetPasswords = new List<string>();
            if (this.Command.ResetLogonPassword)
                resetPasswords.Add(UserManagementResources.LOGON_PASSWORD);
            if (this.Command.ResetSignaturePassword)
                resetPasswords.Add(UserManagementResources.SIGNATURE_PASSWORD);

            return String.Join(", ", resetPasswords);
        }
        //-----------------------------------------------------------------------------------------
        private void CreateAuditTrail(FullUserData originalUser, FullUserData changedUser)
        {
            var nameResolver = this.Module.CreateDefaultNameResolver();

            // create and write audit trail
            var auditTrailRecord = this.Module.CreateAuditTrailRecordFromCommand(Command, null);
            auditTrailRecord.Operation = "ResetPassword";
            auditTrailRecord.AffectedObject = originalUser.Name;
            auditTrailRecord.AdditionalInformation = this.GetAuditTrailAdditionalInfo();

            var originalDataWriter = new CmUnifiedDataWriter();
            var changedDataWriter = new CmUnifiedDataWriter();

            var userId = originalUser.Id.ToString();

            // Each writer gets one sub-object keyed by the user's name, the FullUserData type name
            // and the same user id, with a UserAdminRights child. This keeps the original and
            // changed trees aligned for the DetailsPair.
            var subtarget = originalDataWriter.Target.AddSubObjectNotLocalizable(originalUser.Name, typeof(FullUserData).Name, userId);
            subtarget.AddSubObject("UserAdminRights", typeof(UserAdminRights).Name);
            var subtarget2 = changedDataWriter.Target.AddSubObjectNotLocalizable(changedUser.Name, typeof(FullUserData).Name, userId);
            subtarget2.AddSubObject("UserAdminRights", typeof(UserAdminRights).Name);

            originalUser.WriteTo(subtarget, nameResolver);
            changedUser.WriteTo(subtarget2, nameResolver);

            this.Module.FindOrCreateUserAdminRights(originalUser.Id);

            var details = new DetailsPair();
            details.OriginalVersion = originalDataWriter.RootNode;
            details.ChangedVersion = changedDataWriter.RootNode;

            auditTrailRecord.SetDetails(details);

            // The record is filed under the user's org unit with the source "User Manager".
            this.Module.AddAuditTrail(originalUser.OrgUnit, "User Manager", auditTrailRecord);
        }
        //-----------------------------------------------------------------------------------------
        private void DoExecute()
        {

            var user = this.Module.GetUser(this.Command.UserId);
            // originalUser is created before any password field below is changed. It becomes the
            // original side of the audit trail and supplies the name and address for the mail.
            var originalUser = new FullUserData(user);
            var policies = this.Module.GetActiveUserDatabasePolicies(user.OrgUnit);

            // generate new passwords
            var newLogonPassword = String.Empty;
            var newSignaturePassword = String.Empty;

            if (this.Command.ResetLogonPassword)
            {
                if (this.Command.AutogeneratePassword)
                    newLogonPassword = GeneratePassword(policies);
                else
                    newLogonPassword = this.Command.LogonPassword;

                // After a reset, the password is unlocked and must be changed. LastChangeTime uses
                // local time, not UTC.
                user.SetLogonPasswordEncrypted(newLogonPassword);
                user.LogonPassword.LastChangeTime = DateTime.Now;
                user.LogonPassword.IsLocked = false;
                user.LogonPassword.MustBeChanged = true;
            }

            if (this.Command.ResetSignaturePassword)
            {
                if (this.Command.AutogeneratePassword)
                    newSignaturePassword = GeneratePassword(policies);
                else
                    newSignaturePassword = this.Command.SignaturePassword;

                user.SetSignaturePasswordEncrypted(newSignaturePassword);
                user.SignaturePassword.LastChangeTime = DateTime.Now;
                user.SignaturePassword.IsLocked = false;
                user.SignaturePassword.MustBeChanged = true;
            }

            // The data is marked dirty before the audit trail is written, so the flag is already
            // set even if writing the audit trail throws.
            this.Module.MarkOrgUnitDataAsDirty(user.OrgUnit);

            this.CreateAuditTrail(originalUser, user);

            if (this.Command.SendMailToUser)
                this.SendNotificationMail(originalUser, newLogonPassword, newSignaturePassword);
            else if (this.Command.AutogeneratePassword)
            {
                this.m_Result.NewLogonPassword = newLogonPassword;
                this.m_Result.NewSignaturePassword = newSignaturePassword;
            }
        }
        //-----------------------------------------------------------------------------------------
        private void SendNotificationMail(FullUserData user, string newLogonPassword, string newSignaturePassword)
        {
            // If the logged-on user cannot be found, the name falls back to the command's
            // LoggedOnUserName. Otherwise it uses that user's reverse combined name.
            var changedByUser = this.Command.LoggedOnUserName;
            var loggedOnUser = this.Module.FindUser(this.Command.LoggedOnUser);
            if (loggedOnUser != null)
                changedByUser = loggedOnUser.ToReverseCombinedString();

            var mailSubject = UserManagementResources.PASSWORD_RESET_MAIL_SUBJECT;

            var messageLineList = new List<string>();
            var userName = user.ToReverseCombinedString();
            // The body is a greeting, a blank line, then one line per reset password. Each of
            // those lines is formatted with the new password and the changer's name, and the lines
            // are joined with "\n".
            messageLineList.Add(string.Format(CultureInfo.CurrentCulture, UserManagementResources.PASSWORD_RESET_MAIL_HELLO_1,
                userName));
            messageLineList.Add(string.Empty);

            if (this.Command.ResetLogonPassword)
            {
                messageLineList.Add(string.Format(CultureInfo.CurrentCulture,
                    UserManagementResources.PASSWORD_RESET_MAIL_LOGON_PASSWORD_1, newLogonPassword, changedByUser));
            }

            if (this.Command.ResetSignaturePassword)
            {
                messageLineList.Add(string.Format(CultureInfo.CurrentCulture,
                    UserManagementResources.PASSWORD_RESET_MAIL_SIGNATURE_PASSWORD_1, newSignaturePassword, changedByUser));
            }

            var mailBody = String.Join("\n", messageLineList);

            var mailNotificationCommand = new EmailNotificationCommand(user.OrgUnit, user.EmailAddress, mailSubject, mailBody);
            // The module is told to ignore send failures. By this point the passwords have already
            // been changed and audited, so a mail failure does not undo the reset.
            var ignoreMailSendExceptions = true;
            this.Module.SendEmailNotification(mailNotificationCommand, ignoreMailSendExceptions);
        }
        //-----------------------------------------------------------------------------------------
        public void Execute()
        {
            // CheckCommand runs first, so a rejected command throws before any user data is
            // touched. Each stage fetches the user and policies on its own.
            this.CheckCommand();
            this.DoExecute();
        }
        //-----------------------------------------------------------------------------------------
        private XmlCmUserModule m_Module;
        private ResetUserPasswordCommand m_Command;
        private ResetUserPasswordResult m_Result;
        //-----------------------------------------------------------------------------------------
    }
}
