/*
 * Builds a sequence with two injections and an empty report in a test data vault. It then makes a
 * report definition through ReportDefinitionFactory on a spreadsheet workbook, with the sequence
 * current and one injection selected, as the batch report does. Formulas written to cells are
 * saved to the report definition item in a cache transaction. A second definition made from the
 * same item on a fresh workbook renders them and shows the current injection's values. A further
 * test checks that an export file name whose formula yields nothing becomes an underscore.
 */
using System;
using System.Linq;
using System.Xml;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Xunit;
using DataReportDefinition = Mivotor.Chromeleon.Data.ReportDefinition;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Tests
{
    /// <summary>
    /// Report definitions (037) on a data vault of the tests (018's DataVault), in a data presentation environment on a
    /// sequence and its current injection as the batch report makes one (058): made through ReportDefinitionFactory on a
    /// spreadsheet workbook, with report formulas in cells, kept in the report definition item and rendered again.
    /// </summary>
    public class ReportDefinitionTests : IDisposable
    {
        private readonly DataVault m_Vault = new DataVault();

        public void Dispose()
        {
            // The vault is disposed after each test, since xUnit makes a new instance per test.
            m_Vault.Dispose();
        }

        /// <summary>The sequence "Run 1" with the injections "Standard" (10 µl) and "Sample" (25 µl), and an empty report "Report".</summary>
        private ISequence CreateSequence()
        {
            Uri url;
            using (var scope = new CacheTransactionScope())
            {
                var sequence = new Sequence("Run 1", ItemCache.GetItem<IDataSource>(m_Vault.Url));
                AddInjection(sequence, "Standard", 10);
                AddInjection(sequence, "Sample", 25);
                new DataReportDefinition("Report", new XmlDocument(), sequence);
                scope.Complete();
                url = sequence.Url;
            }
            // The URL is read inside the scope, and the sequence is fetched again by it after the
            // transaction has ended, so callers work with the item from the cache.
            return ItemCache.GetItem<ISequence>(url);
        }

        private static void AddInjection(ISequence sequence, string name, double volume)
        {
            var injection = new Injection(name, sequence);
            // The volume is set on a clone of the current value, and the clone is then assigned
            // back through the property.
            var value = (NumericValue)injection.InjectVolume.Clone();
            value.Value = volume;
            injection.InjectVolume = value;
        }

        /// <summary>An environment on the sequence, the injection of the name current (the batch report's way).</summary>
        private static IDataPresentationEnvironment CreateEnvironment(ISequence sequence, string injectionName)
        {
            var environment = new DataPresentationEnvironment(new DataPresentationControl());
            var contextHelper = new DataPresentationContextHelper(environment.Context);
            contextHelper.CurrentSequence = sequence;
            contextHelper.CurrentSampleList = sequence.Injections.Cast<IInjection>().ToList();
            // Single requires exactly one injection of the given name.
            contextHelper.CurrentSample = contextHelper.CurrentSampleList.Single(injection => injection.Name == injectionName);
            return environment;
        }

        [Fact]
        public void AReportDefinitionMadeByTheFactoryIsKeptAndItsFormulaCellsShowTheCurrentInjectionsValues()
        {
            using (m_Vault.OpenCache())
            using (new FormulaOneSideBySideActivationContextScope())
            {
                ISequence sequence = CreateSequence();
                IDataPresentationEnvironment environment = CreateEnvironment(sequence, "Sample");
                var item = sequence.ReportDefinitions.Cast<Data.IReportDefinition>().Single();

                using (var spreadsheet = new FormulaOneSpreadsheet())
                using (IReportDefinition report = ReportDefinitionFactory.CreateReportDefinition(item, environment, null, spreadsheet.Workbook))
                {
                    ISheetDescription sheet = report.CurrentSheet;
                    sheet.Renderer.CellRenderer.Selection = new CellRange(0, 0);
                    // Each formula is placed at the current selection, so the selection is set
                    // before every AddReportFormulaObject call.
                    sheet.AddReportFormulaObject("smp.name");
                    sheet.Renderer.CellRenderer.Selection = new CellRange(1, 0);
                    sheet.AddReportFormulaObject("smp.inject_volume");
                    sheet.Renderer.CellRenderer.Selection = new CellRange(2, 0);
                    sheet.AddReportFormulaObject("rdf.name");
                    using (var scope = new CacheTransactionScope())
                    {
                        // Saving runs in its own transaction scope and must report success.
                        Assert.True(report.SaveToCache());
                        scope.Complete();
                    }
                }

                // A fresh spreadsheet and definition made from the same item show that the
                // formulas come from what was saved, not from the first workbook.
                using (var spreadsheet = new FormulaOneSpreadsheet())
                using (IReportDefinition report = ReportDefinitionFactory.CreateReportDefinition(item, environment, null, spreadsheet.Workbook))
                {
                    // Rendering all sheet objects evaluates the formulas against the environment,
                    // whose current injection is "Sample".
                    report.Render(RenderOptions.RenderAllSheetObjects);

                    ICellRenderer cells = report.CurrentSheet.Renderer.CellRenderer;
                    Assert.Equal(3, report.CurrentSheet.SheetObjectCollection.Count());
                    Assert.Equal("Sample", cells.GetText(0, 0));
                    // The formula put at CellRange(1, 0) is read back at (0, 1), so the selection
                    // and GetText/GetValue take their indices in opposite order. 25 is the volume
                    // of "Sample", not the 10 of "Standard".
                    Assert.Equal(25.0, Convert.ToDouble(cells.GetValue(0, 1)));
                    Assert.Equal("Report", cells.GetText(0, 2));
                }
            }
        }

        [Fact]
        public void AnExportFileNameWhoseFormulaGivesNothingIsAnUnderscore()
        {
            // The formula gives no text, so the name part becomes an underscore and the pdf
            // extension is appended.
            string fileName = BatchReportHelper.InterpretFilePath("exports", "", "{\"\"}", "pdf", null);
            Assert.Equal("_.pdf", System.IO.Path.GetFileName(fileName));
        }
    }
}
