using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Common.Controls;
using Xunit;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tests
{
    /// <summary>
    /// The report pane (052) in the Studio (021) that the frame manager opens on a sequence of a vault of the tests (under
    /// xvfb): the Studio creates it from its modules file when the pane is shown.
    /// </summary>
    public class ReportViewObjectTests : IDisposable
    {
        private readonly DataVault m_Vault = new DataVault();

        public ReportViewObjectTests()
        {
            // the licence client the Studio finds after logon; it grants no feature (no report designer)
            m_Vault.AddService<Mivotor.Chromeleon.Common.LicenseManagement.ILicenseClient>(Mivotor.Chromeleon.Common.LicenseManagement.Stubs.LicenseClientStub.NoFeatures);
        }

        public void Dispose()
        {
            m_Vault.Dispose();
        }

        private ISequence CreateSequence()
        {
            Uri url;
            using (var scope = new CacheTransactionScope())
            {
                var sequence = new Sequence("Run 1", ItemCache.GetItem<IDataSource>(m_Vault.Url));
                new Injection("Blank", sequence);
                new Injection("Sample", sequence);
                scope.Complete();
                url = sequence.Url;
            }
            return ItemCache.GetItem<ISequence>(url);
        }

        private static void Pump()
        {
            for (int i = 0; i < 20; i++)
                Application.DoEvents();
        }

        private static System.Collections.Generic.IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                    yield return grandChild;
            }
        }

        private static System.Collections.Generic.IEnumerable<ToolStripItem> Items(ToolStripItemCollection items)
        {
            foreach (ToolStripItem item in items)
            {
                yield return item;
                var host = item as ToolStripControlHost;
                if (host != null && host.Control is ToolStrip)
                    foreach (ToolStripItem inner in Items(((ToolStrip)host.Control).Items))
                        yield return inner;
            }
        }

        /// <summary>The button of the Studio's ribbon with the name.</summary>
        private static ToolStripItem Button(Form window, string name)
        {
            return All(window).OfType<ToolStrip>().SelectMany(strip => Items(strip.Items)).First(item => item.Name == name);
        }

        [Fact]
        public void TheStudioCreatesTheReportPaneFromItsModulesAndItsRibbonInsertsATableOnASheetOfItsOwn()
        {
            using (m_Vault.OpenCache())
            {
                FrameInfo frame = FrameManager.OpenSequenceFrame(CreateSequence(), null, null, null);
                frame.ActivateFrame();
                Pump();

                frame.SelectActiveObject(ReportViewObject.OBJECT_TYPE_ID);
                Pump();

                var report = Assert.IsType<ReportViewObject>(frame.Environment.ActiveObject);
                var spreadsheet = Assert.IsAssignableFrom<FormulaOneSpreadsheet>(((IDataPresentationObject)report).Window);
                Assert.True(spreadsheet.Visible);
                Assert.Equal(new[] { "Blank table" }, spreadsheet.Workbook.Sheets.Select(sheet => sheet.Name).ToArray());

                // the ribbon's Insert Integration Table button adds the table on a sheet of its own, made the current one
                Button(frame.Window, "toolStripButtonInsertIntegrationTable").PerformClick();
                Pump();
                Assert.Equal(new[] { "Integration", "Blank table" }, spreadsheet.Workbook.Sheets.Select(sheet => sheet.Name).ToArray());
                Assert.Equal("Integration", spreadsheet.Workbook.CurrentSheet.Name);

                // closed while the cache is open (outside it the Studio refuses to close and its window stays)
                frame.Close(CloseReason.ApplicationExitCall);
                Assert.DoesNotContain(frame, FrameManager.OpenFrames);
            }
        }
    }
}
