/*
 * Holds the header that every user manager command carries: who sent it, from which computer,
 * domain and application, the client's version and time, the features the client supports, and the
 * hosts it has passed. The protected constructor fills the header from the local machine and the
 * static LogonData when a command is built in code. Deserialization skips constructors, so a
 * received command keeps the sender's values. AddLocalHostToRoute appends the current host and
 * throws when that host is already on the route. Subclasses implement ExecuteOnModule to call
 * their own operation on ICmUserModule, and CopyCommandHeaderFieldsFrom moves the header from one
 * command to another.
 */
namespace Mivotor.Chromeleon.Common.UserManagement.Commands
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Net;
    using Data;
    using Mivotor.Common.Serialization;
    using Logon;
    using ProtoBuf;
    using Service;

    /// <summary>
    /// Defines the base class for all user manager commands. Adds info about the client of the user manager for various checks.
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    [CmDataContract]
    [ProtoInclude(100, typeof(AddHistoryCommand))]
    [ProtoInclude(101, typeof(ChangePoliciesCommand))]
    [ProtoInclude(102, typeof(ChangeUserCommand))]
    [ProtoInclude(103, typeof(CreateUserCommand))]
    [ProtoInclude(104, typeof(DeleteUserCommand))]
    [ProtoInclude(105, typeof(GetCmUserDataCommand))]
    [ProtoInclude(106, typeof(GetGlobalPoliciesCommand))]
    [ProtoInclude(107, typeof(GetUserProfilesCommand))]
    [ProtoInclude(108, typeof(LogonCommand))]
    [ProtoInclude(109, typeof(ManageAccessGroupsCommand))]
    [ProtoInclude(110, typeof(ManageOrgUnitsCommand))]
    [ProtoInclude(111, typeof(ManageRolesCommand))]
    [ProtoInclude(112, typeof(ManageUserProfilesCommand))]
    [ProtoInclude(113, typeof(PasswordNotificationCommand))]
    [ProtoInclude(114, typeof(SetGlobalPoliciesCommand))]
    [ProtoInclude(115, typeof(VerifyLDAPCommand))]
    [ProtoInclude(116, typeof(ManageTagsCommand))]
    [ProtoInclude(117, typeof(AddAdminAuditTrailCommand))]
    [ProtoInclude(118, typeof(GetAdminAuditTrailCommand))]
    [ProtoInclude(119, typeof(ServiceControlCommand))]
    [ProtoInclude(120, typeof(ManagePrivilegedActionsCommand))]
    [ProtoInclude(121, typeof(BulkChangeUserCommand))]
    [ProtoInclude(122, typeof(EmailNotificationCommand))]
    [ProtoInclude(123, typeof(CreateRoleCommand))]
    [ProtoInclude(124, typeof(CreateAccessGroupCommand))]
    [ProtoInclude(125, typeof(GetForbiddenUserNamesCommand))]
    [ProtoInclude(126, typeof(ResetUserPasswordCommand))]
    public abstract class CmUserCommandBase : ICmSerializable
    {
        #region fields

        // Empty Guid when nobody was logged on when the command was created.
        [ProtoMember(1)]
        [CmDataMember(MemberName = "LoggedOnUser")]
        private Guid m_LoggedOnUser;

        [ProtoMember(2)]
        [CmDataMember(MemberName = "LoggedOnUserName")]
        private string m_LoggedOnUserName;

        [ProtoMember(3)]
        [CmDataMember(MemberName = "ComputerName")]
        private string m_ComputerName;

        [ProtoMember(4)]
        [CmDataMember(MemberName = "DomainName")]
        private string m_DomainName;

        [ProtoMember(5)]
        [CmDataMember(MemberName = "Application")]
        private string m_Application;

        [ProtoMember(6)]
        [CmDataMember(MemberName = "ApplicationVersion")]
        private string m_ApplicationVersion;

        /// <summary>
        /// may be null if value was not set in subsequent ctor (due to backward compatibility in deserialization)
        /// </summary>
        [ProtoMember(7)]
        [CmDataMember(MemberName = "CmClientVersion")]
        [DefaultValue(null)]
        private string m_CmClientVersion;

        [ProtoMember(8)]
        [CmDataMember(MemberName = "ActiveOrgUnit")]
        private Guid m_ActiveOrgUnit;

        // On a received command, null means the sender sent no list, and ClientSupportsFeature
        // then answers false for every id.
        [ProtoMember(9, OverwriteList = true)]
        [CmDataMember(MemberName = "SupportedClientFeatures")]
        private List<string> m_SupportedClientFeatures;

        #region Route

        // Host names in the order the command passed them; null until AddLocalHostToRoute first
        // runs on a command that has no route.
        [ProtoMember(10)]
        [CmDataMember(MemberName = "Route")]
        private List<string> m_Route;

        #endregion

        #region ApplicationType

        // Not a proto member itself; ProtoBufApplicationType carries it for protobuf-net, and
        // ReadFrom and WriteTo carry it by name for the other serializer.
        private UserManagementApplicationType m_ApplicationType;

        // Fixed wire numbers 1 to 3 keep the values stable whatever the enum order; IsRequired
        // makes the 0 for any other type get written too, and any number other than 1 to 3 reads
        // back as UnknownEnumValue.
        [ProtoMember(11, IsRequired = true)]
        private int ProtoBufApplicationType
        {
            get
            {
                switch (m_ApplicationType)
                {
                    case UserManagementApplicationType.AdminConsole: return 1;
                    case UserManagementApplicationType.GeneralClient: return 2;
                    case UserManagementApplicationType.SdkApplication: return 3;
                    default: return 0;
                }
            }
            set
            {
                switch (value)
                {
                    case 1: m_ApplicationType = UserManagementApplicationType.AdminConsole; break;
                    case 2: m_ApplicationType = UserManagementApplicationType.GeneralClient; break;
                    case 3: m_ApplicationType = UserManagementApplicationType.SdkApplication; break;
                    default:
                        m_ApplicationType = UserManagementApplicationType.UnknownEnumValue;
                        break;
                }
                return;
            }
        }

        #endregion

        [ProtoMember(12)]
        [CmDataMember(MemberName = "ClientTime")]
        private DateTimeOffset m_ClientTime;


        [ProtoMember(13)]
        [CmDataMember(MemberName = "UserComment")]
        private string m_UserComment;

        #endregion

        #region .ctor

        // Runs only when a command is created in code, not on deserialization, so the values read
        // here describe the process that builds the command; LoggedOnUser and its name stay empty
        // when no one is logged on.
        protected CmUserCommandBase()
        {
            ComputerName = Dns.GetHostName();
            DomainName = Environment.UserDomainName;
            if (LogonData.IsLoggedOn)
            {
                LoggedOnUser = LogonData.LoggedOnUser.Id;
                LoggedOnUserName = LogonData.LoggedOnUser.Name;
            }
            Application = LogonData.ApplicationName;
            ApplicationVersion = LogonData.ApplicationVersion;
            ApplicationType = LogonData.ApplicationType;
            // Version of the running product at creation; a received command whose sender did not
            // write field 7 has null here.
            m_CmClientVersion = Brimerel.Chromeleon.ProductInfo.Version.ToString();


            // DateTimeOffset keeps the client's UTC offset together with its local time.
            m_ClientTime = DateTimeOffset.Now;

            // for backward compatibility, start the list with all features known to the server
            // this means that if a server gets a command from a client that doesn't provide a supported features list, 
            // the server will assume that the client supports all currently known features.
            // new clients will remove ids from the list that they don't support.
            m_SupportedClientFeatures = new List<string>(UserServerInfo.GetAllKnownFeatureIds());

            // Added after the known ids, so a command built under a service mode logon also
            // reports this feature.
            if (LogonData.IsServiceModeLogon)
            {
                m_SupportedClientFeatures.Add("ServiceModeLogon");
            }
        }

        // Builds a command from another one's header without running the default constructor's
        // host and logon lookups; a null source leaves every field at its default.
        protected CmUserCommandBase(CmUserCommandBase other)
        {
            CopyCommandHeaderFieldsFrom(other);
        }

        #endregion

        // Only this class and its subclasses may change the user id, while the name has a public
        // setter.
        public Guid LoggedOnUser
        {
            get { return m_LoggedOnUser; }
            protected set { m_LoggedOnUser = value; }
        }

        public string LoggedOnUserName
        {
            get { return m_LoggedOnUserName; }
            set { m_LoggedOnUserName = value; }
        }

        public string ComputerName
        {
            get { return m_ComputerName; }
            set { m_ComputerName = value; }
        }

        public string DomainName
        {
            get { return m_DomainName; }
            set { m_DomainName = value; }
        }

        public string Application
        {
            get { return m_Application; }
            set { m_Application = value; }
        }

        public string ApplicationVersion
        {
            get { return m_ApplicationVersion; }
            set { m_ApplicationVersion = value; }
        }

        /// <summary>
        /// may be null if value was not set in subsequent ctor (due to backward compatibility in deserialization)
        /// </summary>
        public string CmClientVersion
        {
            get { return m_CmClientVersion; }
            set { m_CmClientVersion = value; }
        }

        public UserManagementApplicationType ApplicationType
        {
            get { return m_ApplicationType; }
            set { m_ApplicationType = value; }
        }


        // Example: Application "Console" with version "2" gives "Console (2)"; a null or empty
        // version gives the application name alone.
        public string ApplicationNameAndVersion
        {
            get
            {
                if (string.IsNullOrEmpty(m_ApplicationVersion))
                    return m_Application;
                else
                    return m_Application + " (" + m_ApplicationVersion + ")";
            }
        }

        public Guid ActiveOrgUnit
        {
            get { return m_ActiveOrgUnit; }
            set { m_ActiveOrgUnit = value; }
        }

        // Reading never yields null: a null list is replaced with an empty one, which makes
        // ClientSupportsFeature false for every id from then on. The setter copies the sequence,
        // and null clears it.
        public IEnumerable<string> SupportedClientFeatures
        {
            get
            {
                if (m_SupportedClientFeatures == null)
                    m_SupportedClientFeatures = new List<string>();
                return m_SupportedClientFeatures;
            }
            set
            {
                m_SupportedClientFeatures = (value == null) ? null : new List<string>(value);
            }
        }

        // Joins the hosts with " -> ", so A then B give "A -> B"; a null or empty route gives an
        // empty string.
        public string RouteString
        {
            get
            {
                if ((m_Route == null) || (m_Route.Count < 1)) return string.Empty;
                return string.Join(" -> ", m_Route);
            }
        }

        public DateTimeOffset ClientTime
        {
            get { return m_ClientTime; }
            set { m_ClientTime = value; }
        }

        public string UserComment
        {
            get { return m_UserComment; }
            set { m_UserComment = value; }
        }

        // Exact, case-sensitive match, since List.IndexOf uses the default string equality.
        public bool ClientSupportsFeature(string id)
        {
            if (m_SupportedClientFeatures == null)
                return false; // a supported features of null means that the client is older and doesn't support any feature at all!

            return m_SupportedClientFeatures.IndexOf(id) >= 0;
        }

        // Does nothing when the list is null; List.Remove takes out only the first occurrence of
        // the id.
        public void RemoveSupportedClientFeature(string featureId)
        {
            if (m_SupportedClientFeatures == null)
                return;

            m_SupportedClientFeatures.Remove(featureId);
        }

        /// <summary>
        /// Do NOT call this method from client
        /// </summary>
        /// <param name="source"></param>
        public void ReadFrom(ICmSerializationSource source)
        {
            // we maintain the names
            string appType;
            // Only the application type is set here: a missing value, an empty value and any name
            // other than the three known ones all end as UnknownEnumValue.
            if (!source.ReadString("ApplicationType", out appType, false))
            {
                m_ApplicationType = UserManagementApplicationType.UnknownEnumValue;
                return;
            }
            if (string.IsNullOrEmpty(appType))
            {
                m_ApplicationType = UserManagementApplicationType.UnknownEnumValue;
                return;
            }
            // These names are the strings WriteTo emits, so a value written by WriteTo reads back
            // as the same type.
            switch (appType)
            {
                case "AdminConsole": m_ApplicationType = UserManagementApplicationType.AdminConsole; return;
                case "GeneralClient": m_ApplicationType = UserManagementApplicationType.GeneralClient; return;
                case "SdkApplication": m_ApplicationType = UserManagementApplicationType.SdkApplication; return;
            }

            m_ApplicationType = UserManagementApplicationType.UnknownEnumValue;
        }

        /// <summary>
        /// Do NOT call this method from client.
        /// </summary>
        /// <param name="target"></param>
        public void WriteTo(ICmSerializationTarget target)
        {
            // UnknownEnumValue and any other unlisted value write nothing, which ReadFrom then
            // reads back as UnknownEnumValue.
            switch (m_ApplicationType)
            {
                case UserManagementApplicationType.AdminConsole: target.WriteString("ApplicationType", "AdminConsole"); return;
                case UserManagementApplicationType.GeneralClient: target.WriteString("ApplicationType", "GeneralClient"); return;
                case UserManagementApplicationType.SdkApplication: target.WriteString("ApplicationType", "SdkApplication"); return;
            }
        }

        // Each subclass calls its own operation on the module and returns that operation's result.
        public abstract CmUserResultBase ExecuteOnModule(ICmUserModule module);

        // Appends the current host to the route. If the host already appears, compared
        // case-insensitively, it is added once more so the error text shows the loop, and then a
        // UserManagementException with CircleConfiguration is thrown.
        public void AddLocalHostToRoute()
        {
            string localHostName = UserManagerConst.LocalHostName;
            if (m_Route == null)
            {
                m_Route = new List<string>();
                m_Route.Add(localHostName);
                return;
            }

            foreach (string item in m_Route)
            {
                if (item.Equals(localHostName, StringComparison.InvariantCultureIgnoreCase))
                {
                    // Example: a route A -> B that reaches A again becomes A -> B -> A in the
                    // error message.
                    m_Route.Add(localHostName);
                    string es = string.Format(CultureInfo.InvariantCulture, UserManagementResources.ERR_CIRCLE_CONFIGURATION, RouteString);
                    throw new Core.UserManagementException(es, Core.ErrorCode.CircleConfiguration);
                }
            }

            // all good, add the host
            m_Route.Add(localHostName);
        }

        // Copies the header fields; ActiveOrgUnit and the route are not copied and keep this
        // command's values.
        public void CopyCommandHeaderFieldsFrom(CmUserCommandBase other)
        {
            if (other == null) return;
            if (ReferenceEquals(this, other)) return;
            // now all fields
            ComputerName = other.ComputerName;
            DomainName = other.DomainName;
            LoggedOnUser = other.LoggedOnUser;
            LoggedOnUserName = other.LoggedOnUserName;
            Application = other.Application;
            ApplicationVersion = other.ApplicationVersion;
            ApplicationType = other.ApplicationType;

            m_UserComment = other.m_UserComment;
            m_CmClientVersion = other.m_CmClientVersion;
            m_ClientTime = other.m_ClientTime;
            // A fresh list keeps a later RemoveSupportedClientFeature on one command from changing
            // the other; null stays null, so ClientSupportsFeature still answers false on the
            // copy.
            if (other.m_SupportedClientFeatures == null)
                m_SupportedClientFeatures = null;
            else
                m_SupportedClientFeatures = new List<string>(other.m_SupportedClientFeatures);
        }
    }
}
