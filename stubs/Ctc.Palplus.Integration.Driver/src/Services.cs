// Stand-in for the PAL integration driver library: the driver object and the services the project
// takes from it (remote connection, configuration, scheduler), declared as the project calls them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Ctc.Palplus.Integration.Driver.Controls;
using Ctc.Palplus.Integration.Driver.Scheduled;

namespace Ctc.Palplus.Integration.Driver
{
    public enum PalPlusDriverState
    {
        None,
        Unloaded,
        Disconnected,
        Connecting,
        Idle,
        Running,
    }

    /// <summary>The role a client takes when it connects to the autosampler.</summary>
    public enum ClientRole
    {
        GC1,
        GC2,
        Xcalibur,
    }

    public enum PALRobotType
    {
        Triplus,
        PalPlus,
    }

    public class SystemInformation
    {
        public string AutosamplerTypeInformation { get; set; }
        public Version AutosamplerSoftwareVersion { get; set; }
        public Version AutosamplerProductVersion { get; set; }
        public Version DriverVersion { get; set; }
        public PALRobotType RobotType { get; set; }
    }

    public interface IDriverServices
    {
        T GetService<T>() where T : class;
    }

    public interface IPalPlusDriver
    {
        IDriverServices Services { get; }

        /// <summary>Starts the driver; endpoint is where it listens for its router clients.</summary>
        void Startup(IPEndPoint routerEndpoint);

        void Shutdown();
    }

    public interface IPalPlusConfigurationService
    {
        IUserControlsService UserControls { get; }

        SystemInformation GetSystemInformation();

        /// <summary>Modules whose kind (or one of its bases/interfaces) has the given name.</summary>
        IEnumerable<IModule> QueryModules(string kindName);

        IEnumerable<IModule> QueryModules(PalPlusModuleType moduleType);

        /// <summary>Modules that can be given as value of a module-reference parameter.</summary>
        IEnumerable<IModule> QueryModules(IParameterDefinition parameter);

        IModule GetMountedToolForHead(PalPlusResourceType resourceType);

        IEnumerable<ISamplePosition> GetVialRange();

        /// <summary>Empty when the vial exists (position is then set), else the reason it is invalid.</summary>
        string ValidateVial(string vial, out ISamplePosition position);

        /// <summary>The position after the given one in the vial range, or null after the last.</summary>
        ISamplePosition GetNextVial(ISamplePosition position);

        /// <summary>Applies a configuration edited in one of the device's editors.</summary>
        void SaveUserControlData(UserControlDataPacket packet);

        /// <summary>The vial at the location text, or at the 1-based number within the vial range.</summary>
        ISamplePosition GetVial(string vial);

        IEnumerable<string> GetTrayContainerNames();

        IEnumerable<IModule> GetTraysForContainerName(string trayContainerName);
    }
}

namespace Ctc.Palplus.Integration.Driver.ClientServer
{
    public interface IRemoteService
    {
        bool IsConnected { get; }

        bool AutoReconnect { get; set; }

        bool CheckAvailability(string address, ClientRole role);

        void Connect(string address, ClientRole role, string clientName);

        void Disconnect();
    }
}

namespace Ctc.Palplus.Integration.Driver.Scheduled
{
    public enum ErrorReactionMode
    {
        StopCurrentScriptExecution,
        StopInMethodsWithTerminateOnError,
        Omit,
        Terminate,
        Ignore,
    }

    public enum PalPlusSampleState
    {
        Queued,
        Running,
        Completed,
        Aborted,
    }

    public enum PalPlusSampleResult
    {
        None,
        Succeeded,
        Failed,
    }

    public enum PalPlusLockType
    {
        AsynchronousCommand,
        Maintenance,
    }

    public enum PalPlusAccessMode
    {
        Shared,
        Exclusive,
    }

    public enum PalPlusNotificationEvent
    {
        SignalInjected,
    }

    public class SchedulerConfiguration
    {
        public ErrorReactionMode ErrorReactionMode { get; set; }
        public bool ResetRobotWhenGoingIdle { get; set; }
        public bool AutomaticResetOnAbort { get; set; }
        public bool AutomaticResetOnError { get; set; }
        public bool DisableTerminalStopDuringRun { get; set; }
    }

    public class NotificationEventArgs : EventArgs
    {
        public NotificationEventArgs(PalPlusNotificationEvent notificationEvent, DateTime timestamp)
        {
            Event = notificationEvent;
            Timestamp = timestamp;
        }

        public PalPlusNotificationEvent Event { get; private set; }

        public DateTime Timestamp { get; private set; }
    }

    public interface IJobInfo
    {
        string JobId { get; }
        PalPlusSampleState JobState { get; }
        PalPlusSampleResult JobResult { get; }
        bool HasCompleted { get; }
        bool HasError { get; }
        string ErrorMessage { get; }
        object RetrieveResult();
        string GetExecutionLog();
    }

    public class JobEventArgs : EventArgs
    {
        public JobEventArgs(IJobInfo jobInfo)
        {
            JobInfo = jobInfo;
        }

        public IJobInfo JobInfo { get; private set; }
    }

    public class ParameterOption
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }

    public interface IParameterDefinition
    {
        string Name { get; }
        string DisplayName { get; }
        string Description { get; }
        string UnitSymbol { get; }
        Type ValueType { get; }
        object DefaultValue { get; }
        object MinValue { get; }
        object MaxValue { get; }
        IEnumerable<ParameterOption> ParameterOptions { get; }
        double GetValue(ParameterAttribute attribute, string unit);
    }

    /// <summary>Named metadata of a method definition.</summary>
    public class MethodMetadata
    {
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

        public void SetValue(string name, object value)
        {
            m_values[name] = value;
        }

        /// <summary>The value, or default(T) when the method has no such metadata.</summary>
        public T GetValue<T>(string name)
        {
            object value;
            return m_values.TryGetValue(name, out value) ? (T)Convert.ChangeType(value, typeof(T)) : default(T);
        }
    }

    public interface IMethodDefinition
    {
        string CycleName { get; }
        string ScriptVersion { get; }
        string Description { get; }
        MethodMetadata Metadata { get; }
        IEnumerable<IParameterDefinition> MethodParameters { get; }
        IEnumerable<IParameterDefinition> SampleParameters { get; }
        IParameterDefinition GetSampleParameter(string name);
    }

    public class ValidationMessage
    {
        public ValidationMessage(string topic, string text)
        {
            Topic = topic;
            Text = text;
        }

        public string Topic { get; private set; }

        public string Text { get; private set; }

        /// <summary>The message, introduced by the (translated) topic.</summary>
        public string GetMessage(string topic)
        {
            return string.IsNullOrEmpty(topic) ? Text : topic + ": " + Text;
        }
    }

    public interface IPalPlusSchedulerService
    {
        event EventHandler<NotificationEventArgs> NotificationReceived;
        event EventHandler<JobEventArgs> JobUpdated;

        PalPlusDriverState DriverStatus { get; }

        bool IsLocked { get; }

        void SetConfiguration(SchedulerConfiguration configuration);

        string GetStatusMessage();

        void LoadMethodOrScript(TextReader script, string name);

        void RemoveMethod(string name);

        string[] GetMethodNames();

        IMethodDefinition GetMethodDefinition(string name);

        /// <summary>Loads the method from the script file, then returns its definition.</summary>
        IMethodDefinition GetMethodDefinition(string name, string fileName);

        IEnumerable<ValidationMessage> ValidateMethodParameters(string name, ParameterCollection parameters);

        void SetMethodParameters(string name, ParameterCollection parameters);

        /// <summary>The parameter values last set for the method (empty when none were set).</summary>
        ParameterCollection GetMethodParameters(string name);

        void QueueForRun(string methodName, string displayName, ParameterCollection sampleParameters);

        /// <summary>Runs the queued jobs; returns their IDs in queue order.</summary>
        IEnumerable<string> StartRun();

        void AbortRun();

        bool Lock(PalPlusLockType lockType);

        bool Unlock();

        bool SetAccessMode(PalPlusAccessMode accessMode);
    }
}
