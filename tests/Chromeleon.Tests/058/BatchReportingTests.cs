using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.PrintService.Server;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;
using DataReportDefinition = Mivotor.Chromeleon.Data.ReportDefinition;
using IReportDefinition = Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.IReportDefinition;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.Tests
{
    /// <summary>
    /// Batch reporting (058) on a data vault of the tests (018's DataVault): a sequence's report template, made as 037's
    /// tests make one, exported for the sequence's injections as the report manager (063) exports it.
    /// </summary>
    public class BatchReportingTests : IDisposable
    {
        private readonly DataVault m_Vault = new DataVault();
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "058-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            m_Vault.Dispose();
            if (Directory.Exists(m_Folder))
                Directory.Delete(m_Folder, true);
        }

        /// <summary>The sequence "Run 1" with the injections "Standard" and "Sample", and its report "Report".</summary>
        private ISequence CreateSequence()
        {
            Uri url;
            using (var scope = new CacheTransactionScope())
            {
                var sequence = new Sequence("Run 1", ItemCache.GetItem<IDataSource>(m_Vault.Url));
                new Injection("Standard", sequence);
                new Injection("Sample", sequence);
                new DataReportDefinition("Report", new XmlDocument(), sequence);
                scope.Complete();
                url = sequence.Url;
            }
            return ItemCache.GetItem<ISequence>(url);
        }

        /// <summary>
        /// The report template's sheet shows the injection's name; its export settings (PDF of every sheet, into the
        /// folder and the sequence's folder, named by the injection; and text of the same) are exported as the report
        /// designer (047) exports them.
        /// </summary>
        [Fact]
        public void AnExportToPdfAndTextWritesEachInjectionsReport()
        {
            using (m_Vault.OpenCache())
            using (new FormulaOneSideBySideActivationContextScope())
            {
                ISequence sequence = CreateSequence();
                var environment = new DataPresentationEnvironment(new DataPresentationControl());
                var contextHelper = new DataPresentationContextHelper(environment.Context);
                contextHelper.CurrentSequence = sequence;
                contextHelper.CurrentSampleList = sequence.Injections.Cast<IInjection>().ToList();
                contextHelper.CurrentSample = contextHelper.CurrentSampleList.First();
                BatchExportEngine engine;
                using (var spreadsheet = new FormulaOneSpreadsheet())
                using (IReportDefinition report = ReportDefinitionFactory.CreateReportDefinition(sequence.ReportDefinitions.Cast<Data.IReportDefinition>().Single(), environment, null, spreadsheet.Workbook))
                using (var injections = new BatchReportInjectionCollection(sequence))
                {
                    report.CurrentSheet.Renderer.CellRenderer.Selection = new CellRange(0, 0);
                    report.CurrentSheet.AddReportFormulaObject("smp.name");
                    IExportSettings export = report.ExportSettings;
                    export.ExportResultsToPDF = true;
                    export.Location = m_Folder;
                    export.DirectoryFormula = "{seq.name}";
                    export.PDFResultParameters.FileNameFormula = "{smp.name}";
                    export.ExportMode = ExecutionMode.Summary;  // every sheet, switched on for all injections
                    foreach (ISetup setup in export.PDFResultParameters.SheetSetupCollection)
                        setup.IsActive = true;
                    export.ExportResultsToText = true;
                    export.TextResultParameters.FileNameFormula = "{smp.name}";
                    engine = new BatchExportEngine();
                    engine.Export(report, injections, sequence.GetResolvedPreferredChannel(), export, BatchMode.BatchReport);
                }

                Assert.False(engine.Log.HasError, engine.Log.FirstError);
                foreach (string injection in new[] { "Standard", "Sample" })
                {
                    string file = Path.Combine(m_Folder, "Run 1", injection + ".pdf");
                    Assert.True(File.Exists(file), file);
                    using (PdfDocument pdf = PdfReader.Open(file, PdfDocumentOpenMode.Import))
                    {
                        Assert.Equal(1, pdf.PageCount);
                        PdfOutline bookmark = Assert.Single(pdf.Outlines);
                        Assert.Equal(injection, bookmark.Title);
                        Assert.Single(bookmark.Outlines);
                    }
                    Assert.Equal(injection, File.ReadAllLines(Path.Combine(m_Folder, "Run 1", injection + ".txt")).First());
                }
            }
        }

        /// <summary>The CUPS queue of .ci/cups-setup, whose device is this file: each job it prints replaces the file.</summary>
        private const string Printer = "FilePrinter";
        private const string PrinterFile = "/var/spool/file-printer/FilePrinter.ps";

        /// <summary>
        /// The report template prints each injection on a page; printed with its print settings naming the CUPS printer
        /// (every sheet, for all injections) as the report designer (047) prints it, both injections' pages reach the
        /// printer's file as one job, each page showing its injection's name.
        /// </summary>
        [Fact]
        public void APrintSendsAllInjectionsReportsToThePrinterAsOneJob()
        {
            using (m_Vault.OpenCache())
            using (new FormulaOneSideBySideActivationContextScope())
            {
                ISequence sequence = CreateSequence();
                var environment = new DataPresentationEnvironment(new DataPresentationControl());
                BatchPrintEngine engine;
                File.Delete(PrinterFile);
                using (var spreadsheet = new FormulaOneSpreadsheet())
                using (IReportDefinition report = ReportDefinitionFactory.CreateReportDefinition(sequence.ReportDefinitions.Cast<Data.IReportDefinition>().Single(), environment, null, spreadsheet.Workbook))
                using (var injections = new BatchReportInjectionCollection(sequence))
                {
                    report.CurrentSheet.Renderer.CellRenderer.Selection = new CellRange(0, 0);
                    report.CurrentSheet.AddReportFormulaObject("smp.name");
                    IPrintSettings print = report.PrintSettings;
                    print.PrinterName = Printer;
                    print.PrintMode = ExecutionMode.Summary;
                    foreach (ISetup setup in print.SheetSetupCollection)
                        setup.IsActive = true;
                    engine = new BatchPrintEngine();
                    engine.Print(report, injections, sequence.GetResolvedPreferredChannel(), print, BatchMode.BatchReport);
                }

                Assert.False(engine.Log.HasError, engine.Log.FirstError);
                // CUPS writes the job after the program handed it over: wait for the PostScript's end
                string job = null;
                for (int i = 0; i < 600 && (job == null || !job.Contains("\n%%EOF")); i++)
                {
                    System.Threading.Thread.Sleep(100);
                    job = File.Exists(PrinterFile) ? File.ReadAllText(PrinterFile) : null;
                }
                Assert.NotNull(job);
                Assert.StartsWith("%!PS", job);
                // one job: its pages, each with the text it shows (the strings of its text operators)
                string[] pages = job.Split(new[] { "\n%%Page:" }, StringSplitOptions.None).Skip(1).ToArray();
                Assert.Equal(2, pages.Length);
                string[] texts = pages.Select(page => string.Concat(page.Split('\n').Where(line => line.EndsWith("TJ") || line.EndsWith("Tj"))
                    .SelectMany(line => Regex.Matches(line, @"\(([^)]*)\)").Cast<Match>().Select(match => match.Groups[1].Value)))).ToArray();
                Assert.Contains("Standard", texts[0]);
                Assert.Contains("Sample", texts[1]);
            }
        }

        /// <summary>The print service (one instance taking calls at the same time) keeps every alias of calls made at once.</summary>
        [Fact]
        public void PrinterAliasesAddedAtTheSameTimeAreAllKept()
        {
            using (m_Vault.OpenCache())
            {
                var server = new PrintServiceServer(DiscoveryAccess.Instance);
                string[] aliases = Enumerable.Range(0, 40).Select(i => "058 printer " + i).ToArray();
                try
                {
                    var added = new bool[aliases.Length];
                    Thread[] calls = aliases.Select((alias, i) => new Thread(() => added[i] = server.AddEditPrinterAlias(alias, Printer))).ToArray();
                    foreach (Thread call in calls)
                        call.Start();
                    foreach (Thread call in calls)
                        call.Join();
                    Assert.All(added, Assert.True);
                    Assert.All(aliases, alias => Assert.Contains(alias, server.GetSharedPrinters().Keys));
                }
                finally
                {
                    foreach (string alias in aliases)
                        server.RemovePrinterAlias(alias);
                    server.Dispose();
                }
            }
        }
    }
}
