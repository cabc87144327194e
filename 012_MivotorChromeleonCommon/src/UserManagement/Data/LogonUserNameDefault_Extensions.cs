/*
 * Turns a LogonUserNameDefault value into display text taken from UserManagementResources, so the
 * string follows the resource culture. Each of the four named values has its own resource entry,
 * and any other value falls back to the enum's own ToString.
 */
using Mivotor.Chromeleon.Common.Properties;

namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
    /// <summary>
    /// extension methods for enum <see cref="LogonUserNameDefault"/>
    /// </summary>
    public static class LogonUserNameDefault_Extensions
    {
        /// <summary>
        /// Gets the localized string.
        /// </summary>
        /// <returns>Gets localized string form <see cref="LogonUserNameDefault"/> value. </returns>
        public static string ToLocalizedString(this LogonUserNameDefault value)
        {
            // Each case returns directly, so no case falls through to the next.
            switch(value)
            {
                case LogonUserNameDefault.Blank:
                {
                    return UserManagementResources.NAME_LOGON_USER_NAME_DEFAULT_BLANK;
                }
                case LogonUserNameDefault.MostRecentUser:
                {
                    return UserManagementResources.NAME_LOGON_USER_NAME_DEFAULT_RECENT;
                }
                case LogonUserNameDefault.WindowsUser:
                {
                    return UserManagementResources.NAME_LOGON_USER_NAME_DEFAULT_WINDOWS;
                }
                case LogonUserNameDefault.ForceWindowsUser:
                {
                    return UserManagementResources.NAME_LOGON_USER_NAME_DEFAULT_FORCE_WINDOWS;
                }
                // A value with no case here, such as one cast from an undefined integer like 99,
                // returns its enum name or its plain number ("99") instead of localized text.
                default:
                {
                    return value.ToString();
                }
            }
        }
    }
}
