/*
 * Reports an item's lock state, pending acquire or release, and the other locking instance.
 */
namespace Mivotor.Chromeleon.Data
{
    public interface ILockStatus
    {
        LockableItemStates CurrentState { get; }
        bool HasPendingAcquire { get; }
        bool HasPendingRelease { get; }
        LockingIdentity OtherInstance { get; }
    }
}
