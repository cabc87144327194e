namespace Mivotor.Chromeleon.Common.Scheduler.Clients
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using Mivotor.Chromeleon.Common.Scheduler.Contracts;
    using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
    using Mivotor.Chromeleon.Common.Scheduler.Contracts.Services;
    using Mivotor.Common.Serialization;
    using Mivotor.Common.Utilities;

    /// <summary>
    /// This class provides all methods that are necessary in order to communicate with the scheduler application.
    /// </summary>
    public class AdminScheduler : ClientBase<IAdminSchedulerChannel>, IAdministration, ICommon
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AdminScheduler"/> class.
        /// </summary>
        /// <param name="binding">The binding which is to be used to connect to the scheduler.</param>
        /// <param name="remoteEndpoint">The remote endpoint of the scheduler which is to be used to connect.</param>
        public AdminScheduler(Binding binding, EndpointAddress remoteEndpoint)
            : base(binding, remoteEndpoint)
        {
            // The security strategy is chosen from the endpoint URI, so the certificate matches
            // the target host.
            var strategy = SchedulerAccessUtil.GetTransportSecurityStrategy(remoteEndpoint.Uri);
            // The binder is obtained even for non-TCP schemes, but there it is only used to look
            // up the certificate.
            var binder = strategy.GetCertificateAddressBindingCreator();

            // X509 cert authentication only available in tcp binding, not in other binding.
            if (binding.Scheme == Uri.UriSchemeNetTcp)
            {
                // Sets the client certificate before the channel opens, because ClientBase
                // credentials cannot be changed after opening.
                this.SetCertificate(binder.GetX509Certificate2());
            }
        }

        /// <summary>
        /// Adds an otaTask with the scheduler.
        /// </summary>
        /// <param name="otaTask">The otaTask which is to be added.</param>
        /// <returns>A command result indicating whether or not the operation was successful.</returns>
        public XmlSerializationAdapter<TaskListCommandResponse> AddTask(XmlSerializationAdapter<Task> otaTask)
        {
            // Every operation passes straight through to the channel. Communication and fault
            // exceptions reach the caller unchanged.
            return this.Channel.AddTask(otaTask);
        }

        /// <summary>
        /// Updates an otaTask with the scheduler.
        /// </summary>
        /// <param name="otaTask">The otaTask which is to be update.</param>
        /// <returns>A command result indicating whether or not the operation was successful.</returns>
        public XmlSerializationAdapter<TaskListCommandResponse> UpdateTask(XmlSerializationAdapter<Task> otaTask)
        {
            return this.Channel.UpdateTask(otaTask);
        }

        /// <summary>
        /// Removes an otaTask with the scheduler.
        /// </summary>
        /// <param name="otaTask">The otaTask which is to be deleted.</param>
        /// <returns>A command result indicating whether or not the operation was successful.</returns>
        public XmlSerializationAdapter<TaskListCommandResponse> RemoveTask(XmlSerializationAdapter<Task> otaTask)
        {
            return this.Channel.RemoveTask(otaTask);
        }

        /// <summary>
        /// Disables an otaTask.
        /// </summary>
        /// <param name="otaTask">The otaTask which is to be disabled.</param>
        /// <returns>A command result indicating whether or not the operation was successful.</returns>
        public XmlSerializationAdapter<TaskListCommandResponse> DisableTask(XmlSerializationAdapter<Task> otaTask)
        {
            return this.Channel.DisableTask(otaTask);
        }

        /// <summary>
        /// Enables a otaTask.
        /// </summary>
        /// <param name="otaTask">The otaTask which is to be re-enabled.</param>
        /// <returns>A command result indicating whether or not the operation was successful.</returns>
        public XmlSerializationAdapter<TaskListCommandResponse> EnableTask(XmlSerializationAdapter<Task> otaTask)
        {
            return this.Channel.EnableTask(otaTask);
        }

        /// <summary>
        /// Returns a list of otaTask that match the otaQuery.
        /// </summary>
        /// <param name="otaQuery">The query that specifies which otaTask are to be checked for.</param>
        /// <returns>A command result indicating whether or not the operation was successful.</returns>
        public XmlSerializationAdapter<TaskListCommandResponse> GetTasks(XmlSerializationAdapter<Query> otaQuery)
        {
            return this.Channel.GetTasks(otaQuery);
        }

        /// <summary>
        /// Aborts a otaTask instance.
        /// </summary>
        /// <param name="otaTask">The otaTask which is to be aborted.</param>
        /// <returns>A command result indicating whether or not the operation was successful.</returns>
        public XmlSerializationAdapter<TaskListCommandResponse> AbortTaskInstances(XmlSerializationAdapter<Task> otaTask)
        {
            // Uses the same channel as every other operation. If the channel has faulted, all
            // later calls on this instance fail until a new client is created.
            return this.Channel.AbortTaskInstances(otaTask);
        }

        /// <summary>
        /// Starts a otaTask instance now.
        /// </summary>
        /// <param name="otaTask">The otaTask that is to be started now.</param>
        /// <returns>A command result indicating whether or not the operation was successful.</returns>
        public XmlSerializationAdapter<TaskListCommandResponse> StartTaskInstance(XmlSerializationAdapter<Task> otaTask)
        {
            return this.Channel.StartTaskInstance(otaTask);
        }

        /// <summary>
        /// Indicates a otaTask to be executed as soon as currently running instance is finished.
        /// </summary>
        /// <param name="otaTask">The otaTask that is to be executed again.</param>
        /// <returns>A command result indicating whether or not the operation was successful.</returns>
        public XmlSerializationAdapter<TaskListCommandResponse> IndicateNextTaskInstance(XmlSerializationAdapter<Task> otaTask)
        {
            return this.Channel.IndicateNextTaskInstance(otaTask);
        }

        /// <summary>
        /// Gets the highest task version supported by the server.
        /// </summary>
        /// <returns>The supported task version.</returns>
        public XmlSerializationAdapter<SupportedTaskVersion> GetHighestSupportedTaskVersion()
        {
            return this.Channel.GetHighestSupportedTaskVersion();
        }

        /// <summary>
        /// Gets the properties/attributes of the server. These comprise the responsibilities (extensions) and the host computer name.
        /// </summary>
        /// <returns>Server info.</returns>
        public XmlSerializationAdapter<ServerInfo> GetServerInfo()
        {
            return this.Channel.GetServerInfo();
        }

        /// <summary>
        /// Returns TaskInstanceInfo for the given Task
        /// </summary>
        /// <param name="otaTask">The otaTask for which instance info is required for</param>
        /// <returns>A command result indicating whether or not the operation was successful and contains the requested TaskInstanceInfo.</returns>
        public XmlSerializationAdapter<TaskInstanceInfo> LoadTaskInstanceInfo(XmlSerializationAdapter<Task> otaTask)
        {
            return this.Channel.LoadTaskInstanceInfo(otaTask);
        }

        /// <summary>
        /// Retrieves a range of audit trail entries.
        /// </summary>
        /// <param name="request">The request that specifies the range of audit trail entries that are to be returned.</param>
        /// <returns>A response that contains the requested audit trail entries.</returns>
        public XmlSerializationAdapter<GetAuditTrailResponse> GetAuditTrail(XmlSerializationAdapter<GetAuditTrailRequest> request)
        {
            return this.Channel.GetAuditTrail(request);
        }

        /// <summary>
        /// Retrieves the configuration values of the scheduler
        /// </summary>
        /// <returns>A response containing settings for the scheduler</returns>
        public XmlSerializationAdapter<SchedulerSettingsResponse> GetSchedulerSettings()
        {
            return this.Channel.GetSchedulerSettings();
        }

        /// <summary>
        /// Sets the scheduler settings on the scheduler
        /// </summary>
        /// <param name="request">The request specifying the scheduler settings</param>
        /// <returns>A response containing the scheduler settings</returns>
        public XmlSerializationAdapter<SchedulerSettingsResponse> SetSchedulerSettings(XmlSerializationAdapter<SetSchedulerSettingsRequest> request)
        {
            return this.Channel.SetSchedulerSettings(request);
        }

        /// <summary>
        /// Determines if the scheduler service has been fully started
        /// </summary>
        /// <returns>A <see cref="StartUpInfo"/> object describing the status of the service</returns>
        public XmlSerializationAdapter<StartUpInfo> IsServiceCompletelyStarted()
        {
            return this.Channel.IsServiceCompletelyStarted();
        }

        /// <summary>
        /// Gets the current time on the server that the remote scheduler is running on.
        /// </summary>
        /// <returns>The current date and time on the host machine that the remote Scheduler is running on.</returns>
        public string GetServerTime()
        {
            // The server time is returned as a string in whatever format the service produces, and
            // is not parsed here.
            return this.Channel.GetServerTime();
        }

        /// <summary>
        /// Gets the current TimeZoneInfo on the server that the remote scheduler is running on.
        /// </summary>
        /// <returns>The current TimeZoneInfo on the host machine that the remote Scheduler is running on.</returns>
        public string GetTimeZoneInfo()
        {
            return this.Channel.GetTimeZoneInfo();
        }

        /// <summary>
        /// Gets the Cm6 User Account.
        /// </summary>
        /// <param name="request">Gets the user account.</param>
        /// <returns>The Check Cm6 User Account.</returns>
        public XmlSerializationAdapter<CheckCm6UserAccountResponse> CheckCm6UserAccount(
            XmlSerializationAdapter<CheckCm6UserAccountRequest> request)
        {
            return this.Channel.CheckCm6UserAccount(request);
        }

        /// <summary>
        /// Gets the Cm6 Data sources.
        /// </summary>
        /// <param name="request">Gets the check cm6 data sources.</param>
        /// <returns>The Check Cm6 data sources.</returns>
        public XmlSerializationAdapter<CheckCm6DataSourcesResponse> CheckCm6DataSources(
            XmlSerializationAdapter<CheckCm6DataSourcesRequest> request)
        {
            return this.Channel.CheckCm6DataSources(request);
        }
    }
}
