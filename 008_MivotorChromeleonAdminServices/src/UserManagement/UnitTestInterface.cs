/*
 * Builds user-management modules for tests and forces their pending data to be saved. The XML
 * module is the in-process store, and the proxy variants either wrap such a module or connect to a
 * named computer, so tests can drive the same ICmUserModule interface down either path.
 * SaveDirtyDataOf accepts whatever one of these factories returned and dispatches on its concrete
 * type.
 */
using System;

using Mivotor.Chromeleon.AdminServices.UserManagement.XmlModule;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using Mivotor.Chromeleon.Common.UserManagement;
using Mivotor.Chromeleon.AdminServices.UserManagement.Proxy;

using Mivotor.Chromeleon.Discovery.Client;

namespace Mivotor.Chromeleon.AdminServices.UserManagement
{
    //*****************************************************************************************
    public static class UnitTestInterface
    {
        //-----------------------------------------------------------------------------------------
        public static ICmUserModule CreateXmlModule()
        {
            // Passes true, which is the same as CreateXmlModule(false), because the constructor
            // flag is the inverse of startBackgroundTasks.
            var module = new XmlCmUserModule(true);
            return module;
        }
        //-----------------------------------------------------------------------------------------
        public static ICmUserModule CreateXmlModule(bool startBackgroundTasks)
        {
            var module = new XmlCmUserModule(!startBackgroundTasks);
            return module;
        }
        //-----------------------------------------------------------------------------------------
        public static ICmUserModule CreateProxyModuleAndXmlModule(bool startBackgroundTasks)
        {
            var module = new XmlCmUserModule(!startBackgroundTasks);
            // The proxy wraps the XML module and is what callers get back. Both receive the same
            // background-task choice, inverted for the XML constructor.
            var proxy = new ProxyModule(module, startBackgroundTasks);
            return proxy;
        }
        //-----------------------------------------------------------------------------------------
        public static ICmUserModule CreateStressTestProxyModule(string remoteComputerName = null)
        {
            // When no name is given, a discovery source of the machine factory type supplies its
            // path as the target. Any other factory type falls back to localhost.
            if (String.IsNullOrEmpty(remoteComputerName))
            {
                var source = DiscoveryAccess.Instance.Source;
                if (source.FactoryType == FactoryType.Machine)
                {
                    remoteComputerName = source.Path;
                }
                else
                {
                    remoteComputerName = "localhost";
                }
            }

            var proxy = new ProxyModule(remoteComputerName);
            return proxy;
        }
        //-----------------------------------------------------------------------------------------
        public static int SaveDirtyDataOf(ICmUserModule cmUserModule)
        {
            // The XML check comes first. A proxy built by CreateProxyModuleAndXmlModule is not an
            // XmlCmUserModule, so it is saved through its own DoSaveDirtyData.
            var xmlModule = cmUserModule as XmlCmUserModule;
            if (xmlModule != null)
            {
                return xmlModule.DoSaveDirtyData();
            }

            var proxy = cmUserModule as ProxyModule;
            if (proxy != null)
            {
                return proxy.DoSaveDirtyData();
            }

            // Any other module type, or null, saves nothing and reports 0.
            return 0;
        }
        //-----------------------------------------------------------------------------------------
    }
}
