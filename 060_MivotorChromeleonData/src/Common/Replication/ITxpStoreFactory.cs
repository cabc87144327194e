/*
 * Creates the transaction package store for an item id and subfolder name.
 */
using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;

namespace Mivotor.Chromeleon.Data.Common.Replication
{
    internal interface ITxpStoreFactory
    {
        IItemTxpStore CreateStore(TxpItemId itemId, string subFolderName);
    }
}
