/*
 * Carries an e-mail request (org unit, recipient lists, subject, body, optional server settings)
 * to a user module; ExecuteOnModule hands the command to module.EmailNotification. The Recipient,
 * CC and BCC setters pass each value through EmailNotificationHelper.ValidateAndRemoveDuplicates,
 * together with the other two address fields as they stand at that moment, so the three lists
 * depend on each other and on the order in which they are set. protobuf-net skips the constructor
 * and fills the private fields directly, so no setter logic runs on a deserialized copy.
 */
using System;
using Mivotor.Chromeleon.Common.Notifications;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.Commands
{
  [Mivotor.Common.Serialization.CmDataContract]
  [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
  [ProtoInclude(99, typeof(EmailNotificationServerConfig))]
  public class EmailNotificationCommand : CmUserCommandBase
  {
    protected EmailNotificationCommand() : base() { }

    /// <summary>
    /// A recipient string that fails IsValidEmailOrUserList, with ';' as separator, is dropped and
    /// Recipient stays null. CC and BCC are still null at this point, so the Recipient setter
    /// receives no other lists.
    /// </summary>
    public EmailNotificationCommand(Guid orgUnit, string recipient, string subject,
      string body)
    {
      OrgUnit = orgUnit;
      if (EmailNotificationHelper.IsValidEmailOrUserList(recipient, true, ';'))
      {
        Recipient = recipient;
      }
      Subject = subject;
      Body = body;
    }
    
    /// <summary>
    /// The four-argument constructor runs first, so Recipient is already stored when CC is set, and
    /// CC is set before BCC. With recipient "a@x;b@x", the CC setter receives "a@x;b@x" as one of
    /// its two comparison lists. A copy list that fails validation leaves CC or BCC null.
    /// </summary>
    public EmailNotificationCommand(Guid orgUnit, string recipient, string subject,
      string body, string cCopies, string bCopies) : this(orgUnit, recipient, subject, body)
    {
      if (EmailNotificationHelper.IsValidEmailOrUserList(cCopies, true, ';'))
      {
        CC = cCopies;
      }
      if (EmailNotificationHelper.IsValidEmailOrUserList(bCopies, true, ';'))
      {
        BCC = bCopies;
      }
    }

    #region Properities

    /// <summary>
    /// OrgUnit Guid.
    /// </summary>
    public Guid OrgUnit
    {
      get { return m_OrgUnit; }
      set { m_OrgUnit = value; }
    }

    /// <summary>
    /// Email Recipients.
    /// </summary>
    public string Recipient
    {
      get { return m_Recipient; }
      set
      {
        m_Recipient = EmailNotificationHelper.ValidateAndRemoveDuplicates(value,CC,BCC);
      }
    }

    /// <summary>
    /// Email Subject.
    /// </summary>
    public string Subject
    {
      get { return m_Subject; }
      set { m_Subject = value; }
    }

    /// <summary>
    /// Email body.
    /// </summary>
    public string Body
    {
      get { return m_Body; }
      set
      {
        m_Body = value;
      }
    }

    /// <summary>
    /// Carbon Copies Email Recipients.
    /// </summary>
    public string CC
    {
      get { return m_CC; }
      set
      {
        m_CC = EmailNotificationHelper.ValidateAndRemoveDuplicates(value, Recipient,BCC);
      }
    }

    /// <summary>
    /// Blind Carbon Copies Email Recipients.
    /// </summary>
    public string BCC
    {
      get { return m_BCC; }
      set
      {
        m_BCC = EmailNotificationHelper.ValidateAndRemoveDuplicates(value, Recipient, CC);
      }
    }

    /// <summary>
    /// <see cref="EmailNotificationServerConfig"/>
    /// </summary>
    public EmailNotificationServerConfig ServerConfig
    {
      get { return m_ServerConfig; }
      set { m_ServerConfig = value; }
    }
    #endregion

    [ProtoMember(1)]
    [Mivotor.Common.Serialization.CmDataMember(MemberName = "OrgUnit")]
    private Guid m_OrgUnit;

    [ProtoMember(2)]
    [Mivotor.Common.Serialization.CmDataMember(MemberName = "Recipient")]
    private string m_Recipient;

    [ProtoMember(3)]
    [Mivotor.Common.Serialization.CmDataMember(MemberName = "Subject")]
    private string m_Subject;

    [ProtoMember(4)]
    [Mivotor.Common.Serialization.CmDataMember(MemberName = "Body")]
    private string m_Body;

    [ProtoMember(5)]
    [Mivotor.Common.Serialization.CmDataMember(MemberName = "CC")]
    private string m_CC;

    [ProtoMember(6)]
    [Mivotor.Common.Serialization.CmDataMember(MemberName = "BCC")]
    private string m_BCC;

    [ProtoMember(7)]
    [Mivotor.Common.Serialization.CmDataMember(MemberName = "ServerConfig")]
    private EmailNotificationServerConfig m_ServerConfig;

    /// <summary>
    /// Throws ArgumentNullException for a null module. Otherwise the module's EmailNotification
    /// method does the work and supplies the returned result.
    /// </summary>
    public override CmUserResultBase ExecuteOnModule(ICmUserModule module)
    {
      if (module == null)
        throw new ArgumentNullException("module");
      return module.EmailNotification(this);
    }
  }
}
