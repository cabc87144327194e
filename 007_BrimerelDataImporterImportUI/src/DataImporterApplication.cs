using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Windows.Forms;
using log4net;
using Mivotor.Chromeleon.Common;
using Mono.Addins;
using Brimerel.DataImport.Utilities;
using Brimerel.DataImport.Utilities.Common.Extensions;
using Brimerel.DataImport.Utilities.ImportService;
using Brimerel.DataImport.Utilities.Logging;
using Brimerel.DataImporter.ImportUI;

namespace Brimerel.DataImporter
{
    /// <summary>
    /// The data importer program (DataImporter.exe). Started by the client with a destination folder
    /// and optionally files (<see cref="ImportArguments"/>), it shows the import form and then the
    /// progress dialog, whose background worker starts this program again for each import task;
    /// started so, it takes its task from the importer's import service, runs it and ends with the
    /// task's exit code.
    /// </summary>
    internal static class DataImporterApplication
    {
        /// <summary>The client program that opens imported items.</summary>
        private const string ConsoleExecutable = "Chromeleon.exe";

        private static readonly ILog s_Log = LogManager.GetLogger(typeof(DataImporterApplication));

        [STAThread]
        public static int Main(string[] args)
        {
            ImportArguments arguments = ImportArguments.Parse(args);
            using (var scope = new ServiceLocatorScope())
            // The data items are read and written through the task process's own item cache; the
            // importer's window reads none (and so hosts no in-process server beside its tasks').
            using (var cache = arguments.IsTask ? new Mivotor.Chromeleon.Data.ItemCache() : null)
            {
                Mivotor.Chromeleon.Data.ItemCache.Current = cache;
                scope.AddService(new ImportAddinManager());
                InitializeAddins();

                if (arguments.IsTask)
                {
                    return (int)RunTask(arguments);
                }

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                RunImport(arguments.Destination, arguments.Files);
                return 0;
            }
        }

        /// <summary>Opens the items in the client.</summary>
        public static void OpenInConsole(string[] uris)
        {
            string folder = Path.GetDirectoryName(Application.ExecutablePath);
            string console = Path.Combine(folder, ConsoleExecutable);
            string arguments = string.Join(" ", uris.Select(uri => "\"" + uri + "\""));
            try
            {
                Process.Start(new ProcessStartInfo(console, arguments) { UseShellExecute = false });
            }
            catch (Exception e)
            {
                s_Log.Error("The client could not be started to open " + arguments, e);
            }
        }

        /// <summary>
        /// Finds the import plug-ins: the add-ins beside this program and in its add-in folder.
        /// </summary>
        internal static void InitializeAddins()
        {
            if (!AddinManager.IsInitialized)
            {
                AddinManager.Initialize(Path.GetDirectoryName(typeof(DataImporterApplication).Assembly.Location));
            }
            AddinManager.Registry.Update();
        }

        /// <summary>
        /// The import form, then the progress of the tasks it gave; when the user retries after
        /// errors, the form opens again with the failed tasks.
        /// </summary>
        private static void RunImport(Uri destination, IEnumerable<string> files)
        {
            ImportForm form = new ImportForm(destination, files);
            while (true)
            {
                using (form)
                {
                    // Nothing to run when the files and folders chosen gave no task (e.g. folders without
                    // files a plug-in reads).
                    if (form.ShowDialog() != DialogResult.OK || form.Tasks.Count == 0)
                    {
                        return;
                    }
                    using (var progress = new ProgressDialog(form.Tasks))
                    {
                        if (progress.ShowDialog() != DialogResult.Yes)
                        {
                            return;
                        }
                        form = new ImportForm(destination, progress.Errors.ToList());
                    }
                }
            }
        }

        /// <summary>
        /// Runs one import task of the importer that started this process and reports its messages,
        /// progress and imported sequences to it.
        /// </summary>
        private static ImportExitCode RunTask(ImportArguments arguments)
        {
            var factory = new ChannelFactory<IImportService>(ServiceBackgroundWorker.Binding,
                new EndpointAddress(arguments.ServiceUri ?? new Uri(ServiceBackgroundWorker.BaseUri, arguments.SessionGuid.ToString())));
            IImportService service = factory.CreateChannel();
            try
            {
                ImportTask task = service.GetTask(arguments.TaskGuid);
                using (var log = new ImportLog(service, arguments.TaskGuid))
                {
                    try
                    {
                        foreach (ImportPluginResult result in task.Run())
                        {
                            if (ItemTypeOf(result.Location) == Mivotor.Chromeleon.Data.Common.ItemTypeId.Sequence)
                            {
                                service.SequenceImported(result.Location);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        s_Log.Error("Import of " + task.Name + " failed", e);
                        log.Error(e.Message);
                        return ImportExitCode.Failure;
                    }
                    return log.ExitCode;
                }
            }
            finally
            {
                ((IClientChannel)service).Abort();
                factory.Abort();
            }
        }

        private static Mivotor.Chromeleon.Data.Common.ItemTypeId ItemTypeOf(Uri location)
        {
            var item = location == null ? null : Mivotor.Chromeleon.Data.ItemCache.GetItem(location);
            return item is Mivotor.Chromeleon.Data.ISequence ? Mivotor.Chromeleon.Data.Common.ItemTypeId.Sequence : Mivotor.Chromeleon.Data.Common.ItemTypeId.None;
        }
    }
}
