/*
 * Holds the email notification options for report exports and renders them for display. The
 * parameterless constructor sets the string members to empty and leaves the flags false. The copy
 * constructor copies every member from another instance, and WriteTo writes each value under its
 * localized display name. The CmDataMember names fix the serialized member names, so renaming a
 * property keeps its stored name unless the attribute changes too.
 */
using Mivotor.Chromeleon.Common.Properties;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Notifications
{
    [CmDataContract]
    public class NotificationReportSettings : ICmFormattedSerializable
    {
        public NotificationReportSettings()
        {
            NotifyExportedRecipient = string.Empty;
            EmailSubject = string.Empty;
            EmailBody = string.Empty;
        }

        /// <summary>
        /// Copies all seven members one by one; other must not be null. A new member has to be
        /// added here and in WriteTo too, or copies and formatted output will lose it.
        /// </summary>
        public NotificationReportSettings(NotificationReportSettings other)
        {
            NotificationsEnabled = other.NotificationsEnabled;
            NotifyExported = other.NotifyExported;
            NotifyExportedRecipient = other.NotifyExportedRecipient;
            IncludeCreator = other.IncludeCreator;
            IncludeModifier = other.IncludeModifier;
            EmailSubject = other.EmailSubject;
            EmailBody = other.EmailBody;
        }

        [CmDataMemberAttribute(MemberName = "NotificationsEnabled")]
        public bool NotificationsEnabled { get; set; }

        [CmDataMemberAttribute(MemberName = "NotifyExported")]
        public bool NotifyExported { get; set; }

        [CmDataMemberAttribute(MemberName = "NotifyExportedRecipient")]
        public string NotifyExportedRecipient { get; set; }

        [CmDataMemberAttribute(MemberName = "IncludeCreator")]
        public bool IncludeCreator { get; set; }

        [CmDataMemberAttribute(MemberName = "IncludeModifier")]
        public bool IncludeModifier { get; set; }

        [CmDataMemberAttribute(MemberName = "EmailSubject")]
        public string EmailSubject { get; set; }

        [CmDataMemberAttribute(MemberName = "EmailBody")]
        public string EmailBody { get; set; }

        /// <summary>
        /// Flags go through WriteYesNo and strings through WriteProperty, in declaration order,
        /// each labeled with its resource display name.
        /// </summary>
        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            target.WriteYesNo(Resources.NotificationsEnabled_DisplayName, NotificationsEnabled);
            target.WriteYesNo(Resources.NotifySequenceExported_DisplayName, NotifyExported);
            target.WriteProperty(Resources.NotifyExportedRecipient_DisplayName, NotifyExportedRecipient);
            target.WriteYesNo(Resources.IncludeCreator_DisplayName, IncludeCreator);
            target.WriteYesNo(Resources.IncludeModifier_DisplayName, IncludeModifier);
            target.WriteProperty(Resources.EmailSubject_DisplayName, EmailSubject);
            target.WriteProperty(Resources.EmailBody_DisplayName, EmailBody);
        }
    }
}
