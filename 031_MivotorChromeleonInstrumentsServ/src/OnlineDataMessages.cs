/*
 * Holds the names used on the OnlineData pipe. They cover requests for recorded signals, 3D
 * spectral fields and mass-spectrum channel data, the keys of their replies, and an error name.
 * Several requests have a reply whose text is the request text plus Response, as FlushRawData has
 * FlushRawDataResponse. Every value equals its identifier and is compiled into callers as a const.
 */
namespace Mivotor.Chromeleon.Instruments.Server
{
  //
  // OnlineDataMessages
  //
  public static class OnlineDataMessages
  {
    // The pipe-id of the pipe on which exec will send and receive events.
    public const string PipeId = "OnlineData";

    // On error
    public const string UnexpectedError = "UnexpectedError";

    public const string FlushRawData = "FlushRawData";
    public const string FlushRawDataResponse = "FlushRawDataResponse";

    public const string GetRecordingSignals = "GetRecordingSignals";
    public const string GetRecordingSignalsResponse = "GetRecordingSignalsResponse";

    public const string SignalCount = "SignalCount";

    public const string GetSignalData = "GetSignalData";
    public const string SignalData = "SignalData";
    /// <summary>
    /// InjectionUrl, ChannelName, StartTime, TimeUnit, SignalUnit and PointCount have the same text
    /// as the RawDataMessages constants of those names.
    /// </summary>
    public const string SignalIndex = "SignalIndex";
    public const string ChannelName = "ChannelName";
    public const string InjectionUrl = "InjectionUrl";
    public const string StartTime = "StartTime";
    public const string MaxPointCount = "MaxPointCount";
    public const string SignalState = "SignalState";
    public const string TimeUnit = "TimeUnit";
    public const string SignalUnit = "SignalUnit";
    public const string PointCount = "PointCount";
    public const string PointsId = "PointsId";
    public const string ErrorMessage = "ErrorMessage";

    // 3D
    public const string GetRecordingSpectralFields = "GetRecordingSpectralFields";
    public const string GetSpectra = "GetSpectra";
    public const string MaxSpectraCount = "MaxSpectraCount";
    public const string StartIndex = "StartIndex";
    public const string SpectralFieldData = "SpectralFieldData";
    public const string SpectraId = "SpectraId";
    public const string TotalSpectraCount = "TotalSpectraCount";
    public const string ScanUnit = "ScanUnit";
    /// <summary>
    /// SpectralFieldDataEnd begins with the full text of SpectralFieldData, so telling the two
    /// apart needs an exact comparison rather than a prefix test.
    /// </summary>
    public const string SpectralFieldDataEnd = "SpectralFieldDataEnd";

    // MSChannel
    public const string GetMassSpectra = "GetMassSpectra";
    public const string RequestId = "RequestId";
    public const string MassSpectra = "MassSpectra";
    public const string GetFilterData = "GetFilterData";
    public const string FilterData = "FilterData";
    public const string FilterCount = "FilterCount";
    public const string FilterState = "FilterState";
    public const string FiltersId = "FiltersId";
  }
}
