using System;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// A date and time with offset read from the data vault, telling whether the offset is only
    /// the local machine's (the stored row had no offset). Transfer data carry it in their binary
    /// (protocol buffers) form too.
    /// </summary>
    [ProtoBuf.ProtoContract]
    public struct DateTimeOffsetEx : Mivotor.Chromeleon.Common.IHashable
    {
        public DateTimeOffsetEx(DateTimeOffset dateTimeOffset, bool offsetIsUnknown)
        {
            DateTimeOffset = dateTimeOffset;
            OffsetIsUnknown = offsetIsUnknown;
        }

        [ProtoBuf.ProtoMember(1)]
        public DateTimeOffset DateTimeOffset { get; set; }

        [ProtoBuf.ProtoMember(2)]
        public bool OffsetIsUnknown { get; private set; }

        /// <summary>The time with its offset, then whether the offset is unknown.</summary>
        public void AddToHash(Mivotor.Chromeleon.Common.IHashWriter writer)
        {
            writer.WriteDateTimeOffset(DateTimeOffset);
            writer.WriteBool(OffsetIsUnknown);
        }
    }
}
