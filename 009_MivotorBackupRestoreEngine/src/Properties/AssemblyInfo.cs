// Added: the backup and restore dialogs (010) use the engine's internals (the restore items, the
// restore's start with them).
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Mivotor.BackupRestore.UI")]
