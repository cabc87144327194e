/*
 * Now is settable, so callers can set the engine's clock.
 */
using System;
using System.DirectoryServices.AccountManagement;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    public interface ISchedulerEngineTime
    {
        DateTime Now { get; set; }
    }
}
