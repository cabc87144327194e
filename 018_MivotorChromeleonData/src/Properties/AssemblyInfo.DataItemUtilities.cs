using System.Runtime.CompilerServices;

// The data item utilities (020) preload MS file headers into 018's raw items, build ghost signals
// and chromatograms, and save custom raw items through 018's internal members.
[assembly: InternalsVisibleTo("Mivotor.Chromeleon.Functionality.DataItemUtilities")]
