/*
 * Writes an XML raw file with a sample, a UV device and an MS device, opens it through
 * RawDataAccess and checks what is read back. The MS device holds four scans: full-scan profiles
 * at 1.0, 2.0 and 2.5 with positions 150, 200 and 250, and an MS2 scan at 1.5 with two centroids.
 * xUnit makes a new instance per test, so each test writes its own temp file, which Dispose
 * deletes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.Common.RawFileService.Server;
using Xunit;

namespace Mivotor.Chromeleon.RawData.Tests
{
    /// <summary>MS raw files (in the raw file stand-in's XML format) read through RawDataAccess.</summary>
    public class MSRawFileTests : IDisposable
    {
        const string Ms1 = "+ p ESI Full ms [100.00-300.00]";
        const string Ms2 = "+ c ESI d Full ms2 200.00@cid35.00 [50.00-210.00]";

        readonly string m_Path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".raw");

        static string Profile(double time, string intensities)
        {
            // Every profile scan uses the Ms1 filter and the same positions, so only the
            // intensities differ, and the middle one is the intensity at 200.
            return "<Scan Time='" + time + "' Filter='" + Ms1 + "'><Segment Low='100' High='300' Positions='150 200 250' Intensities='" + intensities + "'/></Scan>";
        }

        string Write(int version = 1)
        {
            File.WriteAllText(m_Path,
                "<RawFile Version='" + version + "'><Sample Name='Std 1' Vial='RA1'><UserText>lot 7</UserText></Sample>"
                + "<Device Type='UV' Name='UV detector'><Scan Time='0.5'><Segment Low='200' High='400' Positions='254' Intensities='3'/></Scan></Device>"
                + "<Device Type='MS' Name='SimulationMS' ToleranceUnit='amu' MassResolution='0.5'>"
                + Profile(1.0, "10 40 5")
                + "<Scan Time='1.5' Filter='" + Ms2 + "'><Centroids Masses='80 120' Intensities='7 3'/></Scan>"
                + Profile(2.0, "20 60 5") + Profile(2.5, "30 80 5")
                + "</Device></RawFile>");
            return m_Path;
        }

        public void Dispose()
        {
            File.Delete(m_Path);
        }

        [Fact]
        public void FileInformationAndScansAreReadFromTheMSDevice()
        {
            using (var raw = RawDataAccess.OpenFile(Write()))
            {
                List<DeviceIdentification> devices;
                CmSampleInformation sample;
                InstrumentInformation ms;
                RawDataAccess.GetGeneralInformation(raw, out devices, out sample, out ms);

                Assert.Equal(new[] { "3:1", "0:1" }, devices.Select(d => d.DeviceType + ":" + d.Index));
                Assert.Equal(new[] { "lot 7" }, sample.UserText);
                Assert.Equal("SimulationMS", ms.InstrumentData.Name);
                // The retention times come from the MS device alone, in file order; the UV scan at
                // 0.5 is not among them.
                Assert.Equal(new[] { 1.0, 1.5, 2.0, 2.5 }, ms.RetentionTimes);
                // Ms1 occurs in three scans but is listed once, so the filters are the distinct
                // ones in order of first use.
                Assert.Equal(new[] { Ms1, Ms2 }, ms.AutoFilters);
                Assert.Equal(4, ms.RunHeader.LastSpectrum);
                // 80 is the largest intensity of any scan, from the profile at 2.5.
                Assert.Equal(80, ms.RunHeader.MaxIntensity);
                Assert.False(ms.IsMCA);

                // Scan numbers count from 1: 2 is the MS2 scan at 1.5 and 3 is the profile at 2.0.
                var scans = RawDataAccess.ExtractScans(raw, new[] { 2, 3 }, ms.Identification, ExtractScanOptions.PreferCentroidStream);

                // Scan 2 has centroids, so no segmented data is read; scan 3 has none and falls back to its segments.
                Assert.Equal(new[] { 80.0, 120.0 }, scans[0].CentroidScan.Masses);
                Assert.Null(scans[0].SegmentedScan);
                // The TIC is 7 + 3 = 10, and the base peak is at mass 80, the centroid with the
                // larger intensity 7.
                Assert.Equal(10, scans[0].ScanStatistics.TIC);
                Assert.Equal(80, scans[0].ScanStatistics.BasePeakMass);
                Assert.Null(scans[1].CentroidScan.Masses);
                Assert.Equal(new[] { 20.0, 60.0, 5.0 }, scans[1].SegmentedScan.Intensities);
                Assert.Equal(Ms1, scans[1].ScanType);
            }
        }

        [Fact]
        public void SignalsAreExtractedPerFilterMassRangeAndTime()
        {
            using (var raw = RawDataAccess.OpenFile(Write()))
            {
                var ms = new DeviceIdentification(DeviceIdentification.DeviceTypeMS, 1);
                // The mass range 195–205 holds only position 200, so each point of this trace is
                // the intensity at 200 of an Ms1 scan.
                var massRange = new SignalSettings(0, 1.9, 2.6) { AutoFilter = Ms1, MassRanges = new[] { new CmMassRange(195, 205) } };
                var tic = new SignalSettings(1, 1.2, 1.8);

                var signals = CommonCoreToWcfConverter.ConvertOutput(RawDataAccess.ExtractSignals(raw, ms, new[] { massRange, tic }, null));

                // The mass range trace keeps one point before its start time; the TIC trace of all scans is trimmed to its range.
                Assert.Equal(new[] { 1.0, 2.0, 2.5 }, signals[0].Times);
                Assert.Equal(new[] { 40.0, 60.0, 80.0 }, signals[0].Intensities);
                Assert.Equal(new[] { 1, 3, 4 }, signals[0].ScanNumbers);
                Assert.Equal(new[] { 1.0, 1.5, 2.0 }, signals[1].Times);
                // Without a filter each point sums a whole scan: 10+40+5 = 55 at 1.0, 7+3 = 10 at
                // 1.5 and 20+60+5 = 85 at 2.0, the scans around the range 1.2–1.8.
                Assert.Equal(new[] { 55.0, 10.0, 85.0 }, signals[1].Intensities);
            }
        }

        [Fact]
        public void OpenEndedSignalsKeepTheirScansInABulkExtraction()
        {
            using (var raw = RawDataAccess.OpenFile(Write()))
            {
                var ms = new DeviceIdentification(DeviceIdentification.DeviceTypeMS, 1);

                var late = CommonCoreToWcfConverter.ConvertOutput(RawDataAccess.ExtractSignals(raw, ms, new[] { new SignalSettings(1, 1.0, 1.6), new SignalSettings(1, 2.1, null) }, null));
                var early = CommonCoreToWcfConverter.ConvertOutput(RawDataAccess.ExtractSignals(raw, ms, new[] { new SignalSettings(1, null, 1.2), new SignalSettings(1, 2.1, 2.6) }, null));

                // A trace without an end runs to the last scan from its start; one without a start begins at the first scan.
                Assert.Equal(new[] { 2.0, 2.5 }, late[1].Times);
                // Without a start the trace begins at 1.0 and ends at 1.5, the first scan past the
                // end time 1.2.
                Assert.Equal(new[] { 1.0, 1.5 }, early[0].Times);
            }
        }

        [Fact]
        public void AverageScanTakesTheScansMatchingThePartialFilter()
        {
            using (var raw = RawDataAccess.OpenFile(Write()))
            {
                var ms = new DeviceIdentification(DeviceIdentification.DeviceTypeMS, 1);

                var scan = RawDataAccess.ExtractAverageScan(raw, new Range<int>(1, 4), ms, "Full ms", null, 0.5);

                Assert.Equal(new[] { 150.0, 200.0, 250.0 }, scan.SegmentedScan.Positions);
                // Only the three profile scans are averaged: (10+20+30)/3 = 20, (40+60+80)/3 = 60,
                // and 5 stays 5.
                Assert.Equal(new[] { 20.0, 60.0, 5.0 }, scan.SegmentedScan.Intensities);
                // The mean time of the averaged scans is 5.5 / 3 ≈ 1.833, and less the 0.5 passed
                // last this gives ≈ 1.333, compared to 12 decimals.
                Assert.Equal((1.0 + 2.0 + 2.5) / 3 - 0.5, scan.ScanStatistics.StartTime, 12);
            }
        }

        [Fact]
        public void FileOfANewerFormatIsRefused()
        {
            var e = Assert.Throws<RawDataException>(() => RawDataAccess.OpenFile(Write(version: 2)));

            Assert.Contains("newer version", e.Message);
        }
    }
}
