using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
    /// <summary>
    /// Data-Transfer-Object of a set of Policies.
    /// </summary>
    /// <remarks>
    /// <para>To synchronize with changes in <see cref="PoliciesSet"/>,
    /// this is sedomly used in binary remoting between client and server,
    /// or between server and environmental instance, but mostly to
    /// exchange copies of the policies between the Console.exe and the
    /// management tool (Equinox* suite or FlexManager).</para>
    /// </remarks>
    [CmDataContract]
    public class Policies
    {
        // Constants and statics

        /// <summary>
        /// Minimal password length, normative.
        /// </summary>
        public const int DEFAULT_MINIMUM_PASSWORD_LENGTH = 6;
        /// <summary>
        /// Wrong password retry limit, normative.
        /// </summary>
        public const int DEFAULT_WRONG_PASSWORD_RETRY_LIMIT = 5;

        /// <summary>
        /// Character set flag for lowercase characters.
        /// </summary>
        public int CHARSETMASK_LOWERCASE = (1 << 0);
        /// <summary>
        /// Character Set flag for uppercase characters.
        /// </summary>
        public int CHARSETMASK_UPPERCASE = (1 << 1);
        /// <summary>
        /// Character Set flag for number characters.
        /// </summary>
        public int CHARSETMASK_NUMBERS = (1 << 2);
        /// <summary>
        /// Character Set flag for other (punctuation, symbols) characters.
        /// </summary>
        public int CHARSETMASK_OTHERCHARS = (1 << 3);


        // Private fields - Users

        /// <summary>
        /// Default method to suggest a user name.
        /// </summary>
        [CmDataMember(MemberName = "LogonUserNameDefault")]
        private EnumSerializationAdapter<LogonUserNameDefault> m_LogonUserNameDefault;
        /// <summary>
        /// Minimal length of a password, zero if not enforced.
        /// </summary>
        [CmDataMember(MemberName = "MinimalPasswordLength")]
        private int m_MinimalPasswordLength = DEFAULT_MINIMUM_PASSWORD_LENGTH;

        // Private fields - Password

        /// <summary>
        /// Number of previous passwords to disallow, zero to disable
        /// enforcement of a password history.
        /// </summary>
        [CmDataMember(MemberName = "PasswordHistoryLength")]
        private int m_PasswordHistoryLength;
        /// <summary>
        /// Character types to require in passwords (OR-combination of
        /// CHARSET_xxx flags).
        /// </summary>
        [CmDataMember(MemberName = "PasswordCharacterFlags")]
        private int m_PasswordCharacterFlags;
        /// <summary>
        /// Number of different character sets to require in passwords.
        /// </summary>
        [CmDataMember(MemberName = "PasswordCharacterSetCount")]
        private int m_PasswordCharacterSetCount;

        /// <summary>
        /// Flag wheter to use LDAP for logons. Default is <c>false</c>.
        /// </summary>
        [CmDataMember(MemberName = "LDAPLogonEnabled")]
        private bool m_LDAPLogonEnabled;
        /// <summary>
        /// List of allowed LDAP domains, or <c>null</c>.
        /// </summary>
        [CmDataMember(MemberName = "LdapDomains")]
        private string m_LdapDomains;
        /// <summary>
        /// Flag whether the DCS should try to silently logon to LDAP using
        /// the Windows credentials. Default is <c>false</c>.
        /// </summary>
        [CmDataMember(MemberName = "SilentLDAPLogonAllowed")]
        private bool m_SilentLDAPLogonAllowed;

        /// <summary>
        /// Flag whether reviewer must be different from submitter.
        /// </summary>
        [CmDataMember(MemberName = "SubmitterReviewerDifferent")]
        private bool m_SubmitterReviewerDifferent;
        /// <summary>
        /// Flag whether approver must be different from submitter.
        /// </summary>
        [CmDataMember(MemberName = "SubmitterApproverDifferent")]
        private bool m_SubmitterApproverDifferent;
        /// <summary>
        /// Flag whether reviewer must be different from approver.
        /// </summary>
        [CmDataMember(MemberName = "ReviewerApproverDifferent")]
        private bool m_ReviewerApproverDifferent;
        /// <summary>
        /// Flag whether 'Remove Signature' needs password instead of 
        /// logged on password.       
        /// </summary>
        [CmDataMember(MemberName = "UndoSignNeedsPassword")]
        private bool m_UndoSignNeedsPassword;

        /// <summary>
        /// How LIMS transfer services are required to be ready.
        /// </summary>
        [CmDataMember(MemberName = "LIMSTransferReady")]
        private EnumSerializationAdapter<LIMSReadyType> m_LIMSTransferReady;

        /// <summary>
        /// Time (in minutes) accumulated since last client interaction when automatic
        /// locking of a workstation will happen.
        /// </summary>
        [CmDataMember(MemberName = "ClientLockingDuration")]
        private int m_ClientLockingDuration;

        /// <summary>
        /// Time (in minutes) since last client interaction when automatic workstation
        /// shutdown will happen.
        /// </summary>
        [CmDataMember(MemberName = "ConsoleClosingDuration")]
        private int m_ConsoleClosingDuration;

        /// <summary>
        /// The maximum number of the wrong lockscreen password retry allowed in one sitting.
        /// </summary>
        [CmDataMember(MemberName = "WrongPasswordRetryLimit")]
        private int m_WrongPasswordRetryLimit = DEFAULT_WRONG_PASSWORD_RETRY_LIMIT;

        /// <summary>
        /// Flag if an alert window should be sent to all observers in case
        /// some user is locked out.
        /// </summary>
        [CmDataMember(MemberName = "NotifyAccountLocked")]
        [DefaultValue(false)]
        private bool m_NotifyAccountLocked;

        /// <summary>
        /// Set by both CopyFrom overloads and by ClearToDefaultPolicies, and carried into
        /// ToPoliciesSet just like NotifyAccountLocked; false unless a source sets it.
        /// </summary>
        [CmDataMember(MemberName = "NotifyAccountSignatureLocked")]
        [DefaultValue(false)]
        private bool m_NotifyAccountSignatureLocked;
        /// <summary>
        /// Flag if the user should be challenged for authentication prior to
        /// lock an instrument for sample injection.
        /// </summary>
        [CmDataMember(MemberName = "EnforceAuthenticationForLockInjections")]
        [DefaultValue(false)]
        private bool m_EnforceAuthenticationForLockInjections;

        /// <summary>
        /// Flag if the user should be challenged for authentication prior to
        /// unlock an instrument for sample injection.
        /// </summary>
        [CmDataMember(MemberName = "EnforceAuthenticationForUnlockInjections")]
        [DefaultValue(false)]
        private bool m_EnforceAuthenticationForUnlockInjections;

        // Signature Program related

        /// <summary>
        /// Signature program executable run on Submit.
        /// </summary>
        [CmDataMember(MemberName = "SignatureProgramSubmit")]
        private string m_SignatureProgramSubmit;

        /// <summary>
        /// Signature program parameters to use on Submit.
        /// </summary>
        [CmDataMember(MemberName = "SignatureProgramSubmitParameter")]
        private string m_SignatureProgramSubmitParameter;

        /// <summary>
        /// Signature program executable run on Review.
        /// </summary>
        [CmDataMember(MemberName = "SignatureProgramReview")]
        private string m_SignatureProgramReview;

        /// <summary>
        /// Signature program parameters to use on Review.
        /// </summary>
        [CmDataMember(MemberName = "SignatureProgramReviewParameter")]
        private string m_SignatureProgramReviewParameter;

        /// <summary>
        /// Signature program executable run on Approve.
        /// </summary>
        [CmDataMember(MemberName = "SignatureProgramApprove")]
        private string m_SignatureProgramApprove;

        /// <summary>
        /// Signature program parameters to use on Approve.
        /// </summary>
        [CmDataMember(MemberName = "SignatureProgramApproveParameter")]
        private string m_SignatureProgramApproveParameter;

        /// <summary>
        /// Signature program executable run on remove the signature.
        /// </summary>
        [CmDataMember(MemberName = "SignatureProgramRemoveSignature")]
        private string m_SignatureProgramRemoveSignature;

        /// <summary>
        /// Signature program parameters to use on remove the signature.
        /// </summary>
        [CmDataMember(MemberName = "SignatureProgramRemoveSignatureParameter")]
        private string m_SignatureProgramRemoveSignatureParameter;

        // Construction - Public

        /// <summary>
        /// Initialization with default values.
        /// </summary>
        public Policies()
        {
            // Field initializers have already run, but this call also puts non-null adapters into
            // both enum fields, so the LogonUserNameDefault and LIMSTransferReady getters can read
            // .Value right after construction.
            ClearToDefaultPolicies();
        }   // public Policies()

        /// <summary>
        /// Initialize a copy of the given data object.
        /// </summary>
        public Policies(Policies policiesToCopy)
        {
            // A null source gives the same state as the parameterless constructor rather than an
            // exception, unlike CopyFrom, which throws on null.
            if (null != policiesToCopy)
            {
                // Copies field by field; the two enum adapters are rebuilt rather than shared
                // with the source.
                CopyFrom(policiesToCopy);
            }
            else
            {
                // Needed so that both enum adapters are non-null even when nothing is copied.
                ClearToDefaultPolicies();
            }
        }   // public Policies(Policies policiesToCopy)

        /// <summary>
        /// Initialize with settings from given policies set.
        /// </summary>
        public Policies(PoliciesSet policies)
        {
            // As with the copy constructor, null falls back to defaults instead of reaching
            // CopyFrom's ArgumentNullException.
            if (null != policies)
            {
                // Goes through UserDatabasePolicies, so any defaults or conversions applied there
                // decide the values seen here.
                CopyFrom(policies);
            }
            else
            {
                ClearToDefaultPolicies();
            }
        }   // public Policies(PoliciesSet policies)

        // Properties
        #region User policies

        /// <summary>
        /// Get or set the minimum password length.
        /// </summary>
        public int MinimalPasswordLength
        {
            get { return m_MinimalPasswordLength; }
            set { m_MinimalPasswordLength = value; }
        }   // public int MinimalPasswordLength

        /// <summary>
        /// Gets or sets how many previous passwords should be checked against new passwords.
        /// </summary>
        public int PasswordHistoryLength
        {
            get { return m_PasswordHistoryLength; }
            set { m_PasswordHistoryLength = value; }
        }   // public int PasswordHistoryLength

        /// <summary>
        /// Gets or sets how many character sets must be used in passwords.
        /// </summary>
        public int PasswordCharacterSetCount
        {
            get { return m_PasswordCharacterSetCount; }
            set { m_PasswordCharacterSetCount = value; }
        }   // public int PasswordCharacterSetCount

        /// <summary>
        /// Get or set the character set bit flags.
        /// This is combination of the CHARSETMASK_xxx constants.
        /// </summary>
        public int PasswordCharacterFlags
        {
            get { return m_PasswordCharacterFlags; }
            set { m_PasswordCharacterFlags = value; }
        }   // public int PasswordCharacterFlags

        /// <summary>
        /// Flag whether the password is required to use characters of
        /// the lower case character set.
        /// </summary>
        public bool UseCharSetLowerCase
        {
            // True when the lowercase bit is set in the flags, whatever other bits are set.
            // Example: flags 5 (lowercase 1 | numbers 4) gives true here and false for uppercase.
            get { return !(0 == (m_PasswordCharacterFlags & CHARSETMASK_LOWERCASE)); }
            set
            {
                if (value)
                {
                    // Sets only this bit, so the other required character sets stay as they were.
                    m_PasswordCharacterFlags |= CHARSETMASK_LOWERCASE;
                }
                else
                {
                    // Clears only this bit. Example: flags 5 becomes 4, leaving numbers required.
                    m_PasswordCharacterFlags &= ~CHARSETMASK_LOWERCASE;
                }
            }
        }   // public bool UseCharSetLowerCase

        /// <summary>
        /// Flag wheter the password is required to use characters of
        /// the uppercase character set.
        /// </summary>
        public bool UseCharSetUpperCase
        {
            // Uppercase is bit 1, value 2. Example: flags 3 means both lowercase and uppercase are
            // required.
            get { return !(0 == (m_PasswordCharacterFlags & CHARSETMASK_UPPERCASE)); }
            set
            {
                if (value)
                {
                    // Adds bit value 2 without touching the other sets.
                    m_PasswordCharacterFlags |= CHARSETMASK_UPPERCASE;
                }
                else
                {
                    // Removes bit value 2. Clearing a bit that is not set leaves the flags
                    // unchanged.
                    m_PasswordCharacterFlags &= ~CHARSETMASK_UPPERCASE;
                }
            }
        }   // public bool UseCharSetUpperCase

        /// <summary>
        /// Flag whether the password is required to use characters of
        /// the number character set.
        /// </summary>
        public bool UseCharSetNumbers
        {
            // Numbers is bit 2, value 4.
            get { return !(0 == (m_PasswordCharacterFlags & CHARSETMASK_NUMBERS)); }
            set
            {
                if (value)
                {
                    // Adds bit value 4 without touching the other sets.
                    m_PasswordCharacterFlags |= CHARSETMASK_NUMBERS;
                }
                else
                {
                    // Removes bit value 4 only.
                    m_PasswordCharacterFlags &= ~CHARSETMASK_NUMBERS;
                }
            }
        }   // public bool UseCharSetNumbers

        /// <summary>
        /// Flag whether the password is required to use punctuation or other
        /// characters which are neither lower nor uppercase chars nor numbers.
        /// </summary>
        public bool UseCharSetOtherCharacters
        {
            // Other characters is bit 3, value 8. With all four sets required the flags are 15.
            get { return !(0 == (m_PasswordCharacterFlags & CHARSETMASK_OTHERCHARS)); }
            set
            {
                if (value)
                {
                    // Adds bit value 8 without touching the other sets.
                    m_PasswordCharacterFlags |= CHARSETMASK_OTHERCHARS;
                }
                else
                {
                    // Removes bit value 8 only.
                    m_PasswordCharacterFlags &= ~CHARSETMASK_OTHERCHARS;
                }
            }
        }   // public bool UseCharSetOtherCharacters

        /// <summary>
        /// Gets or sets the suggestion for entering a user name at login.
        /// </summary>
        public LogonUserNameDefault LogonUserNameDefault
        {
            // Relies on the adapter being non-null, which every constructor and
            // ClearToDefaultPolicies ensure. CopyFrom(Policies) gives a new adapter, or null if
            // the source holds null.
            get { return m_LogonUserNameDefault.Value; }
            // Writes into the adapter instance, which belongs to this object only.
            set { m_LogonUserNameDefault.Value = value; }
        }   // public LogonUserNameDefault LogonUserNameDefault

        /// <summary>
        /// Gets or sets the number of wrong passwords which are allowed
        /// to be entered.
        /// </summary>
        public int WrongPasswordRetryLimit
        {
            get { return m_WrongPasswordRetryLimit; }
            set { m_WrongPasswordRetryLimit = value; }
        }   // public int WrongPasswordRetryLimit

        /// <summary>
        /// Gets or sets a list ot domain names which are allowed to be used to
        /// check credentials with the LDAP mechanism.
        /// </summary>
        /// <remarks>Getting this value always returns a non-null string, but
        /// it can be the empty string.
        /// <para>The division between multiple LDAP domains is by newline.</para></remarks>
        public string LdapDomains
        {
            get
            {
                // Callers always get a string back, so they can split or compare without a null
                // check. The stored field itself can still be null, and ToPoliciesSet passes it on
                // as is.
                if (null == m_LdapDomains)
                {
                    return string.Empty;
                }
                return m_LdapDomains;
            }
            set
            {
                // Null or empty input is stored unchanged. Only non-empty input is trimmed.
                m_LdapDomains = value;
                if (!string.IsNullOrEmpty(m_LdapDomains))
                {
                    // Removes leading and trailing whitespace, including a trailing newline after
                    // the last domain.
                    m_LdapDomains = m_LdapDomains.Trim();
                    m_LdapDomains.Replace("\r\n", ";");
                    m_LdapDomains.Replace("\n", ";");
                }
            }
        }   // public string LdapDomains

        /// <summary>
        /// Gets or sets a flag wheter logons through LDAP are allowed.
        /// </summary>
        public bool LdapLogonEnabled
        {
            get { return m_LDAPLogonEnabled; }
            set { m_LDAPLogonEnabled = value; }
        }   // public bool LdapLogonEnabled

        /// <summary>
        /// Gets or sets a flag whether logons through LDAP can implicitly
        /// be done by presenting Windows credentials.
        /// </summary>
        public bool SilentLDAPLogonAllowed
        {
            get { return m_SilentLDAPLogonAllowed; }
            set { m_SilentLDAPLogonAllowed = value; }
        }   // public bool SilentLDAPLogonAllowed

        /// <summary>
        /// Gets or sets a flag if reviewer must be different from submitter.
        /// </summary>
        public bool SubmitterReviewerDifferent
        {
            get { return m_SubmitterReviewerDifferent; }
            set { m_SubmitterReviewerDifferent = value; }
        }   // public bool SubmitterReviewerDifferent

        /// <summary>
        /// Gets or sets a flag if approver must be different from submitter.
        /// </summary>
        public bool SubmitterApproverDifferent
        {
            get { return m_SubmitterApproverDifferent; }
            set { m_SubmitterApproverDifferent = value; }
        }   // public bool SubmitterApproverDifferent

        /// <summary>
        /// Gets or sets a flag if reviewer must be different from approver.
        /// </summary>
        public bool ReviewerApproverDifferent
        {
            get { return m_ReviewerApproverDifferent; }
            set { m_ReviewerApproverDifferent = value; }
        }   // public bool ReviewerApproverDifferent

        /// <summary>
        /// Gets or sets a flag if undo sign function need to enter password
        /// </summary>
        public bool UndoSignNeedsPassword
        {
            get { return m_UndoSignNeedsPassword; }
            set { m_UndoSignNeedsPassword = value; }
        }   // public bool UndoSignNeedsPassword

        /// <summary>
        /// Gets or sets the time (in minutes) accumulated since last client
        /// interaction when automatic locking of a workstation will happen.
        /// </summary>
        public int ClientLockingDuration
        {
            get { return m_ClientLockingDuration; }
            set { m_ClientLockingDuration = value; }
        }

        /// <summary>
        /// Gets or sets how LIMS transfer services are required to be ready.
        /// </summary>
        public LIMSReadyType LIMSTransferReady
        {
            // Same rule as LogonUserNameDefault: this needs a non-null adapter, and
            // CopyFrom(Policies) gives this object its own adapter.
            get { return m_LIMSTransferReady.Value; }
            // Changes the adapter in place rather than replacing it.
            set { m_LIMSTransferReady.Value = value; }
        }   // public LIMSReadyType LIMSTransferReady

        /// <summary>
        /// Gets or sets a flag whether an alert should be sent to all other
        /// client observers when a user account is locked.
        /// </summary>
        public bool NotifyAccountLocked
        {
            get { return m_NotifyAccountLocked; }
            set { m_NotifyAccountLocked = value; }
        }   // public bool NotifyAccountLocked

        /// <summary>
        /// Gets or sets a flag whether an alert should be sent to all other
        /// client observers when a signature account is locked.
        /// </summary>
        public bool NotifyAccountSignatureLocked
        {
            get { return m_NotifyAccountSignatureLocked; }
            set { m_NotifyAccountSignatureLocked = value; }
        }   // public bool NotifyAccountSignatureLocked


        /// <summary>
        /// Gets or sets whether to enforce user authentication prior to lock an instrument for sample injection.
        /// </summary>
        /// <value>Value of true to enforce user authentication, or false otherwise.</value>
        public bool EnforceAuthenticationForLockInjections
        {
            get { return m_EnforceAuthenticationForLockInjections; }
            set { m_EnforceAuthenticationForLockInjections = value; }
        }   // public bool EnforceAuthenticationForLockInjections

        /// <summary>
        /// Gets or sets whether to enforce user authentication prior to unlock an instrument for sample injection.
        /// </summary>
        /// <value>Value of true to enforce user authentication, or false otherwise.</value>
        public bool EnforceAuthenticationForUnlockInjections
        {
            get { return m_EnforceAuthenticationForUnlockInjections; }
            set { m_EnforceAuthenticationForUnlockInjections = value; }
        }   // public bool EnforceAuthenticationForUnlockInjections

        #endregion User policies

        #region Signature Policies

        /// <summary>
        /// Gets or sets the signature program Submit.
        /// </summary>
        public string SignatureProgramSubmit
        {
            get { return m_SignatureProgramSubmit; }
            set { m_SignatureProgramSubmit = value; }
        }   // public string SignatureProgramSubmit

        /// <summary>
        /// Gets or sets the signature program Submit parameter.
        /// </summary>
        public string SignatureProgramSubmitParameter
        {
            get { return m_SignatureProgramSubmitParameter; }
            set { m_SignatureProgramSubmitParameter = value; }
        }   // public string SignatureProgramSubmitParameter

        /// <summary>
        /// Gets or sets the signature program Review.
        /// </summary>
        public string SignatureProgramReview
        {
            get { return m_SignatureProgramReview; }
            set { m_SignatureProgramReview = value; }
        }   // public string SignatureProgramReview

        /// <summary>
        /// Gets or sets the signature program Review parameter.
        /// </summary>
        public string SignatureProgramReviewParameter
        {
            get { return m_SignatureProgramReviewParameter; }
            set { m_SignatureProgramReviewParameter = value; }
        }   // public string SignatureProgramReviewParameter

        /// <summary>
        /// Gets or sets the signature program Approve.
        /// </summary>
        public string SignatureProgramApprove
        {
            get { return m_SignatureProgramApprove; }
            set { m_SignatureProgramApprove = value; }
        }   // public string SignatureProgramApprove

        /// <summary>
        /// Gets or sets the signature program Approve parameter.
        /// </summary>
        public string SignatureProgramApproveParameter
        {
            get { return m_SignatureProgramApproveParameter; }
            set { m_SignatureProgramApproveParameter = value; }
        }   // public string SignatureProgramApproveParameter

        /// <summary>
        /// Gets or sets the signature program remove signature.
        /// </summary>
        public string SignatureProgramRemoveSignature
        {
            get { return m_SignatureProgramRemoveSignature; }
            set { m_SignatureProgramRemoveSignature = value; }
        }   // public string SignatureProgramRemoveSignature

        /// <summary>
        /// Gets or sets the signature program remove signature parameter.
        /// </summary>
        public string SignatureProgramRemoveSignatureParameter
        {
            get { return m_SignatureProgramRemoveSignatureParameter; }
            set { m_SignatureProgramRemoveSignatureParameter = value; }
        }   // public string SignatureProgramRemoveSignatureParameter

        #endregion Signature Policies

        // public methods

        /// <summary>
        /// Copy all policies from another data object.
        /// </summary>
        public void CopyFrom(Policies policiesToCopy)
        {
            if (policiesToCopy == null)
            {
                throw new ArgumentNullException("policiesToCopy");
            }
            // Every serialized field is copied here. A field added to the class must also be added
            // to this method, to the PoliciesSet overload, to ClearToDefaultPolicies and to
            // ToPoliciesSet, or it is silently dropped on copy.
            m_MinimalPasswordLength = policiesToCopy.m_MinimalPasswordLength;
            // Copies the adapter, stored name included, so the two objects do not share one.
            m_LogonUserNameDefault = EnumSerializationAdapter<LogonUserNameDefault>.CreateCopy(policiesToCopy.m_LogonUserNameDefault);
            m_LDAPLogonEnabled = policiesToCopy.m_LDAPLogonEnabled;
            m_LdapDomains = policiesToCopy.m_LdapDomains;
            m_SilentLDAPLogonAllowed = policiesToCopy.m_SilentLDAPLogonAllowed;
            m_SubmitterReviewerDifferent = policiesToCopy.m_SubmitterReviewerDifferent;
            m_SubmitterApproverDifferent = policiesToCopy.m_SubmitterApproverDifferent;
            m_ReviewerApproverDifferent = policiesToCopy.m_ReviewerApproverDifferent;
            m_UndoSignNeedsPassword = policiesToCopy.m_UndoSignNeedsPassword;
            // Also a new adapter, like m_LogonUserNameDefault.
            m_LIMSTransferReady = EnumSerializationAdapter<LIMSReadyType>.CreateCopy(policiesToCopy.m_LIMSTransferReady);
            m_ClientLockingDuration = policiesToCopy.m_ClientLockingDuration;
            m_ConsoleClosingDuration = policiesToCopy.m_ConsoleClosingDuration;
            m_WrongPasswordRetryLimit = policiesToCopy.m_WrongPasswordRetryLimit;
            m_NotifyAccountLocked = policiesToCopy.m_NotifyAccountLocked;
            m_NotifyAccountSignatureLocked = policiesToCopy.m_NotifyAccountSignatureLocked;
            m_EnforceAuthenticationForLockInjections = policiesToCopy.m_EnforceAuthenticationForLockInjections;
            m_EnforceAuthenticationForUnlockInjections = policiesToCopy.m_EnforceAuthenticationForUnlockInjections;
            // Signature Program related
            m_SignatureProgramSubmit = policiesToCopy.m_SignatureProgramSubmit;
            m_SignatureProgramSubmitParameter = policiesToCopy.m_SignatureProgramSubmitParameter;
            m_SignatureProgramReview = policiesToCopy.m_SignatureProgramReview;
            m_SignatureProgramReviewParameter = policiesToCopy.m_SignatureProgramReviewParameter;
            m_SignatureProgramApprove = policiesToCopy.m_SignatureProgramApprove;
            m_SignatureProgramApproveParameter = policiesToCopy.m_SignatureProgramApproveParameter;
            m_SignatureProgramRemoveSignature = policiesToCopy.m_SignatureProgramRemoveSignature;
            m_SignatureProgramRemoveSignatureParameter = policiesToCopy.m_SignatureProgramRemoveSignatureParameter;
            // Password protection
            m_PasswordHistoryLength = policiesToCopy.m_PasswordHistoryLength;
            m_PasswordCharacterFlags = policiesToCopy.m_PasswordCharacterFlags;
            m_PasswordCharacterSetCount = policiesToCopy.m_PasswordCharacterSetCount;
        }   // public void CopyFrom(Policies policiesToCopy)

        /// <summary>
        /// Copy all policies from a policies set.
        /// </summary>
        public void CopyFrom(PoliciesSet policiesSet)
        {
            if (null == policiesSet)
            {
                throw new ArgumentNullException("policiesSet");
            }
            // Every value below is read through this wrapper, so this method and ToPoliciesSet
            // must use matching property names for values to survive a round trip.
            UserDatabasePolicies userPolicies = new UserDatabasePolicies(policiesSet);
            m_MinimalPasswordLength = userPolicies.MinimalPasswordLength;
            // A new adapter is created from the plain enum value, so nothing here is shared with
            // the set.
            m_LogonUserNameDefault = new EnumSerializationAdapter<LogonUserNameDefault>(userPolicies.LogonUserNameDefault);
            m_LDAPLogonEnabled = userPolicies.LdapLogonEnabled;
            m_LdapDomains = userPolicies.LdapDomains;
            m_SilentLDAPLogonAllowed = userPolicies.SilentLDAPLogonAllowed;
            m_SubmitterReviewerDifferent = userPolicies.SubmitterReviewerDifferent;
            m_SubmitterApproverDifferent = userPolicies.SubmitterApproverDifferent;
            m_ReviewerApproverDifferent = userPolicies.ReviewerApproverDifferent;
            m_UndoSignNeedsPassword = userPolicies.UndoSignNeedsPassword;
            // The wrapper exposes this value under the name LIMSTransferReadyMode; this class
            // keeps it as LIMSTransferReady.
            m_LIMSTransferReady = new EnumSerializationAdapter<LIMSReadyType>(userPolicies.LIMSTransferReadyMode);
            m_ClientLockingDuration = userPolicies.ClientLockingDuration;
            m_ConsoleClosingDuration = userPolicies.ConsoleClosingDuration;
            m_WrongPasswordRetryLimit = userPolicies.WrongPasswordRetryLimit;
            m_NotifyAccountLocked = userPolicies.NotifyAccountLocked;
            m_NotifyAccountSignatureLocked = userPolicies.NotifyAccountSignatureLocked;
            m_EnforceAuthenticationForLockInjections = userPolicies.EnforceAuthenticationForLockInjections;
            m_EnforceAuthenticationForUnlockInjections = userPolicies.EnforceAuthenticationForUnlockInjections;
            // Signature Program related
            m_SignatureProgramSubmit = userPolicies.SignatureProgramSubmit;
            m_SignatureProgramSubmitParameter = userPolicies.SignatureProgramSubmitParameter;
            m_SignatureProgramReview = userPolicies.SignatureProgramReview;
            m_SignatureProgramReviewParameter = userPolicies.SignatureProgramReviewParameter;
            m_SignatureProgramApprove = userPolicies.SignatureProgramApprove;
            m_SignatureProgramApproveParameter = userPolicies.SignatureProgramApproveParameter;
            m_SignatureProgramRemoveSignature = userPolicies.SignatureProgramRemoveSignature;
            m_SignatureProgramRemoveSignatureParameter = userPolicies.SignatureProgramRemoveSignatureParameter;
            // Password protection
            m_PasswordHistoryLength = userPolicies.PasswordHistoryLength;
            m_PasswordCharacterFlags = userPolicies.PasswordCharacterFlags;
            m_PasswordCharacterSetCount = userPolicies.PasswordCharacterSetCount;
        }   // public void CopyFrom(PoliciesSet policies)

        /// <summary>
        /// Erase all policy values and set to defaults.
        /// </summary>
        public void ClearToDefaultPolicies()
        {
            // Constants - as done by FlexGUI
            m_MinimalPasswordLength       = DEFAULT_MINIMUM_PASSWORD_LENGTH;
            // Defaults 
            m_LogonUserNameDefault        = new EnumSerializationAdapter<LogonUserNameDefault>(LogonUserNameDefault.MostRecentUser);
            // LDAP logon is off by default. No domains and no silent Windows-credential logon are
            // configured.
            m_LDAPLogonEnabled            = false;
            m_LdapDomains                 = null;
            m_SilentLDAPLogonAllowed      = false;

            // By default one user may hold any of the submitter, reviewer and approver roles.
            m_SubmitterReviewerDifferent  = false;
            m_SubmitterApproverDifferent  = false;
            m_ReviewerApproverDifferent   = false;
            // The only flag here that defaults to true: removing a signature asks for the
            // password.
            m_UndoSignNeedsPassword       = true;
        
            // Default is Never for LIMS transfer readiness. ToPoliciesSet uses the same value when
            // the adapter is missing.
            m_LIMSTransferReady           = new EnumSerializationAdapter<LIMSReadyType>(LIMSReadyType.Never);
            // Zero here means no idle time has been configured for locking the workstation.
            m_ClientLockingDuration       = 0;
            m_ConsoleClosingDuration      = 0;
            // Default of 5 wrong lock-screen passwords, the same value as the field initializer.
            m_WrongPasswordRetryLimit     = DEFAULT_WRONG_PASSWORD_RETRY_LIMIT;
            m_NotifyAccountLocked         = false;
            m_NotifyAccountSignatureLocked = false;
            m_EnforceAuthenticationForLockInjections = false;
            m_EnforceAuthenticationForUnlockInjections = false;

            // Signature Program related
            m_SignatureProgramSubmit        = null;
            // Null for every program and parameter string means no helper program is configured
            // for any signing step.
            m_SignatureProgramSubmitParameter = null;
            m_SignatureProgramReview        = null;
            m_SignatureProgramReviewParameter = null;
            m_SignatureProgramApprove       = null;
            m_SignatureProgramApproveParameter = null;
            m_SignatureProgramRemoveSignature = null;
            m_SignatureProgramRemoveSignatureParameter = null;
            // Password protection
            m_PasswordHistoryLength = 0;
            // No character-set bits and a required set count of zero mean no composition rule is
            // applied to passwords.
            m_PasswordCharacterFlags = 0;
            m_PasswordCharacterSetCount = 0;
        }   // public void ClearToDefaultPolicies()

        /// <summary>
        /// Create a policies set with the same values as this object.
        /// </summary>
        public PoliciesSet ToPoliciesSet()
        {
            // Null adapters fall back to the same defaults that ClearToDefaultPolicies uses
            // (MostRecentUser and Never), so a deserialized object missing those members still
            // converts.
            UserDatabasePolicies policies = new UserDatabasePolicies
            {
                LogonUserNameDefault = ((m_LogonUserNameDefault == null) ? LogonUserNameDefault.MostRecentUser : m_LogonUserNameDefault.Value),
                LdapLogonEnabled = m_LDAPLogonEnabled,
                LdapDomains = m_LdapDomains,
                SilentLDAPLogonAllowed = m_SilentLDAPLogonAllowed,
                MinimalPasswordLength = m_MinimalPasswordLength,
                PasswordHistoryLength = m_PasswordHistoryLength,
                WrongPasswordRetryLimit = m_WrongPasswordRetryLimit,
                PasswordCharacterSetCount = m_PasswordCharacterSetCount,
                PasswordCharacterFlags = m_PasswordCharacterFlags,
                NotifyAccountLocked = m_NotifyAccountLocked,
                NotifyAccountSignatureLocked = m_NotifyAccountSignatureLocked,
                SubmitterReviewerDifferent = m_SubmitterReviewerDifferent,
                SubmitterApproverDifferent = m_SubmitterApproverDifferent,
                ReviewerApproverDifferent = m_ReviewerApproverDifferent,
                UndoSignNeedsPassword = m_UndoSignNeedsPassword,
                LIMSTransferReadyMode = ((m_LIMSTransferReady == null) ? LIMSReadyType.Never : m_LIMSTransferReady.Value),
                SignatureProgramSubmit = m_SignatureProgramSubmit,
                SignatureProgramSubmitParameter = m_SignatureProgramSubmitParameter,
                SignatureProgramReview = m_SignatureProgramReview,
                SignatureProgramReviewParameter = m_SignatureProgramReviewParameter,
                SignatureProgramApprove = m_SignatureProgramApprove,
                SignatureProgramApproveParameter = m_SignatureProgramApproveParameter,
                SignatureProgramRemoveSignature = m_SignatureProgramRemoveSignature,
                SignatureProgramRemoveSignatureParameter = m_SignatureProgramRemoveSignatureParameter,
                EnforceAuthenticationForLockInjections = m_EnforceAuthenticationForLockInjections,
                EnforceAuthenticationForUnlockInjections = m_EnforceAuthenticationForUnlockInjections,
                ClientLockingDuration = m_ClientLockingDuration ,
                ConsoleClosingDuration = m_ConsoleClosingDuration
            };
            // The caller receives the set held by the wrapper, not this object, so later changes
            // here do not reach it.
            return policies.PoliciesSet;
        }   // public PoliciesSet ToPoliciesSet()
    }   // public class Policies
}   // namespace
