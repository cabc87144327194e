namespace Mivotor.Chromeleon.Common.LicenseManagement
{
  using Mivotor.Common.Serialization;

  /// <remarks>
  /// Documentation see online help:
  /// "Access Chromeleon Programmatically/Chromeleon Task SDK/License Management/API.../License Interfaces ..."
  /// </remarks>
  [CmDataContract]
  public class LicenseUpdateResult
  {
    /// <summary>
    /// Instantiates a new LicenseUpdateResult.
    /// </summary>
    public LicenseUpdateResult()
    {
      // A default-constructed result reports success with a null message, so a failure has to be
      // set explicitly.
      m_Success = true;
    }

    /// <summary>
    /// Instantiates a new LicenseUpdateResult object.
    /// </summary>
    /// <param name="success"> Flags wether or not the update was successful. </param>
    /// <param name="message"> The update result message. </param>
    public LicenseUpdateResult (bool success, string message)
    {
      m_Success = success;
      m_Message = message;
    }

    /// <summary>
    /// The MemberName strings are the serialized names. Keep them when renaming fields so the
    /// serialized form stays the same.
    /// </summary>
    [CmDataMember(MemberName = "Success")]
    private bool m_Success;

    /// <summary>
    /// Represents whether the license update has been successful (<i><c>true</c></i>) or not (<i><c>false</c></i>).
    /// </summary>
    public bool Success
    {
      get { return m_Success; }
      set
      {
        m_Success = value;
      }
    }

    [CmDataMember(MemberName = "Message")]
    private string m_Message;

    /// <summary>
    /// The license update result message.
    /// </summary>
    public string Message
    {
      get { return m_Message; }
      set
      {
        m_Message = value;
      }
    }
  }
}
