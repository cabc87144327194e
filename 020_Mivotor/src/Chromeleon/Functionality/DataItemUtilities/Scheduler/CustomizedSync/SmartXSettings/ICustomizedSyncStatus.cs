/*
 * Same shape as the CustomizedSync interface of this name, but Name is a SmartXSyncStatus value.
 */
using log4net;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.CustomizedSync.SmartXSettings
{
    internal interface ICustomizedSyncStatus
    {
        SmartXSyncStatus Name { get; }
        Instance Machine { get; set; }

        void Transform();
    }
}
