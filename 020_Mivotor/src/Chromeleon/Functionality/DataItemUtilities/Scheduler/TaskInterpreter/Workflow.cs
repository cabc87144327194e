/*
 * Picks the next interpreter state from the current one and installs it through the current
 * state's machine. A cancelled state that is not already Interrupted always moves to Interrupted.
 * Otherwise the chain runs Initialized, HandleDataItems, DoActions, Stopped. Any other name leaves
 * the machine unchanged, as does a null state or machine.
 */
using Mivotor.Chromeleon.Common.Scheduler;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter
{
    internal static class Workflow
    {
        public static void Transform(ITaskInterpreterStatus itemInstanceStatus)
        {
            if (null != itemInstanceStatus && null != itemInstanceStatus.Machine)
            {
                ITaskInterpreterStatus newItemInstanceStatus = null;
                // The cancel check runs before the switch, so DoActions with IsCanceled true goes
                // to Interrupted rather than Stopped.
                if (itemInstanceStatus.IsCanceled && (TaskInterpreterStatus.Interrupted != itemInstanceStatus.Name))
                {
                    newItemInstanceStatus = new Interrupted();
                }
                else
                {
                    switch (itemInstanceStatus.Name)
                    {
                        case TaskInterpreterStatus.Initialized:
                            newItemInstanceStatus = new HandleDataItems();
                            break;
                        case TaskInterpreterStatus.HandleDataItems:
                            newItemInstanceStatus = new DoActions();
                            break;
                        case TaskInterpreterStatus.DoActions:
                            newItemInstanceStatus = new Stopped();
                            break;
                    }
                }
                // Stopped, Interrupted and any unlisted name leave this null, so ChangeStatus is
                // skipped and the current state stays.
                if (null != newItemInstanceStatus)
                    itemInstanceStatus.Machine.ChangeStatus(newItemInstanceStatus);
            }
        }
    }
}
