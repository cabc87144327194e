/*
 * Holds the email notification options for a sequence. These are whether notifications are
 * enabled, which outcomes (finished, aborted, cancelled) notify, a recipient string per outcome,
 * the subject and body, and flags for including the queue starter, canceller and creator. The
 * default constructor disables everything and sets each string to empty, and the copy constructor
 * copies all twelve members. WriteTo writes them under localized display names for formatted
 * output. The CmDataMember names fix the serialized member names independently of the property
 * names.
 */
using Mivotor.Chromeleon.Common.Properties;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Notifications
{
    [CmDataContract]
    public class NotificationSettings : ICmFormattedSerializable
    {
        /// <summary>
        /// The Include* flags are not assigned here and keep the bool default false, so a new
        /// instance enables no notification and includes nobody.
        /// </summary>
        public NotificationSettings()
        {
            NotificationsEnabled = false;
            NotifySequenceFinished = false;
            NotifySequenceAborted = false;
            NotifySequenceCancelled = false;
            NotifyFinishedRecipient = string.Empty;
            NotifyAbortedRecipient = string.Empty;
            NotifyCancelledRecipient = string.Empty;
            EmailSubject = string.Empty;
            EmailBody = string.Empty;
        }

        /// <summary>
        /// Copies all twelve members one by one; other must not be null. A new member has to be
        /// added here, in WriteTo and with its own CmDataMember attribute, or copies and formatted
        /// output will drop it.
        /// </summary>
        public NotificationSettings(NotificationSettings other)
        {
            NotificationsEnabled = other.NotificationsEnabled;
            NotifySequenceFinished = other.NotifySequenceFinished;
            NotifySequenceAborted = other.NotifySequenceAborted;
            NotifySequenceCancelled = other.NotifySequenceCancelled;
            NotifyFinishedRecipient = other.NotifyFinishedRecipient;
            NotifyAbortedRecipient = other.NotifyAbortedRecipient;
            NotifyCancelledRecipient = other.NotifyCancelledRecipient;
            EmailSubject = other.EmailSubject;
            EmailBody = other.EmailBody;
            IncludeQueueStarter = other.IncludeQueueStarter;
            IncludeCanceller = other.IncludeCanceller;
            IncludeCreator = other.IncludeCreator;
        }

        [CmDataMemberAttribute(MemberName = "NotificationsEnabled")]
        public bool NotificationsEnabled { get; set; }

        [CmDataMemberAttribute(MemberName = "NotifySequenceFinished")]
        public bool NotifySequenceFinished { get; set; }

        [CmDataMemberAttribute(MemberName = "NotifySequenceAborted")]
        public bool NotifySequenceAborted { get; set; }

        [CmDataMemberAttribute(MemberName = "NotifySequenceCancelled")]
        public bool NotifySequenceCancelled { get; set; }

        [CmDataMemberAttribute(MemberName = "NotifyFinishedRecipient")]
        public string NotifyFinishedRecipient { get; set; }

        [CmDataMemberAttribute(MemberName = "NotifyAbortedRecipient")]
        public string NotifyAbortedRecipient { get; set; }

        [CmDataMemberAttribute(MemberName = "NotifyCancelledRecipient")]
        public string NotifyCancelledRecipient { get; set; }

        [CmDataMemberAttribute(MemberName = "EmailSubject")]
        public string EmailSubject { get; set; }

        [CmDataMemberAttribute(MemberName = "EmailBody")]
        public string EmailBody { get; set; }

        [CmDataMemberAttribute(MemberName = "IncludeQueueStarter")]
        public bool IncludeQueueStarter { get; set; }

        [CmDataMemberAttribute(MemberName = "IncludeCanceller")]
        public bool IncludeCanceller { get; set; }

        [CmDataMemberAttribute(MemberName = "IncludeCreator")]
        public bool IncludeCreator { get; set; }

        /// <summary>
        /// Writes the enabled flag and the three outcome flags first, then the three recipients,
        /// the subject and the body, and the three Include* flags last. Flags go through WriteYesNo
        /// and strings through WriteProperty.
        /// </summary>
        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            target.WriteYesNo(Resources.NotificationsEnabled_DisplayName, NotificationsEnabled);
            target.WriteYesNo(Resources.NotifySequenceFinished_DisplayName, NotifySequenceFinished);
            target.WriteYesNo(Resources.NotifySequenceAborted_DisplayName, NotifySequenceAborted);
            target.WriteYesNo(Resources.NotifySequenceCancelled_DisplayName, NotifySequenceCancelled);
            target.WriteProperty(Resources.NotifyFinishedRecipient_DisplayName, NotifyFinishedRecipient);
            target.WriteProperty(Resources.NotifyAbortedRecipient_DisplayName, NotifyAbortedRecipient); 
            target.WriteProperty(Resources.NotifyCancelledRecipient_DisplayName, NotifyCancelledRecipient);
            target.WriteProperty(Resources.EmailSubject_DisplayName, EmailSubject);
            target.WriteProperty(Resources.EmailBody_DisplayName, EmailBody);
            target.WriteYesNo(Resources.IncludeQueueStarter_DisplayName, IncludeQueueStarter);
            target.WriteYesNo(Resources.IncludeCanceller_DisplayName, IncludeCanceller);
            target.WriteYesNo(Resources.IncludeCreator_DisplayName, IncludeCreator);
        }
    }
}
