/*
 * Builds the service data that a data vault publishes, using the helper's own converters, and
 * reads each value back through the ServiceInfo extension methods.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Mivotor.Chromeleon.Common.DataVaultUnavailability;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Xunit;

namespace Mivotor.Chromeleon.Discovery.Client.Tests
{
    public class DataAccessDiscoveryHelperTests
    {
        [Fact]
        public void PublishedVaultDataReadsBack()
        {
            var id = Guid.NewGuid();
            var schedule = new UnavailabilitySchedule(new[] { DayOfWeek.Sunday }, TimeSpan.FromHours(2), TimeSpan.FromHours(1));
            var data = new XElement(ServiceInfo.ServiceDataTag,
                new XElement("Guid", id),
                new XElement("IsControllerVault", DataAccessDiscoveryHelper.BooleanToString(true)),
                new XElement("Encrypted", DataAccessDiscoveryHelper.BooleanToString(false)),
                new XElement("DataLayerVersion", "7.3.1"),
                new XElement("Unavailability", DataAccessDiscoveryHelper.UnavailabilityScheduleToString(schedule)));
            var info = new ServiceInfo("lab/Vault", "net.tcp://lab/Vault", data);

            Assert.Equal(id, info.Id());
            Assert.True(info.IsControllerVault());
            Assert.False(info.IsConnectionStringEncrypted());
            // The version text "7.3.1" is parsed into a Version.
            Assert.Equal(new Version(7, 3, 1), info.DataLayerVersion());
            // No raw file element was written, so RawFileInfo reads as null.
            Assert.Null(info.RawFileInfo());
            var read = DataAccessDiscoveryHelper.GetUnavailabilityInfo(info);
            // The schedule's days and its start time survive the round trip through
            // UnavailabilityScheduleToString.
            Assert.Equal(new[] { DayOfWeek.Sunday }, read.Days.ToArray());
            Assert.Equal(TimeSpan.FromHours(2), read.StartTime);
        }
    }
}
