using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Chromeleon.Tests")]
