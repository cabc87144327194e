using System.Runtime.CompilerServices;

// The processing method objects (035) show the names of detection parameters and other values
// with the texts of this part's resources.
[assembly: InternalsVisibleTo("Mivotor.Chromeleon.Data.ProcessingMethod")]
