/*
 * Describes a state object: its CustomizedSyncStatus Name, a settable Instance, and Transform.
 */
using log4net;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.CustomizedSync
{
    internal interface ICustomizedSyncStatus
    {
        CustomizedSyncStatus Name { get; }
        Instance Machine { get; set; }

        void Transform();
    }
}
