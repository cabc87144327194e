
/*
 * Advances a task engine's state. Only an engine in the Created state is moved, to a running state
 * that wraps the current one; null input or a missing engine is ignored.
 */
namespace Mivotor.Chromeleon.Common.Scheduler
{
    internal static class TaskEngineWorkflow
    {
        public static void Transform(ITaskEngineStatus currentEngineStatus)
        {
            if (null == currentEngineStatus)
            {
                return;
            }

            if (null == currentEngineStatus.Engine)
            {
                return;
            }

            ITaskEngineStatus newStatus = null;

            // Every state other than Created produces no new status, so the engine is left
            // unchanged.
            switch (currentEngineStatus.Name)
            {
                case EngineStates.Created:
                    newStatus = new TaskEngineRunning(currentEngineStatus);
                    break;
            }

            if (null == newStatus)
            {
                return;
            }

            currentEngineStatus.Engine.ChangeStatus(newStatus);
        }
    }
}
