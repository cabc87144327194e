/*
 * Immutable bundle of options for a cleanup run: a parent item and two flags, one for empty
 * folders and one for leftovers of remote sequences. Only code in the same assembly can create it,
 * through the internal constructor, and all three values are read-only afterwards.
 */
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.NoSourceItems
{
    public class RunCleanupParams
    {
        private readonly IParentItem m_ParentItem;
        private readonly bool m_CleanupEmptyFolders;
        private readonly bool m_CleanupLeavingsOfRemoteSequences;


        internal RunCleanupParams(IParentItem parentItem, bool cleanupEmptyFolders, bool cleanupLeavingsOfRemoteSequences)
        {
            m_ParentItem = parentItem;
            m_CleanupEmptyFolders = cleanupEmptyFolders;
            m_CleanupLeavingsOfRemoteSequences = cleanupLeavingsOfRemoteSequences;
        }

        public IParentItem ParentItem
        {
            get { return m_ParentItem; }
        }

        public bool CleanupEmptyFolders
        {
            get { return m_CleanupEmptyFolders; }
        }

        public bool CleanupLeavingsOfRemoteSequences
        {
            get { return m_CleanupLeavingsOfRemoteSequences; }
        }
    }
}
