// Lets the test project reach the internal cache types (as 006 does for its internals).
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Chromeleon.Tests")]
[assembly: InternalsVisibleTo("Mivotor.Chromeleon.Data")]
[assembly: InternalsVisibleTo("Mivotor.Chromeleon.Data.RawFileServer")]
[assembly: InternalsVisibleTo("Mivotor.Chromeleon.Data.Chromeleon6DataAccess")]
[assembly: InternalsVisibleTo("Mivotor.Chromeleon.Data.Server")]
