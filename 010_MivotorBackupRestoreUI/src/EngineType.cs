/*
 * Distinguishes whether the engine runs a backup or a restore.
 */
namespace Mivotor.BackupRestore.UI
{
    internal enum EngineType { Backup, Restore }
}
