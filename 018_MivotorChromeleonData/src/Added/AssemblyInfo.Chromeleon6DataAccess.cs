using System.Runtime.CompilerServices;

// The version 6 data source (013) implements 018's item adapter and connection adapter contracts
// and fills the items' data objects directly.
[assembly: InternalsVisibleTo("Mivotor.Chromeleon.Data.Chromeleon6DataAccess")]
