/*
 * Pairs a raw file client with the DataVault name it serves and whether the request was
 * redirected. The constructor rejects a null client and a null or empty name, and only the
 * constructor sets the values.
 */
using System;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.Exceptions;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Stores relevant information about a DataVault managed and requested by this client application.
    /// </summary>
    internal class RawFileClientIdent
    {
        public RawFileClientIdent(IRawFileClient client, string dataVaultName, bool redirected)
        {
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }

            // An empty name is rejected as well as null, so DataVaultName is never empty.
            if (string.IsNullOrEmpty(dataVaultName))
            {
                throw new StringArgumentNullOrEmptyException("dataVaultName");
            }

            Client = client;
            DataVaultName = dataVaultName;
            Redirected = redirected;
        }

        public IRawFileClient Client { get; private set; }

        public string DataVaultName { get; private set; }

        public bool Redirected { get; private set; }
    }
}
