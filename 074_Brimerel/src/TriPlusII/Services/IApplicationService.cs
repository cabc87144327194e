/*
 * WCF service contract with start, stop, environment setup and exit operations, each marked
 * OperationContract so clients can call it.
 */
using System.ServiceModel;
using Brimerel.TriPlusII.DataObjects;

namespace Brimerel.TriPlusII.Services
{
    [ServiceContract(Namespace = "Brimerel.TriPlusII.Services")]
    public interface IApplicationService
    {
        [OperationContract]
        bool StartServices();

        [OperationContract]
        void StopServices();

        [OperationContract]
        void SetAppEnvironment(AppEnvironment value);

        [OperationContract]
        void Exit();
    }
}
