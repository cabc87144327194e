using System;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Utilities;
using Mivotor.Chromeleon.Common.Scheduler.AuditTrail;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    /// <summary>
    /// defines teh base tasks functionality IF the task library
    /// </summary>
    public interface ITaskScheduleEngine : IDisposable, ITaskInstanceController, ITaskScheduleEngineQueue
    {
        /// <summary>
        /// Name that identifies this engine.
        /// </summary>
        string Identifier { get; }

        /// <summary>
        /// Gets whether or not the engine is in testmode.
        /// </summary>
        bool IsInTestMode { get; }

        /// <summary>
        /// If the engine is in testmode, this method clears all storred previous test info.
        /// </summary>
        void RunTestModeCleanup();

        /// <summary>
        /// Gets whether or not the engine is still starting up. If true, the engine is not yet startable by StartManually calls.
        /// </summary>
        bool IsStartingUp { get; }

        /// <summary>
        /// Clock the engine uses; it can be set, so tests can control time.
        /// </summary>
        ISchedulerEngineTime EngineTime { get; }
        
        /// <summary>
        /// Where engine events are logged.
        /// </summary>
        IAuditTrailLogger AuditTrail { get; }

        /// <summary>
        /// Cache of data vaults that are offline.
        /// </summary>
        IDataVaultUnavailabilityDataCache DataVaultUnavailabilityDataCache { get; }
        /// <summary>
        /// Queries and expiry of the audit trail.
        /// </summary>
        IAuditTrailAdministration AuditTrailAdministrator { get;  }

        /// <summary>
        /// Starts the engine; check IsStartingUp before starting manually.
        /// </summary>
        void Start();

        /// <summary>
        /// Stops the engine.
        /// </summary>
        void Stop();

        /// <summary>
        /// Access to legacy Chromeleon for this engine.
        /// </summary>
        IChromeleonLegacyAccess ChromeleonLegacyAccess { get; }
    }
}
