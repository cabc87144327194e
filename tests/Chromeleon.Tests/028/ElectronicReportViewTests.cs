using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Mivotor.Chromeleon.Common.LicenseManagement;
using Mivotor.Chromeleon.Common.LicenseManagement.Stubs;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Wizard;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.LogicUtil.Commands;
using Xunit;
using DataReportDefinition = Mivotor.Chromeleon.Data.ReportDefinition;
using UIReportDefinition = Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.IReportDefinition;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Tests
{
    /// <summary>
    /// The electronic report view (028) on a data vault of the tests (under xvfb): the creation wizard (as the shell, 005,
    /// opens it for a sequence) freezes the sequence's injections into an electronic report through the report template
    /// that the report definition (037) wrote; the Studio (021) opens that report in the category and presentation object
    /// its files name, and a signature change is refused there, as the licence client grants no Compliance Tools.
    /// </summary>
    public class ElectronicReportViewTests : IDisposable
    {
        private const string PdfConverter = "Chromeleon 7 PDF Converter";
        private readonly DataVault m_Vault = new DataVault();

        public ElectronicReportViewTests()
        {
            // the licence client the program finds after logon: it grants no feature
            m_Vault.AddService<ILicenseClient>(LicenseClientStub.NoFeatures);
            // the PDF converter printer, which the machine's installation provides (here its driver stand-in installs it
            // in the process): electronic reports are rendered on it
            new CDIntfEx.CDIntfExClass().DriverInit(PdfConverter);
        }

        public void Dispose()
        {
            FrameManager.CloseAllOpenFrames(CloseReason.ApplicationExitCall);
            m_Vault.Dispose();
        }

        /// <summary>
        /// The sequence "Run 1" with the injections "Standard" and "Sample" and its report template "Report", whose first
        /// cell shows the injection's name, as the report definition writes it.
        /// </summary>
        private Uri CreateSequence()
        {
            using (m_Vault.OpenCache())
            using (new FormulaOneSideBySideActivationContextScope())
            {
                ISequence sequence;
                DataReportDefinition template;
                using (var scope = new CacheTransactionScope())
                {
                    sequence = new Sequence("Run 1", ItemCache.GetItem<IDataSource>(m_Vault.Url));
                    new Injection("Standard", sequence);
                    new Injection("Sample", sequence);
                    template = new DataReportDefinition("Report", new XmlDocument(), sequence);
                    scope.Complete();
                }
                var environment = new DataPresentationEnvironment(new DataPresentationControl());
                new DataPresentationContextHelper(environment.Context) { CurrentSequence = sequence };
                using (var spreadsheet = new FormulaOneSpreadsheet())
                using (UIReportDefinition report = ReportDefinitionFactory.CreateReportDefinition(template, environment, null, spreadsheet.Workbook))
                using (var scope = new CacheTransactionScope())
                {
                    report.CurrentSheet.Renderer.CellRenderer.Selection = new CellRange(0, 0);
                    report.CurrentSheet.AddReportFormulaObject("smp.name");
                    Assert.True(report.SaveToCache());
                    scope.Complete();
                }
                return sequence.Url;
            }
        }

        private static void Pump()
        {
            for (int i = 0; i < 20; i++)
                Application.DoEvents();
        }

        private static T Find<T>(Control parent, Func<T, bool> match) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                if (child is T found && match(found))
                    return found;
                T inner = Find(child, match);
                if (inner != null)
                    return inner;
            }
            return null;
        }

        /// <summary>Runs the wizard on the sequence as the shell does and finishes it on its one page.</summary>
        private static IElectronicReport RunWizard(ISequence sequence)
        {
            using (var wizardForm = new ElectronicReportCreationWizardForm(sequence, null))
            {
                wizardForm.Show();
                Pump();
                // the user ticks the template's sheet in the page's sheet list (the sheets the report freezes)
                var sheets = Find<PrinterLayout.Views.SetupControl>(wizardForm, control => true);
                foreach (ReportDefinition.BatchReportSettings.ISheetSetup sheet in (System.Collections.IEnumerable)sheets.DataSource)
                    sheet.IsActive = true;
                Button finish = Find<Button>(wizardForm, button => button.Text == "Finish");
                Assert.True(finish.Enabled, "the page did not validate the sequence's report template");
                // a log the creation shows (it shows one only for errors) is read and closed
                var log = new System.Collections.Generic.List<string>();
                EventHandler closeLog = (sender, e) =>
                {
                    foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(form => form.Modal && form.GetType().Name.EndsWith("LogDialog")).ToList())
                    {
                        ListView list = Find<ListView>(dialog, control => true);
                        log.Add(dialog.Text);
                        if (list != null)
                            log.AddRange(list.Items.Cast<ListViewItem>().Select(item => item.Text));
                        dialog.Close();
                    }
                };
                Application.Idle += closeLog;
                try
                {
                    finish.PerformClick();
                    Pump();
                }
                finally
                {
                    Application.Idle -= closeLog;
                }
                Assert.True(log.Count == 0, string.Join("\n", log));
                Assert.Equal(DialogResult.OK, wizardForm.DialogResult);
                return wizardForm.ElectronicReport;
            }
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

        /// <summary>
        /// The sequence open in the Studio, the electronic report made there by the wizard (into the Studio's transaction
        /// of the sequence) and saved with the Studio's save button.
        /// </summary>
        private static IElectronicReport CreateInStudio(ISequence sequence)
        {
            FrameInfo frame = FrameManager.OpenFrame(sequence);
            Pump();
            IElectronicReport report = RunWizard(sequence);
            ClickWhenShown("buttonAdvOk");
            ((ToolStripButton)frame.Window.GetType().GetField("m_SaveButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(frame.Window)).PerformClick();
            Pump();
            FrameManager.CloseAllOpenFrames(CloseReason.ApplicationExitCall);
            return report;
        }

        [Fact]
        public void TheWizardCreatesAnElectronicReportOfTheSequencesInjections()
        {
            Uri sequenceUrl = CreateSequence();
            using (m_Vault.OpenCache())
            using (new FormulaOneSideBySideActivationContextScope())
            {
                IElectronicReport created = CreateInStudio(ItemCache.GetItem<ISequence>(sequenceUrl));
                Assert.NotNull(created);
            }

            // another client reads it back: one injection report a injection, each showing its injection's name
            using (m_Vault.OpenCache())
            using (new FormulaOneSideBySideActivationContextScope())
            {
                var sequence = ItemCache.GetItem<ISequence>(sequenceUrl);
                IElectronicReport item = sequence.ElectronicReports.Cast<IElectronicReport>().Single();
                IElectronicReportDefinition definition = ElectronicReportDefinition.Utilities.CreateElectronicReportDefinition(item);
                Assert.Equal("Report", definition.GetUsedReportTemplate());
                foreach (IInjection injection in sequence.Injections.Cast<IInjection>())
                {
                    using (var spreadsheet = new FormulaOneSpreadsheet())
                    {
                        spreadsheet.Workbook.ReadFromBlob(definition.GetInjectionReport(injection.RelativeId).GetUncompressedSpreadsheetBlob());
                        Assert.Equal(injection.Name, spreadsheet.Workbook.GetSheet(0).CellRenderer.GetText(0, 0));
                    }
                }
            }
        }

        [Fact]
        public void ASignatureChangeIsRefusedWithoutTheComplianceToolsLicence()
        {
            Uri sequenceUrl = CreateSequence();
            using (m_Vault.OpenCache())
            using (new FormulaOneSideBySideActivationContextScope())
            {
                var sequence = ItemCache.GetItem<ISequence>(sequenceUrl);
                IElectronicReport report = CreateInStudio(sequence);

                // the Studio opens the report in the electronic report category and its presentation object
                FrameInfo frame = FrameManager.OpenElectronicReport(report);
                Pump();
                var presentation = Assert.IsType<ElectronicReportPresentationObject>(frame.Environment.ActiveObject);
                var view = (Control)typeof(ElectronicReportPresentationObject).GetProperty("ElectronicReportView", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(presentation);

                // its ribbon offers no signature step, and says why
                var tab = ((System.Collections.Generic.IEnumerable<Syncfusion.Windows.Forms.Tools.ToolStripTabItem>)view.GetType().GetProperty("RibbonTabItems").GetValue(view)).Single();
                ToolStripItem submit = Find<ToolStrip>(tab.Panel, strip => strip.Items.ContainsKey("toolStripButtonChangeSignStatus")).Items["toolStripButtonChangeSignStatus"];
                Assert.False(submit.Enabled);
                Assert.Equal("No Compliance Tools license.", submit.ToolTipText);

                // the submission asked of the view all the same (as the ribbon asks it) is refused: the message bar says so
                var target = (IChangeCommandTarget)view;
                var command = new ChangeCommand<SignatureStates>("Signature_ChangeSignStatus", "Signature_ChangeSignStatus", "Submit", "Submit",
                    SignatureStates.Submitted, SignatureStates.Unsigned);
                Assert.Equal(MayExecuteResult.ShowDisabled, target.MayExecute(command));
                target.Execute(command);
                Assert.True(frame.Environment.FrameControls.MessageBarController.ContainsMessage(
                    "No Compliance Tools license.  Electronic Signatures could not be signed, verified or removed."));
                // and the sequence, as the sequence editor (038) asks it
                Assert.Equal(ChangeSignatureStateResult.NoComplianceToolsLicense, sequence.ChangeSignatureState(report, SignatureStates.Submitted, null));
                Assert.Equal(SignatureStatus.Unsigned, sequence.ElectronicSignature.Status);
                // closed while the cache is open (outside it the Studio refuses to close)
                FrameManager.CloseAllOpenFrames(CloseReason.ApplicationExitCall);
            }
        }
    }
}
