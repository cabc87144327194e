using System;

namespace Mivotor.BackupRestore.Engine
{
    /// <summary>
    /// Defines different kind of events that can cause the notification event to be fired
    /// </summary>
    public enum NotificationEventType
    {
        /// <summary>
        /// Starts at 1, so a default, unset EventType of 0 matches none of the named values.
        /// </summary>
        Information = 1,
        Warning,
        Error
    }

    /// <summary>
    /// The event that will be fired to notify user about error or information
    /// in the verification result.
    /// </summary>
    public class NotificationEventArgs : EventArgs
    {
        /// <summary>
        /// The type of this event
        /// </summary>
        public NotificationEventType EventType { get; set; }

        /// <summary>
        /// The message to be displayed to the user
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Create a notification event argument with general error type and message
        /// </summary>
        public static NotificationEventArgs GeneralError(string message)
        {
            // The three factories differ only in the severity they pass to General.
            return General(NotificationEventType.Error, message);
        }

        /// <summary>
        /// Create a notification event argument with general warning type and message
        /// </summary>
        public static NotificationEventArgs GeneralWarning(string message)
        {
            return General(NotificationEventType.Warning, message);
        }

        /// <summary>
        /// Create a notification event argument with general information type and message
        /// </summary>
        public static NotificationEventArgs GeneralInfo(string message)
        {
            return General(NotificationEventType.Information, message);
        }

        /// <summary>
        /// Create a notification event argument with general type and message
        /// </summary>
        private static NotificationEventArgs General(NotificationEventType type, string message)
        {
            // Both properties stay settable, so a handler may change the severity or the text
            // after the factory has built the object.
            return new NotificationEventArgs
            {
                EventType = type,
                Message = message
            };
        }
    }
}
