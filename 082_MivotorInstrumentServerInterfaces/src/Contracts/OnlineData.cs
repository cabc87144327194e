// The online data of an instrument's runs that its clients ask for: signals, mass spectra and their filters,
// spectral fields, audit trail, gradient timetables and the data other programs exchange with their devices.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Mivotor.InstrumentServerInterfaces
{
    /// <summary>How far the data of a signal (or spectral field) is.</summary>
    public enum SignalState
    {
        /// <summary>
        /// The values are implicit, 0 to 5 in this order. The data contract serializer writes enum
        /// members by name, so renaming one changes what clients receive.
        /// </summary>
        NoData,
        BufferedData,
        AllData,
        StillRecording,
        Recorded,
        Error
    }

    /// <summary>How far the filters of an MS channel are known.</summary>
    public enum FilterState
    {
        /// <summary>
        /// Has Ready where SignalState has AllData, StillRecording and Recorded.
        /// </summary>
        NoData,
        BufferedData,
        Ready,
        Error
    }

    /// <summary>How far a mass spectrum is known.</summary>
    public enum SpectrumState
    {
        /// <summary>
        /// Has no complete state: a spectrum is either absent, buffered, or in error.
        /// </summary>
        NoData,
        BufferedData,
        Error
    }

    [DataContract]
    public class SingleSignalRequest
    {
        /// <summary>
        /// ChannelName and InjectionUrl have private setters and are set only here. On the
        /// receiving side the serializer fills them without running the constructor.
        /// </summary>
        public SingleSignalRequest(string channelName, Uri injectionUrl)
        {
            ChannelName = channelName;
            InjectionUrl = injectionUrl;
        }

        [DataMember]
        public string ChannelName { get; private set; }

        /// <summary>The injection (null: the one running).</summary>
        [DataMember]
        public Uri InjectionUrl { get; private set; }

        /// <summary>The first time wanted (null: from the start).</summary>
        [DataMember]
        public double? StartTime { get; set; }

        /// <summary>
        /// Nullable like StartTime, so the request can leave it unset.
        /// </summary>
        [DataMember]
        public int? MaxPointCount { get; set; }
    }

    /// <summary>
    /// CollectionDataContract serializes this as its items, so the request is just a sequence of
    /// SingleSignalRequest.
    /// </summary>
    [CollectionDataContract]
    public class SignalRequests : List<SingleSignalRequest>
    {
        public SignalRequests()
        {
        }

        /// <summary>
        /// Copies the given requests into the new list.
        /// </summary>
        public SignalRequests(IEnumerable<SingleSignalRequest> requests)
            : base(requests)
        {
        }
    }

    [DataContract]
    public class SingleSignalData
    {
        /// <summary>
        /// Leaves every member at its default: State is NoData (value 0) and both lists are null.
        /// </summary>
        public SingleSignalData()
        {
        }

        public SingleSignalData(string channelName, Uri injectionUrl)
        {
            ChannelName = channelName;
            InjectionUrl = injectionUrl;
        }

        [DataMember]
        public string ChannelName { get; set; }

        [DataMember]
        public Uri InjectionUrl { get; set; }

        /// <summary>
        /// Defaults to NoData, the first enum member, until set.
        /// </summary>
        [DataMember]
        public SignalState State { get; set; }

        [DataMember]
        public string ErrorMessage { get; set; }

        [DataMember]
        public string TimeUnit { get; set; }

        [DataMember]
        public string SignalUnit { get; set; }

        [DataMember]
        public List<double> Times { get; set; }

        [DataMember]
        public List<double> SignalValues { get; set; }
    }

    [DataContract]
    public class SignalsData
    {
        /// <summary>
        /// Stores the given list itself, not a copy.
        /// </summary>
        public SignalsData(IList<SingleSignalData> signals)
        {
            Signals = signals;
        }

        [DataMember]
        public IList<SingleSignalData> Signals { get; private set; }
    }

    [DataContract]
    public class SingleFilterRequest
    {
        public SingleFilterRequest(Uri injectionUrl)
        {
            InjectionUrl = injectionUrl;
        }

        [DataMember]
        public Uri InjectionUrl { get; private set; }
    }

    [DataContract]
    public class SingleFilterData
    {
        public SingleFilterData(string filterPattern, Uri injectionUrl)
        {
            FilterPattern = filterPattern;
            InjectionUrl = injectionUrl;
        }

        [DataMember]
        public string FilterPattern { get; private set; }

        [DataMember]
        public Uri InjectionUrl { get; private set; }

        /// <summary>
        /// Settable, unlike the pattern and the injection, which only the constructor and the
        /// serializer set.
        /// </summary>
        [DataMember]
        public FilterState State { get; set; }
    }

    [DataContract]
    public class FiltersData
    {
        public FiltersData(IList<SingleFilterData> filters)
        {
            Filters = filters;
        }

        [DataMember]
        public IList<SingleFilterData> Filters { get; private set; }
    }

    [DataContract]
    public class SingleSpectrumRequest
    {
        public SingleSpectrumRequest(string filterPattern, Uri injectionUrl)
        {
            FilterPattern = filterPattern;
            InjectionUrl = injectionUrl;
        }

        [DataMember]
        public string FilterPattern { get; private set; }

        [DataMember]
        public Uri InjectionUrl { get; private set; }

        /// <summary>How the scan is extracted: the data layer's ExtractScanOptions, as their number.</summary>
        [DataMember]
        public int ScanOptions { get; set; }
    }

    [DataContract]
    public class SpectraRequests
    {
        /// <summary>
        /// Stores the given list itself; it may be null.
        /// </summary>
        public SpectraRequests(IList<SingleSpectrumRequest> requests)
        {
            Requests = requests;
        }

        [DataMember]
        public IList<SingleSpectrumRequest> Requests { get; private set; }

        /// <summary>
        /// Has no DataMember, so it is not serialized. It is computed from Requests and gives 0
        /// when Requests is null.
        /// </summary>
        public int Count { get { return Requests == null ? 0 : Requests.Count; } }
    }

    [DataContract]
    public class SingleSpectrumData
    {
        public SingleSpectrumData(string filterPattern, Uri injectionUrl)
        {
            FilterPattern = filterPattern;
            InjectionUrl = injectionUrl;
        }

        [DataMember]
        public string FilterPattern { get; private set; }

        /// <summary>
        /// Has a public setter, unlike FilterPattern.
        /// </summary>
        [DataMember]
        public Uri InjectionUrl { get; set; }

        [DataMember]
        public SpectrumState State { get; set; }

        [DataMember]
        public string ErrorMessage { get; set; }

        /// <summary>
        /// A bare double; its unit travels separately in TimeUnit.
        /// </summary>
        [DataMember]
        public double Time { get; set; }

        [DataMember]
        public string TimeUnit { get; set; }

        [DataMember]
        public string ScanUnit { get; set; }

        [DataMember]
        public string SignalUnit { get; set; }

        [DataMember]
        public bool IsCentroid { get; set; }

        [DataMember]
        public List<double> ScanValues { get; set; }

        [DataMember]
        public List<double> SignalValues { get; set; }
    }

    [DataContract]
    public class SpectraData
    {
        public SpectraData(IList<SingleSpectrumData> spectra)
        {
            Spectra = spectra;
        }

        [DataMember]
        public IList<SingleSpectrumData> Spectra { get; private set; }
    }

    [DataContract]
    public class SingleOnlineExtractRequest
    {
        /// <summary>
        /// All three identifying values are set only here, with private setters.
        /// </summary>
        public SingleOnlineExtractRequest(string name, string filterPattern, Uri injectionUrl)
        {
            Name = name;
            FilterPattern = filterPattern;
            InjectionUrl = injectionUrl;
        }

        /// <summary>The name of the channel the extract records.</summary>
        [DataMember]
        public string Name { get; private set; }

        [DataMember]
        public string FilterPattern { get; private set; }

        [DataMember]
        public Uri InjectionUrl { get; private set; }

        /// <summary>
        /// TraceType, SmoothingType and SmoothingRange are sent as plain ints.
        /// </summary>
        [DataMember]
        public int TraceType { get; set; }

        [DataMember]
        public int SmoothingType { get; set; }

        [DataMember]
        public int SmoothingRange { get; set; }

        [DataMember]
        public string Unit { get; set; }

        /// <summary>
        /// Evaluate and Persist are independent flags of each extract.
        /// </summary>
        [DataMember]
        public bool Evaluate { get; set; }

        [DataMember]
        public bool Persist { get; set; }
    }

    [DataContract]
    public class OnlineExtractRequests
    {
        /// <summary>
        /// Stores the given list itself, not a copy.
        /// </summary>
        public OnlineExtractRequests(IList<SingleOnlineExtractRequest> requests)
        {
            Requests = requests;
        }

        [DataMember]
        public IList<SingleOnlineExtractRequest> Requests { get; private set; }
    }

    [DataContract]
    public class NativeSpectraRequest
    {
        public NativeSpectraRequest(string channelName, Uri injection)
        {
            ChannelName = channelName;
            Injection = injection;
        }

        [DataMember]
        public string ChannelName { get; private set; }

        [DataMember]
        public Uri Injection { get; private set; }

        /// <summary>
        /// Compared against FirstSpectrumIndex in the answer, from which the returned spectra
        /// start.
        /// </summary>
        [DataMember]
        public int StartIndex { get; set; }

        [DataMember]
        public int MaxSpectraCount { get; set; }
    }

    /// <summary>The spectra of a spectral field from FirstSpectrumIndex on, as the raw data layer encodes them (its RawSpectrum objects).</summary>
    [DataContract]
    public class SingleSpectralFieldData
    {
        /// <summary>
        /// Chains to the three-argument constructor with no spectra, so RawSpectra is null.
        /// </summary>
        public SingleSpectralFieldData(string channelName, Uri injection)
            : this(channelName, injection, null)
        {
        }

        /// <summary>
        /// RawSpectra carries no DataMember, so the data contract serializer skips it. Only the
        /// other members travel as contract data.
        /// </summary>
        public SingleSpectralFieldData(string channelName, Uri injection, IEnumerable<object> rawSpectra)
        {
            ChannelName = channelName;
            Injection = injection;
            RawSpectra = rawSpectra;
        }

        [DataMember]
        public string ChannelName { get; private set; }

        [DataMember]
        public Uri Injection { get; private set; }

        /// <summary>The spectra (a list of the raw data layer's RawSpectrum), or null.</summary>
        public IEnumerable<object> RawSpectra { get; private set; }

        [DataMember]
        public SignalState State { get; set; }

        [DataMember]
        public string ErrorMessage { get; set; }

        [DataMember]
        public int FirstSpectrumIndex { get; set; }

        /// <summary>
        /// Sent alongside FirstSpectrumIndex, so a client can compare the spectra it received with
        /// the total.
        /// </summary>
        [DataMember]
        public int TotalSpectraCount { get; set; }

        [DataMember]
        public string TimeUnit { get; set; }

        [DataMember]
        public string ScanUnit { get; set; }

        [DataMember]
        public string SignalUnit { get; set; }
    }

    [DataContract]
    public class NativeSpectralFieldData
    {
        public NativeSpectralFieldData(IList<SingleSpectralFieldData> spectralFields)
        {
            SpectralFields = spectralFields;
        }

        [DataMember]
        public IList<SingleSpectralFieldData> SpectralFields { get; private set; }
    }

    [DataContract]
    public class OnlineAuditTrailRequest
    {
        /// <summary>The first message wanted (by its id), or null (then by StartTime).</summary>
        [DataMember]
        public string StartId { get; set; }

        /// <summary>
        /// Nullable, so a request can give neither StartId nor StartTime.
        /// </summary>
        [DataMember]
        public DateTimeOffset? StartTime { get; set; }

        [DataMember]
        public int? MaxMessageCount { get; set; }
    }

    [DataContract]
    public class OnlineAuditTrailData
    {
        /// <summary>
        /// Stores the given list itself, not a copy.
        /// </summary>
        public OnlineAuditTrailData(IList<AuditTrailMessage> messages)
        {
            Messages = messages;
        }

        [DataMember]
        public IList<AuditTrailMessage> Messages { get; private set; }
    }

    [DataContract]
    public class GradientTimetableRequest
    {
        /// <summary>The version of the timetable the client has (the answer is empty when it is still the current one).</summary>
        [DataMember]
        public string KnownETag { get; set; }
    }

    /// <summary>The gradient steps of an instrument's devices (as audit trail messages), and their version.</summary>
    [DataContract]
    public class GradientTimetable
    {
        /// <summary>
        /// Starts empty, so a timetable built by the parameterless constructor has no steps rather
        /// than null. ReplaceSteps swaps in a new list instead of clearing this one.
        /// </summary>
        private List<AuditTrailMessage> m_Steps = new List<AuditTrailMessage>();

        public GradientTimetable()
        {
        }

        /// <summary>
        /// Goes through ReplaceSteps, the same path derived types use to change the version.
        /// </summary>
        public GradientTimetable(string eTag, IEnumerable<AuditTrailMessage> steps)
        {
            ReplaceSteps(eTag, steps);
        }

        /// <summary>
        /// Only this class and derived types can change it, always together with the steps through
        /// ReplaceSteps.
        /// </summary>
        [DataMember]
        public string ETag { get; protected set; }

        /// <summary>
        /// Returns the live list, so changes made through it change this timetable. After
        /// ReplaceSteps the property returns the new list, and a list obtained earlier no longer
        /// belongs to the timetable.
        /// </summary>
        [DataMember]
        public IList<AuditTrailMessage> Steps { get { return m_Steps; } }

        /// <summary>Takes other steps, of another version.</summary>
        protected void ReplaceSteps(string eTag, IEnumerable<AuditTrailMessage> steps)
        {
            // The eTag is assigned before the steps are copied, so a copy that throws leaves the
            // new eTag with the old steps.
            ETag = eTag;
            // Copies the steps into a new list, and null gives an empty one. For example,
            // ReplaceSteps("x", null) leaves ETag "x" and Steps with count 0.
            m_Steps = new List<AuditTrailMessage>(steps ?? new AuditTrailMessage[0]);
        }
    }

    [DataContract]
    public class Online3rdPartyRequestParameters
    {
        public Online3rdPartyRequestParameters(string deviceName, string request)
        {
            // Both values have private setters and are set only here.
            DeviceName = deviceName;
            Request = request;
        }

        /// <summary>The device whose driver takes the request.</summary>
        [DataMember]
        public string DeviceName { get; private set; }

        [DataMember]
        public string Request { get; private set; }
    }

    [DataContract]
    public class Online3rdPartyResponse
    {
        public Online3rdPartyResponse(string response)
        {
            // Stored in Reponse, which unlike the request members has a public setter.
            Reponse = response;
        }

        /// <summary>The driver's answer.</summary>
        [DataMember]
        public string Reponse { get; set; }
    }

    /// <summary>The driver refused a request of another program.</summary>
    [DataContract]
    public class Online3rdPartyFault
    {
        /// <summary>
        /// Built like the other fault types, with only a settable message.
        /// </summary>
        public Online3rdPartyFault(string message)
        {
            Message = message;
        }

        [DataMember]
        public string Message { get; set; }
    }
}
