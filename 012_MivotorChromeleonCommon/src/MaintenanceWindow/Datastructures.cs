using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.MaintenanceWindow
{
    [CmDataContract]
    public enum MaintenanceWindowEnforcementOption
    {
        /// <summary>
        /// Values are explicit, so UnknownEnumValue sits at -1 and 0 means ContinueRun.
        /// </summary>
        UnknownEnumValue = -1,
        ContinueRun = 0,
        StopAfterSequence = 1,
        StopAfterInjection = 2
    }

    /// <summary>
    /// Implicit values: None is 0, the default state.
    /// </summary>
    public enum MaintenanceState
    {
        None,
        InNotificationPeriod,
        UnderMaintenance
    }
}
