namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
  using System;
  using System.Collections.Generic;
  using Mivotor.Common.Serialization;
  using ProtoBuf;

  /// <summary>
  /// Contains information about the currently running service
  /// or server process.
  /// </summary>
  [CmDataContract]
  [ProtoContract(UseProtoMembersOnly = true, SkipConstructor=true)]
  public class UserServerInfo
  {
    /// <summary>
    /// This constant can be used to identify the CONFIGURATIONTYPE of type XML
    /// </summary>
    public const string CONFIG_TYPE_XML = "XML";

    /// <summary>
    /// This constant can be used to identify the CONFIGURATIONTYPE of type Proxy
    /// </summary>
    public const string CONFIG_TYPE_PROXY = "Proxy";

    /// <summary>
    /// You can query this feature from the UserServerInfo instance to test for
    /// the availablity of the profile feature.
    /// </summary>
    public const string FEATUREID_USER_PROFILES = "User Profiles";

    /// <summary>
    /// You can query this feature from the UserServerInfo instance to test for
    /// the availablity of the OrgUnit feature.
    /// </summary>
    public const string FEATUREID_ORGUNITS = "OrgUnits";

    /// <summary>
    /// You can query this feature from the UserServerInfo instance to test for
    /// the availablity of the injection lock feature.
    /// </summary>
    public const string FEATUREID_INJECTION_LOCKING = "Injection Locking";

    /// <summary>
    /// You can query this feature from the UserServerInfo instance to test for
    /// the availabilitty of XVault for the NSQ.
    /// </summary>
    public const string FEATUREID_XVAULT_RAWDATA_CACHE = "Cached Network Sequence Mode";

    /// <summary>
    /// You can query this feature from the UserServerInfo instance to test for
    /// the availablity of the Roles-at-Logon feature.
    /// </summary>
    public const string FEATUREID_LOGON_ROLES = "Logon Roles";

    /// <summary>
    /// You can query this feature from the UserServerInfo instance to test for
    /// the availablity of the use of LDAP for accessing Active Directory.
    /// </summary>
    public const string FEATUREID_DONT_USE_LDAP = "Dont use LDAP";

    /// <summary>
    /// You can query this feature from the UserServerInfo instance to test for
    /// the availablity of the OrgUnit policy feature.
    /// </summary>
    public const string FEATUREID_ORGUNIT_POLICIES = "OrgUnit Policies";

    /// <summary>
    /// You can query this feature from the UserServerInfo instance to test for
    /// the availablity of the protobuf-based protocol for the user and the log server.
    /// </summary>
    public const string FEATUREID_PROTOBUF_INTERFACE = "ProtoBuf";

    /// <summary>
    /// You can query this feature from the UserServerInfo instance to test for
    /// the availablity of tags for signing e-Signature for Pharma features
    /// </summary>
    public const string FEATUREID_TAGS = "Tags";

    /// <summary>
    /// You can query this feature from the UserServerInfo instance to test for
    /// the availablity of the V2 Audit Trail log events e.g. for tracking the
    /// miscellaneous changes in user server entities.
    /// </summary>
    public const string FEATUREID_ADMIN_AUDIT_TRAIL = "AuditV2";

    /// <summary>
    /// You can query this feature from the UserServerInfo instance to test for
    /// the availability of a dedicated ExplicitPrivilege@CreateSequenceViaSaveAs if we are working against CM+
    /// </summary>
    public const string FEATUREID_EXPLICIT_PRIVILEGE_FOR_CREATING_SEQUENCE_VIA_SAVE_AS = "CreateSequenceViaSaveAs";

    /// <summary>
    /// You can query this feature from the UserServerInfo instance to test for
    /// the availability of the defined/privileged actions
    /// </summary>
    public const string FEATUREID_PRIVILEGED_ACTIONS = "Privileged Actions";

    /// <summary>
    /// You can query this feature from the UserServerInfo instance to test for
    /// the availability of the DefaultLogonRole feature
    /// </summary>
    public const string FEATUREID_DEFAULT_LOGON_ROLE = "DefaultLogonRole";

    /// <summary>
    /// You can query this feature from the UserServerInfo instance to test for
    /// the availability of the BulkChanges feature
    /// </summary>
    public const string FEATUREID_USER_BULK_CHANGES = "UserBulkChanges";

    /// <summary>
    /// You can query this feature from the UserServerInfo instance to test for
    /// the availability of Create Roles and AccessGroups with Members in one go
    /// </summary>
    public const string FEATUREID_CREATE_ROLES_AND_AGROUPS_WITH_MEMBERS = "CreateAgRoleEx";

    /// <summary>
    /// You can query this feature from the UserServerInfo instance to test for
    /// the availability of a String configuration containing Forbidden User Names
    /// </summary>
    public const string FEATUREID_FORBIDDEN_USER_NAMES = "ForbiddenUserNames";

    /// <summary>
    /// You can query this feature from the UserServerInfo instance to test for
    /// the availability of the UserAdminRights feature
    /// </summary>
    public const string FEATUREID_USER_ADMIN_RIGHTS = "UserAdminRights";


    /// <summary>
    /// You can query this featureState from the UserServerInfo instance to test for
    /// the availability of the ServicemodeLogon
    /// </summary>
    public const string FEATURESTATEID_SERVICE_MODE = "ServiceModeLogon";

    /// <summary>
    /// Describes the server process: its version, configuration type, host, OS and the features it
    /// supports.
    /// </summary>
    public UserServerInfo()
    {
    }

    /// <summary>
    /// A null source leaves every field at its default. The inner info is copied recursively and
    /// the feature list is copied, so the new object shares neither with the original.
    /// </summary>
    public UserServerInfo(UserServerInfo other)
    {
      if (other == null)
      {
        return;
      }

      m_ModuleVersion = other.m_ModuleVersion;
      m_ConfigurationType = other.m_ConfigurationType;
      m_ComputerName = other.m_ComputerName;
      m_OperatingSystem = other.m_OperatingSystem;

      // The inner info is expected to be set only in the Proxy configuration, as described on
      // InnerServerInfo.
      if (other.m_InnerServerInfo != null)
      {
        m_InnerServerInfo = new UserServerInfo(other.m_InnerServerInfo);
      }

      if (other.m_SupportedFeatures != null)
      {
        m_SupportedFeatures = new List<string>(other.m_SupportedFeatures);
      }
    }

    [ProtoMember(1)]
    [CmDataMember(MemberName = "ModuleVersion")]
    private string m_ModuleVersion;

    [CmDataMember(MemberName = "ConfigurationType")]
    [ProtoMember(2)]
    private string m_ConfigurationType;

    [CmDataMember(MemberName = "ComputerName")]
    [ProtoMember(3)]
    private string m_ComputerName;

    [CmDataMember(MemberName = "OperatingSystem")]
    [ProtoMember(4)]
    private string m_OperatingSystem;

    [CmDataMember(MemberName = "InnerServerInfo")]
    [ProtoMember(5)]
    private UserServerInfo m_InnerServerInfo;

    [ProtoMember(6)]
    [CmDataMember(MemberName = "SupportedFeatures")]
    List<string> m_SupportedFeatures;


    public string ModuleVersion
    {
      get
      {
        return m_ModuleVersion;
      }
      set
      {
        m_ModuleVersion = value;
      }
    }

    public string ConfigurationType
    {
      get
      {
        return m_ConfigurationType;
      }
      set
      {
        m_ConfigurationType = value;
      }
    }

    public string ComputerName
    {
      get
      {
        return m_ComputerName;
      }
      set
      {
        m_ComputerName = value;
      }
    }

    public string OperatingSystem
    {
      get
      {
        return m_OperatingSystem;
      }
      set
      {
        m_OperatingSystem = value;
      }
    }

    /// <summary>
    /// For the Proxy case it carries the server info from the inner process,
    /// null otherwise.
    /// </summary>
    public UserServerInfo InnerServerInfo
    {
      get
      {
        return m_InnerServerInfo;
      }
      set
      {
        m_InnerServerInfo = value;
      }
    }

    /// <summary>
    /// Reading this property replaces a null list with an empty one. After that, IsFeatureSupported
    /// answers the same way, returning false. The setter copies the sequence, and assigning null
    /// clears the list.
    /// </summary>
    public IEnumerable<string> SupportedFeatures
    {
      get
      {
        if (m_SupportedFeatures == null)
        {
          m_SupportedFeatures = new List<string>();
        }
        return m_SupportedFeatures;
      }
      set
      {
        if (value == null)
        {
          m_SupportedFeatures = null;
          return;
        }

        m_SupportedFeatures = new List<string>(value);
      }
    }

    /// <summary>
    /// A null list means that no feature is supported. The match is exact and case-sensitive
    /// against the FEATUREID constants.
    /// </summary>
    public bool IsFeatureSupported(string featureId)
    {
      if (m_SupportedFeatures == null)
      {
        return false;
      }

      return m_SupportedFeatures.Contains(featureId);
    }

    /// <summary>
    /// A null array throws here from the List constructor, in the same way as the IEnumerable
    /// overload below.
    /// </summary>
    public void SetSupportedFeatures(params string[] features)
    {
      m_SupportedFeatures = new List<string>(features);
    }

    public void SetSupportedFeatures(IEnumerable<string> features)
    {
      if (features == null)
      {
        throw new ArgumentNullException("features");
      }

      m_SupportedFeatures = new List<string>(features);
    }

    /// <summary>
    /// This list includes every FEATUREID constant. A new constant must be added here as well if it
    /// is to be listed. The FEATURESTATEID constant is not a feature and is not listed.
    /// </summary>
    public static IEnumerable<string> GetAllKnownFeatureIds()
    {
      return new string[]
      {
        FEATUREID_USER_PROFILES,
        FEATUREID_ORGUNITS,
        FEATUREID_INJECTION_LOCKING,
        FEATUREID_XVAULT_RAWDATA_CACHE,
        FEATUREID_LOGON_ROLES,
        FEATUREID_DONT_USE_LDAP,
        FEATUREID_ORGUNIT_POLICIES,
        FEATUREID_PROTOBUF_INTERFACE,
        FEATUREID_TAGS,
        FEATUREID_EXPLICIT_PRIVILEGE_FOR_CREATING_SEQUENCE_VIA_SAVE_AS,
        FEATUREID_PRIVILEGED_ACTIONS,
        FEATUREID_DEFAULT_LOGON_ROLE,
        FEATUREID_ADMIN_AUDIT_TRAIL,
        FEATUREID_USER_BULK_CHANGES,
        FEATUREID_CREATE_ROLES_AND_AGROUPS_WITH_MEMBERS,
        FEATUREID_FORBIDDEN_USER_NAMES,
        FEATUREID_USER_ADMIN_RIGHTS
      };
    }
  }
}
