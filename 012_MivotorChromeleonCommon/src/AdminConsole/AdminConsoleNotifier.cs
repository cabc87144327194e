using System;

namespace Mivotor.Chromeleon.Common.AdminConsole
{
  /// <summary>
  /// Provides data for the <see cref="AdminConsoleNotifier.Notify"/> event.
  /// </summary>
  public class AdminConsoleNotifierEventArgs : EventArgs
  {
    /// <summary>
    /// Stays Guid.Empty when a constructor without an org unit id is used.
    /// </summary>
    private Guid          m_OrgUnitId;
    private string        m_NotificationId;
    private object        m_Tag;

    /// <summary>
    /// Initilizes the <see cref="AdminConsoleNotifierEventArgs"/> class.
    /// </summary>
    /// <param name="notificationId">The notification id.</param>
    public AdminConsoleNotifierEventArgs(string notificationId)
    {
      m_NotificationId = notificationId;
    }

    /// <summary>
    /// Initilizes the <see cref="AdminConsoleNotifierEventArgs"/> class.
    /// </summary>
    /// <param name="notificationId">The notification id.</param>
    /// <param name="tag">The tag.</param>
    public AdminConsoleNotifierEventArgs(string notificationId, object tag)
    {
      m_NotificationId = notificationId;
      m_Tag = tag;
    }

    /// <summary>
    /// Initilizes the <see cref="AdminConsoleNotifierEventArgs"/> class.
    /// </summary>
    /// <param name="orgUnitId">The org unit id.</param>
    /// <param name="notificationId">The notification id.</param>
    public AdminConsoleNotifierEventArgs(Guid orgUnitId, string notificationId)
    {
      m_OrgUnitId = orgUnitId;
      m_NotificationId = notificationId;
    }

    /// <summary>
    /// Initilizes the <see cref="AdminConsoleNotifierEventArgs"/> class.
    /// </summary>
    /// <param name="orgUnitId">The org unit id.</param>
    /// <param name="notificationId">The notification id.</param>
    /// <param name="tag">The tag.</param>
    public AdminConsoleNotifierEventArgs(Guid orgUnitId, string notificationId, object tag)
    {
      m_OrgUnitId = orgUnitId;
      m_NotificationId = notificationId;
      m_Tag = tag;
    }

    /// <summary>
    /// Gets the notification tag.
    /// </summary>
    public object Tag
    {
      get
      {
        return m_Tag;
      }
    }

    /// <summary>
    /// Gets the notification id.
    /// </summary>
    public string NotificationId
    {
      get
      {
        return m_NotificationId;
      }
    }
    /// <summary>
    /// Gets the org unit id.
    /// <remarks>
    ///   This property is used for calling <see cref="IAdminConsolePlugin.OnNotifiedFinally"/>.
    /// </remarks>
    /// </summary>
    public Guid OrgUnitId
    {
      get
      {
        return m_OrgUnitId;
      }
    }
  }

  /// <summary>
  /// Allows sending notifications to the admin console plugins.
  /// </summary>
  public class AdminConsoleNotifier : IAdminConsoleService
  {
    /// <summary>
    /// Handlers are stored in this private delegate; only DoNotify raises it.
    /// </summary>
    private event EventHandler<AdminConsoleNotifierEventArgs> m_Notify;
    /// <summary>
    /// Occurs when a notification is send.
    /// </summary>
    public event EventHandler<AdminConsoleNotifierEventArgs> Notify
    {
      add
      {
        m_Notify += value;
      }
      remove
      {
        m_Notify -= value;
      }
    }

    /// <summary>
    /// Send a notification.
    /// </summary>
    /// <param name="sender">The <see cref="ConfigurationManager"/> or the <see cref="IAdminConsolePlugin"/> that wants to send the notification. </param>
    /// <param name="e">The event args.</param>
    public void DoNotify(object sender, AdminConsoleNotifierEventArgs e)
    {
      // Both arguments are required, even when no handler is subscribed.
      if (sender == null)
        throw new ArgumentNullException("sender");
      if (e == null)
        throw new ArgumentNullException("e");

      // Handlers run synchronously on the caller's thread; an exception in one stops the later
      // ones and reaches the caller.
      if (m_Notify != null)
        m_Notify(sender, e);
    }

    #region IService members

    /// <summary>
    /// Called when the service is started.
    /// </summary>
    public void StartUp()
    {
    }

    /// <summary>
    /// Called when the service is shut down.
    /// </summary>
    public void ShutDown()
    {
    }
    #endregion
  }
}
