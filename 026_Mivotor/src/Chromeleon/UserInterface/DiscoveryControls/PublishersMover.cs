using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Chromeleon.UserInterface.DiscoveryControls.Properties;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.UserInterface.DiscoveryControls
{
    /// <summary>
    /// Moves this computer to another discovery location (domain): the services this computer
    /// publishes leave the previous location and are published in the new one. A move that fails
    /// goes back to the previous location. Each step is told through <see cref="StatusChanged"/>.
    /// </summary>
    public class PublishersMover
    {
        private readonly DataEventManager<string> m_StatusChanged = new DataEventManager<string>();
        private IDiscoveryAccess m_DiscoveryAccess;
        private System.Threading.SynchronizationContext m_Context;

        /// <summary>The discovery access whose location is changed; the ambient one when none was set.</summary>
        public IDiscoveryAccess DiscoveryAccess
        {
            get
            {
                if (m_DiscoveryAccess == null)
                {
                    m_DiscoveryAccess = Mivotor.Chromeleon.Discovery.Client.DiscoveryAccess.Ambient;
                    m_DiscoveryAccess.Initialize(true);
                }
                return m_DiscoveryAccess;
            }
            set { m_DiscoveryAccess = value; }
        }

        /// <summary>How far the move has come.</summary>
        public DiscoveryConnectionManager.Progress Progress { get; private set; }

        /// <summary>Asked while an instrument of this computer runs a sequence: Retry looks again, anything else cancels the move.</summary>
        public Func<DialogResult> QueueRunningHandler { get; set; }

        /// <summary>Asked while other programs of the installation run: Retry looks again, anything else cancels the move.</summary>
        public Func<IEnumerable<Process>, DialogResult> ApplicationsRunningHandler { get; set; }

        /// <summary>Tells each step of the move.</summary>
        public event EventHandler<DataEventArgs<string>> StatusChanged
        {
            add { m_StatusChanged.Add(value); }
            remove { m_StatusChanged.Remove(value); }
        }

        /// <summary>Moves the local services to <paramref name="target"/>; <paramref name="completed"/> gets the final <see cref="DiscoveryConnectionManager.Progress"/> as its result.</summary>
        public void StartAsync(DiscoveryLocation target, RunWorkerCompletedEventHandler completed)
        {
            Start(target, true, completed);
        }

        /// <summary>Takes the settings of <paramref name="target"/> (organizational unit, updates) for the current location, whose path stays.</summary>
        public void StartWithoutPathChangeAsync(DiscoveryLocation target, RunWorkerCompletedEventHandler completed)
        {
            Start(target, false, completed);
        }

        private void Start(DiscoveryLocation target, bool changePath, RunWorkerCompletedEventHandler completed)
        {
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            Progress = DiscoveryConnectionManager.Progress.Started;
            // The steps are told on the caller's thread (its views show them).
            m_Context = System.Threading.SynchronizationContext.Current;
            // The questions are asked here, on the caller's (user interface) thread.
            bool mayStart = !changePath || (WaitWhileQueueRuns() && WaitWhileApplicationsRun());

            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) => e.Result = mayStart ? Move(target, changePath) : Cancel();
            worker.RunWorkerCompleted += (sender, e) =>
            {
                if (completed != null)
                {
                    completed(this, e);
                }
            };
            worker.RunWorkerAsync();
        }

        private DiscoveryConnectionManager.Progress Cancel()
        {
            Report(DiscoveryConnectionManager.Progress.Failed.GetEnumDescription());
            return Progress = DiscoveryConnectionManager.Progress.Failed;
        }

        private bool WaitWhileQueueRuns()
        {
            while (LocalInstrumentsRunningSequences().Any())
            {
                Report(Resources.QueueRunning);
                if (QueueRunningHandler == null || QueueRunningHandler() != DialogResult.Retry)
                {
                    return false;
                }
            }
            return true;
        }

        private bool WaitWhileApplicationsRun()
        {
            List<Process> processes;
            while ((processes = OtherApplications()).Any())
            {
                Report(Resources.ApplicationsRunning);
                if (ApplicationsRunningHandler == null || ApplicationsRunningHandler(processes) != DialogResult.Retry)
                {
                    return false;
                }
            }
            return true;
        }

        private IEnumerable<ServiceInfo> LocalInstrumentsRunningSequences()
        {
            return DiscoveryAccess.GetServices(ServiceType.Instrument)
                .Where(service => service.Host.IsHostLocal() && service.RunningSequenceCollection().Any());
        }

        /// <summary>The other running programs of this installation (those started from its folder).</summary>
        private static List<Process> OtherApplications()
        {
            var result = new List<Process>();
            int current = Process.GetCurrentProcess().Id;
            string folder = Path.GetFullPath(Application.StartupPath);
            foreach (Process process in Process.GetProcesses())
            {
                try
                {
                    if (process.Id != current && process.MainModule != null
                        && string.Equals(Path.GetDirectoryName(process.MainModule.FileName), folder, StringComparison.OrdinalIgnoreCase))
                    {
                        result.Add(process);
                    }
                }
                catch (Exception)
                {
                    // A process whose modules cannot be read (another user's) is none of ours.
                }
            }
            return result;
        }

        private DiscoveryConnectionManager.Progress Move(DiscoveryLocation target, bool changePath)
        {
            DiscoveryLocation previous = DiscoveryAccess.Source;
            Report(string.Format(CultureInfo.CurrentCulture, Resources.SwitchingDomain, previous == null ? string.Empty : previous.Path, target.Path));

            if (!changePath)
            {
                Report(Resources.UpdatingDomainSettings);
                DiscoveryAccess.Source = target;
                return Complete();
            }

            if (previous != null && previous.Equals(target))
            {
                Report(Resources.SameDomain);
                return Complete();
            }

            List<ServiceConnectionInfo> localServices = LocalServices();
            try
            {
                Report(Resources.RemovingLocalServicesFromPrevious);
                localServices.ForEach(info => Publish(info, false, Resources.ErrorRemovingLocalServicesFromPrevious));

                Report(Resources.UpdatingDomainSettings);
                DiscoveryAccess.Source = target;

                Report(Resources.AddingLocalServices);
                localServices.ForEach(info => Publish(info, true, Resources.ErrorAddingLocalServices));
                return Complete();
            }
            catch (Exception exception)
            {
                LogHelper.Log.Error(exception.Message, exception);
                Report(exception.Message);
                Report(Resources.RevertingDomain);
                DiscoveryAccess.Source = previous;
                Report(Resources.RollingBackChanges);
                localServices.ForEach(info => DiscoveryAccess.PublishAsync(info, DiscoveryAccess.SilentAsyncCallback));
                Report(Resources.RollbackCompleted);
                Report(DiscoveryConnectionManager.Progress.Failed.GetEnumDescription());
                return Progress = DiscoveryConnectionManager.Progress.Failed;
            }
        }

        private DiscoveryConnectionManager.Progress Complete()
        {
            Report(DiscoveryConnectionManager.Progress.Completed.GetEnumDescription());
            return Progress = DiscoveryConnectionManager.Progress.Completed;
        }

        /// <summary>The services of this computer in the current location, by kind.</summary>
        private List<ServiceConnectionInfo> LocalServices()
        {
            return ServiceInfo.ServiceTypes
                .Select(type => new ServiceConnectionInfo(type, DiscoveryAccess.GetServices(type).Where(service => service.Host.IsHostLocal()).ToList()))
                .Where(info => info.Services.Any())
                .ToList();
        }

        /// <summary>Publishes (or withdraws) the services and waits for it; a failure throws with <paramref name="errorMessage"/>.</summary>
        private void Publish(ServiceConnectionInfo info, bool publish, string errorMessage)
        {
            Exception error = null;
            using (var publisher = new BlockingPublisher(DiscoveryAccess))
            {
                if (publish)
                {
                    publisher.Publish(info, null, exception => error = exception);
                }
                else
                {
                    publisher.Unpublish(info, null, exception => error = exception);
                }
            }

            if (error != null)
            {
                throw new DiscoveryException(errorMessage, error);
            }
        }

        private void Report(string status)
        {
            if (m_Context == null)
            {
                m_StatusChanged.RaiseEvent(status, this);
            }
            else
            {
                m_Context.Post(state => m_StatusChanged.RaiseEvent(status, this), null);
            }
        }
    }
}
