/*
 * Returns the outcome of an e-mail notification as a Result string plus a free-text Message.
 * ResultOk and ResultError are the predefined values, but the property accepts any string. The
 * Result field is serialized under the member name "EmailNotificationResult", not "Result".
 */
#pragma warning disable 1591
// Suppresses the warning about missing XML doc comment 

using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.Commands
{
  [Mivotor.Common.Serialization.CmDataContract]
  [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
  public class EmailNotificationResult : CmUserResultBase
  {
    public const string ResultOk = "OK";
    public const string ResultError = "Error";

    public EmailNotificationResult()
    {
    }

    public string Result
    {
      get { return m_Result; }
      set { m_Result = value; }
    }

    public string Message
    {
      get { return m_Message; }
      set { m_Message = value; }
    }

    [Mivotor.Common.Serialization.CmDataMember(MemberName = "EmailNotificationResult")]
    [ProtoMember(1)]
    private string m_Result;

    [Mivotor.Common.Serialization.CmDataMember(MemberName = "Message")]
    [ProtoMember(2)]
    private string m_Message;
  }
}
