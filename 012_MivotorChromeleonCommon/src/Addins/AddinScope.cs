// Written from the callers in 063 (the report manager's add-in scope) and IAddinScope's contract.
using System;
using System.IO;
using log4net;
using Mono.Addins;

namespace Mivotor.Chromeleon.Common.Addins
{
    /// <summary>
    /// The add-in infrastructure of a process: Initialize starts Mono.Addins on a configuration directory (the first
    /// one given stays) and, when asked, updates the add-in registry from the add-ins installed there; the add-ins'
    /// loads and load errors go to the log. Disposing the scope that started the infrastructure shuts it down.
    /// </summary>
    public class AddinScope : IAddinScope
    {
        private readonly ILog m_Log;
        private bool m_Started;
        private bool m_Disposed;

        public AddinScope(ILog log)
        {
            if (log == null)
            {
                throw new ArgumentNullException(nameof(log));
            }
            m_Log = log;
        }

        public void Initialize(string configurationDirectory, bool updateRegistry)
        {
            if (m_Disposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
            if (!AddinManager.IsInitialized)
            {
                AddinManager.AddinLoaded += OnAddinLoaded;
                AddinManager.AddinLoadError += OnAddinLoadError;
                if (configurationDirectory == null)
                {
                    AddinManager.Initialize();
                }
                else
                {
                    Directory.CreateDirectory(configurationDirectory);
                    AddinManager.Initialize(configurationDirectory);
                }
                m_Started = true;
                if (updateRegistry)
                {
                    m_Log.Info("Update add-in registry");
                    AddinManager.Registry.Update(null);
                }
            }
        }

        private void OnAddinLoaded(object sender, AddinEventArgs args)
        {
            m_Log.InfoFormat("Add-in loaded: {0}", args.AddinId);
        }

        private void OnAddinLoadError(object sender, AddinErrorEventArgs args)
        {
            m_Log.Error(args.Message, args.Exception);
        }

        public void Dispose()
        {
            if (m_Disposed)
            {
                return;
            }
            m_Disposed = true;
            if (m_Started)
            {
                AddinManager.AddinLoaded -= OnAddinLoaded;
                AddinManager.AddinLoadError -= OnAddinLoadError;
                if (AddinManager.IsInitialized)
                {
                    AddinManager.Shutdown();
                }
            }
        }
    }
}
