using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Xunit;
using DataReportDefinition = Mivotor.Chromeleon.Data.ReportDefinition;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Tests
{
    /// <summary>
    /// The printer layout editor (047) in the Studio (021) on a report template of a vault of the tests (under xvfb): the
    /// frame manager opens the template, the Studio creates the category and the editor from its files, a report formula
    /// is inserted in a cell from the insertion tab and saved with the Studio's save button, and another client reads it back.
    /// </summary>
    public class PrinterLayoutEditorTests : IDisposable
    {
        private readonly DataVault m_Vault = new DataVault();

        public PrinterLayoutEditorTests()
        {
            // the licence client the Studio finds after logon; it grants no feature (the editor without its pro features)
            m_Vault.AddService<Mivotor.Chromeleon.Common.LicenseManagement.ILicenseClient>(Mivotor.Chromeleon.Common.LicenseManagement.Stubs.LicenseClientStub.NoFeatures);
        }

        public void Dispose()
        {
            FrameManager.CloseAllOpenFrames(CloseReason.ApplicationExitCall);
            m_Vault.Dispose();
        }

        /// <summary>The sequence "Run 1" with the injection "Sample" and a report template "Report" of one empty sheet, as the
        /// report definition (037) writes it.</summary>
        private Uri CreateReportTemplate()
        {
            using (m_Vault.OpenCache())
            using (new FormulaOneSideBySideActivationContextScope())
            {
                DataReportDefinition item;
                using (var scope = new CacheTransactionScope())
                {
                    var sequence = new Sequence("Run 1", ItemCache.GetItem<IDataSource>(m_Vault.Url));
                    new Injection("Sample", sequence);
                    item = new DataReportDefinition("Report", new XmlDocument(), sequence);
                    scope.Complete();
                }
                var environment = new DataPresentationEnvironment(new Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow.DataPresentationControl());
                using (var spreadsheet = new FormulaOneSpreadsheet())
                using (Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.IReportDefinition report = ReportDefinition.Utilities.ReportDefinitionFactory.CreateReportDefinition(item, environment, null, spreadsheet.Workbook))
                using (var scope = new CacheTransactionScope())
                {
                    Assert.True(report.SaveToCache());
                    scope.Complete();
                }
                return item.Url;
            }
        }

        private static void Pump()
        {
            for (int i = 0; i < 20; i++)
                Application.DoEvents();
        }

        /// <summary>The tool strip item of that name in the controls (their strips, the strips' panels and drop-downs).</summary>
        private static ToolStripItem Item(System.Collections.Generic.IEnumerable<Control> controls, string name)
        {
            foreach (Control control in controls)
            {
                var items = new System.Collections.Generic.Queue<ToolStripItem>((control as ToolStrip)?.Items.Cast<ToolStripItem>() ?? new ToolStripItem[0]);
                while (items.Count > 0)
                {
                    ToolStripItem item = items.Dequeue();
                    if (item.Name == name)
                        return item;
                    if (item is ToolStripControlHost host && host.Control is ToolStrip strip)
                        foreach (ToolStripItem inner in strip.Items)
                            items.Enqueue(inner);
                }
                ToolStripItem found = Item(control.Controls.Cast<Control>(), name);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>Answers the next dialog the program shows modally by clicking its button of that name.</summary>
        private static void ClickWhenShown(string buttonName)
        {
            EventHandler click = null;
            click = (sender, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(form => form.Modal);
                Control[] buttons = dialog == null ? new Control[0] : dialog.Controls.Find(buttonName, true);
                if (buttons.Length == 0)
                    return;
                Application.Idle -= click;
                ((Button)buttons[0]).PerformClick();
            };
            Application.Idle += click;
        }

        [Fact]
        public void TheEditorOpensAReportTemplateOfTheVaultAndSavesACellFormula()
        {
            Uri reportUrl = CreateReportTemplate();
            using (m_Vault.OpenCache())
            {
                var item = ItemCache.GetItem<Data.IReportDefinition>(reportUrl);
                FrameInfo frame = FrameManager.OpenReportDefinition(item);
                Pump();

                var presentationObject = Assert.IsType<PrinterLayoutPresentationObject>(frame.Environment.ActiveObject);
                PrinterLayoutEditor editor = presentationObject.PrinterLayoutEditor;
                Assert.Same(item, editor.CurrentReportDefinition.DataItem);

                // the sequence's name, as the insertion tab's sequence formulas offer it, into the first cell
                editor.CurrentReportDefinition.CurrentSheet.Renderer.CellRenderer.Selection = new CellRange(0, 0);
                var sequenceFormulas = (ToolStripDropDownButton)Item(editor.RibbonTabItems.Select(tab => tab.Panel), "m_DropDownSequenceFormulas");
                sequenceFormulas.DropDownItems.Cast<ToolStripItem>().Single(formula => formula.Tag is Mivotor.Common.ReportFormula.Categories.IReportVariableDescription variable && variable.Id == "name").PerformClick();
                Assert.True(editor.CurrentReportDefinition.IsModified);

                // saved with the Studio's save button, the save dialog's OK
                Assert.Contains(item, ((IDataItem)item.Parent).GetTxContext().AllModifiedDataItems);
                ClickWhenShown("buttonAdvOk");
                ((ToolStripButton)frame.Window.GetType().GetField("m_SaveButton", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(frame.Window)).PerformClick();
                Assert.False(editor.CurrentReportDefinition.IsModified);
                // closed while the cache is open (outside it the Studio refuses to close and its window stays)
                FrameManager.CloseAllOpenFrames(CloseReason.ApplicationExitCall);
            }

            using (m_Vault.OpenCache())
            using (new FormulaOneSideBySideActivationContextScope())
            {
                var item = ItemCache.GetItem<Data.IReportDefinition>(reportUrl);
                var environment = new DataPresentationEnvironment(new Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow.DataPresentationControl());
                var sequence = (ISequence)item.Parent;
                var contextHelper = new DataPresentationContextHelper(environment.Context) { CurrentSequence = sequence };
                contextHelper.CurrentSampleList = sequence.Injections.Cast<IInjection>().ToList();
                contextHelper.CurrentSample = contextHelper.CurrentSampleList.Single();
                using (var spreadsheet = new FormulaOneSpreadsheet())
                using (Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.IReportDefinition report = ReportDefinition.Utilities.ReportDefinitionFactory.CreateReportDefinition(item, environment, null, spreadsheet.Workbook))
                {
                    report.Render(RenderOptions.RenderAllSheetObjects);
                    Assert.Single(report.CurrentSheet.SheetObjectCollection);
                    Assert.Equal("Run 1", report.CurrentSheet.Renderer.CellRenderer.GetText(0, 0));
                }
            }
        }
    }
}
