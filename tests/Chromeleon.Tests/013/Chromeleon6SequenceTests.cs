using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Commands;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Common.Serialization;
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
                // The data layer's unit test mode reaches the data vault server in this process.
                ItemCache.IsUnitTest = true;
                DataServiceController.UseInProcessServer(new LegacyVaultServer(DataSourceName));
                try
                {
                    var dataSource = ItemCache.GetItem<IDataSource>(new Uri("chrom://localhost/" + DataSourceName));

                    var folder = (IParentItem)dataSource.Children.Single(c => c.Name == "Project");
                    var sequence = (ISequence)folder.Children.Single(c => c.Name == "Assay");
                    var injections = sequence.Injections.Cast<IInjection>().ToList();

                    Assert.Equal(new[] { "Blank", "Unknown A", "Unknown B" }, injections.Select(i => i.Name).ToArray());
                    Assert.Equal("RA2", injections[1].Position.Value);
                    Assert.Equal(25.0, injections[1].InjectVolume.Value);
                    Assert.Equal("first", injections[0].Comment.Value);
                    Assert.Equal("B7", injections[1].CustomFieldValues.Single(v => v.CustomField.MappingName == "Batch").Value.BindingValue);
                }
                finally
                {
                    DataServiceController.UseInProcessServer(null);
                }
            }
        }

        /// <summary>
        /// The data vault server of this machine and the service of its vault (the data server part
        /// is not in the build): it names the host and lists the one legacy vault, whose
        /// configuration holds the connection parameters of a legacy vault. It takes no locks.
        /// </summary>
        private sealed class LegacyVaultServer : IDataServerService, IDataSourceService
        {
            private readonly DataItemInfo m_Host = new DataItemInfo(Guid.NewGuid(), Guid.NewGuid(), ItemTypeId.DataSourceHost, "localhost");
            private readonly DataItemInfo m_Vault;

            public LegacyVaultServer(string vaultName)
            {
                var id = Guid.NewGuid();
                m_Vault = new DataItemInfo(id, id, ItemTypeId.DataSource, vaultName, m_Host.Id, 1);
            }

            public IDataService GetInternalServerService() { return this; }

            public IDataSourceService GetInternalDataVaultService(string dataVault) { return this; }

            public DataItemInfo GetServerIdentification() { return m_Host; }

            public ICollection<DataItemInfo> GetChildren(Guid parentId)
            {
                return parentId == m_Host.Id ? new List<DataItemInfo> { m_Vault } : new List<DataItemInfo>();
            }

            public DataSet LoadData(Guid id, ItemTypeId itemTypeId)
            {
                if (id != m_Vault.Id)
                {
                    return new DataSet();
                }
                var parameters = new LegacyDataVaultConnectionParameters { Name = m_Vault.Name };
                return new DataVaultConfigurationConverter().ToDataSet(new DataVaultConfiguration(m_Vault.Id, m_Vault.Name, parameters));
            }

            public void MountDataSource(DataItemInfo info, DataSet configurationDataSet) { throw new NotSupportedException(); }
            public void UnmountDataSource(Guid id) { throw new NotSupportedException(); }
            public void ReconfigureDataSource(DataItemInfo info, DataSet configurationDataSet) { throw new NotSupportedException(); }
            public void Reconfigure() { throw new NotSupportedException(); }
            public void UpdateSettings(DataSet dataSet) { throw new NotSupportedException(); }
            public void SetUnavailability(DataItemInfo info, DataSet unavailabilityDataSet) { throw new NotSupportedException(); }
            public DataSet GetUnavailability(DataItemInfo info) { throw new NotSupportedException(); }
            public void PublishDiscoveryInfo() { throw new NotSupportedException(); }
            public XmlSerializationAdapter<AcquireLocksResult> AcquireLocks(XmlSerializationAdapter<AcquireLocksCommand> command) { throw new NotSupportedException(); }
            public XmlSerializationAdapter<ReleaseLocksResult> ReleaseLocks(XmlSerializationAdapter<ReleaseLocksCommand> command) { throw new NotSupportedException(); }
            public XmlSerializationAdapter<HeartBeatResult> DoHeartBeat(XmlSerializationAdapter<HeartBeatCommand> command) { throw new NotSupportedException(); }
            public void LogOffClient(XmlSerializationAdapter<LogOffCommand> command) { throw new NotSupportedException(); }
            public XmlSerializationAdapter<BulkResult> ExecuteCommandBulk(XmlSerializationAdapter<BulkCommand> commands) { throw new NotSupportedException(); }
            public XmlSerializationAdapter<RevokeLocksResult> RevokeLocks(XmlSerializationAdapter<RevokeLocksCommand> command) { throw new NotSupportedException(); }
            public XmlSerializationAdapter<GetInfoResult> GetInfo(XmlSerializationAdapter<GetInfoCommand> command) { throw new NotSupportedException(); }
        }
    }
}
