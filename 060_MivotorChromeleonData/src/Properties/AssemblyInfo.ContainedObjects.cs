using System.Runtime.CompilerServices;

// The data browser's model (016) names item and sample types by their first declared names (DataSetExtensions.FirstNameOf).
[assembly: InternalsVisibleTo("Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects")]
