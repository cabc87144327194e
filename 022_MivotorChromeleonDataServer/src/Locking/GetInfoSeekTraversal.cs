/*
 * Answers a get-info request by walking the command tree in pre-order, pairing each requested item
 * with its entry in the service's global lock dictionary and building a matching result tree as it
 * goes. The command type of each node decides the work. An item below a recursively locked
 * ancestor is reported as locked through that ancestor. Otherwise an Item gets its own lock state,
 * and a Branch hands its lock subtree to a collect traversal. All checks use the one request time
 * given at construction.
 */
using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.Data.Common.Commands;

namespace Mivotor.Chromeleon.Data.Server.Locking
{
    internal class GetInfoSeekTraversal : PreOrderTraversal<GetInfoTraversalNode>
    {
        private readonly LockingService m_Service;
        private readonly DateTimeOffset m_RequestTime;
        public GetInfoSeekTraversal(LockingService service, DateTimeOffset requestTime, GetInfoTraversalNode root) : base(root)
        {
            m_Service = service;
            m_RequestTime = requestTime;
        }

        /// <summary>
        /// Builds child nodes lazily as the base traversal enumerates them. LockItem stays null
        /// when the id has no dictionary entry. The child's result is added to the parent's result
        /// children before the node is yielded, so result order follows command order.
        /// </summary>
        protected override IEnumerable<GetInfoTraversalNode> CreateChildrenEnumerator(GetInfoTraversalNode node)
        {
            foreach (var commandItem in node.CommandItem.Children)
            {
                var childTraversalNode = new GetInfoTraversalNode(commandItem, null, null);
                LockItem lockItem;
                var inDictionary = m_Service.m_GlobalItemDictionary.TryGetValue(commandItem.Id, out lockItem);
                if (inDictionary)
                {
                    childTraversalNode.LockItem = lockItem;
                }
                childTraversalNode.ResultItem = new GetInfoResultItem(commandItem);
                node.ResultItem.Children.Add(childTraversalNode.ResultItem);

                yield return childTraversalNode;
            }
        }

        protected override void VisitNode()
        {
            switch (Current.CommandItem.CommandType)
            {
                case GetInfoCommandType.Branch:
                    // Both outcomes skip the command subtree. CheckAncestors has already set the
                    // result, or the collect traversal fills the results from the lock tree
                    // instead.
                    var areAncestorsLocked = CheckAncestors();
                    if (areAncestorsLocked)
                    {
                        SkipCurrentSubtree();
                    }
                    else
                    {
                        SkipCurrentSubtree();
                        var traver = new GetInfoCollectTraversal(new CollectTraversalNode(Current.LockItem, Current.ResultItem), m_RequestTime);
                        traver.Execute();
                    }
                    break;
                case GetInfoCommandType.Item:
                    areAncestorsLocked = CheckAncestors();
                    if (areAncestorsLocked)
                    {
                        SkipCurrentSubtree();
                    }
                    else
                    {
                        // Item nodes are not skipped, so their command children are still visited.
                        FillResultItem(Current.LockItem, Current.ResultItem, m_RequestTime);
                    }
                    break;
                case GetInfoCommandType.RawItem:
                    break;
            }
        }

        /// <summary>
        /// Starts from the current lock item's parent and climbs ParentItem links, stopping at the
        /// first LockedRecursively ancestor. Returns false when the item has no lock entry or no
        /// such ancestor exists.
        /// </summary>
        private bool CheckAncestors()
        {
            var result = false;
            if (Current.LockItem == null)
            {
                return false;
            }
            var parent = Current.LockItem;

            while (parent.ParentItem != null)
            {
                parent = parent.ParentItem;

                if (parent.GetLockState(m_RequestTime) == LockItem.State.LockedRecursively)
                {
                    SetToAncestorLocked(parent, Current.ResultItem);
                    result = true;
                    break;
                }
            }
            return result;
        }

        private void SetToAncestorLocked(LockItem ancestor, GetInfoResultItem resultItem)
        {
            resultItem.LockType = GetInfoLockType.LockedThroughAncestor;
            resultItem.LockedAncestor = new GetInfoResultItem(ancestor.Id, ancestor.Name, ancestor.ItemType);
            FillResultItem(ancestor, resultItem.LockedAncestor, m_RequestTime);
            // The ancestor's owner is carried in LockedAncestor instead.
            resultItem.Owner = null;
        }

        /// <summary>
        /// IsLocked may release an expired lock, in which case the result reads Unlocked; a null
        /// lock item also gives Unlocked.
        /// </summary>
        internal static void FillResultItem(LockItem lockItem, GetInfoResultItem resultItem, DateTimeOffset now)
        {
            if (lockItem != null && lockItem.IsLocked(now))
            {
                resultItem.Name = lockItem.Name;
                resultItem.TypeId = lockItem.ItemType;
                resultItem.Owner = lockItem.Owner.Identity;
                resultItem.LockType = lockItem.GetLockState(now) == LockItem.State.LockedRecursively ? 
                    GetInfoLockType.LockedRecursively : GetInfoLockType.Locked;

                if (lockItem.CreatedOn.HasValue)
                {
                    resultItem.CreationDateTimeOffset = lockItem.CreatedOn.Value;
                }
                else
                {
                    // Fixed fallback used when the lock has no CreatedOn value.
                    resultItem.CreationDateTimeOffset = new DateTimeOffset(new DateTime(2002, 1, 1));
                }
            }
            else
            {
                resultItem.LockType = GetInfoLockType.Unlocked;
            }
        }
    }
}
