/*
 * WCF service contract through which callers register an item id.
 */
using System.ServiceModel;

namespace Mivotor.Chromeleon.Data.Common.Replication
{
    [ServiceContract]
    public interface ITxpTrigger
    {
        [OperationContract]
        void Register(TxpItemId itemId);
    }
}
