using System;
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
    }
}
