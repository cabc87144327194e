using System.Runtime.CompilerServices;

// The processing method objects (035) continue this namespace and read its internal resources
// and item layer members.
[assembly: InternalsVisibleTo("Mivotor.Chromeleon.Data.ProcessingMethod")]
