using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Mivotor.InstrumentServerInterfaces
{
    [DataContract]
    public class AddSequenceQueueItemParameters
    {
    }

    [DataContract]
    public class AddSequenceQueueItemResults
    {
    }

    [DataContract]
    public class ConnectParameters
    {
    }

    [DataContract]
    public class ConnectResults
    {
    }

    [DataContract]
    public class EmergencyMethod
    {
    }

    [DataContract]
    public class EventProperties
    {
    }

    [DataContract]
    public class FiltersData
    {
    }

    [DataContract]
    public class GradientTimetable
    {
    }

    [DataContract]
    public class GradientTimetableRequest
    {
    }

    [DataContract]
    public class NativeSpectraRequest
    {
    }

    [DataContract]
    public class NativeSpectralFieldData
    {
    }

    [DataContract]
    public class Online3rdPartyRequestParameters
    {
    }

    [DataContract]
    public class Online3rdPartyResponse
    {
    }

    [DataContract]
    public class OnlineAuditTrailData
    {
    }

    [DataContract]
    public class OnlineAuditTrailRequest
    {
    }

    [DataContract]
    public class OnlineExtractRequests
    {
    }

    [DataContract]
    public class PropertyValuesRequestParameters
    {
    }

    [DataContract]
    public class QueueItemUpdateParameters
    {
    }

    [DataContract]
    public class QueueSettings
    {
    }

    [DataContract]
    public class ReadyCheckResultItem
    {
    }

    [DataContract]
    public class ReadyCheckResults
    {
    }

    [DataContract]
    public class SchedulerTaskStatus
    {
    }

    [DataContract]
    public class SemanticCheckParameters
    {
    }

    [DataContract]
    public class SequenceData
    {
    }

    [DataContract]
    public class SequenceDataRequestParameters
    {
    }

    [DataContract]
    public class SequenceQueue
    {
    }

    [DataContract]
    public class SequenceQueueItem
    {
    }

    [DataContract]
    public class SerializedInjections
    {
    }

    [DataContract]
    public class SerializedInstrumentMethod
    {
    }

    [DataContract]
    public class SerializedSequence
    {
    }

    [DataContract]
    public class SetTransientInjectionsResult
    {
    }

    [DataContract]
    public class SetTransientInstrumentMethodResult
    {
    }

    [DataContract]
    public class SetTransientSequenceResult
    {
    }

    [DataContract]
    public class SignalRequests
    {
    }

    [DataContract]
    public class SignalsData
    {
    }

    [DataContract]
    public class SingleFilterData
    {
    }

    [DataContract]
    public class SingleFilterRequest
    {
    }

    [DataContract]
    public class SingleOnlineExtractRequest
    {
    }

    [DataContract]
    public class SingleSignalData
    {
    }

    [DataContract]
    public class SingleSignalRequest
    {
    }

    [DataContract]
    public class SingleSpectralFieldData
    {
    }

    [DataContract]
    public class SingleSpectrumData
    {
    }

    [DataContract]
    public class SingleSpectrumRequest
    {
    }

    [DataContract]
    public class SpectraData
    {
    }

    [DataContract]
    public class SpectraRequests
    {
    }

    [DataContract]
    public class StartSmartXParameters
    {
    }

    [DataContract]
    public class SubscriptionParameters
    {
    }

    [DataContract]
    public class UnsubscriptionParameters
    {
    }

    [DataContract]
    public class TakeControlResult
    {
    }

    [DataContract]
    public class UpdateReportingSettingsRequest
    {
    }

    [DataContract]
    public class UpdateReportingSettingsResult
    {
    }

    public enum FilterState
    {
    }

    public enum PrintingOwner
    {
    }

    public enum QueueCompletionOperation
    {
    }

    public enum QueueState
    {
    }

    public enum SequenceQueueItemState
    {
    }

    public enum SignalState
    {
    }

}