/*
 * Caches transaction log entries by their Guid Id and by their Int64 Number. All caches of this
 * type share a limit of 4000 entries.
 */
using Mivotor.Chromeleon.Data.Common;
using System;

namespace Mivotor.Chromeleon.Data.Server
{
    public class TransactionLogCache : DoubleKeyedObjectCache<Guid, Int64, TransactionLogData>
    {
        private const int MaxCount = 4000;

        public TransactionLogCache(string masterKey) : base(masterKey, MaxCount)
        {
        }

        protected override Guid GetKeyFromValue1(TransactionLogData value)
        {
            // A null value throws here, so Add(null) fails before anything is stored.
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            else
            {
                return value.Id;
            }
        }

        protected override Int64 GetKeyFromValue2(TransactionLogData value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            else
            {
                return value.Number;
            }
        }
    }
}
