// The raw file server and the data vault server host their services through the internal WCF host
// starters and transport security strategies of this assembly.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Mivotor.Chromeleon.Data.RawFileServer")]
[assembly: InternalsVisibleTo("Mivotor.Chromeleon.Data.Server")]
// The data layer waits for the last entry of its locking queue (BackgroundQueue.PeekLast).
[assembly: InternalsVisibleTo("Mivotor.Chromeleon.Data")]
// The admin console's user management plug-in reads the shared report, user management and licence
// administration classes of this assembly.
[assembly: InternalsVisibleTo("Mivotor.AdminConsole.UserManager")]
// The instrument controller checks the instrument access list of the integrations (AccessListChecks) and hosts its services through the WCF host starters.
[assembly: InternalsVisibleTo("Mivotor.Chromeleon.Instruments.Server")]
// The licence, scheduler and TXP creation hosts serve 012's internal licence contract and host through its WCF host starters.
[assembly: InternalsVisibleTo("Mivotor.Chromeleon.AdminServices")]
