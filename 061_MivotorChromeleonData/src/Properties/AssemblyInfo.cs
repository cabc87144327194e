// Lets the test project reach the internal engines and services (as 060 does for its internals).
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Chromeleon.Tests")]
