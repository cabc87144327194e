/*
 * Builds sequences whose report definition holds print settings, with or without a printer name.
 * It checks that GetPriorityPrinterAlias returns a name only while a print service runs in this
 * process and knows that name as an alias. CreateSequence writes the settings through
 * CmDataWriter, then commits the sequence and its report definition in one cache transaction. It
 * reloads the sequence by url. The test then hosts a PrintServiceServer and registers one alias,
 * and a finally block closes the host and the server.
 */
using System;
using System.Linq;
using System.Xml;
using Mivotor.Chromeleon.Data.Print;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.PrintService.Server;
using Mivotor.Common.Serialization;
using Xunit;

namespace Mivotor.Chromeleon.Data.DataItems.Tests
{
    /// <summary>
    /// The printer a sequence's report prints to in the report manager (063's BatchReporter): the alias its report
    /// definition's print settings name, resolved by this computer's print service (058's server on its port).
    /// </summary>
    public class PrinterAliasTests : IDisposable
    {
        private readonly DataVault m_Vault = new DataVault();

        public void Dispose()
        {
            m_Vault.Dispose();
        }

        /// <summary>A sequence of the vault whose report definition's print settings name the printer (none where null).</summary>
        private ISequence CreateSequence(string name, string printer)
        {
            var writer = new CmDataWriter();
            // Nests ReportDefinition and PrintSettings as sub-targets of the writer's root. The
            // resulting XmlDocument becomes the content of the report definition.
            ICmSerializationTarget printSettings = writer.Target.AddSubTarget("ReportDefinition").AddSubTarget("PrintSettings");
            printSettings.WriteBoolean("CreateElectronicReport", false);
            if (printer != null)
                printSettings.WriteString("PrinterName", printer);
            Uri url;
            using (var scope = new CacheTransactionScope())
            {
                var sequence = new Sequence(name, ItemCache.GetItem<IDataSource>(m_Vault.Url));
                new ReportDefinition("Report", writer.XmlDocument, sequence);
                scope.Complete();
                url = sequence.Url;
            }
            // Reloads the committed sequence by url, typed as ISequence.
            return ItemCache.GetItem<ISequence>(url);
        }

        private static string GetPriorityPrinterAlias(ISequence sequence)
        {
            // Single throws unless the sequence has exactly one report definition. CreateSequence
            // always adds exactly one.
            return sequence.GetPriorityPrinterAlias(sequence.ReportDefinitions.Cast<IReportDefinition>().Single());
        }

        [Fact]
        public void AReportWhosePrintSettingsNameAnAliasOfThisComputersPrintServicePrintsToItsPrinter()
        {
            using (m_Vault.OpenCache())
            {
                ISequence named = CreateSequence("Named", "Lab printer");
                // FilePrinter is the real printer behind the alias registered below, not an alias
                // itself, so it still yields null after registration.
                ISequence notAnAlias = CreateSequence("Not an alias", "FilePrinter");
                ISequence none = CreateSequence("None", null);
                Assert.Null(GetPriorityPrinterAlias(named));  // no print service runs here yet

                var server = new PrintServiceServer(DiscoveryAccess.Instance);
                System.ServiceModel.ServiceHost host = PrintServiceHelper.CreatePrintServiceHost(server);
                try
                {
                    // Maps the alias Lab printer to the real printer FilePrinter; the test
                    // requires the call to report success.
                    Assert.True(server.AddEditPrinterAlias("Lab printer", "FilePrinter"));

                    string alias = GetPriorityPrinterAlias(named);
                    Assert.Equal("Lab printer", alias);
                    Assert.Equal("FilePrinter", alias.GetRealPrinterNameFromAlias());
                    Assert.Null(GetPriorityPrinterAlias(notAnAlias));
                    Assert.Null(GetPriorityPrinterAlias(none));
                }
                finally
                {
                    // Runs even when an assertion fails, so neither the host nor the server
                    // outlives the test.
                    host.Close();
                    server.Dispose();
                }
            }
        }
    }
}
