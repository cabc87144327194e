/*
 * Scheduler service starter model bound to the admin client returned by
 * AdminSchedulerAccess.NewLocal().
 */
using Mivotor.Chromeleon.Common.Scheduler.Clients;

namespace Mivotor.Chromeleon.Common.Scheduler.Model
{
    public class LocalServiceStarter : SchedulerServiceStarterModel
    {
        public LocalServiceStarter() : base(AdminSchedulerAccess.NewLocal())
        {
        }
    }
}
