/*
 * Null-object message bar controller: adding a message yields Guid.Empty, and lookups and clears
 * report nothing found. Its two events fire only when the Invoke methods are called directly. One
 * shared instance is created on first use.
 */
using System;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow
{
    class NoMessageBarController : IMultiMessageBarController
    {
        private static NoMessageBarController s_NoMessageBarController;
        public static NoMessageBarController NoMessageBar
        {
            get
            {
                if (s_NoMessageBarController == null)
                {
                    s_NoMessageBarController = new NoMessageBarController();
                }
                return s_NoMessageBarController;
            }
        }

        public Guid AddMessage(string message)
        {
            // Guid.Empty comes back for every message, so ids from this controller never find
            // anything in ContainsMessage or ClearMessage.
            return Guid.Empty;
        }

        public Guid AddMessage(string message, MessageImportance importance)
        {
            return Guid.Empty;
        }

        public bool ClearMessage(Guid messageId)
        {
            return false;
        }

        public bool ContainsMessage(Guid messageId)
        {
            return false;
        }

        public bool ContainsMessage(string message)
        {
            return false;
        }

        public NotificationItem GetMessage(Guid messageId)
        {
            return null;
        }

        public event EventHandler<UserResponseEventArgs> UserResponded;

        public void InvokeUserResponded(UserResponseEventArgs e)
        {
            // The handler is copied first so that an unsubscribe between the null check and the
            // call cannot leave a null delegate to invoke.
            var handler = UserResponded;
            if (handler != null) handler(this, e);
        }

        public event EventHandler<NotificationLinkClickedEventArgs> NotificationLinkClicked;

        public void InvokeNotificationLinkClicked(NotificationLinkClickedEventArgs e)
        {
            var handler = NotificationLinkClicked;
            if (handler != null) handler(this, e);
        }
    }
}
