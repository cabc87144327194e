/*
 * Validates, expands and sends notification email recipients. Recipient strings are ';'-separated
 * lists whose entries may be email addresses or user names. IsValidEmailAddress checks a single
 * address, and the list validators apply it to each entry, falling back to a user-name lookup in
 * LogonData.UserList. The lock-notification senders run those checks before handing an
 * EmailNotificationCommand to LogonData.SendEmailNotification. The Validate* methods return
 * string.Empty on success and a resource message naming the first failing entry otherwise, and the
 * IsValid* wrappers compare against string.Empty. ValidateAndReplaceUsernames and
 * ValidateAndRemoveDuplicates turn a mixed list into a ','-separated list of unique addresses.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Text.RegularExpressions;
using Mivotor.Chromeleon.Common.Properties;
using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using log4net;

namespace Mivotor.Chromeleon.Common.Notifications
{
    /// <summary>
    /// Contains helper/utility methods related to sending of notification emails
    /// </summary>
    public static class EmailNotificationHelper
    {
        /// <summary>
        /// Shared logger for the class; the send methods log debug messages here, and the user
        /// lookup logs warnings here.
        /// </summary>
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(EmailNotificationHelper));

        /// <summary>
        /// Sends a test notification
        /// </summary>
        /// <param name="config"></param>
        /// <param name="recipient"></param>
        /// <returns></returns>
        public static string SendTestMail(EmailNotificationServerConfig config, string recipient)
        {
            // allowEmpty is false here, so a null or empty recipient yields the CannotBeEmpty
            // message; every entry must be a valid address or a known user whose stored address is
            // valid.
            var recList = recipient.ValidateEmailOrUserList(false);
            // The validator signals success with string.Empty, so any non-empty text is an error
            // message and is returned without sending anything.
            if (!string.IsNullOrEmpty(recList))
                return recList;

            s_Log.Debug("Creating Email Test Notification email message");
            // Guid.Empty fills the argument that the lock notifications fill with user.OrgUnit,
            // and the server configuration being tested is attached to the command.
            var command = new EmailNotificationCommand(Guid.Empty, recipient, Resources.Notify_TestConfig_Subject,
                Resources.Notify_TestConfig_Body)
            {ServerConfig = config};
            var result = LogonData.SendEmailNotification(command);
            // Only a Result of exactly "Error" counts as failure. Success returns null, so callers
            // read null as success and any string as the error to show.
            if (result.Result != "Error")
                return null;
            return result.Message;
        }

        /// <summary>
        /// Sends a notification when a user account is locked.
        /// </summary>
        /// <param name="user"></param>
        public static void SendAccountLockedNotificationEmail(UserData user)
        {
            // Every exception while building or sending is caught and logged at debug level only,
            // so this method never throws to its caller; the send result is not examined.
            try
            {
                if (LogonData.Policies.NotifyAccountLocked)
                {
                    var recipient = string.IsNullOrEmpty(LogonData.Policies.NotifyAccountLockedEmail) &&
                                    !string.IsNullOrEmpty(LogonData.GlobalPolicies.ObsoleteEmailConfigRecipientEmailAddress)
                        ? LogonData.GlobalPolicies.ObsoleteEmailConfigRecipientEmailAddress
                        : LogonData.Policies.NotifyAccountLockedEmail;

                    // allowEmpty is true, so an empty recipient also passes this check; entries
                    // that are not addresses are checked as user names through ValidateUserName.
                    if (recipient.IsValidEmailOrUserList(true))
                    {
                        s_Log.Debug("Creating Account Locked Notification email message");
                        // The body format receives user.Name as {0} and user.FullName as {1}.
                        var command = new EmailNotificationCommand(user.OrgUnit, recipient,
                            Resources.Notify_AccountLocked_Subject,
                            string.Format(Resources.Notify_AccountLocked_Body, user.Name, user.FullName));
                        // The locked user is copied only when their own address list is set and
                        // every entry is a valid address. IsValidEmailAddressList defaults
                        // allowEmpty to false, so an empty string is skipped too.
                        if ((user.EmailAddress != null) && user.EmailAddress.IsValidEmailAddressList())
                        {
                            command.CC = user.EmailAddress;
                        }
                        LogonData.SendEmailNotification(command);
                    }
                }
            }
            catch (Exception exception)
            {
                s_Log.DebugFormat("An error occurred sending notification email: {0}", exception);
            }
        }

        /// <summary>
        /// Sends a notification when a user signature is locked.
        /// </summary>
        /// <param name="user"></param>
        public static void SendSignatureLockedNotificationEmail(UserData user)
        {
            // Same flow as SendAccountLockedNotificationEmail, driven by the signature-lock policy
            // and resources; failures are logged at debug level and never thrown.
            try
            {
                if (LogonData.Policies.NotifyAccountSignatureLocked)
                {
                    // Falls back to the global address under the same rule: only when the
                    // signature policy address is empty and the global one is set.
                    var recipient = string.IsNullOrEmpty(LogonData.Policies.NotifySignatureLockedEmail) &&
                                    !string.IsNullOrEmpty(LogonData.GlobalPolicies.ObsoleteEmailConfigRecipientEmailAddress)
                        ? LogonData.GlobalPolicies.ObsoleteEmailConfigRecipientEmailAddress
                        : LogonData.Policies.NotifySignatureLockedEmail;

                    if (recipient.IsValidEmailOrUserList(true))
                    {
                        s_Log.Debug("Creating Signature Locked Notification email message");
                        var command = new EmailNotificationCommand(user.OrgUnit, recipient,
                            Resources.Notify_SignatureLocked_Subject,
                            string.Format(Resources.Notify_SignatureLocked_Body, user.Name, user.FullName));
                        if ((user.EmailAddress != null) && user.EmailAddress.IsValidEmailAddressList())
                        {
                            command.CC = user.EmailAddress;
                        }
                        LogonData.SendEmailNotification(command);
                    }
                }
            }
            catch (Exception exception)
            {
                s_Log.DebugFormat("An error occurred sending notification email: {0}", exception);
            }
        }

        /// <summary>
        /// Validate that a string or a list of strings (separated by a ';') all contain valid email addresses or a known Chromeleon user name whose email address is valid.
        /// </summary>
        /// <param name="strIn">String or a list of strings separated by a ';'.</param>
        /// <param name="allowEmpty">Treat an empty string as valid.</param>
        /// <param name="separator">The separator used between multiple email addresses.</param>
        /// <returns>True if all strings valid, false if not.</returns>
        public static bool IsValidEmailOrUserList(this string strIn, bool allowEmpty = true, char separator = ';')
        {
            // Success means ValidateEmailOrUserList returned exactly string.Empty. allowEmpty
            // defaults to true here, unlike IsValidEmailAddressList.
            return ValidateEmailOrUserList(strIn, allowEmpty, separator) == string.Empty;
        }

        /// <summary>
        /// Validate that a string or a list of strings (separated by a ';') all contain valid email addresses or a known Chromeleon user name whose email address is valid.
        /// </summary>
        /// <param name="strIn">String or a list of strings separated by a ';'.</param>
        /// <param name="allowEmpty">Treat an empty string as valid (returns string.Empty).</param>
        /// <param name="separator">The separator used between multiple email addresses.</param>
        /// <returns>String.Empty if all strings valid, error message if not.</returns>
        public static string ValidateEmailOrUserList(this string strIn, bool allowEmpty = true, char separator = ';')
        {
            // Null and empty input take the same path.
            if (string.IsNullOrEmpty(strIn))
            {
                return allowEmpty ? string.Empty : Resources.EmailError_CannotBeEmpty;
            }

            var subStrings = strIn.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries);
            if (0 == subStrings.Length)
            {
                return allowEmpty ? string.Empty : Resources.EmailError_CannotBeEmpty;
            }

            foreach (var subString in subStrings)
            {
                if (!IsValidEmailAddress(subString))
                {
                    // ValidateUserName is called with errorIfNoConnection false, so a name passes
                    // when the user list endpoint cannot be reached.
                    var res = ValidateUserName(subString);
                    if (res != string.Empty)
                    {
                        return res;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Validate that a string or a list of strings (separated by a ';') all contain valid email addresses.
        /// </summary>
        /// <param name="strIn">String or a list of strings separated by a ';'.</param>
        /// <param name="allowEmpty">Treat an empty string as valid.</param>
        /// <param name="separator">The separator used between multiple email addresses.</param>
        /// <returns>True if all strings valid, false if not.</returns>
        public static bool IsValidEmailAddressList(this string strIn, bool allowEmpty = false, char separator = ';')
        {
            return ValidateEmailAddressList(strIn, allowEmpty, separator) == string.Empty;
        }
        /// <summary>
        /// Validate that a string or a list of strings (separated by a ';') all contain valid email addresses.
        /// </summary>
        /// <param name="strIn">String or a list of strings separated by a ';'.</param>
        /// <param name="allowEmpty">Treat an empty string as valid (returns string.Empty).</param>
        /// <param name="separator">The separator used between multiple email addresses.</param>
        /// <returns>String.Empty if all strings valid, error message if not.</returns>
        public static string ValidateEmailAddressList(this string strIn, bool allowEmpty = false, char separator = ';')
        {
            if (string.IsNullOrEmpty(strIn))
                return allowEmpty ? string.Empty : Resources.EmailError_CannotBeEmpty;

            var subStrings = strIn.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries);
            if (0 == subStrings.Length)
                return allowEmpty ? string.Empty : Resources.EmailError_CannotBeEmpty;

            // Unlike ValidateEmailOrUserList there is no user-name fallback; the first entry that
            // is not a valid address is named in the returned message.
            foreach (var subString in subStrings)
                if (!IsValidEmailAddress(subString))
                    return string.Format(Resources.EmailError_IsNotValidEmail, subString);

            return string.Empty;
        }

        /// <summary>
        /// Checks if the string is a valid email address.
        /// </summary>
        /// <param name="strIn">The email address to check.</param>
        /// <returns>True if it is a valid email address, false otherwise.</returns>
        public static bool IsValidEmailAddress(this string strIn)
        {
            if (string.IsNullOrEmpty(strIn))
                return false;

            const int matchTimeoutMilliseconds = 200;
            // Captures the first '@' as group 1 and everything after it as group 2, so
            // DomainMapper sees only the domain part. Input without '@' is left unchanged here and
            // fails the full match later.
            var inputEmail = new Regex(@"(@)(.+)$", RegexOptions.None, TimeSpan.FromMilliseconds(matchTimeoutMilliseconds));

            string sanitizedEmail;
            try
            {
                sanitizedEmail = inputEmail.Replace(strIn.Trim(), DomainMapper);
            }
            catch (RegexMatchTimeoutException)
            {
                // A timed-out mapping counts as an invalid address instead of propagating.
                return false;
            }
            catch (ArgumentException)
            {
                // Thrown if an invalid language identifier is part of the domain name
                return false;
            }

            // Always use Regularexpressions::Regex vs. passing user input directly to a method, there is no User Input check otherwise.
            // Check validity: http://www.regular-expressions.info/email.html
            var emailRegexPattern = new StringBuilder();
            // username
            emailRegexPattern.Append(@"^(?(" + '\"' + ")("
                                             + '\"' + @".+?(?<!\\)"
                                             + '\"' +
                                             "@)" +
                                         // quoted username starts just with a double quote
                                         @"|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))");     // regular unquoted username: chars, digits underscore, dot, plus, minus and exclamation mark allowed but neither can start or end the username nor they can repeat
            // domain or IPv4
            emailRegexPattern.Append(@"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$");

            try
            {
                // The match gets 250 ms, 50 more than the mapping step, and a timeout again means
                // invalid.
                return Regex.IsMatch(sanitizedEmail, emailRegexPattern.ToString(), RegexOptions.IgnoreCase,
                    TimeSpan.FromMilliseconds(matchTimeoutMilliseconds + 50));
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }
        }

        /// <summary>
        /// Replace evaluator for the "(@)(.+)$" match: it keeps the '@' from group 1 and
        /// substitutes the ASCII form of the group 2 domain.
        /// </summary>
        private static string DomainMapper(Match match)
        {
            // A new IdnMapping is created on each call.
            var idn = new IdnMapping();
            var domainName = match.Groups[2].Value;
            domainName = idn.GetAscii(domainName);   // will throw System.ArgumentException on invalid domain names (invalid Unicode as well as invalid IDN), intercepted by caller
            return match.Groups[1].Value + domainName;
        }

        /// <summary>
        /// Given a valid user name in a string, return a valid email address for that user.
        /// If the user does not have a valid email address, send back an empty string.
        /// </summary>
        /// <param name="userName">The string that contains a valid Chromeleon user name.</param>
        /// <param name="errorIfNoConnection">Treat no connection as an error condition or as a valid response.</param>
        /// <returns>A valid email address or an empty string.</returns>
        private static string ValidateUserName(this string userName, bool errorIfNoConnection = false)
        {   // Strings are treated as users only when they fail the email address test
            // The result is string.Empty when the name matches a user whose stored address list is
            // valid, and an error message otherwise; no address is returned.
            string res;
            try
            {
                // The user list is cleared before every lookup and then enumerated through
                // LogonData.UserList; an EndpointNotFoundException from either is caught below.
                LogonData.ClearUserList();
                foreach (var user in LogonData.UserList)
                {
                    // Names match case-insensitively under the invariant culture with both sides
                    // trimmed, so " JDoe" matches "jdoe"; the first matching user decides the
                    // result.
                    if (string.Compare(user.Name.Trim(), userName.Trim(), true, CultureInfo.InvariantCulture) == 0)
                    {
                        if (string.IsNullOrEmpty(user.EmailAddress))
                        {
                            res = string.Format(Resources.EmailError_UserHasNoEmail, userName);
                            return res;
                        }

                        // The user's stored address may itself be a ';' list. Every entry must be
                        // a valid address, and the list error is embedded in the user-specific
                        // message.
                        var strMsg = user.EmailAddress.ValidateEmailAddressList();
                        res = strMsg != string.Empty
                            ? string.Format(Resources.EmailError_UserEmailIsNotValid, userName, strMsg)
                            : string.Empty;
                        return res;
                    }
                }
                // Reached only when no user name matched.
                res = string.Format(Resources.EmailError_IsNotValidUsernameOrEmail, userName);
            }
            catch (EndpointNotFoundException)
            {
                // The only caller in this class uses the default false, so an unreachable user
                // list lets any name pass validation.
                res = errorIfNoConnection
                    ? Resources.EmailError_CannotReadUserList
                    : string.Empty;
            }
            return res;
        }

        /// <summary>
        /// Combines two string of email addresses.
        /// </summary>
        /// <param name="inStr">Email address(es) class member to combine to.</param>
        /// <param name="addStr">Email address(es) to add to class member.</param>
        /// <returns>An email address(es) string with the addition.</returns>
        public static string AppendEmailOrUserList(this string inStr, string addStr)
        {
            var result = string.Join(";", new[] { inStr, addStr });
            if (result.IndexOf(";", StringComparison.Ordinal) == 0) result = result.Substring(1);   // Don't allow nor leave a separator as first character
            return result;
        }

        /// <summary>
        /// Replaces list or string based usernames with valid email addresses based on LogonData.
        /// Any duplicates are removed.
        /// </summary>
        /// <param name="recipientList">A list containing email addresses and/or usernames</param>
        /// <param name="separator">Separator character for provided list.</param>
        /// <returns>A list of email addresses with no duplicates.</returns>
        public static string ValidateAndReplaceUsernames(this string recipientList, char separator = ';')
        {
            var items = recipientList.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries);
            var result = new List<string>();
            foreach (var item in items)
            {
                // Contains compares ordinally and case-sensitively. A valid address already in the
                // result falls to the else branch and is looked up as a user name.
                if (IsValidEmailAddress(item) && !result.Contains(item))
                {   // if it is a valid email address, store it
                    result.Add(item);
                }
                else
                {   // If it is a valid user name, look up email and add
                    try
                    {
                        LogonData.ClearUserList();
                        // Same trimmed, case-insensitive invariant-culture name match as
                        // ValidateUserName, taking the first user found.
                        var user = LogonData.UserList.FirstOrDefault(p => string.Compare(p.Name.Trim(), item.Trim(), true, CultureInfo.InvariantCulture) == 0);
                        if (user != null)
                        {
                            // The stored address must pass the mixed list check, which allows
                            // empty. Only entries that are themselves valid addresses are then
                            // added, so user names inside a user's address field are dropped.
                            if (user.EmailAddress != null && user.EmailAddress.IsValidEmailOrUserList())
                            {
                                var emailBeforeSpliting = user.EmailAddress;
                                var splittedEmails = emailBeforeSpliting.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries);
                                foreach (var splittedEmail in splittedEmails)
                                {
                                    if (IsValidEmailAddress(splittedEmail) && !result.Contains(splittedEmail)){ result.Add(splittedEmail); }
                                }
                            }
                            else
                            {
                                // A matched user without a usable address is only logged. Strings
                                // matching no user, and lookups failing with
                                // EndpointNotFoundException, are dropped without logging.
                                s_Log.WarnFormat(
                                    Resources.WarnEmailFailedNoUserEmail,
                                    user.Name);
                            }
                        }
                    }
                    catch (EndpointNotFoundException)
                    {   // Nothing to be done. If the logon manager isn't running, it's really just an odd string.
                    }
                }
            }

            return string.Join(",", result);
        }

        /// <summary>
        /// Takes a string of email addresses and cleans them up to send notifications.
        /// </summary>
        /// <param name="recipients">A string of email addresses.</param>
        /// <param name="exists1">A string of email addresses that exists and needs not to be sent twice.</param>
        /// <param name="exists2">A string of email addresses that exists and needs not to be sent twice.</param>
        /// <returns></returns>
        public static string ValidateAndRemoveDuplicates(this string recipients, string exists1, string exists2)
        {
            // ValidateAndReplaceUsernames splits recipients on ';' and returns a ','-separated
            // list, which is why this list and both exclusion lists are split on ','.
            var recipientList = recipients.ValidateAndReplaceUsernames();       // This looks for users and flattens into email address
            var recipientArray = recipientList.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            // A null exclusion list becomes empty and excludes nothing.
            var exists1Array = exists1?.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries) ?? new string[] { };
            var exists2Array = exists2?.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries) ?? new string[] { };

            List<string> result = new List<string>();
            foreach(var recipient in recipientArray)
            {
                if (!exists1Array.Contains(recipient) && !exists2Array.Contains(recipient))
                {
                    result.Add(recipient);
                }
            }

            return string.Join(",", result);
        }
    }
}
