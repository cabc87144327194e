using System.Runtime.CompilerServices;

// The tests run the controller's threads and its bridge in-process against the kernel stand-in.
[assembly: InternalsVisibleTo("Chromeleon.Tests")]
