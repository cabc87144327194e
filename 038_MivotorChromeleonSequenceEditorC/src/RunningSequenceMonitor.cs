namespace Mivotor.Chromeleon.SequenceEditorControl
{
    /// <summary>
    /// Follows a running sequence and makes the mini plots of its injections while they acquire.
    /// Written from the callers in 038. Shell: its members are still to be written (see 038's report).
    /// </summary>
    internal class RunningSequenceMonitor
    {
    }
}
