/*
 * Checks that the Atlas importer turns a workbook and its raw-data files into a sequence with
 * injections, signals, imported peaks, a processing method and a change-history file. It also
 * checks the warning for raw data kept in another format than recorded, and the refusal of a
 * workbook with no method. Each test gets a fresh temp folder and service scope from the
 * constructor, writes its files through WriteWorkbook, and runs the single task
 * ImporterTests.ImportTasks gives into an ImportVault before reading back what was stored. Dispose
 * ends the scope and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brimerel.DataImport.Utilities;
using Brimerel.DataImport.Utilities.Common.Extensions;
using Brimerel.DataImport.Utilities.ImportService;
using Brimerel.DataImporter;
using Brimerel.ImportFramework.ResultsObjectModel;
using Chromeleon.Tests.DataImport;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Xunit;

namespace Chromeleon.Tests.AtlasImport
{
    public class AtlasImportTests : IDisposable
    {
        /// <summary>
        /// The Guid in "N" form makes the folder unique to each test instance, so tests never share
        /// the workbook or raw files; Dispose deletes it recursively.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "import-067-" + Guid.NewGuid().ToString("N"));
        private readonly ServiceLocatorScope m_Services = new ServiceLocatorScope();

        public AtlasImportTests()
        {
            Directory.CreateDirectory(m_Folder);
            // The add-in manager goes into the scope before the add-ins are initialized; the tests
            // then look up the AtlasImporter plug-in through ImportTasks.
            m_Services.AddService(new ImportAddinManager());
            DataImporterApplication.InitializeAddins();
        }

        public void Dispose()
        {
            // The scope is disposed first, then the folder with every file the test wrote is
            // deleted.
            m_Services.Dispose();
            Directory.Delete(m_Folder, true);
        }

        // A workbook of two samples, each injected once on channel 1 ("UV", 15 s a point): a standard
        // whose trace the Atlas reader keeps as points (one peak at 60 s, area 20), and an unknown whose
        // trace the RIO reader keeps as counts (2 a count); one method with one calibrated peak.
        private const string Workbook = @"<AtlasWorkbook>
  <exdd TableId='184614918' ColumnId='sup1' ColumnName='Weight'/>
  <vhist date='2024-01-02 10:00' who='analyst' change='Edited' field='inj_vol' newvalue='0.02' oldvalue='0.01'/>
  <method name='Alias::Int1:Cal1|||Cal1'>
    <calm cal_base='Area' cal_type='External_Standard'/>
    <std std_id='L1'/>
    <calc pk_name='Caffeine' curve_type='Linear'/>
    <cals pk_name='Caffeine' std_id='L1' conc='10'/>
  </method>
  <sample>
    <vsam sup1='1.5'/>
    <injection>
      <inj sam_no='1' sam_inj_no='1' sam_name='Std' sam_type='CallibrationStandard' std_id='L1' bot_id='RA1' inj_vol='0.01' acq_status='Acquired' mth_id='Cal1' integ_mth_id='Int1'/>
      <channel channel_no='1' base_channel='1' provider_no='{0}' channel_name='UV'>
        <raw><iif DataDescriptor='UV' AcquisitionTime='1704189600' YAxisLabel='Signal (mV)' FSD='1'/></raw>
        <results>
          <pkg gp_left_x='30' gp_right_x='90'/>
          <pk pk_no='1' pk_name='Caffeine' pk_left_x='30' pk_right_x='90' fit_max_x='60' raw_max_y='8' fit_hght='8' area='20'/>
        </results>
      </channel>
    </injection>
  </sample>
  <sample>
    <injection>
      <inj sam_no='2' sam_inj_no='1' sam_name='Tea' bot_id='RA2' inj_vol='0.01' acq_status='Acquired' mth_id='Cal1' integ_mth_id='Int1'/>
      <channel channel_no='1' base_channel='1' provider_no='potsRawDataProviderBrimerelRIO' channel_name='UV'>
        <raw><iif DataDescriptor='UV' YAxisLabel='Signal (mV)' FSD='1'/></raw>
      </channel>
    </injection>
  </sample>
</AtlasWorkbook>";

        /// <summary>
        /// Times are in minutes, 15 s apart (0.25 min). WriteWorkbook multiplies them by 60 for the
        /// Atlas file, so index 4 (1 min) becomes 60 s, the fit_max_x of the standard's peak.
        /// </summary>
        private static readonly double[] Times = { 0, 0.25, 0.5, 0.75, 1, 1.25, 1.5, 1.75, 2 };
        /// <summary>
        /// The standard's trace peaks at 8 at index 4, matching raw_max_y and fit_hght in the
        /// workbook.
        /// </summary>
        private static readonly double[] StandardValues = { 0, 0, 1, 4, 8, 4, 1, 0, 0 };
        /// <summary>
        /// These values are written halved as counts, so the trace's yFactor of 2 must restore
        /// them: 8 is stored as 4.
        /// </summary>
        private static readonly double[] UnknownValues = { 0, 2, 4, 6, 8, 6, 4, 2, 0 };

        private string WriteWorkbook(string standardProvider)
        {
            // The file's name without extension is what the first test expects as the sequence
            // name, "Caffeine".
            string path = Path.Combine(m_Folder, "Caffeine.ana");
            // Only the standard's provider_no holds "{0}", so this sets the format recorded for
            // the standard alone; the unknown stays recorded as RIO.
            File.WriteAllText(path, Workbook.Replace("{0}", standardProvider));
            // The standard's trace is written as "seconds,value" pairs, e.g. index 2 gives "30,1".
            File.WriteAllText(Path.Combine(m_Folder, "00010001.r01"),
                "<AtlasRawData><Trace descriptor='UV'>" + string.Join(" ", Times.Select((t, i) => (t * 60) + "," + StandardValues[i])) + "</Trace></AtlasRawData>");
            // The unknown's trace is written as bare counts "0 1 2 3 4 3 2 1 0"; xFactor 15 gives
            // the 15 s step and yFactor 2 the values.
            File.WriteAllText(Path.Combine(m_Folder, "00010002.r01"),
                "<DS2KRawData><Trace descriptor='UV' xFactor='15' yFactor='2'>" + string.Join(" ", UnknownValues.Select(v => v / 2)) + "</Trace></DS2KRawData>");
            return path;
        }

        /// <summary>
        /// A workbook becomes a sequence of its injections (named by sample and injection, with position,
        /// volume, standard level and the sample's columns as custom fields), each with its trace as a
        /// signal; the standard's peak is stored as an imported result of its chromatogram, the method's
        /// peak as a component of the processing method, and the change history as an associated file.
        /// </summary>
        [Fact]
        public void WorkbookIsImportedAsSequenceWithInjectionsPeaksAndTraces()
        {
            string file = WriteWorkbook("potsRawDataProviderAtlasInjMemory");
            using (var vault = new ImportVault())
            {
                // The workbook alone yields exactly one task, and the plug-in chosen for it must
                // be the Atlas importer.
                ImportTask task = Assert.Single(ImporterTests.ImportTasks(vault.FolderUrl, file));
                Assert.Equal("AtlasImporter", task.Plugin.Id);
                Assert.Single(task.Run());

                ISequence sequence = vault.ImportedSequence();
                Assert.Equal("Caffeine", sequence.Name);
                var injections = sequence.Injections.Cast<IInjection>().ToList();
                Assert.Equal(new[] { "Std - Injection 1", "Tea - Injection 1" }, injections.Select(i => i.Name));
                IInjection standard = injections[0];
                // The workbook's sam_type 'CallibrationStandard' is spelled as it stands there and
                // must come out as the Standard sample type.
                Assert.Equal((double)SampleType.Standard, standard.Type.Value);
                Assert.Equal("L1", standard.ConcentrationLevel.Value);
                Assert.Equal("RA1", standard.Position.Value);
                // inj_vol='0.01' is expected as 10, a factor of 1000; the history row that edits
                // inj_vol to 0.02 does not change the asserted value.
                Assert.Equal(10, standard.InjectVolume.Value);
                Assert.Equal(new DateTimeOffset(2024, 1, 2, 10, 0, 0, TimeSpan.Zero), standard.InjectTime.Value);
                ICustomFieldValue weight;
                // The exdd row maps the sample column sup1 to the short name "Weight", and the
                // vsam row gives it 1.5.
                Assert.True(standard.CustomFieldValues.TryGetByShortName("Weight", out weight));
                Assert.Equal(1.5, ((INumericValue)weight.Value).Value);

                ISignal signal = Assert.Single(standard.Signals.Cast<ISignal>());
                Assert.Equal("UV", signal.Name);
                // X values are compared after rounding to 6 digits, because seconds are converted
                // back to minutes.
                Assert.Equal(Times, signal.SignalReader.Select(p => Math.Round(p.X, 6)));
                Assert.Equal(StandardValues, signal.SignalReader.Select(p => p.Y));
                // The unknown's counts, scaled by yFactor 2, must give UnknownValues exactly.
                Assert.Equal(UnknownValues, Assert.Single(injections[1].Signals.Cast<ISignal>()).SignalReader.Select(p => p.Y));

                var chromatogram = Assert.Single(ImportedResultsHelper.DeserialiseInjectionResults(standard).Chromatograms);
                var peak = Assert.Single(chromatogram.ChromResults.PeakResults.Peaks).PeakDescription;
                Assert.Equal("Caffeine", peak.PeakName);
                Assert.Equal(20, peak.TotalArea);
                // The peak's 30, 60 and 90 s in the workbook are expected as 0.5, 1 and 1.5 min.
                Assert.Equal(1, peak.ApexPoint.X, 6);
                Assert.Equal(0.5, peak.StartPoint.X, 6);
                Assert.Equal(1.5, peak.EndPoint.X, 6);
                // The unknown has no results element, so no imported results are stored for it.
                Assert.Null(ImportedResultsHelper.DeserialiseInjectionResults(injections[1]));

                // The method is referenced by integ_mth_id Int1 and mth_id Cal1; the expected name
                // joins these two ids.
                Assert.Equal("Int1_Cal1", standard.ProcessingMethod.Name);
                Assert.Equal("Caffeine", Assert.Single(standard.ProcessingMethod.Components.Cast<IComponent>()).Name.Value);
                // The vhist row is expected to be stored with the sequence as this CSV file.
                Assert.Contains("AtlasChangeHistory.csv", sequence.AssociatedFiles.Cast<IAssociatedFile>().Select(f => f.Name));
            }
        }

        /// <summary>
        /// A method's integration settings name their channel by number; the detection setting they make gets
        /// the name of that channel's signal.
        /// </summary>
        [Fact]
        public void DetectionSettingGetsTheChannelNameOfItsIntegrationRow()
        {
            string file = WriteWorkbook("potsRawDataProviderAtlasInjMemory");
            // Inserts a vtic row before the cals row; it names channel 1 and asks for negative
            // peaks.
            File.WriteAllText(file, File.ReadAllText(file).Replace("<cals ", "<vtic channel_no='1' negative='true'/>\n    <cals "));
            using (var vault = new ImportVault())
            {
                ImportTask task = Assert.Single(ImporterTests.ImportTasks(vault.FolderUrl, file));
                Assert.Single(task.Run());
                IInjection standard = vault.ImportedSequence().Injections.Cast<IInjection>().First();
                var setting = Assert.Single(standard.ProcessingMethod.SmartDetection.SmartDetectionSettings.Cast<ISmartDetectionSetting>(),
                    s => s.ParameterName == SmartDetectionParameterName.DetectNegativePeaks);
                Assert.Equal("UV", setting.Channel.Value);
            }
        }

        /// <summary>
        /// Raw data recorded as written by the RIO reader but kept in the Atlas reader's format are read by
        /// the Atlas reader, with a warning that names both formats.
        /// </summary>
        [Fact]
        public void RawDataOfAnotherFormatThanRecordedAreReadWithAWarning()
        {
            // The standard is recorded as RIO, but its 00010001.r01 file is still written in the
            // Atlas format.
            string file = WriteWorkbook("potsRawDataProviderBrimerelRIO");
            var messages = new List<string>();
            EventHandler<ImportEventArgs> record = (sender, e) => messages.Add(e.Message);
            // ImportEvent is static, so the handler is removed in the finally block; otherwise it
            // would keep collecting messages from later tests.
            ImportHelper.ImportEvent += record;
            try
            {
                using (var vault = new ImportVault())
                {
                    ImportTask task = Assert.Single(ImporterTests.ImportTasks(vault.FolderUrl, file));
                    Assert.Single(task.Run());
                    IInjection standard = vault.ImportedSequence().Injections.Cast<IInjection>().First();
                    // The values still match the Atlas points, so the file was read by the Atlas
                    // reader despite what was recorded.
                    Assert.Equal(StandardValues, Assert.Single(standard.Signals.Cast<ISignal>()).SignalReader.Select(p => p.Y));
                }
            }
            finally
            {
                ImportHelper.ImportEvent -= record;
            }
            // The message is checked after the vault is disposed, from the list filled during the
            // run.
            Assert.Contains("The raw data recorded as potsRawDataProviderBrimerelRIO were read as potsRawDataProviderAtlasInjMemory.", messages);
        }

        /// <summary>A workbook that holds no method is refused as corrupt, with the plug-in's message.</summary>
        [Fact]
        public void WorkbookWithoutMethodsIsRefusedAsCorrupt()
        {
            string file = Path.Combine(m_Folder, "Empty.ana");
            // The workbook holds one empty sample and no method row.
            File.WriteAllText(file, "<AtlasWorkbook><sample/></AtlasWorkbook>");
            using (var vault = new ImportVault())
            {
                // A task is still created for the file; the refusal only comes when the task runs.
                ImportTask task = Assert.Single(ImporterTests.ImportTasks(vault.FolderUrl, file));
                var error = Assert.Throws<InvalidDataException>(() => task.Run());
                Assert.Equal("The workbook holds no method data; it is corrupt.", error.Message);
            }
        }
    }
}
