// Service contract of the transaction package execution service; no file declared it. 061's
// TxpExecutionService implements it and TxpExecutionServiceClient calls it.
using System.ServiceModel;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;

namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Services
{
    [ServiceContract]
    public interface ITxpExecutionService
    {
        [OperationContract]
        TxpExecutionServiceResult Execute(TxpExecutionServiceCommand command);
    }
}
