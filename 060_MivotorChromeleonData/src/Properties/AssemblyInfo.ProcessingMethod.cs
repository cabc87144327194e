using System.Runtime.CompilerServices;

// The processing method objects (035) store their data through the database schema, column
// bindings and commands of this part, as 018's mappers do.
[assembly: InternalsVisibleTo("Mivotor.Chromeleon.Data.ProcessingMethod")]
