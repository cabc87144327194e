using System;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Common.Serialization;

namespace Mivotor.InstrumentServerInterfaces
{
    /// <summary>What an audit trail message tells of (the instrument's kinds of messages).</summary>
    public enum AuditTrailMessageCategory
    {
        None = 0,
        /// <summary>A macro: PropertyName names it, PropertyValue holds its value.</summary>
        Macro,
        Information,
        CommandExecution,
        DeviceStateChange,
        FractionCollectionOperation,
        DeviceErrorException,
        PeakDetectorOperation,
        SystemControl,
        DeviceError,
        File,
        ExecutionConfirm,
        ExecutionWarning,
        /// <summary>The configuration of the system a run starts on (its devices and their properties).</summary>
        IndividualSystemConfiguration,
        Sample,
        Connection,
        DeviceErrorRetry,
        Photo,
        Scan,
        MSIons,
        MSUV,
        Other,
        InformationWithProperty,
        DelayedAction,
        EmpowerInformation,
        MSParameter,
        MSWaveform,
        InjectionTrayDescription,
        FractionTrayDescription,
        /// <summary>A collected fraction (a tube): its position, volume, times and trigger reasons.</summary>
        FractionTubeInformation,
        /// <summary>A trigger of the program fired (TriggerName names it).</summary>
        Trigger,
        // Processing steps before and after the detector (a property message names the step, e.g. the dual column ID).
        UpstreamProcessing,
        DownstreamProcessing,
        // Logged directives and programs, property writes, the command kinds (also sign-on commands),
        // commands repeated or applied when an event occurs, command levels and the service mode,
        // modifications and the setup of the instrument.
        LogDir,
        LogPgm,
        PropertyWritten,
        LogCmd,
        IsSignOnCommand,
        AnyCommand,
        RepeatedDeviceCommand,
        DeviceCommandToApplyIfEventOccurs,
        LevelOfCommand,
        ServiceMode,
        Modify,
        InstrumentSetup,
        // What the instrument controller itself writes: its application's messages, the end of an injection
        // (ClosedInjection), diagnostics, problems of the instrument, maintenance and the sequence run.
        Application,
        ClosedInjection,
        Diagnostic,
        InstrumentProblem,
        Maintenance,
        Sequence
    }

    /// <summary>The type of the value a message with a property carries.</summary>
    public enum PropertyDataType
    {
        /// <summary>The message carries no property value.</summary>
        Undefined = 0,
        String,
        Double,
        Int,
        Float,
        Bool,
        /// <summary>A value written as characters that holds a number.</summary>
        Character,
        Date,
        Enum
    }

    /// <summary>Why a fraction (a tube) started or ended; the values are the ones the drivers write.</summary>
    public enum FractionTriggerReason
    {
        PeakDetector,
        StartFractionCollectionOnProgram,
        TimeBasedStart,
        TimeOrSoftware,
    }

    /// <summary>What one peak detector saw for a fraction.</summary>
    [CmDataContract]
    public class PeakDetectorFractionInfo
    {
        [CmDataMember(MemberName = "PeakDetectorDeviceName")]
        public string PeakDetectorDeviceName { get; set; }

        [CmDataMember(MemberName = "PeakDetected")]
        public bool PeakDetected { get; set; }

        [CmDataMember(MemberName = "DelayTime")]
        public double DelayTime { get; set; }
    }

    /// <summary>One message of an instrument audit trail, as it is stored with the audit trail.</summary>
    [CmDataContract]
    public class AuditTrailMessage
    {
        /// <summary>Whether the message tells that an injection's run has ended (the injection was closed).</summary>
        public bool IsInjectionRunEnd
        {
            get { return Category == AuditTrailMessageCategory.ClosedInjection; }
        }

        public AuditTrailMessage()
        {
        }

        public AuditTrailMessage(string message, AuditLevel level, AuditTrailMessageCategory category, DateTimeOffset time)
        {
            Message = message;
            Level = level;
            Category = category;
            Time = time;
        }

        [CmDataMember(MemberName = "Time")]
        public DateTimeOffset Time { get; set; }

        [CmDataMember(MemberName = "Level")]
        public AuditLevel Level { get; set; }

        [CmDataMember(MemberName = "Category")]
        public AuditTrailMessageCategory Category { get; set; }

        [CmDataMember(MemberName = "Message")]
        public string Message { get; set; }

        /// <summary>The id of the message, where the instrument gives one.</summary>
        [CmDataMember(MemberName = "Id")]
        public string Id { get; set; }

        /// <summary>The trigger that raised the message.</summary>
        [CmDataMember(MemberName = "TriggerName")]
        public string TriggerName { get; set; }

        /// <summary>The device the message tells of.</summary>
        [CmDataMember(MemberName = "Device")]
        public string Device { get; set; }

        /// <summary>The retention time (minutes) of the run the message was written at; null outside a run.</summary>
        [CmDataMember(MemberName = "RetentionTime")]
        public double? RetentionTime { get; set; }

        /// <summary>Whether the message was written while a command overlapped another.</summary>
        [CmDataMember(MemberName = "IsOverlapped")]
        public bool IsOverlapped { get; set; }

        [CmDataMember(MemberName = "PropertyUnit")]
        public string PropertyUnit { get; set; }

        /// <summary>A gradient runs from PropertyValue to this value in GradientDuration.</summary>
        [CmDataMember(MemberName = "GradientEndValue")]
        public string GradientEndValue { get; set; }

        [CmDataMember(MemberName = "GradientDuration")]
        public double? GradientDuration { get; set; }

        [CmDataMember(MemberName = "InjectionTrayDescription")]
        public string InjectionTrayDescription { get; set; }

        [CmDataMember(MemberName = "FractionTrayDescription")]
        public string FractionTrayDescription { get; set; }

        [CmDataMember(MemberName = "FractionID")]
        public int? FractionID { get; set; }

        /// <summary>The tube of the fraction.</summary>
        [CmDataMember(MemberName = "FractionPosition")]
        public string FractionPosition { get; set; }

        [CmDataMember(MemberName = "FractionVolume")]
        public double? FractionVolume { get; set; }

        [CmDataMember(MemberName = "MaximumVolume")]
        public double? MaximumVolume { get; set; }

        [CmDataMember(MemberName = "FractionStartTime")]
        public double? FractionStartTime { get; set; }

        [CmDataMember(MemberName = "FractionEndTime")]
        public double? FractionEndTime { get; set; }

        [CmDataMember(MemberName = "FractionStartReason")]
        public FractionTriggerReason FractionStartReason { get; set; }

        [CmDataMember(MemberName = "FractionEndReason")]
        public FractionTriggerReason FractionEndReason { get; set; }

        /// <summary>What each peak detector saw for the fraction; null for fractions collected by time.</summary>
        [CmDataMember(MemberName = "PeakDetectorInfos")]
        public PeakDetectorFractionInfo[] PeakDetectorInfos { get; set; }

        [CmDataMember(MemberName = "PropertyName")]
        public string PropertyName { get; set; }

        [CmDataMember(MemberName = "PropertyValue")]
        public string PropertyValue { get; set; }

        [CmDataMember(MemberName = "PropertyType")]
        public PropertyDataType PropertyType { get; set; }

        /// <summary>
        /// Writes the message to the hash of the audit trail file it is stored in (the raw file
        /// server hashes the messages of a file one after the other). The client version is the
        /// one the hash is computed for: the property of a message is part of the hash from 7.2.5 on.
        /// </summary>
        public void AddToHash(IHashWriter writer, Version clientVersion)
        {
            writer.WriteDateTimeOffset(Time);
            writer.WriteEnum(Level);
            writer.WriteEnum(Category);
            writer.WriteString(Message);
            writer.WriteString(Id);
            writer.WriteString(TriggerName);
            if (clientVersion == null || clientVersion >= new Version(7, 2, 5, 0))
            {
                writer.WriteString(PropertyName);
                writer.WriteString(PropertyValue);
                writer.WriteEnum(PropertyType);
            }
        }
    }
}
