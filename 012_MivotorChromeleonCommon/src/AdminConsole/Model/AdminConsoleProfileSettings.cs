using System.Drawing;

using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.AdminConsole.Model
{
  /// <summary>
  /// Model to hold generic AdminConsole options.
  /// </summary>
  [CmDataContract]
  public class AdminConsoleProfileSettings
  {
    #region constants
    /// <summary>
    /// This is the key used in the profile to map to CM Settings
    /// </summary>
    public const string SETTING_NAME = "AdminConsole/Settings";
    #endregion

    /// <summary>
    /// Serialized under this name, so renaming the field does not change stored profiles.
    /// </summary>
    [CmDataMember(MemberName = "WindowSize")]
    private Size m_WindowSize;
    /// <summary>
    /// Get or set the admin console window demensions.
    /// </summary>
    public Size WindowSize
    {
      get
      {
        return m_WindowSize;
      }
      set
      {
        // Dirty is only ever set to true here; the caller clears it after saving.
        if (m_WindowSize.Width != value.Width || m_WindowSize.Height != value.Height)
          Dirty = true;
        m_WindowSize = value;
      }
    }

    /// <summary>
    /// Serialized under this name, so renaming the field does not change stored profiles.
    /// </summary>
    [CmDataMember(MemberName = "WindowMaximized")]
    private bool m_WindowMaximized;
    /// <summary>
    /// Get or set the admin console maximized window state.
    /// </summary>
    public bool WindowMaximized
    {
      get
      {
        return m_WindowMaximized;
      }
      set
      {
        if (m_WindowMaximized == value) return;
        m_WindowMaximized = value; this.Dirty = true;
      }
    }

    /// <summary>
    /// Not serialized, so a loaded profile starts clean.
    /// </summary>
    private bool m_Dirty;
    /// <summary>
    /// Internal!
    /// </summary>
    public bool Dirty
    {
      get
      {
        return m_Dirty;
      }
      set
      {
        m_Dirty = value;
      }
    }
  }
}
