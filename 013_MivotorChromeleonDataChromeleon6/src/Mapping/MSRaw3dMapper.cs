using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Caching;
using Mivotor.Chromeleon.Data.Common.Caching.Keys;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.Chromeleon.Data.Interfaces;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.RawData;
using ExtractScanOptions = Mivotor.Chromeleon.Data.Interfaces.ExtractScanOptions;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.Foundation.IoAdapter;
using RawFileAdapter = BrimerelFisher.Foundation.IoAdapter.RawFileAdapter;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
  /// <summary>
  /// Every read opens the raw file again through the OpenRawFile callback handed to
  /// ClientAccessToMSFile; the COM location is released before any data is read.
  /// </summary>
  internal class MSRaw3dMapper : BaseChromeleon6Mapper
  {
    #region private static readonly fields

    private static readonly log4net.ILog s_PerfLog = log4net.LogManager.GetLogger(LogNames.PerformanceName<MSRaw3dMapper>());

    #endregion

    #region constructor

    public MSRaw3dMapper(Chromeleon6ConnectionAdapter connectionAdapter) : base(connectionAdapter, typeof (IMSRawItem))
    {
    }

    #endregion

    #region private methods

    /// <summary>
    /// Resolves the CM6 location to a file path and opens it; the COM location is released on every
    /// path, including when the locale check throws.
    /// </summary>
    private RawFileAdapter OpenRawFile(MSRawItem item)
    {
      CM6SDKLib.CmObjLocation loc = GetObjLocation(item);

      try
      {
        // The locale check runs before the file is touched, so an unsupported native locale
        // surfaces as MSNotSupportedException rather than as a read failure.
        if (!RawFileAdapter.CheckLocale())
        {
          throw new MSNotSupportedException(Common.ErrorMessages.MS_UnsupportedNativeLocale);
        }
        string w4rFullQualifiedFileName = loc.FilePath;
        return RawDataAccess.OpenFile(w4rFullQualifiedFileName);
      }
      finally
      {
        SafeReleaseComObject(loc);
      }
    }

    #endregion

    #region base overrides

    /// <inheritdoc cref="DataMapper.LoadData"/>
    public override void LoadData(IDataItem item)
    {
      // The cast is unchecked for null: passing an item that is not an MSRawItem throws
      // NullReferenceException on the next line.
      MSRawItem msRaw3dItem = item as MSRawItem;
      MSRawItemData data = msRaw3dItem.Data;
      // The database part takes the item name before the finished-file metadata is initialised
      // from it.
      data.MetadataWrapper.DatabasePart.Name = item.Name;
      MSRawItemMapper.InitMetadataForFinishedFile(data.MetadataWrapper.DatabasePart);
    }
    #endregion base overrides

    #region methods

    /// <summary>
    /// Calculates average <see cref="IMassSpectrum"/> object for the given scanNumberRange.
    /// </summary>
    /// <param name="msRawItem"> A <see cref="MSRawItem"/> object. </param>
    /// <param name="scanNumberRange"> The <see cref="IRange{Int32}"/>. </param>
    /// <param name="filter"> The <see cref="string"/>. </param>
    /// <param name="massOptions"> The <see cref="MassOptions"/>. </param>
    /// <param name="delayTime"> The delay time.  </param>
    /// <returns> An <see cref="IMassSpectrum"/> object. </returns>
    public IMassSpectrum ExtractAverageScan(MSRawItem msRawItem, IRange<int> scanNumberRange, string filter, MassOptions massOptions, double delayTime)
    {
        return ClientAccessToMSFile.ExtractAverageScan(
            msRawItem.FileHeader, scanNumberRange, filter, massOptions, delayTime, () => OpenRawFile(msRawItem));
    }

    /// <summary>
    /// Calculates average <see cref="IMassSpectrum"/> for scans '<paramref name="scanNumbers"/>'.
    /// </summary>
    /// <param name="msRawItem"> <see cref="MSRawItem"/> object. </param>
    /// <param name="scanNumbers">  The scan numbers. </param>
    /// <param name="delayTime">  The delay time.</param>
    /// <returns> <see cref="IMassSpectrum"/> object. </returns>
    public IMassSpectrum ExtractAverageScan(MSRawItem msRawItem, IEnumerable<int> scanNumbers, double delayTime)
    {
        return ClientAccessToMSFile.ExtractAverageScan(
            msRawItem.FileHeader, scanNumbers, delayTime, () => OpenRawFile(msRawItem));
    }

    /// <summary>
    /// Extracts <see cref="IList{T}"/> of <see cref="IMassSpectrum"/> 'scans' from raw file with '<paramref name="scanFilter"/>'.
    /// </summary>
    /// <param name="msRawItem"> <see cref="MSRawItem"/> object. </param>
    /// <param name="scanFilter">  The scan filter. </param>
    /// <param name="extractOption">  The additional extraction options. </param>
    /// <returns> <see cref="IList{T}"/> of <see cref="IMassSpectrum"/> objects for given '<paramref name="scanFilter"/>'. </returns>
    public IList<IMassSpectrum> ExtractScans(MSRawItem msRawItem, string scanFilter, ExtractScanOptions extractOption)
    {
        return ClientAccessToMSFile.ExtractScans(
            msRawItem.FileHeader, scanFilter, extractOption, () => OpenRawFile(msRawItem));
    }

    /// <summary>
    /// Extracts <see cref="IList{T}"/> of <see cref="IMassSpectrum"/> objects 'scans' from raw file with '<paramref name="scanNumbers"/>'.
    /// </summary>
    /// <param name="msRawItem"> <see cref="MSRawItem"/> object. </param>
    /// <param name="scanNumbers"> The scan numbers filter. </param>
    /// <param name="extractOption"> The additional extraction options. </param>
    /// <returns> <see cref="IList{T}"/> of <see cref="IMassSpectrum"/> objects. </returns>
    public IList<IMassSpectrum> ExtractScans(MSRawItem msRawItem, IEnumerable<int> scanNumbers, ExtractScanOptions extractOption)
    {
        return ClientAccessToMSFile.ExtractScans(
            msRawItem.FileHeader, scanNumbers, extractOption, () => OpenRawFile(msRawItem));
    }

    /// <summary>
    /// Calculates nearest <see cref="IMassSpectrum"/> object to the given time stamp.
    /// </summary>
    /// <param name="msRawItem"> The <see cref="MSRawItem"/> object. </param>
    /// <param name="scanFilter"> The filter. </param>
    /// <param name="time"> The time. </param>
    /// <param name="lowerLimit"> The lower limit from the given time stamp to search for. </param>
    /// <param name="upperLimit"> The upper limit from the given time stamp to search upto. </param>
    /// <param name="options"> The additional extract options like Averaging, smoothing, etc. </param>
    /// <returns> The <see cref="IMassSpectrum"/>. </returns>
    public IMassSpectrum ExtractNearestScan(MSRawItem msRawItem, string scanFilter, double time, double lowerLimit, double upperLimit, ExtractScanOptions options)
    {
        return ClientAccessToMSFile.ExtractNearestScan(
            msRawItem.FileHeader, scanFilter, time, lowerLimit, upperLimit, options, () => OpenRawFile(msRawItem));
    }

    /// <summary>
    /// Gets all status log entries from MS-File.
    /// </summary>
    /// <param name="msRawItem"> The object of <see cref="MSRawItem"/>. </param>
    /// <returns> The <see cref="IList{StatusLogRecord}"/>. </returns>
    public IStatusLog GetStatusLog(MSRawItem msRawItem)
    {
        return ClientAccessToMSFile.GetStatusLog(
            msRawItem.FileHeader, () => OpenRawFile(msRawItem));
    }

    /// <summary>
    /// Gets a MSSignal from MS file.
    /// </summary>
    /// <param name="msRawItem"> The raw MS-item.</param>
    /// <param name="parameters">The signal extraction parameters.</param>
    /// <returns></returns>
    public MSSignal ExtractMSSignal(MSRawItem msRawItem, IMSSignalExtractionParameters parameters)
    {
        MSSignal msSignal;
        // The host comparison decides caching; a file on this machine is always read directly.
        IDataSourceHost localHost = ItemCache.GetHost("localhost");

        bool isFileRemote = !msRawItem.DataSource.Host.Equals(localHost);
        bool useSharedRawDataCache = true;

        // A missing setting leaves caching on; any value other than "true" (case-insensitive),
        // e.g. "yes", turns it off.
        string setting = ConfigurationManager.AppSettings["UseSharedRawDataCache"];
        if (setting != null)
        {
            useSharedRawDataCache = setting.Equals("true", StringComparison.InvariantCultureIgnoreCase);
        }

        using (new PerformanceTimer("ExtractMSSignal", msRawItem.Url.ToString(), s_PerfLog))
        {
            // Cache only if the file is remote, and caching is not disabled via AppSettings.
            if (isFileRemote && useSharedRawDataCache)
            {
                // The key combines file id, data source and the extraction parameters, so the same
                // file with different parameters is cached separately.
                var key = new SignalCacheKeyMS(msRawItem.FileId, msRawItem.DataSource.ToString(), parameters);
                // The extractor runs only on a cache miss; on a hit the raw file is never opened.
                msSignal = SignalCache.GetOrAddMSData(key, () => ClientAccessToMSFile.ExtractMSSignal(
                        msRawItem.FileHeader, parameters, () => OpenRawFile(msRawItem)));
            }
            else
            {
                msSignal = ClientAccessToMSFile.ExtractMSSignal(
                        msRawItem.FileHeader, parameters, () => OpenRawFile(msRawItem));
            }
        }

        return msSignal;
    }

    public IEnumerable<MSSignal> ExtractMSSignals(MSRawItem msRawItem, IEnumerable<IMSSignalExtractionParameters> parameters)
    {
        using (new PerformanceTimer("ExtractMSSignals", msRawItem.Url.ToString(), s_PerfLog))
        {
            // The timer covers only the call; if the result is lazily enumerated, the work done
            // later is not timed.
            return ClientAccessToMSFile.ExtractMSSignals(
                msRawItem.FileHeader, parameters, () => OpenRawFile(msRawItem));
        }
    }

    /// <summary>
    /// Gets a <see cref="Stream"/> for CM6 Raw MS-Files.
    /// </summary>
    /// <param name="msRawItem"> The raw MS-item. </param>
    /// <returns> An object of type <see cref="Stream"/>. </returns>
    public Stream OpenStream(MSRawItem msRawItem)
    {
      // The location is released before the stream opens, so only the path string outlives it.
      CM6SDKLib.CmObjLocation loc = GetObjLocation(msRawItem);
      string w4rFullQualifiedFileName = loc.FilePath;
      SafeReleaseComObject(loc);
      // FileShare.ReadWrite lets the file be opened while another process still has it open for
      // writing.
      return new FileStream(w4rFullQualifiedFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
    }

    /// <summary>
    /// Loads MS-file header.
    /// </summary>
    /// <param name="msRawItem"> The raw MS-item. </param>
    /// <returns> The <see cref="MSFileHeader"/>. </returns>
    public MSFileHeader LoadFileHeader(MSRawItem msRawItem)
    {
      // No header is passed in because this call is what produces it; the other methods rely on
      // the loaded FileHeader.
      return ClientAccessToMSFile.LoadFileHeader(() => OpenRawFile(msRawItem));
    }

    /// <summary>
    /// Get the <see cref="ITuneData"/> object of the file. 
    /// </summary>
    /// <param name="msRawItem"> The raw MS-item. </param>
    /// <returns> An object of type <see cref="ITuneData"/>. </returns>
    public ITuneData GetTuneData(MSRawItem msRawItem)
    {
        return ClientAccessToMSFile.GetTuneData(
            msRawItem.FileHeader, () => OpenRawFile(msRawItem));
    }

    /// <summary>
    /// Get the instrument methods from MSFiles.
    /// </summary>
    /// <param name="msRawItem"> The raw MS-item. </param>
    /// <returns> An object of type <see cref="IList{T}"/>. </returns>
    public IList<string> GetInstrumentMethods(MSRawItem msRawItem)
    {
        return ClientAccessToMSFile.GetInstrumentMethods(
            msRawItem.FileHeader, () => OpenRawFile(msRawItem));
    }

    /// <summary>
    /// Get Scan Statistics of the selected Scan Numbers
    /// </summary>
    /// <param name="msRawItem"> The raw MS-item. </param>
    /// <param name="scanNumbers"> An object of type <see cref="IList{T}"/>. </param>
    /// <returns> An object of type <see cref="IList{ScanStatistics}"/>. </returns>
    public IList<ScanStatistics> ExtractScanStatistics(MSRawItem msRawItem, IEnumerable<int> scanNumbers)
    {
        return ClientAccessToMSFile.ExtractScanStatistics(
            msRawItem.FileHeader, scanNumbers, () => OpenRawFile(msRawItem));
    }

    #endregion
  }
}
