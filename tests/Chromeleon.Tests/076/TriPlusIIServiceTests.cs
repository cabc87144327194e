/*
 * Runs the virtual instrument service on top of an instrument manager that each test starts and
 * shuts down, and shows that service answers follow the manager's connection state. Vial
 * validation returns numeric codes: 0 for a valid tray position and 1 for an unknown tray.
 * GetNextVial advances one position on the same tray. Instrument status is not alive before
 * Connect; after it, the status gives the resource device name and the firmware version.
 */
using System;
using System.Net;
using Brimerel.TriPlusII.Instrument;
using Brimerel.TriPlusII.Services;
using Brimerel.TriPlusII.Utilities;
using Xunit;

namespace Brimerel.TriPlusII.Services.Tests
{
    /// <summary>
    /// The virtual instrument service over an instrument manager connected to the stand-in autosampler.
    /// </summary>
    public class TriPlusIIVirInstServiceTests : IDisposable
    {
        readonly TriPlusIIInstrumentManager m_Instrument = new TriPlusIIInstrumentManager();
        readonly ITriPlusIIVirtualInstrument m_Service;

        public TriPlusIIVirInstServiceTests()
        {
            m_Instrument.Startup();
            // The service wraps this same manager instance, so Connect calls on m_Instrument
            // change what the service reports.
            m_Service = new TriPlusIIVirInstService(m_Instrument, 1000);
        }

        public void Dispose()
        {
            m_Instrument.Shutdown();
        }

        [Fact]
        public void VialsAreValidatedAgainstTheTrayLayout()
        {
            m_Instrument.Connect(IPAddress.Loopback, 64000);

            Assert.Equal(0u, m_Service.ValidateVial("Tray1:3", "", false));
            Assert.Equal(1u, m_Service.ValidateVial("Tray9:1", "", false));

            string next = null;
            m_Service.GetNextVial(ref next, "Tray1:3", "");
            Assert.Equal("Tray1:4", next);
        }

        [Fact]
        public void InstrumentStatusReportsTheDeviceAndWhetherItIsAlive()
        {
            TriPlusIIStatusData disconnected = m_Service.GetInstStatus();
            Assert.False(disconnected.IsAlive);

            m_Instrument.Connect(IPAddress.Loopback, 64000);
            TriPlusIIStatusData connected = m_Service.GetInstStatus();

            Assert.True(connected.IsAlive);
            Assert.Equal(ResourceUtility.GetString("General_DeviceName"), connected.DeviceName);
            Assert.Equal("1.0", connected.FirmwareVersion);
        }
    }
}
