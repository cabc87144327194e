// The report manager (063) refreshes the cached items of the sequence it watches through this part's
// SequenceExtensions.RefreshCache (written for 063's callers).
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Brimerel.Chromeleon.ReportManager")]
