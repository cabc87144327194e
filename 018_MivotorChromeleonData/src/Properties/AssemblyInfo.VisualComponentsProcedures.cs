using System.Runtime.CompilerServices;

// The eWorkflow launch (034) gives the custom variables it copies from an eWorkflow into a new
// sequence the sequence's mapping names through 018's internal IFieldManipulation.
[assembly: InternalsVisibleTo("Mivotor.Chromeleon.VisualComponents.Procedures")]
