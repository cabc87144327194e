/*
 * Client interfaces for administering a scheduler server: loading, saving, deleting, starting and
 * stopping tasks, the audit trail, scheduler settings, and server time and time zone. It also
 * covers checks of Chromeleon 6 user mode and data source mounts on the server. It extends
 * IUnitTestClient, so callers can mark a client as used in unit tests. The two enums give
 * three-valued answers in which Unknown is 0.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Common.Serialization;
using System.ServiceModel;

namespace Mivotor.Chromeleon.Common.Scheduler.Clients
{
    public interface IAdminSchedulerClient : IUnitTestClient
    {
        Task LoadTask(string taskIdentifier);
        void SaveTask(Task task);
        void DeleteTask(string taskIdentifier);
        TaskListCommandResponse LoadAllTasks();
        System.Uri GetServerAddress();
        ServerInfo GetServerInfo();
        void StartTask(string taskIdentifier, System.DateTime startDateTime);
        void StopTask(string taskIdentifier);
        TaskInstanceInfo LoadTaskInstanceInfo(Task task);
        void ResetAll();
        GetAuditTrailResponse GetAuditTrail(GetAuditTrailRequest request);
        SchedulerSettingsResponse GetSchedulerSettings();
        SchedulerSettingsResponse SetSchedulerSettings(SetSchedulerSettingsRequest request);
        System.DateTime GetServerTime();
        /// <summary>
        /// Gets the name of the machine this client is connected to
        /// </summary>
        string MachineName { get; }
        System.TimeZoneInfo GetServerTimeZoneInfo();
        /// <summary>
        /// The reply is one of three states rather than a bool, so an undetermined result can be
        /// reported as Unknown.
        /// </summary>
        Cm6UserModeState IsCm6UserModeDisabledOnServer();
        Cm6DataSourceMountState IsCm6DataSourceMountedOnServer(CheckCm6DataSourcesRequest request);
    }

    /// <summary>
    /// Unknown is 0, the default, so an unset result does not read as Enabled or Disabled.
    /// </summary>
    public enum Cm6UserModeState
    {
        Unknown,
        Enabled,
        Disabled
    }

    /// <summary>
    /// Unknown is 0, the default, so an unset result does not read as Mounted or Dismounted.
    /// </summary>
    public enum Cm6DataSourceMountState
    {
        Unknown,
        Mounted,
        Dismounted
    }


}
