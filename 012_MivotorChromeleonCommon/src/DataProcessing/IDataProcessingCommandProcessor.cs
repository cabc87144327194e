/*
 * Same two operations as the service contract, without WCF attributes: asynchronous execution and
 * cancellation.
 */
using System.Threading.Tasks;

namespace Mivotor.Chromeleon.Common.DataProcessing
{
    public interface IDataProcessingCommandProcessor
    {
        Task<DataProcessingResult> ExecuteCommandAsync(DataProcessingCommand command);
        void CancelCommand(DataProcessingCommand command);
    }
}
