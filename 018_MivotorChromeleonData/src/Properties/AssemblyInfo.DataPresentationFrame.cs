using System.Runtime.CompilerServices;

// The Studio frame (021) checks the privileges of a deleted item by its former parent (DataItem.OldParent).
[assembly: InternalsVisibleTo("Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame")]
