/*
 * Advances a running task's state machine one step: it picks the successor of the current status
 * and hands it to the machine through ChangeStatus.
 */
namespace Mivotor.Chromeleon.Common.Scheduler
{
    internal static class RunningTaskWorkflow
    {
        #region State Transformation

        public static void Transform(IRunningTaskStatus runningTaskStatus)
        {
            if (runningTaskStatus == null)
                return;
            if (runningTaskStatus.Machine == null)
                return;

            IRunningTaskStatus nextState = null;
            // A stop takes precedence over the normal order: a stopped task in any status other
            // than Aborted, even Created or Finished, goes straight to Aborted.
            if (runningTaskStatus.Stopped && runningTaskStatus.Name != RunningTaskStatus.Aborted)
            {
                nextState = new RunningTaskAborted(runningTaskStatus.Item, runningTaskStatus.ItemInstanceInfo, runningTaskStatus.Machine);
            }
            else
            {
                // The normal order is Created to Started to Running to Finished; any other status,
                // such as Finished, yields no successor, so nothing changes.
                switch (runningTaskStatus.Name)
                {
                    case RunningTaskStatus.Created:
                        nextState = new RunningTaskStarted(runningTaskStatus.Item, runningTaskStatus.ItemInstanceInfo, runningTaskStatus.Machine);
                        break;

                    case RunningTaskStatus.Started:
                        nextState = new RunningTaskRunning(runningTaskStatus.Item, runningTaskStatus.ItemInstanceInfo);
                        break;

                    case RunningTaskStatus.Running:
                        nextState = new RunningTaskFinished(runningTaskStatus.Item, runningTaskStatus.ItemInstanceInfo, runningTaskStatus.Machine);
                        break;
                }
            }
            if (nextState == null)
                return;
            runningTaskStatus.Machine.ChangeStatus(nextState);
        }

        #endregion
    }
}
