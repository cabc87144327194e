/*
 * Opens the 044 instrument view forms and controls against an InstrumentStandIn from the Of
 * method, with a one-pump symbol table and a queue that holds a sequence from the test vault.
 * Several forms have only internal types or non-public constructors, or are reached through
 * private fields and handlers, so they are built by reflection. After the vault is disposed, every
 * name in InstrumentViews044 must be in m_Seen and m_Faults must be empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Mivotor.Chromeleon.Common.Symbols.Implementation;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.InstrumentViews;
using Xunit;

namespace Chromeleon.Tests.Layout
{
    public partial class LayoutTests
    {
        /// <summary>044's forms and controls that read their layout through ApplyResources.</summary>
        private static readonly string[] InstrumentViews044 =
        {
            "InstrumentViewForm", "InstrumentView", "QueueViewExtended", "QueueView", "QueuePanel", "ReportSetupControl",
            "InstrumentLogControl", "ConsumableCheckView", "ConsumableDetailsControl", "InstrumentLogForm",
            "InstrumentChangeConfirmationDialog", "MonitorBaselineChannelSelectorForm", "UploadOptionsForm", "eWorkflowManagerForm",
            "OutlookInstrumentView", "AssignMacrosForm", "OverlayView", "MonitorBaselinePreferencesForm", "TroubleshootingView",
        };

        [Fact]
        public void EveryVisibleControlOf044HasASizeLiesInsideItsParentAndOverlapsNoSibling()
        {
            Assembly views = typeof(InstrumentViewForm).Assembly;
            const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            using (var vault = new Mivotor.Chromeleon.Data.DataItems.Tests.DataVault())
            {
                InstrumentStandIn instrument = InstrumentStandIn.Of("labhost", "LC044");
                var symbols = new XmlDocument();
                // A single Pump device with a Flow property of 1.5 becomes the instrument's symbol
                // table root.
                symbols.LoadXml("<Symbols><Device Name=\"Pump\"><Property Name=\"Flow\" Value=\"1.5\"/></Device></Symbols>");
                instrument.SymbolTable = XmlSymbolTable.GetSymbolTable(symbols).RootSymbol;
                using (vault.OpenCache())
                {
                    Uri url, injection;
                    // The sequence and its Blank injection are created in one transaction, and
                    // Complete commits them. Only their URLs are kept, because the items are
                    // fetched again in later scopes.
                    using (var scope = new CacheTransactionScope())
                    {
                        var sequence = new Sequence("Run 1", ItemCache.GetItem<IDataSource>(vault.Url));
                        injection = new Injection("Blank", sequence).Url;
                        url = sequence.Url;
                        scope.Complete();
                    }
                    instrument.AddQueueItem(url);
                    // the log of an injection, as the sequence editor shows it (on a log not saved: the raw file server stores none)
                    using (new CacheTransactionScope())
                        Open("InstrumentLogForm", new InstrumentLogForm { Title = "Run 1", InstrumentLog = new AuditTrail(ItemCache.GetItem<IInjection>(injection)) });
                    var form = new InstrumentViewForm { Instrument = instrument, StartPosition = FormStartPosition.Manual };
                    using (form)
                    {
                        form.Show();
                        // Messages are pumped for five seconds, sleeping 50 ms between passes, so
                        // the form can finish loading before its layout is checked.
                        for (DateTime end = DateTime.Now.AddSeconds(5); DateTime.Now < end; System.Threading.Thread.Sleep(50))
                            Application.DoEvents();
                        Check(form, "InstrumentViewForm");
                        // the consumables check, as its menu item lays it over the whole view
                        object view = Field(form, "m_InstrumentView");
                        // The private handler is called with a null sender and EventArgs.Empty.
                        // Single then requires exactly one ConsumableCheckView among the view's
                        // child controls and throws if there is none or more than one.
                        view.GetType().GetMethod("OnCheckConsumables", any).Invoke(view, new object[] { null, EventArgs.Empty });
                        Application.DoEvents();
                        Check(((Control)view).Controls.OfType<ConsumableCheckView>().Single(), "ConsumableCheckView");
                        form.Close();
                    }
                    instrument.RemoveQueueItem(0);   // the stand-in lives on in the process; its queue named this vault
                }
                // The dialog type is found by name and built through its non-public constructor.
                Open("InstrumentChangeConfirmationDialog", (Form)Activator.CreateInstance(views.GetType("Mivotor.Chromeleon.InstrumentViews.InstrumentChangeConfirmationDialog"), true));
                Open("MonitorBaselineChannelSelectorForm", new MonitorBaselineChannelSelectorForm { Instrument = instrument });
                Open("UploadOptionsForm", new UploadOptionsForm());
                Open("eWorkflowManagerForm", new eWorkflowManagerForm(new IProcedure[0], instrument, "labhost"));
                Open("OutlookInstrumentView", Host(new OutlookInstrumentView()));
                // the macro assignment of a panel whose macro matches two devices
                Type result = typeof(AssignMacrosForm).GetNestedType("ResolveResult", BindingFlags.NonPublic);
                var states = (System.Collections.IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(typeof(string), result));
                states.Add("PumpMacro", Activator.CreateInstance(result, Enum.Parse(typeof(AssignMacrosForm).GetNestedType("MacroResolution", BindingFlags.NonPublic), "Ambiguous"),
                    new[] { "Pump1", "Pump2" }, new string[0], new[] { "Flow" }));
                Open("AssignMacrosForm", (Form)Activator.CreateInstance(typeof(AssignMacrosForm), any, null,
                    new object[] { new Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls.PanelMacrosDictionary(), states, Guid.NewGuid() }, null));
                Open("OverlayView", Host(new OverlayView()));
                // StartUrl is set to about:blank and PanelSetProvider returns null, so the view
                // needs no panel set.
                Open("TroubleshootingView", Host(new TroubleshootingView { StartUrl = "about:blank", PanelSetProvider = () => null }));
                // the baseline preferences with no width stored: .NET clamps the width 0 it is given to its minimum size, mono does not
                var preferences = (Form)Activator.CreateInstance(views.GetType("Mivotor.Chromeleon.InstrumentViews.MonitorBaselinePreferencesForm"), any, null,
                    new[] { Activator.CreateInstance(views.GetType("Mivotor.Chromeleon.InstrumentViews.MonitorBaselinePreferences"), new object[] { instrument }) }, null);
                preferences.Width = preferences.MinimumSize.Width;
                Open("MonitorBaselinePreferencesForm", preferences);
            }

            string[] unseen = InstrumentViews044.Where(c => !m_Seen.Contains(c)).ToArray();
            Assert.True(unseen.Length == 0, "not shown: " + string.Join(", ", unseen));
            Assert.True(m_Faults.Count == 0, m_Faults.Count + " faults:\n" + string.Join("\n", m_Faults));
        }
    }
}
