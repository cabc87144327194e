using System;
using System.ServiceModel;
using Mivotor.Chromeleon.Common.Scheduler;
using Mivotor.Chromeleon.Common.Scheduler.AuditTrail;

namespace Mivotor.Chromeleon.AdminServices.Scheduler
{
  /// <summary>
  /// The WCF host of the scheduler server. Its operations (<see cref="SchedulerServerBase"/>) reach the scheduler
  /// through the host of the call: the task engine, its audit trail, the scheduler settings and the buffer of audit
  /// trail responses. The hosts of all certificate versions share the engine the scheduler service started
  /// (<see cref="Start"/>).
  /// </summary>
  internal sealed class SchedulerServiceHost : ServiceHost, ISchedulerWcfHost
  {
    private static readonly object s_Sync = new object();
    private static TaskEngine s_TaskEngine;
    private static SettingsManager s_SettingsManager;
    private static AuditTrailResponseBuffer s_AuditTrailResponseBuffer;

    private readonly TaskEngine m_TaskEngine;
    private readonly SettingsManager m_SettingsManager;
    private readonly AuditTrailResponseBuffer m_AuditTrailResponseBuffer;

    public SchedulerServiceHost(bool unitTest, Type serviceType, params Uri[] baseAddresses)
      : base(serviceType, baseAddresses)
    {
      lock (s_Sync)
      {
        if (s_TaskEngine == null || s_TaskEngine.IsInTestMode != unitTest)
        {
          throw new InvalidOperationException("The scheduler's task engine is not running.");
        }
        m_TaskEngine = s_TaskEngine;
        m_SettingsManager = s_SettingsManager;
        m_AuditTrailResponseBuffer = s_AuditTrailResponseBuffer;
      }
    }

    public IInstrumentTaskScheduleEngine TaskEngine
    {
      get { return m_TaskEngine; }
    }

    public IAuditTrailAdministration AuditTrailAdministrator
    {
      get { return m_TaskEngine.AuditTrailAdministrator; }
    }

    public IAuditTrailLogger AuditTrailLogger
    {
      get { return m_TaskEngine.AuditTrail; }
    }

    public SettingsManager SettingsManager
    {
      get { return m_SettingsManager; }
    }

    public AuditTrailResponseBuffer AuditTrailResponseBuffer
    {
      get { return m_AuditTrailResponseBuffer; }
    }

    /// <summary>
    /// Creates and starts the task engine the hosts serve; a changed audit trail expiry of the settings goes to the
    /// engine's audit trail.
    /// </summary>
    internal static void Start(bool unitTest)
    {
      lock (s_Sync)
      {
        if (s_TaskEngine != null)
        {
          return;
        }
        var engine = new TaskEngine(unitTest);
        var settings = new SettingsManager();
        settings.PropertyChanged += (sender, e) => ((SchedulerAuditTrail)engine.AuditTrail).AuditTrailExpiry = settings.AuditTrailExpiry;
        engine.Start();
        s_SettingsManager = settings;
        s_AuditTrailResponseBuffer = new AuditTrailResponseBuffer();
        s_TaskEngine = engine;
      }
    }

    /// <summary>
    /// Stops and disposes the task engine; the hosts must be closed before.
    /// </summary>
    internal static void Stop()
    {
      lock (s_Sync)
      {
        if (s_TaskEngine == null)
        {
          return;
        }
        try
        {
          s_TaskEngine.Stop();
        }
        finally
        {
          s_TaskEngine.Dispose();
          s_AuditTrailResponseBuffer.Dispose();
          s_TaskEngine = null;
          s_SettingsManager = null;
          s_AuditTrailResponseBuffer = null;
        }
      }
    }
  }
}
