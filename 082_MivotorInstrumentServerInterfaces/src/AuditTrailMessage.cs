using System;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Common.Serialization;

namespace Mivotor.InstrumentServerInterfaces
{
    /// <summary>What an audit trail message tells of (the instrument's kinds of messages).</summary>
    public enum AuditTrailMessageCategory
    {
        None = 0,
        /// <summary>A macro: PropertyName names it, PropertyValue holds its value.</summary>
        Macro
    }

    /// <summary>The type of the value a message with a property carries.</summary>
    public enum PropertyDataType
    {
        /// <summary>The message carries no property value.</summary>
        Undefined = 0
    }

    /// <summary>One message of an instrument audit trail, as it is stored with the audit trail.</summary>
    [CmDataContract]
    public class AuditTrailMessage
    {
        [CmDataMember(MemberName = "Time")]
        public DateTimeOffset Time { get; set; }

        [CmDataMember(MemberName = "Level")]
        public AuditLevel Level { get; set; }

        [CmDataMember(MemberName = "Category")]
        public AuditTrailMessageCategory Category { get; set; }

        [CmDataMember(MemberName = "Message")]
        public string Message { get; set; }

        /// <summary>The id of the message, where the instrument gives one.</summary>
        [CmDataMember(MemberName = "Id")]
        public string Id { get; set; }

        /// <summary>The trigger that raised the message.</summary>
        [CmDataMember(MemberName = "TriggerName")]
        public string TriggerName { get; set; }

        [CmDataMember(MemberName = "PropertyName")]
        public string PropertyName { get; set; }

        [CmDataMember(MemberName = "PropertyValue")]
        public string PropertyValue { get; set; }

        [CmDataMember(MemberName = "PropertyType")]
        public PropertyDataType PropertyType { get; set; }

        /// <summary>
        /// Writes the message to the hash of the audit trail file it is stored in (the raw file
        /// server hashes the messages of a file one after the other). The client version is the
        /// one the hash is computed for: the property of a message is part of the hash from 7.2.5 on.
        /// </summary>
        public void AddToHash(IHashWriter writer, Version clientVersion)
        {
            writer.WriteDateTimeOffset(Time);
            writer.WriteEnum(Level);
            writer.WriteEnum(Category);
            writer.WriteString(Message);
            writer.WriteString(Id);
            writer.WriteString(TriggerName);
            if (clientVersion == null || clientVersion >= new Version(7, 2, 5, 0))
            {
                writer.WriteString(PropertyName);
                writer.WriteString(PropertyValue);
                writer.WriteEnum(PropertyType);
            }
        }
    }
}
