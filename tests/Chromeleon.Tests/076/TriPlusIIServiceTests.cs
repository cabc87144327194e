using System;
using System.Net;
using Brimerel.GCMS.Xcalibur;
using Brimerel.TriPlusII.DataObjects;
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
            m_Service = new TriPlusIIVirInstService(m_Instrument, 1000);
        }

        public void Dispose()
        {
            // Shutdown matches the Startup in the constructor, so each test instance ends the
            // manager it started.
            m_Instrument.Shutdown();
        }

        [Fact]
        public void VialsAreValidatedAgainstTheTrayLayout()
        {
            m_Instrument.Connect(IPAddress.Loopback, 64000);

            // ValidateVial returns 0 for a vial on an existing tray and 1 for "Tray9:1", which is
            // not in the tray layout.
            Assert.Equal(0u, m_Service.ValidateVial("Tray1:3", "", false));
            Assert.Equal(1u, m_Service.ValidateVial("Tray9:1", "", false));

            string next = null;
            // GetNextVial fills next through ref; it starts as null, and the vial after position 3
            // of Tray1 is expected to be position 4.
            m_Service.GetNextVial(ref next, "Tray1:3", "");
            Assert.Equal("Tray1:4", next);
        }

        [Fact]
        public void InstrumentStatusReportsTheDeviceAndWhetherItIsAlive()
        {
            // Before Connect the status must report the instrument as not alive.
            TriPlusIIStatusData disconnected = m_Service.GetInstStatus();
            Assert.False(disconnected.IsAlive);

            m_Instrument.Connect(IPAddress.Loopback, 64000);
            TriPlusIIStatusData connected = m_Service.GetInstStatus();

            Assert.True(connected.IsAlive);
            Assert.Equal(ResourceUtility.GetString("General_DeviceName"), connected.DeviceName);
            Assert.Equal("1.0", connected.FirmwareVersion);
        }

        /// <summary>
        /// A download-only preparation (row -1) after a preparation at a real row leaves nothing to start.
        /// </summary>
        [Fact]
        public void StartRunAfterADownloadOnlyPreparationStartsNothing()
        {
            m_Instrument.Connect(IPAddress.Loopback, 64000);
            m_Instrument.Initialize();
            // After Initialize the manager must be ReadyToDownload before the sequence is
            // prepared.
            Assert.Equal(VirInstStatus.ReadyToDownload, m_Instrument.GetStatus());
            var sequence = new SequenceInfo();
            sequence.RowNumbers.Add(1);
            sequence.Vials.Add("Tray1:1");
            sequence.InstrumentMethodFiles.Add("Method1");
            sequence.InstrumentMethodData.Add(MethodUtility.Serialize<TriPlusIIMethodData>(new TriPlusIIMethodData()));
            sequence.InjectionVolumes.Add(1);
            int overlappedSamples = 0;
            // Counting the samples of the sequence from row 1 prepares that row.
            m_Service.PrepareForRun3(sequence.InstrumentMethodData[0], sequence, 1, "Tray1:1", 1, true, ref overlappedSamples, false);

            // Row -1 marks a download-only preparation; it still succeeds, and the StartRun that
            // follows returns true without anything to start.
            Assert.True(m_Service.PrepareForRun2("", "", new SequenceInfo(), -1, StartMode.StartDevice, "", 0, RunFlags.None));
            Assert.True(m_Service.StartRun());
        }
    }
}
