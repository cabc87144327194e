/*
 * Serializes a liquids method with four post-injection wash cycles into a method file as a base64
 * blob line, opens it in a method editor session with a small symbol file, sets the cycles to six
 * on the page and reads the blob back. The calls run in the order Enter, edit, Leave, Finish:
 * Leave returns null when the page accepts the edit, and Finish produces the method text that is
 * parsed. The folder has a unique name per test instance, and Dispose deletes it together with the
 * window.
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
    /// <summary>A stored method edited on the TriPlus II method page (a window under xvfb) and written back.</summary>
    public class TriPlusIIMethodRewriteTests : IDisposable
    {
        private const string BlobId = "Brimerel.TriPlus100LS.MethodData";
        /// <summary>
        /// A fresh GUID per instance keeps runs from sharing files.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "triplus-" + Guid.NewGuid().ToString("N"));
        private Form m_Window;

        public void Dispose()
        {
            if (m_Window != null)
                m_Window.Dispose();
            if (Directory.Exists(m_Folder))
                Directory.Delete(m_Folder, true);
        }

        [Fact]
        public void EditedLiquidsMethodIsWrittenBackWithItsScriptName()
        {
            var stored = new TriPlusIIMethodData { WorkingMode = eWorkingMode.GC_Liquids };
            stored.PostWashData.NumberOfCycles = 4;
            TriPlusIIMethodData.SetDefaultValue(stored);
            Directory.CreateDirectory(m_Folder);
            string symbols = Path.Combine(m_Folder, "TriPlus.sym"), method = Path.Combine(m_Folder, "method.txt");
            File.WriteAllLines(symbols, new[] { "Device TriPlus", "InstID = 1: 0..16", "ServerAddress: '127.0.0.1'", "Inject()" });
            // The method line holds "blob", the blob id and the base64 data, separated by single
            // spaces; the reader splits on spaces and takes the third part.
            File.WriteAllText(method, "blob " + BlobId + " " + Convert.ToBase64String(MethodUtility.Serialize<TriPlusIIMethodData>(stored)));
            MethodEditorSession session = MethodEditorSession.Open(typeof(PlugIn).Assembly.Location, symbols, "TriPlus", method);
            m_Window = session.CreateWindow();
            m_Window.Show();
            IPage page = session.Pages.Single();
            session.Enter(page);
            Application.DoEvents();

            // The edit goes through the combo box's Text, as typing would.
            page.Control.Controls.Find("comboBoxPostInjectionCycles", true).OfType<ComboBox>().Single().Text = "6";
            Assert.Null(session.Leave(page));
            session.Finish();

            // Single throws unless exactly one line starts with the blob marker and id.
            string line = session.Method.Text.Split('\n').Single(l => l.StartsWith("blob " + BlobId));
            // Trim drops a trailing carriage return that splitting on '\n' alone leaves behind.
            var saved = MethodUtility.Deserialize<TriPlusIIMethodData>(Convert.FromBase64String(line.Split(' ')[2].Trim()));
            Assert.Equal(6, saved.PostWashData.NumberOfCycles);
            // Besides the edited count, the script name must survive the rewrite.
            Assert.Equal("Liquid_Basic", saved.GetScripName());
        }
    }
}
