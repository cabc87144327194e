using System;

using log4net;

using StructureMap;

namespace Mivotor.Chromeleon.Common
{
    /// <summary>
    /// Holds one process-wide scope of services. Every access is serialised on s_scopeSync.
    /// </summary>
    public static class ServiceLocator
    {
        /// <summary>
        /// Currently open scope.
        /// </summary>
        private static ServiceLocatorScope m_CurrentScope;

        /// <summary>
        /// Synchronization object that is used to synchronize access on static variables.
        /// </summary>
        internal static readonly object s_scopeSync = new object();

        /// <summary>
        /// Return the currently open scope. If there is none, return a dummy scope that
        /// can only be used to GetService if no service has been registered yet.
        /// </summary>
        /// <remarks>
        /// NEVER call this property without having taken a lock on ServiceLocator.s_scopeSync!
        /// </remarks>
        private static ServiceLocatorScope CurrentScope
        {
            get
            {
                if (m_CurrentScope == null)
                {
                    // A lazily created dummy scope; it is replaced when a real scope is
                    // constructed.
                    m_CurrentScope = new ServiceLocatorScope {IsDummy = true};
                }
                return m_CurrentScope;
            }
        }

        /// <summary>
        /// Remove the given scope from the list of opened scopes, if it is not real anymore.
        /// </summary>
        internal static void DeRegisterScope(ServiceLocatorScope scope)
        {
            // Only the current scope is cleared, so disposing an older scope does not remove a
            // newer one.
            if (m_CurrentScope == scope)
            {
                m_CurrentScope = null;
            }
        }

        /// <summary>
        /// Register the given scope in the list of opened scopes.
        /// In the past, it was possible to nest several scopes, but it was never used:
        /// there is only one scope opened at a time.
        /// this is implemented this way so that we can easily get back the old behavior
        /// if it is ever needed.
        /// If there already is an open scope, it is automatically closed (and all services
        /// that were created are disposed, if they implement IDisposable).
        /// </summary>
        /// <remarks>
        /// NEVER call this method without having taken a lock on ServiceLocator.s_scopeSync!
        /// </remarks>
        internal static void RegisterScope(ServiceLocatorScope scope)
        {
            if (m_CurrentScope != null)
            {
                // Opening a new scope disposes the previous one together with its services. The
                // lock on s_scopeSync is reentrant, so the nested lock inside Dispose does not
                // block.
                m_CurrentScope.Dispose();
            }
            m_CurrentScope = scope;
        }

        /// <summary>
        /// The current status of the service locator.
        /// </summary>
        public static ServiceLocatorStatus ScopeStatus
        {
            get
            {
                lock (s_scopeSync)
                {
                    if (m_CurrentScope == null)
                    {
                        return ServiceLocatorStatus.None;
                    }
                    else
                    {
                        // Dummy means only the automatically created dummy scope exists.
                        return m_CurrentScope.IsDummy ? ServiceLocatorStatus.Dummy : ServiceLocatorStatus.Normal;
                    }
                }
            }
        }

        /// <summary>
        /// Get an instance of a service using the current scope of the service locator.
        /// There can only be one service locator scope at a time,
        /// so this is not really a "local" service locator.
        /// It also means that services must be registered a bit before being used,
        /// and will stay in memory unless manually removed from the service locator.
        /// </summary>
        /// <typeparam name="T">The type of the service to look for.</typeparam>
        /// <returns>An instance of the service	</returns>
        /// <example>
        /// ILog log = ServiceLocator.GetService(typeof(ILog))
        /// </example>
        public static T GetService<T>()
        {
            lock (s_scopeSync)
            {
                return CurrentScope.GetService<T>();
            }
        }

        /// <summary>
        /// register a single service.
        /// </summary>
        /// <typeparam name="T">The type of the service</typeparam>
        /// <param name="service">The instance of the service</param>
        internal static void AddService<T>(T service)
        {
            lock (s_scopeSync)
            {
                CurrentScope.AddService(service);
            }
        }

        internal static void AddService<T>(Type serviceType)
        {
            lock (s_scopeSync)
            {
                CurrentScope.AddService<T>(serviceType);
            }
        }

        /// <summary>
        /// Remove an instance of a service from the service locator, and also dispose it
        /// if it implements IDisposable.
        /// By ejecting a registered service, the next call to GetService(T) will create a new
        /// instance of the service.
        /// </summary>
        internal static void RemoveService<T>()
        {
            lock (s_scopeSync)
            {
                CurrentScope.EjectService<T>();
            }
        }
    }

    /// <summary>
    /// Scope for the service locator, contains a StructureMap service container.
    /// Dispose the scope to dispose all created services, and then free the container.
    /// </summary>
    /// <remarks>
    /// NEVER call any public method on this when not having taken a lock on ServiceLocator.s_scopeSync!
    /// </remarks>
    public class ServiceLocatorScope : IDisposable
    {
        /// <summary>
        /// Log4net log object.
        /// </summary>
        private static readonly ILog s_Log;

        /// <summary>
        /// The service container.
        /// </summary>
        private IContainer m_ServiceContainer;

        /// <summary>
        /// Whether this scope has been disposed.
        /// </summary>
        private bool m_Disposed;

        /// <summary>
        /// set to true while the service locator is in the process of disposing itself.
        /// there are some cases when Dispose is called twice,for instance if an exception occurs during configuration of
        /// the container, the container will be disposed in the finally block of Container.Configure method, and because
        /// of the exception the containing code will also call Dispose.
        /// </summary>
        private bool m_IsDisposing;

        private readonly object m_IsDisposingSyncObject = new object();

        static ServiceLocatorScope()
        {
            s_Log = LogManager.GetLogger(typeof (ServiceLocatorScope));
        }

        /// <summary>
        /// Create a scope and register it in the static list of currently open scopes.
        /// </summary>
        /// <remarks>
        /// NEVER call this constructor when not having taken a lock on ServiceLocator.s_scopeSync!
        /// </remarks>
        public ServiceLocatorScope()
        {
            // The lock taken here makes the constructor safe to call without the caller's lock,
            // despite what the remarks say.
            lock (ServiceLocator.s_scopeSync)
            {
                ServiceLocator.RegisterScope(this);
            }
        }

        /// <summary>
        /// Return the service container. If it does not exist, it is automatically created
        /// and configured for use.
        /// </summary>
        /// <remarks>
        /// NEVER call this property when not having taken a lock on ServiceLocator.s_scopeSync!
        /// </remarks>
        private IContainer ServiceContainer
        {
            get
            {
                if (m_ServiceContainer == null)
                {
                    try
                    {
                        m_ServiceContainer = new Container();
                        // The container is built from the embedded XML the first time it is used.
                        // Services added later are layered on top of that configuration.
                        m_ServiceContainer.Configure(ConfigureFromXml);
                    }
                    catch (Exception ex)
                    {
                        s_Log.Error("error in Container.Configure",ex);
                        throw;
                    }
                }

                return m_ServiceContainer;
            }
        }

        /// <summary>
        /// add a single object to the container, that will serve as a service provider.
        /// </summary>
        public void AddService<T>(T serviceImpl)
        {
            AddService(typeof (T), serviceImpl);
        }

        /// <summary>
        /// Add a service of type T to be instantiated from the given implementation type.
        /// </summary>
        public void AddService<T>(Type serviceType)
        {
            AddService(typeof (T), serviceType);
        }

        private sealed class SingletonInstanceConfig
        {
            public Type serviceType;
            public object impl;

            public void ConfigureSingletonInstance(ConfigurationExpression x)
            {
                x.For(serviceType).Singleton().Use(impl);
            }
        }

        /// <summary>
        /// add an instance to the container, that will serve as a service provider.
        /// </summary>
        public void AddService(Type serviceType, object impl)
        {
            // After disposal has begun, additions are silently ignored instead of throwing.
            lock (m_IsDisposingSyncObject)
            {
                if (m_IsDisposing)
                {
                    return;
                }
            }

            lock (ServiceLocator.s_scopeSync)
            {
                if (m_Disposed)
                {
                    throw new ObjectDisposedException("ServiceContainer");
                }
                // The old instance is fetched before replacement so that it can be disposed once
                // the new registration is in place. This call may create the old service just to
                // dispose it.
                var disposable = ServiceContainer.TryGetInstance(serviceType) as IDisposable;
                var closure = new SingletonInstanceConfig {serviceType = serviceType, impl = impl};
                ServiceContainer.Configure(closure.ConfigureSingletonInstance);
                // Disposed only after Configure succeeds, so a failed registration leaves the old
                // service usable.
                if (disposable != null) disposable.Dispose();
            }
        }


        private sealed class SingletonArgumentConfig<TService, Timpl, Targ> where Timpl : TService
        {
            public Targ constructorArgument;

            public void ConfigureSingletonWithArgument(ConfigurationExpression x)
            {
                x.For<TService>().Singleton().Use<Timpl>().Ctor<Targ>().Is(constructorArgument);
            }
        }

        public void AddService<TService, Timpl, Targ>(Targ constructorArgument) where Timpl : TService
        {
            lock (m_IsDisposingSyncObject)
            {
                if (m_IsDisposing)
                {
                    return;
                }
            }

            lock (ServiceLocator.s_scopeSync)
            {
                var serviceType = typeof (TService);
                if (m_Disposed)
                {
                    throw new ObjectDisposedException("ServiceContainer");
                }
                var disposable = ServiceContainer.TryGetInstance(serviceType) as IDisposable;
                var closure = new SingletonArgumentConfig<TService, Timpl, Targ>
                {constructorArgument = constructorArgument};
                ServiceContainer.Configure(closure.ConfigureSingletonWithArgument);
                if (disposable != null) disposable.Dispose();
            }
        }

        private sealed class SingletonTypeConfig
        {
            public Type serviceType;
            public Type implementationType;

            public void ConfigureSingletonType(ConfigurationExpression x)
            {
                x.For(serviceType).Singleton().Use(implementationType);
            }
        }

        /// <summary>
        /// Add a service to the service locator to be instantiated and (optionally) destroyed when needed.
        /// </summary>
        /// <param name="serviceType">The type of the service</param>
        /// <param name="implementationType">The implementation of the service </param>
        public void AddService(Type serviceType, Type implementationType)
        {
            lock (m_IsDisposingSyncObject)
            {
                if (m_IsDisposing)
                {
                    return;
                }
            }

            lock (ServiceLocator.s_scopeSync)
            {
                if (m_Disposed)
                {
                    throw new ObjectDisposedException("ServiceContainer");
                }
                var disposable = ServiceContainer.TryGetInstance(serviceType) as IDisposable;
                var closure = new SingletonTypeConfig
                {serviceType = serviceType, implementationType = implementationType};
                ServiceContainer.Configure(closure.ConfigureSingletonType);
                if (disposable != null) disposable.Dispose();
            }
        }

        /// <summary>
        /// Get an instance of a service using a service locator.
        /// If this locator was not configured for this service, null is returned.
        /// </summary>
        /// <typeparam name="T">The type of the service</typeparam>
        /// <returns>An instance of this service</returns>
        public T GetService<T>()
        {
            lock (m_IsDisposingSyncObject)
            {
                if (m_IsDisposing)
                {
                    // While the scope is disposing, callers get default(T), usually null, instead
                    // of an exception.
                    return default(T);
                }
            }
            lock (ServiceLocator.s_scopeSync)
            {
                if (m_Disposed)
                {
                    throw new ObjectDisposedException("ServiceContainer");
                }
                // TryGetInstance returns null for unregistered types instead of throwing.
                return ServiceContainer.TryGetInstance<T>();
            }
        }

        /// <summary>
        /// Remove a service from the service locator, and also dispose it
        /// if it implements IDisposable.
        /// By ejecting a registered service, the next call to GetService(T) will create a new
        /// instance of the service.
        /// </summary>
        public void EjectService<T>()
        {
            lock (m_IsDisposingSyncObject)
            {
                if (m_IsDisposing)
                {
                    return;
                }
            }

            lock (ServiceLocator.s_scopeSync)
            {
                if (m_Disposed)
                {
                    throw new ObjectDisposedException("ServiceContainer");
                }
                ServiceContainer.EjectAllInstancesOf<T>();
            }
        }


        /// <summary>
        /// Dispose the scope.
        /// </summary>
        /// <remarks>
        /// NEVER Call this method with having a lock on ServiceLocator.s_scopeSync!
        /// </remarks>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose the scope, and all services that implemented IDisposable if disposing
        /// is true. If disposing is false, _do nothing_!
        /// </summary>
        /// <remarks>
        /// NEVER Call this method with having a lock on ServiceLocator.s_scopeSync!
        /// </remarks>
        private void Dispose(bool disposing)
        {
            lock (m_IsDisposingSyncObject)
            {
                if (m_IsDisposing)
                {
                    return;
                }

                // With disposing false (a finalizer path) the flag is not set, so a later explicit
                // Dispose still runs.
                m_IsDisposing = disposing;
            }

            lock (ServiceLocator.s_scopeSync)
            {
                if (!m_Disposed)
                {
                    if (disposing)
                    {
                        // Free other state (managed objects).
                        if (m_ServiceContainer != null)
                        {
                            // Disposes every service the container created that implements
                            // IDisposable.
                            m_ServiceContainer.Dispose();
                            m_ServiceContainer = null;
                        }

                        // Deregistering sets the current scope to null, and the next access
                        // creates a new dummy scope.
                        ServiceLocator.DeRegisterScope(this);
                    }

                    m_Disposed = true;
                }
            }
        }

        /// <summary>
        /// Loads the configuration from the embedded xml resource
        /// If some element of the configuration file can't be loaded,
        /// To make it easier for use to debug configuration  errors,
        /// this method does not throw an exception.
        /// Instead a log message is written.
        /// However, errors in the file will lead to exceptions later on when GetInstance is called.
        /// </summary>
        /// <param name="expression"></param>
        internal static void ConfigureFromXml(ConfigurationExpression expression)
        {
            var stream = GetServiceLocalResourceAsStream();
            if (stream == null)
            {
                // A missing resource leaves the container empty instead of failing; later lookups
                // then return null.
                s_Log.Error("could not read ServiceLocations.xml resource");
                return;
            }
            try
            {
                var doc = new System.Xml.XmlDocument();
                doc.Load(stream);
                // The root element must be named StructureMap. If it is missing, SelectSingleNode
                // returns null.
                var structureMapNode = doc.SelectSingleNode("/StructureMap");
                expression.AddConfigurationFromNode(structureMapNode);
            }
            finally
            {
                stream.Close();
            }
        }

        /// <summary>
        /// Opens the embedded ServiceLocations.xml resource.
        /// </summary>
        /// <returns>The resource stream, or null if the resource could not be found.</returns>
        private static System.IO.Stream GetServiceLocalResourceAsStream()
        {
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            var stream = assembly.GetManifestResourceStream(typeof (ServiceLocator), "ServiceLocations.xml");
            return stream;
        }

        /// <summary>
        /// Using the embedded xml resource for configuration can give exceptions which are hard to understand.
        /// This method is meant to be used when building Chromeleon,
        /// and printing any warnings in the 'trace box'
        /// </summary>
        /// <param name="exceptions">all exceptions encountered</param>
        /// <returns>The number of exceptions encountered. Returns -1 if resource could not be read </returns>
        public int CheckXml(out System.Collections.Generic.IList<Exception> exceptions)
        {
            // Return codes: -1 means the resource is missing, -2 means the XML could not be read
            // or parsed, and any other value is the number of types that failed to resolve.
            exceptions = new System.Collections.Generic.List<Exception>();
            System.IO.Stream stream = GetServiceLocalResourceAsStream();
            if (stream == null)
            {
                s_Log.Error("could not read ServiceLocations.xml resource");
                return -1;
            }
            try
            {
                System.IO.StreamReader reader = new System.IO.StreamReader(stream);
                string xml = reader.ReadToEnd();
                reader.Close();
                reader.Dispose();

                StructureMap structureMap;
                System.Exception e;
                if (StructureMap.Deserialize(xml, out structureMap, out e))
                {
                    if (structureMap != null)
                    {
                        foreach (StructureMapDefaultInstance defaultInstance in structureMap.DefaultInstance)
                        {
                            // The lock is taken for each type, so other threads can use the
                            // locator between checks.
                            lock (ServiceLocator.s_scopeSync)
                            {
                                try
                                {
                                    Type pluginType = Type.GetType(defaultInstance.PluginType, true);
                                    // Resolving a type creates its singleton in the container as a
                                    // side effect of the check.
                                    object instance = ServiceContainer.TryGetInstance(pluginType);
                                    if (instance != null)
                                        s_Log.Debug(string.Format("{0} could be instanciated.", instance.GetType()));
                                }
                                catch (Exception exception)
                                {
                                    exceptions.Add(exception);
                                    s_Log.Error(string.Format("{0} could not be instanciated. Error message: {1}",
                                                              defaultInstance.PluginType, exception.Message));
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The deserialisation error is rethrown, caught below, and reported as -2.
                    throw e;
                }
            }
            catch (System.Exception ex)
            {
                exceptions.Add(ex);
                return -2;
            }
            finally
            {
                stream.Close();
            }

            return exceptions.Count;
        }

        /// <summary>
        /// Return true iff there are no known services installed.
        /// </summary>
        internal bool IsDummy { get; set; }
    }
}
