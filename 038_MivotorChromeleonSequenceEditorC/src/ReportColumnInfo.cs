namespace Mivotor.Chromeleon.SequenceEditorControl
{
    /// <summary>
    /// What a report column dialog changed: the columns it added, edited and removed, for which
    /// injection and channel. Written from the callers in 038. Shell: its members are still to be
    /// written (see 038's report).
    /// </summary>
    public class ReportColumnInfo
    {
    }

    /// <summary>
    /// What a report variable picker returns for an item. Written from the callers in 038. Shell: its
    /// members are still to be written (see 038's report).
    /// </summary>
    internal class ReportCallbackValues
    {
    }
}
