/*
 * Finds scheduler administration endpoints on the local network with WS-Discovery over UDP, and
 * builds AdminScheduler clients for a chosen address. GetAdministrationSchedulerUriList blocks for
 * the whole discovery search and returns each distinct endpoint URI once. GetAdminScheduler takes
 * the transport security for a URI from SchedulerAccessUtil and uses its binding creator for both
 * the binding and the endpoint address.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Discovery;

using Mivotor.Chromeleon.Common.Scheduler.Contracts.Services;
using Mivotor.Chromeleon.Common.WcfHosts;
using Mivotor.Chromeleon.Common.WcfHosts.Binding.Creators;

namespace Mivotor.Chromeleon.Common.Scheduler.Clients
{
    public  class SchedulerDiscoveryClient
    {
        public SchedulerDiscoveryClient()
        {
        }

        public static IList<Uri> GetAdministrationSchedulerUriList()
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();

            IList<Uri> serverInfos = new List<Uri>();
            var discoveryClient = new DiscoveryClient(new UdpDiscoveryEndpoint());
            FindCriteria sakerCriteria = new FindCriteria(typeof(IAdministration));

            // Find blocks until the search duration ends. The elapsed seconds are then written to
            // the console.
            FindResponse findResponse = discoveryClient.Find(sakerCriteria);
            stopWatch.Stop();
            TimeSpan ts = stopWatch.Elapsed;
            Console.WriteLine(ts.TotalSeconds);

            // NOTE: the default timeout for find response is 20 seconds.
            if (findResponse != null)
            {
                var metadatas = findResponse.Endpoints;
                discoveryClient.Close();
                if (metadatas != null && metadatas.Count > 0)
                {
                    // Each URI is checked against the list being built, so an address announced by
                    // several endpoints appears once, in response order.
                    foreach (var metadata in metadatas.Where(discoveryMetadata => !serverInfos.Contains(discoveryMetadata.Address.Uri)))
                    {
                        serverInfos.Add(metadata.Address.Uri);
                    }
                }
            }

            return serverInfos;
        }

        public static AdminScheduler GetAdminScheduler(Uri uri, bool unitTest)
        {
            // The security strategy is chosen from the URI itself. The same binding creator then
            // supplies both the binding and the endpoint address, so the two agree.
            TransportSecurityStrategy transportSecurityStrategy = SchedulerAccessUtil.GetTransportSecurityStrategy(uri);

            IWcfCertificateAddressBinding bindingCreator = transportSecurityStrategy.GetCertificateAddressBindingCreator();
            Binding binding = bindingCreator.GetBinding(uri.ToString());
            EndpointAddress endpointAddress = SchedulerAccessUtil.CreateEndpointAddress(bindingCreator, uri);

            var adminScheduler = new AdminScheduler(binding, endpointAddress);

            return adminScheduler;
        }

    }
}
