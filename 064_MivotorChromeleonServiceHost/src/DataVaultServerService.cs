/*
 * Hosts the data vault server worker as a hostable service and runs its discovery setup on a
 * separate thread. Startup creates the discovery updater, starts a thread that initializes
 * discovery access and subscribes, and then starts the worker synchronously. Shutdown takes both
 * locks, discovery first. It triggers the subscription again, stops the worker (asking the service
 * control manager for extra time when it runs as a service) and always disposes the updater. The
 * worker is created lazily and shared by start, stop and system shutdown.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Mivotor.Chromeleon.Data.Server;


namespace Mivotor.Chromeleon.ServiceHost
{
  class DataVaultServerService : HostableService
  {
    /// <summary>
    /// Created on first use by GetServiceHost and read back with an as-cast.
    /// </summary>
    private object m_DataVaultServerServiceHostContainer;
    /// <summary>
    /// Replaced on each StartUp and read only under m_SyncDiscoveryUpdater.
    /// </summary>
    private object m_DataVaultServerDiscoveryPersistThreadUpdater;

    // We need two different locking mechanism (objects) to avoid a dead lock during main thread and discovery persistent updater thread.
    private readonly object m_SyncDiscoveryUpdater = new object();
    /// <summary>
    /// No path takes these two locks in the reverse order. ShutdownImplementation nests host inside
    /// discovery, while StartUp takes them one after the other.
    /// </summary>
    private readonly object m_SyncServiceHostContainer = new object();

    public DataVaultServerService()
    {
      ServiceName = "ChromeleonDataVaultServer";
      CanStop = true;
      CanShutdown = true;
    }

    /// <summary>
    /// The discovery work runs on its own thread so the worker startup below does not wait for it.
    /// </summary>
    internal override void StartUpImplementation(bool asService, string[] args)
    {
      Stopwatch stopWatch = new Stopwatch();
      stopWatch.Start();

      lock (m_SyncDiscoveryUpdater)
      {
        m_DataVaultServerDiscoveryPersistThreadUpdater = new DataVaultServerDiscoveryPersistThreadUpdater();
      }

      // Initialize Discovery Access instance in a separate thread.
      Thread discoveryInitializer = new Thread(() => InitializeDataVaultDiscoveryPersistThreadUpdater());
      // The thread is not joined. Shutdown still waits for it, because it takes
      // m_SyncDiscoveryUpdater first.
      discoveryInitializer.Start();

      // This timing covers only creating the updater and starting the thread, not the discovery
      // initialization itself.
      stopWatch.Stop();
      Program.LogInfo(string.Format("Initialize and trigger Discovery Access Persistent Thread of Data Vault Server took {0} seconds.", stopWatch.Elapsed.TotalSeconds));

      stopWatch.Reset();
      stopWatch.Start();
      lock (m_SyncServiceHostContainer)
      {
        // Creates the worker on first use and passes it the mode and the SCM arguments.
        DataVaultServerServiceWorker serviceHost = GetServiceHost();
        serviceHost.StartUp(asService, args);
        stopWatch.Stop();
      }
      Program.LogInfo(string.Format("Startup of Data Vault Server Service Host took {0} seconds.", stopWatch.Elapsed.TotalSeconds));
    }

    /// <summary>
    /// Holding the discovery lock across both calls makes a concurrent shutdown wait until
    /// initialization and subscribing finish.
    /// </summary>
    private void InitializeDataVaultDiscoveryPersistThreadUpdater()
    {
      lock (m_SyncDiscoveryUpdater)
      {
        DataVaultServerDiscoveryPersistThreadUpdater dataVaultServerDiscoveryPersistThreadUpdater = GetDiscoveryPersistThreadUpdater();
        dataVaultServerDiscoveryPersistThreadUpdater.InitializeDiscoveryAccess();
        dataVaultServerDiscoveryPersistThreadUpdater.TriggerDiscoveryPersistThreadStartup(true);
      }
    }

    private DataVaultServerDiscoveryPersistThreadUpdater GetDiscoveryPersistThreadUpdater()
    {
      lock (m_SyncDiscoveryUpdater)
      {
        return m_DataVaultServerDiscoveryPersistThreadUpdater as DataVaultServerDiscoveryPersistThreadUpdater;
      }
    }

    internal override void ShutdownImplementation(bool asService)
    {
      lock (m_SyncDiscoveryUpdater)
      {
        lock (m_SyncServiceHostContainer)
        {
          DataVaultServerDiscoveryPersistThreadUpdater dataVaultServerDiscoveryPersistThreadUpdater = null;
          try
          {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            dataVaultServerDiscoveryPersistThreadUpdater = GetDiscoveryPersistThreadUpdater();
            if (dataVaultServerDiscoveryPersistThreadUpdater != null)
            {
              // Passing false runs the same trigger with its timing entries logged.
              dataVaultServerDiscoveryPersistThreadUpdater.TriggerDiscoveryPersistThreadStartup(false);
            }
            stopWatch.Stop();
            Program.LogInfo(string.Format("Shutdown TriggerDiscoveryPersistThreadStartup() of Data Vault Server Service Host took {0} seconds.", stopWatch.Elapsed.TotalSeconds));

            DataVaultServerServiceWorker serviceHost = GetServiceHost();
            TimeSpan stopTimeout = serviceHost.GetStopTimeout();
            // Extra time is requested only under the service control manager and only for a
            // non-zero timeout. For example, 90 seconds becomes a request of 90000 ms.
            if (stopTimeout != TimeSpan.Zero && asService)
            {
                RequestAdditionalTime((int)stopTimeout.TotalMilliseconds);
                Program.LogInfo("Shutdown requested addtional time for Data Vault Server Service Host");
            }
            serviceHost.Stop();
          }
          finally
          {
            // Disposing in finally releases the discovery scope even when stopping the worker
            // throws.
            if (dataVaultServerDiscoveryPersistThreadUpdater != null)
            {
              dataVaultServerDiscoveryPersistThreadUpdater.Dispose();
            }
          }
        }
      }
    }

    /// <summary>
    /// On system shutdown this calls the worker's ShutDown first, then ServiceBase.Stop, which goes
    /// through OnStop and so ShutdownImplementation(true).
    /// </summary>
    protected override void OnShutdown()
    {
      DataVaultServerServiceWorker dataVaultServerServiceWorker = GetServiceHost();
      dataVaultServerServiceWorker.ShutDown();
      Stop();
    }

    /// <summary>
    /// Lazily creates one worker under the host lock, so every caller gets the same instance.
    /// </summary>
    private DataVaultServerServiceWorker GetServiceHost()
    {
      DataVaultServerServiceWorker dataVaultServerServiceWorker;
      lock(m_SyncServiceHostContainer)
      {
        if (m_DataVaultServerServiceHostContainer == null)
        {
          m_DataVaultServerServiceHostContainer = new DataVaultServerServiceWorker();
        }
        dataVaultServerServiceWorker = m_DataVaultServerServiceHostContainer as DataVaultServerServiceWorker;
      }
      return dataVaultServerServiceWorker;
    }
  }
}
