/*
 * Opens the method page in an editor session, either on a serialized liquids method or with no
 * method file, then checks its tabs, its toolbar and what Leave and Finish write back. Open writes
 * a symbol file and, when given a method, the blob line; it then shows the window, enters the
 * single page and pumps messages once. Saved finishes the session and deserializes the blob. Find
 * looks up a control by name and falls back to the items of the page's tool strips, which are not
 * in the Controls tree. Wait pumps messages for a given time so the page's timers can fire.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Utilities;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.InstrumentHost;
using Xunit;

namespace Brimerel.TriPlusII.CmDDKV2.Tests
{
    /// <summary>The TriPlus II method page in the stand-in method editor (a window under xvfb).</summary>
    public class TriPlusIIPageTests : IDisposable
    {
        private const string BlobId = "Brimerel.TriPlus100LS.MethodData";
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "triplus-" + Guid.NewGuid().ToString("N"));
        private MethodEditorSession m_Session;
        private Form m_Window;

        public void Dispose()
        {
            if (m_Window != null)
                m_Window.Dispose();
            if (Directory.Exists(m_Folder))
                Directory.Delete(m_Folder, true);
        }

        /// <summary>Opens the page on a stored method (null: a new method) and enters it.</summary>
        private IPage Open(TriPlusIIMethodData stored)
        {
            Directory.CreateDirectory(m_Folder);
            string symbols = Path.Combine(m_Folder, "TriPlus.sym"), method = Path.Combine(m_Folder, "method.txt");
            File.WriteAllLines(symbols, new[] { "Device TriPlus", "InstID = 1: 0..16", "ServerAddress: '127.0.0.1'", "Inject()" });
            if (stored != null)
                File.WriteAllText(method, "blob " + BlobId + " " + Convert.ToBase64String(MethodUtility.Serialize<TriPlusIIMethodData>(stored)));
            // Without a stored method, the session gets null as the method path, so the page
            // starts from a new method.
            m_Session = MethodEditorSession.Open(typeof(PlugIn).Assembly.Location, symbols, "TriPlus", stored == null ? null : method);
            m_Window = m_Session.CreateWindow();
            m_Window.Show();
            IPage page = m_Session.Pages.Single();
            m_Session.Enter(page);
            Application.DoEvents();
            return page;
        }

        private static T Find<T>(IPage page, string name) where T : class
        {
            // SingleOrDefault gives null when no control matches both name and type; the fallback
            // only looks at tool strips directly on the page and throws if no item has that name.
            return page.Control.Controls.Find(name, true).OfType<T>().SingleOrDefault()
                ?? page.Control.Controls.OfType<ToolStrip>().SelectMany(s => s.Items.OfType<ToolStripItem>()).OfType<T>().Single(i => ((ToolStripItem)(object)i).Name == name);
        }

        private static string[] Tabs(IPage page)
        {
            // Returns the names of the tab pages in their order, not their captions.
            return Find<TabControl>(page, "tabControl").TabPages.Cast<TabPage>().Select(p => p.Name).ToArray();
        }

        private TriPlusIIMethodData Saved()
        {
            m_Session.Finish();
            string line = m_Session.Method.Text.Split('\n').Single(l => l.StartsWith("blob " + BlobId));
            // Same parsing as the stored line: the third space-separated part, trimmed of any
            // carriage return, is base64.
            return MethodUtility.Deserialize<TriPlusIIMethodData>(Convert.FromBase64String(line.Split(' ')[2].Trim()));
        }

        /// <summary>A liquids method as the editor stores it (with its defaults applied).</summary>
        private static TriPlusIIMethodData Liquids()
        {
            var method = new TriPlusIIMethodData { WorkingMode = eWorkingMode.GC_Liquids };
            method.PostWashData.NumberOfCycles = 4;
            TriPlusIIMethodData.SetDefaultValue(method);
            return method;
        }

        /// <summary>Lets the page's timers run (its status update comes 1 s after the page is entered).</summary>
        private static void Wait(double seconds)
        {
            // A busy wait with no sleep, pumping messages the whole time.
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < end)
                Application.DoEvents();
        }

        [Fact]
        public void PageShowsTheStoredMethodAndPassesAnEditToTheHost()
        {
            IPage page = Open(Liquids());
            Assert.Contains("tabPageWashes", Tabs(page));
            ComboBox cycles = Find<ComboBox>(page, "comboBoxPostInjectionCycles");
            Assert.Equal("4", cycles.Text);

            cycles.Text = "6";
            // 1.5 s covers the status update one second after entering, before Modified is
            // checked.
            Wait(1.5);
            Assert.True(m_Session.Method.Modified);
            Assert.Null(m_Session.Leave(page));
        }

        [Fact]
        public void UnchangedMethodIsNotWrittenAgain()
        {
            IPage page = Open(Liquids());
            Wait(1.5);
            Assert.Null(m_Session.Leave(page));
            // Leave and Finish on an untouched page keep the four stored cycles and leave Modified
            // false.
            Assert.Equal(4, Saved().PostWashData.NumberOfCycles);
            Assert.False(m_Session.Method.Modified);
        }

        [Fact]
        public void NewMethodStartsWithTheModuleSelectionAndIsWritten()
        {
            IPage page = Open(null);
            // A new method shows only the module selection tab.
            Assert.Equal(new[] { "tabPageSelectModules" }, Tabs(page));
            Assert.Null(m_Session.Leave(page));
            // A new method is written with an Unknown working mode and counts as modified even
            // without edits.
            Assert.Equal(eWorkingMode.Unknown, Saved().WorkingMode);
            Assert.True(m_Session.Method.Modified);
        }

        [Fact]
        public void ToolbarNewClearsTheMethodAndTheToolbarFollowsTheWorkingMode()
        {
            IPage page = Open(Liquids());
            Wait(1.5);
            Assert.True(Find<ToolStripButton>(page, "toolStripButtonSaveTemplate").Enabled);
            Assert.True(Find<ToolStripButton>(page, "toolStripButtonEditModules").Enabled);

            // New takes the page back to module selection; after 2.5 s of timers, save template
            // and edit modules are disabled, while load template stays enabled.
            Find<ToolStripButton>(page, "toolStripButtonNew").PerformClick();
            Assert.Equal(new[] { "tabPageSelectModules" }, Tabs(page));
            Wait(2.5);
            Assert.False(Find<ToolStripButton>(page, "toolStripButtonSaveTemplate").Enabled);
            Assert.False(Find<ToolStripButton>(page, "toolStripButtonEditModules").Enabled);
            Assert.True(Find<ToolStripButton>(page, "toolStripButtonLoadTemplate").Enabled);
        }
    }
}
