/*
 * Keeps the process-wide list of subscriber hosts and the service types each one subscribes to,
 * and persists that list to a data-contract file under the common application data folder. On
 * first use the static constructor migrates any older per-type XML lists into the current file and
 * then loads it. Each subscriber's subscribed types are stored as XML inside its ServiceData and
 * mirrored in an in-memory cache keyed by subscriber. UpdateSubscriptions merges an incoming
 * subscriber into the list, saves the file, logs the outcome and then runs caller-supplied actions
 * for every type the incoming subscriber named. Access to the list is guarded by locking the list
 * itself, and access to the cache by locking the cache.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Discovery.Client
{
    public static class SubscriptionManager
    {
        /// <summary>
        /// Outcome of merging one subscriber into the list, returned by UpdateSubscriberList and
        /// turned into a log message by LogChange.
        /// </summary>
        private enum UpdateResult
        {
            [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "NoChange",
                Justification = "This is used by the strongly typed resources.")]
            NoChange,

            [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "ItemAdded",
                Justification = "This is used by the strongly typed resources.")]
            ItemAdded,

            [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "ItemRemoved",
                Justification = "This is used by the strongly typed resources.")]
            ItemRemoved,

            [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "ItemChanged",
                Justification = "This is used by the strongly typed resources.")]
            ItemChanged,

            [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals",
                Justification = "This is used by the strongly typed resources.")]
            ItemUpgraded
        }

        /// <summary>
        /// Current subscribers. This list is also the lock object for every read and write of the
        /// list, including the whole static constructor.
        /// </summary>
        private static readonly List<ServiceInfo> m_Subscribers = new List<ServiceInfo>();
        /// <summary>
        /// Subscribed types per subscriber, so they need not be parsed again from the ServiceData
        /// XML. An entry is removed when its subscriber leaves the list or is replaced by an
        /// upgrade.
        /// </summary>
        private static readonly Dictionary<ServiceInfo, IDictionary<ServiceType, bool>> m_SubscribedTypesCache = new Dictionary<ServiceInfo, IDictionary<ServiceType, bool>>();
        /// <summary>
        /// Older storage holds one file per service type, with the type's name put in place of {0}
        /// by string.Format in LoadOldSubscriberData.
        /// </summary>
        private static readonly string m_OldPersistPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            @"Mivotor\Chromeleon\Discovery{0}Subscribers.dat");
        /// <summary>
        /// Intermediate file that is moved to the current path at startup if the current file does
        /// not exist yet and no older per-type data was migrated.
        /// </summary>
        private static readonly string m_TempPersistPath = Path.Combine
            (Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            @"Mivotor\Chromeleon\DiscoverySubscribers73.dat");
        /// <summary>
        /// Current persisted subscriber file, written with m_Serializer as a single
        /// ServiceConnectionInfo.
        /// </summary>
        private static readonly string m_PersistPath = Path.Combine
            (Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            @"Mivotor\Chromeleon\DiscoverySubscriberInfo.dat");
        /// <summary>
        /// Reads the older per-type files, each of which is an XML-serialized list of host names.
        /// </summary>
        private static readonly XmlSerializer m_OldSerializer = new XmlSerializer(typeof(List<string>));
        private static readonly DataContractSerializer m_Serializer = new DataContractSerializer(
            typeof(ServiceConnectionInfo));

        /// <summary>
        /// Subscriber versions at or above these thresholds select newer binding and certificate
        /// versions in the private CreateSubscriberInfo.
        /// </summary>
        private static readonly Version m_VersionWithQueues = new Version("7.2.2");
        private static readonly Version m_VersionWithCompression = new Version("7.2.4");
        private static readonly Version m_VersionWithTls = new Version("7.2.5");

        /// <summary>
        /// XML element under a subscriber's ServiceData that holds one child element per service
        /// type.
        /// </summary>
        private static readonly string m_SubscriptionsTag = "Subscriptions";
        /// <summary>
        /// Attribute on each type element holding "true" or "false".
        /// </summary>
        private static readonly string m_SubscribedTag = "subscribed";

        /// <summary>
        /// Built on first read of EmptySubscriptions and then reused.
        /// </summary>
        private static Dictionary<ServiceType, bool> m_EmptySubscriptions;

        static SubscriptionManager()
        {
            // The older data is loaded first because a successful migration saves to the current
            // file, which LoadSubscriberData then reads back and uses to replace the list.
            lock (m_Subscribers)
            {
                LoadOldSubscriberData();
                LoadSubscriberData();
            }
        }

        private static void LoadSubscriberData()
        {
            try
            {
                // Read errors of other kinds are not caught here and would escape the static
                // constructor.
                string path = m_PersistPath;
                if (File.Exists(path))
                {
                    LogHelper.Log.Info(@"Loading subscriber data.");
                    using (FileStream fs = File.OpenRead(path))
                    {
                        // An empty file leaves the list as it is rather than being treated as a
                        // deserialization error.
                        if (fs.Length > 0)
                        {
                            if (m_Serializer.ReadObject(fs) is ServiceConnectionInfo serviceConnectionInfo)
                            {
                                // Clearing first means the file contents replace whatever
                                // LoadOldSubscriberData already added to the list.
                                m_Subscribers.Clear();
                                m_Subscribers.AddMany(serviceConnectionInfo.Services);
                                LogHelper.Log.InfoFormat(CultureInfo.InvariantCulture, @"Subscribers initialized: {0}",
                                    m_Subscribers.Select(item => item.Name).ToDelimitedString());
                            }
                        }
                    }
                }
            }
            catch (IOException e)
            {
                LogHelper.Log.Error(e);
            }
            catch (XmlException e)
            {
                LogHelper.Log.Error(e);
            }
            catch (SerializationException e)
            {
                LogHelper.Log.Error(e);
            }
        }

        private static void SaveSubscriberData()
        {
            // Takes a copy of the subscribers before writing the file.
            List<ServiceInfo> subscribers = m_Subscribers.SafeToList(true);
            try
            {
                string path = m_PersistPath;
                // FileMode.Create truncates an existing file, so the file always holds exactly the
                // current list.
                using (FileStream fs = File.Open(path, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    var connectionInfo = new ServiceConnectionInfo(ServiceType.Subscriber, subscribers);
                    m_Serializer.WriteObject(fs, connectionInfo);
                }
            }
            catch (Exception e)
            {
                const string msg = "Error saving subscriber list.";
                LogHelper.Log.Error(msg, e);
                // Any failure, including a failure to open the file, is logged and rethrown as a
                // DiscoveryException carrying only the original message.
                throw new DiscoveryException(e.Message);
            }
        }

        private static void LoadOldSubscriberData()
        {
            bool saveRequired = false;
            // Each service type has its own old file. A host that appears in several of them ends
            // up as one subscriber holding all of those types, because the later entries are
            // merged into it.
            foreach (ServiceType type in ServiceInfo.ServiceTypes)
            {
                string path = string.Format(CultureInfo.InvariantCulture, m_OldPersistPath, type);
                try
                {
                    if (File.Exists(path))
                    {
                        LogHelper.Log.Info(@"Loading old subscriber data.");
                        using (FileStream fs = File.OpenRead(path))
                        {
                            if (fs.Length > 0)
                            {
                                if (m_OldSerializer.Deserialize(fs) is List<string> oldSubscribers)
                                {
                                    var subscribedTypes = new Dictionary<ServiceType, bool>
                                    {
                                        {type, true}
                                    };
                                    // Each old host name becomes a subscriber with the queues
                                    // version 7.2.2 that subscribes only to this file's type.
                                    // Example: if host A appears in the files for two types, the
                                    // first file adds A with the first type true. The second entry
                                    // for A has the same host, address and version but different
                                    // types, so UpdateSubscriberList merges them and returns
                                    // ItemChanged.
                                    foreach (ServiceInfo subscriberInfo in oldSubscribers
                                        .Select(item => CreateSubscriberInfo(item, m_VersionWithQueues, subscribedTypes)))
                                    {
                                        if (UpdateSubscriberList(subscriberInfo) != UpdateResult.NoChange)
                                        {
                                            saveRequired = true;
                                        }
                                    }
                                    LogHelper.Log.InfoFormat(CultureInfo.InvariantCulture, @"{0} old subscribers initialized: {1}",
                                        type, m_Subscribers.Select(item => item.Name).ToDelimitedString());
                                }
                            }
                        }
                        // The old file is deleted only when reading it raised no exception. A file
                        // that fails to deserialize stays in place and is read again on the next
                        // start.
                        File.Delete(path);
                    }
                }
                catch (IOException e)
                {
                    LogHelper.Log.Error(e);
                }
                catch (XmlException e)
                {
                    LogHelper.Log.Error(e);
                }
                catch (InvalidOperationException e)
                {
                    LogHelper.Log.Error(e);
                }
            }

            if (saveRequired)
            {
                // This save runs outside the per-file try blocks, so a DiscoveryException from it
                // would escape the static constructor.
                SaveSubscriberData();
            }
            else if (File.Exists(m_TempPersistPath) && !File.Exists(m_PersistPath))
            {
                // migrate from version 7.3
                try
                {
                    File.Move(m_TempPersistPath, m_PersistPath);
                }
                catch (IOException e)
                {
                    LogHelper.Log.Error(e);
                }
                catch (UnauthorizedAccessException e)
                {
                    LogHelper.Log.Error(e);
                }
            }
        }

        /// <summary>
        /// Chooses transport and certificate versions from the subscriber's version. Example: 7.2.5
        /// or higher gives BasicHttpsBindingVersion with certificate V2, 7.2.4 gives
        /// NetTcpCompressionBindingVersion with V1, and 7.2.2 gives NetTcpBindingVersion with V1.
        /// The notification address is then built from the host name and those two versions.
        /// </summary>
        private static ServiceInfo CreateSubscriberInfo(string name, Version version,
            IDictionary<ServiceType, bool> subscribedTypes)
        {
            Addressing.DiscoveryBindingVersions bindingVersions;
            Addressing.CertificateVersions certVersions;
            if (version >= m_VersionWithTls)
            {
                bindingVersions = Addressing.DiscoveryBindingVersions.BasicHttpsBindingVersion;
                certVersions = Addressing.CertificateVersions.V2;
            }
            else
            {
                bindingVersions = version >= m_VersionWithCompression
                    ? Addressing.DiscoveryBindingVersions.NetTcpCompressionBindingVersion
                    : Addressing.DiscoveryBindingVersions.NetTcpBindingVersion;
                certVersions = Addressing.CertificateVersions.V1;
            }
            string address = Addressing.NotificationClientServiceUri(name, certVersions, bindingVersions).ToString();
            var subscriberInfo = new ServiceInfo(name, address, null)
            {
                Registered = true,
                Version = version.ToString(),
                BindingVersions = bindingVersions.ToString(),
                CertificateVersions = certVersions,
                OrgUnit = DiscoveryAccessHelper.GetSource().DefaultOrgUnit
            };
            // Writes the types into the new subscriber's ServiceData XML only. Nothing is cached
            // here, so SubscribedTypes parses them back from the XML until UpdateSubscriberList
            // caches them.
            SetSubscribedTypes(subscriberInfo, subscribedTypes);
            return subscriberInfo;
        }

        /// <summary>
        /// Builds a subscriber from a subscription request. It always uses the queues version, so
        /// the result gets the plain net.tcp binding and certificate V1.
        /// </summary>
        internal static ServiceInfo CreateSubscriberInfo(ServiceSubscriptionInfo subscriptionInfo)
        {
            if (subscriptionInfo == null)
            {
                throw new ArgumentNullException(@"subscriptionInfo");
            }
            return CreateSubscriberInfo(subscriptionInfo.SubscriberHost, m_VersionWithQueues,
                subscriptionInfo.Services);
        }

        /// <summary>
        /// Builds a subscriber at the TLS version, so the result gets the HTTPS binding and
        /// certificate V2. Blank or whitespace names are rejected with ArgumentNullException.
        /// </summary>
        public static ServiceInfo CreateSubscriberInfo(string name, IDictionary<ServiceType, bool> subscribedTypes)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentNullException(@"name");
            }
            return CreateSubscriberInfo(name, m_VersionWithTls, subscribedTypes);
        }

        /// <summary>
        /// Inverse of the request-based CreateSubscriberInfo: pairs the subscriber's name with its
        /// current subscribed types.
        /// </summary>
        internal static ServiceSubscriptionInfo CreateServiceSubscriptionInfo(ServiceInfo subscriberInfo)
        {
            if (subscriberInfo == null)
            {
                throw new ArgumentNullException(@"info");
            }
            var subscriptionInfo = new ServiceSubscriptionInfo(subscriberInfo.Name,
                SubscribedTypes(subscriberInfo));
            return subscriptionInfo;
        }

        /// <summary>
        /// Every service type mapped to false. The same dictionary instance is returned on every
        /// call after the first, so any change a caller makes is seen by later callers. Creation is
        /// not locked.
        /// </summary>
        public static Dictionary<ServiceType, bool> EmptySubscriptions
        {
            get
            {
                if (m_EmptySubscriptions == null)
                {
                    m_EmptySubscriptions = new Dictionary<ServiceType, bool>();
                    foreach (ServiceType type in ServiceInfo.ServiceTypes)
                    {
                        m_EmptySubscriptions.Add(type, false);
                    }
                }
                return m_EmptySubscriptions;
            }
        }

        /// <summary>
        /// Null removes the entry, and any other value adds or replaces it. Callers use null when a
        /// subscriber leaves the list.
        /// </summary>
        private static void CacheSubscribedTypes(ServiceInfo subscriberInfo,
            IDictionary<ServiceType, bool> subscribedTypes)
        {
            lock (m_SubscribedTypesCache)
            {
                if (subscribedTypes == null)
                {
                    m_SubscribedTypesCache.Remove(subscriberInfo);
                }
                else if (!m_SubscribedTypesCache.ContainsKey(subscriberInfo))
                {
                    m_SubscribedTypesCache.Add(subscriberInfo, subscribedTypes);
                }
                else
                {
                    m_SubscribedTypesCache[subscriberInfo] = subscribedTypes;
                }
            }
        }

        private static IDictionary<ServiceType, bool> SubscribedTypesCacheValue(ServiceInfo subscriberInfo)
        {
            IDictionary<ServiceType, bool> result;
            lock (m_SubscribedTypesCache)
            {
                result = m_SubscribedTypesCache.ContainsKey(subscriberInfo)
                    ? m_SubscribedTypesCache[subscriberInfo]
                    : null;
            }
            return result;
        }

        /// <summary>
        /// Returns the cached dictionary itself when there is one, so changes to the result change
        /// the cache. Otherwise it parses the Subscriptions XML into a new dictionary that is not
        /// cached.
        /// </summary>
        public static IDictionary<ServiceType, bool> SubscribedTypes(ServiceInfo subscriberInfo)
        {
            if (subscriberInfo == null)
            {
                throw new ArgumentNullException(@"info");
            }

            IDictionary<ServiceType, bool> result = SubscribedTypesCacheValue(subscriberInfo);
            if (result == null)
            {
                result = new Dictionary<ServiceType, bool>();
                // A subscriber with no Subscriptions element, or with no parsable entries, yields
                // an empty dictionary, never null.
                XElement serviceData = subscriberInfo.ServiceData.Element(m_SubscriptionsTag);
                if (serviceData != null)
                {
                    foreach (ServiceType type in ServiceInfo.ServiceTypes)
                    {
                        XElement element = serviceData.Element(type.ToString());
                        if (element != null)
                        {
                            XAttribute attribute = element.Attribute(m_SubscribedTag);
                            // Only types known to ServiceInfo.ServiceTypes are read. An entry
                            // whose attribute is missing or not a boolean is skipped rather than
                            // treated as false.
                            if (attribute != null && bool.TryParse(attribute.Value, out bool subscribed))
                            {
                                result.Add(type, subscribed);
                            }
                        }
                    }
                }
            }
            return result;
        }

        private static void SetSubscribedTypes(ServiceInfo subscriberInfo, IDictionary<ServiceType, bool> subscribedTypes)
        {
            // Only the first existing Subscriptions element is removed before the new one is
            // appended.
            XElement serviceData = subscriberInfo.ServiceData.Element(m_SubscriptionsTag);
            if (serviceData != null)
            {
                serviceData.Remove();
            }
            // Example: one pair whose value is true produces a Subscriptions element containing an
            // element named after that type, with subscribed="true". A null dictionary produces an
            // empty Subscriptions element.
            var subscriptions = new XElement(m_SubscriptionsTag);
            if (subscribedTypes != null)
            {
                foreach (KeyValuePair<ServiceType, bool> pair in subscribedTypes)
                {
                    subscriptions.Add(new XElement(pair.Key.ToString(),
                        new XAttribute(m_SubscribedTag, pair.Value)));
                }
            }
            subscriberInfo.ServiceData.Add(subscriptions);
        }

        /// <summary>
        /// Returns null when the subscriber does not mention the type at all, so "not mentioned"
        /// can be told apart from an explicit false.
        /// </summary>
        private static bool? SubscriberCares(ServiceInfo subscriberInfo, ServiceType type)
        {
            IDictionary<ServiceType, bool> subscribedTypes = SubscribedTypes(subscriberInfo);
            return subscribedTypes.ContainsKey(type) ? subscribedTypes[type] : null;
        }

        public static IEnumerable<ServiceInfo> GetSubscribersToType(ServiceType type)
        {
            lock (m_Subscribers)
            {
                // Only subscribers with an explicit true are returned. The filter runs inside the
                // lock, and the result is a copied list, so later changes to the subscribers do
                // not affect it.
                return m_Subscribers.Where(item =>
                {
                    bool? cares = SubscriberCares(item, type);
                    return cares.HasValue && cares.Value;
                }).ToList();
            }
        }

        public static IEnumerable<ServiceInfo> AllSubscribers
        {
            get
            {
                lock (m_Subscribers)
                {
                    // Returns a copy taken under the lock, so callers can enumerate it while the
                    // list changes.
                    return m_Subscribers.ToList();
                }
            }
        }

        /// <summary>
        /// Updates the subscriber list by adding or removing the given subscriber, and performs a
        /// supplied action for each type the subscriber has updated or removed.
        /// </summary>
        /// <param name="subscriptionInfo">The subscription info.</param>
        /// <param name="prepAction">Optional action to perform first on all subscribers.  Pass
        /// <see langword="null"/> if not needed.</param>
        /// <param name="removeAction">Optional action for a removed subscriber.  Pass 
        /// <see langword="null"/> if not needed.</param>
        /// <param name="addAction">Optional action for an added subscriber.  Pass 
        /// <see langword="null"/> if not needed.</param>
        public static void UpdateSubscriptions(ServiceSubscriptionInfo subscriptionInfo,
            Action<ServiceType, ServiceInfo> addAction,
            Action<ServiceType, ServiceInfo> removeAction,
            Action<ServiceType, ServiceInfo> prepAction = null)
        {
            // This overload reads subscriptionInfo without a null check, so a null argument fails
            // here before any DiscoveryException check.
            if (string.IsNullOrEmpty(subscriptionInfo.SubscriberHost))
            {
                throw new DiscoveryException(@"Null or empty host name");
            }
            ServiceInfo subscriberInfo = CreateSubscriberInfo(subscriptionInfo);
            UpdateSubscriptions(subscriberInfo, addAction, removeAction, prepAction);
        }

        public static void UpdateSubscriptions(ServiceInfo subscriberInfo,
            Action<ServiceType, ServiceInfo> addAction,
            Action<ServiceType, ServiceInfo> removeAction,
            Action<ServiceType, ServiceInfo> prepAction = null)
        {
            if (subscriberInfo == null)
            {
                throw new DiscoveryException(@"Null host info");
            }
            if (string.IsNullOrEmpty(subscriberInfo.Host))
            {
                throw new DiscoveryException(@"Null or empty host name");
            }

            // These are the types carried by the incoming subscriber, not the stored ones. The
            // actions below are driven by them after the list has changed.
            IDictionary<ServiceType, bool> oldTypes = SubscribedTypes(subscriberInfo);
            UpdateResult result = UpdateSubscriberList(subscriberInfo);
            // The file is saved even when the result is NoChange.
            SaveSubscriberData();
            LogChange(subscriberInfo, result);
            // The actions run outside the list lock, once per type named in the request. For each
            // type, prepAction runs first, then exactly one of addAction (value true) or
            // removeAction (value false), if that action was supplied.
            foreach (KeyValuePair<ServiceType, bool> pair in oldTypes)
            {
                if (prepAction != null)
                {
                    prepAction(pair.Key, subscriberInfo);
                }
                if (pair.Value && addAction != null)
                {
                    addAction(pair.Key, subscriberInfo);
                }
                if (!pair.Value && removeAction != null)
                {
                    removeAction(pair.Key, subscriberInfo);
                }
            }
        }

        /// <summary>
        /// Finds the stored subscriber by host. A stored subscriber with the same address and
        /// version gets the incoming types merged in. One with a different address or version is
        /// replaced outright. An unknown host is added only if it subscribes to at least one type.
        /// </summary>
        private static UpdateResult UpdateSubscriberList(ServiceInfo subscriberInfo)
        {
            UpdateResult result;
            lock (m_Subscribers)
            {
                IDictionary<ServiceType, bool> oldTypes = SubscribedTypes(subscriberInfo);

                // UriHelper.IsHostMatch decides host equality, so the first stored subscriber that
                // matches wins.
                ServiceInfo match =
                    m_Subscribers.FirstOrDefault(item => UriHelper.IsHostMatch(item.Host, subscriberInfo.Host));
                if (match != null)
                {
                    IDictionary<ServiceType, bool> matchTypes = SubscribedTypes(match);
                    Uri matchUri = UriHelper.CreateNetworkAppropriateUri(match.Address);
                    Uri subUri = UriHelper.CreateNetworkAppropriateUri(subscriberInfo.Address);
                    // Addresses are compared after both are turned into network-appropriate URIs,
                    // so two address strings that differ can still count as the same endpoint.
                    if (UriHelper.IsUriMatch(matchUri, subUri) && match.Version == subscriberInfo.Version)
                    {
                        // Compares key/value pairs in enumeration order, so the same contents in a
                        // different order count as a change. The merge below then reports
                        // ItemChanged even though nothing differs.
                        if (matchTypes.SequenceEqual(oldTypes))
                        {
                            result = UpdateResult.NoChange;
                        }
                        else
                        {
                            // Incoming values override stored ones, and stored types the request
                            // did not mention are kept. matchTypes may be the cached dictionary
                            // itself, so this writes straight into the cache.
                            foreach (KeyValuePair<ServiceType, bool> pair in oldTypes)
                            {
                                matchTypes[pair.Key] = pair.Value;
                            }
                            // Example: stored {X:true, Y:true} plus incoming {X:false} gives
                            // {X:false, Y:true}, so the subscriber stays and is ItemChanged.
                            // Incoming {X:false, Y:false} leaves nothing true, so the subscriber
                            // is removed.
                            if (matchTypes.Any(pair => pair.Value))
                            {
                                SetSubscribedTypes(match, matchTypes);
                                CacheSubscribedTypes(match, matchTypes);
                                result = UpdateResult.ItemChanged;
                            }
                            else
                            {
                                m_Subscribers.Remove(match);
                                CacheSubscribedTypes(match, null);
                                result = UpdateResult.ItemRemoved;
                            }
                        }
                    }
                    else
                    {
                        LogHelper.Log.DebugFormat(
                            @"SubscriptionManager.UpdateSubscriberList: UPGRADE: match.address={0}, match.version={1}, sub.address={2}, sub.Version={3}",
                            match.Address, match.Version, subscriberInfo.Address, subscriberInfo.Version);
                        // An upgrade replaces the stored entry with the incoming one and takes the
                        // incoming types as they are, without merging and without checking whether
                        // any of them is true.
                        m_Subscribers.Remove(match);
                        m_Subscribers.Add(subscriberInfo);
                        CacheSubscribedTypes(match, null);
                        CacheSubscribedTypes(subscriberInfo, oldTypes);
                        result = UpdateResult.ItemUpgraded;
                    }
                }
                else if (oldTypes.Any(pair => pair.Value))
                {
                    m_Subscribers.Add(subscriberInfo);
                    CacheSubscribedTypes(subscriberInfo, oldTypes);
                    result = UpdateResult.ItemAdded;
                }
                else
                {
                    result = UpdateResult.NoChange;
                }
            }
            return result;
        }

        private static void LogChange(ServiceInfo subscriberInfo, UpdateResult result)
        {
            // Types are read from the incoming subscriber, so the logged list shows what the
            // request named as true, not the merged result. The subscriber count is read without
            // taking the list lock.
            IDictionary<ServiceType, bool> oldTypes = SubscribedTypes(subscriberInfo);
            string message;
            switch (result)
            {
                case UpdateResult.NoChange:
                    message = string.Format(CultureInfo.InvariantCulture,
                        @"No change for subscriber host {0}.", subscriberInfo.Host);
                    break;

                case UpdateResult.ItemAdded:
                    message = string.Format(CultureInfo.InvariantCulture,
                        @"Added subscriber host {0} ({1}).  Total subscriber count = {2}",
                        subscriberInfo.Host,
                        oldTypes.Where(item => item.Value).Select(item => item.Key).ToDelimitedString(),
                        m_Subscribers.Count);
                    break;

                case UpdateResult.ItemChanged:
                    message = string.Format(CultureInfo.InvariantCulture,
                        @"Updated subscriber host {0} ({1}).",
                        subscriberInfo.Host,
                        oldTypes.Where(item => item.Value).Select(item => item.Key).ToDelimitedString());
                    break;

                case UpdateResult.ItemRemoved:
                    message = string.Format(CultureInfo.InvariantCulture,
                        @"Removed subscriber host {0}.  Total Subscriber count = {1}",
                        subscriberInfo.Host, m_Subscribers.Count);
                    break;

                case UpdateResult.ItemUpgraded:
                    message = string.Format(CultureInfo.InvariantCulture,
                        @"Upgraded subscriber host {0} ({1}).",
                        subscriberInfo.Host,
                        oldTypes.Where(item => item.Value).Select(item => item.Key).ToDelimitedString());
                    break;

                default:
                    message = @"Unknown updated result.";
                    break;
            }
            LogHelper.Log.Info(message);
        }
    }
}
