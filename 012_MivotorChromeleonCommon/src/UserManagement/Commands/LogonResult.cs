#pragma warning disable 1591
// Suppresses the warning about missing XML doc comment 
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.Commands
{
  /// <summary>
  /// Reply to a LogonCommand. Result holds one of the predefined strings below.
  /// </summary>
  [Mivotor.Common.Serialization.CmDataContract]
  [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
  public class LogonResult : CmUserResultBase
  {
    #region Predefined LogonResult values

    /// <summary>
    /// These values are compared as plain strings. Changing them breaks the match with existing
    /// senders and receivers.
    /// </summary>
    public const string ResultOk = "OK";
    public const string ResultWrongPassword = "WrongPassword";
    public const string ResultNotAllowed = "NotAllowed";
    public const string ResultError = "Error";

    #endregion

    public LogonResult()
    {
    }

    /// <summary>
    /// The tags and member names of the fields below define the wire format.
    /// </summary>
    [Mivotor.Common.Serialization.CmDataMember(MemberName = "LogonCommand")]
    [ProtoMember(1)]
    private LogonCommand m_LogonCommand;

    [Mivotor.Common.Serialization.CmDataMember(MemberName = "LogonResult")]
    [ProtoMember(2)]
    private string m_Result;

    [ProtoMember(3)]
    [Mivotor.Common.Serialization.CmDataMember(MemberName = "PasswordMustBeChanged")]
    private bool m_PasswordMustBeChanged;

    [ProtoMember(4)]
    [Mivotor.Common.Serialization.CmDataMember(MemberName = "Message")]
    private string m_Message;

    [Mivotor.Common.Serialization.CmDataMember(MemberName = "UserData")]
    [ProtoMember(5)]
    private FullUserData m_FullUserData;

    [ProtoMember(6, OverwriteList = true)]
    [Mivotor.Common.Serialization.CmDataMember(MemberName = "Roles", KnownType = typeof(Role))]
    private List<Role> m_Roles;


    [Mivotor.Common.Serialization.CmDataMember(MemberName = "AccessGroups", KnownType = typeof(AccessGroup))]
    [ProtoMember(7, OverwriteList = true)]
    private List<AccessGroup> m_AccessGroups;

    [ProtoMember(8)]
    [Mivotor.Common.Serialization.CmDataMember(MemberName = "HasBeenLocked")]
    private bool m_HasBeenLocked;

    [ProtoMember(9)]
    [Mivotor.Common.Serialization.CmDataMember(MemberName = "NewCounterValue")]
    private int m_NewCounterValue;

    /// <summary>
    /// Contains a copy of the command which resulted in this result.
    /// This should only be used on an IpcClient to map the result to the source command.
    /// </summary>
    public LogonCommand LogonCommand
    {
      get { return m_LogonCommand; }
      set { m_LogonCommand = value; }
    }

    public string Result
    {
      get { return m_Result; }
      set { m_Result = value; }
    }

    /// <summary>
    /// Password must be changed because password has been expired or changed by administrator for local user.
    /// This is only true for local users and refers to the new rule that a user must change is password the first
    /// time he logs in. The rule can be switched on and off.
    /// </summary>
    public bool PasswordMustBeChanged
    {
      get { return m_PasswordMustBeChanged; }
      set { m_PasswordMustBeChanged = value; }
    }

    public string Message
    {
      get { return m_Message; }
      set { m_Message = value; }
    }

    public FullUserData FullUserData
    {
      get { return m_FullUserData; }
      set { m_FullUserData = value; }
    }

    /// <summary>
    /// Created empty on first read, so it is never null when read.
    /// </summary>
    public IList<Role> Roles
    {
      get
      {
        if (m_Roles == null)
        {
          m_Roles = new List<Role>();
        }
        return m_Roles;
      }
      // Copies the given sequence. Assigning null throws from the List constructor instead of
      // clearing the list.
      set
      {
        m_Roles = new List<Role>(value);
      }
    }

    /// <summary>
    /// Same behaviour as Roles: lazily created on read, copied on set, and null is not accepted.
    /// </summary>
    public IList<AccessGroup> AccessGroups
    {
      get
      {
        if (m_AccessGroups == null)
        {
          m_AccessGroups = new List<AccessGroup>();
        }
        return m_AccessGroups;
      }
      set
      {
        m_AccessGroups = new List<AccessGroup>(value);
      }
    }

    /// <summary>
    /// Indicates whether the targeted account has been locked by this LogonCommand.
    /// </summary>
    public bool HasBeenLocked
    {
      get { return m_HasBeenLocked; }
      set { m_HasBeenLocked = value; }
    }

    /// <summary>
    /// Provides the new content of the wrong password counter.
    /// <p>
    /// Zero defines that the user has been successfully acknowledged.
    /// Greater zero defines the number of wrong passwords within a sequence of wrong passwords.
    /// </p>
    /// </summary>
    public int NewWrongPasswordCounterValue
    {
      // The backing field is serialized under "NewCounterValue", not under the property name.
      get { return m_NewCounterValue; }
      set { m_NewCounterValue = value; }
    }
  }
}
