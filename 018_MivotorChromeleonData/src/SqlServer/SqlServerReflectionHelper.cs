/*
 * Wraps the SQL Server management assemblies (Smo, SqlWmiManagement and related ones) behind
 * untyped static calls, so the program can use them without a compile-time reference and can bind
 * to whichever assembly version the machine has. The first time the class is used, the static
 * constructor reads the local instances from the registry. It picks an assembly version from the
 * highest major version found, loads five assemblies at that version, and then resolves types,
 * constructors, properties, methods and enum values into static fields. Each public member passes
 * through shared reflection helpers. These check the target's runtime type, call the cached
 * member, log the call at debug level, and log and rethrow any failure.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Reflection;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Exceptions;
using log4net;

namespace Mivotor.Chromeleon.Data.SqlServer
{
    /// <summary>
    /// Static-only helper: all of its state lives in static fields that the static constructor
    /// fills once. After that point the fields are only read.
    /// </summary>
    internal class SqlServerReflectionHelper
    {
        /// <summary>
        /// Builds a ServerConnection instance by calling its SqlConnection constructor. The null
        /// check comes before reflection, so a missing argument gives an ArgumentNullException that
        /// names the parameter, rather than an error from Invoke.
        /// </summary>
        public static object CreateServerConnectionFromSqlConnection(SqlConnection sqlConnection)
        {
            if (sqlConnection == null)
            {
                throw new ArgumentNullException("sqlConnection");
            }

            return CreateObject(s_ServerConnectionConstructor, sqlConnection);
        }

        /// <summary>
        /// Builds a Server from an instance name through the constructor bound with a single string
        /// parameter. An empty name is not rejected here; only null is.
        /// </summary>
        public static object CreateServerFromInstanceName(string serverInstanceName)
        {
            if (serverInstanceName == null)
            {
                throw new ArgumentNullException("serverInstanceName");
            }

            return CreateObject(s_ServerConstructorFromServerInstanceName, serverInstanceName);
        }

        /// <summary>
        /// The IsInstanceOfType test also covers null, because it returns false for null. A null
        /// argument therefore gives ArgumentException here, not ArgumentNullException. The argument
        /// is expected to be an object returned by CreateServerConnectionFromSqlConnection.
        /// </summary>
        public static object CreateServerFromServerConnection(object serverConnection)
        {
            if (!s_ServerConnectionType.IsInstanceOfType(serverConnection))
            {
                throw new ArgumentException();
            }

            return CreateObject(s_ServerConstructorFromServerConnection, serverConnection);
        }

        /// <summary>
        /// Reads Server.InstanceName. The helper throws ArgumentNullException for a null server and
        /// ArgumentException for an object of another type.
        /// </summary>
        public static string GetServerInstanceName(object server)
        {
            return GetPropertyValue<string>(s_ServerInstanceNameProperty, s_ServerType, server);
        }

        /// <summary>
        /// Returns the Settings object untyped. Pass it to GetSettingsLoginMode or
        /// SetSettingsLoginMode, which check it against the loaded Settings type.
        /// </summary>
        public static object GetServerSettings(object server)
        {
            return GetPropertyValue<object>(s_ServerSettingsProperty, s_ServerType, server);
        }

        /// <summary>
        /// Returns the Configuration object untyped. It is meant for GetConfigurationRemoteAccess.
        /// </summary>
        public static object GetServerConfiguration(object server)
        {
            return GetPropertyValue<object>(s_ServerConfigurationProperty, s_ServerType, server);
        }

        /// <summary>
        /// Returns the server's ConnectionContext value untyped.
        /// </summary>
        public static object GetServerConnectionContext(object server)
        {
            return GetPropertyValue<object>(s_ServerConnectionContextProperty, s_ServerType, server);
        }

        /// <summary>
        /// Takes a ServerConnection, not a Server; the argument is checked against
        /// s_ServerConnectionType. The value returned is whatever Invoke yields for the
        /// parameterless Disconnect bound at startup.
        /// </summary>
        public static object DisconnectServer(object serverConnection)
        {
            return InvokeMethod<object>(s_DisconnectMethod, s_ServerConnectionType, serverConnection);
        }

        /// <summary>
        /// Calls the parameterless Alter on a Server. GetMethod was given an empty type array, so
        /// any overloads with parameters are not the ones bound.
        /// </summary>
        public static void AlterServer(object server)
        {
            InvokeMethod<object>(s_AlterServerMethod, s_ServerType, server);
        }

        /// <summary>
        /// Returns the boxed login mode value. Compare it with ServerLoginModeIntegrated or
        /// ServerLoginModeMixed using Equals, because == on two object references compares
        /// identity.
        /// </summary>
        public static object GetSettingsLoginMode(object settings)
        {
            return GetPropertyValue<object>(s_SettingsLoginModeProperty, s_SettingsType, settings);
        }

        /// <summary>
        /// loginMode must be a boxed value of the loaded ServerLoginMode enum, such as
        /// ServerLoginModeMixed. A boxed value of any other enum fails the type check in
        /// SetPropertyValue with ArgumentException.
        /// </summary>
        public static void SetSettingsLoginMode(object settings, object loginMode)
        {
            if (loginMode == null)
            {
                throw new ArgumentNullException("loginMode");
            }

            SetPropertyValue(s_SettingsLoginModeProperty, s_SettingsType, settings, s_ServerLoginModeType, loginMode);
        }

        /// <summary>
        /// value must be a boxed bool. A boxed int such as 1 fails the typeof(bool) instance check.
        /// </summary>
        public static void SetConnectionNonPooledConnection(object connection, object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            SetPropertyValue(s_NonPooledConnectionPropertyProperty, s_ServerConnectionType, connection, typeof(bool), value);
        }

        /// <summary>
        /// Boxed enum value that Enum.Parse produced during initialization. It is the same object
        /// on every read, so it can be passed straight to SetSettingsLoginMode.
        /// </summary>
        public static object ServerLoginModeIntegrated
        {
            get { return s_ServerLoginModeIntegrated; }
        }

        public static object ServerLoginModeMixed
        {
            get { return s_ServerLoginModeMixed; }
        }

        /// <summary>
        /// Returns the RemoteAccess entry untyped. Its ConfigValue is read and written through the
        /// ConfigProperty members below.
        /// </summary>
        public static object GetConfigurationRemoteAccess(object configuration)
        {
            return GetPropertyValue<object>(s_ConfigurationRemoteAccessProperty, s_ConfigurationType, configuration);
        }

        /// <summary>
        /// The cast to int unboxes. It succeeds only if the property returns a boxed Int32;
        /// otherwise the cast throws, and the exception is logged and rethrown.
        /// </summary>
        public static int GetConfigPropertyConfigValue(object configProperty)
        {
            return GetPropertyValue<int>(s_ConfigPropertyConfigValueProperty, s_ConfigPropertyType, configProperty);
        }

        /// <summary>
        /// The int is boxed as Int32, so the typeof(Int32) check in SetPropertyValue always passes.
        /// Any further range check is left to the target property.
        /// </summary>
        public static void SetConfigPropertyConfigValue(object configProperty, int value)
        {
            SetPropertyValue(s_ConfigPropertyConfigValueProperty, s_ConfigPropertyType, configProperty, typeof(Int32), value);
        }

        /// <summary>
        /// Exposes the loaded exception type so other code can compare against it without
        /// referencing the assembly. Reflection calls wrap target exceptions in
        /// TargetInvocationException, so the match would be on InnerException.
        /// </summary>
        public static Type FailedOperationExceptionType
        {
            get { return s_FailedOperationExceptionType; }
        }

        public static Type ManagedComputerType
        {
            get { return s_ManagedComputerType; }
        }

        /// <summary>
        /// Uses the public parameterless constructor found during GetMembers.
        /// </summary>
        public static object CreateManagedComputer()
        {
            return CreateObject(s_ManagedComputerConstructor);
        }

        /// <summary>
        /// Returns the Services collection untyped. GetServiceCollectionCount and
        /// GetServiceCollectionItem walk it.
        /// </summary>
        public static object GetManagedComputerServices(object managedComputer)
        {
            return GetPropertyValue<object>(s_ManagedComputerServicesProperty, s_ManagedComputerType, managedComputer);
        }

        /// <summary>
        /// Returns the ServerInstances collection untyped.
        /// </summary>
        public static object GetManagedComputerServerInstances(object managedComputer)
        {
            return GetPropertyValue<object>(s_ManagedComputerServerInstancesProperty, s_ManagedComputerType, managedComputer);
        }

        /// <summary>
        /// Returns the ConnectionSettings value untyped. GetWmiConnectionInfoProviderArchitecture
        /// checks it against the loaded WmiConnectionInfo type.
        /// </summary>
        public static object GetManagedComputerConnectionSettings(object managedComputer)
        {
            return GetPropertyValue<object>(s_ManagedComputerConnectionSettingsProperty, s_ManagedComputerType, managedComputer);
        }

        public static Type ServiceType
        {
            get { return s_ServiceType; }
        }

        /// <summary>
        /// Reads the service's property named "Type", not its CLR type. The boxed result can be
        /// compared with ManagedServiceTypeSqlServer or ManagedServiceTypeSqlBrowser using Equals.
        /// </summary>
        public static object GetServiceType(object service)
        {
            return GetPropertyValue<object>(s_ServiceTypeProperty, s_ServiceType, service);
        }

        public static string GetServiceName(object service)
        {
            return GetPropertyValue<string>(s_ServiceNameProperty, s_ServiceType, service);
        }

        public static string GetServiceDisplayName(object service)
        {
            return GetPropertyValue<string>(s_ServiceDisplayNameProperty, s_ServiceType, service);
        }

        /// <summary>
        /// Boxed start-mode value. Compare it with the ServiceStartMode* values using Equals.
        /// </summary>
        public static object GetServiceStartMode(object service)
        {
            return GetPropertyValue<object>(s_ServiceStartModeProperty, s_ServiceType, service);
        }

        public static object GetServiceServiceState(object service)
        {
            return GetPropertyValue<object>(s_ServiceServiceStateProperty, s_ServiceType, service);
        }

        /// <summary>
        /// startMode must be a boxed value of the loaded ServiceStartMode enum, for example
        /// ServiceStartModeAuto. The null check comes first because SetPropertyValue would let a
        /// null value through its type test.
        /// </summary>
        public static void SetServiceStartMode(object service, object startMode)
        {
            if (startMode == null)
            {
                throw new ArgumentNullException("startMode");
            }

            // The value is only assigned here. Nothing in this method calls AlterService
            // afterwards.
            SetPropertyValue(s_ServiceStartModeProperty, s_ServiceType, service, s_ServiceStartModeType, startMode);
        }

        public static string GetServiceStartupParameters(object service)
        {
            return GetPropertyValue<string>(s_ServiceStartupParametersProperty, s_ServiceType, service);
        }

        /// <summary>
        /// An empty string is allowed; only null is refused. The new value is assigned but nothing
        /// here persists it.
        /// </summary>
        public static void SetServiceStartupParameters(object service, string parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            SetPropertyValue(s_ServiceStartupParametersProperty, s_ServiceType, service, typeof(string), parameters);
        }

        /// <summary>
        /// Invokes the service's parameterless Alter. Invoke returns null for a method with no
        /// result, which is why object is used as T.
        /// </summary>
        public static void AlterService(object service)
        {
            InvokeMethod<object>(s_AlterServiceMethod, s_ServiceType, service);
        }

        /// <summary>
        /// Each of these service calls binds the parameterless overload found at startup.
        /// Exceptions thrown inside the target arrive wrapped in TargetInvocationException and are
        /// logged and rethrown.
        /// </summary>
        public static void StartService(object service)
        {
            InvokeMethod<object>(s_StartServiceMethod, s_ServiceType, service);
        }

        public static void StopService(object service)
        {
            InvokeMethod<object>(s_StopServiceMethod, s_ServiceType, service);
        }

        public static void RefreshService(object service)
        {
            InvokeMethod<object>(s_RefreshServiceMethod, s_ServiceType, service);
        }

        public static void ResumeService(object service)
        {
            InvokeMethod<object>(s_ResumeServiceMethod, s_ServiceType, service);
        }

        /// <summary>
        /// Valid indexes for GetServiceCollectionItem run from 0 to this count minus 1.
        /// </summary>
        public static int GetServiceCollectionCount(object serviceCollection)
        {
            return GetPropertyValue<int>(s_ServiceCollectionCountProperty, s_ServiceCollectionType, serviceCollection);
        }

        /// <summary>
        /// Uses the Item indexer that GetMembers bound with a single int parameter. The int
        /// overload of GetPropertyValue wraps index in a one-element array before the value is
        /// read.
        /// </summary>
        public static object GetServiceCollectionItem(object serviceCollection, int index)
        {
            return GetPropertyValue<object>(s_ServiceCollectionItemProperty, s_ServiceCollectionType, serviceCollection, index);
        }

        public static Type ManagedServiceTypeType
        {
            get { return s_ManagedServiceTypeType; }
        }

        /// <summary>
        /// Boxed enum constants resolved by name during initialization. Each property returns the
        /// same object on every call.
        /// </summary>
        public static object ManagedServiceTypeSqlBrowser
        {
            get { return s_ManagedServiceTypeSqlBrowser; }
        }

        public static object ManagedServiceTypeSqlServer
        {
            get { return s_ManagedServiceTypeSqlServer; }
        }

        public static Type ServiceStartModeType
        {
            get { return s_ServiceStartModeType; }
        }

        /// <summary>
        /// Start-mode constants parsed from the loaded ServiceStartMode enum. Any one of them can
        /// be passed to SetServiceStartMode.
        /// </summary>
        public static object ServiceStartModeAuto
        {
            get { return s_ServiceStartModeAuto; }
        }

        public static object ServiceStartModeBoot
        {
            get { return s_ServiceStartModeBoot; }
        }

        public static object ServiceStartModeDisabled
        {
            get { return s_ServiceStartModeDisabled; }
        }

        public static object ServiceStartModeManual
        {
            get { return s_ServiceStartModeManual; }
        }

        public static object ServiceStartModeSystem
        {
            get { return s_ServiceStartModeSystem; }
        }

        public static Type ServiceStateType
        {
            get { return s_ServiceStateType; }
        }

        /// <summary>
        /// Service-state constants to compare against GetServiceServiceState using Equals.
        /// </summary>
        public static object ServiceStateContinuePending
        {
            get { return s_ServiceStateContinuePending; }
        }

        public static object ServiceStatePaused
        {
            get { return s_ServiceStatePaused; }
        }

        public static object ServiceStatePausePending
        {
            get { return s_ServiceStatePausePending; }
        }

        public static object ServiceStateRunning
        {
            get { return s_ServiceStateRunning; }
        }

        public static object ServiceStateStartPending
        {
            get { return s_ServiceStateStartPending; }
        }

        public static object ServiceStateStopped
        {
            get { return s_ServiceStateStopped; }
        }

        public static object ServiceStateStopPending
        {
            get { return s_ServiceStateStopPending; }
        }

        public static object ServiceStateUnknown
        {
            get { return s_ServiceStateUnknown; }
        }

        public static Type ServerInstanceType
        {
            get { return s_ServerInstanceType; }
        }

        /// <summary>
        /// Reads ServerInstance.Name. The Server type exposes the equivalent value as InstanceName
        /// instead, which is why the two use different name constants.
        /// </summary>
        public static string GetServerInstanceInstanceName(object serverInstance)
        {
            return GetPropertyValue<string>(s_ServerInstanceInstanceNameProperty, s_ServerInstanceType, serverInstance);
        }

        /// <summary>
        /// Returns the ServerProtocols collection untyped. GetServerProtocolCollectionItem and
        /// ServerProtocolCollectionContains accept it.
        /// </summary>
        public static object GetServerInstanceServerProtocols(object serverInstance)
        {
            return GetPropertyValue<object>(s_ServerInstanceServerProtocolsProperty, s_ServerInstanceType, serverInstance);
        }

        public static object GetServerInstanceParent(object serverInstance)
        {
            return GetPropertyValue<object>(s_ServerInstanceParentProperty, s_ServerInstanceType, serverInstance);
        }

        /// <summary>
        /// The cast to bool requires the property to return a boxed Boolean.
        /// </summary>
        public static bool GetServerProtocolIsEnabled(object serverProtocol)
        {
            return GetPropertyValue<bool>(s_ServerProtocolIsEnabledProperty, s_ServerProtocolType, serverProtocol);
        }

        /// <summary>
        /// The value is only assigned. AlterServerProtocol is a separate call.
        /// </summary>
        public static void SetServerProtocolIsEnabled(object serverProtocol, bool value)
        {
            SetPropertyValue(s_ServerProtocolIsEnabledProperty, s_ServerProtocolType, serverProtocol, typeof(bool), value);
        }

        public static void AlterServerProtocol(object serverProtocol)
        {
            InvokeMethod<object>(s_AlterServerProtocolMethod, s_ServerProtocolType, serverProtocol);
        }

        /// <summary>
        /// The key goes through the string overload of GetPropertyValue, which throws
        /// ArgumentNullException for a null key before the Item indexer bound with one string
        /// parameter is read.
        /// </summary>
        public static object GetServerProtocolCollectionItem(object serverProtocolCollection, string key)
        {
            return GetPropertyValue<object>(s_ServerProtocolCollectionItemProperty, s_ServerProtocolCollectionType, serverProtocolCollection, key);
        }

        /// <summary>
        /// The key is checked here because InvokeMethod checks only its target object, not the
        /// parameters it forwards.
        /// </summary>
        public static bool ServerProtocolCollectionContains(object serverProtocolCollection, string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            return InvokeMethod<bool>(s_ServerProtocolCollectionContainsMethod, s_ServerProtocolCollectionType, serverProtocolCollection, key);
        }

        public static object GetWmiConnectionInfoProviderArchitecture(object wmiConnectionInfo)
        {
            return GetPropertyValue<object>(s_WmiConnectionInfoProviderArchitectureProperty, s_WmiConnectionInfoType, wmiConnectionInfo);
        }

        /// <summary>
        /// providerArchitecture must be a boxed value of the loaded ProviderArchitecture enum, for
        /// example ProviderArchitectureUse64Bit.
        /// </summary>
        public static void SetWmiConnectionInfoProviderArchitecture(object wmiConnectionInfo, object providerArchitecture)
        {
            if (providerArchitecture == null)
            {
                throw new ArgumentNullException("providerArchitecture");
            }

            SetPropertyValue(s_WmiConnectionInfoProviderArchitectureProperty, s_WmiConnectionInfoType, wmiConnectionInfo, s_ProviderArchitectureType, providerArchitecture);
        }

        public static Type ProviderArchitectureType
        {
            get { return s_ProviderArchitectureType; }
        }

        /// <summary>
        /// Provider-architecture constants parsed by name. Each one suits
        /// SetWmiConnectionInfoProviderArchitecture.
        /// </summary>
        public static object ProviderArchitectureDefault
        {
            get { return s_ProviderArchitectureDefault; }
        }

        public static object ProviderArchitectureUse32Bit
        {
            get { return s_ProviderArchitectureUse32Bit; }
        }

        public static object ProviderArchitectureUse64Bit
        {
            get { return s_ProviderArchitectureUse64Bit; }
        }

        private static ILog Log
        {
            get { return s_Log; }
        }

        /// <summary>
        /// Thin logging wrappers. Every helper below logs success at debug level and failure
        /// through LogError or LogDebug.
        /// </summary>
        private static void LogDebugFormat(string message, params object[] args)
        {
            Log.DebugFormat(message, args);
        }

        private static void LogDebug(string message, Exception exception)
        {
            Log.Debug(message, exception);
        }

        private static void LogError(string message, Exception exception)
        {
            Log.Error(message, exception);
        }

        /// <summary>
        /// Double-checked lock. The outer test skips locking once setup is done, and the inner test
        /// stops a second thread from repeating setup after it waits on the lock.
        /// </summary>
        private static void Initialize()
        {
            if (!s_Initialized)
            {
                lock (s_SyncRoot)
                {
                    if (!s_Initialized)
                    {
                        // The order matters. GetTypes reads the assembly fields that
                        // LoadAssemblies sets, and GetMembers reads the type fields that GetTypes
                        // sets.
                        LoadAssemblies();
                        GetTypes();
                        GetMembers();
                        // Set only after every step has succeeded. If any step throws, the flag
                        // stays false, and the exception escapes the static constructor.
                        s_Initialized = true;
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the SqlWmiManagement (or Smo) assembly version from the registry, then loads the
        /// other four assemblies at exactly the version that was actually loaded.
        /// </summary>
        private static void LoadAssemblies()
        {
            // Starts at 0, so an empty instance list, or instances that all have a null Version,
            // matches no switch case.
            int maxInstalledMajorVersion = 0;
            IList<SqlServerInstance> instances = SqlServerMaintenance.GetLocalInstancesFromRegistry();
            foreach (var instance in instances)
            {
                // Instances without a Version are logged as "n/a" and are left out of the maximum.
                LogDebugFormat("InstanceFromRegistry: Name = \"{0}\", version = \"{1}\"", instance, instance.Version != null ? instance.Version.ToString() : "n/a");
                if (instance.Version != null)
                {
                    maxInstalledMajorVersion = Math.Max(maxInstalledMajorVersion, instance.Version.Major);
                }
            }

            var minimumVersion = default(System.Version);
            var dllName = default(string);
            int majorVersion = maxInstalledMajorVersion;
            // Example: instances with versions 11.x and 13.x give a maximum of 13, so
            // SqlWmiManagement is requested at version 13.0.0.0. A maximum of 0, or any major
            // version without a case such as 15, leaves both variables null and skips the first
            // attempt.
            switch (majorVersion)
            {
                // For major 9 the Smo assembly is the one requested. As a result, s_WmiAssembly
                // then refers to Smo, and GetTypes looks up the Wmi types in it.
                case 9:
                    minimumVersion = s_AssemblyVersion2005;
                    dllName = SmoAssemblyName;
                    break;

                case 10:
                    minimumVersion = s_AssemblyVersion2008;
                    dllName = SqlWmiManagementAssemblyName;
                    break;

                case 11:
                    minimumVersion = s_AssemblyVersion2012;
                    dllName = SqlWmiManagementAssemblyName;
                    break;

                case 12:
                    minimumVersion = s_AssemblyVersion2014;
                    dllName = SqlWmiManagementAssemblyName;
                    break;

                case 13:
                    minimumVersion = s_AssemblyVersion2016;
                    dllName = SqlWmiManagementAssemblyName;
                    break;

                case 14:
                    minimumVersion = s_AssemblyVersion2017;
                    dllName = SqlWmiManagementAssemblyName;
                    break;
            }

            bool assemblyLoaded = false;

            // try to load with found minimum version
            if (minimumVersion != null && !string.IsNullOrEmpty(dllName))
            {
                // The first attempt uses the version picked from the registry. On failure the
                // chain below tries 14, 13, 12, 11 and 10 in turn, stopping at the first load that
                // succeeds.
                assemblyLoaded = TryLoadAssembly(dllName, minimumVersion, out s_WmiAssembly, out var lastException);
            }

            // try to load with v14 version
            if (!assemblyLoaded)
            {
                assemblyLoaded = TryLoadAssembly(SqlWmiManagementAssemblyName, s_AssemblyVersion2017, out s_WmiAssembly, out var lastException);
            }

            // try to load with v13 version
            if (!assemblyLoaded)
            {
                assemblyLoaded = TryLoadAssembly(SqlWmiManagementAssemblyName, s_AssemblyVersion2016, out s_WmiAssembly, out var lastException);
            }

            // try to load with v12 version
            if (!assemblyLoaded)
            {
                assemblyLoaded = TryLoadAssembly(SqlWmiManagementAssemblyName, s_AssemblyVersion2014, out s_WmiAssembly, out var lastException);
            }

            // try to load with v11 version
            if (!assemblyLoaded)
            {
                assemblyLoaded = TryLoadAssembly(SqlWmiManagementAssemblyName, s_AssemblyVersion2012, out s_WmiAssembly, out var lastException);
            }

            // try to load with v10 version
            if (!assemblyLoaded)
            {
                assemblyLoaded = TryLoadAssembly(SqlWmiManagementAssemblyName, s_AssemblyVersion2008, out s_WmiAssembly, out var lastException);
            }

            // try to load with 2005 version
            if (!assemblyLoaded)
            {
                // This is the last resort. LoadAssembly throws instead of returning false, so if
                // this fails too, initialization fails.
                s_WmiAssembly = LoadAssembly(SmoAssemblyName, s_AssemblyVersion2005);
            }

            var refAssemblyVersion = s_WmiAssembly.GetName().Version;
            s_ConnectionInfoAssembly = LoadAssembly(ConnectionInfoAssemblyName, refAssemblyVersion);
            s_SmoAssembly = LoadAssembly(SmoAssemblyName, refAssemblyVersion);
            s_SqlEnumAssembly = LoadAssembly(SqlEnumAssemblyName, refAssemblyVersion);
            s_WmiEnumAssembly = LoadAssembly(WmiEnumAssemblyName, refAssemblyVersion);
        }

        private static bool TryLoadAssembly(string name, Version version, out Assembly assembly, out Exception exception)
        {
            string assemblyName = string.Format(FullAssemblyNameFormat, name, version, AssemblyCulture, AssemblyPublicKeyToken);
            try
            {
                assembly = System.Reflection.Assembly.Load(assemblyName);
                LogDebugFormat("LoadAssembly Assembly=\"{0}\"", assemblyName);
                exception = null;
                return true;
            }
            catch (Exception ex)
            {
                assembly = null;
                LogDebug(string.Format("LoadAssembly Assembly=\"{0}\"", assemblyName), ex);
                exception = ex;
                return false;
            }
        }

        /// <summary>
        /// Same strong name as TryLoadAssembly, but a failure is logged as an error and rethrown,
        /// because the caller has no fallback at this point.
        /// </summary>
        private static Assembly LoadAssembly(string name, Version version)
        {
            string assemblyName = string.Format(FullAssemblyNameFormat, name, version, AssemblyCulture, AssemblyPublicKeyToken);
            try
            {
                Assembly assembly = System.Reflection.Assembly.Load(assemblyName);
                LogDebugFormat("LoadAssembly Assembly=\"{0}\"", assemblyName);
                return assembly;
            }
            catch (Exception ex)
            {
                LogError(string.Format("LoadAssembly Assembly=\"{0}\"", assemblyName), ex);
                throw;
            }
        }

        /// <summary>
        /// Resolves each type by its full name from the assembly that holds it. Server, Settings
        /// and similar types come from Smo; the login-mode enum comes from SqlEnum; the service
        /// enums come from WmiEnum; ServerConnection comes from ConnectionInfo.
        /// </summary>
        private static void GetTypes()
        {
            s_ServerType = GetType(s_SmoAssembly, ServerTypeName);
            s_SettingsType = GetType(s_SmoAssembly, SettingsTypeName);
            s_ConfigurationType = GetType(s_SmoAssembly, ConfigurationTypeName);
            s_ConfigPropertyType = GetType(s_SmoAssembly, ConfigPropertyTypeName);
            s_FailedOperationExceptionType = GetType(s_SmoAssembly, FailedOperationExceptionTypeName);
            s_ServerLoginModeType = GetType(s_SqlEnumAssembly, ServerLoginModeTypeName);
            s_ManagedComputerType = GetType(s_WmiAssembly, ManagedComputerTypeName);
            s_ServiceType = GetType(s_WmiAssembly, ServiceTypeName);
            s_ServiceCollectionType = GetType(s_WmiAssembly, ServiceCollectionTypeName);
            s_ServerInstanceType = GetType(s_WmiAssembly, ServerInstanceTypeName);
            s_ServerProtocolType = GetType(s_WmiAssembly, ServerProtocolTypeName);
            s_ServerProtocolCollectionType = GetType(s_WmiAssembly, ServerProtocolCollectionTypeName);
            s_WmiConnectionInfoType = GetType(s_WmiAssembly, WmiConnectionInfoTypeName);
            s_ProviderArchitectureType = GetType(s_WmiAssembly, ProviderArchitectureTypeName);
            s_ManagedServiceTypeType = GetType(s_WmiEnumAssembly, ManagedServiceTypeTypeName);
            s_ServiceStartModeType = GetType(s_WmiEnumAssembly, ServiceStartModeTypeName);
            s_ServiceStateType = GetType(s_WmiEnumAssembly, ServiceStateTypeName);
            s_ServerConnectionType = GetType(s_ConnectionInfoAssembly, ServerConnectionTypeName);
        }

        /// <summary>
        /// Passing throwOnError as true makes a missing type throw TypeLoadException instead of
        /// returning null. The exception is logged and rethrown.
        /// </summary>
        private static Type GetType(Assembly assembly, string typeName)
        {
            try
            {
                Type type = assembly.GetType(typeName, throwOnError: true);
                LogDebugFormat("GetType Type=\"{0}\" Assembly=\"{1}\"", typeName, assembly.FullName);
                return type;
            }
            catch (Exception ex)
            {
                LogError(string.Format("GetType Type=\"{0}\" Assembly=\"{1}\"", typeName, assembly.FullName), ex);
                throw;
            }
        }

        /// <summary>
        /// Resolves every member that the public wrappers use. Binding them once here means a
        /// missing member fails initialization instead of failing later at the first call that
        /// needs it.
        /// </summary>
        private static void GetMembers()
        {
            // The parameter type s_ServerConnectionType must already be resolved, and GetTypes
            // sets it last.
            s_ServerConstructorFromServerConnection = GetConstructor(s_ServerType, s_ServerConnectionType);
            s_ServerConstructorFromServerInstanceName = GetConstructor(s_ServerType, typeof(string));
            s_ServerInstanceNameProperty = GetProperty(s_ServerType, ServerInstanceNamePropertyName);
            s_ServerSettingsProperty = GetProperty(s_ServerType, ServerSettingsPropertyName);
            s_ServerConfigurationProperty = GetProperty(s_ServerType, ServerConfigurationPropertyName);
            s_ServerConnectionContextProperty = GetProperty(s_ServerType, ServerConnectionContextPropertyName);
            s_AlterServerMethod = GetMethod(s_ServerType, AlterServerMethodName);
            s_DisconnectMethod = GetMethod(s_ServerConnectionType, DisconnectMethodName);
            s_NonPooledConnectionPropertyProperty = GetProperty(s_ServerConnectionType, NonPooledConnectionPropertyName);
            s_ServerConnectionConstructor = GetConstructor(s_ServerConnectionType, typeof(SqlConnection));
            s_SettingsLoginModeProperty = GetProperty(s_SettingsType, SettingsLoginModePropertyName);
            s_ConfigurationRemoteAccessProperty = GetProperty(s_ConfigurationType, ConfigurationRemoteAccessPropertyName);
            s_ConfigPropertyConfigValueProperty = GetProperty(s_ConfigPropertyType, ConfigPropertyConfigValuePropertyName);
            s_ServerLoginModeIntegrated = GetEnumValue(s_ServerLoginModeType, ServerLoginModeIntegratedValueName);
            s_ServerLoginModeMixed = GetEnumValue(s_ServerLoginModeType, ServerLoginModeMixedValueName);
            s_ManagedComputerConstructor = GetConstructor(s_ManagedComputerType);
            s_ManagedComputerServicesProperty = GetProperty(s_ManagedComputerType, ManagedComputerServicesPropertyName);
            s_ManagedComputerServerInstancesProperty = GetProperty(s_ManagedComputerType, ManagedComputerServerInstancesPropertyName);
            s_ManagedComputerConnectionSettingsProperty = GetProperty(s_ManagedComputerType, ManagedComputerConnectionSettingsPropertyName);
            s_ServiceTypeProperty = GetProperty(s_ServiceType, ServiceTypePropertyName);
            s_ServiceNameProperty = GetProperty(s_ServiceType, ServiceNamePropertyName);
            s_ServiceDisplayNameProperty = GetProperty(s_ServiceType, ServiceDisplayNamePropertyName);
            s_ServiceStartModeProperty = GetProperty(s_ServiceType, ServiceStartModePropertyName);
            s_ServiceServiceStateProperty = GetProperty(s_ServiceType, ServiceServiceStatePropertyName);
            s_ServiceStartupParametersProperty = GetProperty(s_ServiceType, ServiceStartupParametersPropertyName);
            s_AlterServiceMethod = GetMethod(s_ServiceType, AlterServiceMethodName);
            s_StartServiceMethod = GetMethod(s_ServiceType, StartServiceMethodName);
            s_StopServiceMethod = GetMethod(s_ServiceType, StopServiceMethodName);
            s_RefreshServiceMethod = GetMethod(s_ServiceType, RefreshServiceMethodName);
            s_ResumeServiceMethod = GetMethod(s_ServiceType, ResumeServiceMethodName);
            s_ServiceCollectionCountProperty = GetProperty(s_ServiceCollectionType, ServiceCollectionCountPropertyName);
            // The typeof(int) parameter list selects the indexer named Item with one int
            // parameter, instead of a property without parameters.
            s_ServiceCollectionItemProperty = GetProperty(s_ServiceCollectionType, ServiceCollectionItemPropertyName, typeof(int));
            s_ManagedServiceTypeSqlBrowser = GetEnumValue(s_ManagedServiceTypeType, ManagedServiceTypeSqlBrowserValueName);
            s_ManagedServiceTypeSqlServer = GetEnumValue(s_ManagedServiceTypeType, ManagedServiceTypeSqlServerValueName);
            s_ServiceStartModeAuto = GetEnumValue(s_ServiceStartModeType, ServiceStartModeAutoValueName);
            s_ServiceStartModeBoot = GetEnumValue(s_ServiceStartModeType, ServiceStartModeBootValueName);
            s_ServiceStartModeDisabled = GetEnumValue(s_ServiceStartModeType, ServiceStartModeDisabledValueName);
            s_ServiceStartModeManual = GetEnumValue(s_ServiceStartModeType, ServiceStartModeManualValueName);
            s_ServiceStartModeSystem = GetEnumValue(s_ServiceStartModeType, ServiceStartModeSystemValueName);
            s_ServiceStateContinuePending = GetEnumValue(s_ServiceStateType, ServiceStateContinuePendingValueName);
            s_ServiceStatePaused = GetEnumValue(s_ServiceStateType, ServiceStatePausedValueName);
            s_ServiceStatePausePending = GetEnumValue(s_ServiceStateType, ServiceStatePausePendingValueName);
            s_ServiceStateRunning = GetEnumValue(s_ServiceStateType, ServiceStateRunningValueName);
            s_ServiceStateStartPending = GetEnumValue(s_ServiceStateType, ServiceStateStartPendingValueName);
            s_ServiceStateStopped = GetEnumValue(s_ServiceStateType, ServiceStateStoppedValueName);
            s_ServiceStateStopPending = GetEnumValue(s_ServiceStateType, ServiceStateStopPendingValueName);
            s_ServiceStateUnknown = GetEnumValue(s_ServiceStateType, ServiceStateUnknownValueName);
            s_ServerInstanceInstanceNameProperty = GetProperty(s_ServerInstanceType, ServerInstanceInstanceNamePropertyName);
            s_ServerInstanceParentProperty = GetProperty(s_ServerInstanceType, ServerInstanceParentPropertyName);
            s_ServerInstanceServerProtocolsProperty = GetProperty(s_ServerInstanceType, ServerInstanceServerProtocolsPropertyName);
            s_ServerProtocolIsEnabledProperty = GetProperty(s_ServerProtocolType, ServerProtocolIsEnabledPropertyName);
            s_AlterServerProtocolMethod = GetMethod(s_ServerProtocolType, AlterServerProtocolMethodName);
            s_ServerProtocolCollectionItemProperty = GetProperty(s_ServerProtocolCollectionType, ServerProtocolCollectionItemPropertyName, typeof(string));
            // Binds the Contains overload that takes one string. An overload with another
            // parameter type would not match.
            s_ServerProtocolCollectionContainsMethod = GetMethod(s_ServerProtocolCollectionType, ServerProtocolCollectionContainsMethodName, typeof(string));
            s_WmiConnectionInfoProviderArchitectureProperty = GetProperty(s_WmiConnectionInfoType, WmiConnectionInfoProviderArchitecturePropertyName);
            s_ProviderArchitectureDefault = GetEnumValue(s_ProviderArchitectureType, ProviderArchitectureDefaultValueName);
            s_ProviderArchitectureUse32Bit = GetEnumValue(s_ProviderArchitectureType, ProviderArchitectureUse32BitValueName);
            s_ProviderArchitectureUse64Bit = GetEnumValue(s_ProviderArchitectureType, ProviderArchitectureUse64BitValueName);
        }

        /// <summary>
        /// An empty parameterTypes array selects the public parameterless constructor. When no
        /// constructor matches, the null result becomes a DataException, which the catch below logs
        /// and rethrows.
        /// </summary>
        private static ConstructorInfo GetConstructor(Type type, params Type[] parameterTypes)
        {
            try
            {
                ConstructorInfo constructor = type.GetConstructor(parameterTypes);
                if (constructor == null)
                {
                    throw new DataException();
                }

                LogDebugFormat("GetConstructor Type=\"{0}\"", type);
                return constructor;
            }
            catch (Exception ex)
            {
                LogError(string.Format("GetConstructor Type=\"{0}\"", type), ex);
                throw;
            }
        }

        /// <summary>
        /// With no parameter types this finds the property without parameters. With one type it
        /// finds the matching indexer. A null result becomes a DataException, which is logged and
        /// rethrown.
        /// </summary>
        private static PropertyInfo GetProperty(Type type, string propertyName, params Type[] parameterTypes)
        {
            try
            {
                PropertyInfo property = type.GetProperty(propertyName, parameterTypes);
                if (property == null)
                {
                    throw new DataException();
                }

                LogDebugFormat("GetProperty Type=\"{0}\" Property=\"{1}\"", type, propertyName);
                return property;
            }
            catch (Exception ex)
            {
                LogError(string.Format("GetProperty Type=\"{0}\" Property=\"{1}\"", type, propertyName), ex);
                throw;
            }
        }

        /// <summary>
        /// An empty type array binds the parameterless overload, so methods such as Alter or Stop
        /// resolve even if overloads with parameters exist. A null result becomes a DataException.
        /// </summary>
        private static MethodInfo GetMethod(Type type, string methodName, params Type[] parameterTypes)
        {
            try
            {
                MethodInfo method = type.GetMethod(methodName, parameterTypes);
                if (method == null)
                {
                    throw new DataException();
                }

                LogDebugFormat("GetMethod Type=\"{0}\" Method=\"{1}\"", type, methodName);
                return method;
            }
            catch (Exception ex)
            {
                LogError(string.Format("GetMethod Type=\"{0}\" Method=\"{1}\"", type, methodName), ex);
                throw;
            }
        }

        /// <summary>
        /// Enum.Parse matches names case-sensitively here, so each value-name constant must match
        /// the enum member's spelling exactly. An unknown name throws ArgumentException, which is
        /// logged and rethrown.
        /// </summary>
        private static object GetEnumValue(Type enumType, string valueName)
        {
            try
            {
                object value = Enum.Parse(enumType, valueName);
                LogDebugFormat("GetEnumValue Type=\"{0}\" Value=\"{1}\"", enumType, valueName);
                return value;
            }
            catch (Exception ex)
            {
                LogError(string.Format("GetEnumValue Type=\"{0}\" Value=\"{1}\"", enumType, valueName), ex);
                throw;
            }
        }

        /// <summary>
        /// The log message records constructorInfo.Name, which is ".ctor" for a constructor. The
        /// useful part of the message is DeclaringType.
        /// </summary>
        private static object CreateObject(ConstructorInfo constructorInfo, params object[] parameters)
        {
            try
            {
                // An exception raised inside the constructor reaches the catch wrapped in
                // TargetInvocationException. The rethrow keeps that wrapper.
                object obj = constructorInfo.Invoke(parameters);
                LogDebugFormat("CreateObject Type=\"{0}\" Value=\"{1}\"", constructorInfo.DeclaringType, constructorInfo.Name);
                return obj;
            }
            catch (Exception ex)
            {
                LogError(string.Format("CreateObject Type=\"{0}\" Value=\"{1}\"", constructorInfo.DeclaringType, constructorInfo.Name), ex);
                throw;
            }
        }

        /// <summary>
        /// Reads a property without parameters by forwarding an empty index array.
        /// </summary>
        private static T GetPropertyValue<T>(PropertyInfo propertyInfo, Type objType, object obj)
        {
            return GetPropertyValue<T>(propertyInfo, objType, obj, new object[] { });
        }

        /// <summary>
        /// Boxes the int index into a one-element array for an int indexer such as
        /// ServiceCollection.Item.
        /// </summary>
        private static T GetPropertyValue<T>(PropertyInfo propertyInfo, Type objType, object obj, int index)
        {
            return GetPropertyValue<T>(propertyInfo, objType, obj, new object[] { index });
        }

        /// <summary>
        /// Rejects a null key before it is forwarded to a string indexer such as
        /// ServerProtocolCollection.Item.
        /// </summary>
        private static T GetPropertyValue<T>(PropertyInfo propertyInfo, Type objType, object obj, string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            return GetPropertyValue<T>(propertyInfo, objType, obj, new object[] { key });
        }

        /// <summary>
        /// Checks obj against the loaded type before the reflective read. A null obj gives
        /// ArgumentNullException and an object of another type gives ArgumentException.
        /// </summary>
        private static T GetPropertyValue<T>(PropertyInfo propertyInfo, Type objType, object obj, params object[] indexes)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            if (!objType.IsInstanceOfType(obj))
            {
                throw new ArgumentException();
            }

            try
            {
                // The cast to a value type T unboxes, so the property must return exactly that
                // type. A null result cast to int or bool throws, and that exception is logged and
                // rethrown.
                T value = (T) propertyInfo.GetValue(obj, indexes);
                LogDebugFormat("GetPropertyValue Type=\"{0}\" Value=\"{1}\"", propertyInfo.DeclaringType, propertyInfo.Name);
                return value;
            }
            catch (Exception ex)
            {
                LogError(string.Format("GetPropertyValue Type=\"{0}\" Value=\"{1}\"", propertyInfo.DeclaringType, propertyInfo.Name), ex);
                throw;
            }
        }

        /// <summary>
        /// Checks the target, then checks the value against valueType; a null value skips the value
        /// check. Passing null as the index array limits this method to properties without
        /// parameters.
        /// </summary>
        private static void SetPropertyValue(PropertyInfo propertyInfo, Type objType, object obj, Type valueType, object value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            if (!objType.IsInstanceOfType(obj))
            {
                throw new ArgumentException();
            }

            // Example: a boxed int passed where valueType is the loaded ServiceStartMode enum
            // fails here with ArgumentException, before any reflection call is made.
            if (value != null && !valueType.IsInstanceOfType(value))
            {
                throw new ArgumentException();
            }

            try
            {
                propertyInfo.SetValue(obj, value, null);
                // The success and failure messages of the setter use the same "GetPropertyValue"
                // text as the getter.
                LogDebugFormat("GetPropertyValue Type=\"{0}\" Value=\"{1}\"", propertyInfo.DeclaringType, propertyInfo.Name);
            }
            catch (Exception ex)
            {
                LogError(string.Format("GetPropertyValue Type=\"{0}\" Value=\"{1}\"", propertyInfo.DeclaringType, propertyInfo.Name), ex);
                throw;
            }
        }

        /// <summary>
        /// Checks only obj; the parameters are forwarded unchecked to Invoke. For a method with no
        /// result, Invoke returns null, which callers absorb by using object as T.
        /// </summary>
        private static T InvokeMethod<T>(MethodInfo methodInfo, Type objType, object obj, params object[] parameters)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            if (!objType.IsInstanceOfType(obj))
            {
                throw new ArgumentException();
            }

            try
            {
                // For T = bool the result must be a boxed Boolean, or the unboxing cast throws.
                T value = (T) methodInfo.Invoke(obj, parameters);
                LogDebugFormat("InvokeMethod Type=\"{0}\" Value=\"{1}\"", methodInfo.DeclaringType, methodInfo.Name);
                return value;
            }
            catch (Exception ex)
            {
                LogError(string.Format("InvokeMethod Type=\"{0}\" Value=\"{1}\"", methodInfo.DeclaringType, methodInfo.Name), ex);
                throw;
            }
        }

        /// <summary>
        /// Shared prefix for the assembly names. Each full assembly name is this prefix plus the
        /// suffix that follows.
        /// </summary>
        private const string AssemblyNamePrefix = "Microsoft.SqlServer.";
        private const string ConnectionInfoAssemblyName = AssemblyNamePrefix + "ConnectionInfo";
        private const string SmoAssemblyName = AssemblyNamePrefix + "Smo";
        private const string SqlEnumAssemblyName = AssemblyNamePrefix + "SqlEnum";
        private const string WmiEnumAssemblyName = AssemblyNamePrefix + "WmiEnum";
        private const string SqlWmiManagementAssemblyName = AssemblyNamePrefix + "SqlWmiManagement";

        /// <summary>
        /// Namespace chain. Example: ServerTypeName becomes
        /// "Microsoft.SqlServer.Management.Smo.Server" and ManagedComputerTypeName becomes
        /// "Microsoft.SqlServer.Management.Smo.Wmi.ManagedComputer".
        /// </summary>
        private const string BaseNamespace = AssemblyNamePrefix + "Management.";
        private const string CommonNamespace = BaseNamespace + "Common.";
        private const string SmoNamespace = BaseNamespace + "Smo.";
        private const string SmoWmiNamespace = SmoNamespace + "Wmi.";

        private const string ServerTypeName = SmoNamespace + "Server";
        private const string ServerInstanceNamePropertyName = "InstanceName";
        private const string ServerSettingsPropertyName = "Settings";
        private const string ServerConfigurationPropertyName = "Configuration";
        private const string ServerConnectionContextPropertyName = "ConnectionContext";
        private const string AlterServerMethodName = "Alter";

        /// <summary>
        /// ServerConnection sits in the Common namespace but is resolved from the ConnectionInfo
        /// assembly, not from Smo.
        /// </summary>
        private const string ServerConnectionTypeName = CommonNamespace + "ServerConnection";
        private const string DisconnectMethodName = "Disconnect";
        private const string NonPooledConnectionPropertyName = "NonPooledConnection";

        private const string SettingsTypeName = SmoNamespace + "Settings";
        private const string SettingsLoginModePropertyName = "LoginMode";

        private const string ConfigurationTypeName = SmoNamespace + "Configuration";
        private const string ConfigurationRemoteAccessPropertyName = "RemoteAccess";

        private const string ConfigPropertyTypeName = SmoNamespace + "ConfigProperty";
        private const string ConfigPropertyConfigValuePropertyName = "ConfigValue";

        /// <summary>
        /// The enum lives in the Smo namespace, but GetTypes resolves it from the SqlEnum assembly.
        /// </summary>
        private const string ServerLoginModeTypeName = SmoNamespace + "ServerLoginMode";
        private const string ServerLoginModeIntegratedValueName = "Integrated";
        private const string ServerLoginModeMixedValueName = "Mixed";

        private const string FailedOperationExceptionTypeName = SmoNamespace + "FailedOperationException";

        private const string ManagedComputerTypeName = SmoWmiNamespace + "ManagedComputer";
        private const string ManagedComputerServicesPropertyName = "Services";
        private const string ManagedComputerServerInstancesPropertyName = "ServerInstances";
        private const string ManagedComputerConnectionSettingsPropertyName = "ConnectionSettings";

        private const string ServiceTypeName = SmoWmiNamespace + "Service";
        private const string ServiceTypePropertyName = "Type";
        private const string ServiceNamePropertyName = "Name";
        private const string ServiceDisplayNamePropertyName = "DisplayName";
        private const string ServiceStartModePropertyName = "StartMode";
        private const string ServiceServiceStatePropertyName = "ServiceState";
        private const string ServiceStartupParametersPropertyName = "StartupParameters";
        private const string AlterServiceMethodName = "Alter";
        private const string StartServiceMethodName = "Start";
        private const string StopServiceMethodName = "Stop";
        private const string RefreshServiceMethodName = "Refresh";
        private const string ResumeServiceMethodName = "Resume";

        private const string ServiceCollectionTypeName = SmoWmiNamespace + "ServiceCollection";
        private const string ServiceCollectionCountPropertyName = "Count";
        /// <summary>
        /// Item is the name that reflection sees for a C# indexer, so it is bound with an int
        /// parameter list in GetMembers.
        /// </summary>
        private const string ServiceCollectionItemPropertyName = "Item";

        private const string ManagedServiceTypeTypeName = SmoWmiNamespace + "ManagedServiceType";
        private const string ManagedServiceTypeSqlBrowserValueName = "SqlBrowser";
        private const string ManagedServiceTypeSqlServerValueName = "SqlServer";

        private const string ServiceStartModeTypeName = SmoWmiNamespace + "ServiceStartMode";
        private const string ServiceStartModeAutoValueName = "Auto";
        private const string ServiceStartModeBootValueName = "Boot";
        private const string ServiceStartModeDisabledValueName = "Disabled";
        private const string ServiceStartModeManualValueName = "Manual";
        private const string ServiceStartModeSystemValueName = "System";

        private const string ServiceStateTypeName = SmoWmiNamespace + "ServiceState";
        private const string ServiceStateContinuePendingValueName = "ContinuePending";
        private const string ServiceStatePausedValueName = "Paused";
        private const string ServiceStatePausePendingValueName = "PausePending";
        private const string ServiceStateStoppedValueName = "Stopped";
        private const string ServiceStateStopPendingValueName = "StopPending";
        private const string ServiceStateRunningValueName = "Running";
        private const string ServiceStateStartPendingValueName = "StartPending";
        private const string ServiceStateUnknownValueName = "Unknown";

        private const string ServerInstanceTypeName = SmoWmiNamespace + "ServerInstance";
        /// <summary>
        /// This is Name, unlike the Server type's InstanceName.
        /// </summary>
        private const string ServerInstanceInstanceNamePropertyName = "Name";
        private const string ServerInstanceParentPropertyName = "Parent";
        private const string ServerInstanceServerProtocolsPropertyName = "ServerProtocols";

        private const string ServerProtocolTypeName = SmoWmiNamespace + "ServerProtocol";
        private const string ServerProtocolIsEnabledPropertyName = "IsEnabled";
        private const string AlterServerProtocolMethodName = "Alter";

        private const string ServerProtocolCollectionTypeName = SmoWmiNamespace + "ServerProtocolCollection";
        private const string ServerProtocolCollectionContainsMethodName = "Contains";
        private const string ServerProtocolCollectionItemPropertyName = "Item";

        private const string WmiConnectionInfoTypeName = SmoWmiNamespace + "WmiConnectionInfo";
        private const string WmiConnectionInfoProviderArchitecturePropertyName = "ProviderArchitecture";

        private const string ProviderArchitectureTypeName = SmoWmiNamespace + "ProviderArchitecture";
        private const string ProviderArchitectureDefaultValueName = "Default";
        /// <summary>
        /// The lowercase "bit" must match the enum member names exactly, because Enum.Parse is
        /// case-sensitive here.
        /// </summary>
        private const string ProviderArchitectureUse32BitValueName = "Use32bit";
        private const string ProviderArchitectureUse64BitValueName = "Use64bit";

        /// <summary>
        /// Fill FullAssemblyNameFormat together with the assembly name and version. The culture and
        /// token stay the same for all five assemblies.
        /// </summary>
        private const string AssemblyCulture = "neutral";
        private const string AssemblyPublicKeyToken = "89845dcd8080cc91";
        private const string FullAssemblyNameFormat = "{0}, Version={1}, Culture={2}, PublicKeyToken={3}";

        /// <summary>
        /// Candidate versions for the switch and the fallback chain in LoadAssemblies. Only the 9
        /// entry carries a nonzero build part, and it is used with the Smo name.
        /// </summary>
        private static readonly Version s_AssemblyVersion2005 = new Version(9, 0, 242, 0);
        private static readonly Version s_AssemblyVersion2008 = new Version(10, 0, 0, 0);
        private static readonly Version s_AssemblyVersion2012 = new Version(11, 0, 0, 0);
        private static readonly Version s_AssemblyVersion2014 = new Version(12, 0, 0, 0);
        private static readonly Version s_AssemblyVersion2016 = new Version(13, 0, 0, 0);
        private static readonly Version s_AssemblyVersion2017 = new Version(14, 0, 0, 0);

        /// <summary>
        /// Set by LoadAssemblies. s_WmiAssembly sets the version that the other four must share.
        /// </summary>
        private static Assembly s_ConnectionInfoAssembly;
        private static Assembly s_SmoAssembly;
        private static Assembly s_SqlEnumAssembly;
        private static Assembly s_WmiAssembly;
        private static Assembly s_WmiEnumAssembly;

        /// <summary>
        /// Each Type field below pairs with the cached members and boxed enum values resolved from
        /// it. All are written only during Initialize.
        /// </summary>
        private static Type s_ServerType;
        private static ConstructorInfo s_ServerConstructorFromServerConnection;
        private static ConstructorInfo s_ServerConstructorFromServerInstanceName;
        private static PropertyInfo s_ServerInstanceNameProperty;
        private static PropertyInfo s_ServerSettingsProperty;
        private static PropertyInfo s_ServerConfigurationProperty;
        private static PropertyInfo s_ServerConnectionContextProperty;
        private static MethodInfo s_AlterServerMethod;

        private static Type s_ServerConnectionType;
        private static ConstructorInfo s_ServerConnectionConstructor;
        private static MethodInfo s_DisconnectMethod;
        private static PropertyInfo s_NonPooledConnectionPropertyProperty;

        private static Type s_SettingsType;
        private static PropertyInfo s_SettingsLoginModeProperty;

        private static Type s_ConfigurationType;
        private static PropertyInfo s_ConfigurationRemoteAccessProperty;

        private static Type s_ConfigPropertyType;
        private static PropertyInfo s_ConfigPropertyConfigValueProperty;

        private static Type s_ServerLoginModeType;
        private static object s_ServerLoginModeIntegrated;
        private static object s_ServerLoginModeMixed;

        private static Type s_FailedOperationExceptionType;

        private static Type s_ManagedComputerType;
        private static ConstructorInfo s_ManagedComputerConstructor;
        private static PropertyInfo s_ManagedComputerServicesProperty;
        private static PropertyInfo s_ManagedComputerServerInstancesProperty;
        private static PropertyInfo s_ManagedComputerConnectionSettingsProperty;

        private static Type s_ServiceType;
        private static PropertyInfo s_ServiceTypeProperty;
        private static PropertyInfo s_ServiceNameProperty;
        private static PropertyInfo s_ServiceDisplayNameProperty;
        private static PropertyInfo s_ServiceStartModeProperty;
        private static PropertyInfo s_ServiceServiceStateProperty;
        private static PropertyInfo s_ServiceStartupParametersProperty;
        private static MethodInfo s_AlterServiceMethod;
        private static MethodInfo s_StartServiceMethod;
        private static MethodInfo s_StopServiceMethod;
        private static MethodInfo s_RefreshServiceMethod;
        private static MethodInfo s_ResumeServiceMethod;

        private static Type s_ServiceCollectionType;
        private static PropertyInfo s_ServiceCollectionCountProperty;
        private static PropertyInfo s_ServiceCollectionItemProperty;

        private static Type s_ManagedServiceTypeType;
        private static object s_ManagedServiceTypeSqlBrowser;
        private static object s_ManagedServiceTypeSqlServer;

        private static Type s_ServiceStartModeType;
        private static object s_ServiceStartModeAuto;
        private static object s_ServiceStartModeBoot;
        private static object s_ServiceStartModeDisabled;
        private static object s_ServiceStartModeManual;
        private static object s_ServiceStartModeSystem;

        private static Type s_ServiceStateType;
        private static object s_ServiceStateContinuePending;
        private static object s_ServiceStatePaused;
        private static object s_ServiceStatePausePending;
        private static object s_ServiceStateRunning;
        private static object s_ServiceStateStartPending;
        private static object s_ServiceStateStopped;
        private static object s_ServiceStateStopPending;
        private static object s_ServiceStateUnknown;

        private static Type s_ServerInstanceType;
        private static PropertyInfo s_ServerInstanceInstanceNameProperty;
        private static PropertyInfo s_ServerInstanceServerProtocolsProperty;
        private static PropertyInfo s_ServerInstanceParentProperty;

        private static Type s_ServerProtocolType;
        private static PropertyInfo s_ServerProtocolIsEnabledProperty;
        private static MethodInfo s_AlterServerProtocolMethod;

        private static Type s_ServerProtocolCollectionType;
        private static MethodInfo s_ServerProtocolCollectionContainsMethod;
        private static PropertyInfo s_ServerProtocolCollectionItemProperty;

        private static Type s_WmiConnectionInfoType;
        private static PropertyInfo s_WmiConnectionInfoProviderArchitectureProperty;

        private static Type s_ProviderArchitectureType;
        private static object s_ProviderArchitectureDefault;
        private static object s_ProviderArchitectureUse32Bit;
        private static object s_ProviderArchitectureUse64Bit;

        /// <summary>
        /// Becomes true only after all three setup steps have finished.
        /// </summary>
        private static bool s_Initialized;

        /// <summary>
        /// Lock object used only by Initialize.
        /// </summary>
        private static readonly object s_SyncRoot = new object();
        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName(typeof(SqlServerReflectionHelper)));

        /// <summary>
        /// The runtime runs this once, before the first access to any static member. If Initialize
        /// throws, the type becomes unusable, and every later access throws
        /// TypeInitializationException.
        /// </summary>
        static SqlServerReflectionHelper()
        {
            Initialize();
        }
    }
}
