using System;

using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mivotor.Chromeleon.Data.Server.Locking
{
    /// <summary>
    /// A special collection.
    /// </summary>
    /// <remarks><para>
    /// The collection <see cref="KeyedCollection&lt;TLockItem,TKey&gt;"/> allows efficient lookup
    /// using the indexer <code>array[key]</code> if the key is readily available. No additional lookup structure
    /// is necessary, and the header stuff is also omitted. For <see cref="LockItem"/> it is used for the child
    /// nodes. If items would need to be deleted, we need to find a better structure, like a AVL tree,
    /// and assert that it is balanced after an insert.</para>
    /// 
    /// <para><see cref="Dictionary&lt;TKey,TValue&gt;"/> is another good alternative, but no <code>Children</code>
    /// should be requested, but eg a <code>Children.Values</code>.</para>
    /// </remarks>
    internal class LockItemCollection : KeyedCollection<Guid, LockItem>
    {
        protected override Guid GetKeyForItem(LockItem item)
        {
            return item.Id;
        }

        public LockItemCollection()
        {
            
        }
    }
}
