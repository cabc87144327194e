using System.Runtime.CompilerServices;

// The data item utilities (020) release the COM objects of the older data system through
// MappingHelper.
[assembly: InternalsVisibleTo("Mivotor.Chromeleon.Functionality.DataItemUtilities")]
