/*
 * Data item with notification settings and a call to signal their change.
 */
using Mivotor.Chromeleon.Common.Notifications;

namespace Mivotor.Chromeleon.Data
{
    public interface INotificationItem : IDataItem
    {
        NotificationSettings NotificationSettings { get; set; }

        void NotificationSettingsChanged();
    }
}
