using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Interfaces;
using Mivotor.Chromeleon.RawData;
using BrimerelFisher.CommonCore.Data.Business;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// the interface of the client-side MS raw item.
    /// </summary>
    public interface IMSRawItem : IDataItem, ISerializableBinaryData
    {
        /// <summary>
        /// the MS raw metadata
        /// </summary>
        IMSRawMetadata Metadata { get; }
        /// <summary>
        /// whether this raw file has MS device
        /// </summary>
        bool HasMSDetector { get; }
        /// <summary>
        /// the raw file header with general descriptions of the device
        /// </summary>
        IMSFileHeader FileHeader { get; }
        /// <summary>
        /// list of retention times between (lowest time, highest time) in ascending order
        /// </summary>
        List<double> RetentionTimes { get; }
        /// <summary>
        /// whether this raw file has more than one generic test device, which has MCA data
        /// </summary>
        bool IsMCA { get; }
        /// <summary>
        /// return the scan number at or before the given time
        /// </summary>
        int ScanNumberAtOrBefore(double time);
        /// <summary>
        /// return the scan number at or after the given time
        /// </summary>
        int ScanNumberAtOrAfter(double time);
        /// <summary>
        /// return the spectra by the filter, MSAnalysisDataModel doesn't recognize peak detection settings.
        /// </summary>
        /// <returns>IList of IMassSpectrum</returns>
        IList<IMassSpectrum> GetSpectra( string scanFilter );
        /// <summary>
        /// return the spectra by the filter, MSAnalysisDataModel would recognize peak detection settings given the extact option.
        /// </summary>
        /// <returns>IList of IMassSpectrum</returns>
        IList<IMassSpectrum> GetSpectra( string scanFilter, ExtractScanOptions extractOption );

        /// <summary>
        /// return the spectrum by its scan number
        /// </summary>
        /// <returns>IMassSpectrum</returns>
        IMassSpectrum GetSpectrum( int scanNumber );
        /// <summary>
        /// return the spectrum by its scan number given the extract option
        /// </summary>
        /// <returns>IMassSpectrum</returns>
        IMassSpectrum GetSpectrum( int scanNumber, ExtractScanOptions extractOption );

        /// <summary>
        /// return the nearest spectrum from the given time with lowerLimit and upperLimit relative to the given time and valid within given time range.
        /// </summary>
        IMassSpectrum GetNearestSpectrum ( string scanFilter, double time, double lowerLimit, double upperLimit, ExtractScanOptions options );

        /// <summary>
        /// return the average spectrum.
        /// </summary>
        IMassSpectrum GetAverageSpectrum ( Mivotor.Chromeleon.Common.DataTypes.IRange<int> scanNumberRange, string filter, MassOptions massOptions, double delayTime );


        /// <summary>
        /// compute the average MS spectrum
        /// </summary>
        IMassSpectrum GetAverageSpectrum ( IEnumerable<int> scanNumbers, double delayTime );
        /// <summary>
        /// return the spectra given the scan numbers
        /// </summary>
        /// <returns>IList of IMassSpectrum</returns>
        IList<IMassSpectrum> GetSpectraByScanNumber( IEnumerable<int> scanNumbers );
        /// <summary>
        /// return the spectra given the scan numbers to MSAnalysisModel
        /// </summary>
        /// <returns>IList of IMassSpectrum</returns>
        IList<IMassSpectrum> GetSpectraByScanNumber( IEnumerable<int> scanNumbers, ExtractScanOptions extractOption );
        /// <summary>
        /// try to get the existing signal, doesnt' regenerate if not exist.
        /// </summary>
        ISignal TryGetSignal( string channelName );
        /// <summary>
        /// try to get the existing signal by extraction parameters, doesnt' regenerate if not exist.
        /// </summary>
        ISignal TryGetSignal( IMSSignalExtractionParameters parameters );
        /// <summary>
        /// try to get the existing signal by extraction and smoothing parameters, doesnt' regenerate if not exist.
        /// </summary>
        ISignal TryGetSignal( IMSSignalExtractionParameters parameters, ISmoothingParameters smoothingParameters );
        /// <summary>
        /// generate the signal by the parameters
        /// </summary>
        ISignal GetOrCreateSignal ( string channelName, IMSSignalExtractionParameters parameters, ISmoothingParameters smoothing );

        /// <summary>
        /// Like the overload above, but matchMode also decides how existing signals are matched.
        /// The TryGetSignal overloads only look up an existing signal and never generate one. The
        /// GetOrCreateSignal overloads may generate one. Here channelName names the signal; in the
        /// parameters-only overload the name comes from parameters.ToString().
        /// </summary>
        ISignal GetOrCreateSignal ( string channelName, IMSSignalExtractionParameters parameters, ISmoothingParameters smoothing, MatchMode matchMode );

        /// <summary>
        /// generate the signal by the parameters and the channel name would be the parameters.ToString()
        /// </summary>
        ISignal GetOrCreateSignal ( IMSSignalExtractionParameters parameters, ISmoothingParameters smoothing );

        /// <summary>
        /// get or generate the signal by the parameters, compare with componentCopiedId to see if we can reuse the created trace.
        /// </summary>
        ISignal GetOrCreateSignal ( Guid componentCopiedId, Guid traceId, IMSSignalExtractionParameters parameters, ISmoothingParameters smoothing );

        /// <summary>
        /// the status log of this raw file
        /// </summary>
        IStatusLog GetStatusLog ();
        /// <summary>
        /// the tune data
        /// </summary>
        ITuneData GetTuneData ();
        /// <summary>
        /// the list of instrument method name
        /// </summary>
        IList<string> GetInstrumentMethods ();

        /// <summary>
        /// return the list of scan statistics given the scan numbers, the result is ordered by the given scan order.
        /// </summary>
        IList<ScanStatistics> GetScanStatistics(IEnumerable<int> scanNumbers);
    }
}
