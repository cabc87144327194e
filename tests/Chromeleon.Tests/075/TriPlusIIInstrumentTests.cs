/*
 * Drives the instrument manager against an autosampler answering on the loopback address at port
 * 64000. It checks module mapping, behaviour when no device answers, status after initialization,
 * vial-number translation, and method download and validation; a second class checks how sample
 * results are recorded. xUnit creates a new test class instance per test, so each test gets a
 * fresh manager: Startup runs in the constructor and Shutdown in Dispose. Tests must call Connect
 * before using the device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Brimerel.GCMS.Xcalibur;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Instrument;
using Xunit;

namespace Brimerel.TriPlusII.Instrument.Tests
{
    /// <summary>
    /// The instrument manager against the stand-in autosampler (which answers only on this machine).
    /// </summary>
    public class TriPlusIIInstrumentManagerTests : IDisposable
    {
        readonly TriPlusIIInstrumentManager m_Manager = new TriPlusIIInstrumentManager();

        public TriPlusIIInstrumentManagerTests()
        {
            m_Manager.Startup();
        }

        public void Dispose()
        {
            m_Manager.Shutdown();
        }

        [Fact]
        public void ModulesOfTheConnectedAutosamplerAreMappedToInstrumentData()
        {
            m_Manager.Connect(IPAddress.Loopback, 64000);

            TriPlusIIInstrumentData modules = m_Manager.GetModules();

            // The connected device reports one module of each kind: a 10 liquid syringe, one
            // injector, a standard wash station, the "Wash1 - Waste" water removal station, and a
            // tray of 54 positions.
            SyringeModule syringe = Assert.Single(modules.Syringes);
            Assert.Equal(eSyringeType.Liquid, syringe.Type);
            Assert.Equal(10.0, syringe.Volume);
            Assert.Equal(eInjectorType.Present, Assert.Single(modules.Injectors).Type);
            Assert.Equal(eModuleWashStationType.Standard, Assert.Single(modules.WashStations).Type);
            Assert.Equal("Wash1 - Waste", Assert.Single(modules.WaterRemovalStations).ID);
            Assert.Equal(54, Assert.Single(modules.Trays).Count);
        }

        [Fact]
        public void AnAutosamplerThatDoesNotAnswerLeavesTheManagerDisconnected()
        {
            // An address where nothing answers leaves the manager disconnected and not alive, with
            // no syringes and Error status, and no exception is thrown.
            m_Manager.Connect(IPAddress.Parse("192.0.2.1"), 64000);

            Assert.False(m_Manager.IsConnected);
            Assert.False(m_Manager.IsAlive);
            Assert.Empty(m_Manager.GetModules().Syringes);
            Assert.Equal(VirInstStatus.Error, m_Manager.GetStatus());
        }

        [Fact]
        public void StatusMovesFromNotReadyToReadyOnceTheDriverIsIdle()
        {
            m_Manager.Connect(IPAddress.Loopback, 64000);
            // Status is read after Initialize, when both status interfaces must report
            // ReadyToDownload.
            m_Manager.Initialize();

            Assert.Equal(VirInstStatus.ReadyToDownload, m_Manager.GetStatus());
            Assert.Equal(Brimerel.TriPlusII.Services.VirInstStatus2.ReadyToDownload, m_Manager.GetStatus2());
        }

        [Fact]
        public void VialNumbersAreTranslatedToTrayLocations()
        {
            m_Manager.Connect(IPAddress.Loopback, 64000);
            var vials = new List<string>();

            // The range is inclusive and maps vial numbers to positions on the first tray, so 3 to
            // 5 gives Tray1:3 through Tray1:5. The ref list is replaced on each call, and a range
            // starting at 0 gives nothing at all, not even positions 1 and 2.
            m_Manager.GetVialStrings(3, 5, ref vials, null);
            Assert.Equal(new[] { "Tray1:3", "Tray1:4", "Tray1:5" }, vials);

            m_Manager.GetVialStrings(0, 2, ref vials, null);
            Assert.Empty(vials);
            Assert.Equal("Tray1:7", m_Manager.GetVialString("7", null));
        }

        [Fact]
        public void MethodsAreLoadedOnceAndAnUnknownMethodWithoutScriptIsRefused()
        {
            m_Manager.Connect(IPAddress.Loopback, 64000);

            // DownloadMethod stores the script under the method name; afterwards IsContainScript
            // finds it and validation returns an empty string, meaning no error. An unknown name
            // with an empty script gets a message beginning "The method is not supported yet".
            Assert.True(m_Manager.DownloadMethod("Liquid_Injection", new Dictionary<string, DataValue>(), "script text"));
            Assert.True(m_Manager.IsContainScript("Liquid_Injection"));
            Assert.Equal(string.Empty, m_Manager.ValidateMethod("Liquid_Injection", new Dictionary<string, DataValue>(), "script text"));
            Assert.StartsWith("The method is not supported yet", m_Manager.ValidateMethod("Unknown_Method", null, ""));
        }
    }

    public class SampleResultDataTests
    {
        [Fact]
        public void AResultCountsOnlyAfterItIsUpdatedAndTheFirstEntryOfAnIdIsKept()
        {
            var results = new SampleResultData();
            results.Add("S1", "Tray1:1", null);
            // A second Add with the same ID is ignored, so its vial and data are dropped.
            results.Add("S1", "Tray1:9", "ignored");

            // A result counts only after Update sets its data: the vial from the first Add then
            // carries BC-001, and the ignored vial has no result.
            Assert.False(results.IsHasResult("Tray1:1"));
            results.Update("S1", "BC-001");

            Assert.True(results.IsHasResult("Tray1:1"));
            Assert.Equal("BC-001", results.GetByVial("Tray1:1").Data);
            Assert.False(results.IsHasResult("Tray1:9"));
        }
    }
}
