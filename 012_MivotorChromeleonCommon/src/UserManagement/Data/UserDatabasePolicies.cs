/*
 * Wraps a key-value PoliciesSet inherited from PoliciesBase and exposes user database policies
 * (logon, LDAP, password rules, lockout notification, electronic signatures, signature programs,
 * injection authentication, client inactivity, password recovery, account restrictions) as typed
 * properties that read and write string keys in that set. The two-argument constructor builds the
 * effective policies for an organizational unit by starting from the common policies and taking a
 * group of keys from the unit's set only when both sides allow overriding that group.
 * CheckPasswordRestrictions validates a new password against length, history and character-set
 * rules and throws on the first failure. GetChangedPoliciesList and the ToLocalized methods
 * produce display text, and WriteTo writes every group into named sub-objects of a serialization
 * target.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
    /// <summary>
    /// Holds no fields of its own apart from the mask values; every policy property goes through
    /// PoliciesSet, so copying or merging the set copies or merges the policies.
    /// </summary>
    public class UserDatabasePolicies : PoliciesBase, ICmFormattedSerializable
    {
        /// <summary>
        /// Key of the logon user name default and the key of its flag that lets organizational
        /// units override it; the two-argument constructor checks the flag on both sides before
        /// taking the value.
        /// </summary>
        public const string LOGON_USER_NAME_DEFAULT = "Logon/UserName/Default";
        public const string LOGON_USER_NAME_OVERRIDE = "Logon/UserName/Override";

        /// <summary>
        /// Keys of the LDAP logon group; the domains, enabled and silent keys move together when an
        /// organizational unit overrides LDAP logon, while the override key itself is never taken
        /// from the unit.
        /// </summary>
        public const string LDAP_LOGON_DOMAINS = "Logon/LDAP/Domains";
        public const string LDAP_LOGON_ENABLED = "Logon/LDAP/Enabled";
        public const string LDAP_LOGON_SILENT = "Logon/LDAP/Silent";
        public const string LDAP_LOGON_OVERRIDE = "Logon/LDAP/Override";

        /// <summary>
        /// Password history length and its override key; the length is passed to UserData when
        /// CheckPasswordRestrictions looks for a reused password.
        /// </summary>
        public const string PASSWORD_HISTORY_LENGTH = "Password/History/Length";
        public const string PASSWORD_HISTORY_OVERRIDE = "Password/History/Override";
        /// <summary>
        /// Minimal password length key and its override key; the getter falls back to
        /// DEFAULT_MINIMAL_PASSWORD_LENGTH.
        /// </summary>
        public const string PASSWORD_MIN_LENGTH = "Password/Length/Minimum";
        public const string PASSWORD_MIN_LENGTH_OVERRIDE = "Password/Length/Override";
        /// <summary>
        /// Default passed to GetIntValue for the minimal length, so a set without this key demands
        /// at least 6 characters.
        /// </summary>
        public const int DEFAULT_MINIMAL_PASSWORD_LENGTH = 6;

        /// <summary>
        /// Wrong password retry limit key and its override key; the override also governs the four
        /// notification keys below.
        /// </summary>
        public const string PASSWORD_RETRY_LIMIT = "Password/Retry/Limit";
        public const string PASSWORD_RETRY_LIMIT_OVERRIDE = "Password/Retry/Override";
        /// <summary>
        /// Default passed to GetIntValue for the retry limit;
        /// ToLocalizedWrongPasswordRetryLimitString treats zero or less as disabled.
        /// </summary>
        public const int DEFAULT_WRONG_PASSWORD_RETRY_LIMIT = 5;

        /// <summary>
        /// Notification keys for locked accounts and locked signatures; the two-argument
        /// constructor copies them from an organizational unit together with PASSWORD_RETRY_LIMIT,
        /// and GetChangedPoliciesList reports them under the retry limit display name.
        /// </summary>
        public const string NOTIFY_ACCOUNT_LOCKED = "Password/Notify/AccountLocked";
        public const string NOTIFY_ACCOUNT_LOCKED_EMAIL = "Password/Notify/AccountLockedEmail";
        public const string NOTIFY_ACCOUNT_SIGNATURE_LOCKED = "Password/Notify/AccountSignatureLocked";
        public const string NOTIFY_SIGNATURE_LOCKED_EMAIL = "Password/Notify/SignatureLockedEmail";

        /// <summary>
        /// Character set rule keys: COUNT is how many sets a password must draw from, FLAGS is a
        /// bit mask of the sets allowed to count, OVERRIDE lets organizational units replace both.
        /// </summary>
        public const string PASSWORD_CHARSSET_COUNT = "Password/CharacterSets/Count";
        public const string PASSWORD_CHARSSET_FLAGS = "Password/CharacterSets/Flags";
        public const string PASSWORD_CHARSSET_OVERRIDE = "Password/CharacterSets/Override";
        /// <summary>
        /// Bit values combined in PasswordCharacterFlags; lower case 0x1, upper case 0x2, digits
        /// 0x4 and other characters 0x8, so all four sets give 0xF.
        /// </summary>
        public int CHARSETMASK_LOWERCASE = 0x1;
        public int CHARSETMASK_UPPERCASE = 0x2;
        public int CHARSETMASK_NUMBERS = 0x4;
        public int CHARSETMASK_OTHERCHARS = 0x8;

        /// <summary>
        /// Electronic signature rule keys; together with LIMS_TRANSFER_READY_MODE they form the
        /// group that SIGNATURE_OVERRIDE lets organizational units replace.
        /// </summary>
        public const string SIGNATURE_SUBMITTER_REVIEWER_DIFFERENT = "Signature/SubmitterReviewerDifferent";
        public const string SIGNATURE_SUBMITTER_APPROVER_DIFFERENT = "Signature/SubmitterApproverDifferent";
        public const string SIGNATURE_REVIEWER_APPROVER_DIFFERENT = "Signature/ReviewerApproverDifferent";
        public const string SIGNATURE_REMOVE_NEEDS_PASSWORD = "Signature/Remove/NeedsPassword";
        public const string SIGNATURE_OVERRIDE = "Signature/Override";
        /// <summary>
        /// Kept in the signature policies group for overriding and change detection, although it
        /// has its own display name property.
        /// </summary>
        public const string LIMS_TRANSFER_READY_MODE = "LIMSTransferReady/Mode";

        /// <summary>
        /// Program and parameter keys run at each signature step; the eight keys move as one group
        /// under SIGNATURE_PGM_OVERRIDE.
        /// </summary>
        public const string SIGNATURE_PGM_SUBMIT = "Signature/Submit/Program";
        public const string SIGNATURE_PGM_SUBMIT_PARAM = "Signature/Submit/Parameter";
        public const string SIGNATURE_PGM_REVIEW = "Signature/Review/Program";
        public const string SIGNATURE_PGM_REVIEW_PARAM = "Signature/Review/Parameter";
        public const string SIGNATURE_PGM_APPROVE = "Signature/Approve/Program";
        public const string SIGNATURE_PGM_APPROVE_PARAM = "Signature/Approve/Parameter";
        public const string SIGNATURE_PGM_REMOVE = "Signature/Remove/Program";
        public const string SIGNATURE_PGM_REMOVE_PARAM = "Signature/Remove/Parameter";
        public const string SIGNATURE_PGM_OVERRIDE = "Signature/Programs/Override";

        /// <summary>
        /// Keys that decide whether locking or unlocking injections requires authentication, plus
        /// their shared override key.
        /// </summary>
        public const string AUTHENTICATION_LOCK_INJECTIONS = "Authentication/Injections/Lock";
        public const string AUTHENTICATION_UNLOCK_INJECTIONS = "Authentication/Injections/Unlock";
        public const string AUTHENTICATION_OVERRIDE = "Authentication/Injections/Override";

        /// <summary>
        /// Inactivity durations for client locking and console closing; zero or less is written as
        /// "no" by WriteTo, and both keys share one override key.
        /// </summary>
        public const string CLIENT_INACTIVITY_CLIENT_LOCKING_DURATION = "ClientLocking/Duration";
        public const string CLIENT_INACTIVITY_CONSOLE_CLOSING_DURATION = "ConsoleClosing/Duration";
        public const string CLIENT_INACTIVITY_OVERRIDE = "ClientLocking/Override";

        /// <summary>
        /// Stored as an integer 0 to 3 by PasswordRecoveryMode; this key has no override key, so
        /// organizational units never replace it.
        /// </summary>
        public const string PASSWORD_RECOVERY_MODE = "PasswordRecovery/Mode";

        /// <summary>
        /// User account restriction keys; like password recovery they have no override key and are
        /// not merged from organizational units.
        /// </summary>
        public const string ALLOW_DELETE_USERS = "Users/AllowDelete";
        public const string ALLOW_RENAME_USERS = "Users/AllowRename";
        public const string ALLOW_REUSE_USER_NAMES = "Users/AllowReuseNames";

        /// <summary>
        /// Leaves PoliciesSet as the base default constructor sets it; every getter then returns
        /// its own default value.
        /// </summary>
        public UserDatabasePolicies()
        {
        }

        /// <summary>
        /// Wraps the given set through the base constructor, so changes made through the properties
        /// land in whatever set the base keeps.
        /// </summary>
        public UserDatabasePolicies(PoliciesSet policiesSet)
            : base(policiesSet)
        {
        }

        /// <summary>
        /// Copies through the base copy constructor; how deeply the set is copied is decided there.
        /// </summary>
        public UserDatabasePolicies(UserDatabasePolicies other)
            : base(other)
        {
        }

        /// <summary>
        /// Builds the effective policies for an organizational unit. A group of keys is taken from
        /// orgUnitPolicies only when the common set allows overriding that group and the unit set
        /// also has its override flag on; otherwise the common value stays. The override flags
        /// themselves are never copied, so the result keeps the common set's flags. Example: common
        /// has OrgUnitsCanOverrideMinimalPasswordLength true and minimal length 8, the unit has the
        /// flag true and length 10, so the result demands 10; if either flag is false it stays 8.
        /// </summary>
        public UserDatabasePolicies(UserDatabasePolicies commonPolicies, UserDatabasePolicies orgUnitPolicies)
        {
            // The common policies are the base of the result, so they are required while
            // orgUnitPolicies may be null.
            if (commonPolicies == null)
            {
                throw new ArgumentNullException("commonPolicies");
            }

            // Starts from a new set built from the common set so that copying unit values below
            // does not change commonPolicies.
            PoliciesSet = new PoliciesSet(commonPolicies.PoliciesSet);

            // With no unit set, or the very same object passed twice, the result is simply the
            // common policies.
            if (orgUnitPolicies == null || ReferenceEquals(orgUnitPolicies, commonPolicies))
            {
                return;
            }

            // Each block below tests the same flag on both objects; the common flag grants
            // permission and the unit flag marks that the unit actually uses its own values.
            if (commonPolicies.OrgUnitsCanOverrideLogonUserNameDefault && orgUnitPolicies.OrgUnitsCanOverrideLogonUserNameDefault)
            {
                PoliciesSet.CopyPolicyFrom(orgUnitPolicies.PoliciesSet, LOGON_USER_NAME_DEFAULT);
            }

            if (commonPolicies.OrgUnitsCanOverrideLdapLogon && orgUnitPolicies.OrgUnitsCanOverrideLdapLogon)
            {
                PoliciesSet.CopyPolicyFrom(orgUnitPolicies.PoliciesSet, LDAP_LOGON_DOMAINS, LDAP_LOGON_ENABLED, LDAP_LOGON_SILENT);
            }

            if (commonPolicies.OrgUnitsCanOverridePasswordHistoryLength && orgUnitPolicies.OrgUnitsCanOverridePasswordHistoryLength)
            {
                PoliciesSet.CopyPolicyFrom(orgUnitPolicies.PoliciesSet, PASSWORD_HISTORY_LENGTH);
            }

            if (commonPolicies.OrgUnitsCanOverrideMinimalPasswordLength && orgUnitPolicies.OrgUnitsCanOverrideMinimalPasswordLength)
            {
                PoliciesSet.CopyPolicyFrom(orgUnitPolicies.PoliciesSet, PASSWORD_MIN_LENGTH);
            }

            // The retry limit permission also carries the lockout notification switches and
            // addresses, so a unit that overrides the limit replaces all five keys at once.
            if (commonPolicies.OrgUnitsCanOverrideWrongPasswordRetryLimit && orgUnitPolicies.OrgUnitsCanOverrideWrongPasswordRetryLimit)
            {
                PoliciesSet.CopyPolicyFrom(orgUnitPolicies.PoliciesSet, PASSWORD_RETRY_LIMIT);
                PoliciesSet.CopyPolicyFrom(orgUnitPolicies.PoliciesSet, NOTIFY_ACCOUNT_LOCKED);
                PoliciesSet.CopyPolicyFrom(orgUnitPolicies.PoliciesSet, NOTIFY_ACCOUNT_LOCKED_EMAIL);
                PoliciesSet.CopyPolicyFrom(orgUnitPolicies.PoliciesSet, NOTIFY_ACCOUNT_SIGNATURE_LOCKED);
                PoliciesSet.CopyPolicyFrom(orgUnitPolicies.PoliciesSet, NOTIFY_SIGNATURE_LOCKED_EMAIL);
            }

            // Count and flags are taken together because the count is only meaningful against the
            // flags it was set with.
            if (commonPolicies.OrgUnitsCanOverridePasswordCharSet && orgUnitPolicies.OrgUnitsCanOverridePasswordCharSet)
            {
                PoliciesSet.CopyPolicyFrom(orgUnitPolicies.PoliciesSet, PASSWORD_CHARSSET_COUNT, PASSWORD_CHARSSET_FLAGS);
            }

            // LIMS transfer ready mode rides on the signature policies permission; there is no
            // separate permission for it.
            if (commonPolicies.OrgUnitsCanOverrideSignaturePolicies && orgUnitPolicies.OrgUnitsCanOverrideSignaturePolicies)
            {
                PoliciesSet.CopyPolicyFrom(orgUnitPolicies.PoliciesSet, SIGNATURE_SUBMITTER_REVIEWER_DIFFERENT, SIGNATURE_SUBMITTER_APPROVER_DIFFERENT, SIGNATURE_REVIEWER_APPROVER_DIFFERENT,
                    SIGNATURE_REMOVE_NEEDS_PASSWORD, LIMS_TRANSFER_READY_MODE);
            }

            // All eight program and parameter keys move together, so a unit cannot override the
            // program of one step while keeping the common program of another.
            if (commonPolicies.OrgUnitsCanOverrideSignaturePrograms && orgUnitPolicies.OrgUnitsCanOverrideSignaturePrograms)
            {
                PoliciesSet.CopyPolicyFrom(orgUnitPolicies.PoliciesSet, SIGNATURE_PGM_SUBMIT, SIGNATURE_PGM_SUBMIT_PARAM, SIGNATURE_PGM_REVIEW, SIGNATURE_PGM_REVIEW_PARAM, SIGNATURE_PGM_APPROVE,
                    SIGNATURE_PGM_APPROVE_PARAM, SIGNATURE_PGM_REMOVE, SIGNATURE_PGM_REMOVE_PARAM);
            }

            if (commonPolicies.OrgUnitsCanOverrideFurtherAuthentication && orgUnitPolicies.OrgUnitsCanOverrideFurtherAuthentication)
            {
                PoliciesSet.CopyPolicyFrom(orgUnitPolicies.PoliciesSet, AUTHENTICATION_LOCK_INJECTIONS, AUTHENTICATION_UNLOCK_INJECTIONS);
            }

            if (commonPolicies.OrgUnitsCanOverrideClientInactivity && orgUnitPolicies.OrgUnitsCanOverrideClientInactivity)
            {
                PoliciesSet.CopyPolicyFrom(orgUnitPolicies.PoliciesSet, CLIENT_INACTIVITY_CLIENT_LOCKING_DURATION, CLIENT_INACTIVITY_CONSOLE_CLOSING_DURATION);
            }
        }

        /// <summary>
        /// Checks that the password draws on enough of the enabled character sets. The required
        /// number is PasswordCharacterSetCount capped at the number of enabled sets. Each character
        /// is counted in exactly one class, ASCII lower, ASCII upper, ASCII digit, or other; any
        /// non-ASCII letter such as 'é' counts as other. Example: flags 0x7 and count 2 give a
        /// required 2; "abc123" hits lower and digits, 2, and passes; "abcdef" hits only lower, 1,
        /// and throws.
        /// </summary>
        private void CheckPasswordRestrictions_CharSets(UserData user, string password, bool signature)
        {
            // A count of zero or less turns the rule off regardless of the flags.
            if (PasswordCharacterSetCount < 1)
                return;

            // Reads each flag once so that the required count, the tally and the error message all
            // use the same values.
            bool useLowerCase = UseCharSetLowerCase;
            bool useUpperCase = UseCharSetUpperCase;
            bool useNumbers = UseCharSetNumbers;
            bool useOtherChars = UseCharSetOtherCharacters;

            int minimalCharSetCount = 0;
            if (useLowerCase)
                minimalCharSetCount++;
            if (useUpperCase)
                minimalCharSetCount++;
            if (useNumbers)
                minimalCharSetCount++;
            if (useOtherChars)
                minimalCharSetCount++;
            // Caps the requirement so a count larger than the enabled sets can still be met.
            // Example: count 4 with only lower and upper enabled requires 2.
            if (PasswordCharacterSetCount < minimalCharSetCount)
                minimalCharSetCount = PasswordCharacterSetCount;

            // No enabled sets means nothing to require, even with a positive count.
            if (minimalCharSetCount < 1)
                return;

            int lowerCaseChars = 0;
            int upperCaseChars = 0;
            int numericChars = 0;
            int otherChars = 0;
            // The else chain puts each character in exactly one class; space and punctuation fall
            // into other.
            foreach (char c in password)
            {
                if (c >= 'a' && c <= 'z')
                    lowerCaseChars++;
                else if (c >= 'A' && c <= 'Z')
                    upperCaseChars++;
                else if (c >= '0' && c <= '9')
                    numericChars++;
                else
                    otherChars++;
            }

            // A class only counts when its set is enabled, so digits in a password add nothing if
            // the numbers flag is off.
            int actualCharSetCount = 0;
            if (useLowerCase && lowerCaseChars > 0)
                actualCharSetCount++;
            if (useUpperCase && upperCaseChars > 0)
                actualCharSetCount++;
            if (useNumbers && numericChars > 0)
                actualCharSetCount++;
            if (useOtherChars && otherChars > 0)
                actualCharSetCount++;

            if (actualCharSetCount >= minimalCharSetCount)
                return;

            // The error message lists every enabled set, not only the missing ones, using the same
            // order as ToLocalizedPasswordCharacterSetString.
            var usedSets = new List<string>();
            if (useLowerCase)
            {
                usedSets.Add(UserManagementResources.NAME_PASSWORD_CHARSET_LOWERCASE);
            }
            if (useUpperCase)
            {
                usedSets.Add(UserManagementResources.NAME_PASSWORD_CHARSET_UPPERCASE);
            }
            if (useNumbers)
            {
                usedSets.Add(UserManagementResources.NAME_PASSWORD_CHARSET_NUMBERS);
            }
            if (useOtherChars)
            {
                usedSets.Add(UserManagementResources.NAME_PASSWORD_CHARSET_OTHER);
            }
            string usedSetsString = string.Join(", ", usedSets);

            // The format receives the capped requirement, so the message states the number
            // actually enforced.
            string message = string.Format(UserManagementResources.ERR_PASSWORD_CHAR_SETS_NOT_FULFILLED, minimalCharSetCount, usedSetsString);
            throw new UserManagementException(message, UserManagementResult.InvalidPasswordError);
        }

        /// <summary>
        /// Validates a new password in a fixed order: null, minimal length, reuse in the history,
        /// then character sets. The first failing rule throws UserManagementException with
        /// InvalidPasswordError, so a caller only sees one reason at a time. Returns normally when
        /// every rule passes.
        /// </summary>
        public void CheckPasswordRestrictions(UserData user, string password, bool signature)
        {
            if (password == null)
            {
                throw new UserManagementException(UserManagementResources.ERR_INVALID_PASSWORD, UserManagementResult.InvalidPasswordError);
            }

            // Compared in UTF-16 code units. With the default minimum of 6, "abc12" (5) fails; a
            // minimum of zero or less accepts even the empty string here.
            if (password.Length < MinimalPasswordLength)
            {
                throw new UserManagementException(string.Format(UserManagementResources.ERR_PASSWORD_TOO_SHORT_1, MinimalPasswordLength), UserManagementResult.InvalidPasswordError);
            }

            // The history check is skipped when no user is given, so a password for a new account
            // is tested only for length and character sets. The signature flag is passed through
            // so UserData can look in the matching history.
            if( user != null && user.ExistsPasswordInPasswordHistory(password, PasswordHistoryLength, signature))
            {
                // The message shows PasswordHistoryLength, the number of past passwords looked at.
                throw new UserManagementException(string.Format(UserManagementResources.ERR_PASSWORD_ALREADY_USED, PasswordHistoryLength), UserManagementResult.InvalidPasswordError);
            }

            CheckPasswordRestrictions_CharSets(user, password, signature);
        }

        /// <summary>
        /// Compares this object with other group by group and returns the display name of each
        /// group where any value or its override flag differs. The names come out in a fixed order,
        /// starting with client inactivity and ending with user account restrictions, and each
        /// group appears at most once. Identical policies give an empty list.
        /// </summary>
        public IEnumerable<string> GetChangedPoliciesList(UserDatabasePolicies other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            var result = new List<string>();
            // Each group is one boolean expression over the same properties the group's keys back,
            // so a change to any key in a group adds the group name once.
            bool different =
                    ClientLockingDuration != other.ClientLockingDuration ||
                    ConsoleClosingDuration != other.ConsoleClosingDuration ||
                    OrgUnitsCanOverrideClientInactivity != other.OrgUnitsCanOverrideClientInactivity;
            if (different)
                result.Add(PolicyDisplayName_ClientInactivity);

            different =
                    LogonUserNameDefault != other.LogonUserNameDefault ||
                    OrgUnitsCanOverrideLogonUserNameDefault != other.OrgUnitsCanOverrideLogonUserNameDefault;
            if (different)
                result.Add(PolicyDisplayName_LogonUserNameDefault);

            // String properties are compared with the string != operator, which compares contents,
            // so two equal domain lists are not reported as changed.
            different =
                    LdapLogonEnabled != other.LdapLogonEnabled ||
                    SilentLDAPLogonAllowed != other.SilentLDAPLogonAllowed ||
                    LdapDomains != other.LdapDomains ||
                    OrgUnitsCanOverrideLdapLogon != other.OrgUnitsCanOverrideLdapLogon;
            if (different)
                result.Add(PolicyDisplayName_LDAPLogon);

            // Flags are compared as the whole integer, so turning one character set on or off
            // reports the char set group.
            different =
                    PasswordCharacterSetCount != other.PasswordCharacterSetCount ||
                    PasswordCharacterFlags != other.PasswordCharacterFlags ||
                    OrgUnitsCanOverridePasswordCharSet != other.OrgUnitsCanOverridePasswordCharSet;
            if (different)
                result.Add(PolicyDisplayName_PasswordCharSet);

            different =
                    MinimalPasswordLength != other.MinimalPasswordLength ||
                    OrgUnitsCanOverrideMinimalPasswordLength != other.OrgUnitsCanOverrideMinimalPasswordLength;
            if (different)
                result.Add(PolicyDisplayName_MinimalPasswordLength);

            // The notification switches and addresses are part of the retry limit group, matching
            // the keys copied by the two-argument constructor.
            different =
                    WrongPasswordRetryLimit != other.WrongPasswordRetryLimit ||
                    NotifyAccountLocked != other.NotifyAccountLocked ||
                    NotifyAccountLockedEmail != other.NotifyAccountLockedEmail ||
                    NotifyAccountSignatureLocked != other.NotifyAccountSignatureLocked ||
                    NotifySignatureLockedEmail != other.NotifySignatureLockedEmail ||
                    OrgUnitsCanOverrideWrongPasswordRetryLimit != other.OrgUnitsCanOverrideWrongPasswordRetryLimit;
            if (different)
                result.Add(PolicyDisplayName_WrongPasswordRetryLimit);

            different =
                    PasswordHistoryLength != other.PasswordHistoryLength ||
                    OrgUnitsCanOverridePasswordHistoryLength != other.OrgUnitsCanOverridePasswordHistoryLength;
            if (different)
                result.Add(PolicyDisplayName_PasswordHistoryLength);

            // LIMS transfer ready mode is checked here and reported under the signature policies
            // name; PolicyDisplayName_LIMSTransfer is not added.
            different =
                    SubmitterReviewerDifferent != other.SubmitterReviewerDifferent ||
                    SubmitterApproverDifferent != other.SubmitterApproverDifferent ||
                    ReviewerApproverDifferent != other.ReviewerApproverDifferent ||
                    UndoSignNeedsPassword != other.UndoSignNeedsPassword ||
                    LIMSTransferReadyMode != other.LIMSTransferReadyMode ||
                    OrgUnitsCanOverrideSignaturePolicies != other.OrgUnitsCanOverrideSignaturePolicies;
            if (different)
                result.Add(PolicyDisplayName_SignaturePolicies);

            different =
                    SignatureProgramSubmit != other.SignatureProgramSubmit ||
                    SignatureProgramSubmitParameter != other.SignatureProgramSubmitParameter ||
                    SignatureProgramReview != other.SignatureProgramReview ||
                    SignatureProgramReviewParameter != other.SignatureProgramReviewParameter ||
                    SignatureProgramApprove != other.SignatureProgramApprove ||
                    SignatureProgramApproveParameter != other.SignatureProgramApproveParameter ||
                    SignatureProgramRemoveSignature != other.SignatureProgramRemoveSignature ||
                    SignatureProgramRemoveSignatureParameter != other.SignatureProgramRemoveSignatureParameter ||
                    OrgUnitsCanOverrideSignaturePrograms != other.OrgUnitsCanOverrideSignaturePrograms;
            if (different)
                result.Add(PolicyDisplayName_SignaturePrograms);

            different =
                    EnforceAuthenticationForLockInjections != other.EnforceAuthenticationForLockInjections ||
                    EnforceAuthenticationForUnlockInjections != other.EnforceAuthenticationForUnlockInjections ||
                    OrgUnitsCanOverrideFurtherAuthentication != other.OrgUnitsCanOverrideFurtherAuthentication;
            if (different)
                result.Add(PolicyDisplayName_FurtherAuthentication);
            // Password recovery has no override flag, so only the mode itself is compared.
            different = PasswordRecoveryMode != other.PasswordRecoveryMode;
            if (different)
                result.Add(PolicyDisplayName_PasswordRecovery);


            // The three account restriction switches are reported under one name.
            different =
                AllowDeleteUsers != other.AllowDeleteUsers ||
                AllowRenameUsers != other.AllowRenameUsers ||
                AllowReuseUserNames != other.AllowReuseUserNames;

            if (different)
                result.Add(PolicyDisplayName_UserAccountRestrictions);


            return result;
        }

        /// <summary>
        /// Enum policy stored through GetEnumValue; MostRecentUser is the value passed as default
        /// when the key is absent.
        /// </summary>
        public LogonUserNameDefault LogonUserNameDefault
        {
            get { return PoliciesSet.GetEnumValue(LOGON_USER_NAME_DEFAULT, LogonUserNameDefault.MostRecentUser); }
            set { PoliciesSet.AddEnumValue(LOGON_USER_NAME_DEFAULT, value); }
        }

        public bool OrgUnitsCanOverrideLogonUserNameDefault
        {
            get { return PoliciesSet.GetBoolValue(LOGON_USER_NAME_OVERRIDE, false); }
            set { PoliciesSet.AddBoolValue(LOGON_USER_NAME_OVERRIDE, value); }
        }

        /// <summary>
        /// Display names are static because they depend only on resources, not on the stored
        /// values; GetChangedPoliciesList returns these.
        /// </summary>
        public static string PolicyDisplayName_LogonUserNameDefault
        {
            get { return UserManagementResources.USERDB_POLICY_LOGON_USER_NAME_DEFAULT; }
        }

        /// <summary>
        /// The domain list is stored as one string, with an empty string passed as default.
        /// </summary>
        public string LdapDomains
        {
            get { return PoliciesSet.GetStringValue(LDAP_LOGON_DOMAINS, string.Empty); }
            set
            {
                // Null is normalized to empty before storing, so the getter never gives back null
                // from this setter.
                var ldapDomains = value ?? string.Empty;

                if (!string.IsNullOrEmpty(ldapDomains))
                {
                    // Strip leading and trailing whitespaces.
                    ldapDomains = ldapDomains.Trim();

                    // Replace embedded carriage returns with semi-colons.
                    ldapDomains = ldapDomains.Replace("\r\n", ";");
                    // CRLF pairs are replaced before lone LF so a CRLF becomes one semicolon
                    // instead of a CR followed by one. Example: " a.local\r\nb.local\n" is trimmed
                    // to "a.local\r\nb.local" and stored as "a.local;b.local".
                    ldapDomains = ldapDomains.Replace("\n", ";");
                }

                PoliciesSet.AddStringValue(LDAP_LOGON_DOMAINS, ldapDomains);
            }
        }

        /// <summary>
        /// Gets or sets whether it is allowed to log on to Chromeleon by (silent or non-silent) LDAP logon.
        /// </summary>
        public bool LdapLogonEnabled
        {
            get { return PoliciesSet.GetBoolValue(LDAP_LOGON_ENABLED, false); }
            set { PoliciesSet.AddBoolValue(LDAP_LOGON_ENABLED, value); }
        }

        /// <summary>
        /// LDAP logon applies to a user only when the policy enables it and the user's password
        /// data asks for LDAP; the policy switch is checked first so the per-user flag has no
        /// effect while LDAP is off.
        /// </summary>
        public bool IsLdapLogonEnabledFor(PasswordData passwordData)
        {
            if (passwordData == null)
            {
                throw new ArgumentNullException("passwordData");
            }

            if (!LdapLogonEnabled)
            {
                return false;
            }

            return passwordData.UseLDAP;
        }

        /// <summary>
        /// Gets or sets whether LDAP logon is silent (no password dialog).
        /// </summary>
        public bool SilentLDAPLogonAllowed
        {
            get { return PoliciesSet.GetBoolValue(LDAP_LOGON_SILENT, false); }
            set { PoliciesSet.AddBoolValue(LDAP_LOGON_SILENT, value); }
        }

        /// <summary>
        /// Gets or sets whether or not LDAP logon settings in this policies set can be overridden by users with Policies/Common/Modify permission
        /// for a subordinate organizational unit.
        /// </summary>
        public bool OrgUnitsCanOverrideLdapLogon
        {
            get { return PoliciesSet.GetBoolValue(LDAP_LOGON_OVERRIDE, false); }
            set { PoliciesSet.AddBoolValue(LDAP_LOGON_OVERRIDE, value); }
        }

        public static string PolicyDisplayName_LDAPLogon
        {
            get { return UserManagementResources.USERDB_POLICY_LDAP_LOGON; }
        }

        /// <summary>
        /// Returns the disabled text, or one of two format strings chosen by
        /// SilentLDAPLogonAllowed, filled with LdapDomains through the current culture.
        /// </summary>
        public string ToLocalizedLDAPLogonString()
        {
            if (!LdapLogonEnabled)
            {
                return UserManagementResources.NAME_LDAP_LOGON_DISABLED;
            }

            string type = SilentLDAPLogonAllowed
                ? UserManagementResources.NAME_SILENT_LDAP_LOGON_ENABLED_1
                : UserManagementResources.NAME_LDAP_LOGON_ENABLED_1;

            return string.Format(CultureInfo.CurrentCulture, type, LdapDomains);
        }

        /// <summary>
        /// Zero is passed as default, so a set without this key looks at no earlier passwords.
        /// </summary>
        public int PasswordHistoryLength
        {
            get
            {
                int value = PoliciesSet.GetIntValue(PASSWORD_HISTORY_LENGTH, 0);
                return value;
            }
            set
            {
                PoliciesSet.AddIntValue(PASSWORD_HISTORY_LENGTH, value);
            }
        }

        public bool OrgUnitsCanOverridePasswordHistoryLength
        {
            get { return PoliciesSet.GetBoolValue(PASSWORD_HISTORY_OVERRIDE, false); }
            set { PoliciesSet.AddBoolValue(PASSWORD_HISTORY_OVERRIDE, value); }
        }

        public static string PolicyDisplayName_PasswordHistoryLength
        {
            get { return UserManagementResources.USERDB_POLICY_PASSWORD_HISTORY_LENGTH; }
        }

        /// <summary>
        /// Reads 6 when the key is absent; CheckPasswordRestrictions reads it twice, once to
        /// compare and once for the message.
        /// </summary>
        public int MinimalPasswordLength
        {
            get { return PoliciesSet.GetIntValue(PASSWORD_MIN_LENGTH, DEFAULT_MINIMAL_PASSWORD_LENGTH); }
            set { PoliciesSet.AddIntValue(PASSWORD_MIN_LENGTH, value); }
        }

        public bool OrgUnitsCanOverrideMinimalPasswordLength
        {
            get { return PoliciesSet.GetBoolValue(PASSWORD_MIN_LENGTH_OVERRIDE, false); }
            set { PoliciesSet.AddBoolValue(PASSWORD_MIN_LENGTH_OVERRIDE, value); }
        }

        public static string PolicyDisplayName_MinimalPasswordLength
        {
            get { return UserManagementResources.USERDB_POLICY_MINIMAL_PASSWORD_LENGTH; }
        }

        /// <summary>
        /// Reads 5 when the key is absent.
        /// </summary>
        public int WrongPasswordRetryLimit
        {
            get { return PoliciesSet.GetIntValue(PASSWORD_RETRY_LIMIT, DEFAULT_WRONG_PASSWORD_RETRY_LIMIT); }
            set { PoliciesSet.AddIntValue(PASSWORD_RETRY_LIMIT, value); }
        }

        public bool OrgUnitsCanOverrideWrongPasswordRetryLimit
        {
            get { return PoliciesSet.GetBoolValue(PASSWORD_RETRY_LIMIT_OVERRIDE, false); }
            set { PoliciesSet.AddBoolValue(PASSWORD_RETRY_LIMIT_OVERRIDE, value); }
        }

        /// <summary>
        /// A limit of zero or less is shown as disabled; otherwise the number is formatted for the
        /// current culture, e.g. 5 gives "5".
        /// </summary>
        public string ToLocalizedWrongPasswordRetryLimitString()
        {
            if (WrongPasswordRetryLimit <= 0)
            {
                return UserManagementResources.NAME_WRONG_PASSWORD_RETRY_LIMIT_DISABLED;
            }

            return WrongPasswordRetryLimit.ToString(CultureInfo.CurrentCulture);
        }

        public static string PolicyDisplayName_WrongPasswordRetryLimit
        {
            get { return UserManagementResources.USERDB_POLICY_WRONG_PASSWORD_RETRY_LIMIT; }
        }

        public bool NotifyAccountLocked
        {
            get { return PoliciesSet.GetBoolValue(NOTIFY_ACCOUNT_LOCKED, false); }
            set { PoliciesSet.AddBoolValue(NOTIFY_ACCOUNT_LOCKED, value); }
        }

        /// <summary>
        /// Address used with NotifyAccountLocked; empty string when the key is absent.
        /// </summary>
        public string NotifyAccountLockedEmail
        {
            get { return PoliciesSet.GetStringValue(NOTIFY_ACCOUNT_LOCKED_EMAIL, string.Empty); }
            set { PoliciesSet.AddStringValue(NOTIFY_ACCOUNT_LOCKED_EMAIL, value); }
        }

        public bool NotifyAccountSignatureLocked
        {
            get { return PoliciesSet.GetBoolValue(NOTIFY_ACCOUNT_SIGNATURE_LOCKED, false); }
            set { PoliciesSet.AddBoolValue(NOTIFY_ACCOUNT_SIGNATURE_LOCKED, value); }
        }

        public string NotifySignatureLockedEmail
        {
            get { return PoliciesSet.GetStringValue(NOTIFY_SIGNATURE_LOCKED_EMAIL, string.Empty); }
            set { PoliciesSet.AddStringValue(NOTIFY_SIGNATURE_LOCKED_EMAIL, value); }
        }

        /// <summary>
        /// Number of sets a password must use; zero is the default and turns the rule off in both
        /// the check and the display text.
        /// </summary>
        public int PasswordCharacterSetCount
        {
            get { return PoliciesSet.GetIntValue(PASSWORD_CHARSSET_COUNT, 0); }
            set { PoliciesSet.AddIntValue(PASSWORD_CHARSSET_COUNT, value); }
        }

        /// <summary>
        /// Bit mask built from the CHARSETMASK values; the four UseCharSet properties read and
        /// write single bits of it.
        /// </summary>
        public int PasswordCharacterFlags
        {
            get { return PoliciesSet.GetIntValue(PASSWORD_CHARSSET_FLAGS, 0); }
            set { PoliciesSet.AddIntValue(PASSWORD_CHARSSET_FLAGS, value); }
        }

        /// <summary>
        /// The getter tests one bit; the setter reads the whole mask, sets or clears the bit, and
        /// writes the mask back, leaving the other bits unchanged. Example: flags 0x6 with
        /// UseCharSetLowerCase = true become 0x7; setting it false again gives 0x6.
        /// </summary>
        public bool UseCharSetLowerCase
        {
            get
            {
                return 0 != (PasswordCharacterFlags & CHARSETMASK_LOWERCASE);
            }
            set
            {
                if (value)
                    PasswordCharacterFlags |= CHARSETMASK_LOWERCASE;
                else
                    PasswordCharacterFlags &= ~CHARSETMASK_LOWERCASE;
            }
        }

        /// <summary>
        /// Same read-modify-write pattern as UseCharSetLowerCase, on bit 0x2.
        /// </summary>
        public bool UseCharSetUpperCase
        {
            get
            {
                return 0 != (PasswordCharacterFlags & CHARSETMASK_UPPERCASE);
            }
            set
            {
                if (value)
                    PasswordCharacterFlags |= CHARSETMASK_UPPERCASE;
                else
                    PasswordCharacterFlags &= ~CHARSETMASK_UPPERCASE;
            }
        }

        /// <summary>
        /// Same read-modify-write pattern, on bit 0x4.
        /// </summary>
        public bool UseCharSetNumbers
        {
            get
            {
                return 0 != (PasswordCharacterFlags & CHARSETMASK_NUMBERS);
            }
            set
            {
                if (value)
                    PasswordCharacterFlags |= CHARSETMASK_NUMBERS;
                else
                    PasswordCharacterFlags &= ~CHARSETMASK_NUMBERS;
            }
        }

        /// <summary>
        /// Same read-modify-write pattern, on bit 0x8; characters outside ASCII letters and digits
        /// count toward this set.
        /// </summary>
        public bool UseCharSetOtherCharacters
        {
            get
            {
                return 0 != (PasswordCharacterFlags & CHARSETMASK_OTHERCHARS);
            }
            set
            {
                if (value)
                    PasswordCharacterFlags |= CHARSETMASK_OTHERCHARS;
                else
                    PasswordCharacterFlags &= ~CHARSETMASK_OTHERCHARS;
            }
        }

        /// <summary>
        /// Gets or sets whether or not password char set settings in this policies set
        /// can be overridden by users with Policies/Common/Modify permission for a subordinate organizational unit.
        /// </summary>
        public bool OrgUnitsCanOverridePasswordCharSet
        {
            get { return PoliciesSet.GetBoolValue(PASSWORD_CHARSSET_OVERRIDE, false); }
            set { PoliciesSet.AddBoolValue(PASSWORD_CHARSSET_OVERRIDE, value); }
        }

        /// <summary>
        /// Gets the localized name of this policy for diplay.
        /// </summary>
        public static string PolicyDisplayName_PasswordCharSet
        {
            get { return UserManagementResources.USERDB_POLICY_PASSWORD_CHAR_SET; }
        }
        /// <summary>
        /// Returns the no-restriction text when the count is zero or no set is enabled; otherwise
        /// formats the stored count and the names of the enabled sets, joined by ", ". Unlike the
        /// password check, the count shown here is not capped at the number of enabled sets.
        /// </summary>
        public string ToLocalizedPasswordCharacterSetString()
        {
            if (PasswordCharacterSetCount == 0)
            {
                return UserManagementResources.NAME_NO_PASSWORD_CHARSET_RESTRICTIONS;
            }

            var usedSets = new List<string>();
            if (UseCharSetLowerCase)
            {
                usedSets.Add(UserManagementResources.NAME_PASSWORD_CHARSET_LOWERCASE);
            }
            if (UseCharSetUpperCase)
            {
                usedSets.Add(UserManagementResources.NAME_PASSWORD_CHARSET_UPPERCASE);
            }
            if (UseCharSetNumbers)
            {
                usedSets.Add(UserManagementResources.NAME_PASSWORD_CHARSET_NUMBERS);
            }
            if (UseCharSetOtherCharacters)
            {
                usedSets.Add(UserManagementResources.NAME_PASSWORD_CHARSET_OTHER);
            }
            // Flags of zero make the rule a no-op in CheckPasswordRestrictions_CharSets, so the
            // same text as a zero count is shown.
            if (usedSets.Count < 1)
                return UserManagementResources.NAME_NO_PASSWORD_CHARSET_RESTRICTIONS;
            
            string manySets = string.Format(CultureInfo.CurrentCulture, UserManagementResources.NAME_PASSWORD_CHARSET_RESTRICTIONS, PasswordCharacterSetCount,
                string.Join(", ", usedSets));

            return manySets;
        }

        public bool SubmitterReviewerDifferent
        {
            get { return PoliciesSet.GetBoolValue(SIGNATURE_SUBMITTER_REVIEWER_DIFFERENT, false); }
            set { PoliciesSet.AddBoolValue(SIGNATURE_SUBMITTER_REVIEWER_DIFFERENT, value); }
        }

        public bool SubmitterApproverDifferent
        {
            get { return PoliciesSet.GetBoolValue(SIGNATURE_SUBMITTER_APPROVER_DIFFERENT, false); }
            set { PoliciesSet.AddBoolValue(SIGNATURE_SUBMITTER_APPROVER_DIFFERENT, value); }
        }

        public bool ReviewerApproverDifferent
        {
            get { return PoliciesSet.GetBoolValue(SIGNATURE_REVIEWER_APPROVER_DIFFERENT, false); }
            set { PoliciesSet.AddBoolValue(SIGNATURE_REVIEWER_APPROVER_DIFFERENT, value); }
        }

        public bool UndoSignNeedsPassword
        {
            get { return PoliciesSet.GetBoolValue(SIGNATURE_REMOVE_NEEDS_PASSWORD, false); }
            set { PoliciesSet.AddBoolValue(SIGNATURE_REMOVE_NEEDS_PASSWORD, value); }
        }

        public static string PolicyDisplayName_SignaturePolicies
        {
            get { return UserManagementResources.USERDB_POLICY_SIGNATURE_POLICIES; }
        }

        /// <summary>
        /// Gets or sets whether or not signature settings in this policies set can be overridden by users with Policies/Common/Modify permission
        /// for a subordinate organizational unit.
        /// </summary>
        public bool OrgUnitsCanOverrideSignaturePolicies
        {
            get { return PoliciesSet.GetBoolValue(SIGNATURE_OVERRIDE, false); }
            set { PoliciesSet.AddBoolValue(SIGNATURE_OVERRIDE, value); }
        }

        /// <summary>
        /// Enum policy with Never passed as default when the key is absent.
        /// </summary>
        public LIMSReadyType LIMSTransferReadyMode
        {
            get { return PoliciesSet.GetEnumValue(LIMS_TRANSFER_READY_MODE, LIMSReadyType.Never); }
            set { PoliciesSet.AddEnumValue(LIMS_TRANSFER_READY_MODE, value); }
        }

        public static string PolicyDisplayName_LIMSTransfer
        {
            get { return UserManagementResources.USERDB_POLICY_LIMS_TRANSFER_READY; }
        }

        /// <summary>
        /// Gets or sets the program name which is executed when a project is submitted.
        /// </summary>
        public string SignatureProgramSubmit
        {
            // Signature program strings pass null as default rather than an empty string, so
            // readers must expect null when nothing is configured.
            get { return PoliciesSet.GetStringValue(SIGNATURE_PGM_SUBMIT, null); }
            set { PoliciesSet.AddStringValue(SIGNATURE_PGM_SUBMIT, value); }
        }

        /// <summary>
        /// Gets or sets the program parameter for SignatureProgramSubmit.
        /// </summary>
        public string SignatureProgramSubmitParameter
        {
            get { return PoliciesSet.GetStringValue(SIGNATURE_PGM_SUBMIT_PARAM, null); }
            set { PoliciesSet.AddStringValue(SIGNATURE_PGM_SUBMIT_PARAM, value); }
        }

        /// <summary>
        /// Gets or sets the program name which is executed when a project is reviewed.
        /// </summary>
        public string SignatureProgramReview
        {
            get { return PoliciesSet.GetStringValue(SIGNATURE_PGM_REVIEW, null); }
            set { PoliciesSet.AddStringValue(SIGNATURE_PGM_REVIEW, value); }
        }

        /// <summary>
        /// Gets or sets the program parameter for SignatureProgramReview.
        /// </summary>
        public string SignatureProgramReviewParameter
        {
            get { return PoliciesSet.GetStringValue(SIGNATURE_PGM_REVIEW_PARAM, null); }
            set { PoliciesSet.AddStringValue(SIGNATURE_PGM_REVIEW_PARAM, value); }
        }

        /// <summary>
        /// Gets or sets the program name which is executed when a project is approved.
        /// </summary>
        public string SignatureProgramApprove
        {
            get { return PoliciesSet.GetStringValue(SIGNATURE_PGM_APPROVE, null); }
            set { PoliciesSet.AddStringValue(SIGNATURE_PGM_APPROVE, value); }
        }

        /// <summary>
        /// Gets or sets the program parameter for SignatureProgramApprove.
        /// </summary>
        public string SignatureProgramApproveParameter
        {
            get { return PoliciesSet.GetStringValue(SIGNATURE_PGM_APPROVE_PARAM, null); }
            set { PoliciesSet.AddStringValue(SIGNATURE_PGM_APPROVE_PARAM, value); }
        }

        /// <summary>
        /// Gets or sets the program name which is executed when a signature is removed.
        /// </summary>
        public string SignatureProgramRemoveSignature
        {
            get { return PoliciesSet.GetStringValue(SIGNATURE_PGM_REMOVE, null); }
            set { PoliciesSet.AddStringValue(SIGNATURE_PGM_REMOVE, value); }
        }

        /// <summary>
        /// Gets or sets the program parameter for SignatureProgramRemoveSignature.
        /// </summary>
        public string SignatureProgramRemoveSignatureParameter
        {
            get { return PoliciesSet.GetStringValue(SIGNATURE_PGM_REMOVE_PARAM, null); }
            set { PoliciesSet.AddStringValue(SIGNATURE_PGM_REMOVE_PARAM, value); }
        }

        /// <summary>
        /// Gets or sets whether or not signature program settings in this policies set can be overridden by users with Policies/Common/Modify permission
        /// for a subordinate organizational unit.
        /// </summary>
        public bool OrgUnitsCanOverrideSignaturePrograms
        {
            get { return PoliciesSet.GetBoolValue(SIGNATURE_PGM_OVERRIDE, false); }
            set { PoliciesSet.AddBoolValue(SIGNATURE_PGM_OVERRIDE, value); }
        }

        public static string PolicyDisplayName_SignaturePrograms
        {
            get { return UserManagementResources.USERDB_POLICY_SIGNATURE_PROGRAMS; }
        }

        public bool EnforceAuthenticationForLockInjections
        {
            get { return PoliciesSet.GetBoolValue(AUTHENTICATION_LOCK_INJECTIONS, false); }
            set { PoliciesSet.AddBoolValue(AUTHENTICATION_LOCK_INJECTIONS, value); }
        }

        public bool EnforceAuthenticationForUnlockInjections
        {
            get { return PoliciesSet.GetBoolValue(AUTHENTICATION_UNLOCK_INJECTIONS, false); }
            set { PoliciesSet.AddBoolValue(AUTHENTICATION_UNLOCK_INJECTIONS, value); }
        }

        /// <summary>
        /// Gets or sets whether or not further authentication settings in this policies set can be
        /// overridden by users with Policies/Common/Modify permission for a subordinate organizational unit.
        /// </summary>
        public bool OrgUnitsCanOverrideFurtherAuthentication
        {
            get { return PoliciesSet.GetBoolValue(AUTHENTICATION_OVERRIDE, false); }
            set { PoliciesSet.AddBoolValue(AUTHENTICATION_OVERRIDE, value); }
        }

        public static string PolicyDisplayName_FurtherAuthentication
        {
            get { return UserManagementResources.USERDB_POLICY_FURTHER_AUTHENTICATION; }
        }

        /// <summary>
        /// Client locking duration in the unit the callers use; zero, the default, is written by
        /// WriteTo as "no".
        /// </summary>
        public int ClientLockingDuration
        {
            get { return PoliciesSet.GetIntValue(CLIENT_INACTIVITY_CLIENT_LOCKING_DURATION, 0); }
            set { PoliciesSet.AddIntValue(CLIENT_INACTIVITY_CLIENT_LOCKING_DURATION, value); }
        }

        public int ConsoleClosingDuration
        {
            get { return PoliciesSet.GetIntValue(CLIENT_INACTIVITY_CONSOLE_CLOSING_DURATION, 0); }
            set { PoliciesSet.AddIntValue(CLIENT_INACTIVITY_CONSOLE_CLOSING_DURATION, value); }
        }

        /// <summary>
        /// Gets or sets whether or not client inactivity settings in this policies set can be overridden by users with Policies/Common/Modify permission
        /// for a subordinate organizational unit.
        /// </summary>
        public bool OrgUnitsCanOverrideClientInactivity
        {
            get { return PoliciesSet.GetBoolValue(CLIENT_INACTIVITY_OVERRIDE, false); }
            set { PoliciesSet.AddBoolValue(CLIENT_INACTIVITY_OVERRIDE, value); }
        }

        public static string PolicyDisplayName_ClientInactivity
        {
            get { return UserManagementResources.USERDB_POLICY_CLIENT_INACTIVITY; }
        }

        /// <summary>
        /// Values are stored as explicit integers, so the numbers must stay as they are for stored
        /// sets to read back the same mode.
        /// </summary>
        public enum PasswordRecoveryType
        {
            Unspecified = 0,
            Enabled = 1,
            Disabled = 2,
            Removed = 3
        }

        /// <summary>
        /// Maps the stored integer to the enum explicitly; any integer outside 0 to 3, as well as a
        /// missing key, reads as Unspecified.
        /// </summary>
        public PasswordRecoveryType PasswordRecoveryMode
        {
            get
            {
                int typeValue = PoliciesSet.GetIntValue(PASSWORD_RECOVERY_MODE, 0);

                switch (typeValue)
                {
                    case 0:
                        return PasswordRecoveryType.Unspecified;
                    case 1:
                        return PasswordRecoveryType.Enabled;
                    case 2:
                        return PasswordRecoveryType.Disabled;
                    case 3:
                        return PasswordRecoveryType.Removed;
                    default:
                        return PasswordRecoveryType.Unspecified;
                }
            }

            // Writes the integer matching each named value; a value outside the four named ones
            // matches no case, so nothing is written and the previously stored mode remains.
            set
            {
                switch (value)
                {
                    case PasswordRecoveryType.Unspecified:
                        PoliciesSet.AddIntValue(PASSWORD_RECOVERY_MODE, 0);
                        break;
                    case PasswordRecoveryType.Enabled:
                        PoliciesSet.AddIntValue(PASSWORD_RECOVERY_MODE, 1);
                        break;
                    case PasswordRecoveryType.Disabled:
                        PoliciesSet.AddIntValue(PASSWORD_RECOVERY_MODE, 2);
                        break;
                    case PasswordRecoveryType.Removed:
                        PoliciesSet.AddIntValue(PASSWORD_RECOVERY_MODE, 3);
                        break;
                }
            }
        }

        public static string PolicyDisplayName_PasswordRecovery
        {
            get { return UserManagementResources.USERDB_POLICY_PASSWORD_RECOVERY; }
        }
        /// <summary>
        /// Maps each named value to its resource text; a value cast from another integer falls to
        /// the default and shows its number, e.g. (PasswordRecoveryType)7 gives "7".
        /// </summary>
        public static string PasswordRecoveryTypeToLocalizedString(PasswordRecoveryType type)
        {
            switch (type)
            {
                case PasswordRecoveryType.Unspecified:
                    return UserManagementResources.USERDB_POLICY_PASSWORD_RECOVERY_UNSPECIFIED;
                case PasswordRecoveryType.Enabled:
                    return UserManagementResources.USERDB_POLICY_PASSWORD_RECOVERY_ENABLED;
                case PasswordRecoveryType.Disabled:
                    return UserManagementResources.USERDB_POLICY_PASSWORD_RECOVERY_DISABLED;
                case PasswordRecoveryType.Removed:
                    return UserManagementResources.USERDB_POLICY_PASSWORD_RECOVERY_REMOVED;
                default:
                    return type.ToString();
            }
        }

        /// <summary>
        /// Goes through PasswordRecoveryMode, so unknown stored integers are shown as the
        /// Unspecified text.
        /// </summary>
        public string ToLocalizedPasswordRecoveryString()
        {
            return PasswordRecoveryTypeToLocalizedString(PasswordRecoveryMode);
        }

        /// <summary>
        /// Account restriction switches all pass false as default, so a set without these keys
        /// reports every restriction as not allowed.
        /// </summary>
        public bool AllowDeleteUsers
        {
            get { return PoliciesSet.GetBoolValue(ALLOW_DELETE_USERS, false); }
            set { PoliciesSet.AddBoolValue(ALLOW_DELETE_USERS, value); }
        }

        public bool AllowRenameUsers
        {
            get { return PoliciesSet.GetBoolValue(ALLOW_RENAME_USERS, false); }
            set { PoliciesSet.AddBoolValue(ALLOW_RENAME_USERS, value); }
        }

        public bool AllowReuseUserNames
        {
            get { return PoliciesSet.GetBoolValue(ALLOW_REUSE_USER_NAMES, false); }
            set { PoliciesSet.AddBoolValue(ALLOW_REUSE_USER_NAMES, value); }
        }

        public static string PolicyDisplayName_UserAccountRestrictions
        {
            get { return UserManagementResources.USERDB_POLICY_USER_ACCOUNT_RESTRICTIONS; }
        }

        /// <summary>
        /// Writes the policies as one sub-object per group, each tagged with the runtime type name,
        /// and ends each group that has an override flag with an OrgUnitOverride yes/no entry.
        /// Values are written in display form: enums and recovery mode as localized text, durations
        /// and retry limit through WriteValueOrNo, which gets a flag that is true only for values
        /// above zero.
        /// </summary>
        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            // GetType is used rather than a fixed name so a derived class is tagged with its own
            // type name.
            var t = GetType().Name;
            // Client inactivity
            var dest = target.AddSubObject("ClientInactivity", t);
            // The condition passed with each duration is true only above zero, so a zero duration
            // is written as a no value rather than as 0.
            dest.WriteValueOrNo("InactivityTimeout", ClientLockingDuration > 0, ClientLockingDuration);
            dest.WriteValueOrNo("CloseConsoleTimeout", ConsoleClosingDuration > 0, ConsoleClosingDuration);
            dest.WriteYesNo("OrgUnitOverride", OrgUnitsCanOverrideClientInactivity);
            // LogonUserName
            dest = target.AddSubObject("LogonUserName", t);
            dest.WriteProperty("LogonUserNameDefault", this.LogonUserNameDefault.ToLocalizedString());
            dest.WriteYesNo("OrgUnitOverride", OrgUnitsCanOverrideLogonUserNameDefault);
            // LDAP logon
            dest = target.AddSubObject("LDAPLogon", t);
            dest.WriteYesNo("LDAPLogonEnabled", LdapLogonEnabled);
            dest.WriteYesNo("SilentLDAPLogon", SilentLDAPLogonAllowed);
            dest.WriteProperty("LogonUserNameDefault", LdapDomains);
            dest.WriteYesNo("OrgUnitOverride", OrgUnitsCanOverrideLdapLogon);
            // char set
            dest = target.AddSubObject("PasswordCharacterSets", t);
            // The count uses int.ToString without a culture argument, unlike the ToLocalized
            // methods that pass CurrentCulture.
            dest.WriteProperty("PasswordCharacterSetCount", PasswordCharacterSetCount.ToString());
            // Set names are gathered in the same order as the display string but joined with ","
            // without a space.
            var enabledCharSets = new List<string>();
            if (UseCharSetLowerCase)
                enabledCharSets.Add(UserManagementResources.NAME_PASSWORD_CHARSET_LOWERCASE);
            if (UseCharSetUpperCase)
                enabledCharSets.Add(UserManagementResources.NAME_PASSWORD_CHARSET_UPPERCASE);
            if (UseCharSetNumbers)
                enabledCharSets.Add(UserManagementResources.NAME_PASSWORD_CHARSET_NUMBERS);
            if (UseCharSetOtherCharacters)
                enabledCharSets.Add(UserManagementResources.NAME_PASSWORD_CHARSET_OTHER);
            dest.WriteProperty("EnabledPasswordCharacterSets", string.Join(",", enabledCharSets));
            dest.WriteYesNo("OrgUnitOverride", OrgUnitsCanOverridePasswordCharSet);
            // min length
            dest = target.AddSubObject("MinimalPasswordLength", t);
            dest.WriteProperty("MinimalPasswordLength", MinimalPasswordLength.ToString());
            dest.WriteYesNo("OrgUnitOverride", OrgUnitsCanOverrideMinimalPasswordLength);
            // wrong attempts
            dest = target.AddSubObject("PasswordAttempts", t);
            // Same rule as the durations: a retry limit of zero or less is written as a no value.
            dest.WriteValueOrNo("AttemptsAllowed", WrongPasswordRetryLimit > 0, WrongPasswordRetryLimit);
            dest.WriteYesNo("SendMailWhenAccountLocked", NotifyAccountLocked);
            dest.WriteProperty("SendMailWhenAccountLockedEmail", NotifyAccountLockedEmail);
            dest.WriteYesNo("SendMailWhenSignatureLocked", NotifyAccountSignatureLocked);
            dest.WriteProperty("SendMailWhenSignatureLockedEmail", NotifySignatureLockedEmail);
            dest.WriteYesNo("OrgUnitOverride", OrgUnitsCanOverrideWrongPasswordRetryLimit);
            // password history
            dest = target.AddSubObject("PasswordHistory", t);
            dest.WriteProperty("PasswordHistoryLength", PasswordHistoryLength.ToString());
            dest.WriteYesNo("OrgUnitOverride", OrgUnitsCanOverridePasswordHistoryLength);
            // signature
            dest = target.AddSubObject("ElectronicSignature", t);
            dest.WriteYesNo("SubmitterAndReviewerMustBeDifferent", SubmitterReviewerDifferent);
            dest.WriteYesNo("SubmitterAndApproverMustBeDifferent", SubmitterApproverDifferent);
            dest.WriteYesNo("ReviewerAndApproverMustBeDifferent", ReviewerApproverDifferent);
            dest.WriteYesNo("RemovingSignatureRequiresPassword", UndoSignNeedsPassword);
            dest.WriteProperty("LIMSTransferReadyMode", LIMSTransferReadyMode.ToLocalizedString());
            dest.WriteYesNo("OrgUnitOverride", OrgUnitsCanOverrideSignaturePolicies);
            // signature programs
            dest = target.AddSubObject("SignaturePrograms", t);
            // These getters can return null when a program or parameter is not set, and the value
            // is handed to WriteProperty as it is.
            dest.WriteProperty("SignatureProgramSubmit", SignatureProgramSubmit);
            dest.WriteProperty("SignatureProgramSubmitParameter", SignatureProgramSubmitParameter);
            dest.WriteProperty("SignatureProgramReview", SignatureProgramReview);
            dest.WriteProperty("SignatureProgramReviewParameter", SignatureProgramReviewParameter);
            dest.WriteProperty("SignatureProgramApprove", SignatureProgramApprove);
            dest.WriteProperty("SignatureProgramApproveParameter", SignatureProgramApproveParameter);
            dest.WriteProperty("SignatureProgramRemove", SignatureProgramRemoveSignature);
            dest.WriteProperty("SignatureProgramRemoveParameter", SignatureProgramRemoveSignatureParameter);
            dest.WriteYesNo("OrgUnitOverride", OrgUnitsCanOverrideSignaturePrograms);
            // password recovery
            dest = target.AddSubObject("PasswordRecovery", t);
            // Written through the static mapping so out-of-range stored integers show the
            // Unspecified text, as in ToLocalizedPasswordRecoveryString.
            dest.WriteProperty("PasswordRecoveryMode", PasswordRecoveryTypeToLocalizedString(PasswordRecoveryMode));
            // Users restrictions
            dest = target.AddSubObject("UserAccountRestrictions", t);
            dest.WriteYesNo("AllowDeleteUsers", AllowDeleteUsers);
            dest.WriteYesNo("AllowRenameUsers", AllowRenameUsers);
            dest.WriteYesNo("AllowReuseUserNames", AllowReuseUserNames);
        }
    }
}
