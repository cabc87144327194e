using System.ServiceModel;
using Mivotor.Chromeleon.Common.TxpCreation.Data.Commands;

namespace Mivotor.Chromeleon.Common.TxpCreation.Services
{
    /// <summary>
    /// Service contract of the transaction package creation service (008's TxpCreationService
    /// implements it; 060's TxpCreationServiceClient calls it).
    /// </summary>
    [ServiceContract]
    public interface ITxpCreationService
    {
        [OperationContract]
        TxpCreationServiceResult ExecuteCommand(TxpCreationServiceCommand command);
    }
}
