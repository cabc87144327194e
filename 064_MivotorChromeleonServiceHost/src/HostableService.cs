using System;
using System.ServiceProcess;

namespace Mivotor.Chromeleon.ServiceHost
{
  /// <summary>
  /// Base class to 'make' certain ServiceBase classes 'hostable' in both service and non-service mode
  /// </summary>
  class HostableService : ServiceBase
  {
    /// <summary>
    /// used in case of StartUp via service control manager
    /// </summary>
    /// <param name="args"></param>
    protected override void OnStart(string[] args)
    {
      RequestAdditionalTime((int)MaxStartDuration.TotalMilliseconds);
      Program.LogInfo(string.Format("{0} starting", (object)ServiceName));
      StartUpImplementation(true, args);
      Program.LogInfo(string.Format("{0} started", (object)ServiceName));
    }

    /// <summary>
    /// used in case of Stop via service control manager
    /// </summary>
    protected override void OnStop()
    {
      Program.LogInfo(string.Format("{0} stopping", (object)ServiceName));
      ShutdownImplementation(true);
      Program.LogInfo(string.Format("{0} stopped", (object)ServiceName));
    }

    /// <summary>
    /// Starts the service in non-service mode
    /// </summary>
    internal void StartService()
    {
      Program.LogInfo(string.Format("{0} starting in non-service mode", (object)ServiceName));
      StartUpImplementation(false, null);
      Program.LogInfo(string.Format("{0} StartUp queued", (object)ServiceName));
    }

    /// <summary>
    /// Stops the service in non-service mode
    /// </summary>
    internal void StopService()
    {
      Program.LogInfo(string.Format("{0} stopping", (object)ServiceName));
      ShutdownImplementation(false);
      Program.LogInfo(string.Format("{0} stopped", (object)ServiceName));
    }

    internal virtual void StartUpImplementation(bool asService, string[] args)
    {
    }

    internal virtual void ShutdownImplementation(bool asService)
    {
    }

    /// <summary>
    /// Five minutes, passed to RequestAdditionalTime as 300000 ms.
    /// </summary>
    protected readonly TimeSpan MaxStartDuration = new TimeSpan(0, 5, 0);
  }
}
