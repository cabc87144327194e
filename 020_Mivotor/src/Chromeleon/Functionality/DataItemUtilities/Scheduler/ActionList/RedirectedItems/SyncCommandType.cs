/*
 * Declares four named command kinds, valued 0 to 3 in declaration order.
 */
namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.RedirectedItems
{
    internal enum SyncCommandType
    {
        AddInjection,
        ChangePosition,
        UpdateInjection,
        RemoveInjection,
    }
}
