using System;
using System.Linq;
using System.Reflection;
using System.Xml;
using Brimerel.Chromeleon.ReportManager;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Repository.Hierarchy;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Xunit;

namespace Brimerel.Chromeleon.ReportManager.Tests
{
    /// <summary>
    /// The report manager as the print service starts it (<c>Brimerel.Chromeleon.ReportManager.exe "&lt;sequence uri&gt;"</c>):
    /// it looks the sequence up, watches it on its instrument and ends as its code says.
    /// </summary>
    public class ReportManagerTests : IDisposable
    {
        private readonly DataVault m_Vault = new DataVault();

        /// <summary>
        /// The monitor's cache is left to the program's exit, which keeps the in-process server running: it ends here
        /// as at that exit, so that a later test's server is its own.
        /// </summary>
        public void Dispose()
        {
            m_Vault.Dispose();
            DataVault.StopInProcessServer();
        }

        /// <summary>Runs the program's Main with the arguments and returns what it logged.</summary>
        private static string[] RunMain(params string[] args)
        {
            Type program = typeof(SequenceMonitor).Assembly.GetType("Brimerel.Chromeleon.ReportManager.Program");
            var appender = new MemoryAppender();
            var root = ((Hierarchy)LogManager.GetRepository(program.Assembly)).Root;
            root.Repository.Configured = true;
            root.Level = Level.All;
            root.AddAppender(appender);
            try
            {
                program.GetMethod("Main", BindingFlags.Static | BindingFlags.Public).Invoke(null, new object[] { args });
            }
            finally
            {
                root.RemoveAppender(appender);
            }
            return appender.GetEvents().Select(e => e.RenderedMessage + (e.ExceptionObject != null ? " " + e.ExceptionObject.Message : string.Empty)).ToArray();
        }

        [Fact]
        public void StartedWithASequenceOfNoInstrumentItLooksItUpAndEndsWithoutWatchingIt()
        {
            Uri url;
            using (m_Vault.OpenCache())
            {
                using (var scope = new CacheTransactionScope())
                {
                    var sequence = new Sequence("Run 1", ItemCache.GetItem<IDataSource>(m_Vault.Url));
                    new Injection("Sample", sequence);
                    scope.Complete();
                    url = sequence.Url;
                }

                string[] log = RunMain(url.ToString());

                Assert.Contains("Sequence=" + url + ";", log);
                Assert.Contains("Starting monitor", log);
                Assert.Contains(log, line => line.Contains("Sequence is not associated with an instrument"));
                // The lock the run held on the sequence is given up: the next start watches it again.
                var lockFile = (string)typeof(SequenceMonitor).Assembly.GetType("Brimerel.Chromeleon.ReportManager.Program+MonitorLock")
                    .GetMethod("MonitoringCheckFileName", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { url });
                Assert.False(System.IO.File.Exists(lockFile));
            }
        }

        /// <summary>A paper-only print after an injection (no electronic report): the sequence's transaction context the print opened is closed.</summary>
        [Fact]
        public void APaperOnlyPrintLeavesNoTransactionContextOpenOnTheSequence()
        {
            using (m_Vault.OpenCache())
            {
                ISequence sequence;
                IInjection injection;
                using (var scope = new CacheTransactionScope())
                {
                    sequence = new Sequence("Run 1", ItemCache.GetItem<IDataSource>(m_Vault.Url));
                    injection = new Injection("Sample", sequence);
                    new ReportDefinition("Report", new XmlDocument(), sequence);
                    sequence.PreferredReportDefinitionName = "Report";
                    scope.Complete();
                }

                new BatchReporter(new InstrumentStandIn("host", "LC1")).Print(injection, sequence, false, BatchPrintEngine.PrintOutType.CreatePrintout);

                Assert.Null(sequence.GetTxContext());
            }
        }

        /// <summary>A sequence reported after each injection (its default): what is reported when one injection ends is that injection alone.</summary>
        [Fact]
        public void AReportAfterEachInjectionCoversTheInjectionThatEnded()
        {
            using (m_Vault.OpenCache())
            {
                ISequence sequence;
                IInjection injection;
                using (var scope = new CacheTransactionScope())
                {
                    sequence = new Sequence("Run 1", ItemCache.GetItem<IDataSource>(m_Vault.Url));
                    new Injection("Standard", sequence);
                    injection = new Injection("Sample", sequence);
                    scope.Complete();
                }

                new BatchReporter(new InstrumentStandIn("host", "LC1"));
                using (var injections = (BatchReportInjectionCollection)typeof(BatchReporter).GetMethod("GetInjectionCollection", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { injection, sequence }))
                {
                    Assert.Equal(new[] { injection }, injections);
                }
            }
        }

        [Fact]
        public void WithoutASequenceItNamesWhatIsMissingAndEnds()
        {
            Assert.Contains("Must specify a sequence uri.", RunMain());
            Assert.Contains(RunMain("chrom://otherhost/ChromeleonLocal/Run%201"), line => line.Contains("Sequence does not exist"));
        }
    }
}
