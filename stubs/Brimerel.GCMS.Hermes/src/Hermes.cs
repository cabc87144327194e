// Stands in for the GC vendor library's instrument data (Brimerel.GCMS.Hermes): the data contracts the GC's
// replies carry and the kinds of devices the driver reports.
using System.Runtime.Serialization;

namespace Brimerel.GCMS.Hermes
{
    /// <summary>The DeviceType value of a device of the GC's driver.</summary>
    public enum HermesDeviceType
    {
        Main,
        Inlet,
        AuxCarrier
    }

    public static class VersionInfo
    {
        /// <summary>The help topic of the column setup page.</summary>
        public const int ColumnEvalSetupPageHelpTopicId = 1675;
    }

    /// <summary>What needs attention on the GC.</summary>
    [DataContract]
    public class HermesStatus
    {
    }

    /// <summary>The modules the GC is configured with.</summary>
    [DataContract]
    public class HermesConfig
    {
    }

    [DataContract]
    public class Diagnostics
    {
    }

    [DataContract]
    public class RunLogEntry
    {
    }

    [DataContract]
    public class LeakCheckParams
    {
    }

    [DataContract]
    public class LeakCheckRunStatus
    {
    }

    [DataContract]
    public class ColumnInfo
    {
    }

    public enum ColumnEvalStatus
    {
        None
    }

    [DataContract]
    public class MaintenanceItem
    {
    }

    [DataContract]
    public class MaintenanceEntry
    {
    }

    public enum MaintenanceCool
    {
        None
    }
}
