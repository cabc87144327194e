// Stand-in for the PAL integration driver library: a simulated autosampler on this machine. It
// answers only at a loopback address (127.0.0.1 and localhost: a TriPlus robot; any other 127.x.y.z:
// a PAL Plus robot), holds a small fixed module set (one liquid syringe, one
// injector, one wash station with waste, one agitator, one 54-vial tray), keeps loaded methods by
// name, and runs queued jobs on a background thread, reporting each as injected and completed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Resources;
using System.Threading;
using Ctc.Palplus.Integration.Driver.ClientServer;
using Ctc.Palplus.Integration.Driver.Apps;
using Ctc.Palplus.Integration.Driver.Controls;
using Ctc.Palplus.Integration.Driver.Controls.MethodEditorConfigurations;
using Ctc.Palplus.Integration.Driver.DataExchange;
using Ctc.Palplus.Integration.Driver.Implementation;
using Ctc.Palplus.Integration.Driver.Modules;
using Ctc.Palplus.Integration.Driver.Scheduled;

namespace Ctc.Palplus.Integration.Driver
{
    /// <summary>Adds vendor-specific script commands and their translated texts to a driver.</summary>
    public interface IScriptExtensionProvider
    {
        ResourceSet GetResources();
    }

    public static class ScriptingFactory
    {
        public static IPalPlusDriver CreateDriver(string systemName, IEnumerable<IScriptExtensionProvider> providers)
        {
            return new SimulatedPalDriver();
        }

        /// <summary>
        /// A client of the autosampler described by the client configuration. There is one
        /// simulated autosampler in the process: the client shares the last driver created, or a
        /// new one when none was.
        /// </summary>
        public static IPalPlusDriver CreateClientDriver(ExchangeDataPackage clientConfiguration)
        {
            return SimulatedPalDriver.Last ?? new SimulatedPalDriver();
        }
    }
}

namespace Ctc.Palplus.Integration.Driver.Brimerel
{
    /// <summary>Script extensions of the CDS; the stand-in adds no commands and no texts.</summary>
    public class BrimerelScriptExtensionProvider : IScriptExtensionProvider
    {
        public ResourceSet GetResources()
        {
            MemoryStream stream = new MemoryStream();
            ResourceWriter writer = new ResourceWriter(stream);
            writer.Generate();
            stream.Position = 0;
            return new ResourceSet(stream);
        }
    }
}

namespace Ctc.Palplus.Integration.Driver.Implementation
{
    public class SimulatedPalDriver : IPalPlusDriver, IDriverServices
    {
        private readonly SimulatedRemoteService m_remote;
        private readonly SimulatedConfigurationService m_configuration;
        private readonly SimulatedSchedulerService m_scheduler;
        private readonly SimulatedAppsLauncherService m_launcher = new SimulatedAppsLauncherService();

        public SimulatedPalDriver()
        {
            m_remote = new SimulatedRemoteService();
            m_configuration = new SimulatedConfigurationService();
            m_configuration.Remote = m_remote;
            m_scheduler = new SimulatedSchedulerService(m_remote);
            m_configuration.Scheduler = m_scheduler;
            Last = this;
        }

        /// <summary>The driver created last (the process's simulated autosampler).</summary>
        public static SimulatedPalDriver Last { get; private set; }

        public IDriverServices Services
        {
            get { return this; }
        }

        /// <summary>The simulated autosampler serves no router clients: nothing to start.</summary>
        public void Startup(IPEndPoint routerEndpoint)
        {
        }

        public void Shutdown()
        {
            m_scheduler.AbortRun();
            m_remote.Disconnect();
        }

        public T GetService<T>() where T : class
        {
            return (m_remote as T) ?? (m_configuration as T) ?? (m_scheduler as T) ?? (m_launcher as T);
        }
    }

    public class SimulatedRemoteService : IRemoteService
    {
        public bool IsConnected { get; private set; }

        public bool AutoReconnect { get; set; }

        /// <summary>The address connected to last.</summary>
        public string Address { get; private set; }

        /// <summary>The simulated autosampler answers only on this machine.</summary>
        public bool CheckAvailability(string address, ClientRole role)
        {
            IPAddress ip;
            return address == "localhost" || (IPAddress.TryParse(address, out ip) && IPAddress.IsLoopback(ip));
        }

        public void Connect(string address, ClientRole role, string clientName)
        {
            if (!CheckAvailability(address, role))
            {
                throw new InvalidOperationException("No autosampler answers at " + address + ".");
            }
            Address = address;
            IsConnected = true;
        }

        public void Disconnect()
        {
            IsConnected = false;
        }
    }

    public class SimulatedConfigurationService : IPalPlusConfigurationService, IUserControlsService
    {
        private readonly List<SimulatedModule> m_modules = new List<SimulatedModule>();
        private readonly SimulatedModule m_syringe;
        private readonly SimulatedModule m_trayHolder;

        public SimulatedConfigurationService()
        {
            m_syringe = Add(new SimulatedModule("LS1", typeof(IToolLiquid)));
            m_syringe.Parameters.SetValue("Volume", 10.0, "µL");
            m_syringe.Parameters.SetValue("Length", 57.0, "mm");
            Add(new SimulatedModule("GC Inj1", typeof(Injector)));
            SimulatedModule wash = Add(new SimulatedModule("Wash1", typeof(StandardWashStation)));
            Add(new SimulatedModule("Waste", typeof(WasteDescription), wash));
            SimulatedModule agitator = Add(new SimulatedModule("Agitator1", typeof(IAgitator)));
            agitator.Parameters.SetValue("Pos1Config", "20mL");
            m_trayHolder = Add(new SimulatedModule("Tray Holder1", typeof(IStack)));
            SimulatedModule tray = Add(new SimulatedModule("Tray1", typeof(ITray), m_trayHolder));
            tray.Parameters.SetValue("Description", "VT54");
            tray.Parameters.SetValue("Count", 54);
            tray.Parameters.SetValue("TrayType", "VT54");
            tray.Parameters.SetValue("Name", "Tray1");
            tray.Parameters.SetValue("SlotIndex", 1);
            tray.Parameters.SetValue("SlotName", "Slot1");
            tray.Parameters.SetValue("TrayVialTypeName", "20mL");
        }

        private SimulatedModule Add(SimulatedModule module)
        {
            m_modules.Add(module);
            return module;
        }

        /// <summary>The connection, whose address tells the robot type.</summary>
        public SimulatedRemoteService Remote { get; set; }

        /// <summary>The scheduler whose methods the method editor packets belong to.</summary>
        public SimulatedSchedulerService Scheduler { get; set; }

        public IUserControlsService UserControls
        {
            get { return this; }
        }

        public SystemInformation GetSystemInformation()
        {
            return new SystemInformation
            {
                AutosamplerSoftwareVersion = new Version(1, 0),
                AutosamplerProductVersion = new Version(1, 0),
                DriverVersion = typeof(SimulatedConfigurationService).Assembly.GetName().Version,
                RobotType = Remote == null || Remote.Address == "localhost" || Remote.Address == IPAddress.Loopback.ToString()
                    ? PALRobotType.Triplus : PALRobotType.PalPlus,
                AutosamplerTypeInformation = "Simulated autosampler",
            };
        }

        public IEnumerable<IModule> QueryModules(string kindName)
        {
            return m_modules.Where(m => m.IsKindNamed(kindName)).Cast<IModule>().ToList();
        }

        public IEnumerable<IModule> QueryModules(PalPlusModuleType moduleType)
        {
            return QueryModules(typeof(IAgitator).Name);
        }

        public IEnumerable<IModule> QueryModules(IParameterDefinition parameter)
        {
            return QueryModules(parameter.Name);
        }

        public IModule GetMountedToolForHead(PalPlusResourceType resourceType)
        {
            return m_syringe;
        }

        public IEnumerable<ISamplePosition> GetVialRange()
        {
            List<ISamplePosition> range = new List<ISamplePosition>();
            foreach (SimulatedModule tray in m_modules.Where(m => m.IsType<ITray>()))
            {
                int count = (int)tray.Parameters.GetValue("Count");
                for (int i = 1; i <= count; i++)
                {
                    range.Add(new SimulatedSamplePosition(tray, i));
                }
            }
            return range;
        }

        public string ValidateVial(string vial, out ISamplePosition position)
        {
            position = GetVial(vial);
            return position == null ? "Vial '" + vial + "' does not exist." : string.Empty;
        }

        public ISamplePosition GetNextVial(ISamplePosition position)
        {
            List<ISamplePosition> range = GetVialRange().ToList();
            int index = range.FindIndex(p => p.Location == position.Location);
            return index >= 0 && index + 1 < range.Count ? range[index + 1] : null;
        }

        /// <summary>
        /// A tray packet sets the vial count of each named tray; a syringe exchange packet sets the
        /// mounted syringe's type.
        /// </summary>
        public void SaveUserControlData(UserControlDataPacket packet)
        {
            if (Scheduler != null && Scheduler.GetMethodDefinition(packet.Name) != null)
            {
                Scheduler.SetMethodParameterTexts(packet.Name, packet.Entries);
                return;
            }
            foreach (KeyValuePair<string, string> entry in packet.Entries)
            {
                if (packet.Name == "SyringeExchange" && entry.Key == "SyringeType")
                {
                    m_syringe.Parameters.SetValue("SyringeType", new ModuleReference(entry.Value));
                    continue;
                }
                SimulatedModule tray = m_modules.FirstOrDefault(m => m.IsType<ITray>() && m.Name == entry.Key);
                int count;
                if (packet.Name == "TrayConfiguration" && tray != null && int.TryParse(entry.Value, out count))
                {
                    tray.Parameters.SetValue("Count", count);
                }
            }
        }

        public UserControlDataPacket GetTrayConfigurationPacket()
        {
            UserControlDataPacket packet = new UserControlDataPacket("TrayConfiguration");
            foreach (SimulatedModule tray in m_modules.Where(m => m.IsType<ITray>()))
            {
                packet.Entries[tray.Name] = tray.Parameters.GetValue("Count").ToString();
            }
            return packet;
        }

        public UserControlDataPacket GetSyringeExchangeConfigurationPacket(Uri toolAddress)
        {
            SimulatedModule tool = m_modules.FirstOrDefault(m => m.Address == toolAddress);
            if (tool == null)
            {
                return null;
            }
            UserControlDataPacket packet = new UserControlDataPacket("SyringeExchange");
            ModuleReference type = tool["SyringeType"] as ModuleReference;
            packet.Entries["SyringeType"] = type != null ? type.Name : tool.Name;
            return packet;
        }

        public ISamplePosition GetVial(string vial)
        {
            List<ISamplePosition> range = GetVialRange().ToList();
            int number;
            if (int.TryParse(vial, out number))
            {
                return number >= 1 && number <= range.Count ? range[number - 1] : null;
            }
            return range.FirstOrDefault(p => string.Equals(p.Location, vial, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerable<string> GetTrayContainerNames()
        {
            return m_modules.Where(m => m.IsType<IStack>()).Select(m => m.Name).ToList();
        }

        public IEnumerable<IModule> GetTraysForContainerName(string trayContainerName)
        {
            SimulatedModule holder = m_modules.FirstOrDefault(m => m.IsType<IStack>() && m.Name == trayContainerName);
            return holder == null ? new List<IModule>() : holder.Children.Where(c => c.IsType<ITray>()).Cast<IModule>().ToList();
        }

        public ExchangeDataPackage GetMethodEditorConfigurationPacket(string cycleName)
        {
            if (string.IsNullOrEmpty(cycleName))
            {
                return null;
            }
            ExchangeDataPackage package = new ExchangeDataPackage(cycleName);
            package.Entries["Syringe"] = m_syringe.Address.AbsoluteUri;
            ParameterCollection parameters = Scheduler == null ? null : Scheduler.GetMethodParameters(cycleName);
            if (parameters != null)
            {
                foreach (string name in parameters.ParameterNames)
                {
                    package.Entries[name] = Convert.ToString(parameters.GetValue(name), System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            return package;
        }

        public MethodEditorConfiguration GetMethodEditorConfiguration(string cycleName)
        {
            ExchangeDataPackage package = GetMethodEditorConfigurationPacket(cycleName);
            if (package == null)
            {
                return null;
            }
            UserControlDataPacket packet = new UserControlDataPacket(package.Name);
            foreach (KeyValuePair<string, string> entry in package.Entries)
            {
                packet.Entries[entry.Key] = entry.Value;
            }
            return ControlConfiguration.Create<MethodEditorConfiguration>(packet);
        }
    }

    public class SimulatedMethodDefinition : IMethodDefinition
    {
        private readonly MethodMetadata m_metadata = new MethodMetadata();

        public SimulatedMethodDefinition(string name)
        {
            CycleName = name;
            ScriptVersion = "1.0";
            Description = string.Empty;
        }

        public ParameterCollection Parameters { get; set; }

        public string CycleName { get; private set; }
        public string ScriptVersion { get; private set; }
        public string Description { get; private set; }

        public MethodMetadata Metadata
        {
            get { return m_metadata; }
        }

        public IEnumerable<IParameterDefinition> MethodParameters
        {
            get { return new List<IParameterDefinition>(); }
        }

        public IEnumerable<IParameterDefinition> SampleParameters
        {
            get { return new List<IParameterDefinition>(); }
        }

        public IParameterDefinition GetSampleParameter(string name)
        {
            return SampleParameters.FirstOrDefault(p => p.Name == name);
        }
    }

    public class SimulatedJobInfo : IJobInfo
    {
        public string JobId { get; set; }
        public string MethodName { get; set; }
        public string DisplayName { get; set; }
        public PalPlusSampleState JobState { get; set; }
        public PalPlusSampleResult JobResult { get; set; }
        public bool HasCompleted { get; set; }
        public bool HasError { get; set; }
        public string ErrorMessage { get; set; }
        public string Log { get; set; }

        public object RetrieveResult()
        {
            return null;
        }

        public string GetExecutionLog()
        {
            return Log ?? string.Empty;
        }
    }

    public class SimulatedSchedulerService : IPalPlusSchedulerService
    {
        private readonly object m_lock = new object();
        private readonly SimulatedRemoteService m_remote;
        private readonly Dictionary<string, SimulatedMethodDefinition> m_methods = new Dictionary<string, SimulatedMethodDefinition>();
        private readonly List<SimulatedJobInfo> m_queue = new List<SimulatedJobInfo>();
        private int m_nextJobId = 1;
        private bool m_running;
        private bool m_locked;

        public SimulatedSchedulerService(SimulatedRemoteService remote)
        {
            m_remote = remote;
        }

        public event EventHandler<NotificationEventArgs> NotificationReceived;
        public event EventHandler<JobEventArgs> JobUpdated;

        public PalPlusDriverState DriverStatus
        {
            get
            {
                if (!m_remote.IsConnected)
                {
                    return PalPlusDriverState.Disconnected;
                }
                return m_running ? PalPlusDriverState.Running : PalPlusDriverState.Idle;
            }
        }

        /// <summary>Simulated jobs raise no script errors, so the configured error reactions have no effect.</summary>
        public void SetConfiguration(SchedulerConfiguration configuration)
        {
        }

        public string GetStatusMessage()
        {
            return DriverStatus.ToString();
        }

        public void LoadMethodOrScript(TextReader script, string name)
        {
            lock (m_lock)
            {
                m_methods[name] = new SimulatedMethodDefinition(name);
            }
        }

        public void RemoveMethod(string name)
        {
            lock (m_lock)
            {
                m_methods.Remove(name);
            }
        }

        public string[] GetMethodNames()
        {
            lock (m_lock)
            {
                return m_methods.Keys.ToArray();
            }
        }

        public IMethodDefinition GetMethodDefinition(string name)
        {
            lock (m_lock)
            {
                SimulatedMethodDefinition definition;
                return m_methods.TryGetValue(name, out definition) ? definition : null;
            }
        }

        public IMethodDefinition GetMethodDefinition(string name, string fileName)
        {
            using (TextReader reader = File.OpenText(fileName))
            {
                LoadMethodOrScript(reader, name);
            }
            return GetMethodDefinition(name);
        }

        public IEnumerable<ValidationMessage> ValidateMethodParameters(string name, ParameterCollection parameters)
        {
            List<ValidationMessage> messages = new List<ValidationMessage>();
            if (GetMethodDefinition(name) == null)
            {
                messages.Add(new ValidationMessage("MethodNotFound", "The method '" + name + "' is not loaded."));
            }
            return messages;
        }

        public void SetMethodParameters(string name, ParameterCollection parameters)
        {
            lock (m_lock)
            {
                SimulatedMethodDefinition definition;
                if (!m_methods.TryGetValue(name, out definition))
                {
                    throw new ArgumentException("The method '" + name + "' is not loaded.");
                }
                definition.Parameters = parameters;
            }
        }

        public ParameterCollection GetMethodParameters(string name)
        {
            lock (m_lock)
            {
                SimulatedMethodDefinition definition;
                if (!m_methods.TryGetValue(name, out definition))
                {
                    throw new ArgumentException("The method '" + name + "' is not loaded.");
                }
                return definition.Parameters ?? new ParameterCollection();
            }
        }

        /// <summary>
        /// Sets parameter values edited as text in the method editor: numbers keep the unit they
        /// were stored with, absolute URIs become module addresses, anything else stays text.
        /// </summary>
        public void SetMethodParameterTexts(string name, IDictionary<string, string> texts)
        {
            ParameterCollection parameters = GetMethodParameters(name);
            foreach (KeyValuePair<string, string> entry in texts)
            {
                double number;
                Uri address;
                string unit = parameters.GetUnit(entry.Key);
                if (double.TryParse(entry.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number))
                {
                    if (unit != null)
                        parameters.SetValue(entry.Key, number, unit);
                    else
                        parameters.SetValue(entry.Key, number);
                }
                else if (Uri.TryCreate(entry.Value, UriKind.Absolute, out address))
                {
                    parameters.SetValue(entry.Key, address);
                }
                else
                {
                    parameters.SetValue(entry.Key, entry.Value);
                }
            }
            SetMethodParameters(name, parameters);
        }

        public void QueueForRun(string methodName, string displayName, ParameterCollection sampleParameters)
        {
            lock (m_lock)
            {
                if (!m_methods.ContainsKey(methodName))
                {
                    throw new ArgumentException("The method '" + methodName + "' is not loaded.");
                }
                m_queue.Add(new SimulatedJobInfo
                {
                    JobId = "Job" + (m_nextJobId++),
                    MethodName = methodName,
                    DisplayName = displayName,
                    JobState = PalPlusSampleState.Queued,
                });
            }
        }

        public IEnumerable<string> StartRun()
        {
            List<SimulatedJobInfo> jobs;
            lock (m_lock)
            {
                jobs = m_queue.ToList();
                m_queue.Clear();
                m_running = jobs.Count > 0;
            }
            if (jobs.Count > 0)
            {
                ThreadPool.QueueUserWorkItem(state => Run(jobs));
            }
            return jobs.Select(j => j.JobId).ToList();
        }

        private void Run(List<SimulatedJobInfo> jobs)
        {
            foreach (SimulatedJobInfo job in jobs)
            {
                if (!m_running)
                {
                    job.JobState = PalPlusSampleState.Aborted;
                    job.HasCompleted = true;
                    job.HasError = true;
                    job.JobResult = PalPlusSampleResult.Failed;
                    job.ErrorMessage = "Aborted";
                    RaiseJobUpdated(job);
                    continue;
                }
                job.JobState = PalPlusSampleState.Running;
                RaiseJobUpdated(job);
                // The arm takes a moment to draw the sample and reach the injector.
                Thread.Sleep(500);
                EventHandler<NotificationEventArgs> notification = NotificationReceived;
                if (notification != null)
                {
                    notification(this, new NotificationEventArgs(PalPlusNotificationEvent.SignalInjected, DateTime.Now));
                }
                job.JobState = PalPlusSampleState.Completed;
                job.JobResult = PalPlusSampleResult.Succeeded;
                job.HasCompleted = true;
                job.Log = job.DisplayName + ": " + job.MethodName + " completed";
                RaiseJobUpdated(job);
            }
            m_running = false;
        }

        private void RaiseJobUpdated(SimulatedJobInfo job)
        {
            EventHandler<JobEventArgs> handler = JobUpdated;
            if (handler != null)
            {
                handler(this, new JobEventArgs(job));
            }
        }

        public void AbortRun()
        {
            lock (m_lock)
            {
                m_queue.Clear();
                m_running = false;
            }
        }

        public bool IsLocked
        {
            get { return m_locked; }
        }

        public bool Lock(PalPlusLockType lockType)
        {
            lock (m_lock)
            {
                if (m_locked)
                {
                    return false;
                }
                m_locked = true;
                return true;
            }
        }

        public bool Unlock()
        {
            lock (m_lock)
            {
                bool wasLocked = m_locked;
                m_locked = false;
                return wasLocked;
            }
        }

        public bool SetAccessMode(PalPlusAccessMode accessMode)
        {
            return true;
        }
    }
}
