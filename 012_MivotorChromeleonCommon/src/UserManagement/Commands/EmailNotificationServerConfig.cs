/*
 * Holds the mail server settings an e-mail command can carry: host, SSL flag, port, authentication
 * choice, user name, password and sender address. Values are stored exactly as given, with no
 * checks, and every field is serialized, including the password.
 */
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.Commands
{
  [Mivotor.Common.Serialization.CmDataContract]
  [ProtoContract (UseProtoMembersOnly = true, SkipConstructor = true)]
  public class EmailNotificationServerConfig
  {
      /// <summary>
      /// Leaves the strings null, both flags false and the port 0 until properties are set.
      /// </summary>
      public EmailNotificationServerConfig() { }

      /// <summary>
      /// Parameter order differs from tag order: useDefaultAuth is the sixth parameter but protobuf
      /// field 4. Reordering parameters never changes serialized data.
      /// </summary>
      public EmailNotificationServerConfig(string mailServer, bool useSSL,
        int portNum, string authUser,
        string authPwd, bool useDefaultAuth, string sender)
    {
      m_MailServer = mailServer;
      m_UseSSL = useSSL;
      m_PortNum = portNum;
      m_AuthUser = authUser;
      m_AuthPwd = authPwd;
      m_UseDefaultAuth = useDefaultAuth;
      m_Sender = sender;
    }

    #region Public properties

    public string MailServer
    {
      get { return m_MailServer; }
      set { m_MailServer = value; }
    }

    public bool UseSSL
    {
      get { return m_UseSSL; }
      set { m_UseSSL = value; }
    }

    public int PortNum
    {
      get { return m_PortNum; }
      set { m_PortNum = value; }
    }
    public bool UseDefaultAuth
    {
      get { return m_UseDefaultAuth; }
      set { m_UseDefaultAuth = value; }
    }

    public string AuthUser
    {
      get { return m_AuthUser; }
      set { m_AuthUser = value; }
    }

    public string AuthPwd
    {
      get { return m_AuthPwd; }
      set { m_AuthPwd = value; }
    }

    public string Sender
    {
      get { return m_Sender; }
      set { m_Sender = value; }
    }

    #endregion  Public properties

    /// <summary>
    /// Tags 1 to 7 identify the fields in protobuf data. Each must stay unique and unchanged so
    /// that earlier messages can still be read.
    /// </summary>
    [ProtoMember(1)]
    [Mivotor.Common.Serialization.CmDataMember(MemberName = "MailServer")]
    private string m_MailServer;

    [ProtoMember(2)]
    [Mivotor.Common.Serialization.CmDataMember(MemberName = "UseSSL")]
    private bool m_UseSSL;

    [ProtoMember(3)]
    [Mivotor.Common.Serialization.CmDataMember(MemberName = "PortNum")]
    private int m_PortNum;

    [ProtoMember(4)]
    [Mivotor.Common.Serialization.CmDataMember(MemberName = "UseDefaultAuth")]
    private bool m_UseDefaultAuth;

    [ProtoMember(5)]
    [Mivotor.Common.Serialization.CmDataMember(MemberName = "AuthUser")]
    private string m_AuthUser;

    [ProtoMember(6)]
    [Mivotor.Common.Serialization.CmDataMember(MemberName = "AuthPwd")]
    private string m_AuthPwd;

    [ProtoMember(7)]
    [Mivotor.Common.Serialization.CmDataMember(MemberName = "Sender")]
    private string m_Sender;
  }
}
