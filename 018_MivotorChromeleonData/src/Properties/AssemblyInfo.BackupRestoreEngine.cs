using System.Runtime.CompilerServices;

// The backup and restore engine (009) writes and reads the items' cache data (ICacheDataProperty).
[assembly: InternalsVisibleTo("Mivotor.BackupRestore.Engine")]
