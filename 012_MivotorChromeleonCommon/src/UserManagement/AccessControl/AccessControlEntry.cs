using System;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.AccessControl
{
  /// <summary>
  /// SkipConstructor means protobuf-net fills fields without running any constructor, so state
  /// comes only from the container property.
  /// </summary>
  [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
  [CmDataContract]
  public class AccessControlEntry : IAccessControlEntry, ICmSerializable
  {
    #region Constants

    #region CmData-Strings

    /// <summary>
    /// These element names and the allow or deny strings form the stored XML format; changing them
    /// breaks existing data.
    /// </summary>
    private const string FIELD_IDENTITY_ID = "IdentityId";
    private const string FIELD_IDENTITY_NAME = "IdentityName";
    private const string FIELD_ROLE_ID = "RoleId";
    private const string FIELD_ROLE_NAME = "RoleName";
    private const string FIELD_TYPE = "Type";

    #region Field Values

    private const string FIELD_TYPE_ALLOW = "allow";
    private const string FIELD_TYPE_DENY = "deny";

    #endregion

    #endregion

    #endregion

    #region Private Member Variables

    private IIdentity m_Identity;
    private IRole m_Role;
    private AccessControlEntryType m_EntryType;

    #endregion

    #region Constructors

    /// <summary>
    /// Creates an instance of the <see cref="AccessControlEntry"/> type.
    /// </summary>
    /// <remarks>This constructor is implemented here only because an empty constructor is needed for ProtoBuf.NET, and can be private.</remarks>
    private AccessControlEntry()
    {

    }

    /// <summary>
    /// Creates an instance of the <see cref="AccessControlEntry"/> type.
    /// </summary>
    /// <param name="identity">Identity to grant/deny access.</param>
    /// <param name="role">Role to define the access rights.</param>
    public AccessControlEntry(IIdentity identity, IRole role)
      : this(identity, role, AccessControlEntryType.Allow)
    {
    }

    /// <summary>
    /// Creates an instance of the <see cref="AccessControlEntry"/> type.
    /// </summary>
    /// <param name="identity">Identity to grant/deny access.</param>
    /// <param name="role">Role to define the access rights.</param>
    /// <param name="entryType">Specifies whether to grant or deny access.</param>
    public AccessControlEntry(IIdentity identity, IRole role, AccessControlEntryType entryType)
    {
      m_Identity = identity;
      m_Role = role;
      m_EntryType = entryType;
    }

    /// <summary>
    /// Creates a deep copy of another <see cref="IAccessControlEntry"/> instance.
    /// </summary>
    /// <param name="entry">The <see cref="IAccessControlEntry"/> instance to be copied.</param>
    public AccessControlEntry(IAccessControlEntry entry)
    {
      // Identity and role references are shared with the source entry, not cloned.
      m_Identity = entry.Identity;
      m_Role = entry.Role;
      m_EntryType = entry.EntryType;
    }

    #endregion

    /// <summary>
    /// Identity (user, group or service instance) to grant/deny access.
    /// </summary>
    public IIdentity Identity
    {
      get
      {
        return m_Identity;
      }
    }

    /// <summary>
    /// Role to define the access rights.
    /// </summary>
    public IRole Role
    {
      get
      {
        return m_Role;
      }
    }

    /// <summary>
    /// Specifies whether to grant or deny access.
    /// </summary>
    public AccessControlEntryType EntryType
    {
      get
      {
        return m_EntryType;
      }
    }

    /// <summary>
    /// Gets a <see cref="string"/> representing this instance.
    /// </summary>
    /// <returns>
    /// A <see cref="string"/> that represents the current <see cref="AccessControlEntry"/> instance.
    /// </returns>
    public override string ToString()
    {
      // Throws if identity or role is null.
      return string.Format("{0}, {1}, {2}", Identity.Name, Role.Name, EntryType);
    }

    #region ICmSerializable Members

    void ICmSerializable.ReadFrom(ICmSerializationSource source)
    {
      Guid identityId;

      source.ReadGuid(FIELD_IDENTITY_ID, out identityId);
      string identityName;

      if (!source.ReadString(FIELD_IDENTITY_NAME, out identityName, false))
        identityName = string.Empty;

      // The restored identity is always an AccessGroup, whatever kind of identity was saved.
      m_Identity = new AccessGroup(identityName, identityId);

      Guid roleId;
      source.ReadGuid(FIELD_ROLE_ID, out roleId);

      // identityName is reused as the buffer for the role name.
      if (!source.ReadString(FIELD_ROLE_NAME, out identityName, false))
        identityName = string.Empty;

      m_Role = new Role(identityName, roleId);

      string entryTypeString;
      // The type is mandatory and case-sensitive; "Allow" is rejected as unknown.
      source.ReadString(FIELD_TYPE, out entryTypeString);

      switch (entryTypeString)
      {
        case FIELD_TYPE_ALLOW:
          m_EntryType = AccessControlEntryType.Allow;
          break;

        case FIELD_TYPE_DENY:
          m_EntryType = AccessControlEntryType.Deny;
          break;

        default:
          string exceptionMessage = "Unknown access control entry type value \"" + entryTypeString + "\".";
          throw new UserManagementException(exceptionMessage);
      }
    }

    void ICmSerializable.WriteTo(ICmSerializationTarget target)
    {
      // Both GUIDs are always written, while names are written only when non-empty, so the reader
      // defaults a missing name to empty.
      target.WriteGuid(FIELD_IDENTITY_ID, m_Identity.Id);
      target.WriteGuid(FIELD_ROLE_ID, m_Role.Id);

      if (!string.IsNullOrEmpty(m_Identity.Name))
        target.WriteString(FIELD_IDENTITY_NAME, m_Identity.Name);

      if (!string.IsNullOrEmpty(m_Role.Name))
        target.WriteString(FIELD_ROLE_NAME, m_Role.Name);

      switch (m_EntryType)
      {
        case AccessControlEntryType.Allow:
          target.WriteString(FIELD_TYPE, FIELD_TYPE_ALLOW);
          break;
        case AccessControlEntryType.Deny:
          target.WriteString(FIELD_TYPE, FIELD_TYPE_DENY);
          break;
        default:
          string exceptionMessage = "Unknown access control entry type \"" + m_EntryType + "\".";
          throw new UserManagementException(exceptionMessage);
      }
    }

    #endregion

    /// <summary>
    /// The whole entry travels as protobuf field 1 through this property, so getter and setter must
    /// stay symmetric.
    /// </summary>
    [ProtoMember(1)]
    private ProtobufSerializationContainer Protobuf_SerializationContainer
    {
      get
      {
        // Null makes protobuf-net omit the field, so an incomplete entry serialises as empty.
        if (m_Role == null || m_Identity == null)
          return null;
        var container = new ProtobufSerializationContainer();

        container.RoleId = m_Role.Id;
        container.RoleName = m_Role.Name;
        container.IdentityName = m_Identity.Name;
        container.IdentityId = m_Identity.Id;

        switch (m_EntryType)
        {
          case AccessControlEntryType.Allow:
            // Wire values are fixed: 0 means Allow and 1 means Deny, independent of the enum's own
            // numbers.
            container.EntryType = 0;
            break;
          case AccessControlEntryType.Deny:
            container.EntryType = 1;
            break;
          default:
            string exceptionMessage = "Unknown access control entry type \"" + m_EntryType + "\".";
            throw new UserManagementException(exceptionMessage);
        }

        return container;
      }
      set
      {
        if (value == null)
          throw new ArgumentException("value");

        switch (value.EntryType)
        {
          case 0:
            m_EntryType = AccessControlEntryType.Allow;
            break;
          case 1:
            m_EntryType = AccessControlEntryType.Deny;
            break;
          default:
            string exceptionMessage = "Unknown access control entry type value \"" + value.EntryType + "\".";
            throw new UserManagementException(exceptionMessage);
        }

        // Names may come back null here, unlike the XML path, which defaults them to empty.
        m_Identity = new AccessGroup(value.IdentityName, value.IdentityId);
        m_Role = new Role(value.RoleName, value.RoleId);
      }
    }

    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    private class ProtobufSerializationContainer
    {
      /// <summary>
      /// Tag numbers define the binary layout; never renumber or reuse them.
      /// </summary>
      [ProtoMember(1)]
      public Guid RoleId {get;set;}

      [ProtoMember(2)]
      public string RoleName { get; set; }

      [ProtoMember(3)]
      public Guid IdentityId { get; set; }

      [ProtoMember(4)]
      public string IdentityName { get; set; }

      [ProtoMember(5)]
      public int EntryType { get; set; }

      public ProtobufSerializationContainer()
      {
      }
    }
  }
}
