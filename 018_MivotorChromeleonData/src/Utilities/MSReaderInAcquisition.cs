// Reads the MS raw data of an injection while the instrument still acquires it (the raw file grows): the scan
// filters found so far, the newest spectrum of a filter and the new points of an extracted trace.
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data.Interfaces;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Data.Utilities
{
    public class MSReaderInAcquisition
    {
        public MSReaderInAcquisition(IMSRawItem rawItem)
        {
            if (rawItem == null)
                throw new ArgumentNullException(nameof(rawItem));
            RawItem = rawItem;
        }

        public IMSRawItem RawItem { get; private set; }

        /// <summary>The scan filters of the scans acquired so far.</summary>
        public IList<string> LoadFilters()
        {
            List<string> filters = RawItem.FileHeader.AutoFilters;
            return filters == null ? new List<string>() : filters.ToList();
        }

        /// <summary>The newest spectrum of the filter (null while there is none).</summary>
        public IMassSpectrum LoadNewestSpectrum(string scanFilter, ExtractScanOptions options)
        {
            List<double> times = RawItem.RetentionTimes;
            if (times == null || times.Count == 0)
                return null;
            double last = times[times.Count - 1];
            return RawItem.GetNearestSpectrum(scanFilter, last, double.NegativeInfinity, last, options);
        }

        /// <summary>The points of the trace the parameters extract, after their start time (all when none is given).</summary>
        public IEnumerable<DataPoint> LoadPoints(IMSSignalExtractionParameters parameters)
        {
            var item = RawItem as MSRawItem;
            if (item == null || item.Data.TempFileInfo == null)
                throw new InvalidOperationException("The MS raw data of " + RawItem.Url + " is not being acquired.");
            string filePath = item.Data.TempFileInfo.FullName;
            Mivotor.Chromeleon.Data.Common.RawFileService.MSSignal signal =
                ClientAccessToMSFile.ExtractMSSignal(RawItem.FileHeader, parameters, () => RawDataAccess.OpenFile(filePath));
            double start = parameters.StartTime ?? double.NegativeInfinity;
            var points = new List<DataPoint>();
            for (int i = 0; i < signal.Times.Length; i++)
            {
                if (signal.Times[i] > start)
                    points.Add(new DataPoint(signal.Times[i], signal.Intensities[i]));
            }
            return points;
        }
    }
}
