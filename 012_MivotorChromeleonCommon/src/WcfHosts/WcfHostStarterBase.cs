/*
 * Runs the lifecycle of one WCF ServiceHost for a service type T. Startup asks the derived class
 * for a transport security context, takes the host and endpoint from it, and applies throttling
 * when the derived class supplies a setting. It then wires the OnOpening and OnClosing handlers
 * and opens the host; ShutDown detaches those handlers, aborts or closes the host and disposes it.
 * Throttle limits start from a session count in the application settings, derive calls and
 * instances from it, and may be overridden per value when the setting allows. A host is kept only
 * once it has opened successfully.
 */
namespace Mivotor.Chromeleon.Common.WcfHosts
{
    using System.ServiceModel;
    using System.Configuration;

    using log4net;

    using Mivotor.Common.Utilities;
    using System;
    using System.ServiceModel.Description;

    internal abstract class WcfHostStarterBase<T> : IWcfHostStarter where T : class
    {
        /// <summary>
        /// A static field in a generic class exists once per closed type, so each T has its own
        /// logger, named after that closed type.
        /// </summary>
        protected static readonly ILog Log = LogManager.GetLogger(typeof(WcfHostStarterBase<T>));

        /// <summary>
        /// Set only after a host opened successfully and cleared by ShutDown; a failed or skipped
        /// Startup leaves it as it was.
        /// </summary>
        private ServiceHost m_Host;
        private EventHandler m_OnClosing;
        private EventHandler m_OnOpening;
        /// <summary>
        /// Created on first use by the TransportSecurityStrategyFactory property and kept for this
        /// instance.
        /// </summary>
        private ITransportSecurityStrategyFactory m_Factory;

        protected WcfHostStarterBase()
        {
        }

        protected abstract string ReadableWcfHostName { get; }

        protected abstract ITransportSecurityContext<T> GetTransportSecurityContext(string address);

        protected abstract IWcfThrottleSetting GetWcfThrottleSetting();

        private ServiceHost Host
        {
            get { return m_Host; }
        }

        /// <summary>
        /// Only the setter is public; Startup attaches the value to the new host, so it must be set
        /// before Startup to take effect, and ShutDown removes whatever value is held at that time.
        /// </summary>
        public EventHandler OnOpening
        {
            private get { return m_OnOpening; }
            set
            {
                m_OnOpening = value;
            }
        }

        public EventHandler OnClosing
        {
            private get { return m_OnClosing; }
            set
            {
                m_OnClosing = value;
            }
        }

        /// <summary>
        /// True from a successful Startup until the next ShutDown.
        /// </summary>
        public bool IsInitialized
        {
            get { return ! (null == Host); }
        }

        public void Startup(string address)
        {
            string wcfHostName = ReadableWcfHostName;
            ServiceHost serviceHost = null;
            bool isException = false;
            try
            {
                ServiceEndpoint serviceEndpoint;
                // The endpoint is used only for the log message after opening;
                // LogEndpointAddressList skips logging when it is null.
                serviceHost = CreateServiceHost(address, out serviceEndpoint);

                if (OnOpening != null)
                {
                    serviceHost.Opening += OnOpening;
                }

                if (OnClosing != null)
                {
                    serviceHost.Closing += OnClosing;
                }

                // The handlers are attached before Open so that OnOpening sees the Opening event
                // raised by this call.
                serviceHost.Open();

                Log.InfoFormat("{0} Host Started!", wcfHostName);
                LogEndpointAddressList(serviceEndpoint);
            }
            catch (ArgumentNullException)
            {
                // ArgumentNullException must be caught before ArgumentException, from which it
                // derives; both, like UriFormatException, are rethrown unchanged rather than
                // wrapped.
                isException = true;
                throw;
            }
            catch (ArgumentException)
            {
                isException = true;
                throw;
            }
            catch (UriFormatException)
            {
                isException = true;
                throw;
            }
            catch (NotSupportedException notSupportedException)
            {
                isException = true;
                // We have to catch this one through in order to start all hosts
                if (Log.IsDebugEnabled) Log.Debug(string.Format("Skipped startup of {0} Host", wcfHostName), notSupportedException);
                // Returns without storing the host, so IsInitialized stays as it was before this
                // call.
                return;
            }
            catch (Exception exException)
            {
                isException = true;
                Log.Error(string.Format("Failed to start {0} Host", wcfHostName), exException);

                // Any other failure, including one from Open, is logged with the host name and
                // rethrown as WcfHostStarterException carrying the original exception.
                throw new WcfHostStarterException(wcfHostName, exException);
            }
            finally
            {
                // serviceHost is null when CreateServiceHost itself threw, so there is nothing to
                // detach.
                if (isException && serviceHost != null)
                {
                    // unregister event handler from the service host in case of exception
                    if (OnOpening != null)
                    {
                        serviceHost.Opening -= OnOpening;
                    }

                    if (OnClosing != null)
                    {
                        serviceHost.Closing -= OnClosing;
                    }
                }
            }

            // assign new host once it is up and running
            m_Host = serviceHost;
        }

        public void ShutDown()
        {
            // Returns at once when no host is held, so a second ShutDown does nothing.
            if (Host == null) return;

            if (OnOpening != null)
            {
                Host.Opening -= OnOpening;
            }

            if (OnClosing != null)
            {
                Host.Closing -= OnClosing;
            }

            // A faulted host is aborted because Close on a faulted communication object throws; an
            // already closed host skips both and goes straight to Dispose.
            if (Host.State == CommunicationState.Faulted)
            {
                Host.Abort();
            }
            else if (Host.State != CommunicationState.Closed)
            {
                Host.Close();
            }

            ((IDisposable)Host).Dispose();

            // Cleared last, so IsInitialized turns false only after the host is disposed.
            m_Host = null;
        }

        private static void LogEndpointAddressList(ServiceEndpoint serviceEndpoint)
        {
            if (serviceEndpoint == null) return;

            string message = string.Format("Listening on {0}", serviceEndpoint.Address);
            Log.Info(message);
        }

        /// <summary>
        /// Virtual so a derived class can build the host another way; the default order is security
        /// context, then host and endpoint, then throttling on the host before it is opened.
        /// </summary>
        protected virtual ServiceHost CreateServiceHost(string address, out ServiceEndpoint serviceEndpoint)
        {
            ITransportSecurityContext<T> securityContext = GetTransportSecurityContext(address);
            ServiceHost host = securityContext.GetServiceHost(out serviceEndpoint);

            IWcfThrottleSetting wcfThrottleSetting = GetWcfThrottleSetting();

            // If the setting is not null then we want to change the throttle setting
            if (wcfThrottleSetting != null)
            {
                SetWcfHostThrottling(wcfThrottleSetting, host);
            }

            return host;
        }

        private static void SetWcfHostThrottling(IWcfThrottleSetting wcfThrottleSetting, ServiceHostBase wcfServiceHost)
        {
            // Worked example: 1000 configured sessions give 1000 / 100 * 3 = 30 calls and 30 +
            // 1000 = 1030 instances, before any separate overrides.
            int maxConcurrentSessions = GetMaxConcurrentSessionsValueViaConfigurationOrUseDefault(wcfThrottleSetting.ParamNameWcfThrottleMaxConcurrentSessions,
                                                                                                  wcfThrottleSetting.MaxConcurrentSessionsConfigValue);

            // calculate concurrency values
            int maxConcurrentCalls = CalculateMaxConcurrentCalls(maxConcurrentSessions);
            int maxConcurrentInstances = maxConcurrentCalls + maxConcurrentSessions;

            // special handling for services with separate throttling settings for the different load categories
            OverrideSeparateThrottlingSettings(wcfThrottleSetting, maxConcurrentSessions, ref maxConcurrentCalls, ref maxConcurrentInstances);

            // Format item {3} is the host name, listed last among the arguments but printed first.
            Log.InfoFormat("{3} settings MaxConcurrentSessions: {0}; MaxConcurrentCalls: {1}; MaxConcurrentInstances: {2}",
                           maxConcurrentSessions,
                           maxConcurrentCalls,
                           maxConcurrentInstances,
                           wcfThrottleSetting.WcfHostName);

            // set throttling for the service host
            ServiceHostHelper.SetThrottling(wcfServiceHost, maxConcurrentCalls, maxConcurrentInstances, maxConcurrentSessions);
        }

        private static void OverrideSeparateThrottlingSettings(IWcfThrottleSetting wcfThrottleSetting, int maxConcurrentSessions, ref int maxConcurrentCalls,
                                                               ref int maxConcurrentInstances)
        {
            // Without separate-settings support the session-derived values stand, and the calls
            // and instances keys are never read.
            if (!wcfThrottleSetting.SupportsSeparateThrottlingSettings) return;

            int configValue;
            // A configured call limit replaces the derived one and instances are recomputed from
            // it: 1000 sessions and 50 calls give 1050 instances.
            if (TryGetSpecificThrottlingValueViaConfiguration(wcfThrottleSetting.ParamNameWcfThrottleMaxConcurrentCalls, out configValue))
            {
                maxConcurrentCalls = configValue;
                maxConcurrentInstances = maxConcurrentCalls + maxConcurrentSessions;
            }

            // Checked after the calls override, so an explicit instance limit wins over any sum
            // computed above.
            if (TryGetSpecificThrottlingValueViaConfiguration(wcfThrottleSetting.ParamNameWcfThrottleMaxConcurrentInstances, out configValue))
            {
                maxConcurrentInstances = configValue;
            }
        }

        /// <summary>
        /// Will just look in the app.config if there is an override for the max number of sessions
        /// </summary>
        /// <param name="parameterName">Name of the WCF throttling parameter</param>
        /// <param name="parameterDefaultValue">The WCF throttling parameter default value</param>
        /// <returns>Will return the value set in the configuration file or <paramref name="parameterDefaultValue"/> in case value is not set or not valid</returns>
        private static int GetMaxConcurrentSessionsValueViaConfigurationOrUseDefault(string parameterName, int parameterDefaultValue)
        {
            // Starts at the default so that a throw while reading configuration still returns it.
            int maxConcurrentSessions = parameterDefaultValue;
            try
            {
                string configValue = ConfigurationManager.AppSettings[parameterName];
                if (!string.IsNullOrEmpty(configValue))
                {
                    // On a failed parse TryParse sets the variable to 0, which is why the else
                    // branch restores the default.
                    if (int.TryParse(configValue, out maxConcurrentSessions))
                    {
                        // A configured value equal to the default is logged at debug level and any
                        // other at info level; no range check is applied here.
                        if (maxConcurrentSessions == parameterDefaultValue)
                        {
                            Log.DebugFormat("Setting found for app config parameter: '{0}' Default is: {1} Setting is: {2}", parameterName, parameterDefaultValue, maxConcurrentSessions);
                        }
                        else
                        {
                            Log.InfoFormat("User defined value for app config parameter: '{0}' Default is: {1} User defined values is: {2}", parameterName,
                                                       parameterDefaultValue, maxConcurrentSessions);
                        }
                    }
                    else
                    {
                        Log.WarnFormat("Invalid value for app config parameter: '{0}' Using default: {1}", parameterName, parameterDefaultValue);
                        maxConcurrentSessions = parameterDefaultValue;
                    }
                }
                else
                {
                    Log.DebugFormat("No setting found for app config parameter: '{0}' Using default: {1}", parameterName, parameterDefaultValue);
                    maxConcurrentSessions = parameterDefaultValue;
                }
            }
            catch (Exception ex)
            {
                // The message reports the value held at this point, which is the default unless
                // parsing had already succeeded.
                Log.Error(String.Format("Error to read in app config parameter: '{0}' Using default: {1} ", parameterName, maxConcurrentSessions), ex);
            }

            return maxConcurrentSessions;
        }

        private static bool TryGetSpecificThrottlingValueViaConfiguration(string parameterName, out int configValue)
        {
            // Callers use configValue only when the method returns true; on false it holds
            // Int32.MinValue or, after a failed parse, 0.
            configValue = Int32.MinValue;
            try
            {
                string sConfigValue = ConfigurationManager.AppSettings[parameterName];
                if (!string.IsNullOrEmpty(sConfigValue))
                {
                    if (int.TryParse(sConfigValue, out configValue))
                    {
                        Log.InfoFormat("User defined value for app config parameter: '{0}' User defined values is: {1}", parameterName, configValue);
                        return true;
                    }
                    Log.WarnFormat("Invalid value for app config parameter: '{0}' - Setting ignored.", parameterName);
                }
                else
                {
                    Log.DebugFormat("No setting found for app config parameter: '{0}'", parameterName);
                }
            }
            catch (Exception ex)
            {
                Log.Error(String.Format("Error to read in app config parameter: '{0}' ", parameterName), ex);
            }

            return false;
        }

        private static int CalculateMaxConcurrentCalls(int maxConcurrentSessions)
        {
            // Integer division runs first, so sessions are rounded down to whole hundreds: 250
            // gives 2 * 3 = 6, and anything below 100 gives 0.
            int maxConcurrentCalls = maxConcurrentSessions / 100 * 3; // 3% of the number of sessions
            // Zero or negative results, e.g. from 50 sessions, become 1.
            maxConcurrentCalls = maxConcurrentCalls <= 0 ? 1 : maxConcurrentCalls; // at least 1
            return maxConcurrentCalls;
        }

        #region transport security context

        /// <summary>
        /// For derived classes that build their security context; it goes through the lazily
        /// created factory below.
        /// </summary>
        protected ServerTransportSecurityStrategy GetServerTransportSecurityStrategy(
            IServerTransportSecurityStrategyParameters strategyParametersParameter)
        {
            var strategyModel = TransportSecurityStrategyFactory.CreateServerStrategy(strategyParametersParameter);
            return strategyModel;
        }

        private ITransportSecurityStrategyFactory TransportSecurityStrategyFactory
        {
            get
            {
                // Created once per starter instance and reused for every later strategy it
                // creates.
                if (m_Factory == null)
                {
                    m_Factory = WcfHosts.TransportSecurityStrategyFactory.CreateTransportSecurityStrategyFactory();
                }

                return m_Factory;
            }
        }

        #endregion transport security context
    }
}
