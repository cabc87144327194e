using System;
using System.ComponentModel;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.Commands
{
  /// <summary>
  /// Request to log a user on, optionally restricted to one role or done as a silent LDAP logon.
  /// </summary>
  [Mivotor.Common.Serialization.CmDataContract]
  [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
  public class LogonCommand : CmUserCommandBase
  {
    protected LogonCommand()
    {
    }

    public LogonCommand(string userName, string password, Role logonRole)
    {
      m_UserName = userName;
      m_Password = password;
      // A null role maps to Guid.Empty, which means any assigned role may be used.
      m_LogonRole = (logonRole == null) ? Guid.Empty : logonRole.Id;
    }

    /// <summary>
    /// This overload also stores the silent LDAP logon flag; a null role maps to Guid.Empty.
    /// </summary>
    public LogonCommand(string userName, string password, Role logonRole, bool silentLdapLogon)
    {
      m_UserName = userName;
      m_Password = password;
      m_LogonRole = (logonRole == null) ? Guid.Empty : logonRole.Id;
      m_SilentLdapLogon = silentLdapLogon;
    }

    public LogonCommand(string userName, string password, Guid logonRoleId)
    {
      m_UserName = userName;
      m_Password = password;
      m_LogonRole = logonRoleId;
    }

    /// <summary>
    /// Here, too, the silent flag is stored together with the role id.
    /// </summary>
    public LogonCommand(string userName, string password, Guid logonRoleId, bool silentLdapLogon)
    {
      m_UserName = userName;
      m_Password = password;
      m_LogonRole = logonRoleId;
      m_SilentLdapLogon = silentLdapLogon;
    }


    public string UserName
    {
      get { return m_UserName; }
      set { m_UserName = value; }
    }

    public string Password
    {
      get { return m_Password; }
      set { m_Password = value; }
    }

    /// <summary>
    /// Defines whether to do a silent LDAP login with the specified credentials or not.
    /// If silent LDAP logon is requested an error occurs when
    /// - the specified user is not known as an LDAP user at the current LDAP server
    /// - the specified password does not match
    /// - or the user account is not enabled
    /// - no error occurs if this password is outdated or disabled
    /// <p>This silent LDAP logon supports the server context logon scenario.</p>
    /// <seealso cref="Commands.LogonResult.FullUserData"/>
    /// </summary>
    [Mivotor.Common.Serialization.CmDataMember(MemberName = "Silent")]
    [DefaultValue(false)]
    [ProtoMember(3)]
    private bool m_SilentLdapLogon;

    /// <summary>
    /// Zero means choose any role the specified user is assigned to.
    /// </summary>
    [ProtoMember(4)]
    [Mivotor.Common.Serialization.CmDataMember(MemberName = "LogonRole")]
    private Guid m_LogonRole;

    /// <summary>
    /// Defines whether to do a silent LDAP login with the specified credentials or not.
    /// If silent LDAP logon is requested an error occurs when
    /// - the specified user is not known as an LDAP user at the current LDAP server
    /// - the specified password does not match
    /// - or the user account is not enabled
    /// - no error occurs if this password is outdated or disabled
    /// <p>This silent LDAP logon supports the server context logon scenario.</p>
    /// <seealso cref="Commands.LogonResult.FullUserData"/>
    /// </summary>
    public bool SilentLdapLogon
    {
      get { return m_SilentLdapLogon; }
      set { m_SilentLdapLogon = value; }
    }

    /// <summary>
    /// Zero means choose any role the specified user is assigned to.
    /// </summary>
    public Guid LogonRole
    {
      get { return m_LogonRole; }
      set { m_LogonRole = value; }
    }

    /// <summary>
    /// Double dispatch: the module decides how a logon is carried out.
    /// </summary>
    public override CmUserResultBase ExecuteOnModule(ICmUserModule module)
    {
      if (module == null) throw new ArgumentNullException("module");
      return module.Logon(this);
    }

    [ProtoMember(1)]
    [Mivotor.Common.Serialization.CmDataMember(MemberName = "UserName")]
    private string m_UserName;

    [ProtoMember(2)]
    [Mivotor.Common.Serialization.CmDataMember(MemberName = "Password")]
    private string m_Password;

  }
}
