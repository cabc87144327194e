/*
 * Describes one data item's discovery publication. It holds the published name, the base and
 * relative address and the discovery access copied from a parameter object, and builds a
 * ServiceInfo record whose service data carries the item's Guid. ThrowIfDuplicatePublicationsFound
 * reads all published services of the same discovery type. It raises DuplicatePublicationException
 * when the same name and address carry a different Guid, or when the item's Guid appears under
 * another name or address. Duplicate errors can be written to the station admin audit trail, and
 * unpublishing can be attempted with any failure ignored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using Mivotor.Chromeleon.Common.UserManagement.AuditTrail;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Common.Utilities;
using log4net;
using Addressing = Mivotor.Chromeleon.Data.Common.Addressing;

namespace Mivotor.Chromeleon.Data.Server
{
    internal partial class DataServiceHostInfoProvider : IDataServiceHostInfoProvider, IServiceInfoProvider, IDifferentServiceInfoProvider
    {
        private readonly string m_BaseAddress;
        private readonly IDataItemInfo m_DataItemInfo;
        private readonly string m_RelativeAddress;
        private bool m_DuplicateAlreadyLogged;

        /// <summary>
        /// Copies the values from the parameter object; the three backing fields are readonly, so
        /// the data item and both address parts stay fixed for the lifetime of this provider.
        /// </summary>
        public DataServiceHostInfoProvider(DataServiceInfoProviderParams dataServiceInfoParams)
        {
            m_DataItemInfo = dataServiceInfoParams.DataItemInfo;
            m_BaseAddress = dataServiceInfoParams.BaseAddress;
            m_RelativeAddress = dataServiceInfoParams.RelativeAddress;
            DiscoveryAccess = dataServiceInfoParams.DiscoveryAccess;
            PublishedName = dataServiceInfoParams.PublishedName;
            DiscoveryServiceType = dataServiceInfoParams.DiscoveryServiceType;
        }

        #region Implementation of IDataServiceHostInfoProvider

        /// <summary>
        /// Returns the full address built from the base address and the relative address
        /// </summary>
        public string Address
        {
            get
            {
                return Addressing.CreateFullAddress(m_BaseAddress, m_RelativeAddress);
            }
        }

        public IDiscoveryAccess DiscoveryAccess { get; private set; }

        public string PublishedName { get; private set; }

        public ServiceType DiscoveryServiceType { get; private set; }

        /// <summary>
        /// Overload for callers without a database access choice; it forwards AccessDb.False to the
        /// two-argument version.
        /// </summary>
        public ServiceInfo CreateDiscoveryServiceInfo(DataServiceHost.PublishAction registered)
        {
            return CreateDiscoveryServiceInfo(registered, DataServiceHost.AccessDb.False);
        }

        private void TryUnpublishCurrentHostInfo()
        {
            try
            {
                // Any exception from Unpublish is swallowed, so callers can attempt to remove the
                // publication without handling a failure.
                Unpublish();
            }
            catch
            {
                // cancel silently
            }
        }

        public ServiceInfo CreateDiscoveryServiceInfo(DataServiceHost.PublishAction registered, DataServiceHost.AccessDb accessDb)
        {
            // The service data is a single Guid element holding the data item Id;
            // ThrowIfDuplicatePublicationsFound reads this same element name back from other
            // publications.
            XElement serviceData = new XElement(XName.Get("Guid"), DataItemInfo.Id);
            // Registered is true only for PublishAction.Online, and the org unit is the default of
            // the discovery source, so DiscoveryAccess and its Source must be non-null here or the
            // call throws.
            var result = new ServiceInfo(PublishedName, Address, serviceData)
            {
                Registered = IsRegistered(registered),
                OrgUnit = DiscoveryAccess.Source.DefaultOrgUnit
            };
            
            return result;
        }

        public void Publish(DataServiceHost.PublishAction registered, DataServiceHost.AccessDb accessDb, DataServiceHost.PublishSync synchronous)
        {
            // Passes this instance as the last argument to the four-argument Publish overload;
            // other providers reuse the same publishing path by passing themselves there instead.
            Publish(registered, accessDb, synchronous, this);
        }

        #endregion

        #region Private/Internal - fields, properties, functions

        /// <summary>
        /// Exposes the shared static logger to the other members of this partial class.
        /// </summary>
        protected static ILog Log
        {
            get
            {
                return s_Log;
            }
        }

        /// <summary>
        /// Gets the data item information.
        /// </summary>
        /// <value>The data item information.</value>
        IDataItemInfo DataItemInfo
        {
            get
            {
                return m_DataItemInfo;
            }
        }

        /// <summary>
        /// True only for PublishSync.Asynchronous; any other PublishSync value yields false.
        /// </summary>
        private static bool DoPublishAsync(DataServiceHost.PublishSync synchronous)
        {
            return synchronous == DataServiceHost.PublishSync.Asynchronous;
        }
        
        /// <summary>
        /// Internal and static so DataVaultServerServiceInfoProvider maps PublishAction the same
        /// way; only Online gives true, and every other action counts as not registered.
        /// </summary>
        internal static bool IsRegistered(DataServiceHost.PublishAction registered)
        {
            return registered == DataServiceHost.PublishAction.Online;
        }

        private static void PublishSuccessHandler()
        {
        }

        /// <summary>
        /// Logs under the published name, passing Environment.StackTrace, which is the stack at the
        /// point this handler runs rather than the exception's own stack, to ExtendedMessage.
        /// </summary>
        private void PublishFailHandler(Exception ex)
        {
            Log.ErrorFormat("[{0}] Publish\r\n{1}", PublishedName, ex.ExtendedMessage(Environment.StackTrace));
        }

        /// <summary>
        /// Scans the discovery registry for conflicts with this item and throws
        /// DuplicatePublicationException on the first one found; it checks nothing when
        /// DataItemInfo or DiscoveryAccess is null or when GetServices returns null.
        /// </summary>
        private void ThrowIfDuplicatePublicationsFound()
        {
            if (DataItemInfo != null)
            {
                Log.DebugFormat("[{0},{1}] ThrowIfDuplicatePublicationsFound Begin", DataItemInfo.Name, DataItemInfo.Id);

                try
                {
                    if (DiscoveryAccess != null)
                    {
                        // Only services of this provider's own discovery type are compared, so
                        // publications of another type never conflict here.
                        ICollection<ServiceInfo> serviceInfos = DiscoveryAccess.GetServices(DiscoveryServiceType);

                        if (serviceInfos != null)
                        {
                            Log.DebugFormat("[{0}] ThrowIfDuplicatePublicationsFound GetServices returned {1} entries", DataItemInfo.Name, serviceInfos.Count);

                            foreach (ServiceInfo serviceInfo in serviceInfos)
                            {
                                // Checked for each entry; with a null PublishedName every entry is
                                // skipped and nothing can throw.
                                if (PublishedName != null)
                                {
                                    XElement serviceData = serviceInfo.ServiceData;
                                    XElement guidNode = serviceData.Element("Guid");

                                    // Entries without a Guid element are only warned about and
                                    // left out of the comparison.
                                    if (guidNode == null)
                                    {
                                        DataException innerException = new DataException(ErrorMessages.NoIdInDiscoveryInfo);

                                        Log.WarnFormat("[{0}] ThrowIfDuplicatePublicationsFound\r\n{1}", serviceInfo.Name, innerException.ShortMessage());
                                    }
                                    else
                                    {
                                        string guidString = guidNode.Value;
                                        Guid guid;

                                        // Guid text that cannot be parsed makes the Guid
                                        // constructor throw; that entry is logged and skipped with
                                        // continue instead of ending the whole scan.
                                        try
                                        {
                                            guid = new Guid(guidString);
                                        }
                                        catch (Exception ex)
                                        {
                                            var innerException = new DataException(ErrorMessages.NoValidIdInDiscoveryInfo, ex);

                                            Log.WarnFormat("[{0}] ThrowIfDuplicatePublicationsFound\r\n{1}", serviceInfo.Name, innerException.ShortMessage());
                                            continue;
                                        }

                                        // Names compare case-insensitively and addresses through
                                        // AreAddressesMatching; for example, a published
                                        // "HOST/Vault" at the same URI as this item's "host/vault"
                                        // is treated as the same publication.
                                        if (string.Equals(serviceInfo.Name, PublishedName, StringComparison.OrdinalIgnoreCase) &&
                                            AreAddressesMatching(serviceInfo.Address, Address))
                                        {
                                            // Same name and address with the same Guid is this
                                            // item's own publication and is accepted; a different
                                            // Guid means another item already holds that name and
                                            // address.
                                            if (guid != DataItemInfo.Id)
                                            {
                                                Log.ErrorFormat("[{0}] Service name found with different ID ({1},{2})",
                                                                DataItemInfo.Name, DataItemInfo.Id, guid);

                                                // DataServer publications use the server-specific
                                                // message text and every other type uses the data
                                                // vault text; the format arguments are the name,
                                                // this item's Id and the conflicting Guid.
                                                string errorMessage = (DiscoveryServiceType == ServiceType.DataServer)
                                                                          ? Server.Properties.Resource
                                                                                .ErrorDuplicateDataVaultServerName
                                                                          : Server.Properties.Resource
                                                                                .ErrorDuplicateDataVaultName;
                                                string message = string.Format(CultureInfo.CurrentCulture, errorMessage,
                                                                               PublishedName,
                                                                               DataItemInfo.Id, guid);

                                                throw new DuplicatePublicationException(message);
                                            }
                                        }
                                        else
                                        {
                                            // This branch runs when the name or the address
                                            // differs, so this item's Guid under another name, or
                                            // under the same name at another address, is reported
                                            // as the same ID used for a different service name.
                                            if (guid == DataItemInfo.Id)
                                            {
                                                Log.ErrorFormat("[{0}] Same ID found for different service name ({1},{2})",
                                                                DataItemInfo.Name, serviceInfo.Name, guid);

                                                string errorMessage = (DiscoveryServiceType == ServiceType.DataServer)
                                                                          ? Server.Properties.Resource
                                                                                .ErrorDuplicateDataVaultServerId
                                                                          : Server.Properties.Resource
                                                                                .ErrorDuplicateDataVaultId;

                                                // Here the format arguments are this item's
                                                // published name, the other entry's name and the
                                                // shared Guid.
                                                string message = string.Format(CultureInfo.CurrentCulture, errorMessage,
                                                                               PublishedName, serviceInfo.Name, guid);

                                                throw new DuplicatePublicationException(message);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            Log.DebugFormat("[{0}] ThrowIfDuplicatePublicationsFound done - because there are no service infos published.", DataItemInfo.Name);
                        }
                    }
                    else
                    {
                        Log.ErrorFormat("[{0}] ThrowIfDuplicatePublicationsFound Done - because there is no discovery access available.", DataItemInfo.Name);
                    }
                }
                catch (DataException ex)
                {
                    // A DataException raised during the scan is logged and the method then returns
                    // normally; exceptions of other types leave the method.
                    Log.ErrorFormat("[{0}] RemoveDuplicatePublications\r\n{1}", DataItemInfo.Name, ex.ShortMessage());
                }
                Log.DebugFormat("[{0}] RemoveDuplicatePublications End", DataItemInfo.Name);
            }
            else
            {
                Log.DebugFormat("[NULL] RemoveDuplicatePublications Done - because  dataitem info was NULL.");
            }
        }

        /// <summary>
        /// Writes a duplicate publication error to the Station admin audit trail of the named org
        /// unit and reports the outcome as a bool instead of throwing.
        /// </summary>
        private bool TryLogDuplicatePublicationToStationAuditTrail(DuplicatePublicationException e, string orgUnitName)
        {
            try
            {
                OrgUnit orgUnit = LogonData.TryGetOrgUnit(orgUnitName);
                // When the org unit name cannot be resolved to an OrgUnit, the record goes to the
                // computer's default org unit.
                Guid tenantId = (orgUnit != null) ? orgUnit.Id : LogonData.ComputerDefaultOrgUnitId;
                var slot = new AdminAuditTrailSlot("Station", tenantId);
                var entry = new AdminAuditTrailRecord(true)
                    {
                            AdditionalInformation = e.Message,
                            Operation = Server.Properties.Resource.DiscoveryPublishingErrorOperation,
                            AffectedObject = PublishedName,
                            Application = "ChromeleonDataVaultServer",
                            ServerHostName = System.Net.Dns.GetHostName()
                    };
                // True is returned only after AddRecord completed without throwing.
                AdminAuditTrail.AddRecord(slot, entry, null, true, true);
                return true;
            }
            catch (Exception ex)
            {
                // Any exception from the lookup, the record creation or the write is logged
                // together with the duplicate message and yields false.
                Log.ErrorFormat("TryLogDuplicatePublicationToStationAuditTrail\r\nFailed to add station audit trail entry of duplicate publication error '{1}', because of {0} ", ex.Message, e.Message);
            }

            return false;
        }

        /// <summary>
        /// Parses both strings as URIs and compares them with UriHelper.IsUriMatch; a null,
        /// relative or malformed address makes the Uri constructor throw, which is logged and
        /// counted as not matching.
        /// </summary>
        private bool AreAddressesMatching(string address1, string address2)
        {
            try
            {
                return UriHelper.IsUriMatch(new Uri(address1), new Uri(address2));
            }
            catch (Exception ex)
            {
                Log.Error("Unexpected error when comparing service addresses.", ex);

                return false;
            }
        }

        /// <summary>
        /// Logger named from the short form of this type's name and shared by all instances.
        /// </summary>
        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName(typeof(DataServiceHostInfoProvider)));
        #endregion
    }
}
