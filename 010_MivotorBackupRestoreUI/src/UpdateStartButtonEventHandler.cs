/*
 * Callback signature telling a listener to enable or disable a start button.
 */
namespace Mivotor.BackupRestore.UI
{
    internal delegate void UpdateStartButtonEventHandler(object sender, bool enable);
}
