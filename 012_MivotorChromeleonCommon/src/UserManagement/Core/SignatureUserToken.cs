using System;
using System.Globalization;

using Mivotor.Chromeleon.Common.Notifications;
using Mivotor.Chromeleon.Common.UserManagement.AuditTrail;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;


namespace Mivotor.Chromeleon.Common.UserManagement.Core
{

/// <summary>
/// User token specializes for verifying Chromeleon signature password.
/// </summary>
public class SignatureUserToken : UserToken
{
#region Constructors

    /// <summary>
    /// Performs a signature password check for the specified user name.
    /// </summary>
    /// <param name="userName">
    /// Name of the user to check the signature password for. This parameter
    /// is required and must not be null.
    /// </param>
    /// <param name="password">
    /// Decrypted signature password to check. This parameter is required and
    /// must not be null.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// One of the required input parameters was null.
    /// </exception>
    /// <exception cref="UserManagementException">
    /// see <see cref="VerifyPassword(UserData, string)"/>
    /// </exception>
    public SignatureUserToken(string userName, string password)
    {
        // The user name is checked here because the lookup below needs it; the password is checked
        // later in VerifyPassword, after the user lookup and its audit record.
        if (userName == null)
        {
            throw new ArgumentNullException(nameof(userName));
        }

        // An unknown name is audited with the name as affected object and reported with the same
        // message and status as a wrong password, so the caller cannot tell which of the two
        // failed.
        UserData user = LogonData.FindUser(userName);
        if (user == null)
        {
            AdminAuditTrailRecord record = new AdminAuditTrailRecord(true);
            record.AffectedObject = userName;
            record.Operation = "SignaturePasswordVerificationFailed";
            AdminAuditTrailSlot slot = new AdminAuditTrailSlot("Logon", OrgUnit.CommonOrgUnit.Id);
            AdminAuditTrail.AddRecord(slot, record, null, true, true);
            throw new UserManagementException(UserManagementResources.ERR_UNKNOWN_USER_OR_WRONG_PASSWORD,
                UserManagementStatus.WrongPassword);
        }

        // VerifyPassword throws on every failed check; m_User is set only when it returns
        // normally.
        VerifyPassword(user, password);
    }

    /// <summary>
    /// Performs a signature password check for the specified user GUID.
    /// </summary>
    /// <param name="userId">
    /// GUID of the user to check the signature password for (required).
    /// </param>
    /// <param name="password">
    /// Decrypted signature password to check. This parameter is required and
    /// must not be null.
    /// </param>
    /// <exception cref="UserManagementException">
    /// see <see cref="VerifyPassword(UserData, string)"/>
    /// </exception>
    public SignatureUserToken(Guid userId, string password)
    {
        // FindUser may return null here; VerifyPassword audits that case without an affected
        // object, since only the GUID is known.
        VerifyPassword(LogonData.FindUser(userId), password);
    }

    /// <summary>
    /// Performs a signature password check for the specified user data.
    /// </summary>
    /// <param name="user">
    /// User in the database instance to check the signature password for
    /// (required).
    /// </param>
    /// <param name="password">
    /// Decrypted signature password to check. This parameter is required and
    /// must not be null.
    /// </param>
    /// <exception cref="UserManagementException">
    /// see <see cref="VerifyPassword(UserData, string)"/>
    /// </exception>
    public SignatureUserToken(UserData user, string password)
    {
        VerifyPassword(user, password);
    }

#endregion // Constructors

#region UserToken members

    private UserData m_User;
    /// <summary>
    /// see <see cref="UserToken.User"/>
    /// </summary>
    public override UserData User => m_User;

#endregion // UserToken members

#region Private methods

    /// <summary>
    /// Checks run in a fixed order: null password, user mode, unknown user, qualification shortcut,
    /// password (LDAP or local), retired, locked. The first failure throws, so a wrong password is
    /// reported before a retired or locked account.
    /// </summary>
    private void VerifyPassword(UserData user, string password)
    {
        if (password == null)
        {
            throw new ArgumentNullException(nameof(password));
        }

        if (!LogonData.IsUserModeEnabled)
        {
            throw new UserManagementException(UserManagementResources.ERR_USER_MODE_NOT_ENABLED,
                UserManagementStatus.UserModeNotEnabled);
        }

        // Same audit record and message as for an unknown name, but with no affected object set.
        if (user == null)
        {
            AdminAuditTrailRecord record = new AdminAuditTrailRecord(true);
            record.Operation = "SignaturePasswordVerificationFailed";
            AdminAuditTrailSlot slot = new AdminAuditTrailSlot("Logon", OrgUnit.CommonOrgUnit.Id);
            AdminAuditTrail.AddRecord(slot, record, null, true, true);
            throw new UserManagementException(UserManagementResources.ERR_UNKNOWN_USER_OR_WRONG_PASSWORD,
                UserManagementStatus.WrongPassword);
        }

        // When the logged-on user and the checked user are both the qualification user, the
        // password is not checked at all and none of the later retired, locked or failure-counter
        // steps run.
        if (LogonData.LogonUserData != null &&
            LogonData.LogonUserData.User.Id == UserManagerConst.USER_ID_QUALIFICATION &&
            user.Id == UserManagerConst.USER_ID_QUALIFICATION)
        {
            m_User = user;
            return;
        }

        // LDAP is used only when the policy enables it and the user's signature password is marked
        // for LDAP; otherwise the local signature password is checked. The must-be-changed and
        // expiry checks apply only to the local branch.
        if (LogonData.Policies.LdapLogonEnabled && user.SignaturePassword.UseLDAP)
        {
            if (!LogonData.VerifyLDAPCredentials(user.Name, password, LogonData.Policies.LdapDomains))
            {
                // Each wrong password is reported to LogonData; when that call returns true, a
                // lockout notice is e-mailed before the wrong-password exception is thrown.
                if (LogonData.NotifyWrongSignaturePassword(user))
                {
                    EmailNotificationHelper.SendSignatureLockedNotificationEmail(user);
                }
                throw new UserManagementException(UserManagementResources.ERR_UNKNOWN_USER_OR_WRONG_PASSWORD,
                    UserManagementStatus.WrongPassword);
            }
        }
        else
        {
            if (!user.VerifySignaturePassword(password))
            {
                if (LogonData.NotifyWrongSignaturePassword(user))
                {
                    EmailNotificationHelper.SendSignatureLockedNotificationEmail(user);
                }
                throw new UserManagementException(UserManagementResources.ERR_UNKNOWN_USER_OR_WRONG_PASSWORD,
                    UserManagementStatus.WrongPassword);
            }

            // The flag passed to PasswordMustBeChangedException is false for a required change and
            // true for an expired password.
            if (user.SignaturePassword.MustBeChanged)
            {
                throw new PasswordMustBeChangedException(false,
                    UserManagementResources.ERR_SIGNATURE_PASSWORD_MUST_BE_CHANGED);
            }

            if (user.SignaturePassword.IsExpired)
            {
                throw new PasswordMustBeChangedException(true,
                    UserManagementResources.ERR_SIGNATURE_PASSWORD_IS_EXPIRED);
            }
        }

        if (user.IsRetired)
        {
            throw new UserManagementException(UserManagementAuthenticationException.DefaultMessage,
                UserManagementStatus.UserIsRetired);
        }
        // A locked signature password is reported with the user's combined string in the message,
        // under the general UserManagementException status, as no status names a lock.
        if (user.SignaturePassword.IsLocked)
        {
            throw new UserManagementException(
                string.Format(CultureInfo.CurrentCulture, UserManagementResources.ERR_SIGNATURE_PASSWORD_IS_LOCKED, user.ToCombinedString()),
                UserManagementStatus.UserManagementException);
        }

        // Only a fully successful check reaches this point and reports the correct password to
        // LogonData.
        LogonData.NotifyCorrectSignaturePassword(user);

        m_User = user;
    }

#endregion // Private methods
}

}
