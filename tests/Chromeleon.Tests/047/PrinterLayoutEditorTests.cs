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
        private readonly string m_Folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "047-" + Guid.NewGuid().ToString("N"));
        private readonly System.Collections.Generic.List<EventHandler> m_Answers = new System.Collections.Generic.List<EventHandler>();

        public PrinterLayoutEditorTests()
        {
            // the licence client the Studio finds after logon; it grants no feature (the editor without its pro features)
            m_Vault.AddService<Mivotor.Chromeleon.Common.LicenseManagement.ILicenseClient>(Mivotor.Chromeleon.Common.LicenseManagement.Stubs.LicenseClientStub.NoFeatures);
        }

        public void Dispose()
        {
            FrameManager.CloseAllOpenFrames(CloseReason.ApplicationExitCall);
            m_Answers.ForEach(answer => Application.Idle -= answer);
            m_Vault.Dispose();
            if (System.IO.Directory.Exists(m_Folder))
                System.IO.Directory.Delete(m_Folder, true);
        }

        /// <summary>The sequence "Run 1" with the injection "Sample" and a report template "Report" of one empty sheet (or
        /// as <paramref name="fill"/> makes it), as the report definition (037) writes it.</summary>
        private Uri CreateReportTemplate(Action<Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.IReportDefinition> fill = null)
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
                    fill?.Invoke(report);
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
        private void ClickWhenShown(string buttonName)
        {
            WhenShown(dialog => dialog.Controls.Find(buttonName, true).Length > 0, dialog => ((Button)dialog.Controls.Find(buttonName, true)[0]).PerformClick());
        }

        /// <summary>Answers the next dialog the program shows modally for which <paramref name="isDialog"/> holds.</summary>
        private void WhenShown(Predicate<Form> isDialog, Action<Form> answer)
        {
            EventHandler idle = null;
            idle = (sender, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(form => form.Modal);
                if (dialog == null || !isDialog(dialog))
                    return;
                Application.Idle -= idle;
                answer(dialog);
            };
            Application.Idle += idle;
            m_Answers.Add(idle);
        }

        /// <summary>
        /// A sheet's condition drop-down given the injections but no condition yet: selecting More conditions opens the
        /// conditions dialog, and its OK makes the condition one of query conditions.
        /// </summary>
        [Fact]
        public void MoreConditionsWithNoConditionYet_OpensTheDialogAndTakesItsQuery()
        {
            Type type = typeof(PrinterLayoutEditor).Assembly.GetType("Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.SetupConditionDropDownControl");
            using (var form = new Form())
            {
                var control = (Control)Activator.CreateInstance(type, true);
                form.Controls.Add(control);
                form.Show();
                type.GetProperty("InjectionList").SetValue(control, new System.Collections.Generic.List<IInjection>(), null);
                var tree = (Syncfusion.Windows.Forms.Tools.TreeViewAdv)type.GetField("treeViewAdv1", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(control);
                var more = tree.Nodes.Cast<Syncfusion.Windows.Forms.Tools.TreeNodeAdv>().Single(node => (node.Tag as string) == "MORE_CONDITIONS");
                bool shown = false;
                WhenShown(dialog => dialog.GetType().Name == "MoreInjectionConditionForm", dialog =>
                {
                    shown = true;
                    dialog.DialogResult = DialogResult.OK;
                });

                tree.SelectedNode = more;
                Assert.True(shown);
                var condition = (Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings.SetupCondition)type.GetProperty("Value").GetValue(control, null);
                Assert.True(condition.InjectionQueryCondition.Enabled);
            }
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

        /// <summary>
        /// The font size buttons of the editor's formatting tab under a culture with a decimal comma: they step from the size
        /// in the size box as the box shows it ("10,5"), and from the cell's font when the box holds no number.
        /// </summary>
        [Fact]
        public void TheFontSizeButtonStepsFromTheShownSizeOrTheCellsFont()
        {
            Uri reportUrl = CreateReportTemplate();
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            using (m_Vault.OpenCache())
            {
                FrameInfo frame = FrameManager.OpenReportDefinition(ItemCache.GetItem<Data.IReportDefinition>(reportUrl));
                Pump();
                PrinterLayoutEditor editor = ((PrinterLayoutPresentationObject)frame.Environment.ActiveObject).PrinterLayoutEditor;
                editor.CurrentReportDefinition.CurrentSheet.Renderer.CellRenderer.Selection = new CellRange(0, 0);
                var size = (ToolStripComboBox)Item(editor.RibbonTabItems.Select(tab => tab.Panel), "m_FontSizeList");
                ToolStripItem increase = Item(editor.RibbonTabItems.Select(tab => tab.Panel), "m_BtFontSizeIncrease");
                try
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                    size.Text = "10,5";
                    increase.PerformClick();
                    Assert.Equal(11.5f, ((System.Drawing.Font)editor.CurrentReportDefinition.QueryStatus("FormatCurrentFont")).Size);

                    size.Text = "";
                    increase.PerformClick();
                    Assert.Equal(12.5f, ((System.Drawing.Font)editor.CurrentReportDefinition.QueryStatus("FormatCurrentFont")).Size);
                }
                finally
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                }
                FrameManager.CloseAllOpenFrames(CloseReason.ApplicationExitCall);
            }
        }

        /// <summary>
        /// The editor's Export of the current injection (its export dialog's default there) as PDF into a folder: the file
        /// holds the sheets selected in the editor (the first and the last of three, each showing the injection's name), one
        /// page each under the injection's bookmark, and the export log opens listing the file.
        /// </summary>
        [Fact]
        public void TheEditorExportsTheSelectedSheetsOfTheCurrentInjectionToPdfAndOpensTheExportLog()
        {
            Uri reportUrl = CreateReportTemplate(report =>
            {
                report.InsertSheet(1);
                report.InsertSheet(2);
                foreach (ISheetDescription sheet in report.SheetCollection)
                {
                    report.CurrentSheet = sheet;
                    sheet.Renderer.CellRenderer.Selection = new CellRange(0, 0);
                    sheet.AddReportFormulaObject("smp.name");
                }
            });
            string[] selected;
            string[] logged = null;
            using (m_Vault.OpenCache())
            {
                FrameInfo frame = FrameManager.OpenReportDefinition(ItemCache.GetItem<Data.IReportDefinition>(reportUrl));
                Pump();
                PrinterLayoutEditor editor = ((PrinterLayoutPresentationObject)frame.Environment.ActiveObject).PrinterLayoutEditor;
                var sheets = editor.CurrentReportDefinition.SheetCollection.ToList();
                Assert.Equal(3, sheets.Count);
                // the first and the last sheet selected (as a click and a control-click on their tabs select them)
                editor.CurrentReportDefinition.CurrentSheet = sheets[0];
                editor.CurrentReportDefinition.SelectedSheets = new[] { sheets[0], sheets[2] };
                selected = editor.CurrentReportDefinition.SelectedSheets.Select(sheet => sheet.Name).ToArray();
                Assert.Equal(2, selected.Length);

                // the export dialog opens on the current injection: PDF, into the folder, OK
                WhenShown(dialog => dialog is Views.ExportSettingsForm, settings =>
                {
                    ((Syncfusion.Windows.Forms.Tools.CheckBoxAdv)settings.Controls.Find("checkBoxPDFFormat", true)[0]).Checked = true;
                    settings.Controls.Find("textBoxLocation", true)[0].Text = m_Folder;
                    ((Syncfusion.Windows.Forms.ButtonAdv)settings.Controls.Find("buttonOkay", true)[0]).PerformClick();
                });
                // the export log: its lines, then closed
                WhenShown(dialog => dialog is Views.ExportLogDialog, log =>
                {
                    logged = ((ListView)log.Controls.Find("listView", true)[0]).Items.Cast<ListViewItem>().Select(line => line.Text).ToArray();
                    log.Close();
                });
                // the question whether to keep the changed export settings: No
                WhenShown(dialog => dialog.GetType().DeclaringType == typeof(MessageBox), question => question.DialogResult = DialogResult.No);
                editor.Export();
                FrameManager.CloseAllOpenFrames(CloseReason.ApplicationExitCall);
            }

            string file = Assert.Single(System.IO.Directory.GetFiles(m_Folder, "*.pdf", System.IO.SearchOption.AllDirectories));
            Assert.NotNull(logged);
            Assert.Contains(logged, line => line.Contains(System.IO.Path.GetFileName(file)));
            using (PdfSharp.Pdf.PdfDocument pdf = PdfSharp.Pdf.IO.PdfReader.Open(file, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import))
            {
                Assert.Equal(2, pdf.PageCount);
                PdfSharp.Pdf.PdfOutline injection = Assert.Single(pdf.Outlines);
                Assert.Equal("Sample", injection.Title);
                Assert.Equal(selected, injection.Outlines.Select(sheet => sheet.Title).ToArray());
            }
        }
    }
}
