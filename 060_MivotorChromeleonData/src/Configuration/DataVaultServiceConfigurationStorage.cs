/*
 * Keeps the data vault service configuration as XML files in the product data folder of each user
 * level: a current file and a 7.0 file beside it. Every existence test, load and save goes through
 * the path GetPath builds. Load and Save wrap XmlDocument, and Save creates the folder first.
 * GetLegacyDataVaultNames reads the 7.0 file with LINQ to XML and lists the names of its rows
 * whose adapter is not the Chromeleon 7 one. Nothing is cached, so each call goes to the file
 * system.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Mivotor.Chromeleon.Common;

namespace Mivotor.Chromeleon.Data.Configuration
{
    /// <summary>
    /// Keeps the data vault service configuration of each user level as an XML file in that level's
    /// product data folder; the 7.0 configuration (a data set document) lies beside it.
    /// </summary>
    internal class DataVaultServiceConfigurationStorage : IDataVaultServiceConfigurationStorage
    {
        public const string FileName = "DataVaultServiceConfiguration.xml";
        public const string FileName70 = "DataVaultServiceConfiguration70.xml";

        public bool FileExists(DataSourceUserLevel userLevel) => File.Exists(GetPath(userLevel, FileName));

        public XmlDocument LoadDocument(DataSourceUserLevel userLevel) => Load(GetPath(userLevel, FileName));

        public void SaveDocument(XmlDocument document, DataSourceUserLevel userLevel) => Save(document, GetPath(userLevel, FileName));

        public bool FileExists70(DataSourceUserLevel userLevel) => File.Exists(GetPath(userLevel, FileName70));

        public XmlDocument LoadDocument70(DataSourceUserLevel userLevel) => Load(GetPath(userLevel, FileName70));

        public void SaveDocument70(XmlDocument document, DataSourceUserLevel userLevel) => Save(document, GetPath(userLevel, FileName70));

        /// <summary>The names of the 7.0 configurations that are not Chromeleon 7 data vaults.</summary>
        public ICollection<string> GetLegacyDataVaultNames(DataSourceUserLevel userLevel)
        {
            // A level without a 7.0 file gets an empty list rather than an exception from
            // XDocument.Load.
            if (!FileExists70(userLevel))
                return new List<string>();

            // Descendants finds table rows at any depth. A row with no Adapter element casts to
            // null, which differs from the Chromeleon 7 name, so that row counts as legacy. A row
            // with no Name element is dropped. Example: rows with adapters C7 and
            // Chromeleon6Legacy yield only the second row's name.
            return XDocument.Load(GetPath(userLevel, FileName70))
                .Descendants(DataVaultConfigurationConverter.ConfigurationTableName)
                .Where(row => (string)row.Element("Adapter") != Chromeleon7DataVaultConnectionParameters.Name)
                .Select(row => (string)row.Element("Name"))
                .Where(name => name != null)
                .ToList();
        }

        private static string GetPath(DataSourceUserLevel userLevel, string fileName)
        {
            return Path.Combine(ApplicationFolders.GetProductDataFolder(userLevel), fileName);
        }

        private static XmlDocument Load(string path)
        {
            var document = new XmlDocument();
            // XmlDocument.Load throws if the file is missing or is not well-formed XML; testing
            // FileExists first avoids the first case.
            document.Load(path);
            return document;
        }

        private static void Save(XmlDocument document, string path)
        {
            // CreateDirectory does nothing when the folder exists. It makes the level's folder on
            // the first save, so that document.Save does not fail on a missing directory.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            document.Save(path);
        }
    }
}
