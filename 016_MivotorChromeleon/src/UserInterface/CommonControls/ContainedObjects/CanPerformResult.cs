/*
 * Reports whether an operation may proceed: success means no lock-down state; any other state
 * carries a reason that must explain it.
 */
using System;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects
{
    public class CanPerformResult
    {
        public bool Success { get { return LockedDownState == LockedDownState.None; } }
        public string Reason { get; private set; }
        public LockedDownState LockedDownState { get; private set; }

        public CanPerformResult()
            : this(LockedDownState.None, string.Empty)
        {
        }

        public CanPerformResult(LockedDownState lockedDownState, string reason)
        {
            // A refusal must explain itself, so any state other than None with a null or empty
            // reason is rejected, while None accepts any reason, including empty.
            if (lockedDownState != LockedDownState.None && string.IsNullOrEmpty(reason))
                throw new ArgumentNullException("reason");

            LockedDownState = lockedDownState;
            Reason = reason;
        }
    }
}
