/*
 * Builds a DataServerServiceClient for the public data service address of one host and forwards
 * two requests to it: reading the server's identification and loading the data of DataSourceHost
 * items for a given data vault server.
 */
using System;
using System.Data;
using Mivotor.Chromeleon.Data.Common;
using JetBrains.Annotations;

namespace Mivotor.Chromeleon.Data.DataServiceClient
{
    /// <summary>
    /// This class implements some frequently used client requests to the Open Data Server
    /// </summary>
    public sealed class OpenDataServerServiceClient
    {
        private readonly DataServerServiceClient m_DataServerServiceClient;

        /// <summary>
        /// Only the Uri's DnsSafeHost is used; a null Uri throws NullReferenceException in the
        /// constructor initializer before any check can run.
        /// </summary>
        [UsedImplicitly]
        public OpenDataServerServiceClient(Uri dataVaultUri) : this(dataVaultUri.DnsSafeHost)
        {
        }

        public OpenDataServerServiceClient(string dnsSafeHostName)
        {
            var address = DataServiceAddressBuilder.GetPublicAddress(dnsSafeHostName);
            m_DataServerServiceClient = new DataServerServiceClient(address);
        }

        public DataItemInfo GetServerIdentification()
        {
            return m_DataServerServiceClient.GetServerIdentification();
        }

        public DataSet LoadData(Guid dataVaultServerId)
        {
            return m_DataServerServiceClient.LoadData(dataVaultServerId, ItemTypeCollection.KnownTypes[typeof(DataSourceHost)].ItemTypeId);
        }
    }
}
