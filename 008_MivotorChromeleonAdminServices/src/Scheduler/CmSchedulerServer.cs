using System.ServiceModel;

namespace Mivotor.Chromeleon.AdminServices.Scheduler
{
  /// <summary>
  /// The service the scheduler's WCF hosts serve (administration, instruments and console endpoints): the operations
  /// of <see cref="SchedulerServerBase"/> on the task engine of the host that received the call.
  /// </summary>
  [ServiceBehavior(
    InstanceContextMode = InstanceContextMode.PerCall,
    ConcurrencyMode = ConcurrencyMode.Multiple,
    UseSynchronizationContext = false,
    IncludeExceptionDetailInFaults = true)]
  public class CmSchedulerServer : SchedulerServerBase
  {
  }
}
