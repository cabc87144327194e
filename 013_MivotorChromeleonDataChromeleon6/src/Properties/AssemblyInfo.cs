using System.Runtime.CompilerServices;

// The tests reach the adapter and mappers, as the parts above do through the item layer.
[assembly: InternalsVisibleTo("Chromeleon.Tests")]
