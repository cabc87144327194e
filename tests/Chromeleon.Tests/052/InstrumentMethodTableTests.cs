using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Mivotor.Chromeleon.InstrumentMethod.Implementation;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Common.Controls;
using Xunit;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tests
{
    /// <summary>
    /// Report tables (052) of a sequence of a vault of the tests (018's DataVault), made by the report view's table
    /// registry for the Studio's environment of the sequence (021, under xvfb) and rendered into a sheet of the
    /// spreadsheet wrapper (108), as the report pane does.
    /// </summary>
    public class InstrumentMethodTableTests : IDisposable
    {
        private readonly DataVault m_Vault = new DataVault();

        /// <summary>The client the Studio opens in; its frames close (rolling their transactions back) while it is open.</summary>
        private ItemCache m_Cache;

        public InstrumentMethodTableTests()
        {
            m_Vault.AddService<Mivotor.Chromeleon.Common.LicenseManagement.ILicenseClient>(Mivotor.Chromeleon.Common.LicenseManagement.Stubs.LicenseClientStub.NoFeatures);
        }

        public void Dispose()
        {
            FrameManager.CloseAllOpenFrames(CloseReason.ApplicationExitCall);
            m_Cache?.Dispose();
            m_Vault.Dispose();
        }

        /// <summary>The sequence "Run" whose injection "Sample" uses the instrument method "Gradient" of the script.</summary>
        private Uri CreateSequence(string script)
        {
            using (m_Vault.OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                var sequence = new Sequence("Run", ItemCache.GetItem<IDataSource>(m_Vault.Url));
                var method = new Mivotor.Chromeleon.Data.InstrumentMethod("Gradient", "Gradient run", "LC1", "Server1",
                    new Method { Type = MethodType.UserTask, Comment = "Flow ramp", Script = script });
                sequence.InstrumentMethods.Add(method);
                var injection = new Injection("Sample", sequence);
                injection.InstrumentMethodName.Value = "Gradient";
                scope.Complete();
                return sequence.Url;
            }
        }

        /// <summary>
        /// The sequence "Run" whose injection "New" uses the method "Gradient" of the script and "Old" the method
        /// "Legacy" of the older data system (no server) with its program text.
        /// </summary>
        private Uri CreateSequenceOfANewAndAnOldMethod(string script, string legacyScript)
        {
            using (m_Vault.OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                var sequence = new Sequence("Run", ItemCache.GetItem<IDataSource>(m_Vault.Url));
                sequence.InstrumentMethods.Add(new Mivotor.Chromeleon.Data.InstrumentMethod("Gradient", "Gradient run", "LC1", "Server1",
                    new Method { Type = MethodType.UserTask, Script = script }));
                var legacy = new Method { Type = MethodType.UserTask };
                new LegacyMethodScriptData(legacyScript).WriteTo(legacy);
                sequence.InstrumentMethods.Add(new Mivotor.Chromeleon.Data.InstrumentMethod("Legacy", "Old run", "LC1", "", legacy));
                new Injection("New", sequence).InstrumentMethodName.Value = "Gradient";
                new Injection("Old", sequence).InstrumentMethodName.Value = "Legacy";
                scope.Complete();
                return sequence.Url;
            }
        }

        private IReportTable OpenTable(Uri sequenceUrl, string id)
        {
            m_Cache = m_Vault.OpenCache();
            FrameInfo frame = FrameManager.OpenSequenceFrame(ItemCache.GetItem<ISequence>(sequenceUrl), null, null, null);
            frame.ActivateFrame();
            for (int i = 0; i < 10; i++)
                Application.DoEvents();
            return ReportTableFactory.CreateReportTable(id, frame.Environment, Guid.NewGuid());
        }

        [Fact]
        public void TheInstrumentMethodTableListsTheScriptOneStepARow()
        {
            Uri sequenceUrl = CreateSequence(
                "Pump.Flow = 0.5 // start slowly\n" +
                "0.000 Sampler.Inject\n" +
                "; ramp\n" +
                "1.5 Pump.Flow = 1.25\n");
            IReportTable table = OpenTable(sequenceUrl, "instrument_method");
            using (var spreadsheet = new FormulaOneSpreadsheet())
            {
                ICellRenderer cells = spreadsheet.Workbook.Sheets.First().CellRenderer;
                table.Renderer = cells;
                table.Visible = true;
                table.Render();

                // one body row a step (time, command, value, comment), each in its own row and in the script's order
                int first = table.NumberOfHeaderRows;
                var rows = Enumerable.Range(first, table.NumberOfBodyRows)
                    .Select(r => string.Join("|", Enumerable.Range(0, table.NumberOfColumns).Select(c => cells.GetText(r, c))))
                    .ToArray();
                Assert.Equal(new[]
                {
                    "|Initial|||",
                    "||Pump.Flow|0.5|start slowly",
                    "|0|||",
                    "||Sampler.Inject||",
                    "||ramp||",
                    "|1.5|||",
                    "||Pump.Flow|1.25|",
                    "End||||",
                }, rows);
            }
        }

        [Fact]
        public void AnOldMethodShowsOneColumnAndTheNextNewMethodFiveWithoutStrayColumns()
        {
            Uri sequenceUrl = CreateSequenceOfANewAndAnOldMethod("1.5 Pump.Flow = 1.25\n", "0.000\tInject\n");
            IReportTable table = OpenTable(sequenceUrl, "instrument_method");
            var context = new DataPresentationContextHelper(table.Environment.Context);
            using (var spreadsheet = new FormulaOneSpreadsheet())
            {
                ICellRenderer cells = spreadsheet.Workbook.Sheets.First().CellRenderer;
                table.Renderer = cells;
                table.Visible = true;
                Func<string, string> render = name =>
                {
                    context.CurrentSample = context.CurrentSampleList.Single(injection => injection.Name == name);
                    table.Render();
                    return string.Join("|", Enumerable.Range(0, 9).Select(c => cells.GetText(0, c)));
                };

                string newHeader = render("New");
                Assert.Equal(5, table.NumberOfColumns);
                // the old method's header stands alone, without the new method's column titles beside it
                Assert.EndsWith("||||||||", render("Old"));
                Assert.Equal(1, table.NumberOfColumns);
                Assert.Equal(newHeader, render("New"));
                Assert.Equal(5, table.NumberOfColumns);
            }
        }
    }
}
