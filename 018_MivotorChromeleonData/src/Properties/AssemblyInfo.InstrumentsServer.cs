using System.Runtime.CompilerServices;

// The instrument controller (031) reads the database part of MS raw items (018) and the local computer name (060).
[assembly: InternalsVisibleTo("Mivotor.Chromeleon.Instruments.Server")]
