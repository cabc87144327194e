using System.Runtime.CompilerServices;

// Procedures, sequence definitions and layouts (033) derive their items' mappers and transfer
// mappers from 018's internal mapper bases and are built by 018's connection adapter.
[assembly: InternalsVisibleTo("Mivotor.Chromeleon.Data.Procedures")]
