// The kernel stand-in (stubs/Mivotor.Chromeleon.Kernel) publishes the symbols of the drivers this host loads.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Mivotor.Chromeleon.Kernel")]
