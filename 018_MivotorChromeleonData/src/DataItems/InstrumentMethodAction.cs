namespace Mivotor.Chromeleon.Data.DataItems
{
    /// <summary>
    /// Specifies the way an instrument method is used.
    /// </summary>
    public enum InstrumentMethodAction
    {
        /// <summary>
        /// The instrument method is edited.
        /// The instrument method contents are loaded from the last revision of the instrument method folder on every access.
        /// </summary>
        Edit,

        /// <summary>
        /// The instrument method is checked or run.
        /// The instrument method contents are loaded only once.
        /// </summary>
        CheckOrRun
    }
}
