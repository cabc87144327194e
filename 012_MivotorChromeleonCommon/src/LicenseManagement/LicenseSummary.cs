/*
 * Defines the serializable data objects used in license management: a per-user configuration
 * entry, the request and response of an information query, license server state, a signed
 * file-backed cache and the licensing exceptions. Each data class marks its stored fields with
 * CmDataMember and names a static GetKnownTypes method in its CmDataContract attribute. That
 * method builds its list of extra types on the first call and returns the same list afterwards.
 * LicenseConfigurationEntry relays changes in its two flag assignment sets as its own
 * PropertyChanged and SaveRequested events. LicenseNfpCache is loaded by Create from a signed XML
 * file and written back, signed again, by Save; a missing, unreadable or unverifiable file yields
 * a fresh empty cache instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Text;
using System.Xml;
using Mivotor.Chromeleon.Common.LicenseManagement.Utilities;
using Mivotor.Common.Serialization;
using log4net;

namespace Mivotor.Chromeleon.Common.LicenseManagement
{

    /*************************
     * LicenseConfigEntry
     *************************/
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class LicenseConfigurationEntry :
        INotifyPropertyChanged, IConfigurationRelevant
    {
        /// <summary>
        /// Set only by the public constructors, which reject null; the private parameterless
        /// constructor leaves it null, which is why GetHashCode and EqualsUser handle a null user.
        /// </summary>
        [CmDataMember(MemberName = "User")]
        private readonly LicenseUserIdentification m_User;
        /// <summary>
        /// Changes inside this set are reported as a "FixLicenses" property change followed by
        /// SaveRequested, through the handler attached in HookPropertyChanged.
        /// </summary>
        [CmDataMember(MemberName = "FixLicenses")]
        private LicenseFlagAssignments m_FixLicenses;
        [CmDataMember(MemberName = "FloatingLicenses")]
        private LicenseFlagAssignments m_FloatingLicenses;
        /// <summary>
        /// Not part of Equals, and changing it raises PropertyChanged but never SaveRequested.
        /// </summary>
        [CmDataMember(MemberName = "LastUsed")]
        private DateTime m_LastUsed;
        [CmDataMember(MemberName = "Comment")]
        private string m_Comment;

        /// <summary>
        /// Leaves User null and starts with two empty flag sets; being private, outside code can
        /// only build an entry through the constructors that require a user.
        /// </summary>
        private LicenseConfigurationEntry()
        {
            m_User = null;
            m_FixLicenses = new LicenseFlagAssignments();
            m_FloatingLicenses = new LicenseFlagAssignments();

            // Must run after both sets exist: without it, edits to the flags would raise neither
            // PropertyChanged nor SaveRequested on this entry.
            HookPropertyChanged();
        }

        /// <summary>
        /// Throws ArgumentNullException for a null user and starts with empty flag sets.
        /// </summary>
        public LicenseConfigurationEntry(LicenseUserIdentification user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            m_User = user;
            m_FixLicenses = new LicenseFlagAssignments();
            m_FloatingLicenses = new LicenseFlagAssignments();

            HookPropertyChanged();
        }

        public LicenseConfigurationEntry(LicenseUserIdentification user,
            LicenseFlagAssignments fixLicenses,
            LicenseFlagAssignments floatingLicenses)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            m_User = user;
            // The entry keeps a new LicenseFlagAssignments built from the argument, so its event
            // handler is attached to that new instance and not to the caller's object; a null
            // argument becomes an empty set.
            if (fixLicenses != null)
            {
                m_FixLicenses = new LicenseFlagAssignments(fixLicenses);
            }
            else
            {
                m_FixLicenses = new LicenseFlagAssignments();
            }
            if (floatingLicenses != null)
            {
                m_FloatingLicenses = new LicenseFlagAssignments(floatingLicenses);
            }
            else
            {
                m_FloatingLicenses = new LicenseFlagAssignments();
            }

            HookPropertyChanged();
        }

        /// <summary>
        /// Filled on the first GetKnownTypes call and returned unchanged on later calls.
        /// </summary>
        private static List<Type> s_KnownTypeList = null;
        private static IEnumerable<Type> GetKnownTypes()
        {
            if (s_KnownTypeList == null)
            {
                s_KnownTypeList = new List<Type> { typeof(LicenseUserIdentification), 
                    typeof(LicenseFlagAssignments) };
            }
            return s_KnownTypeList;
        }

        /// <summary>
        /// Reads through the properties, whose getters create an empty set when a field is null, so
        /// each set that gets hooked here is the one later returned by FixLicenses and
        /// FloatingLicenses.
        /// </summary>
        private void HookPropertyChanged()
        {
            if (FixLicenses != null)
            {
                FixLicenses.PropertyChanged += OnFixedLicensesPropertyChanged;
            }
            if (FloatingLicenses != null)
            {
                FloatingLicenses.PropertyChanged += OnFloatingLicensesPropertyChanged;
            }
        }

        public LicenseUserIdentification User
        {
            get
            {
                return m_User;
            }
        }

        /// <summary>
        /// Never returns null: a null field is replaced by a new empty set, which is then kept in
        /// the field.
        /// </summary>
        public LicenseFlagAssignments FixLicenses
        {
            get
            {
                if (m_FixLicenses == null)
                {
                    m_FixLicenses = new LicenseFlagAssignments();
                }
                return m_FixLicenses;
            }
        }

        public LicenseFlagAssignments FloatingLicenses
        {
            get
            {
                if (m_FloatingLicenses == null)
                {
                    m_FloatingLicenses = new LicenseFlagAssignments();
                }
                return m_FloatingLicenses;
            }
        }

        public DateTime LastUsed
        {
            get
            {
                return m_LastUsed;
            }
            set
            {
                // Assigning the value already held raises nothing; only a real change raises
                // PropertyChanged named "LastUsed".
                if (m_LastUsed != value)
                {
                    m_LastUsed = value;
                    OnPropertyChanged();
                }
            }
        }

        public string Comment
        {
            get
            {
                // A null comment reads as the empty string and is stored as such from then on.
                if (m_Comment == null)
                {
                    m_Comment = string.Empty;
                }
                return m_Comment;
            }
            set
            {
                // Ignores case, so changing "abc" to "ABC" counts as no change: the stored text
                // stays "abc" and no event fires. Assigning "" while the field is null counts as a
                // change and raises both events.
                if (!string.Equals(m_Comment, value, StringComparison.OrdinalIgnoreCase))
                {
                    m_Comment = value;
                    OnPropertyChanged();
                    OnSaveRequested();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so the LastUsed setter reports
        /// "LastUsed" and the Comment setter "Comment"; the flag handlers pass their names
        /// explicitly.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raised after a Comment change and after either flag set reports a change; a LastUsed
        /// change does not raise it.
        /// </summary>
        public event EventHandler SaveRequested;

        private void OnSaveRequested()
        {
            SaveRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Sender and arguments are ignored: any change inside FloatingLicenses becomes a
        /// "FloatingLicenses" change on this entry followed by SaveRequested, in that order.
        /// </summary>
        private void OnFloatingLicensesPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("FloatingLicenses");
            OnSaveRequested();
        }

        private void OnFixedLicensesPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("FixLicenses");
            OnSaveRequested();
        }

        /// <summary>
        /// Depends on the user alone, which agrees with Equals because equal entries must have
        /// equal users; an entry with no user hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            if (User == null)
            {
                return 0;
            }
            else
            {
                return m_User.GetHashCode();
            }
        }

        /// <summary>
        /// Two missing users count as equal; one missing user makes the entries unequal; otherwise
        /// the users' own Equals decides.
        /// </summary>
        private bool EqualsUser(LicenseConfigurationEntry other)
        {
            if (User == null && other.User == null)
            {
                return true;
            }
            else if (User == null || other.User == null)
            {
                return false;
            }
            return User.Equals(other.User);
        }

        /// <summary>
        /// Same null rule as EqualsUser, applied to two flag sets before calling their own Equals.
        /// </summary>
        private static bool EqualLicenseFlagAssignments(LicenseFlagAssignments flags1, LicenseFlagAssignments flags2)
        {
            if (flags1 == null && flags2 == null)
            {
                return true;
            }
            else if (flags1 == null || flags2 == null)
            {
                return false;
            }

            return flags1.Equals(flags2);
        }

        /// <summary>
        /// Checks in order: type via as (a null or foreign object gives false), same reference,
        /// user, FixLicenses set, FloatingLicenses set, Comment. The sets are read from the fields
        /// directly, so a null field is compared as null rather than created. Comment is compared
        /// through its getter with ordinal, case-sensitive !=, so a null and an empty comment are
        /// equal. LastUsed is never compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            LicenseConfigurationEntry other = obj as LicenseConfigurationEntry;
            if (other == null)
            {
                return false;
            }

            if (object.ReferenceEquals(this, other))
            {
                return true;
            }

            if (!EqualsUser(other))
            {
                return false;
            }

            if (!EqualLicenseFlagAssignments(m_FixLicenses, other.m_FixLicenses))
            {
                return false;
            }

            if (!EqualLicenseFlagAssignments(m_FloatingLicenses, other.m_FloatingLicenses))
            {
                return false;
            }

            if (Comment != other.Comment)
            {
                return false;
            }

            return true;
        }
    }

    /*************************
     * LicenseException
     *************************/
    /// <summary>
    /// Licensing exception
    /// </summary>
    public class LicenseException : Exception
    {
        /// <summary>
        /// The message is the localized text returned by ToLocalizedString for the exception type,
        /// which is also kept in ExceptionType.
        /// </summary>
        public LicenseException(LicenseExceptionType licenseExceptionType) :
            base(licenseExceptionType.ToLocalizedString())
        {
            ExceptionType = licenseExceptionType;
        }

        public LicenseException(LicenseExceptionType licenseExceptionType, Exception innerException) :
            base(licenseExceptionType.ToLocalizedString(), innerException)
        {
            ExceptionType = licenseExceptionType;
        }

        public LicenseExceptionType ExceptionType { get; private set; }

        /// <summary>
        /// Only CircularReference maps to its own exception type; UnknownError and every other
        /// reason become UnknownError. The fault is kept as the inner exception, and a fault whose
        /// Detail is null throws NullReferenceException when Reason is read.
        /// </summary>
        public static LicenseException Create(FaultException<LicenseServiceFault> fault)
        {
            LicenseExceptionType exceptionType;
            switch (fault.Detail.Reason)
            {
                case (ServiceFaultReason.UnknownError):
                    exceptionType = LicenseExceptionType.UnknownError;
                    break;
                case(ServiceFaultReason.CircularReference):
                    exceptionType = LicenseExceptionType.CircularReferenceException;
                    break;
                default:
                    exceptionType = LicenseExceptionType.UnknownError;
                    break;
            }
            return new LicenseException(exceptionType, fault);
        }
    }

    /*************************
     * LicenseFileException
     *************************/
    internal class LicenseFileException : Exception
    {
        /// <summary>
        /// License signature or license value was found to be invalid.
        /// </summary>
        /// <param name="message">The message.</param>
        public LicenseFileException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// There was some problem while verifying license information.
        /// </summary>
        /// <param name="errorMessage">The message.</param>
        /// <param name="innerException"></param>
        public LicenseFileException(string errorMessage, Exception innerException)
            : base(errorMessage, innerException)
        {
        }
    }

    /*************************
     * LicenseManInfo
     *************************/
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class LicenseManagementInformation : ICmExtensibleDataObject
    {
        /// <summary>
        /// Every field of this response stays null until its setter is called; the getters return
        /// null in that case, not an empty sequence.
        /// </summary>
        [CmDataMember(MemberName = "Summary")]
        private LicenseSummary m_Summary;
        [CmDataMember(MemberName = "Configuration")]
        private List<LicenseConfigurationEntry> m_Configuration;
        [CmDataMember(MemberName = "FullInfo")]
        private List<FullLicenseInformation> m_FullInfo;
        [CmDataMember(MemberName = "ServerInfo")]
        private LicenseServerInformation m_ServerInfo;
        [CmDataMember(MemberName = "LicenseFileContent")]
        private string m_LicenseFileContent;
        [CmDataMember(MemberName = "InstrumentControllerLicenseFlags")]
        private List<LicenseFlagInfo> m_InstrumentControllerLicenseFlags;
        [CmDataMember(MemberName = "UserOrGroupLicenseFlags")]
        private List<LicenseFlagInfo> m_UserOrGroupLicenseFlags;
        [CmDataMember(MemberName = "LicenseTotal")]
        private FeatureSet m_LicenseTotal;

        /// <summary>
        /// Starts with all parts null.
        /// </summary>
        public LicenseManagementInformation()
        {
        }

        /// <summary>
        /// Filled on first use with the five extra types this response carries and reused
        /// afterwards.
        /// </summary>
        private static List<Type> m_KnownTypeList = null;
        private static IEnumerable<Type> GetKnownTypes()
        {
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>();
                m_KnownTypeList.Add(typeof(LicenseSummary));
                m_KnownTypeList.Add(typeof(LicenseConfigurationEntry));
                m_KnownTypeList.Add(typeof(FullLicenseInformation));
                m_KnownTypeList.Add(typeof(LicenseServerInformation));
                m_KnownTypeList.Add(typeof(LicenseFlagInfo));
            }
            return m_KnownTypeList;
        }

        /// <summary>
        /// The setter copies the sequence into a new list, so later changes to the source
        /// collection are not seen; null clears the part. The getter hands out the stored list
        /// itself.
        /// </summary>
        public IEnumerable<LicenseConfigurationEntry> Configuration
        {
            get
            {
                return m_Configuration;
            }
            set
            {
                if (value == null)
                {
                    m_Configuration = null;
                    return;
                }
                m_Configuration = new List<LicenseConfigurationEntry>(value);
            }
        }

        /// <summary>
        /// Same copy-on-set and null rules as Configuration.
        /// </summary>
        public IEnumerable<FullLicenseInformation> FullInformation
        {
            get
            {
                return m_FullInfo;
            }
            set
            {
                if (value == null)
                {
                    m_FullInfo = null;
                    return;
                }
                m_FullInfo = new List<FullLicenseInformation>(value);
            }
        }

        public LicenseServerInformation ServerInformation
        {
            get { return m_ServerInfo; }
            set { m_ServerInfo = value; }
        }

        public LicenseSummary Summary
        {
            get { return m_Summary; }
            set { m_Summary = value; }
        }

        public string LicenseFileContent
        {
            get { return m_LicenseFileContent; }
            set { m_LicenseFileContent = value; }
        }

        /// <summary>
        /// Same copy-on-set and null rules as Configuration.
        /// </summary>
        public IEnumerable<LicenseFlagInfo> InstrumentControllerLicenseFlags
        {
            get
            {
                return m_InstrumentControllerLicenseFlags;
            }
            set
            {
                if (value == null)
                {
                    m_InstrumentControllerLicenseFlags = null;
                    return;
                }
                m_InstrumentControllerLicenseFlags = new List<LicenseFlagInfo>(value);
            }
        }

        /// <summary>
        /// Same copy-on-set and null rules as Configuration.
        /// </summary>
        public IEnumerable<LicenseFlagInfo> UserOrGroupLicenseFlags
        {
            get
            {
                return m_UserOrGroupLicenseFlags;
            }
            set
            {
                if (value == null)
                {
                    m_UserOrGroupLicenseFlags = null;
                    return;
                }
                m_UserOrGroupLicenseFlags = new List<LicenseFlagInfo>(value);
            }
        }

        /// <summary>
        /// The setter stores a new FeatureSet built from the given value rather than the value
        /// itself; the getter returns that FeatureSet through the interface.
        /// </summary>
        public IFeatureSet LicenseTotal
        {
            get
            {
                return m_LicenseTotal;
            }
            set
            {
                m_LicenseTotal = new FeatureSet(value);
            }
        }

        #region ICmExtensibleDataObject

        public CmExtensionDataObject ExtensionData { get; set; }
        #endregion
    }

    /*************************
     * LicenseManInfoRequest
     *************************/
    /// <summary>
    /// Any value that is not specified will not be validated.
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class LicenseManagementInformationRequest : ITraceLicenseHops, ICmExtensibleDataObject, ICmSerializable
    {
        /// <summary>
        /// A section built from user filters is wanted only when its filter list is non-empty; the
        /// other sections are plain flags.
        /// </summary>
        [CmDataMember(MemberName = "RequestConfiguration")]
        private List<LicenseUserFilter> m_RequestConfiguration;
        [CmDataMember(MemberName = "RequestFullInformation")]
        private List<LicenseUserFilter> m_RequestFullInformation;
        [CmDataMember(MemberName = "RequestServerInformation")]
        private bool m_RequestServerInformation;
        [CmDataMember(MemberName = "RequestSummary")]
        private bool m_RequestSummary;
        [CmDataMember(MemberName = "RequestLicenseFileContent")]
        private bool m_RequestLicenseFileContent;
        [CmDataMember(MemberName = "RequestInstrumentControllerLicenseFlags")]
        private bool m_RequestInstrumentControllerLicenseFlags;
        [CmDataMember(MemberName = "RequestUserOrGroupLicenseFlags")]
        private bool m_RequestUserOrGroupLicenseFlags;
        [CmDataMember(MemberName = "RequestLicenseTotal")]
        private bool m_RequestLicenseTotal;

        /// <summary>
        /// Key under which WriteTo stores the program version and ReadFrom reads it back.
        /// </summary>
        private const string ProgramVersionId = "ProgramVersion";
        /// <summary>
        /// Not a CmDataMember; it travels only through the ICmSerializable methods ReadFrom and
        /// WriteTo.
        /// </summary>
        private Version m_ProgramVersion;

        public LicenseManagementInformationRequest()
        {
            // Defaults to the version of the assembly that contains this class.
            m_ProgramVersion = Assembly.GetExecutingAssembly().GetName().Version;
        }

        /// <summary>
        /// False both for a null list and for an empty one; true only when at least one filter is
        /// present.
        /// </summary>
        public bool WantConfiguration
        {
            get
            {
                if (m_RequestConfiguration == null)
                {
                    return false;
                }
                else
                {
                    return m_RequestConfiguration.Count > 0;
                }
            }
        }

        /// <summary>
        /// Stores the caller's list itself, so later changes to that list change this request and
        /// WantConfiguration.
        /// </summary>
        public List<LicenseUserFilter> RequestConfiguration
        {
            get
            {
                return m_RequestConfiguration;
            }
            set
            {
                m_RequestConfiguration = value;
            }
        }

        /// <summary>
        /// Same rule as WantConfiguration, applied to the full information filters.
        /// </summary>
        public bool WantFullInformation
        {
            get
            {
                if (m_RequestFullInformation == null)
                {
                    return false;
                }
                else
                {
                    return m_RequestFullInformation.Count > 0;
                }
            }
        }

        public List<LicenseUserFilter> RequestFullInformation
        {
            get
            {
                return m_RequestFullInformation;
            }
            set
            {
                m_RequestFullInformation = value;
            }
        }

        public bool RequestServerInformation
        {
            get { return m_RequestServerInformation; }
            set { m_RequestServerInformation = value; }
        }

        public bool RequestSummary
        {
            get { return m_RequestSummary; }
            set { m_RequestSummary = value; }
        }

        public bool RequestLicenseFileContent
        {
            get
            {
                return m_RequestLicenseFileContent;
            }
            set
            {
                m_RequestLicenseFileContent = value;
            }
        }

        public bool RequestUserOrGroupLicenseFlags
        {
            get
            {
                return m_RequestUserOrGroupLicenseFlags;
            }
            set
            {
                m_RequestUserOrGroupLicenseFlags = value;
            }
        }

        public bool RequestInstrumentControllerLicenseFlags
        {
            get
            {
                return m_RequestInstrumentControllerLicenseFlags;
            }
            set
            {
                m_RequestInstrumentControllerLicenseFlags = value;
            }
        }

        public bool RequestLicenseTotal
        {
            get
            {
                return m_RequestLicenseTotal;
            }
            set
            {
                m_RequestLicenseTotal = value;
            }
        }

        public Version ProgramVersion
        {
            get
            {
                return m_ProgramVersion;
            }
            set
            {
                m_ProgramVersion = value;
            }
        }

        /// <summary>
        /// Each factory leaves every other flag false, both filter lists null and the version at
        /// its default.
        /// </summary>
        public static LicenseManagementInformationRequest CreateServerInformationOnlyRequest()
        {
            LicenseManagementInformationRequest request = new LicenseManagementInformationRequest();
            request.RequestServerInformation = true;
            return request;
        }

        public static LicenseManagementInformationRequest CreateSummaryOnlyRequest()
        {
            LicenseManagementInformationRequest request = new LicenseManagementInformationRequest();
            request.RequestSummary = true;
            return request;
        }

        public static LicenseManagementInformationRequest CreateSummaryAndServerInformationRequest()
        {
            LicenseManagementInformationRequest request = new LicenseManagementInformationRequest();
            request.RequestSummary = true;
            request.RequestServerInformation = true;
            return request;
        }

        private static List<Type> m_KnownTypeList = null;
        private static IEnumerable<Type> GetKnownTypes()
        {
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>();
                m_KnownTypeList.Add(typeof(LicenseUserFilter));
            }
            return m_KnownTypeList;
        }

        #region Debug Trace

        /// <summary>
        /// Recorded trace for debug purpose.
        /// </summary>
        [CmDataMember(MemberName = "HopInfo")]
        private readonly List<string> m_HopInfo = new List<string>();

        /// <summary>
        /// Record trace
        /// </summary>
        /// <param name="computerName"></param>
        public void AddHost(string computerName)
        {
            // Names are stored lowercased and without duplicates, so adding "PC1" after "pc1"
            // changes nothing; null or empty names are ignored. The list itself serves as the
            // lock.
            lock (m_HopInfo)
            {
                if (!string.IsNullOrEmpty(computerName) &&
                    !m_HopInfo.Contains(computerName.ToLower()))
                {
                    m_HopInfo.Add(computerName.ToLower());
                }
            }
        }

        /// <summary>
        /// Compares the lowercased name, so the lookup ignores case; null or empty gives false.
        /// </summary>
        public bool ContainsHost(string computerName)
        {
            lock (m_HopInfo)
            {
                return !string.IsNullOrEmpty(computerName) &&
                    m_HopInfo.Contains(computerName.ToLower());
            }
        }

        public void ClearTrace()
        {
            lock (m_HopInfo)
            {
                m_HopInfo.Clear();
            }
        }

        /// <summary>
        /// Joins the hosts in the order they were added, separated by ", "; hosts "a" and "b" give
        /// "a, b", and an empty trace gives an empty string.
        /// </summary>
        public string PrintTrace()
        {
            lock (m_HopInfo)
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < m_HopInfo.Count; i++)
                {
                    if (i != 0)
                    {
                        sb.Append(", ");
                    }
                    sb.Append(m_HopInfo[i]);
                }
                return sb.ToString();
            }
        }
        #endregion

        #region ICmSerializable

        /// <summary>
        /// Intermediate object that stores additional serialization and deserialization information prior to serialization and after de-serialization.
        /// </summary>
        /// <remarks>This property is introduced with .NET 4.0.</remarks>
        public CmExtensionDataObject ExtensionData { get; set; }

        public void ReadFrom(ICmSerializationSource source)
        {
            // Overwrites the program version with the value read under ProgramVersionId.
            source.ReadProductVersion(ProgramVersionId, out m_ProgramVersion, false);
        }

        public void WriteTo(ICmSerializationTarget target)
        {
            // A null version writes no entry at all.
            if (m_ProgramVersion != null)
            {
                target.WriteProductVersion(ProgramVersionId, m_ProgramVersion);
            }
        }
        #endregion
    }

    /*************************
     * LicenseNfpCache
     *************************/
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    internal class LicenseNfpCache : ICmExtensibleDataObject, ILicenseNfpCache
    {
        /// <summary>
        /// Key under which the whole cache object is written by Save and read back by Create.
        /// </summary>
        private const string SerializationNfpCacheId = "LicenseNfpCache";
        [CmDataMember(MemberName = "CacheTimeStamp")]
        private DateTime m_CacheTimeStamp = DateTime.Now;
        [CmDataMember(MemberName = "LicenseRequests")]
        private Dictionary<LicenseUserIdentification, LicenseInfo> m_LicenseRequests;
        [CmDataMember(MemberName = "LicenseTotal")]
        private readonly LicenseFlagAssignments m_LicenseTotal = new LicenseFlagAssignments();
        /// <summary>
        /// Taken only by Save, so two concurrent saves cannot interleave their file writes.
        /// </summary>
        private readonly object m_CacheSync = new object();
        /// <summary>
        /// Not serialized; the constructor sets it to seven days.
        /// </summary>
        private readonly TimeSpan m_NfpDuration;
        private static readonly ILog s_Logger =
            LogManager.GetLogger(typeof(LicenseNfpCache));

        private static string s_NfpStorePath = string.Empty;
        /// <summary>
        /// Built once from LicenseConstants.LicenseConfigurationStore and the file name NfpLic.xml,
        /// then cached.
        /// </summary>
        private static string NfpStorePath
        {
            get
            {
                if (string.IsNullOrEmpty(s_NfpStorePath))
                {
                    s_NfpStorePath = Path.Combine(LicenseConstants.LicenseConfigurationStore, "NfpLic.xml");
                }

                return s_NfpStorePath;
            }
        }

        #region Constructors

        private LicenseNfpCache()
        {
            m_NfpDuration = new TimeSpan(7, 0, 0, 0);
        }
        #endregion

        private static List<Type> s_KnownTypeList = null;
        private static IEnumerable<Type> GetKnownTypes()
        {
            if (s_KnownTypeList == null)
            {
                s_KnownTypeList = new List<Type> { typeof(LicenseInfo),
                    typeof(LicenseUserIdentification),
                    typeof(LicenseFlagAssignments) };
            }
            return s_KnownTypeList;
        }

        /// <summary>
        /// Uses the file only when it exists, can be opened and parsed, passes TryGetSignedData and
        /// deserializes. Any failure is logged and produces a new cache stamped with the current
        /// time, which Create does not save.
        /// </summary>
        public static ILicenseNfpCache Create()
        {
            LicenseNfpCache nfp;
            if (File.Exists(NfpStorePath))
            {
                try
                {
                    // Opens read-only while letting other handles read, write or delete the file.
                    using (FileStream fs = new FileStream(NfpStorePath,
                            FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                    {
                        XmlDocument signedDoc = new XmlDocument();
                        signedDoc.Load(fs);
                        XmlDocument doc;
                        // Only on a true result is the returned document handed to the reader; a
                        // false result falls back to a new cache.
                        if (LicenseUtilities.TryGetSignedData(signedDoc, out doc))
                        {
                            CmDataReader reader = new CmDataReader(doc,
                                new Type[] { typeof(LicenseNfpCache) });
                            nfp = reader.Source.ReadKnownObject<LicenseNfpCache>(
                                SerializationNfpCacheId, true);
                            s_Logger.Info("Successfully read NFP cache data file");
                        }
                        else
                        {
                            s_Logger.Error("Failed to read NFP cache data, possible signature incorrect?");
                            s_Logger.Info("Create new license NFP cache data");
                            nfp = new LicenseNfpCache();
                        }
                    }
                }
                catch (Exception e)
                {
                    s_Logger.Error("Failed to create the NFP cache data", e);
                    s_Logger.Info("Create new license NFP cache data");
                    nfp = new LicenseNfpCache();
                }
            }
            else
            {
                s_Logger.Info("Create new license NFP cache data");
                nfp = new LicenseNfpCache();
            }

            return nfp;
        }

        #region ICmExtensibleDataObject

        /// <summary>
        /// Intermediate object that stores additional serialization and deserialization information prior to serialization and after de-serialization.
        /// </summary>
        /// <remarks>This property is introduced with .NET 4.0.</remarks>
        public CmExtensionDataObject ExtensionData
        {
            get;
            set;
        }

        public void Save()
        {
            lock (m_CacheSync)
            {
                // The stamp is set before writing, so each save moves ExpirationDate to seven days
                // after the save; saving at 10:00 on one day makes it expire at 10:00 seven days
                // later.
                CacheTimeStamp = DateTime.Now;
                CmDataWriter writer = new CmDataWriter();
                writer.Target.WriteObject(SerializationNfpCacheId, this);
                // The document is signed before being written over any existing file, so that
                // Create's TryGetSignedData check can pass on the next load.
                XmlDocument doc = LicenseUtilities.SignDocument(writer.XmlDocument);
                doc.Save(NfpStorePath);
                s_Logger.Info("Save NFP cached data to file");
            }
        }
        #endregion

        /// <summary>
        /// Gets whether the NFP request storage is expired
        /// </summary>
        public bool NfpExpired
        {
            // Expired once at least seven days have passed since CacheTimeStamp; a stamp from
            // 12:00 read exactly seven days later at 12:00 counts as expired, and a stamp in the
            // future never does. Each expired reading logs a warning.
            get
            {
                bool expired = false;

                DateTime now = DateTime.Now;
                TimeSpan elapsed = now.Subtract(CacheTimeStamp);
                if (elapsed >= m_NfpDuration)
                {
                    s_Logger.Warn("NFP license expired");
                    expired = true;
                }

                return expired;
            }
        }

        public DateTime ExpirationDate
        {
            get
            {
                // CacheTimeStamp plus the seven-day duration, the same point at which NfpExpired
                // turns true.
                return CacheTimeStamp.Add(m_NfpDuration);
            }
        }

        public DateTime CacheTimeStamp
        {
            get
            {
                return m_CacheTimeStamp;
            }
            private set
            {
                m_CacheTimeStamp = value;
            }
        }

        /// <summary>
        /// Creates an empty dictionary on first access and returns the live instance, so callers
        /// edit the cache directly and the edits are written by the next Save.
        /// </summary>
        public IDictionary<LicenseUserIdentification, LicenseInfo> LicenseRequests
        {
            get
            {
                if (m_LicenseRequests == null)
                {
                    m_LicenseRequests = new Dictionary<LicenseUserIdentification, LicenseInfo>();
                }
                return m_LicenseRequests;
            }
        }

        /// <summary>
        /// Created with the object and never replaced; callers change it in place.
        /// </summary>
        public LicenseFlagAssignments LicenseTotal
        {
            get
            {
                return m_LicenseTotal;
            }
        }
    }

    /*************************
     * LicenseServerConfigChange
     *************************/
    [CmDataContract]
    public class LicenseServerConfigurationChange
    {
        /// <summary>
        /// Nullable, so besides true and false it can hold an unset value, which is also its
        /// default.
        /// </summary>
        [CmDataMember(MemberName = "InstallationMode")]
        private bool? m_InstallationMode;

        public LicenseServerConfigurationChange()
        {
        }

        public bool? InstallationMode
        {
            get { return m_InstallationMode; }
            set { m_InstallationMode = value; }
        }
    }

    /*************************
     * LicenseServerInfo
     *************************/
    [CmDataContract]
    public class LicenseServerInformation : ICmExtensibleDataObject
    {
        [CmDataMember(MemberName = "SerialNumber")]
        private long m_SerialNumber;
        [CmDataMember(MemberName = "ExpirationDate")]
        private DateTimeOffset? m_ExpirationDate;
        [CmDataMember(MemberName = "InstallationMode")]
        private bool m_InstallationMode;
        /// <summary>
        /// The enum is kept inside an EnumSerializationAdapter and defaults to NoLicenseAvailable;
        /// the LicenseError property reads and writes its Value.
        /// </summary>
        [CmDataMember(MemberName = "LicenseState")]
        private readonly EnumSerializationAdapter<LicenseError> m_LicenseState = new EnumSerializationAdapter<LicenseError>(LicenseError.NoLicenseAvailable);
        /// <summary>
        /// Defaults to Standard; the Mode property reads and writes the adapter's Value.
        /// </summary>
        [CmDataMember(MemberName = "LicenseMode")]
        private readonly EnumSerializationAdapter<LicenseMode> m_LicenseMode = new EnumSerializationAdapter<LicenseMode>(LicenseMode.Standard);
        /// <summary>
        /// These strings start empty rather than null; their setters accept any value, null
        /// included.
        /// </summary>
        [CmDataMember(MemberName = "LicenseServerVersion")]
        private string m_LicenseServerVersion = string.Empty;
        [CmDataMember(MemberName = "OsVersion")]
        private string m_OsVersion = string.Empty;
        [CmDataMember(MemberName = "ComputerName")]
        private string m_ComputerName = string.Empty;

        public LicenseServerInformation()
        {
        }

        public DateTimeOffset? ExpirationDate
        {
            get { return m_ExpirationDate; }
            set { m_ExpirationDate = value; }
        }

        public string LicenseServerVersion
        {
            get { return m_LicenseServerVersion; }
            set { m_LicenseServerVersion = value; }
        }

        public string OsVersion
        {
            get { return m_OsVersion; }
            set { m_OsVersion = value; }
        }

        public string ComputerName
        {
            get { return m_ComputerName; }
            set { m_ComputerName = value; }
        }

        public bool InstallationMode
        {
            get
            {
                return m_InstallationMode;
            }
            set
            {
                m_InstallationMode = value;
            }
        }

        /// <summary>
        /// Exposes the serialized SerialNumber field under the shorter name SerialNo.
        /// </summary>
        public long SerialNo
        {
            get
            {
                return m_SerialNumber;
            }
            set
            {
                m_SerialNumber = value;
            }
        }

        public LicenseError LicenseError
        {
            get { return m_LicenseState.Value; }
            set { m_LicenseState.Value = value; }
        }

        public LicenseMode Mode
        {
            get { return m_LicenseMode.Value; }
            set { m_LicenseMode.Value = value; }
        }

        #region ICmExtensibleDataObject

        public CmExtensionDataObject ExtensionData { get; set; }
        #endregion
    }
}
