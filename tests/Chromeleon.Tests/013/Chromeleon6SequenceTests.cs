#if CHROMELEON6_DATA_ACCESS_IN_BUILD // until 013 and 018 are in the solution and referenced here
using System;
using System.IO;
using System.Linq;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Xunit;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Tests
{
    /// <summary>
    /// A sequence of a Chromeleon 6 data source, read into data items through the data vault
    /// adapter the data layer makes for legacy vaults (over the SDK stand-in's store).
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
        public void SequenceIsReadWithItsInjections()
        {
            using (var cache = new ItemCache())
            {
                ItemCache.Current = cache;
                // The data vault server that names this machine's host and lists the older system's
                // data sources is not in the build: the host and the data source are joined to the
                // cache as the root and the host adapter join what the server lists.
                var hostId = Guid.NewGuid();
                var host = (DataSourceHost)cache.GetItem(hostId, hostId, DataItem.CurrentVersionTransactionNumber, "localhost", ItemCache.RootItem, typeof(IDataSourceHost), 1, ParentChildRelationType.IdleConnection);
                var id = Guid.NewGuid();
                var info = new DataItemInfo(id, id, ItemTypeId.DataSource, DataSourceName, host.Id, 1);
                host.DataSourceHostAdapter.CreateChildAdapter(info, new LegacyDataVaultConnectionParameters { Name = DataSourceName });
                var dataSource = (IDataSource)cache.GetItem(id, id, DataItem.CurrentVersionTransactionNumber, DataSourceName, host, typeof(IDataSource), 1, ParentChildRelationType.GeneralChild);

                var folder = (IParentItem)dataSource.Children.Single(c => c.Name == "Project");
                var sequence = (ISequence)folder.Children.Single(c => c.Name == "Assay");
                var injections = sequence.Injections.Cast<IInjection>().ToList();

                Assert.Equal(new[] { "Blank", "Unknown A", "Unknown B" }, injections.Select(i => i.Name).ToArray());
                Assert.Equal("RA2", injections[1].Position.Value);
                Assert.Equal(25.0, injections[1].InjectVolume.Value);
                Assert.Equal("first", injections[0].Comment.Value);
                Assert.Equal("B7", injections[1].CustomFieldValues.Single(v => v.CustomField.MappingName == "Batch").Value.BindingValue);
            }
        }
    }
}
#endif
