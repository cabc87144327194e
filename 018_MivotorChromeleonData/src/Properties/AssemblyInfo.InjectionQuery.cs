using System.Runtime.CompilerServices;

// The injection query item (030) derives its item, mapper and transfer mapper from 018's internal
// bases, and its mapper runs the queries of 018's connection adapter (IInjectionQueryRun).
[assembly: InternalsVisibleTo("Mivotor.InjectionQuery")]
