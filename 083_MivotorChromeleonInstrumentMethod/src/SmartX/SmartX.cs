namespace Mivotor.Chromeleon.InstrumentMethod.Interfaces.SmartX
{
    /// <summary>The kinds of method a smart start-up, shut-down or change creates from a base method.</summary>
    public enum SmartXMethodType
    {
        Startup,
        Shutdown,
        ShutdownEquilibration,
        Standby,
        PowerOn,
        PowerOff,
        WakeupNow,
        BlockingStartup,
        NonBlockingStartup,
        BlockingShutdown,
        Change,
        StartupChange,
        CustomChange,
        PreRunSystemDependent,
        PreRunSystemIndependent,
        PostRunAtOriginalState
    }
}

namespace Mivotor.Chromeleon.InstrumentMethod.Interfaces.SmartX
{
    using Mivotor.Chromeleon.Common.Symbols.Interfaces;

    /// <summary>Why a smart method could not be made (or what to heed in it): the words, their level and where they point.</summary>
    public class SmartXCheckError
    {
        public SmartXCheckError(string message, AuditLevel level, string deviceName, string sourcePositionId)
        {
            Message = message;
            Level = level;
            DeviceName = deviceName;
            SourcePositionId = sourcePositionId;
        }

        public string Message { get; private set; }

        public AuditLevel Level { get; private set; }

        /// <summary>The device the words are about (null when none).</summary>
        public string DeviceName { get; private set; }

        /// <summary>The id of the step of the base method the words point at (null when none).</summary>
        public string SourcePositionId { get; private set; }
    }
}

namespace Mivotor.Chromeleon.InstrumentMethod.Interfaces.SmartX
{
    /// <summary>The smart procedures whose settings a method holds.</summary>
    public enum SmartXType
    {
        StartUp,
        Shutdown,
        Standby
    }

    /// <summary>The settings a method holds for one smart procedure.</summary>
    public abstract class SmartXSettings
    {
        public abstract SmartXType Type { get; }

        /// <summary>Writes the settings as formatted data: a node a device (or category), its values below it.</summary>
        public abstract void WriteTo(Mivotor.Common.Serialization.ICmFormattedSerializationTarget target);
    }

    /// <summary>One smart procedure of a method, with its settings.</summary>
    public interface ISmartX
    {
        SmartXType SmartXType { get; }

        SmartXSettings Settings { get; }
    }
}
