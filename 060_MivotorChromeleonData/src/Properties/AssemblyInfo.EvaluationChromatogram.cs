using System.Runtime.CompilerServices;

// The chromatogram's mapper (011) binds its columns through 060's internal database schema and
// column bindings.
[assembly: InternalsVisibleTo("Mivotor.Chromeleon.Evaluation.Chromatogram")]
