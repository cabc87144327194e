/*
 * Holds a task's definition, registration info and settings together as three read-write
 * properties, so the three can be passed as one object.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    public class TaskMemento
    {
        public TaskMemento()
        {
        }

        public TaskDefinition Definition
        {
            get;
            set;
        }

        public TaskRegistrationInfo RegistrationInfo
        {
            get;
            set;
        }

        public TaskSettings Settings
        {
            get;
            set;
        }
    }
}
