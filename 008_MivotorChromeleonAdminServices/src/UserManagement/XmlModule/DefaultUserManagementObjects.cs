/*
 * Creates the built-in accounts and the full-access role that a user database starts from. Each
 * method returns a new, unsaved object with its fields set explicitly. The administrator account
 * is flagged to change its logon password, and the two service accounts are marked
 * non-interactive. All three accounts have an empty, locked signature password whose change
 * interval is set to Ignore.
 */
using System;

using Mivotor.Chromeleon.Common.UserManagement;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.XmlModule
{
    //*****************************************************************************************
    internal static class DefaultUserManagementObjects
    {
        //-----------------------------------------------------------------------------------------
        public static UserData CreateCmAdminAccount()
        {
            var user = new UserData();
            // Uses a fresh Guid on every call, so two calls yield administrator accounts with
            // different ids, unlike the service accounts below, which use fixed ids.
            user.Id = Guid.NewGuid();
            user.Name = UserManagerConst.USER_NAME_CMADMIN;
            user.FullName = UserManagerConst.USER_FULL_NAME_CMADMIN;
            user.JobTitle = UserManagerConst.USER_JOB_TITLE_CMADMIN;
            user.EmailAddress = String.Empty;
            user.SetLogonPasswordEncrypted(UserManagerConst.USER_PASSWORD_CMADMIN);
            // The logon password is left unlocked but flagged MustBeChanged, while the signature
            // password below is cleared and locked.
            user.LogonPassword.ChangeInterval = new TimeRange(TimeRangeType.Ignore);
            user.LogonPassword.IsLocked = false;
            user.LogonPassword.MustBeChanged = true;
            user.SignaturePassword.PasswordHash = String.Empty;
            user.SignaturePassword.ChangeInterval = new TimeRange(TimeRangeType.Ignore);
            user.SignaturePassword.IsLocked = true;
            return user;
        }
        //-----------------------------------------------------------------------------------------
        public static UserData CreateInstrumentServerAccount()
        {
            var user = new UserData();
            // Uses a fixed constant id, so every call produces an account with the same id. Name,
            // full name and job title all use the same resource string.
            user.Id = UserManagerConst.USER_ID_INSTRUMENT_SERVER;
            user.Name = UserManagementResources.NAME_INSTRUMENT_CONTROLLER_ACCOUNT;
            user.FullName = UserManagementResources.NAME_INSTRUMENT_CONTROLLER_ACCOUNT;
            user.JobTitle = UserManagementResources.NAME_INSTRUMENT_CONTROLLER_ACCOUNT;
            user.EmailAddress = String.Empty;
            user.SetLogonPasswordEncrypted("Instrument Server");
            user.LogonPassword.ChangeInterval = new TimeRange(TimeRangeType.Ignore);
            user.LogonPassword.IsLocked = false;
            user.SignaturePassword.PasswordHash = String.Empty;
            user.SignaturePassword.ChangeInterval = new TimeRange(TimeRangeType.Ignore);
            user.SignaturePassword.IsLocked = true;
            // Marked non-interactive. MustBeChanged is not set here and keeps whatever UserData
            // defaults to.
            user.IsInteractive = false;
            return user;
        }
        //-----------------------------------------------------------------------------------------
        public static UserData CreateSchedulerAccount()
        {
            var user = new UserData();
            // Built exactly like the instrument server account apart from its id, its name and its
            // constant logon password.
            user.Id = UserManagerConst.USER_ID_SCHEDULER;
            user.Name = UserManagementResources.NAME_SCHEDULER_ACCOUNT;
            user.FullName = UserManagementResources.NAME_SCHEDULER_ACCOUNT;
            user.JobTitle = UserManagementResources.NAME_SCHEDULER_ACCOUNT;
            user.EmailAddress = String.Empty;
            user.SetLogonPasswordEncrypted("Scheduler");
            user.LogonPassword.ChangeInterval = new TimeRange(TimeRangeType.Ignore);
            user.LogonPassword.IsLocked = false;
            user.SignaturePassword.PasswordHash = String.Empty;
            user.SignaturePassword.ChangeInterval = new TimeRange(TimeRangeType.Ignore);
            user.SignaturePassword.IsLocked = true;
            user.IsInteractive = false;
            return user;
        }
        //-----------------------------------------------------------------------------------------
        public static Role CreateFullAccessRole()
        {
            // Granted Privileges.AllPrivileges under the fixed full-access role id. The name is a
            // literal, not a resource string.
            var role = new Role("Full Access", Privileges.AllPrivileges, UserManagerConst.ROLE_ID_FULL_ACCESS);
            return role;
        }
    }
}
