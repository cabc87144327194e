/*
 * Exercises the static PublisherManager, whose list of published services lasts for the whole
 * process, so each test looks only at the names it published itself. A second publish under the
 * same name replaces the first. An unpublish removes the entry and raises the type's invalidation
 * tag. Empty batches and localhost data vaults are refused.
 */
using System.Linq;
using System.Xml.Linq;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Xunit;

namespace Mivotor.Chromeleon.Discovery.Client.Tests
{
    /// <summary>
    /// The list of published services a discovery server keeps and answers lookups from.
    /// </summary>
    public class PublisherManagerTests
    {
        static ServiceInfo Instrument(string name, string data)
        {
            // Each instrument gets a URL ending in its name, and the data text tells one publish
            // from another.
            return new ServiceInfo(name, "net.tcp://labhost.example:8020/Instrument/" + name, new XElement("Data", data));
        }

        [Fact]
        public void PublishedInstrumentIsListedOnceAndWithdrawn()
        {
            var first = PublisherManager.Publish(new ServiceConnectionInfo(ServiceType.Instrument, new[] { Instrument("Hplc1", "a") }));
            var again = PublisherManager.Publish(new ServiceConnectionInfo(ServiceType.Instrument, new[] { Instrument("Hplc1", "b") }));

            Assert.True(first.Success);
            Assert.True(again.Success);
            var listed = PublisherManager.GetPublishersOfType(ServiceType.Instrument).Services.Where(service => service.Name == "Hplc1").ToList();
            Assert.Single(listed);
            // The only listed entry carries "b", the data of the second publish.
            Assert.Equal("b", listed[0].ServiceData.Element("Data").Value);
            Assert.NotNull(listed[0].LastUpdated);

            // The tag is read before the unpublish so that a rise of exactly one can be checked.
            var tag = PublisherManager.InvalidationTag(ServiceType.Instrument);
            Assert.True(PublisherManager.Unpublish(new ServiceConnectionInfo(ServiceType.Instrument, new[] { Instrument("Hplc1", "b") })).Success);
            Assert.DoesNotContain(PublisherManager.GetPublishersOfType(ServiceType.Instrument).Services, service => service.Name == "Hplc1");
            Assert.Equal(tag + 1, PublisherManager.InvalidationTag(ServiceType.Instrument));
        }

        [Fact]
        public void PublishingRefusesEmptyBatchAndMovableServiceOnLocalhost()
        {
            // A batch with no services fails.
            Assert.False(PublisherManager.Publish(new ServiceConnectionInfo(ServiceType.DataVault)).Success);

            // A data vault URL on localhost is refused, and the vault does not appear in the list.
            var local = new ServiceInfo("Vault9", "net.tcp://localhost:8010/DataVault/Vault9", null);
            Assert.False(PublisherManager.Publish(new ServiceConnectionInfo(ServiceType.DataVault, new[] { local })).Success);
            Assert.DoesNotContain(PublisherManager.GetPublishersOfType(ServiceType.DataVault).Services, service => service.Name == "Vault9");
        }
    }
}
