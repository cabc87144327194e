using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Mivotor.InstrumentServerInterfaces;
using Xunit;

namespace Brimerel.Chromeleon.ReportManager.Tests
{
    /// <summary>
    /// The report settings a sequence is queued with, as the report manager (another process) reads them from
    /// the vault: stored with the sequence by one client, read by another.
    /// </summary>
    public class SequenceReportSettingsTests : IDisposable
    {
        private readonly DataVault m_Vault = new DataVault();

        public void Dispose()
        {
            m_Vault.Dispose();
        }

        [Fact]
        public void TheReportSettingsOfASequence_AreReadByAnotherClient()
        {
            Uri sequenceUrl;
            using (m_Vault.OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                var sequence = new Sequence("Run 1", new SubFolder("Samples", ItemCache.GetItem<IDataSource>(m_Vault.Url)));
                sequence.PrintReport = true;
                sequence.SaveElectronicReport = true;
                sequence.ReportingOption = ReportingOption.EndOfSequence;
                scope.Complete();
                sequenceUrl = sequence.Url;
            }

            using (m_Vault.OpenCache())
            {
                var sequence = ItemCache.GetItem<ISequence>(sequenceUrl);
                Assert.True(sequence.PrintReport);
                Assert.True(sequence.SaveElectronicReport);
                Assert.False(sequence.ExportReport);
                Assert.Equal(ReportingOption.EndOfSequence, sequence.ReportingOption);
            }
        }
    }
}
