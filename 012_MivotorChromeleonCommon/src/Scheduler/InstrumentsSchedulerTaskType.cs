namespace Mivotor.Chromeleon.Common.Scheduler
{
    /// <summary>
    /// defines the task types handled for instruments
    /// </summary>
    public enum InstrumentsSchedulerTaskType
    {
        /// <summary>
        /// Explicit values; zero marks an unrecognized type.
        /// </summary>
        UnknownEnumValue = 0,
        Sychronization = 1,
        Download = 2,
        Upload = 3,
        /// <summary>
        /// Tasks that are not for instruments.
        /// </summary>
        NotForInstruments = 4,
        RemoveDownloadTaskAndDownloadedItem = 5,
        CleanupXVault = 6,
        /// <summary>
        /// Fires a diagnostic test that was scheduled.
        /// </summary>
        TriggerScheduledDiagnosticTest = 7
    }
}
