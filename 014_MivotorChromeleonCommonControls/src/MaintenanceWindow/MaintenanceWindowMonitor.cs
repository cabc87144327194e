using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Mivotor.Chromeleon.Common.MaintenanceWindow;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;

namespace Mivotor.Chromeleon.CommonControls.MaintenanceWindow
{
    /// <summary>
    /// Watches the maintenance windows the computers publish in discovery (the service data of their
    /// workstation entries) and tells its listeners when one changes: when discovery reports a change of
    /// the workstations, and when a window's state moves on with the time (its notice period or the window
    /// itself begins or ends). Listeners are called on the thread that added the first of them.
    /// </summary>
    public sealed class MaintenanceWindowMonitor
    {
        private static readonly TimeSpan s_CheckInterval = TimeSpan.FromMinutes(1);
        private static readonly Lazy<MaintenanceWindowMonitor> s_Instance = new Lazy<MaintenanceWindowMonitor>(() => new MaintenanceWindowMonitor());

        private readonly object m_Lock = new object();
        private EventHandler m_Changed;
        private SynchronizationContext m_Context;
        private Timer m_Timer;
        private Dictionary<string, MaintenanceState> m_States;

        private MaintenanceWindowMonitor()
        {
        }

        public static MaintenanceWindowMonitor Instance
        {
            get { return s_Instance.Value; }
        }

        /// <summary>Raised when a published maintenance window or its state changed.</summary>
        public event EventHandler MaintenanceWindowChanged
        {
            add
            {
                lock (m_Lock)
                {
                    bool start = m_Changed == null;
                    m_Changed += value;
                    if (start && m_Changed != null)
                        Start();
                }
            }
            remove
            {
                lock (m_Lock)
                {
                    m_Changed -= value;
                    if (m_Changed == null)
                        Stop();
                }
            }
        }

        private void Start()
        {
            m_Context = SynchronizationContext.Current;
            m_States = ReadStates();
            DiscoveryAccess.Instance.SubscribeAsync(ServiceType.Workstation, OnWorkstationsChanged, DiscoveryAccess.Instance.SilentAsyncCallback);
            m_Timer = new Timer(OnCheck, null, s_CheckInterval, s_CheckInterval);
        }

        private void Stop()
        {
            if (m_Timer == null)
                return;
            m_Timer.Dispose();
            m_Timer = null;
            DiscoveryAccess.Instance.UnsubscribeAsync(ServiceType.Workstation, OnWorkstationsChanged, DiscoveryAccess.Instance.SilentAsyncCallback);
        }

        private void OnWorkstationsChanged(object sender, DiscoveryEventArgs e)
        {
            lock (m_Lock)
                m_States = ReadStates();
            Raise();
        }

        private void OnCheck(object state)
        {
            bool changed;
            lock (m_Lock)
            {
                if (m_Timer == null)
                    return;
                Dictionary<string, MaintenanceState> states = ReadStates();
                changed = states.Count != m_States.Count || states.Any(s => !m_States.TryGetValue(s.Key, out MaintenanceState old) || old != s.Value);
                m_States = states;
            }
            if (changed)
                Raise();
        }

        /// <summary>The state of each computer's published maintenance window, by computer name.</summary>
        private static Dictionary<string, MaintenanceState> ReadStates()
        {
            var states = new Dictionary<string, MaintenanceState>(StringComparer.OrdinalIgnoreCase);
            foreach (ServiceInfo service in DiscoveryAccess.Instance.GetServices(ServiceType.Workstation))
            {
                if (service.ServiceData != null)
                    states[service.Name] = MaintenanceWindowService.GetState(service.ServiceData);
            }
            return states;
        }

        private void Raise()
        {
            EventHandler handler;
            SynchronizationContext context;
            lock (m_Lock)
            {
                handler = m_Changed;
                context = m_Context;
            }
            if (handler == null)
                return;
            if (context != null)
                context.Post(state => handler(this, EventArgs.Empty), null);
            else
                handler(this, EventArgs.Empty);
        }
    }
}
