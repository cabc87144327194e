// Written from the callers in 023, 034 and 038 (lists that load all children of a folder or vault at once).
using System;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// While the scope lasts, the parent is a bulk loading parent of the current item cache: its
    /// children load their version lists together with the parent's (<see cref="ItemCache.IsBulkLoadingParent"/>).
    /// </summary>
    public sealed class BulkLoadingParentScope : IDisposable
    {
        private readonly ItemCache m_Cache;
        private readonly Guid m_ParentId;
        private bool m_Registered;

        public BulkLoadingParentScope(IParentItem parent)
        {
            if (parent == null)
                throw new ArgumentNullException("parent");

            m_Cache = ItemCache.Current;
            m_ParentId = parent.Id;
            // An enclosing scope of the same parent keeps it registered until it ends itself.
            if (!ItemCache.IsBulkLoadingParent(parent))
            {
                m_Cache.AddBulkLoadingParentId(m_ParentId);
                m_Registered = true;
            }
        }

        public void Dispose()
        {
            if (m_Registered)
            {
                m_Cache.RemoveBulkLoadingParentId(m_ParentId);
                m_Registered = false;
            }
        }
    }
}
