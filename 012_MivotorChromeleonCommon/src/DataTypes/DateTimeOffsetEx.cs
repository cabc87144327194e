using System;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// A date and time with offset read from the data vault, telling whether the offset is only
    /// the local machine's (the stored row had no offset).
    /// </summary>
    public struct DateTimeOffsetEx : Mivotor.Chromeleon.Common.IHashable
    {
        public DateTimeOffsetEx(DateTimeOffset dateTimeOffset, bool offsetIsUnknown)
        {
            DateTimeOffset = dateTimeOffset;
            OffsetIsUnknown = offsetIsUnknown;
        }

        public DateTimeOffset DateTimeOffset { get; set; }

        public bool OffsetIsUnknown { get; }

        /// <summary>The time with its offset, then whether the offset is unknown.</summary>
        public void AddToHash(Mivotor.Chromeleon.Common.IHashWriter writer)
        {
            writer.WriteDateTimeOffset(DateTimeOffset);
            writer.WriteBool(OffsetIsUnknown);
        }
    }
}
