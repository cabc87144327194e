using System.Runtime.CompilerServices;

// The helpers, resources and import service of this assembly are internal; the importer, its
// plug-ins and the tests use them.
[assembly: InternalsVisibleTo("DataImporter")]
[assembly: InternalsVisibleTo("Brimerel.DataImport.AnDiImportPlugin")]
[assembly: InternalsVisibleTo("Brimerel.DataImport.AtlasImportPlugin")]
[assembly: InternalsVisibleTo("Brimerel.DataImport.ChemStationImportPlugin")]
[assembly: InternalsVisibleTo("Brimerel.DataImport.ChromeleonImportPlugin")]
[assembly: InternalsVisibleTo("Brimerel.DataImport.GamlImportPlugin")]
[assembly: InternalsVisibleTo("Brimerel.DataImport.XcaliburImportPlugin")]
[assembly: InternalsVisibleTo("Chromeleon.Tests")]
