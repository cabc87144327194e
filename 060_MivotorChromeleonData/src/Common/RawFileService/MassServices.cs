/*
 * Defines the client side of a raw file service. It covers installing and testing access to a
 * datasource; creating, reading, writing and deleting raw files; handling temporary file and
 * spectrum data; and extracting mass spectrometry signals, scans and logs. Most file calls take a
 * FileIdentification and a transaction Guid. Calls that take the transaction id by ref may set or
 * change the caller's variable, and Commit or Rollback with the datasource name then end that
 * transaction. ExtractScanOptions selects how scan extraction treats centroid and segmented data.
 */
using System;
using System.Xml.Serialization;

using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.Common.RawFileService.Replication;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    // RawFileService
    //
    public interface IRawFileClient : IDisposable
    {
        /// <summary>
        /// A size limit that callers of GetFileData and AddFileData can use to split file data into
        /// chunks.
        /// </summary>
        int MaxDataChunkSize { get; }
        void ForceOpenAndInstall();
        /// <summary>
        /// Overload that takes an explicit install command; the parameterless form above takes
        /// none.
        /// </summary>
        void ForceOpenAndInstall( InstallDatasourceCommand command );
        AccessTestResult TestAccess( InstallDatasourceCommand installCommand );
        GetDatasourceInformationResult GetDatasourceInformation( GetDatasourceInformationCommand command );
        /// <summary>
        /// Hands back two values through out parameters, the hash bytes and an ItemHashMethod,
        /// instead of a return value.
        /// </summary>
        void GetDataHash( FileIdentification fileId, ItemHashAlgorithm algorithm, ItemHashMethod method, ItemHashOptions options, Version submitServerVersion, bool isVerifying, RawFileContentType rawFileContentType, out byte[] hash, out ItemHashMethod neededVersion );
        byte[] GetRawFileHash( FileIdentification fileId );
        /// <summary>
        /// skipIntegrityCheck defaults to false, so callers that omit it get the check.
        /// </summary>
        IFileInformation GetFileInfo( FileIdentification fileId, Guid transactionId, bool saveRead, bool skipIntegrityCheck = false );
        bool FileExists( FileIdentification fileId, bool saveRead );
        long FileSize( FileIdentification fileId, Guid transactionId, bool saveRead );
        GetSignalInformationResult GetSignalInformation( FileIdentification fileId, bool forceOriginal, SignalFormats knownFormats, Guid transactionId, bool skipIntegrityCheck = false );
        /// <summary>
        /// transactionId is passed by ref, so this call may replace the caller's value before
        /// Commit or Rollback uses it.
        /// </summary>
        FileIdentification CreateFile( string datasourceName, ref Guid transactionId, FileIdentification.FileType fileType, FileIdentification.FileTypeEx fileTypeEx );
        /// <summary>
        /// Same as the overload above, with an extra copiedId Guid.
        /// </summary>
        FileIdentification CreateFile( string datasourceName, ref Guid transactionId, FileIdentification.FileType fileType, FileIdentification.FileTypeEx fileTypeEx, Guid copiedId );
        /// <summary>
        /// Takes no transaction id and returns the file's absolute path through an out parameter.
        /// </summary>
        FileIdentification ReserveFile( string dataSourceName, FileIdentification.FileType rawFile, FileIdentification.FileTypeEx fileTypeEx, out string absolutePath );
        int GetSpectraCount( FileIdentification file, Guid transactionId );
        /// <summary>
        /// spectrumIndexFrom and spectrumIndexTo bound the spectra whose retention times are
        /// returned.
        /// </summary>
        double[] GetSpectraRetentionTimes( FileIdentification file, int spectrumIndexFrom, int spectrumIndexTo, Guid transactionId );
        int[] GetSpectraSizes( FileIdentification file, int spectrumIndexFrom, int spectrumIndexTo, Guid transactionId );
        void DeleteFile( FileIdentification file, ref Guid transactionId, Guid copiedId );
        /// <summary>
        /// Takes the datasource name and the transaction id that the by-ref write calls filled in.
        /// </summary>
        void Commit( string datasource, Guid transactionId, bool rollbackOnError );
        void Rollback( string datasource, Guid transactionId );
        /// <summary>
        /// Reads at most maxNumberOfBytes from startPosition as one array.
        /// </summary>
        byte[] GetFileData( FileIdentification file, long startPosition, long maxNumberOfBytes, Guid transactionId, bool saveRead );
        void AddFileData( FileIdentification file, byte[] data, ref Guid transactionId );
        /// <summary>
        /// Temporary data is keyed by datasource name, item id, transaction package id and raw file
        /// id, plus a start index or position.
        /// </summary>
        void AddTempSpectra( string dataSourceName, Guid itemId, Guid transactionPackageId, Guid rawFileId, int startIndex, FileSpectrumData[] data );
        FileSpectrumData[] GetTempSpectra( string dataSourceName, Guid itemId, Guid transactionPackageId, Guid rawFileId, int startIndex, int numberOfSpectra );
        void AddTempFileData( string dataSourceName, Guid itemId, Guid transactionPackageId, Guid rawFileId, long startPosition, byte[] data );
        byte[] GetTempFileData( string dataSourceName, Guid itemId, Guid transactionPackageId, Guid rawFileId, long startPosition, long maxNumberOfBytes );
        TempFileInformation GetTempFileInformation( string dataSourceName, Guid itemId, Guid transactionPackageId, Guid rawFileId );
        TempSpectraInformation GetTempSpectraInformation( string dataSourceName, Guid itemId, Guid transactionPackageId, Guid rawFileId );
        /// <summary>
        /// This overload takes only datasource name and item id; the one below also narrows by
        /// transaction package.
        /// </summary>
        void RemoveTempData( string dataSourceName, Guid itemId );
        void RemoveTempData( string dataSourceName, Guid itemId, Guid transactionPackage );
        FileSpectrumData[] GetSpectraByIndexRange( FileIdentification file, int indexFrom, int indexTo, Guid transactionId, bool saveRead );
        FileSpectrumData[] GetSpectraByRetentionTimeRange( FileIdentification file, double timeFrom, double timeTo, Guid transactionId, bool saveRead );
        FileSpectrumData[] GetSpectraByIndexes( FileIdentification file, int[] indices, Guid transactionId, bool saveRead );
        void AddSpectra( FileIdentification file, FileSpectrumData[] spectrumData, ref Guid transactionId );
        MSFileInformationResult GetMSFileInformation( FileIdentification fileId, bool skipIntegrityCheck = false );
        MSSignal ExtractMSSignal( FileIdentification fileId, DeviceIdentification deviceId, SignalSettings settings, CmMassOptions options );
        IEnumerable<MSSignal> ExtractMSSignals( FileIdentification fileId, DeviceIdentification deviceId, IEnumerable<SignalSettings> settings, CmMassOptions options );
        /// <summary>
        /// Overload that takes a scan number range, filter and mass options; the next one takes
        /// explicit scan numbers. Both take delayTime.
        /// </summary>
        CmScan ExtractAverageScan( FileIdentification fileId, DeviceIdentification deviceId, IRange<int> scanNumberRange, string filter, CmMassOptions massOptions, double delayTime );
        CmScan ExtractAverageScan( FileIdentification fileId, DeviceIdentification deviceId, IEnumerable<int> scanNumbers, double delayTime );
        List<CmScan> ExtractScans( FileIdentification fileId, DeviceIdentification deviceId, IEnumerable<int> scanNumbers, ExtractScanOptions extractOption );
        /// <summary>
        /// Selects scans by a filter string instead of by scan numbers.
        /// </summary>
        List<CmScan> ExtractScans( FileIdentification fileId, DeviceIdentification deviceId, string scanFilter, ExtractScanOptions extractOption );
        CmScan ExtractNearestScan( FileIdentification fileId, DeviceIdentification deviceId, string scanFilter, double time, double lowerLimit, double upperLimit, ExtractScanOptions options );
        GetTuneDataResult GetTuneData( FileIdentification fileId, DeviceIdentification deviceId );
        GetStatusLogResult GetStatusLog( FileIdentification fileId, DeviceIdentification deviceId );
        List<String> GetInstrumentMethods( FileIdentification fileId, DeviceIdentification deviceId );
        DeviceIdentification GetSlimMSFileInformation( FileIdentification fileId );
        String[] GetSlimInstrumentInformation( FileIdentification fileId, DeviceIdentification deviceId );
        CmScan ExtractLatestScan( FileIdentification fileId, DeviceIdentification deviceId, String filter, double searchRange, ExtractScanOptions extractOption );
        /// <summary>
        /// Takes a list of files at once, unlike the single-file calls above.
        /// </summary>
        GetStatisticResult GetStatistic( List<FileIdentificationExtended> whichFiles );
        List<CmScanStatistics> ExtractScanStatistics( FileIdentification fileId, DeviceIdentification deviceId, IEnumerable<Int32> scanNumbers );
    }

    /// <summary>
    /// Three values, 0 to 2. Default, Fill and Merge are aliases, so Default equals
    /// PreferCentroidStream (0) and Merge equals Both (2).
    /// </summary>
    public enum ExtractScanOptions
    {
        PreferCentroidStream,
        ForceSegmentedScan,
        Both,
        // The names the MS raw item mapper sends, as 019's options name them.
        Default = PreferCentroidStream,
        Fill = ForceSegmentedScan,
        Merge = Both
    }
}
