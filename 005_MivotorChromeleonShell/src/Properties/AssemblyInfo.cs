using System.Runtime.CompilerServices;

// The tests create the program's own classes (InstanceController, ShellApplication) as the program does behind its checks.
[assembly: InternalsVisibleTo("Chromeleon.Tests")]
