// The raw file server hosts its services through the internal WCF host starters of this assembly.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Mivotor.Chromeleon.Data.RawFileServer")]
// The data layer waits for the last entry of its locking queue (BackgroundQueue.PeekLast).
[assembly: InternalsVisibleTo("Mivotor.Chromeleon.Data")]
