/*
 * Declares the scheduler WCF host contracts. One interface exposes the host's task schedule
 * engine, audit trail administrator and logger, settings manager and audit trail response buffer.
 * An internal interface adds Startup to IWcfHostStarter.
 */
using Mivotor.Chromeleon.Common.Scheduler;
using Mivotor.Chromeleon.Common.Scheduler.AuditTrail;
using Mivotor.Chromeleon.Common.WcfHosts;

namespace Mivotor.Chromeleon.AdminServices.Scheduler
{
    public interface ISchedulerWcfHost
    {
        IInstrumentTaskScheduleEngine TaskEngine { get; }
        IAuditTrailAdministration AuditTrailAdministrator { get; }
        IAuditTrailLogger AuditTrailLogger { get; }
        SettingsManager SettingsManager { get; }
        AuditTrailResponseBuffer AuditTrailResponseBuffer { get; }
    }

    /// <summary>
    /// Encapsulates startup and shutdown interface of Scheduler wcf host.
    /// </summary>
    internal interface ISchedulerWcfHostStarter : IWcfHostStarter
    {
        void Startup();
    }
}
