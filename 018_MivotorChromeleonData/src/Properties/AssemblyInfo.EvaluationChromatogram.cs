using System.Runtime.CompilerServices;

// The chromatogram (011) is a data item of its signal: it derives its item, data, mappers and transfer
// mapper from 018's internal bases and is joined to its signal through 018's internal chromatogram interfaces.
[assembly: InternalsVisibleTo("Mivotor.Chromeleon.Evaluation.Chromatogram")]
