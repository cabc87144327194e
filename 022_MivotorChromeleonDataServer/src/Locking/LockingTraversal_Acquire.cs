namespace Mivotor.Chromeleon.Data.Server.Locking
{
    using System;
    using System.Collections.Generic;
    using Common.Commands;


    /// <summary>
    /// Traversal to handle the Acquire command on the lock tree. 
    /// </summary>
    /// <remarks><para>
    /// This is the first case where we need two traveral classes: The first one
    /// has the one disadvantage of reading the database multiple times, in some scenarios. So I would
    /// prefer doing the second implementation. However...</para>
    /// 
    /// <para>The first implementaton is the one described in Locking.html. Unfortunately,
    /// this approach needs much more lines of code. The alternative was to create a 
    /// result tree driven acquire traversal, something we will possibly need again, but in this case I
    /// was unable to design the second traversal in a fairly straightforward way.</para></remarks>
    internal class AcquireTraversalFirstPart : AcquireTraversal
    {
        /// <summary>
        /// Ids whose transaction versions must be read afterwards, in visit order.
        /// </summary>
        public LinkedList<Guid> TxnFetch
        {
            get;
            set;
        }

        /// <summary>
        /// Client transaction numbers for items already locked by the requesting instance, keyed by
        /// item id; Add throws if the same id is visited twice.
        /// </summary>
        public Dictionary<Guid, long> TxnResult
        {
            get;
            set;
        }

        public AcquireTraversalFirstPart(AcquireTraversalNode root, LockingService service) : base(root, service)
        {
            TxnFetch = new LinkedList<Guid>();
            TxnResult = new Dictionary<Guid, long>();
        }

        protected override void VisitNode()
        {
            //make sure there was no new item in the parent node
            bool enterSubtree;
            // A false result means the parent changed in a way that invalidates this subtree, so
            // none of it is processed.
            enterSubtree = CheckWrongParent();
            if (!enterSubtree)
            {
                SkipCurrentSubtree();
                return;
            }

            if (Current.LockItem == null)
            {
                //checked and false. This means the item is new. We do transaction version check if there is a chance of a conflict
                //this case would  result in a conflict if the subtree would get locked. if the very same item under the same path
                //gets deleted and created again in another instance, we would incorrectly detect no conflict occured. However,
                //we are not exactly under the assumption that everything runs very deterministically with no unnecessary split
                //seconds in between. So missing this case is ***exceedingly***** a skimble chance.
                if (Current.CommandItem.AcquireType != AcquireType.AcquireNone)
                {
                    // New items are only queued for a version check; nothing is created in this
                    // first part.
                    TxnFetch.AddLast(Current.CommandItem.Id);
                }
                return;
            }


            if (Current.CommandItem.AcquireType == AcquireType.AcquireNone)
            {
                return;
            }
            if (Current.CommandItem.AcquireType == AcquireType.UpdateTransactionVersion)
            {
                // we are fetching this here and not in the second part to be sure
                // an outdated transaction version is submitted to the client.
                TxnFetch.AddLast(Current.CommandItem.Id);
                return;
            }

            // all these variables are so we now whether only to do locktree traversal or txn version, too.
            // reversions are already know, at the beginning of this method. In these cases no further traversals will be conducted 
            bool searchLocksInAncestors = true;
            bool searchLocksInChildren = true;
            // Cleared when the requester already holds the lock, so the client's own transaction
            // number is used instead of a database fetch.
            bool wasNewTxnCheckSuccessForCurrentItem = true;


            //this check is for updating timestamps as well...:
            if (Current.LockItem.IsLocked(RequestTime))
            {
                // A live lock on the item itself makes any ancestor lock irrelevant for this
                // check.
                searchLocksInAncestors = false;

                if (Current.LockItem.GetLockState(RequestTime) == LockItem.State.LockedRecursively)
                {
                    searchLocksInChildren = false;
                }

                if (!Current.LockItem.IsLockedByInstance(Requester, RequestTime))
                {
                    // if the requester has the overwriteOwnLocks flag set and the lock belongs to a session of the same user,
                    // the session of the user is really finished and we can release all the locks, since we do not want to
                    // run into problems when we get way to many locks. 
                    if(OverwriteOwnLocks && Current.LockItem.Owner.Identity.UserId == Requester.UserId)
                    {
                        Current.LockItem.SetUnlocked();
                    }
                    else
                    {
                        Current.ResultItem.SetLockedByOtherInstance(Current.LockItem.Owner.Identity);
                        ContradictingLockFound = true;
                        ContradictingOwner = Current.LockItem.Owner.Identity;
                        searchLocksInAncestors = false;
                        searchLocksInChildren = false;
                    }
                }
                else
                {
                    // Single Acquire on an item the requester already holds needs no child search;
                    // recursive requests still check descendants.
                    TxnResult.Add(Current.LockItem.Id, Current.CommandItem.ClientTransactionNumber);
                    wasNewTxnCheckSuccessForCurrentItem = false;

                    if (Current.CommandItem.AcquireType == AcquireType.Acquire)
                    {
                        searchLocksInChildren = false;
                    }
                }
            }

            if (searchLocksInAncestors)
            {
                SearchLocksInAncestors(Current.ResultItem, Current.LockItem, ref searchLocksInChildren);
            }

            if (searchLocksInChildren && Current.CommandItem.AcquireType == AcquireType.AcquireRecursive)
            {
                var searchInChildrenTraversal = new SearchLocksTraversalUpdateStatus(Current.LockItem, this);
                searchInChildrenTraversal.Execute();
            }

            if (wasNewTxnCheckSuccessForCurrentItem)
            {
                TxnFetch.AddLast(Current.CommandItem.Id);
            }
        }
    }

    /// <summary>
    /// This class checks if locking was successful and will update the result tree accordingly.
    /// </summary>
    internal class AcquireTraversalSecondPart : AcquireTraversal
    {
        /// <summary>
        /// Handed in from the first part; used by the transaction check.
        /// </summary>
        internal Dictionary<Guid, long> TxnResult;
        private readonly List<AcquireTraversalNode> m_AcquirePossible;

        /// <summary>
        /// If true, there was either a stale item found, or the transaction was
        /// already committed to version history.
        /// </summary>
        public bool StaleItemFound
        {
            get;
            set;
        }

        public List<AcquireTraversalNode> AcquirePossible => m_AcquirePossible;

        public AcquireTraversalSecondPart(AcquireTraversalNode root, LockingService lockingService) : base(root, lockingService)
        {
            m_AcquirePossible = new List<AcquireTraversalNode>();
        }

        protected override void VisitNode()
        {
            //make sure there was no new item in the parent node
            bool enterSubtree;
            enterSubtree = CheckWrongParent();
            if (!enterSubtree)
            {
                SkipCurrentSubtree();
                return;
            }

            //add item if it didn't even exist
            if (Current.LockItem == null)
            {
                Current.LockItem = new LockItem(Current.CommandItem.Id, Current.CommandItem.Name, Current.CommandItem.TypeId);
                // Dictionary.Add throws if the id is already registered elsewhere in the tree.
                this.LockingService.m_GlobalItemDictionary.Add(Current.LockItem.Id, Current.LockItem);
                Current.LockItem.ParentItem = Parent.LockItem;
                Parent.LockItem.Children.Add(Current.LockItem);
            }

            if (Current.CommandItem.AcquireType == AcquireType.AcquireNone)
            {
                return;
            }

            // Only lock requests repeat the conflict checks; UpdateTransactionVersion goes
            // straight to the version check.
            if (Current.CommandItem.AcquireType == AcquireType.Acquire || Current.CommandItem.AcquireType == AcquireType.AcquireRecursive)
            {
                bool searchLocksInAncestors = true;
                bool searchLocksInChildren = true;

                //check if this is demanded
                if (Current.LockItem.IsLocked(RequestTime))
                {
                    searchLocksInAncestors = false;

                    if (Current.LockItem.GetLockState(RequestTime) == LockItem.State.LockedRecursively)
                    {
                        searchLocksInChildren = false;
                    }

                    if (!Current.LockItem.IsLockedByInstance(Requester, RequestTime))
                    {
                        // if the requester has the overwriteOwnLocks flag set and the lock belongs to a session of the same user,
                        // the session of the user is really finished and we can release all the locks, since we do not want to
                        // run into problems when we get way to many locks. 
                        if (OverwriteOwnLocks && Current.LockItem.Owner.Identity.UserId == Requester.UserId)
                        {
                            Current.LockItem.SetUnlocked();
                        }
                        else
                        {
                            Current.ResultItem.SetLockedByOtherInstance(Current.LockItem.Owner.Identity);
                            ContradictingLockFound = true;
                            ContradictingOwner = Current.LockItem.Owner.Identity;
                            searchLocksInAncestors = false;
                            searchLocksInChildren = false;
                        }
                    }
                    else
                    {
                        if (Current.CommandItem.AcquireType == AcquireType.Acquire)
                        {
                            searchLocksInChildren = false;
                        }
                    }
                }

                // if step 1 was successfull, this part searches for locks on an ancestor path and descendants
                if (searchLocksInAncestors)
                {
                    SearchLocksInAncestors(Current.ResultItem, Current.LockItem, ref searchLocksInChildren);
                }

                // if nothing was found, and there is still something to search for:
                if (searchLocksInChildren && Current.CommandItem.AcquireType == AcquireType.AcquireRecursive)
                {
                    var searchInChildrenTraversal = new SearchLocksTraversalUpdateStatus(Current.LockItem, this);
                    searchInChildrenTraversal.Execute();
                }

            } // if step 2 was successful, check the transaction version


            // Recursive requests check the whole subtree for stale versions; single and
            // version-only requests check just this item.
            var newTxnCheck = new AcquireTraversalTxnCheck(Current, LockingService, TxnResult);

            if (Current.CommandItem.AcquireType == AcquireType.AcquireRecursive)
            {
                newTxnCheck.Execute();
            }
            else if (Current.CommandItem.AcquireType == AcquireType.Acquire || Current.CommandItem.AcquireType == AcquireType.UpdateTransactionVersion)
            {
                newTxnCheck.CheckSetStale();
            }

            if (newTxnCheck.StaleItemFound)
            {
                StaleItemFound = true;
            }

            //At this point, all the conflicts we have to honour are checked. Now we do the final lock if nothing was found
            if (Current.ResultItem.Result == AcquireResultItemType.AcquireResultNone)
            {
                Current.ResultItem.SetVersionCheckSuccess();
                if (Current.CommandItem.AcquireType == AcquireType.Acquire || Current.CommandItem.AcquireType == AcquireType.AcquireRecursive)
                {
                    m_AcquirePossible.Add(Current);
                }
            }
        }
    }
}
