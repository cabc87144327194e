using System.Runtime.CompilerServices;

// The mappers of procedures, sequence definitions and layouts (033) bind columns as 018's do.
[assembly: InternalsVisibleTo("Mivotor.Chromeleon.Data.Procedures")]
