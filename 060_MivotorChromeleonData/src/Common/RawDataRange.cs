using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>
    /// A value type whose setters are private, so it can only be changed through the constructor or
    /// by the serializers. IsRequired makes protobuf write both fields even when they are zero, so
    /// a length of 0 can be told apart from a missing value on the wire.
    /// </summary>
    [ProtoContract]
    [Mivotor.Common.Serialization.CmDataContract]
    public struct RawDataRange
    {
        /// <summary>
        /// Creates a raw data range from an offset and a length.
        /// </summary>
        /// <param name="offset">Offset where the range starts.</param>
        /// <param name="length">Length of the range.</param>
        public RawDataRange(long offset, long length) : this()
        {
            Offset = offset;
            Length = length;
        }

        static RawDataRange()
        {
            // A length of -1 marks "no range given". Check for it with Equals(Unspecified), not by
            // testing Offset, because a real range can also start at 0.
            Unspecified = new RawDataRange(0, -1);
        }

        [ProtoMember(1,IsRequired = true)]
        [Mivotor.Common.Serialization.CmDataMember]
        public long Offset { get; private set; }

        [ProtoMember(2, IsRequired = true)]
        [Mivotor.Common.Serialization.CmDataMember]
        public long Length { get; private set; }

        /// <summary>
        /// Range object signifying an unspecified range. That's a range that starts at offset 0 and 
        /// has a length of -1.
        /// </summary>
        public static RawDataRange Unspecified { get; private set; }

        /// <summary>
        /// Two ranges are equal only when both the offset and the length match.
        /// </summary>
        public bool Equals(RawDataRange other)
        {
            return Length == other.Length && Offset == other.Offset;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            return obj is RawDataRange && Equals((RawDataRange) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // The multiplier 397 spreads Length before the XOR, so that (1,2) and (2,1) hash
                // differently. Unchecked lets the multiplication overflow silently instead of
                // throwing.
                return (Length.GetHashCode() * 397) ^ Offset.GetHashCode();
            }
        }

        public override string ToString()
        {
            return $"Offset: {Offset}, Length: {Length}";
        }
    }

}
