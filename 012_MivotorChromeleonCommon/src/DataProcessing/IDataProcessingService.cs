/*
 * WCF service contract for executing and cancelling commands; both operations take the same
 * DataProcessingCommand type.
 */
using ProtoBuf;
using System.ServiceModel;
using System.Threading.Tasks;

namespace Mivotor.Chromeleon.Common.DataProcessing
{
    /// <summary>
    /// SessionMode.Required makes WCF reject bindings that cannot carry a session.
    /// </summary>
    [ServiceContract(Namespace = "http://www.mivotor.example/namespaces/chromeleon", SessionMode = SessionMode.Required)]
    [ProtoContract]
    public interface IDataProcessingService
    {
        [OperationContract]
        Task<DataProcessingResult> ExecuteCommandAsync(DataProcessingCommand command);

        [OperationContract]
        void CancelCommand(DataProcessingCommand command);
    }
}
