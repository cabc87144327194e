// Stand-in for the discovery server's host (the server program is not in the first commit). It keeps what is
// published to it in 025's publisher and subscriber stores and answers 025's discovery clients:
// - on this computer through their request queues (the publisher and subscription files 025's WCF persist service
//   writes for "its" discovery server), writing what it keeps into this computer's discovery cache, which the
//   clients of this process read and watch;
// - over the network on the endpoints 025's clients call (subscription manager 3, confirming publisher), on the port
//   of the application setting DiscoveryServerPort (default: 025's discovery port). Their binding is the one 025's
//   clients use, its transport secured by the licence certificate: where that cannot be had, the server says so and
//   serves this computer only.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading;
using System.Xml.Linq;
using Mivotor.Chromeleon.Common.LicenseManagement;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Common.Utilities;
using log4net;

namespace Mivotor.Chromeleon.Discovery.Server
{
    public static class WcfServiceHost
    {
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(WcfServiceHost));
        private static readonly TimeSpan s_PollInterval = TimeSpan.FromMilliseconds(500);
        private static readonly string s_QueueRoot = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Mivotor", "Chromeleon", "Discovery");
        private static readonly DataContractSerializer s_Serializer = new DataContractSerializer(typeof(ServiceConnectionInfo));
        private static readonly object s_Sync = new object();
        private static readonly object s_StoreSync = new object();

        private static Thread s_Worker;
        private static ManualResetEvent s_Stop;
        private static ServiceHost s_Host;

        /// <summary>The port of the network endpoints.</summary>
        public static int Port
        {
            get
            {
                int port;
                return int.TryParse(ConfigurationManager.AppSettings["DiscoveryServerPort"], NumberStyles.Integer, CultureInfo.InvariantCulture, out port) ? port : Addressing.DiscoveryPort;
            }
        }

        public static void StartService()
        {
            lock (s_Sync)
            {
                if (s_Worker != null)
                    return;
                DiscoveryAccess.Instance.Initialize(true);
                DiscoveryAccess.Instance.StartSyncingLocalCache();
                // What the server kept before goes into this computer's cache again.
                UpdateLocalCache(ServiceInfo.ServiceTypes);
                s_Stop = new ManualResetEvent(false);
                s_Worker = new Thread(Work) { IsBackground = true, Name = "DiscoveryServerQueues" };
                s_Worker.Start();
                OpenNetworkEndpoints();
            }
        }

        public static void StopService()
        {
            lock (s_Sync)
            {
                if (s_Worker == null)
                    return;
                if (s_Host != null)
                {
                    MethodWrapper.Invoke(() => s_Host.Close(), e => s_Host.Abort());
                    s_Host = null;
                }
                s_Stop.Set();
                s_Worker.Join();
                s_Worker = null;
                s_Stop.Dispose();
                DiscoveryAccess.Instance.StopSyncingLocalCache();
            }
        }

        private static void OpenNetworkEndpoints()
        {
            var host = new ServiceHost(new DiscoveryServer());
            try
            {
                var hostName = Dns.GetHostName();
                foreach (var endpoint in new[]
                    {
                        new { Contract = typeof(ISubscriptionManager3), Uri = Addressing.SubscriptionManagerServiceUri(hostName) },
                        new { Contract = typeof(IConfirmingPublisher), Uri = Addressing.ConfirmingPublisherServiceUri(hostName) }
                    })
                {
                    var address = new UriBuilder(endpoint.Uri) { Port = Port }.Uri.ToString();
                    host.AddServiceEndpoint(endpoint.Contract, BindingFactory.CreateBinding(address), address);
                }
                host.SetCertificate(LicenseUtilities.Certificate);
                host.Open();
                s_Host = host;
            }
            catch (Exception e)
            {
                host.Abort();
                s_Log.Error("The discovery server's network endpoints cannot open.", e);
                Console.WriteLine("Discovery server: the network endpoints cannot open ({0}); it serves this computer only.", e.Message);
            }
        }

        private static void Work()
        {
            do
            {
                MethodWrapper.Invoke(TakeQueuedRequests, e => s_Log.Error("Discovery server: a queued request failed.", e));
            }
            while (!s_Stop.WaitOne(s_PollInterval));
            MethodWrapper.Invoke(TakeQueuedRequests, e => s_Log.Error("Discovery server: a queued request failed.", e));
        }

        /// <summary>Takes the requests queued on this computer, oldest first (their file names begin with the time).</summary>
        private static void TakeQueuedRequests()
        {
            var changed = new HashSet<ServiceType>();
            foreach (var file in QueuedFiles("Subscriptions").Concat(QueuedFiles("Publishers")))
            {
                XElement request;
                try
                {
                    request = XElement.Load(file);
                }
                finally
                {
                    File.Delete(file);
                }
                if (request.Name == "Subscription")
                {
                    var type = (ServiceType)Enum.Parse(typeof(ServiceType), (string)request.Attribute("Type"));
                    var subscriptions = new Dictionary<ServiceType, bool> { { type, !(bool)request.Attribute("Unsubscribe") } };
                    SubscriptionManager.UpdateSubscriptions(new ServiceSubscriptionInfo((string)request.Attribute("Host"), subscriptions), null, null);
                }
                else if (request.Name == "Publisher")
                {
                    var info = (ServiceConnectionInfo)s_Serializer.ReadObject(request.Elements().First().CreateReader());
                    var result = (bool)request.Attribute("Remove") ? PublisherManager.Unpublish(info) : PublisherManager.Publish(info);
                    s_Log.Info(result.Message);
                    changed.Add(info.ServiceType);
                }
            }
            if (changed.Count > 0)
                KeepChanges(changed);
        }

        private static IEnumerable<string> QueuedFiles(string queue)
        {
            var folder = Path.Combine(s_QueueRoot, queue);
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "*.xml").OrderBy(file => file, StringComparer.Ordinal).ToList() : new List<string>();
        }

        /// <summary>Saves the publishers and writes the changed types into this computer's cache.</summary>
        internal static void KeepChanges(IEnumerable<ServiceType> types)
        {
            lock (s_StoreSync)
            {
                PublisherManager.SavePublishers(() => false, s_Log);
                UpdateLocalCache(types);
            }
        }

        private static void UpdateLocalCache(IEnumerable<ServiceType> types)
        {
            BlockingPublisher.UpdateLocal(null, types.Select(PublisherManager.GetPublishersOfType).ToList());
        }
    }
}
