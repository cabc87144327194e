namespace Mivotor.Chromeleon.Common.Scheduler.Model
{
    using System;
    using System.ServiceProcess;
    using Contracts.Data;
    using Mivotor.Chromeleon.Common.Services;
    using Mivotor.Chromeleon.Common.Scheduler.AuditTrail;

    /// <summary>
    /// Watches, starts, stops and reconfigures the scheduler service of one machine.
    /// </summary>
    public interface ISchedulerServiceStarter
    {
        event EventHandler ServiceStatusChanged;

        event EventHandler StartSignalReceived;

        event EventHandler StopSignalReceived;

        bool ServiceIsRunning { get; set; }

        ServerInfo ServerInfo { get; set; }

        string ErrorMessage { get; set; }

        bool ServiceControllerAccessDenied { get; set; }

        string MachineName { get; set; }

        ServiceController SchedulerServiceController { get; set; }

        bool IsUpdating { get; set; }

        bool SendingSignalCompleted { get; }

        bool IsNotPending { get; }

        ServiceControllerStatus ServiceStatus { get; }

        bool ServiceControlSignalSend { get; set; }

        DateTime LastUpdate { get; set; }

        IServiceAccountSetting ServiceAccount { get; set; }

        bool IsVistaAdmin();

        IServiceAccountSetting GetLocalServiceAccount();

        IServiceAccountSetting GetServiceAccount();

        IServiceControllerState GetServiceControllerState();

        void StopLocalService();

        void StopService();

        void StartLocalService();

        void StartService();

        void RestartService();

        void RestartLocalService();

        bool ChangeLocalServiceAccount(IServiceAccountSetting serviceAccountSetting);

        bool ChangeServiceAccount(IServiceAccountSetting serviceAccountSetting);

        void LoadServerInfo();

        void ResetErrorMessage();
    }

    /// <summary>
    /// A service starter that also keeps the scheduler's audit trail and settings.
    /// </summary>
    public interface IAuditTrailController : ISchedulerServiceStarter
    {
        AuditTrailEntries AuditTrail { get; }

        SchedulerSettings SchedulerSettings { get; }

        void RefreshAuditTrail(AuditTrailFilter filter);

        SchedulerSettings SetAuditTrailExpiry(AuditTrailExpiry expiry);

        void Subscribe(IAuditTrailCacheEventSubscriber subscriber, AuditTrailCacheEventType eventType);

        void Unsubscribe(IAuditTrailCacheEventSubscriber unsubscriber, AuditTrailCacheEventType eventType);
    }

    /// <summary>
    /// A node of the task list: a task, or a group without one.
    /// </summary>
    public interface ITaskNodeInfo : IComparable
    {
        Task Task { get; }
    }
}
