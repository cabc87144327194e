namespace Mivotor.Chromeleon.SequenceEditorControl
{
    /// <summary>
    /// The model of the run bar (SequenceControlBar): the sequence, its instrument and its queue item
    /// with their states, and the run commands. Written from the callers in 038. Shell: its members
    /// are still to be written (see 038's report).
    /// </summary>
    internal class Controller
    {
    }
}
