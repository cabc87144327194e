using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.Data.Locking
{
    /// <summary>
    /// this class will lock a set of items at the same time
    /// since for newly created items and recursively locked
    /// items, the parent lock and item lock will depend on
    /// each other.
    /// </summary>
    public class AtomicLock
    {
        private readonly IDataItem m_ChangedItem;
        private readonly TransactionalItemStates m_Operation;
        private readonly List<IDataItem> m_NormalLocks;
        private readonly List<IDataItem> m_RecursiveLocksIgnoreChildrenStale;
        private readonly List<IDataItem> m_RecursiveLocks;

        /// <summary>
        /// construct a locking action starting from the change of an item
        /// The new status of the item is required to establish the correct
        /// locking tree
        /// </summary>
        public AtomicLock(IDataItem dataItem, TransactionalItemStates status) : this()
        {
            m_Operation = status;
            m_ChangedItem = dataItem;
        }

        /// <summary>
        /// construct an empty atomic lock 
        /// </summary>
        public AtomicLock()
        {
            m_RecursiveLocks = new List<IDataItem>();
            m_NormalLocks = new List<IDataItem>();
            m_RecursiveLocksIgnoreChildrenStale = new List<IDataItem>();
        }

        public IDataItem ChangedItem
        {
            get { return m_ChangedItem; }
        }

        public TransactionalItemStates Operation
        {
            get { return m_Operation; }
        }

        /// <summary>
        /// Items locked on their own, without their children.
        /// </summary>
        public List<IDataItem> NormalLocks
        {
            get { return m_NormalLocks; }
        }

        /// <summary>
        /// Recursively locked items whose loaded children are not added to the acquire request.
        /// </summary>
        public List<IDataItem> RecursiveLocksIgnoreChildrenStale
        {
            get { return m_RecursiveLocksIgnoreChildrenStale; }
        }

        /// <summary>
        /// Recursively locked items whose loaded children are also added to the acquire request.
        /// </summary>
        public List<IDataItem> RecursiveLocks
        {
            get { return m_RecursiveLocks; }
        }

        /// <summary>
        /// Normal locks come first, then recursive, then recursive ignoring children; an item added
        /// to two lists appears twice.
        /// </summary>
        public IEnumerable<IDataItem> AllLocks
        {
            get { return NormalLocks.Concat(RecursiveLocks).Concat(RecursiveLocksIgnoreChildrenStale); }
        }

        public bool IsEmpty
        {
            get { return NormalLocks.Count + RecursiveLocks.Count + RecursiveLocksIgnoreChildrenStale.Count == 0; }
        }

    }
}
