/*
 * Node of the in-memory lock tree, linked to its parent and to keyed children, that holds a lock
 * state, an owner and a creation time. Validity is judged lazily against a time the caller passes
 * in. IsLocked releases the lock when the owner has timed out or logged off, and GetLockState
 * calls IsLocked first, so the state it returns reflects that release. SetLocked and SetUnlocked
 * change owner, state and creation time together.
 */
namespace Mivotor.Chromeleon.Data.Server.Locking
{
    using System;
    using System.Diagnostics;

    using Mivotor.Chromeleon.Data.Common;
    using Mivotor.Chromeleon.Data.Common.Commands;
    using log4net;

    [DebuggerDisplay("{Name}")]
    internal class LockItem
    {
        public enum State
        {
            Locked,
            LockedRecursively, //locked explicitly
            UnLocked,
        }

        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName(typeof(LockItem)));

        private State m_LockState;

        public LockItem(Guid identifier, string name, ItemTypeId typeId)
        {
            this.Id = Guid.Empty;

            this.Name = name;
            this.ItemType = typeId;
            this.Children = new LockItemCollection();

            this.Id = identifier;
            this.m_LockState = State.UnLocked;
            Owner = null;
        }

        internal string Name
        {
            get;
            set;
        }

        public ItemTypeId ItemType
        {
            get;
            set;
        }

        internal Guid Id
        {
            get;
            set;
        }

        internal Owner Owner
        {
            get;
            private set;
        }

        internal State LockStateUnitTest
        {
            get
            {
                return this.m_LockState;
            }

            set
            {
                m_LockState = value;
            }
        }

        internal LockItem ParentItem
        {
            get;
            set;
        }

        internal LockItemCollection Children
        {
            get;
            private set;
        }

        internal DateTimeOffset? CreatedOn
        {
            get;
            private set;
        }

        /// <summary>
        /// IsLocked is called only for its side effect, so an expired or logged-off owner resets
        /// the state to UnLocked before the state is read.
        /// </summary>
        internal State GetLockState(DateTimeOffset time)
        {
            this.IsLocked(time);

            return this.m_LockState;
        }

        /// <summary>
        /// The owner check comes first, so any state without an owner reads as not locked.
        /// </summary>
        internal bool IsLocked(DateTimeOffset time)
        {
            if (Owner == null)
            {
                return false;
            }

            // TimeStamp of requester is latest time, since all clients call UpdateTimeStamp before.
            if (Owner.IsTimedOut(time) || this.Owner.IsLoggedOff)
            {
                this.SetUnlocked();
                return false;
            }

            return (this.m_LockState == State.Locked || this.m_LockState == State.LockedRecursively);
        }

        /// <summary>
        /// Also overwrites the item's name and type with those from the command item.
        /// </summary>
        internal void SetLocked(Owner newowner, AcquireCommandItem commandItem, DateTimeOffset created)
        {
            State lockState = ConvertToLockState(commandItem.AcquireType);

            this.m_LockState = lockState;
            this.Owner = newowner;
            this.CreatedOn = created;
            this.Name = commandItem.Name;
            this.ItemType = commandItem.TypeId;
            s_Log.DebugFormat("LockItem {0} successfully {1} by {2}", this.Name, lockState, this.Owner.Identity.UserName);
        }

        /// <summary>
        /// True only for a still-valid lock whose owner has the requester's instance id; another
        /// instance of the same user does not count.
        /// </summary>
        internal bool IsLockedByInstance(LockingIdentity identity, DateTimeOffset time)
        {
            return IsLocked(time) && Owner.Identity.InstanceId == identity.InstanceId;
        }

        internal void SetUnlocked()
        {
            this.Owner = null;
            this.m_LockState = State.UnLocked;
            CreatedOn = null;
            s_Log.DebugFormat("LockItem {0} released.", this.Name);
        }

        /// <summary>
        /// Any acquire type other than Acquire or AcquireRecursive maps to UnLocked.
        /// </summary>
        private static State ConvertToLockState(AcquireType type)
        {
            switch (type)
            {
                case AcquireType.Acquire:
                    {
                        return State.Locked;
                    }
                case AcquireType.AcquireRecursive:
                    {
                        return State.LockedRecursively;
                    }
                default:
                    return State.UnLocked;
            }
        }
    }
}
