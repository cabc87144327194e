/*
 * Mutable node pairing a requested command item with its lock entry and the result item being
 * built for it; the seek traversal creates it with nulls and fills both in afterward.
 */
using Mivotor.Chromeleon.Data.Common.Commands;

namespace Mivotor.Chromeleon.Data.Server.Locking
{
    class GetInfoTraversalNode
    {
        public GetInfoCommandItem CommandItem
        {
            get;
            set;
        }
        public LockItem LockItem
        {
            get;
            set;
        }
        public GetInfoResultItem ResultItem
        {
            get;
            set;
        }

        public GetInfoTraversalNode( GetInfoCommandItem commandItem, LockItem lockItem, GetInfoResultItem getInfoResultItem)
        {
            CommandItem = commandItem;
            this.LockItem = lockItem;
            ResultItem = getInfoResultItem;
        }
    }
}
