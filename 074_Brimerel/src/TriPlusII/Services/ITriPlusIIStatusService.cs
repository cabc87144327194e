/*
 * WCF contract with a single operation, GetStatus, that returns TriPlusIIStatusData.
 */
using System.ServiceModel;

namespace Brimerel.TriPlusII.Services
{
    [ServiceContract(Namespace = "Brimerel.TriPlusII.Services")]
    public interface ITriPlusIIStatusService
    {
        [OperationContract]
        TriPlusIIStatusData GetStatus();
    }
}
