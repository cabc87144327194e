using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;

namespace Mivotor.Chromeleon.Data.Server.Replication
{
  /// <summary>
  /// Task Status container for Sync operation on the Client
  /// </summary>
  public class SyncOperationTaskStatus : OperationTaskStatusBase
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="SyncOperationTaskStatus"/> class.
    /// </summary>
    /// <param name="commandData"><see cref="SyncOperationParams"/></param>
    /// <param name="opTaskid">Identifier of the task.</param>
    public SyncOperationTaskStatus(SyncOperationParams commandData, OperationTaskId opTaskid)
    {
      // attach opStatus
      Status = new OperationStatusResponse
                 {
                   Current = 1,
                   Max = 1,
                   ErrorMessage = string.Empty,
                   OperationStatus = OperationStatus.Done,
                   TaskIdentifier = opTaskid,
                   OriginalUrl = null,
                   XVaultUrl = commandData.ControllerVaultItem
                 };
    }
  }
}
