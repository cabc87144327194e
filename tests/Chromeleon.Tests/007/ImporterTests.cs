#if DATA_IMPORT_IN_BUILD // until 018, 071, 007 and the import plug-ins are in the solution and referenced here
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Brimerel.DataImport.Utilities;
using Brimerel.DataImporter;
using Brimerel.DataImporter.ImportUI;
using Mivotor.Chromeleon.Common;
using Xunit;

namespace Chromeleon.Tests.DataImport
{
    public class ImporterTests : IDisposable
    {
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "import-007-" + Guid.NewGuid().ToString("N"));
        private readonly ServiceLocatorScope m_Services = new ServiceLocatorScope();

        public ImporterTests()
        {
            Directory.CreateDirectory(m_Folder);
            // As the importer starts: its add-in manager as a service, the add-ins found.
            m_Services.AddService(new ImportAddinManager());
            DataImporterApplication.InitializeAddins();
        }

        public void Dispose()
        {
            m_Services.Dispose();
            Directory.Delete(m_Folder, true);
        }

        /// <summary>
        /// The import form, opened as the client opens the importer (a destination and files), lists each
        /// file with the plug-in found for its type; files no plug-in reads are left out.
        /// </summary>
        [Fact]
        public void ImportFormListsTheFilesWithThePluginsFoundForThem()
        {
            string[] files = { "run1.cdf", "run2.gaml", "run3.raw", "notes.txt" }.Select(f => Path.Combine(m_Folder, f)).ToArray();
            foreach (string file in files)
                File.WriteAllText(file, string.Empty);

            using (var form = new ImportForm(new Uri("chrom://localhost/Vault/Import"), files))
            {
                form.Show();
                Application.DoEvents();

                var listed = form.Nodes.OfType<FileNode>().ToDictionary(node => node.Name, node => node.PluginWrapper.Plugin.Name);
                Assert.Equal(3, listed.Count);
                Assert.Equal("AnDI (netCDF)", listed["run1"]);
                Assert.Equal("GAML", listed["run2"]);
                Assert.Equal("Xcalibur Raw File", listed["run3"]);
                form.Close();
            }
        }
    }
}
#endif
