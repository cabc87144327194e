// The tests reach the scheduler's WCF host (SchedulerServiceHost) as the scheduler's host starters do.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Chromeleon.Tests")]
