using System;
using System.IO;
using System.Linq;
using Brimerel.DataImport.Utilities;
using Brimerel.DataImporter;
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
    }
}
