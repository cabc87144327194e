// The parameters and results of the instrument service's operations.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Common.UserManagement.Logon;

namespace Mivotor.InstrumentServerInterfaces
{
    [DataContract]
    public class ConnectParameters
    {
        public ConnectParameters(string instrumentName, LogonUserDataTransferObject userData)
        {
            InstrumentName = instrumentName;
            UserData = userData;
        }

        [DataMember]
        public string InstrumentName { get; set; }

        /// <summary>The user who connects.</summary>
        [DataMember]
        public LogonUserDataTransferObject UserData { get; set; }
    }

    [DataContract]
    public class ConnectResults
    {
    }

    [DataContract]
    public class PropertyValuesRequestParameters
    {
        /// <summary>Only the values changed since the last request of this session.</summary>
        [DataMember]
        public bool GetOnlyChangedValues { get; set; }

        /// <summary>The definitions of the custom variables besides the values.</summary>
        [DataMember]
        public bool AddCustomVariableDefinitions { get; set; }
    }

    /// <summary>The kinds of method a client hands over without a vault.</summary>
    public enum InstrumentMethodKind
    {
        Injection,
        SmartX,
        Emergency
    }

    /// <summary>A sequence in no vault, serialized and compressed.</summary>
    [DataContract]
    public class SerializedSequence
    {
        [DataMember]
        private byte[] m_Data;

        public SerializedSequence(byte[] data)
        {
            m_Data = data;
        }

        public byte[] Data()
        {
            return m_Data;
        }
    }

    /// <summary>A method in no vault, serialized and compressed, and what it is for.</summary>
    [DataContract]
    public class SerializedInstrumentMethod
    {
        [DataMember]
        private byte[] m_Data;

        public SerializedInstrumentMethod(InstrumentMethodKind kind, byte[] data)
        {
            Kind = kind;
            m_Data = data;
        }

        [DataMember]
        public InstrumentMethodKind Kind { get; private set; }

        public byte[] Data()
        {
            return m_Data;
        }
    }

    /// <summary>The injections of a transient sequence from StartIndex on (serialized and compressed), or, without data, the range to clear.</summary>
    [DataContract]
    public class SerializedInjections
    {
        public SerializedInjections(int startIndex, int count, IList<byte[]> data)
        {
            StartIndex = startIndex;
            Count = count;
            Data = data;
        }

        [DataMember]
        public int StartIndex { get; private set; }

        [DataMember]
        public int Count { get; private set; }

        [DataMember]
        public IList<byte[]> Data { get; private set; }
    }

    [DataContract]
    public class SetTransientSequenceResult
    {
    }

    [DataContract]
    public class SetTransientInjectionsResult
    {
    }

    [DataContract]
    public class SetTransientInstrumentMethodResult
    {
        public SetTransientInstrumentMethodResult()
        {
        }

        /// <summary>The result of the ready check an emergency method gets.</summary>
        public SetTransientInstrumentMethodResult(ReadyCheckResults readyCheckResults)
        {
            ReadyCheckResults = readyCheckResults;
        }

        [DataMember]
        public ReadyCheckResults ReadyCheckResults { get; private set; }
    }

    /// <summary>Whether the client got the control of the instrument.</summary>
    public enum TakeControlResultFlags
    {
        Success,
        DifferentUserHasControl
    }

    [DataContract]
    public class TakeControlResult
    {
        public TakeControlResult(TakeControlResultFlags result)
        {
            Result = result;
        }

        [DataMember]
        public TakeControlResultFlags Result { get; private set; }
    }

    [DataContract]
    public class SemanticCheckParameters
    {
        public SemanticCheckParameters(string instrumentMethodXml, string customVariablesXml)
        {
            InstrumentMethodXml = instrumentMethodXml;
            CustomVariablesXml = customVariablesXml;
        }

        [DataMember]
        public string InstrumentMethodXml { get; private set; }

        /// <summary>The custom variables the method may use (see ICustomVariableProperties.WritePropertiesToXml).</summary>
        [DataMember]
        public string CustomVariablesXml { get; private set; }
    }

    /// <summary>One finding of a check: its words and level, and the step and device it is about.</summary>
    [DataContract]
    public class ReadyCheckResultItem
    {
        public ReadyCheckResultItem(string message, AuditLevel level)
            : this(message, level, null)
        {
        }

        public ReadyCheckResultItem(string message, AuditLevel level, Uri sourceUri)
            : this(message, level, sourceUri, null)
        {
        }

        public ReadyCheckResultItem(string message, AuditLevel level, Uri sourceUri, string sourceName)
        {
            Message = message;
            Level = level;
            SourceUri = sourceUri;
            SourceName = sourceName;
        }

        [DataMember]
        public string Message { get; private set; }

        [DataMember]
        public AuditLevel Level { get; private set; }

        /// <summary>The item (sequence, injection, method) the finding is about.</summary>
        [DataMember]
        public Uri SourceUri { get; private set; }

        /// <summary>The device the finding is about.</summary>
        [DataMember]
        public string SourceName { get; private set; }

        /// <summary>The id of the method step the finding is about.</summary>
        [DataMember]
        public string SourcePositionId { get; set; }

        public override string ToString()
        {
            return Level + ": " + Message;
        }
    }

    /// <summary>The findings of a check.</summary>
    [CollectionDataContract]
    public class ReadyCheckResults : List<ReadyCheckResultItem>
    {
        public ReadyCheckResults()
        {
        }

        public ReadyCheckResults(IEnumerable<ReadyCheckResultItem> items)
            : base(items ?? Enumerable.Empty<ReadyCheckResultItem>())
        {
        }

        /// <summary>Whether the command started the queue.</summary>
        public bool StartedSequenceQueue { get; set; }

        /// <summary>The findings (044's queue reads them as a list of its own).</summary>
        public IList<ReadyCheckResultItem> Items
        {
            get { return this; }
        }

        /// <summary>Whether a finding is an error (a method or queue with one does not start).</summary>
        public bool HasErrors
        {
            get { return this.Any(item => item.Level >= AuditLevel.Error); }
        }
    }

    /// <summary>What a smart procedure the client starts is.</summary>
    public enum SmartXOperation
    {
        StartupRemote,
        StartupEquilibration,
        StartupTransient,
        Shutdown,
        ShutdownEquilibration,
        QueueSequence,
        StartWithMethod,
        Standby
    }

    [DataContract]
    public class StartSmartXParameters
    {
        public StartSmartXParameters(SmartXOperation operation, Uri url, bool isWanImprovedClient = false)
        {
            Operation = operation;
            Url = url;
            IsWanImprovedClient = isWanImprovedClient;
        }

        [DataMember]
        public SmartXOperation Operation { get; private set; }

        /// <summary>The base method (or the sequence whose method is the base).</summary>
        [DataMember]
        public Uri Url { get; private set; }

        [DataMember]
        public bool IsWanImprovedClient { get; private set; }
    }

    [DataContract]
    public class AddSequenceQueueItemParameters
    {
        public AddSequenceQueueItemParameters(Uri url, bool isWanImprovedClient)
        {
            Url = url;
            IsWanImprovedClient = isWanImprovedClient;
        }

        [DataMember]
        public Uri Url { get; private set; }

        [DataMember]
        public bool IsWanImprovedClient { get; private set; }
    }

    [DataContract]
    public class AddSequenceQueueItemResults
    {
    }

    /// <summary>A change of a queued sequence, to the queue as the client saw it (its ETag).</summary>
    [DataContract]
    public class QueueItemUpdateParameters
    {
        public QueueItemUpdateParameters(int index, string eTag)
        {
            Index = index;
            ETag = eTag;
        }

        [DataMember]
        public int Index { get; private set; }

        [DataMember]
        public string ETag { get; private set; }

        [DataMember]
        public bool Equilibrate { get; set; }

        [DataMember]
        public DateTimeOffset? StartTime { get; set; }

        /// <summary>The folder the sequence is uploaded into after its run.</summary>
        [DataMember]
        public Uri Destination { get; set; }
    }

    [DataContract]
    public class SequenceDataRequestParameters
    {
        public SequenceDataRequestParameters(Uri sequenceUri)
        {
            SequenceUri = sequenceUri;
        }

        [DataMember]
        public Uri SequenceUri { get; private set; }
    }

    /// <summary>The state of a queued sequence's injections: each injection's relative id and its status.</summary>
    [DataContract]
    public class SequenceData
    {
        public SequenceData(IList<KeyValuePair<int, int>> injectionStates)
        {
            InjectionStates = injectionStates;
        }

        [DataMember]
        public IList<KeyValuePair<int, int>> InjectionStates { get; private set; }
    }

    [DataContract]
    public class UpdateReportingSettingsRequest
    {
        [DataMember]
        public bool AcquirePrintingOwnership { get; set; }

        [DataMember]
        public bool ReleasePrintingOwnership { get; set; }
    }

    [DataContract]
    public class UpdateReportingSettingsResult
    {
        [DataMember]
        public PrintingOwner PrintingOwner { get; set; }
    }

    [DataContract]
    public class SubscriptionParameters
    {
        public SubscriptionParameters(string instrumentName)
        {
            InstrumentName = instrumentName;
        }

        [DataMember]
        public string InstrumentName { get; private set; }
    }

    [DataContract]
    public class UnsubscriptionParameters
    {
    }

    /// <summary>An event of an instrument: its name, and the stage, injection and data it concerns.</summary>
    [DataContract]
    public class EventProperties
    {
        public EventProperties(string name, string instrument)
        {
            Name = name;
            Instrument = instrument;
        }

        /// <summary>An event that tells of a change (its old value as the additional data).</summary>
        public EventProperties(string name, string instrument, string additionalData)
            : this(name, instrument)
        {
            AdditionalData = additionalData;
        }

        [DataMember]
        public string Name { get; private set; }

        [DataMember]
        public string Instrument { get; private set; }

        [DataMember]
        public string Stage { get; set; }

        [DataMember]
        public string Injection { get; set; }

        /// <summary>The replicate (its id as text) of the injection.</summary>
        [DataMember]
        public string ReplicateId { get; set; }

        [DataMember]
        public string AdditionalData { get; set; }
    }
}
