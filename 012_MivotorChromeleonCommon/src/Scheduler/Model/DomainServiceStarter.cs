/*
 * Scheduler service starter model bound to the admin client returned by
 * AdminSchedulerAccess.New().
 */
using Mivotor.Chromeleon.Common.Scheduler.Clients;

namespace Mivotor.Chromeleon.Common.Scheduler.Model
{
    public class DomainServiceStarter : SchedulerServiceStarterModel
    {
        public DomainServiceStarter() : base(AdminSchedulerAccess.New())
        {
        }
    }
}
