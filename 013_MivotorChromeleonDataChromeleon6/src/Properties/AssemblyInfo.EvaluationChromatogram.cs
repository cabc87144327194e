using System.Runtime.CompilerServices;

// The chromatogram (011) maps itself from a version 6 data source with 013's internal mapper base and
// connection adapter, and imports version 6 chromatograms through 013's internal import interface.
[assembly: InternalsVisibleTo("Mivotor.Chromeleon.Evaluation.Chromatogram")]
