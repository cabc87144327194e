using System;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>How an arithmetic processing action combines channel A and channel B (each with its factor).</summary>
    public enum ArithmeticOperation
    {
        AddBtoA,
        SubtractBfromA,
        MultiplyAbyB,
        DivideAbyB,
        DivideBbyA
    }

    /// <summary>The panes a layout template made for an imported processing method gets besides those of its file.</summary>
    [Flags]
    public enum LayoutTemplateCreationOptions
    {
        None = 0,
        CreateMSTrackingPane = 1,
        CreateMSSettingsPane = 2
    }

    /// <summary>The detection algorithm versions new additional data of a processing method starts with.</summary>
    [Flags]
    public enum ProcessingMethodAdditionalDataCreationFlags
    {
        /// <summary>The versions the data had when it was made (unknown versions).</summary>
        None = 0,
        /// <summary>The first version of every algorithm.</summary>
        ApplyInitialAlgorithmVersions = 1,
        /// <summary>The versions of version 7.2.</summary>
        Apply72AlgorithmVersions = 2
    }

    /// <summary>Whether an injection can serve as the retention time standard of the injections after it.</summary>
    public enum RetentionTimeStandardStatus
    {
        /// <summary>The injection is no retention time standard.</summary>
        NotApplicable,
        /// <summary>The injection is a retention time standard that cannot be used (components not found, not yet run).</summary>
        Invalid,
        /// <summary>The injection is a usable retention time standard.</summary>
        Valid
    }

    /// <summary>Which smart detection settings are stored: those of the older algorithm versions, those of the newer, or both.</summary>
    [Flags]
    public enum SmartDetectionSerializationFlags
    {
        None = 0,
        OldSettings = 1,
        NewSettings = 2,
        All = OldSettings | NewSettings
    }

    /// <summary>Gives the additional data of a processing method (kept out of the method's public interface).</summary>
    internal interface IAdditionalDataProvider
    {
        ProcessingMethodAdditionalData AdditionalData { get; }
    }
}
