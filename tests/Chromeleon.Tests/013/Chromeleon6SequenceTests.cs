using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Xunit;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Tests
{
    /// <summary>
    /// A sequence of a Chromeleon 6 data source, read into data items through the data vault
    /// adapter the data layer makes for legacy vaults (over the SDK stand-in's store), the data
    /// source mounted on the data vault server the program runs in its own process.
    /// </summary>
    public class Chromeleon6SequenceTests : IDisposable
    {
        private const string DataSourceName = "Cm6Test013";
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "cm6-013-" + Guid.NewGuid().ToString("N"));

        public Chromeleon6SequenceTests()
        {
            Directory.CreateDirectory(Path.Combine(m_Folder, "Project", "Assay.seq"));
            File.WriteAllText(Path.Combine(m_Folder, "datasource.xml"),
                "<DataSource><UserDefColumn Name='Batch' Type='CM_STRING_COL_TYPE' MaxStrLength='32'/></DataSource>");
            File.WriteAllText(Path.Combine(m_Folder, "Project", "Assay.seq", "sequence.xml"),
                "<Sequence Title='Assay' Timebase='HPLC1' CreationDate='2009-04-01T09:00:00' CreationOperator='anna'>" +
                "<Sample RawID='1' Name='Blank' Type='sample_type_blank' Status='CmsampleCompleted' Position='RA1' InjectVolume='10' Comment='first' InjectTime='2009-04-01T10:00:00'/>" +
                "<Sample RawID='2' Name='Unknown A' Type='sample_type_unknown' Status='CmsampleCompleted' Position='RA2' InjectVolume='25' InjectTime='2009-04-01T10:30:00'>" +
                "<UserDefCol Name='Batch'>B7</UserDefCol></Sample>" +
                "<Sample RawID='3' Name='Unknown B' Type='sample_type_unknown' Status='CmsampleOutstanding' Position='RA3' InjectVolume='25'/>" +
                "</Sequence>");
            // A spectra library of the sequence with an absorbance and an emission spectrum of the second sample.
            File.WriteAllText(Path.Combine(m_Folder, "Project", "Assay.seq", "Spectra.lib"),
                "<SpecLib><Spectrum Name='VWD spectrum' SampleRawID='2' RetTime='1.5' WavelengthMin='200' Values='1 2 3'/>" +
                "<Spectrum Name='emission' SampleRawID='2' RetTime='1.6' WavelengthMin='300' Values='4 5 6'/></SpecLib>");
            // The data items read the global policies of the user management (here its defaults).
            LogonData.SetUnitTestUserMode(false, new UserDatabasePolicies());
            LogonData.RefreshGlobalPolicies();
            // The SDK is logged on as a scheduled task does it, before any data is read.
            Chromeleon6DataSourceUtilities.LogOn(Environment.UserName);
            SharedCmInt.Instance.MountMdbInProcess(m_Folder, DataSourceName);
        }

        public void Dispose()
        {
            SharedCmInt.Instance.DismountInProcessMdb(DataSourceName);
            Chromeleon6DataSourceUtilities.TerminateSDK();
            LogonData.DoLogoff();
            Directory.Delete(m_Folder, true);
        }

        [Fact]
        public void ChromatogramMonikerKeepsItsOneFolder()
        {
            var moniker = new Chromeleon6Moniker(@"CHM::\Cm6Data\Assay.seq\:2\UV_VIS_1");
            Assert.Equal("Assay.seq", moniker.Path);
            Assert.Equal(@"Assay.seq\UV_VIS_1", moniker.PathName);
        }

        [Fact]
        public void ArchiveKeepsItsBackupTime()
        {
            string file = Path.Combine(m_Folder, "assay.cmb");
            using (var zip = ZipFile.Open(file, ZipArchiveMode.Create))
            using (var writer = new StreamWriter(zip.CreateEntry("catalogue.xml").Open()))
            {
                writer.Write(@"<Archive Title='Assay' BackupDate='2009-04-01T10:00:00+02:00' Moniker='DIR::\Cm6Data\Project'/>");
            }
            Assert.Equal("2009-04-01T10:00:00.0000000+02:00", new CmbArchiveDirectory(file).BackupDateTimeOffset.ToString("o"));
        }

        [Fact]
        public void CommentNumberBeforeALineBreakStaysANumber()
        {
            var items = new Mapping.MetadataTextParser().Parse("Flow: 1.5 mL/min\r\nTemp: 30");
            Assert.Equal(1.5, items[0].NumericValue);
            Assert.Equal("mL/min", items[0].Unit);
        }

        [Fact]
        public void SequenceIsReadWithItsInjections()
        {
            // The data folder of this computer's user, where the program keeps the vaults its own
            // data vault server serves, is one of the test's own.
            var previousDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(m_Folder, "data"));
            // The services of the program's own configuration only (ServiceLocations.xml).
            var scope = new ServiceLocatorScope();
            try
            {
                // The legacy data source is mounted in the server's configuration as the program
                // mounts it.
                var configuration = new DataVaultServiceConfiguration(Guid.NewGuid());
                configuration.DataVaultConfigurations.Add(new DataVaultConfiguration(Guid.NewGuid(), DataSourceName,
                    new LegacyDataVaultConnectionParameters { Name = DataSourceName }));
                new DataVaultServiceConfigurationManager(new DataVaultServiceConfigurationStorage(), true).Save(configuration, DataSourceUserLevel.Remote);

                Mivotor.Chromeleon.Data.DataItems.Tests.DataVault.StopInProcessServer();
                using (var cache = new ItemCache())
                {
                    // The data layer's unit test mode reaches this computer's data vault server
                    // in this process.
                    ItemCache.Current = cache;
                    ItemCache.IsUnitTest = true;
                    var dataSource = ItemCache.GetItem<IDataSource>(new Uri("chrom://localhost/" + DataSourceName));

                    var folder = (IParentItem)dataSource.Children.Single(c => c.Name == "Project");
                    var sequence = (ISequence)folder.Children.Single(c => c.Name == "Assay");
                    var injections = sequence.Injections.Cast<IInjection>().ToList();

                    Assert.Equal(new[] { "Blank", "Unknown A", "Unknown B" }, injections.Select(i => i.Name).ToArray());
                    Assert.Equal("RA2", injections[1].Position.Value);
                    Assert.Equal(25.0, injections[1].InjectVolume.Value);
                    Assert.Equal("first", injections[0].Comment.Value);
                    Assert.Equal("B7", injections[1].CustomFieldValues.Single(v => v.CustomField.MappingName == "Batch").Value.BindingValue);
                    // The library's spectra of a sample are the spectral fields of its injection, one a detector kind.
                    Assert.Equal(new[] { "FLD", "VWD" }, ((IParentItem)injections[1]).Children.OfType<ISpectralField>().Select(f => f.Name).OrderBy(n => n).ToArray());
                }
            }
            finally
            {
                ItemCache.Current = null;
                scope.Dispose();
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", previousDataHome);
            }
        }
    }
}
