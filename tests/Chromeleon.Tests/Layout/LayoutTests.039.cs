using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Mivotor.Chromeleon.Common.Symbols.Implementation;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.VisualComponents;
using Syncfusion.Windows.Forms.Tools;
using Xunit;

namespace Chromeleon.Tests.Layout
{
    public partial class LayoutTests
    {
        /// <summary>
        /// 039's forms and controls that read their layout through ApplyResources; not yet: the instrument page (the wizard
        /// started without an instrument): after it, a later test's creation of a vault on the in-process server fails (its
        /// host's loading gives ServiceError) in about half the runs of the class; not traced.
        /// </summary>
        private static readonly string[] SequenceWizard039 =
        {
            "SequenceWizard", "WizardControlBase", "InjectConfiguration", "InjectionConfiguration",
            "AseExtractionConfiguration", "MethodConfiguration", "SequenceConfiguration", "InjectDeviceSelection",
        };

        [Fact]
        public void EveryVisibleControlOf039HasASizeLiesInsideItsParentAndOverlapsNoSibling()
        {
            using (var vault = new Mivotor.Chromeleon.Data.DataItems.Tests.DataVault())
            using (vault.OpenCache())
            {
                var folder = ItemCache.GetItem<IFolder>(vault.Url);
                // the wizard as the console starts it on a folder and an instrument: of two samplers (it asks for the inject device
                // first), an extraction system; each page in turn
                foreach (IInstrument instrument in new[]
                {
                    Instrument039("LC039", "<Device Name=\"Sampler\"><Command Name=\"Inject\"/></Device><Device Name=\"Sampler2\"><Command Name=\"Inject\"/></Device>"),
                    Instrument039("ASE039", "<Device Name=\"ASE\"><Command Name=\"Inject\"/><Property Name=\"CellPosition\" Value=\"1\"/><Property Name=\"VialPosition\" Value=\"1\"/></Device>"),
                })
                {
                    var wizard = new SequenceWizard(folder, instrument);
                    ModalWizard(wizard, () => wizard.ShowDialog(), "SequenceWizard (" + instrument.Name + ")");
                }
            }

            string[] unseen = SequenceWizard039.Where(c => !m_Seen.Contains(c)).ToArray();
            Assert.True(unseen.Length == 0, "not shown: " + string.Join(", ", unseen));
            Assert.True(m_Faults.Count == 0, m_Faults.Count + " faults:\n" + string.Join("\n", m_Faults));
        }

        private static IInstrument Instrument039(string name, string devices)
        {
            InstrumentStandIn instrument = InstrumentStandIn.Of("labhost", name);
            var symbols = new XmlDocument();
            symbols.LoadXml("<Symbols>" + devices + "</Symbols>");
            instrument.SymbolTable = XmlSymbolTable.GetSymbolTable(symbols).RootSymbol;
            return instrument;
        }

        /// <summary>
        /// Shows a wizard as its caller does (modal), checks an inject device selection it asks first and each page (selected
        /// in turn: its pages' fields start empty, which Next refuses), then cancels it.
        /// </summary>
        private void ModalWizard(Form wizard, Action showDialog, string what, string skippedPage = null)
        {
            using (wizard)
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    InjectDeviceSelection selection = Application.OpenForms.OfType<InjectDeviceSelection>().FirstOrDefault(form => form.Visible);
                    if (selection != null)
                    {
                        Check(selection, "InjectDeviceSelection");
                        ((Button)Field(selection, "m_Ok")).PerformClick();
                        return;
                    }
                    if (!wizard.Visible)
                        return;
                    timer.Stop();
                    var pages = (WizardControl)Field(wizard, "m_WizardControl");
                    foreach (WizardControlPage page in pages.WizardPages.Where(page => page.Controls[0].GetType().Name != skippedPage))
                    {
                        pages.SelectedWizardPage = page;
                        Application.DoEvents();
                        Check(wizard, what + " " + page.Controls[0].GetType().Name);
                    }
                    pages.CancelButton.PerformClick();
                };
                timer.Start();
                showDialog();
            }
        }
    }
}
