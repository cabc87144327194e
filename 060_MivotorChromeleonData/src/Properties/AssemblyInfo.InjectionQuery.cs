using System.Runtime.CompilerServices;

// The injection query mapper (030) builds its SQL as 018's mappers do (commands, parameters,
// query expressions, the connection's metadata).
[assembly: InternalsVisibleTo("Mivotor.InjectionQuery")]
