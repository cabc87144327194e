/*
 * Defines the audit trail record, which is serialized through the Cm data contract attributes and
 * bound directly to list views, plus a binding list type for collections of them. Each property
 * wraps a private field whose serialized member name is fixed by CmDataMember. Level goes through
 * an EnumSerializationAdapter instead of the enum field itself. Equality treats null and empty
 * strings as the same value, and the hash code follows the same rule so equal entries hash alike.
 * An extension method maps an entry to the AuditTrailFileId built from its UTC timestamp.
 */
using System;
using System.Text;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Common.Scheduler.AuditTrail
{
    public class AuditTrailEntries : SafeBindingList<AuditTrailEntry>
    {
        public AuditTrailEntries()
        {
            // RaiseListChangedForNewSubscribers is a SafeBindingList setting, and this list turns
            // it off for every instance.
            RaiseListChangedForNewSubscribers = false;
        }
    }

    // We make the class the interface so that we can easily
    // display it in DataGrid without having to wrap it.
    // Also we use an EnumSerializationAdapter instead of
    // the member variables themselves.
    [CmDataContract]
    public class AuditTrailEntry
    {
        #region Private Members
        [CmDataMember(MemberName = "Level")]
        private EnumSerializationAdapter<AuditTrailEntryLevel> m_Level;

        [CmDataMember(MemberName = "Category")]
        private string m_Category;

        [CmDataMember(MemberName = "Timestamp")]
        private DateTimeOffset m_Timestamp;

        [CmDataMember(MemberName = "TaskName")]
        private string m_TaskName;

        [CmDataMember(MemberName = "TaskId")]
        private string m_TaskId;

        /// <summary>
        /// Serialized as Status, matching the public property rather than the field name; renaming
        /// any MemberName changes the stored format.
        /// </summary>
        [CmDataMember(MemberName = "Status")]
        private string m_TaskStatus;

        [CmDataMember(MemberName = "Action")]
        private string m_Action;

        [CmDataMember(MemberName = "Message")]
        private string m_Message;
        #endregion
        /// <summary>
        /// The defaults avoid null strings and mark the level as UnknownEnumValue; Timestamp
        /// defaults to the current local time with its offset.
        /// </summary>
        public AuditTrailEntry()
        {
            m_Category = string.Empty;
            m_Level = new EnumSerializationAdapter<AuditTrailEntryLevel>(AuditTrailEntryLevel.UnknownEnumValue);
            m_Timestamp = DateTimeOffset.Now;
            m_TaskName = string.Empty;
            m_TaskId = string.Empty;
            m_TaskStatus = string.Empty;
            m_Action = string.Empty;
            m_Message = string.Empty;
        }

        public AuditTrailEntryLevel Level
        {
            get
            {
                return m_Level.Value;
            }
            set
            {
                m_Level.Value = value;
            }
        }

        public string Category
        {
            get
            {
                return m_Category;
            }
            set
            {
                m_Category = value;
            }
        }

        public DateTimeOffset Timestamp
        {
            get
            {
                return m_Timestamp;
            }
            set
            {
                m_Timestamp = value;
            }
        }

        /// <summary>
        /// DateTimeOffset.DateTime drops the offset, giving the clock time in the entry's own
        /// offset, not UTC.
        /// </summary>
        public DateTime TimestampDateTime
        {
            get
            {
                return m_Timestamp.DateTime;
            }
        }

        /// <summary>
        /// Returns the same value as Timestamp, under a second name.
        /// </summary>
        public DateTimeOffset TimestampDateTimeOffset
        {
            get
            {
                return m_Timestamp;
            }
        }

        public string TaskName
        {
            get
            {
                return m_TaskName;
            }
            set
            {
                m_TaskName = value;
            }
        }

        public string TaskId
        {
            get
            {
                return m_TaskId;
            }
            set
            {
                m_TaskId = value;
            }
        }

        public string Status
        {
            get
            {
                return m_TaskStatus;
            }
            set
            {
                m_TaskStatus = value;
            }
        }

        public string Action
        {
            get
            {
                return m_Action;
            }
            set
            {
                m_Action = value;
            }
        }

        public string Message
        {
            get
            {
                return m_Message;
            }
            set
            {
                m_Message = value;
            }
        }

        #region Overrides
        /// <summary>
        /// Enum.GetName returns null for a Level value that is not a named member, and that prints
        /// as an empty Level.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder("AuditTrailEntry {");
            sb.AppendFormat("Category=\"{0}\", ", Category);
            sb.AppendFormat("Level=\"{0}\", ", Enum.GetName(typeof(AuditTrailEntryLevel), Level));
            sb.AppendFormat("Timestamp=\"{0}\", ", Timestamp);
            sb.AppendFormat("TaskName=\"{0}\", ", TaskName);
            sb.AppendFormat("TaskId=\"{0}\", ", TaskId);
            sb.AppendFormat("Status=\"{0}\", ", Status);
            sb.AppendFormat("Action=\"{0}\", ", Action);
            sb.AppendFormat("Message=\"{0}\"", Message);
            sb.Append("}");
            return sb.ToString();
        }

        /// <summary>
        /// Forwards to the typed Equals overload once obj is known to be an AuditTrailEntry.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var myEntryEntry = obj as AuditTrailEntry;
            if (myEntryEntry == null)
            {
                return false;
            }

            return Equals(myEntryEntry);
        }

        /// <summary>
        /// Null and empty strings are mapped to the hash of string.Empty, because Equals treats
        /// them as equal. Combining with XOR cannot overflow.
        /// </summary>
        public override int GetHashCode()
        {
            return Level.GetHashCode()
                   ^ Timestamp.GetHashCode()
                   ^ (string.IsNullOrEmpty(Category) ? string.Empty.GetHashCode() : Category.GetHashCode())
                   ^ (string.IsNullOrEmpty(TaskName) ? string.Empty.GetHashCode() : TaskName.GetHashCode())
                   ^ (string.IsNullOrEmpty(TaskId) ? string.Empty.GetHashCode() : TaskId.GetHashCode())
                   ^ (string.IsNullOrEmpty(Status) ? string.Empty.GetHashCode() : Status.GetHashCode())
                   ^ (string.IsNullOrEmpty(Action) ? string.Empty.GetHashCode() : Action.GetHashCode())
                   ^ (string.IsNullOrEmpty(Message) ? string.Empty.GetHashCode() : Message.GetHashCode());
        }

        /// <summary>
        /// Timestamp uses DateTimeOffset equality, which compares UTC instants, so the same moment
        /// written with different offsets counts as equal. DateTimeOffset.GetHashCode is also based
        /// on the UTC instant, which keeps the hash consistent. A null Category on one side and an
        /// empty one on the other also compare equal.
        /// </summary>
        public bool Equals(AuditTrailEntry other)
        {
            if (other == null)
            {
                return false;
            }

            return Level == other.Level
                   && Timestamp == other.Timestamp
                   && ((string.IsNullOrEmpty(Category) && string.IsNullOrEmpty(other.Category))
                        || Category == other.Category)
                   && ((string.IsNullOrEmpty(TaskName) && string.IsNullOrEmpty(other.TaskName))
                        || TaskName == other.TaskName)
                   && ((string.IsNullOrEmpty(TaskId) && string.IsNullOrEmpty(other.TaskId))
                        || TaskId == other.TaskId)
                   && ((string.IsNullOrEmpty(Status) && string.IsNullOrEmpty(other.Status))
                        || Status == other.Status)
                   && ((string.IsNullOrEmpty(Action) && string.IsNullOrEmpty(other.Action))
                        || Action == other.Action)
                   && ((string.IsNullOrEmpty(Message) && string.IsNullOrEmpty(other.Message))
                        || Message == other.Message);
        }
        #endregion
    }

    internal static class ExtensionMethodsForAuditTrailEntry
    {
        /// <summary>
        /// Passes the UTC DateTime, so entries at the same instant get the same id whatever offset
        /// they were recorded with.
        /// </summary>
        public static AuditTrailFileId GetMatchingFileId(this AuditTrailEntry entry)
        {
            return new AuditTrailFileId(entry.Timestamp.UtcDateTime);
        }
    }
}
