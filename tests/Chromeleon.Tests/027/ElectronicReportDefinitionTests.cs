/*
 * Each test builds its data in one cache and transaction, completes it, then opens a new cache to
 * check what the vault kept, so nothing passes only because objects are still held in memory.
 * CreateSequence supplies a committed sequence with two injections and hands back only its Url,
 * which the later blocks resolve again with ItemCache.GetItem. An electronic report is built in a
 * fixed order. First comes a template under the sequence, then a report definition made from it
 * over a spreadsheet workbook for its print settings, then one injection report per injection, and
 * last the call that creates or updates the stored item. The lock test instead keeps two caches
 * open at once to act as two clients.
 */
using System;
using System.Linq;
using System.Xml;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Xunit;
using DataReportDefinition = Mivotor.Chromeleon.Data.ReportDefinition;
using UIReportDefinition = Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.IReportDefinition;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition.Tests
{
    /// <summary>
    /// Electronic report definitions (027) on a data vault of the tests: made from a sequence and its report
    /// template as the batch report makes one (058: the template's print settings, each injection's sheets
    /// as a spreadsheet blob), kept as the sequence's electronic report and read back by another client;
    /// the checks before one is made and the recursive lock on the sequence.
    /// </summary>
    public class ElectronicReportDefinitionTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance of the class for every test, so each test gets its own vault,
        /// which Dispose releases.
        /// </summary>
        private readonly DataVault m_Vault = new DataVault();

        public void Dispose()
        {
            m_Vault.Dispose();
        }

        /// <summary>The sequence "Run 1" with the injections "Standard" and "Sample", committed.</summary>
        private Uri CreateSequence()
        {
            // The injections are created with the sequence as parent inside the same completed
            // scope, so later blocks find both through sequence.Injections.
            using (m_Vault.OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                var sequence = new Sequence("Run 1", ItemCache.GetItem<IDataSource>(m_Vault.Url));
                new Injection("Standard", sequence);
                new Injection("Sample", sequence);
                scope.Complete();
                // Only the Url leaves the block; the callers open their own caches and fetch the
                // sequence again from it.
                return sequence.Url;
            }
        }

        [Fact]
        public void AnElectronicReportMadeFromASequenceAndItsTemplate_IsKeptWithTheSequenceAndReadBack()
        {
            Uri sequenceUrl = CreateSequence();
            // Read inside the writing block and kept in a local, so the read-back can compare the
            // stored template id with the template's own.
            Guid templateCopiedId;
            using (m_Vault.OpenCache())
            using (new FormulaOneSideBySideActivationContextScope())
            using (var scope = new CacheTransactionScope())
            {
                var sequence = ItemCache.GetItem<ISequence>(sequenceUrl);
                // A new sequence with two injections and no report yet has no reason to refuse an
                // electronic report.
                Assert.Equal(CreateElectronicReportProhibition.None, sequence.CanCreateElectronicReport());
                // The template is an empty XML document with the sequence as parent; its name
                // comes back below from GetUsedReportTemplate.
                var template = new DataReportDefinition("Template", new XmlDocument(), sequence);
                templateCopiedId = template.CopiedId;

                // The report definition is built only to get the template's print settings, which
                // are passed on when the electronic report definition is made.
                var environment = new DataPresentationEnvironment(new DataPresentationControl());
                using (var spreadsheet = new FormulaOneSpreadsheet())
                using (UIReportDefinition report = ReportDefinitionFactory.CreateReportDefinition(template, environment, null, spreadsheet.Workbook))
                {
                    // The channel and the page count given here are what the read-back asserts as
                    // UsedChannel and NumberOfPages.
                    IElectronicReportDefinition definition = Utilities.CreateElectronicReportDefinition(
                        template, "UV_VIS_1", report.PrintSettings, 2, true, sequence);
                    IWorkbook workbook = spreadsheet.Workbook;
                    ISheet sheet = workbook.GetSheet(0);
                    foreach (IInjection injection in sequence.Injections.Cast<IInjection>())
                    {
                        // The same first sheet is reused for every injection. Its top-left cell is
                        // set to the injection's name before the sheet is written to a blob, so
                        // each blob holds that injection's name, which is how the read-back tells
                        // Sample's report from Standard's.
                        sheet.CellRenderer.SetValue(0, 0, injection.Name);
                        // The sheet info names the sheet, with no signature or report formulas and
                        // a range starting at row 0, column 0.
                        var sheetInfo = new SheetInfo(sheet.Name, new SignatureReportFormulaInfo[0], new ReportFormulaInfo[0],
                            new CellRange(0, 0), null, 0);
                        definition.AddElectronicInjectionReport(injection, new[] { sheetInfo }, workbook.WriteToBlob(new[] { sheet }));
                    }

                    // Only this call makes the data item; it is put under the sequence, which the
                    // assertion below checks.
                    IElectronicReport item = definition.CreateOrUpdateAndAssignElectronicReportDataItem(sequence, sequence);
                    Assert.Same(sequence, item.Parent);
                }
                // Completing the scope keeps the report for the second cache to find.
                scope.Complete();
            }

            // No transaction is opened here, since this block only reads.
            using (m_Vault.OpenCache())
            using (new FormulaOneSideBySideActivationContextScope())
            {
                var sequence = ItemCache.GetItem<ISequence>(sequenceUrl);
                // Single also checks that exactly one electronic report was kept for the sequence.
                IElectronicReport item = sequence.ElectronicReports.Cast<IElectronicReport>().Single();
                // The report is named after the sequence, not after the template.
                Assert.Equal("Run 1", item.Name);

                // The definition is rebuilt from the stored item alone, so each value asserted
                // below has come through storage.
                IElectronicReportDefinition definition = Utilities.CreateElectronicReportDefinition(item);
                Assert.Equal("UV_VIS_1", definition.UsedChannel);
                Assert.Equal(2, definition.NumberOfPages);
                Assert.Equal(templateCopiedId, definition.UsedReportTemplateCopiedId);
                Assert.Equal("Template", definition.GetUsedReportTemplate());
                // the vault gives the injection reports in no stated order
                Assert.Equal(new[] { "Sample", "Standard" }, definition.InjectionReports
                    .Select(report => sequence.Injections.Cast<IInjection>().Single(injection => injection.RelativeId == report.RelativeInjectionId).Name)
                    .OrderBy(name => name, StringComparer.Ordinal));

                // Only Sample's injection report is opened. It is looked up by the injection's
                // relative id, decompressed and loaded into a new workbook, whose top-left cell
                // must hold the name written for that injection.
                IInjection sample = sequence.Injections.Cast<IInjection>().Single(injection => injection.Name == "Sample");
                using (var spreadsheet = new FormulaOneSpreadsheet())
                {
                    spreadsheet.Workbook.ReadFromBlob(definition.GetInjectionReport(sample.RelativeId).GetUncompressedSpreadsheetBlob());
                    Assert.Equal("Sample", spreadsheet.Workbook.GetSheet(0).CellRenderer.GetText(0, 0));
                }
            }
        }

        /// <summary>
        /// A report stored without sheet setup entries is made first, then a fresh cache rebuilds
        /// its definition and saves it again. The same item must come back, so saving updates the
        /// stored report rather than adding a second one.
        /// </summary>
        [Fact]
        public void AStoredElectronicReportWithoutSheetSetups_IsSavedAgain()
        {
            Uri sequenceUrl = CreateSequence();
            using (m_Vault.OpenCache())
            using (new FormulaOneSideBySideActivationContextScope())
            using (var scope = new CacheTransactionScope())
            {
                var sequence = ItemCache.GetItem<ISequence>(sequenceUrl);
                var template = new DataReportDefinition("Template", new XmlDocument(), sequence);
                using (var spreadsheet = new FormulaOneSpreadsheet())
                using (UIReportDefinition report = ReportDefinitionFactory.CreateReportDefinition(template, new DataPresentationEnvironment(new DataPresentationControl()), null, spreadsheet.Workbook))
                {
                    // Page count 1 here; only the missing sheet setups matter to this test.
                    IElectronicReport item = Utilities.CreateElectronicReportDefinition(template, "UV_VIS_1", report.PrintSettings, 1, true, sequence)
                        .CreateOrUpdateAndAssignElectronicReportDataItem(sequence, sequence);
                    // the stored data holds no sheet setup entries
                    var xml = new XmlDocument();
                    xml.LoadXml(item.XmlData);
                    // The matches are copied into a list first, so no node is removed while the
                    // node list from SelectNodes is still being walked.
                    foreach (XmlNode setup in xml.SelectNodes("//SheetSetupCollection/*").Cast<XmlNode>().ToList())
                        setup.ParentNode.RemoveChild(setup);
                    // Writing the edited XML back to the item, inside the completing scope, is
                    // what stores the report without its sheet setups.
                    item.XmlData = xml.OuterXml;
                }
                scope.Complete();
            }

            // This transaction is never completed; the test only checks the object returned by the
            // save.
            using (m_Vault.OpenCache())
            using (new FormulaOneSideBySideActivationContextScope())
            using (new CacheTransactionScope())
            {
                var sequence = ItemCache.GetItem<ISequence>(sequenceUrl);
                IElectronicReport item = sequence.ElectronicReports.Cast<IElectronicReport>().Single();
                Assert.Same(item, Utilities.CreateElectronicReportDefinition(item).CreateOrUpdateAndAssignElectronicReportDataItem(sequence, sequence));
            }
        }

        /// <summary>
        /// A sequence locked recursively through one cache refuses the lock to a second cache open
        /// at the same time, and the first cache can then release it.
        /// </summary>
        [Fact]
        public void ARecursiveLockOnTheSequence_RefusesAnotherClientUntilItIsReleased()
        {
            Uri sequenceUrl = CreateSequence();
            using (var first = m_Vault.OpenCache())
            {
                var sequence = ItemCache.GetItem<ISequence>(sequenceUrl);
                sequence.LockRecursive();
                Assert.Equal(LockableItemStates.LockedRecursive, sequence.LockStatus.CurrentState);

                // This second cache, opened while the first is still open, stands for the other
                // client.
                using (m_Vault.OpenCache())
                {
                    // The same Url gives this cache its own sequence object, and locking it fails
                    // because the first cache holds the lock.
                    var other = ItemCache.GetItem<ISequence>(sequenceUrl);
                    Assert.Throws<RecursiveLockException>(() => other.LockRecursive());
                }

                // The release has to be made by the first client, so its cache is made current
                // again once the inner cache is closed.
                ItemCache.Current = first;
                // TryReleaseRecursiveLock reports success, and the sequence is back to Unlocked.
                Assert.True(sequence.TryReleaseRecursiveLock());
                Assert.Equal(LockableItemStates.Unlocked, sequence.LockStatus.CurrentState);
            }
        }
    }
}
