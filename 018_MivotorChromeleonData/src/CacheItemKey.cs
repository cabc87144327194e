/*
 * Composite key that pairs a Guid with a transaction number and gives value equality, hashing and
 * ordering for use in dictionaries or sorted collections.
 */
using System;

namespace Mivotor.Chromeleon.Data
{
    internal struct CacheItemKey : IEquatable<CacheItemKey>, IComparable<CacheItemKey>
    {
        /// <summary>
        /// Chaining to this() initializes the struct so that its auto-properties can be assigned.
        /// </summary>
        public CacheItemKey(Guid id, Int64 transactionNumber) : this()
        {
            Id = id;
            TransactionNumber = transactionNumber;
        }

        public Guid Id { get; set; }

        public Int64 TransactionNumber { get; set; }

        public override Boolean Equals(Object obj)
        {
            return (obj is CacheItemKey) && Equals((CacheItemKey)obj);
        }

        public override Int32 GetHashCode()
        {
            // Equal keys always give equal hashes.
            return (Id.GetHashCode() ^ TransactionNumber.GetHashCode());
        }

        public override String ToString()
        {
            return String.Format("{{{0}, {1}}}", Id, TransactionNumber);
        }

        public Boolean Equals(CacheItemKey other) 
        {
            return (Id == other.Id && TransactionNumber == other.TransactionNumber);
        }

        public Int32 CompareTo(CacheItemKey other)
        {
            // Sorts by Id first; for the same Id, transaction numbers 5 and 7 compare negative.
            Int32 compared = Id.CompareTo(other.Id);
            if (compared == 0)
            {
                compared = TransactionNumber.CompareTo(other.TransactionNumber);
            }
            return compared;
        }
    }
}
