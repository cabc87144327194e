using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Brimerel.DataImport.Utilities;
using Brimerel.DataImport.Utilities.ImportService;
using Brimerel.DataImporter;
using Brimerel.DataImporter.ImportUI;
using Mivotor.Chromeleon.Common;
using Xunit;

namespace Chromeleon.Tests.DataImport
{
    /// <summary>The data importer's own path: the import form, its tasks, the processes that run them.</summary>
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
        /// The import form as the client opens it (destination and files) and the tasks its Import button
        /// gives: one a file, for the plug-in found for the file's type.
        /// </summary>
        internal static ReadOnlyCollection<ImportTask> ImportTasks(Uri destination, params string[] files)
        {
            using (var form = new ImportForm(destination, files))
            {
                form.Show();
                Application.DoEvents();
                typeof(ImportForm).GetMethod("ImportClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { form, EventArgs.Empty });
                Assert.Equal(DialogResult.OK, form.DialogResult);
                return form.Tasks;
            }
        }

        /// <summary>
        /// The import form lists each file with the plug-in found for its type (files no plug-in reads
        /// are left out), and its Import button gives a task a file for that plug-in.
        /// </summary>
        [Fact]
        public void ImportFormListsTheFilesWithThePluginsFoundForThem()
        {
            string[] files = new[] { "run1.cdf", "run2.gaml", "run3.raw", "run4.ch", "notes.txt" }.Select(f => Path.Combine(m_Folder, f)).ToArray();
            foreach (string file in files)
                File.WriteAllText(file, string.Empty);
            var destination = new Uri("chrom://localhost/Vault/Import");

            using (var form = new ImportForm(destination, files))
            {
                form.Show();
                Application.DoEvents();
                var listed = form.Nodes.OfType<FileNode>().ToDictionary(node => node.Name, node => node.PluginWrapper.Plugin.Name);
                Assert.Equal(new Dictionary<string, string> { { "run1", "AnDI (netCDF)" }, { "run2", "GAML" }, { "run3", "Xcalibur Raw File" }, { "run4", "ChemStation" } }, listed);
                form.Close();
            }

            var tasks = ImportTasks(destination, files);
            Assert.Equal(new[] { "run1:AnDiImporter", "run2:GamlImporter", "run3:XcaliburRawImporter", "run4:ChemStationImporter" }, tasks.Select(t => t.Name + ":" + t.Plugin.Id).OrderBy(n => n));
            Assert.All(tasks, t => Assert.Equal(destination, t.Destination));
        }

        /// <summary>Two folders of ChemStation sample folders give one task a sequence, each once.</summary>
        [Fact]
        public void TwoChemStationFoldersGiveEachSequenceOnce()
        {
            string[] folders = new[] { "A", "B" }.Select(f => Path.Combine(m_Folder, f)).ToArray();
            foreach (string folder in folders)
            {
                string sample = Path.Combine(folder, "Seq" + Path.GetFileName(folder), "S1.D");
                Directory.CreateDirectory(sample);
                ImportTestFiles.WriteChemStationSignal(Path.Combine(sample, "DAD1A.ch"));
            }

            var tasks = ImportTasks(new Uri("chrom://localhost/Vault/Import"), folders);
            Assert.Equal(new[] { "SeqA", "SeqB" }, tasks.Select(t => t.Name).OrderBy(n => n));
        }

        /// <summary>
        /// The progress dialog's worker runs each task in a process of the importer, which takes the task
        /// from the worker's service and reports back: a task whose vault cannot be reached (on another
        /// host, whose transport takes the licence certificate) ends in the error state with the data
        /// vault client's error, its destination unchanged.
        /// </summary>
        [Fact]
        public void TaskRunsInAnImporterProcessThatReportsItsOutcome()
        {
            string file = Path.Combine(m_Folder, "run1.cdf");
            ImportTestFiles.WriteAia(file);
            var tasks = ImportTasks(new Uri("chrom://otherhost/Vault/Import"), file);
            var states = new List<TaskState>();
            var errors = new List<string>();
            var done = new ManualResetEventSlim();

            var worker = new ServiceBackgroundWorker(tasks, typeof(DataImporterApplication).Assembly.Location);
            worker.TaskStateChanged += (sender, e) => { lock (states) states.Add(e.State); };
            worker.LogEventReceived += (sender, e) => { lock (errors) if (e.Severity == LogEventArgs.EventSeverity.Error) errors.Add(e.Message); };
            worker.RunWorkerCompleted += (sender, e) => done.Set();
            worker.RunWorkerAsync();

            // The worker reports its end on this thread, as it does to the progress dialog's: messages are pumped.
            var timeout = DateTime.UtcNow.AddMinutes(2);
            while (!done.IsSet && DateTime.UtcNow < timeout)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            Assert.True(done.IsSet);
            Assert.Equal(new[] { TaskState.InProgress, TaskState.Error }, states.ToArray());
            Assert.Equal(new[] { "ServiceError" }, errors);
        }
    }
}
