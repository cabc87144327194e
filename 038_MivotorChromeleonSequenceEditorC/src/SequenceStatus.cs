/*
 * Internal sequence statuses; UnknownEnumValue comes first, so it is this enum's default zero
 * value.
 */
namespace Mivotor.Chromeleon.SequenceEditorControl
{
    internal enum SequenceStatus
    {
        UnknownEnumValue,
        New,
        Incomplete,
        Queued,
        Running,
        Stopped,
        Completed,
        Imported,
        Paused,
        Disconnected,
        Synchronizing
    }
}
