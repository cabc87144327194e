using System;
using System.IO;
using System.Linq;
using Brimerel.DataImport.Utilities;
using Brimerel.DataImport.Utilities.Common.Extensions;
using Brimerel.DataImport.Utilities.ImportService;
using Brimerel.DataImporter;
using Chromeleon.Tests.DataImport;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data;
using Xunit;

namespace Chromeleon.Tests.DataImportUtilities
{
    public class ImportUtilitiesTests
    {
        /// <summary>
        /// The plug-ins register their file types in their add-in descriptions; the importer finds them
        /// (as it starts), picks a plug-in by a file's extension whatever its case, and offers the types in
        /// its file dialog.
        /// </summary>
        [Fact]
        public void PluginsAreFoundWithTheFileTypesTheirDescriptionsRegister()
        {
            DataImporterApplication.InitializeAddins();
            var plugins = new ImportAddinManager().GetImportPlugins().ToList();

            IImportPluginInfo anDi = plugins.Single(p => p.Id == "AnDiImporter");
            Assert.Equal(new[] { "*.cdf" }, anDi.Extensions);
            Assert.True(anDi.CanImport(Path.Combine(Path.GetTempPath(), "RUN1.CDF")));
            Assert.False(anDi.CanImport("run1.raw"));
            Assert.Equal(new[] { "XcaliburRawImporter" }, plugins.Where(p => p.CanImport("run1.raw")).Select(p => p.Id));
            Assert.StartsWith("All Supported File Types|", ImportHelper.CreateFilter(plugins, true));
            Assert.Contains("AnDI (netCDF) (*.cdf)|*.cdf", ImportHelper.CreateFilter(plugins, true));
        }

        /// <summary>
        /// A destination folder that does not exist yet is created in its parent folder, also when it
        /// is named like that parent, and the import lands in it.
        /// </summary>
        [Fact]
        public void MissingDestinationFolderNamedLikeItsParentIsCreatedInThatParent()
        {
            string folder = Path.Combine(Path.GetTempPath(), "import-071-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                string file = Path.Combine(folder, "DAD1A.ch");
                ImportTestFiles.WriteChemStationSignal(file);
                using (var services = new ServiceLocatorScope())
                {
                    services.AddService(new ImportAddinManager());
                    DataImporterApplication.InitializeAddins();
                    using (var vault = new ImportVault())
                    {
                        var destination = new Uri(vault.FolderUrl.AbsoluteUri.TrimEnd('/') + "/Import");
                        ImportTask task = Assert.Single(ImporterTests.ImportTasks(destination, file));
                        ImportPluginResult result = Assert.Single(task.Run());

                        IFolder created = Assert.Single(ItemCache.GetItem<IParentItem>(vault.FolderUrl).Children.OfType<IFolder>());
                        Assert.Equal("Import", created.Name);
                        Assert.Equal(result.Location, Assert.Single(created.Children.OfType<ISequence>()).Url);
                    }
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
