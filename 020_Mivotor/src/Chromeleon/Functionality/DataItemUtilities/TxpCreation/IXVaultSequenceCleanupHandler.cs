/*
 * Declares two ExecuteRemoveXVaultSequenceCommand overloads, one per command type, each taking the
 * received bytes and returning a TxpCreationServiceResult.
 */
using Mivotor.Chromeleon.Common.TxpCreation.Data.Commands;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.TxpCreation
{
    internal interface IXVaultSequenceCleanupHandler
    {
        TxpCreationServiceResult ExecuteRemoveXVaultSequenceCommand(RemoveXVaultSequenceCommand removeXVaultSequenceCommand, byte[] bytesReceived);

        TxpCreationServiceResult ExecuteRemoveXVaultSequenceCommand(RemoveDownloadedXVaultSequenceCommand removeDownloadedXVaultSequenceCommand, byte[] bytesReceived);
    }
}
