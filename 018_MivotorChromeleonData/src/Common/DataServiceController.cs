using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Exceptions;
using Mivotor.Chromeleon.Data.Server;
using log4net;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Starts, stops and reaches the data vault server that runs in this process. The server is
    /// part of the data server assembly, which builds on this one: its controller is found by name
    /// when the first item cache starts it. Without that assembly the process has no in-process
    /// server, and the services of remote servers are used only.
    /// </summary>
    internal static class DataServiceController
    {
        private const string ControllerTypeName = "Mivotor.Chromeleon.Data.Server.ServiceHostController, Mivotor.Chromeleon.Data.Server";

        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName(typeof(DataServiceController)));
        private static readonly object s_SyncRoot = new object();
        private static object s_Controller;

        /// <summary>Opens the hosts of the in-process server, if the data server assembly is present.</summary>
        public static void StartService()
        {
            lock (s_SyncRoot)
            {
                Type controllerType = Type.GetType(ControllerTypeName, false);
                if (controllerType == null)
                {
                    s_Log.Info("No in-process data vault server: the data server assembly is not present.");
                    return;
                }

                object controller = controllerType.GetProperty("InternalController", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).GetValue(null, null);
                Invoke(controller, "OpenAllHosts", new object[] { new string[0] });
                s_Controller = controller;
            }
        }

        /// <summary>Closes the hosts of the in-process server.</summary>
        public static void StopService()
        {
            lock (s_SyncRoot)
            {
                if (s_Controller == null)
                {
                    return;
                }

                Invoke(s_Controller, "CloseAllHosts", new object[] { ReasonForClosing.NonServiceProcessStopping });
                s_Controller = null;
            }
        }

        /// <summary>The in-process service of the data vault server.</summary>
        public static IDataService GetInternalServerService()
        {
            return (IDataService)Invoke(Controller, "GetInternalServerService", new object[0]);
        }

        /// <summary>The in-process service of the named data vault.</summary>
        public static IDataSourceService GetInternalDataVaultService(string dataVault)
        {
            return (IDataSourceService)Invoke(Controller, "GetInternalDataVaultService", new object[] { dataVault });
        }

        private static object Controller
        {
            get
            {
                lock (s_SyncRoot)
                {
                    if (s_Controller == null)
                    {
                        throw new DataVaultServiceException(DataVaultError.ServiceError);
                    }
                    return s_Controller;
                }
            }
        }

        private static object Invoke(object controller, string methodName, object[] arguments)
        {
            try
            {
                return controller.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance).Invoke(controller, arguments);
            }
            catch (TargetInvocationException exception)
            {
                ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
                throw;
            }
        }
    }
}
