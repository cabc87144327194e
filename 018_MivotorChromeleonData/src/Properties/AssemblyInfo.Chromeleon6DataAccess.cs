using System.Runtime.CompilerServices;

// The version 6 data source (013) implements 018's item adapter and connection adapter contracts
// and fills the items' data objects directly.
[assembly: InternalsVisibleTo("Mivotor.Chromeleon.Data.Chromeleon6DataAccess")]

// The tests join a version 6 data source to an item cache as the data source host's adapter does.
[assembly: InternalsVisibleTo("Chromeleon.Tests")]
