using System;
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Attributes of an associated file.
    /// </summary>
    [CmDataContract]
    public class AssociatedFileProperties
    {
        /// <summary>
        /// Create empty object (primarily for serialization)
        /// </summary>
        public AssociatedFileProperties() : this(DateTime.MinValue, DateTime.MinValue) {}

        /// <summary>
        /// Create a new instance.
        /// </summary>
        /// <param name="creationTimeUtc">Creation time</param>
        /// <param name="lastWriteTimeUtc">Last change time</param>
        public AssociatedFileProperties(DateTime creationTimeUtc, DateTime lastWriteTimeUtc)
        {
            // Both values are stored as passed; the parameterless constructor passes
            // DateTime.MinValue for each, so an unset instance reads as MinValue.
            CreationTimeUtc = creationTimeUtc;
            LastWriteTimeUtc = lastWriteTimeUtc;
        }

        /// <summary>
        /// Creation time (UTC)
        /// </summary>
        public DateTime CreationTimeUtc { get; private set; }

        /// <summary>
        /// Last change time (UTC)
        /// </summary>
        public DateTime LastWriteTimeUtc { get; private set; }

        // ReSharper disable once UnusedMember.Local - DataMember
        [CmDataMember(MemberName = "CreationTimeUtc")]
        private DateTime CreationTimeSerializable
        {
            // The wire form drops the Kind and keeps only the ticks, so the stored value travels
            // as an unspecified time.
            get { return new DateTime(CreationTimeUtc.Ticks, DateTimeKind.Unspecified); }
            // Values read back are always stamped as UTC, whatever Kind the serializer produced,
            // so the property never returns a local or unspecified time.
            set { CreationTimeUtc = new DateTime(value.Ticks, DateTimeKind.Utc); }
        }

        // ReSharper disable once UnusedMember.Local - DataMember
        [CmDataMember(MemberName = "LastWriteTimeUtc")]
        private DateTime LastWriteTimeSerializable
        {
            // Same tick-only conversion as the creation time, to keep both members symmetric on
            // the wire.
            get { return new DateTime(LastWriteTimeUtc.Ticks, DateTimeKind.Unspecified); }
            set { LastWriteTimeUtc = new DateTime(value.Ticks, DateTimeKind.Utc); }
        }
    }
}
