using System.Runtime.CompilerServices;

// The instrument combo box (internal, no dialog in the build shows it) is tested directly.
[assembly: InternalsVisibleTo("Chromeleon.Tests")]
