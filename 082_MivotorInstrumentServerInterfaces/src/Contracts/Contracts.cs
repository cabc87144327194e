// The services of the instrument controller: an instrument (IWcfInstrument), the controller itself
// (IWcfInstrumentServer) and the events of an instrument (IWcfInstrumentDxControl, with its callback).
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using Mivotor.Chromeleon.Discovery.Interfaces;

namespace Mivotor.InstrumentServerInterfaces
{
    /// <summary>An instrument of the controller: its session, control, symbols, methods, queue and data.</summary>
    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface IWcfInstrument
    {
        #region Session

        /// <summary>Connects to the instrument as the user of the serialized logon data.</summary>
        [OperationContract(IsInitiating = true)]
        [FaultContract(typeof(InstrumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        void Connect(string instrumentName, string logOnUserData);

        /// <summary>
        /// Takes and returns objects instead of two strings, and declares the same faults as
        /// Connect.
        /// </summary>
        [OperationContract(IsInitiating = true)]
        [FaultContract(typeof(InstrumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        ConnectResults Connect2(ConnectParameters parameters);

        /// <summary>
        /// IsTerminating: once this returns, WCF closes the session, so the same proxy cannot make
        /// further calls.
        /// </summary>
        [OperationContract(IsTerminating = true)]
        void Disconnect();

        /// <summary>
        /// Each of the three contracts here has its own InterfaceVersion, answered on that
        /// contract's own channel.
        /// </summary>
        [OperationContract]
        int InterfaceVersion();

        #endregion

        #region Symbols and properties

        /// <summary>The instrument's symbols as XML; empty when they are those of the given id.</summary>
        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        [FaultContract(typeof(ConfigurationChangedFault))]
        string GetSymbols(Guid id);

        /// <summary>
        /// Declares the same faults as GetSymbols, so callers must handle ConfigurationChangedFault
        /// here too.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        [FaultContract(typeof(ConfigurationChangedFault))]
        Dictionary<string, string> GetAllPropertyValues();

        /// <summary>
        /// Returns string keys and string values, as GetAllPropertyValues does, but only for what
        /// the parameters request.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        [FaultContract(typeof(ConfigurationChangedFault))]
        Dictionary<string, string> GetPropertyValues(PropertyValuesRequestParameters parameters);

        #endregion

        #region Control

        /// <summary>
        /// This and the next three operations declare no typed fault, so any error they raise
        /// reaches the client only as an untyped FaultException.
        /// </summary>
        [OperationContract]
        void SetDxControlOperationMode(bool newDxControlOperationMode);

        [OperationContract]
        void PauseQueueRunAfterEachInjection(bool pauseAfterEachInjection);

        /// <summary>
        /// ContinueToNextStage and ContinueToNextInjection take no arguments and return nothing.
        /// They act on the instrument of this session.
        /// </summary>
        [OperationContract]
        void ContinueToNextStage();

        [OperationContract]
        void ContinueToNextInjection();

        /// <summary>
        /// The three SetTransient operations each take a serialized object and return their own
        /// result type. Any of them may be refused with AccessDeniedFault.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        SetTransientSequenceResult SetTransientSequence(SerializedSequence sequence);

        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        SetTransientInstrumentMethodResult SetTransientInstrumentMethod(SerializedInstrumentMethod method);

        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        SetTransientInjectionsResult SetTransientInjections(SerializedInjections injections);

        /// <summary>
        /// Returns a TakeControlResult rather than void, so the outcome is read from the result as
        /// well as from faults.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        TakeControlResult TakeControl();

        /// <summary>
        /// Shares TakeControlResult and its faults with TakeControl, so callers read both outcomes
        /// the same way.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        TakeControlResult TakeOverControl();

        /// <summary>
        /// Declares no AccessDeniedFault, unlike TakeControl.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        void ReleaseControl();

        #endregion

        #region Methods

        /// <summary>Checks a method's syntax and symbols (anyone may).</summary>
        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        ReadyCheckResults CheckMethodSemantics(string methodXml);

        /// <summary>
        /// The parameter-object form of CheckMethodSemantics. Like it, this declares no
        /// AccessDeniedFault.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        ReadyCheckResults CheckMethodSemanticsExtended(SemanticCheckParameters parameters);

        /// <summary>Compiles a method and checks it on the instrument, without running it.</summary>
        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(ControlMissingFault))]
        ReadyCheckResults ReadyCheckMethod(string methodXml);

        /// <summary>
        /// Declares ControlMissingFault, so the client must hold control of the instrument before
        /// starting.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(ControlMissingFault))]
        ReadyCheckResults CheckAndStartMethod(string methodXml);

        /// <summary>
        /// Has the same signature and faults as CheckAndStartMethod, and both return
        /// ReadyCheckResults.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(ControlMissingFault))]
        ReadyCheckResults ForceStartMethod(string methodXml);

        /// <summary>
        /// This SmartX pair mirrors CheckAndStartMethod and ForceStartMethod but takes a parameter
        /// object instead of method XML.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(ControlMissingFault))]
        ReadyCheckResults CheckAndStartSmartXMethod(StartSmartXParameters parameters);

        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(ControlMissingFault))]
        ReadyCheckResults ForceSmartXMethodStart(StartSmartXParameters parameters);

        /// <summary>
        /// Returns ReadyCheckResults, yet unlike the start operations it declares no
        /// ControlMissingFault.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        ReadyCheckResults SetEmergencyMethod(EmergencyMethod emergencyMethod);

        #endregion

        #region Queue

        /// <summary>
        /// Takes only the sequence's Uri and returns nothing. AddSequenceQueueItemExtended returns
        /// results instead.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        void AddSequenceQueueItem(Uri url);

        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        AddSequenceQueueItemResults AddSequenceQueueItemExtended(AddSequenceQueueItemParameters parameters);

        /// <summary>
        /// Identifies the queue item by its index together with an eTag string. The move, reset and
        /// cancel operations use the same pair.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        void RemoveSequenceQueueItemAt(int index, string eTag);

        /// <summary>
        /// Takes the item's current index and its new index, plus the same eTag string.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        void MoveSequenceQueueItem(int currentIndex, int newIndex, string eTag);

        /// <summary>
        /// The only per-item queue operation that takes a parameter object instead of an index and
        /// an eTag.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        void UpdateSequenceQueueItem(QueueItemUpdateParameters parameters);

        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        void ResetSequenceQueueItemState(int index, string eTag);

        /// <summary>
        /// Sets what happens when the queue completes; this declares the same faults as the item
        /// operations.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        void SetQueueCompletionOperation(QueueCompletionOperation operation);

        /// <summary>
        /// A read operation that declares only InstrumentServerFault, with no access or control
        /// faults.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        SequenceQueue GetSequenceQueue();

        /// <summary>Checks the queued sequences on the instrument (their ready check), without starting them.</summary>
        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(ControlMissingFault))]
        ReadyCheckResults CheckSequenceQueue();

        /// <summary>
        /// Declares ControlMissingFault like CheckSequenceQueue, but goes on to start the queue.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(ControlMissingFault))]
        ReadyCheckResults CheckAndStartSequenceQueue();

        /// <summary>
        /// Has the same faults and result type as CheckAndStartSequenceQueue.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(ControlMissingFault))]
        ReadyCheckResults ForceSequenceQueueStart();

        /// <summary>
        /// The stop and pause operations take no argument, return nothing and may be refused with
        /// AccessDeniedFault. Their names tell when the queue stops or pauses.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        void StopSequenceQueueImmediately();

        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        void StopSequenceQueueAfterCurrentInjection();

        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        void StopSequenceQueueAfterCurrentSequence();

        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        void PauseSequenceQueueAfterCurrentInjection();

        /// <summary>
        /// Has the same faults as the stop and pause operations above it.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        void ResumeSequenceQueue();

        /// <summary>
        /// A read operation: only InstrumentServerFault is declared.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        SequenceData GetSequenceData(SequenceDataRequestParameters parameters);

        /// <summary>
        /// Uses the index and eTag pair like RemoveSequenceQueueItemAt.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        void CancelSequenceQueueItemUpload(int index, string eTag);

        #endregion

        #region Online data

        /// <summary>
        /// The online-data reads declare only InstrumentServerFault. Their request and reply types
        /// are the online-data contracts.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        SignalsData GetSignalData(SignalRequests signalRequests);

        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        FiltersData GetAvailableFilters(SingleFilterRequest request);

        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        SpectraData GetSpectraData(SpectraRequests spectraRequests);

        /// <summary>
        /// Unlike the other online-data calls, this may be refused with AccessDeniedFault, and it
        /// returns ReadyCheckResults.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        ReadyCheckResults StartOnlineExtracts(OnlineExtractRequests onlineExtractRequests);

        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        NativeSpectralFieldData GetSpectralFieldData(NativeSpectraRequest request);

        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        OnlineAuditTrailData GetOnlineAuditTrail(OnlineAuditTrailRequest request);

        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        GradientTimetable GetGradientTimetable(GradientTimetableRequest request);

        /// <summary>
        /// Carries a plain request string to a named device and returns its answer. It declares no
        /// access or control fault, unlike Online3rdPartyAction.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        Online3rdPartyResponse Online3rdPartyDataPoll(Online3rdPartyRequestParameters request);

        /// <summary>
        /// Uses the same request and response types as Online3rdPartyDataPoll, but declares
        /// AccessDeniedFault and ControlMissingFault, so it needs control of the instrument.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(ControlMissingFault))]
        Online3rdPartyResponse Online3rdPartyAction(Online3rdPartyRequestParameters request);

        /// <summary>
        /// Takes no argument and returns nothing.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        void FlushRawData();

        /// <summary>
        /// Returns a result object rather than throwing on every outcome.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(InstrumentServerFault))]
        UpdateReportingSettingsResult UpdateReportingSettings(UpdateReportingSettingsRequest request);

        #endregion
    }

    /// <summary>The instrument controller: the instruments it serves and its version.</summary>
    [ServiceContract]
    public interface IWcfInstrumentServer
    {
        /// <summary>
        /// This contract sets no SessionMode, so the WCF default Allowed applies, unlike the
        /// session-required IWcfInstrument.
        /// </summary>
        [OperationContract]
        IList<ServiceInfo> GetInstruments();

        /// <summary>
        /// Returns a System.Version; the method shares its name with that type.
        /// </summary>
        [OperationContract]
        Version Version();

        /// <summary>
        /// Separate from IWcfInstrument.InterfaceVersion, so it can be asked without connecting to
        /// an instrument.
        /// </summary>
        [OperationContract]
        int InterfaceVersion();
    }

    /// <summary>Subscriptions to the events of an instrument; the events come through the callback.</summary>
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IWcfInstrumentDxControlCallback))]
    public interface IWcfInstrumentDxControl
    {
        /// <summary>
        /// This contract is duplex: the session channel also carries the callbacks, so a subscriber
        /// must keep it open to receive events.
        /// </summary>
        [OperationContract]
        int InterfaceVersion();

        /// <summary>Subscribes to an instrument's events; returns an error text, or null.</summary>
        [OperationContract]
        string Subscribe(SubscriptionParameters parameters);

        /// <summary>
        /// Returns a bool, unlike Subscribe, which returns error text.
        /// </summary>
        [OperationContract]
        bool Unsubscribe(UnsubscriptionParameters parameters);
    }

    /// <summary>What a subscriber of an instrument's events is told.</summary>
    public interface IWcfInstrumentDxControlCallback
    {
        /// <summary>
        /// One-way: the server does not wait for the subscriber to handle the event, and no reply
        /// or fault comes back.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void OnEventOccurred(EventProperties properties);
    }

    #region Faults

    /// <summary>An error of the instrument controller, with its words.</summary>
    [DataContract]
    public class InstrumentServerFault
    {
        /// <summary>
        /// The data contract serializer does not call constructors, so this constructor only serves
        /// the side that builds the fault.
        /// </summary>
        public InstrumentServerFault(string message)
        {
            Message = message;
        }

        /// <summary>
        /// Settable, so the message can also be filled after construction.
        /// </summary>
        [DataMember]
        public string Message { get; set; }
    }

    /// <summary>The user may not do what was asked.</summary>
    [DataContract]
    public class AccessDeniedFault
    {
        /// <summary>
        /// Built like InstrumentServerFault, with only a message.
        /// </summary>
        public AccessDeniedFault(string message)
        {
            Message = message;
        }

        [DataMember]
        public string Message { get; set; }
    }

    /// <summary>The action needs the control of the instrument, which the client does not have.</summary>
    [DataContract]
    public class ControlMissingFault
    {
    }

    /// <summary>The instrument was deleted, renamed or reconfigured since the client connected.</summary>
    [DataContract]
    public class ConfigurationChangedFault
    {
        /// <summary>
        /// The flags are separate booleans, so several may be true in one fault.
        /// </summary>
        [DataMember]
        public bool InstrumentDeleted { get; set; }

        [DataMember]
        public bool InstrumentRenamed { get; set; }

        /// <summary>
        /// A string beside the flags; it stays null unless the server sets it.
        /// </summary>
        [DataMember]
        public string NewInstrumentName { get; set; }

        /// <summary>
        /// SymbolsChanged and SymbolsUpdated are independent flags with separate data members.
        /// </summary>
        [DataMember]
        public bool SymbolsChanged { get; set; }

        [DataMember]
        public bool SymbolsUpdated { get; set; }
    }

    #endregion
}
