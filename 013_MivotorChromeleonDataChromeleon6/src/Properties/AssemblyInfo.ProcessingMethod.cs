using System.Runtime.CompilerServices;

// The processing method objects (035) map version 6 processing methods with a mapper derived
// from BaseChromeleon6Mapper.
[assembly: InternalsVisibleTo("Mivotor.Chromeleon.Data.ProcessingMethod")]
