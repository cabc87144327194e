/*
 * Defines exception types derived from UserManagementException; most constructors fix a resource
 * message and a UserManagementStatus and pass them to the base. UserManagementNfpException is the
 * base of a small hierarchy: its subclasses for "not supported", "not available" and "outdated for
 * logon" supply fixed resource texts to its constructors, and when an inner exception is given,
 * its message is appended to the outer one. UserManagementAdminAccessDeniedException is mainly
 * built through static factories, almost all of which route through AccessDenied(string), so their
 * messages share one resource template. Nothing here throws; callers throw the instances these
 * constructors and factories return.
 */
using System;
using System.Globalization;

namespace Mivotor.Chromeleon.Common.UserManagement.Core
{ 
    /// <summary>
    /// Exception for an unknown user or a wrong password.
    /// </summary>
    public class UserManagementAuthenticationException : UserManagementException
    {
        /// <summary>
        /// Pairs the default text with WrongPassword, the same message and status that
        /// SignatureUserToken throws for an unknown user or a wrong password.
        /// </summary>
        public UserManagementAuthenticationException() : base(DefaultMessage, UserManagementStatus.WrongPassword)
        {
        }

        /// <summary>
        /// An expression-bodied property, so the resource is read on every access.
        /// SignatureUserToken also pairs this text with UserIsRetired, so the same message can
        /// carry different statuses.
        /// </summary>
        public static string DefaultMessage => UserManagementResources.ERR_UNKNOWN_USER_OR_WRONG_PASSWORD;   
    }

    /// <summary>
    /// UserManagementNfpException exception type is returned by user management SDK backend.
    /// </summary>
    public class UserManagementNfpException : UserManagementException
    {
        /// <summary>
        /// Every constructor in the Nfp family ends here or in the two overloads below, all with
        /// status UserManagementException; subclasses differ only in their message and type.
        /// </summary>
        public UserManagementNfpException() : base(UserManagementResources.ERR_USER_MANAGEMENT_NFP_GENERAL, UserManagementStatus.UserManagementException)
        {
        }

        /// <summary>
        /// The given text is used as is, with no inner exception to append.
        /// </summary>
        public UserManagementNfpException(string errorMessage) : base(errorMessage, UserManagementStatus.UserManagementException)
        {
        }

        /// <summary>
        /// The combined message has to be computed in the base-call argument list, which is why
        /// BuildErrorMessage is static; the inner exception is still passed on as InnerException.
        /// </summary>
        public UserManagementNfpException(string errorMessage, Exception innerException)
            : base(BuildErrorMessage(errorMessage, innerException), UserManagementStatus.UserManagementException, innerException)
        {
        }

        /// <summary>
        /// Joins the two messages on one newline, e.g. "Sync failed" with inner "Timeout" gives
        /// "Sync failed\nTimeout". A null errorMessage with a non-null inner gives "\nTimeout",
        /// because string concatenation treats null as empty.
        /// </summary>
        internal static string BuildErrorMessage(string errorMessage, Exception innerException)
        {
            // With no inner exception the text is returned unchanged, null included, so the
            // two-argument constructor then behaves like the one-argument one.
            if (innerException == null)
            {
                return errorMessage;
            }

            // A literal "\n" is used rather than Environment.NewLine, so the separator is the same
            // on every platform.
            return errorMessage + "\n" + innerException.Message;
        }
    }

    /// <summary>
    /// UserManagementNfpNotSupportedException is returned when a user mode related method is called that is not supported
    /// </summary>
    public class UserManagementNfpNotSupportedException : UserManagementNfpException
    {
        /// <summary>
        /// Goes through UserManagementNfpException(string), so the status is
        /// UserManagementException and no inner text is appended.
        /// </summary>
        public UserManagementNfpNotSupportedException() : base(UserManagementResources.ERR_USER_MANAGEMENT_NFP_CALL_NOT_SUPPORTED)
        {
        }

        /// <summary>
        /// Goes through the two-argument base, so the inner exception's message follows the
        /// not-supported text after a newline.
        /// </summary>
        public UserManagementNfpNotSupportedException(Exception innerException) : base(UserManagementResources.ERR_USER_MANAGEMENT_NFP_CALL_NOT_SUPPORTED, innerException)
        {
        }

        /// <summary>
        /// Replaces the not-supported text entirely; only the type still marks the call as
        /// unsupported.
        /// </summary>
        public UserManagementNfpNotSupportedException(string errorMessage) : base(errorMessage)
        {
        }

        /// <summary>
        /// The caller's text, not the resource text, is joined with the inner message.
        /// </summary>
        public UserManagementNfpNotSupportedException(string errorMessage, Exception innerException) : base(errorMessage, innerException)
        {
        }
    }

    /// <summary>UserManagementNfpNotAvailableException is returned when a user mode related method is called which is not available.</summary>
    public class UserManagementNfpNotAvailableException : UserManagementNfpException
    {
        /// <summary>
        /// Uses the public DefaultErrorMessageText, so callers can produce or compare the same
        /// default text.
        /// </summary>
        public UserManagementNfpNotAvailableException() : base(DefaultErrorMessageText)
        {
        }

        /// <summary>
        /// Message becomes the default not-available text, a newline and the inner exception's
        /// message.
        /// </summary>
        public UserManagementNfpNotAvailableException(Exception innerException) : base(DefaultErrorMessageText, innerException)
        {
        }

        public UserManagementNfpNotAvailableException(string errorMessage) : base(errorMessage)
        {
        }

        public UserManagementNfpNotAvailableException(string errorMessage, Exception innerException) : base(errorMessage, innerException)
        {
        }

        /// <summary>
        /// Expression-bodied, so it is read from resources on each access.
        /// </summary>
        public static string DefaultErrorMessageText => UserManagementResources.ERR_USER_MANAGEMENT_NFP_CALL_NOT_AVAILABLE;
    }

    /// <summary>
    /// UserManagementNfpOutdatedForLogonException is returned when a user logon or password check is attempted, but the local user database has not been updated
    /// since long (currently 30 days).
    /// </summary>
    public class UserManagementNfpOutdatedForLogonException : UserManagementNfpNotAvailableException
    {
        /// <summary>
        /// DefaultMessage flows through UserManagementNfpNotAvailableException(string) to
        /// UserManagementNfpException(string), so this type is also caught as "not available" and
        /// as a general Nfp exception.
        /// </summary>
        public UserManagementNfpOutdatedForLogonException() : base(DefaultMessage)
        {
        }

        /// <summary>
        /// The formatted outdated text comes first, then a newline and the inner message.
        /// </summary>
        public UserManagementNfpOutdatedForLogonException(Exception innerException) : base(DefaultMessage, innerException)
        {
        }

        /// <summary>
        /// Private, so subclasses and callers cannot reuse it; the text is rebuilt with the current
        /// culture on each access.
        /// </summary>
        private static string DefaultMessage
        {
            get
            {
                // The literal 30 is the only argument to the template; the class summary's day
                // count matches it, so changing one means checking the other.
                return string.Format(CultureInfo.CurrentCulture, UserManagementResources.ERR_NFP_DATA_OUTDATED_FOR_LOGON_1, 30);
            }            
        }
    }

    /// <summary>
    /// Most members are static factories that return, rather than throw, a ready exception; its
    /// base class and status are set by UserManagementAccessDeniedException.
    /// </summary>
    public class UserManagementAdminAccessDeniedException : UserManagementAccessDeniedException
    {
        /// <summary>
        /// innerException defaults to null, so the factories below pass only a message.
        /// </summary>
        public UserManagementAdminAccessDeniedException(string errorMessage, Exception innerException = null) :
            base(errorMessage, innerException)
        {
        }

        /// <summary>
        /// The only factory that skips the detail template and uses the plain admin-rights text.
        /// </summary>
        public static UserManagementAdminAccessDeniedException AccessDenied()
        {
            return new UserManagementAdminAccessDeniedException(UserManagementAdminAccessDeniedResources.ERR_NOT_ENOUGH_ADMIN_RIGHTS);
        }

        /// <summary>
        /// Wraps detailMessage in the admin-rights template, e.g. a detail "D" yields the template
        /// with "D" in its single slot; a null detail is formatted as an empty string by
        /// String.Format.
        /// </summary>
        public static UserManagementAdminAccessDeniedException AccessDenied(string detailMessage)
        {
            string errorMessage = string.Format(CultureInfo.CurrentCulture, UserManagementAdminAccessDeniedResources.ERR_NOT_ENOUGH_ADMIN_RIGHTS_1, 
                detailMessage);
            
            return new UserManagementAdminAccessDeniedException(errorMessage);
        }
 
        /// <summary>
        /// The not-logged-on text ends up nested inside the admin-rights template, not used alone.
        /// </summary>
        public static UserManagementAdminAccessDeniedException NotLoggedOn()
        {
            return UserManagementAdminAccessDeniedException.AccessDenied(UserManagementResources.ERR_NOT_LOGGED_ON);
        }

        public static UserManagementAdminAccessDeniedException MissingLoggedOnUser()
        {
            return UserManagementAdminAccessDeniedException.AccessDenied(UserManagementAdminAccessDeniedResources.ERR_LOGGED_ON_USER_NOT_IN_USERDB);
        }

        /// <summary>
        /// Formats twice: first the privilege name into the missing-privilege template, then that
        /// result into the admin-rights template.
        /// </summary>
        public static UserManagementAdminAccessDeniedException MissingPrivilege()
        {
            var message = string.Format(CultureInfo.CurrentCulture, UserManagementResources.ERR_MISSING_PRIVILEGE_1,
                Privileges.GetPrivilegeName("ManageUserDatabase"));

            return UserManagementAdminAccessDeniedException.AccessDenied(message);
        }

        /// <summary>
        /// Each factory from here to the end of the class passes one fixed resource text as the
        /// detail to AccessDenied(string); only the resource key differs.
        /// </summary>
        public static UserManagementAdminAccessDeniedException CannotCreateUsers()
        {
            return UserManagementAdminAccessDeniedException.AccessDenied(UserManagementAdminAccessDeniedResources.ERR_NOT_ALLOWED_CREATE_USERS);
        }

        public static UserManagementAdminAccessDeniedException CannotCloneUsers()
        {
            return UserManagementAdminAccessDeniedException.AccessDenied(UserManagementAdminAccessDeniedResources.ERR_NOT_ALLOWED_CLONE_USERS);
        }

        /// <summary>
        /// Unlike CannotCloneUsers, this one concerns a specific source user rather than cloning in
        /// general, judging by the resource key.
        /// </summary>
        public static UserManagementAdminAccessDeniedException CannotCloneThisUser()
        {
            return UserManagementAdminAccessDeniedException.AccessDenied(UserManagementAdminAccessDeniedResources.ERR_NOT_ALLOWED_CLONE_THIS_USER);
        }

        public static UserManagementAdminAccessDeniedException CannotCloneWithChangedRoles()
        {
            return UserManagementAdminAccessDeniedException.AccessDenied(UserManagementAdminAccessDeniedResources.ERR_ROLE_ASSIGNMENT_CHANGED_DURING_CLONE);
        }

        public static UserManagementAdminAccessDeniedException CannotCloneWithThisChangedRole()
        {
            return UserManagementAdminAccessDeniedException.AccessDenied(UserManagementAdminAccessDeniedResources.ERR_NOT_ALLOWED_ROLE_ASSIGNMENT_DURING_CLONE);
        }

        public static UserManagementAdminAccessDeniedException CannotCloneWithChangedAccessGroups()
        {
            return UserManagementAdminAccessDeniedException.AccessDenied(UserManagementAdminAccessDeniedResources.ERR_ACCESS_GROUP_ASSIGNMENT_CHANGED_DURING_CLONE);
        }

        public static UserManagementAdminAccessDeniedException CannotCloneWithThisChangedAccessGroup()
        {
            return UserManagementAdminAccessDeniedException.AccessDenied(UserManagementAdminAccessDeniedResources.ERR_NOT_ALLOWED_ACCESS_GROUP_ASSIGNMENT_DURING_CLONE);
        }

        /// <summary>
        /// Create-time counterpart of CannotCloneWithThisChangedRole; the access-group pair follows
        /// the same pattern.
        /// </summary>
        public static UserManagementAdminAccessDeniedException CannotCreateWithThisRole()
        {
            return UserManagementAdminAccessDeniedException.AccessDenied(UserManagementAdminAccessDeniedResources.ERR_NOT_ALLOWED_ROLE_ASSIGNMENT_DURING_CREATE);
        }

        public static UserManagementAdminAccessDeniedException CannotCreateWithThisAccessGroup()
        {
            return UserManagementAdminAccessDeniedException.AccessDenied(UserManagementAdminAccessDeniedResources.ERR_NOT_ALLOWED_ACCESS_GROUP_ASSIGNMENT_DURING_CREATE);
        }

        public static UserManagementAdminAccessDeniedException CannotModifyUsers()
        {
            return UserManagementAdminAccessDeniedException.AccessDenied(UserManagementAdminAccessDeniedResources.ERR_NOT_ALLOWED_MODIFY_USERS);
        }

        public static UserManagementAdminAccessDeniedException CannotDeleteUsers()
        {
            return UserManagementAdminAccessDeniedException.AccessDenied(UserManagementAdminAccessDeniedResources.ERR_NOT_ALLOWED_DELETE_USERS);
        }

        public static UserManagementAdminAccessDeniedException CannotChangeAccessGroupAssignment()
        {
            return UserManagementAdminAccessDeniedException.AccessDenied(UserManagementAdminAccessDeniedResources.ERR_NOT_ALLOWED_ACCESS_GROUP_ASSIGNMENT_CHANGE);
        }

        public static UserManagementAdminAccessDeniedException CannotChangeRoleAssignment()
        {
            return UserManagementAdminAccessDeniedException.AccessDenied(UserManagementAdminAccessDeniedResources.ERR_NOT_ALLOWED_ROLE_ASSIGNMENT_CHANGE);
        }

        public static UserManagementAdminAccessDeniedException CannotManageAccessGroups()
        {
            return UserManagementAdminAccessDeniedException.AccessDenied(UserManagementAdminAccessDeniedResources.ERR_NOT_ALLOWED_MANAGE_ACCESS_GROUPS);
        }

        public static UserManagementAdminAccessDeniedException CannotManageRoles()
        {
            return UserManagementAdminAccessDeniedException.AccessDenied(UserManagementAdminAccessDeniedResources.ERR_NOT_ALLOWED_MANAGE_ROLES);
        }

        public static UserManagementAdminAccessDeniedException CannotAddRemoveAccessGroupMembers()
        {
            return UserManagementAdminAccessDeniedException.AccessDenied(UserManagementAdminAccessDeniedResources.ERR_NOT_ALLOWED_CHANGE_ACCESS_GROUP_MEMBERS);
        }

        public static UserManagementAdminAccessDeniedException CannotAddRemoveThisAccessGroupMembers()
        {
            return UserManagementAdminAccessDeniedException.AccessDenied(UserManagementAdminAccessDeniedResources.ERR_NOT_ALLOWED_CHANGE_THIS_ACCESS_GROUP_MEMBERS);
        }

        public static UserManagementAdminAccessDeniedException CannotRemoveAccessGroupMembersDuringDelete()
        {
            return UserManagementAdminAccessDeniedException.AccessDenied(UserManagementAdminAccessDeniedResources.ERR_NOT_ALLOWED_REMOVE_ACCESS_GROUP_MEMBERS_DURING_DELETE);
        }

        /// <summary>
        /// Pairs with CannotRemoveAccessGroupMembersDuringDelete; the role factories below mirror
        /// both.
        /// </summary>
        public static UserManagementAdminAccessDeniedException CannotRemoveAccessGroupMembersAfterOrgUnitChange()
        {
            return UserManagementAdminAccessDeniedException.AccessDenied(UserManagementAdminAccessDeniedResources.ERR_NOT_ALLOWED_REMOVE_ACCESS_GROUP_MEMBERS_AFTER_ORGUNIT_CHANGE);
        }

        public static UserManagementAdminAccessDeniedException CannotAddRemoveRoleMembers()
        {
            return UserManagementAdminAccessDeniedException.AccessDenied(UserManagementAdminAccessDeniedResources.ERR_NOT_ALLOWED_CHANGE_ROLE_MEMBERS);
        }

        public static UserManagementAdminAccessDeniedException CannotAddRemoveThisRoleMembers()
        {
            return UserManagementAdminAccessDeniedException.AccessDenied(UserManagementAdminAccessDeniedResources.ERR_NOT_ALLOWED_CHANGE_THIS_ROLE_MEMBERS);
        }

        public static UserManagementAdminAccessDeniedException CannotRemoveRoleMembersDuringDelete()
        {
            return UserManagementAdminAccessDeniedException.AccessDenied(UserManagementAdminAccessDeniedResources.ERR_NOT_ALLOWED_REMOVE_ROLE_MEMBERS_DURING_DELETE);
        }

        public static UserManagementAdminAccessDeniedException CannotRemoveRoleMembersAfterOrgUnitChange()
        {
            return UserManagementAdminAccessDeniedException.AccessDenied(UserManagementAdminAccessDeniedResources.ERR_NOT_ALLOWED_REMOVE_ROLE_MEMBERS_AFTER_ORGUNIT_CHANGE);
        }

        /// <summary>
        /// Its resource key speaks of unassigning logon access groups during an org-unit change,
        /// although the method name mentions logon role settings.
        /// </summary>
        public static UserManagementAdminAccessDeniedException CannotChangeLogonRoleSettingsDuringOrgUnitChange()
        {
            return UserManagementAdminAccessDeniedException.AccessDenied(UserManagementAdminAccessDeniedResources.ERR_NOT_ALLOWED_CHANGE_ORGUNIT_CANNOT_UNASSIGN_LOGON_ACCESS_GROUPS);
        }

        public static UserManagementAdminAccessDeniedException CannotChangeLogonRoleSettings()
        {
            return UserManagementAdminAccessDeniedException.AccessDenied(UserManagementAdminAccessDeniedResources.ERR_NOT_ALLOWED_CHANGE_LOGON_ROLE_SETTINGS);
        }

        public static UserManagementAdminAccessDeniedException CannotChangeUserAdminRights()
        {
            return UserManagementAdminAccessDeniedException.AccessDenied(UserManagementAdminAccessDeniedResources.ERR_NOT_ALLOWED_CHANGE_USER_ADMIN_RIGHTS);
        }

        public static UserManagementAdminAccessDeniedException CannotCreateNewRoleWithMembers()
        {
            return UserManagementAdminAccessDeniedException.AccessDenied(UserManagementAdminAccessDeniedResources.ERR_NOT_ALLOWED_CREATE_ROLE_WITH_MEMBERS);
        }

        public static UserManagementAdminAccessDeniedException CannotCreateNewRoleWithAccessGroups()
        {
            return UserManagementAdminAccessDeniedException.AccessDenied(UserManagementAdminAccessDeniedResources.ERR_NOT_ALLOWED_CREATE_ROLE_WITH_ACCESS_GROUPS);
        }

        public static UserManagementAdminAccessDeniedException CannotCreateNewAccessGroupWithMembers()
        {
            return UserManagementAdminAccessDeniedException.AccessDenied(UserManagementAdminAccessDeniedResources.ERR_NOT_ALLOWED_CREATE_ACCESS_GROUP_WITH_MEMBERS);
        }

        /// <summary>
        /// Last factory; like the others it carries no state beyond the formatted message.
        /// </summary>
        public static UserManagementAdminAccessDeniedException CannotChangeUserDbPolicies()
        {
            return UserManagementAdminAccessDeniedException.AccessDenied(UserManagementAdminAccessDeniedResources.ERR_NOT_ALLOWED_CHANGE_USER_DB_POLICIES);
        }
    }
    
    /// <summary>
    /// Same message and status as SignatureUserToken.VerifyPassword uses when user mode is off, but
    /// there it is thrown as a plain UserManagementException, so handlers that catch only this type
    /// will not see that case.
    /// </summary>
    public class UserModeNotEnabledException : UserManagementException
    {
        public UserModeNotEnabledException() : base(UserManagementResources.ERR_USER_MODE_NOT_ENABLED, UserManagementStatus.UserModeNotEnabled)
        {
        }
    }
}
