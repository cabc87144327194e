/*
 * Static helpers that read mass-spectrometry data from a raw file and return it as the program's
 * own spectrum, signal, log and header types. Most methods first cast the header to MSFileHeader
 * and throw RawDataException when it reports no MS detector. They then open a fresh file adapter
 * through the caller's delegate inside a using block and call RawDataAccess with the header's MS
 * device identification. Results are converted to the program's types after the adapter is
 * disposed, except in ExtractScanStatistics, which returns from inside the block. No state is kept
 * between calls, and LoadFileHeader builds the header that the other methods expect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.Common.RawFileService.Server;
using Mivotor.Chromeleon.Data.Interfaces;
using ExtractScanOptions = Mivotor.Chromeleon.Data.Interfaces.ExtractScanOptions;
using Mivotor.Chromeleon.RawData;
using BrimerelFisher.CommonCore.Data;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.CommonCore.Data.Interfaces;
using BrimerelFisher.Foundation.IoAdapter;

namespace Mivotor.Chromeleon.Data.Utilities
{
    internal static class ClientAccessToMSFile
    {
        /// <summary>
        /// Returns every scan that matches the filter string, each wrapped as an IMassSpectrum; the
        /// options are first converted by MSConvertHelper into the form RawDataAccess takes.
        /// </summary>
        public static IList<IMassSpectrum> ExtractScans(IMSFileHeader header, string scanFilter, ExtractScanOptions options, Func<RawFileAdapter> opener)
        {
            // The header must be an MSFileHeader: for any other type the as-cast yields null and
            // the next line throws NullReferenceException rather than RawDataException.
            var msHeader = header as MSFileHeader;
            if (!msHeader.HasMSDetector)
            {
                throw new RawDataException(ErrorMessages.MS_NoMSData);
            }

            List<Scan> theResult;
            // The delegate is called once per method call, and the using block disposes the
            // adapter even when extraction throws.
            using (IRawData rawFileAccess = opener())
            {
                theResult = RawDataAccess.ExtractScansByFilter(rawFileAccess, scanFilter, msHeader.MSDeviceIdentification, MSConvertHelper.ConvertInput(options));
            }

            // theResult is already a filled List, so wrapping the scans after the file is closed
            // reads nothing further from the adapter; ToList makes the returned list eager as
            // well.
            return theResult.Select(s => new MSScanWrapper(s)).Cast<IMassSpectrum>().ToList();
        }

        /// <summary>
        /// Averages the scans in the given scan-number range that match the filter; the mass
        /// options and delay time are passed through to RawDataAccess unchanged.
        /// </summary>
        public static IMassSpectrum ExtractAverageScan(IMSFileHeader header, Mivotor.Chromeleon.Common.DataTypes.IRange<int> scanNumberRange, string filter, MassOptions massOptions, double delayTime, Func<RawFileAdapter> opener)
        {
            var msHeader = header as MSFileHeader;
            if (!msHeader.HasMSDetector)
            {
                throw new RawDataException(ErrorMessages.MS_NoMSData);
            }

            Scan result;
            using (IRawData rawFileAccess = opener())
            {
                result = RawDataAccess.ExtractAverageScan(rawFileAccess, scanNumberRange, msHeader.MSDeviceIdentification, filter, massOptions, delayTime);
            }

            return new MSScanWrapper(result);
        }

        /// <summary>
        /// Averages an explicit set of scan numbers, with no filter and no mass options.
        /// </summary>
        public static IMassSpectrum ExtractAverageScan(IMSFileHeader header, IEnumerable<int> scanNumbers, double delayTime, Func<RawFileAdapter> opener)
        {
            var msHeader = header as MSFileHeader;
            if (!msHeader.HasMSDetector)
            {
                throw new RawDataException(ErrorMessages.MS_NoMSData);
            }

            Scan result;
            using (IRawData rawFileAccess = opener())
            {
                result = RawDataAccess.ExtractAverageScan(rawFileAccess, scanNumbers, msHeader.MSDeviceIdentification, delayTime);
            }
            
            return new MSScanWrapper(result);
        }

        /// <summary>
        /// Same result as the filter-based ExtractScans, but the scans are chosen by number and
        /// wrapped in an explicit loop.
        /// </summary>
        public static IList<IMassSpectrum> ExtractScans(IMSFileHeader header, IEnumerable<int> scanNumbers, ExtractScanOptions extractOption, Func<RawFileAdapter> opener)
        {
            var msHeader = header as MSFileHeader;
            if (!msHeader.HasMSDetector)
            {
                throw new RawDataException(ErrorMessages.MS_NoMSData);
            }

            var scans = new List<IMassSpectrum>();
            IList<Scan> extractedScans;
            using (IRawData rawFileAccess = opener())
            {
                extractedScans = RawDataAccess.ExtractScans(rawFileAccess, scanNumbers, msHeader.MSDeviceIdentification, MSConvertHelper.ConvertInput(extractOption));
               
            }

            // An empty extraction yields an empty list, not null.
            foreach (Scan scan in extractedScans)
            {
                scans.Add(new MSScanWrapper(scan));
            }

            return scans;
        }

        /// <summary>
        /// Looks for the scan nearest to the given time within the lower and upper limits,
        /// restricted by the filter string.
        /// </summary>
        public static IMassSpectrum ExtractNearestScan(IMSFileHeader header, string scanFilter, double time, double lowerLimit, double upperLimit, ExtractScanOptions options, Func<RawFileAdapter> opener)
        {
            var msHeader = header as MSFileHeader;
            if (!msHeader.HasMSDetector)
            {
                throw new RawDataException(ErrorMessages.MS_NoMSData);
            }

            Scan scan;
            using (IRawData rawFileAccess = opener())
            {
                scan = RawDataAccess.ExtractNearestScan(rawFileAccess, scanFilter, time, lowerLimit, upperLimit, msHeader.MSDeviceIdentification, MSConvertHelper.ConvertInput(options));
            }

            // A null scan from RawDataAccess is returned as null rather than wrapped, so callers
            // must check for it.
            return scan == null ? null : new MSScanWrapper(scan);            
        }

        /// <summary>
        /// Extension method that extracts a single chromatogram signal; the parameters become
        /// SignalSettings before the file is opened.
        /// </summary>
        public static MSSignal ExtractMSSignal(this IMSFileHeader header, IMSSignalExtractionParameters parameters, Func<RawFileAdapter> opener)
        {
            var msHeader = header as MSFileHeader;
            if (!msHeader.HasMSDetector)
            {
                throw new RawDataException(ErrorMessages.MS_NoMSData);
            }

            CmMassOptions massOptions = null;
            SignalSettings signalSettings = MSConvertHelper.ConvertInput(parameters);

            IChromatogramData signals;
            using (RawFileAdapter rawFileAccess = opener())
            {
                double? delayInMin;
                double? delayInSec;
                int timeShiftInTicks;

                // The converter splits the settings into CommonCore chromatogram settings plus a
                // delay in minutes, a delay in seconds and a time shift in ticks, which
                // ExtractSignal takes as separate arguments.
                IChromatogramSettings commonCoreSettings = WcfToCommonCoreConverter.ConvertInput(signalSettings, out delayInMin, out delayInSec, out timeShiftInTicks);
                MassOptions commonCoreMassOptions = WcfToCommonCoreConverter.ConvertInput(massOptions);
                signals = RawDataAccess.ExtractSignal(rawFileAccess, msHeader.MSDeviceIdentification, commonCoreSettings, delayInMin, delayInSec, timeShiftInTicks, commonCoreMassOptions);
            }

            // One parameter set must give exactly one signal; a null result, zero signals or
            // several signals all raise RawDataException, which also guarantees that results[0]
            // exists.
            if (signals == null || signals.Length != 1)
            {
                throw new RawDataException(ErrorMessages.MS_ExtractSignalFailed);
            }

            var results = CommonCoreToWcfConverter.ConvertOutput(signals);
            return results[0];
        }

        public static IEnumerable<MSSignal> ExtractMSSignals(IMSFileHeader header, IEnumerable<IMSSignalExtractionParameters> parameters, Func<RawFileAdapter> opener)
        {
            MSFileHeader msHeader = header as MSFileHeader;
            if (!msHeader.HasMSDetector)
            {
                throw new RawDataException(ErrorMessages.MS_NoMSData);
            }

            // Select is lazy, so each conversion runs when ExtractSignals enumerates the sequence,
            // which happens while the adapter is still open.
            IEnumerable<SignalSettings> signalSettings = parameters.Select(param => MSConvertHelper.ConvertInput(param));

            IChromatogramData signals = null;

            using (RawFileAdapter rawFileAccess = opener())
            {
                signals = RawDataAccess.ExtractSignals(rawFileAccess, msHeader.MSDeviceIdentification, signalSettings, null);
            }

            // Unlike ExtractMSSignal, no count or null check is made here; the caller gets
            // whatever the converter produces from the extracted data.
            return CommonCoreToWcfConverter.ConvertOutput(signals);
        }

        /// <summary>
        /// Needs no detector check because it creates the header itself; the result is built only
        /// from the instrument and sample information.
        /// </summary>
        public static MSFileHeader LoadFileHeader(Func<RawFileAdapter> opener)
        {
            InstrumentInformation instrumentInformation;
            CmSampleInformation sampleInformation;

            using (IRawData rawFileAccess = opener())
            {
                List<DeviceIdentification> msDeviceIdentifications;
                RawDataAccess.GetGeneralInformation(rawFileAccess, out msDeviceIdentifications, out sampleInformation, out instrumentInformation);
            }

            var theResult = MSConvertHelper.ConvertOutput(instrumentInformation, sampleInformation);
            return theResult;
        }

        /// <summary>
        /// The status log arrives as two parts, column headers through the out parameter and the
        /// entries as the return value, and the converter joins them into one IStatusLog.
        /// </summary>
        public static IStatusLog GetStatusLog(IMSFileHeader header, Func<RawFileAdapter> opener)
        {
            var msHeader = header as MSFileHeader;
            if (!msHeader.HasMSDetector)
            {
                throw new RawDataException(ErrorMessages.MS_NoMSData);
            }

            CmHeaderItem[] headers;
            StatusLogEntry[] logEntries;
            using (IRawData rawFileAccess = opener())
            {
                logEntries = RawDataAccess.GetStatusLog(rawFileAccess, msHeader.MSDeviceIdentification, out headers);
            }

            return MSConvertHelper.ConvertOutput(headers, logEntries);
        }

        /// <summary>
        /// Follows the same header-plus-entries pattern as GetStatusLog, but for tune data.
        /// </summary>
        public static ITuneData GetTuneData(IMSFileHeader header, Func<RawFileAdapter> opener)
        {
            var msHeader = header as MSFileHeader;
            if (!msHeader.HasMSDetector)
            {
                throw new RawDataException(ErrorMessages.MS_NoMSData);
            }

            CmHeaderItem[] headers;
            TuneLogEntry[] logEntries;

            using (IRawData rawFileAccess = opener())
            {
                logEntries = RawDataAccess.GetTuneData(rawFileAccess, msHeader.MSDeviceIdentification, out headers);
            }

            return MSConvertHelper.ConvertOutput(headers, logEntries);
        }

        public static IList<string> GetInstrumentMethods(IMSFileHeader header, Func<RawFileAdapter> opener)
        {
            var msHeader = header as MSFileHeader;
            if (!msHeader.HasMSDetector)
            {
                throw new RawDataException(ErrorMessages.MS_NoMSData);
            }

            var result = new List<string>();
            using (IRawData rawFileAccess = opener())
            {
                // The MS device is selected on this access object before InstrumentMethodsCount
                // and GetInstrumentMethod are read from it.
                RawDataAccess.SelectInstrument(rawFileAccess, msHeader.MSDeviceIdentification);
                int nCount = rawFileAccess.InstrumentMethodsCount;
                // A count of zero leaves the result as an empty list; the methods are added in
                // index order.
                for (int i = 0; i < nCount; i++)
                {
                    string iMeth = rawFileAccess.GetInstrumentMethod(i);
                    result.Add(iMeth);
                }
            }

            return result;
        }

        public static IList<ScanStatistics> ExtractScanStatistics(IMSFileHeader header, IEnumerable<int> scanNumbers, Func<RawFileAdapter> opener)
        {
            var msHeader = header as MSFileHeader;
            if (!msHeader.HasMSDetector)
            {
                throw new RawDataException(ErrorMessages.MS_NoMSData);
            }

            using (IRawData rawFileAccess = opener())
            {
                // Returning inside the using block still disposes the adapter before control
                // leaves the method.
                return RawDataAccess.ExtractScanStatistics(rawFileAccess, scanNumbers, msHeader.MSDeviceIdentification);
            }
        }
    }
}
