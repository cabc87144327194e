using System.Runtime.CompilerServices;

// The tests drive the plug-in's editors and dialogs (internal classes) as the admin console does.
[assembly: InternalsVisibleTo("Chromeleon.Tests")]
