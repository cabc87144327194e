using System.Runtime.CompilerServices;

// The tests open the importer's forms as the program does.
[assembly: InternalsVisibleTo("Chromeleon.Tests")]
