namespace Mivotor.Chromeleon.RawData
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Runtime.InteropServices;

	using Mivotor.Chromeleon.Common.DataTypes;
	using Mivotor.Chromeleon.Data;
	using Mivotor.Chromeleon.Data.Common;
	using Mivotor.Chromeleon.Data.Common.RawFileService;
	using Mivotor.Chromeleon.Data.Common.RawFileService.Server;

	using log4net;

	using BrimerelFisher.CommonCore.BackgroundSubtraction;
	using BrimerelFisher.CommonCore.Data;
	using BrimerelFisher.CommonCore.Data.Business;
	using BrimerelFisher.CommonCore.Data.Interfaces;
	using BrimerelFisher.Foundation.IO;
	using BrimerelFisher.Foundation.IoAdapter;

	/// <summary>
	/// Exposes MS raw data in Chromeleon's common interfaces
	/// </summary>
	/// <remarks>
	/// This assembly encapsulates all access to MS raw data.
	///</remarks>
	public static class RawDataAccess
	{
		/// <summary>
		/// The logger object
		/// </summary>
		private static readonly ILog s_Log = LogManager.GetLogger(Mivotor.Chromeleon.Data.Common.LogNames.ShortName());
		private static readonly ILog s_PerformanceLog = LogManager.GetLogger(LogNames.PerformanceName(typeof(RawDataAccess)));

		/// <summary>
		/// The index search epsilon to handle times specified as XX.XXX but having floating point error.
		/// </summary>
		private static readonly double IndexSearchEpsilon = 1E-12;

		/// <summary>
		/// Converts the driver type.
		/// </summary>
		/// <param name="rawfile">The Raw File.</param>
		/// <param name="deviceIdentification">The device identification.</param>
		/// <returns>The driver type</returns>
		private static ENMsDriverType GetDriverType(IRawData rawfile, DeviceIdentification deviceIdentification)
		{
			SelectInstrument(rawfile, deviceIdentification);
			InstrumentData instrumentData = rawfile.GetInstrumentData();

			string driverName = instrumentData.Name;
			driverName = driverName.Trim().ToLowerInvariant();

			// Names are compared after trimming and lower-casing, so the match ignores case and
			// surrounding spaces. Any unlisted name maps to MS_DRV_UNKNOWN.
			if (string.Equals(driverName, "aqa"))
			{
				return ENMsDriverType.MS_DRV_AQA;
			}

			if (string.Equals(driverName, "msq plus"))
			{
				return ENMsDriverType.MS_DRV_MSQPLUS;
			}

			if (string.Equals(driverName, "surveyor msq") || string.Equals(driverName, "lego"))
			{
				return ENMsDriverType.MS_DRV_SURVEYORMSQ;
			}

			if (string.Equals(driverName, "simulationms"))
			{
				return ENMsDriverType.MS_DRV_SIMULATIONMS;
			}

			return ENMsDriverType.MS_DRV_UNKNOWN;
		}

		private static bool IsMCA(IRawData rawfile, DeviceIdentification deviceIdentification)
		{
			SelectInstrument(rawfile, deviceIdentification);

			using (new PerformanceTimer(nameof(IsMCA), string.Empty, s_PerformanceLog))
			{
				double f_dblStartTime = rawfile.RunHeader.StartTime;
				double f_dblEndTime = rawfile.RunHeader.EndTime;

				return (f_dblEndTime - f_dblStartTime) < 1E-5
					&& GetDriverType(rawfile, deviceIdentification) == ENMsDriverType.MS_DRV_AQA;
			}
		}

		/// <summary>
		/// Reads the raw data for a specific signal
		/// </summary>
		/// <param name="rawFile">a distinct instance of RawFile to be accessed exclusively by the calling thread</param>
		/// <param name="deviceId"> The device id</param>
		/// <param name="brimerelSettings"> The brimerel settings.</param>
		/// <param name="startTime">The start time.</param>
		/// <param name="endTime">The end time.</param>
		/// <param name="algorithmVersion">The algorithm version.</param>
		/// <param name="options">The options.</param>
		///  <returns>an instance of IChromatogramData</returns>
		/// <exception cref="Mivotor.Chromeleon.RawData.RawDataException">Thrown if code is not able to extract raw data</exception>
		public static IChromatogramData ExtractSignal(
			RawFileAdapter rawFile, DeviceIdentification deviceId,
			IChromatogramSettings brimerelSettings, double? startTime, double? endTime, int algorithmVersion, MassOptions options)
		{
			SelectInstrument(rawFile, deviceId);
			IChromatogramData retVal;
			// MCA here means a run with a time span below 1e-5 on an AQA driver. That is
			// effectively one acquisition, so a TIC is computed by summing scan statistics instead
			// of building a chromatogram.
			bool isMca = IsMCA(rawFile, deviceId);
			if (isMca && brimerelSettings.Trace == TraceType.TIC)
			{
				double retTime;
				// The result is one point: the summed TIC of all matching scans at the latest
				// matching scan start time.
				double retTIC = CountScanInfoTICs(rawFile, brimerelSettings.Filter, out retTime);

				ChromatogramData chromData = new ChromatogramData(1);
				chromData.IntensitiesArray[0] = new[] { retTIC };
				chromData.PositionsArray[0] = new[] { retTime };
				retVal = new WrappedChromatogramData(chromData);
			}
			else
			{
				// convert from times into indexed scan numbers
				int intStart = FindStartIndexPrimitive(rawFile, startTime, algorithmVersion);
				int intEnd = FindEndIndexPrimitive(rawFile, endTime, algorithmVersion);

				string additionalInfo = string.Empty;
				if (s_PerformanceLog.IsInfoEnabled)
				{
					additionalInfo = brimerelSettings.Filter ?? string.Empty;
					if (startTime.HasValue)
					{
						additionalInfo += string.Format(
							CultureInfo.InvariantCulture, " {0:F3} -", startTime.Value);
					}

					if (endTime.HasValue)
					{
						additionalInfo += string.Format(
							CultureInfo.InvariantCulture, " {0:F3}", endTime.Value);
					}
				}

				using (new PerformanceTimer(nameof(rawFile.GetChromatogramData), additionalInfo, s_PerformanceLog))
				{
					if (options != null)
					{
						retVal = rawFile.GetChromatogramData(new[] { brimerelSettings }, intStart, intEnd, options);
					}
					else
					{
						retVal = rawFile.GetChromatogramData(new[] { brimerelSettings }, intStart, intEnd);
					}
				}
				s_Log.DebugFormat("extracted signal from {0} to {1}", intStart, intEnd);

				// A multi-point result on an MCA file is rejected with the
				// mass-range-without-filter error.
				if (isMca)
				{
					if (retVal.IntensitiesArray.Length > 0 && retVal.IntensitiesArray[0].Length > 1)
					{
						throw new RawDataException(ErrorMessages.MS_MassRangeWithoutFilter);
					}
				}
			}

			return retVal;
		}

		/// <summary>
		/// Reads one or more signals with one read. Returns an empty ChromatogramData object if the raw file does not contain any of the specified masses or TICs.
		/// <para> ASSUMPTIONS: </para>
		/// <para> 1. IRawData uses index based input with one condition i.e. indexExtractionStart less than or equals to indexExtractionEnd. </para>
		/// <para> 2. IRawData logic ignores filter type i.e. scan type chromatography or MSn irrespective of indexes specified to it.  </para>
		/// <para> 3. IRawData expects the array of masses to be SORTED in ascending order </para>
		/// <para> 4. Unsorted indexes cause IRawData.GetChromatogram return null data without updating errorString that client can read. This code will ensure SORTED. </para>
		/// <para> 5. Client may be interested in filtering data that can be done post data extraction directly on input chromatogram data. </para>
		/// </summary>
		/// <param name="rawFile">a distinct instance of RawFile to be accessed exclusively by the calling thread</param>
		/// <param name="deviceId">The device identifier.</param>
		/// <param name="signalSettings">a container with the masses and request types for all signals</param>
		/// <param  name="options">The options.</param>
		/// <returns>
		/// an instance of IChromatogramData
		/// Note that the array of chromatogram data can have zero length if no signals are found in the raw file.
		/// </returns>
		/// <exception cref="Mivotor.Chromeleon.RawData.RawDataException">Thrown if code is not able to extract raw data</exception>
		public static IChromatogramData ExtractSignals(
			RawFileAdapter rawFile,
			DeviceIdentification deviceId,
			IEnumerable<SignalSettings> signalSettings,
			MassOptions options)
		{
			SelectInstrument(rawFile, deviceId);

			List<Tuple<double?, double?>> originalRetentionTimeParams;

			List<IChromatogramSettings> brimerelSettings;

			int extractionStartNumber;
			int extractionEndNumber;
			PrepareBulkExtractionParameters(rawFile, signalSettings, out originalRetentionTimeParams, out brimerelSettings, out extractionStartNumber, out extractionEndNumber);

			IChromatogramData wrappedData = null;

			var runHeader = rawFile.RunHeader;
			// Only extracts when the run has scans and the requested scan range overlaps them; -1
			// on either end means open-ended. FindStartIndexPrimitive returns LastSpectrum + 1 and
			// FindEndIndexPrimitive returns FirstSpectrum - 1 for times outside the run, and these
			// checks reject exactly those values.
			if (runHeader.FirstSpectrum <= runHeader.LastSpectrum
				&& extractionStartNumber <= runHeader.LastSpectrum
				&& (extractionEndNumber < 0 || extractionEndNumber >= runHeader.FirstSpectrum)
				&& (extractionEndNumber < 0 || extractionStartNumber < 0 || extractionStartNumber <= extractionEndNumber))
			{
				// Fewer signals are requested per read as the scan span grows, which keeps the
				// memory of a single read bounded. For example, 350,000 scans give chunks of 50
				// signals.
				var chunkSize = GetExtractionChunkSize(runHeader, extractionStartNumber, extractionEndNumber);

				var chunks = new List<IChromatogramData>();

				foreach (var chunk in ChunkEnumerator.GetChunks(brimerelSettings, chunkSize))
				{
					var dataChunk = options != null
						? rawFile.GetChromatogramData(chunk.ToArray(), extractionStartNumber, extractionEndNumber, options)
						: rawFile.GetChromatogramData(chunk.ToArray(), extractionStartNumber, extractionEndNumber);
					if (dataChunk != null)
					{
						chunks.Add(dataChunk);
					}
				}

				wrappedData = ConsolidateDataFromChunks(chunks);
			}

			// GetChromatogram returns null data if no content
			if (wrappedData == null)
			{
				// A single empty trace is returned instead of null, so callers can always index
				// trace 0.
				var data = new ChromatogramData(1);
				wrappedData = new WrappedChromatogramData(data);
			}
			else
			{
				// The bulk read covers the union of all requested time ranges, so each trace is
				// trimmed back afterwards to its own start and end time. Traces are matched to
				// ranges by position, so chunk order must be preserved.
				ReduceDataToRequestedRanges(wrappedData, originalRetentionTimeParams);
			}

			return wrappedData;
		}

		/// <summary>
		/// To Reduce the data to the specified RT ranges.
		/// </summary>
		/// <param name="chromatogramData">The data to be reduced.</param>
		/// <param name="originalRetentionTimeParams">The list of retention time pairs in the same order as chromatogram traces.</param>
		private static void ReduceDataToRequestedRanges(IChromatogramData chromatogramData, List<Tuple<double?, double?>> originalRetentionTimeParams)
		{
			for (var i = 0; i < chromatogramData.Length; ++i)
			{
				var times = chromatogramData.PositionsArray[i];
				if (times.Length > 0)
				{
					var startTime = originalRetentionTimeParams[i].Item1.GetValueOrDefault();
					var endTime = originalRetentionTimeParams[i].Item2.GetValueOrDefault(double.MaxValue);

					// Trimming only happens when the requested range is narrower than the data. A
					// null start reads as 0 and a null end as the largest double, so an open end
					// never narrows the trace.
					if (startTime > times.First() || endTime < times.Last())
					{
						// The start index is taken at or before the start time and the end index
						// at or after the end time. The trimmed trace therefore keeps one
						// bracketing point on each side, so the signal can be drawn up to the
						// range edges.
						var startIndex = GetIndexAtOrBefore(times, startTime);
						var endIndex = GetIndexAtOrAfter(times, endTime);
						// When the two indices are equal, or the range lies between two points,
						// the trace is left untrimmed.
						if (endIndex > startIndex)
						{
							// Positions, intensities and scan numbers are copied with the same
							// bounds so that all three arrays keep the same length and alignment.
							if (startIndex > 0 || endIndex < times.Length - 1)
							{
								var data = new double[endIndex - startIndex + 1];

								Array.Copy(chromatogramData.PositionsArray[i], startIndex, data, 0, data.Length);
								chromatogramData.PositionsArray[i] = data;

								data = new double[endIndex - startIndex + 1];
								Array.Copy(chromatogramData.IntensitiesArray[i], startIndex, data, 0, data.Length);
								chromatogramData.IntensitiesArray[i] = data;

								var dataInt = new int[endIndex - startIndex + 1];
								Array.Copy(chromatogramData.ScanNumbersArray[i], startIndex, dataInt, 0, dataInt.Length);
								chromatogramData.ScanNumbersArray[i] = dataInt;
							}
						}
					}
				}
			}
		}

		private static int GetIndexAtOrBefore(
			double[] values,
			double target)
		{
			// we need to fix values that are extremely close to the target to avoid floating point issues
			target += IndexSearchEpsilon;
			// On empty input this returns 0. Callers only pass non-empty arrays.
			if (values.Length == 0 || target <= values.First())
			{
				return 0;
			}

			if (target >= values.Last())
			{
				return values.Length - 1;
			}

			// we assume that values are sorted in ascending order
			// do the binary search
			int begin = 0;
			int end = values.Length - 1;
			// Invariant: values[begin] <= target < values[end]. The loop ends with begin as the
			// last index whose value is at or below the target.
			while (end - begin > 1)
			{
				int middle = (begin + end) / 2;
				double val = values[middle];
				if (val <= target)
				{
					begin = middle;
					continue;
				}

				end = middle;
			}

			// Example: values {1, 2, 3, 4} and target 2.5 give index 1, the value 2.
			return begin;
		}

		private static int GetIndexAtOrAfter(
			double[] values,
			double target)
		{
			// we need to fix values that are extremely close to the target to avoid floating point issues
			target -= IndexSearchEpsilon;
			if (values.Length == 0 || target <= values.First())
			{
				return 0;
			}

			if (target >= values.Last())
			{
				return values.Length - 1;
			}

			// we assume that values are sorted in ascending order
			// do the binary search
			int begin = 0;
			int end = values.Length - 1;
			while (end - begin > 1)
			{
				int middle = (begin + end) / 2;
				double val = values[middle];
				if (val <= target)
				{
					begin = middle;
					continue;
				}

				end = middle;
			}

			// Returns the first index whose value is above the shifted target. Example: values {1,
			// 2, 3, 4} and target 2.5 give index 2, the value 3.
			return end;
		}

		private static IChromatogramData ConsolidateDataFromChunks(List<IChromatogramData> chunkData)
		{
			IChromatogramData chromData = null;
			if (chunkData.Any())
			{
				// A single chunk is returned as it is, without copying.
				if (chunkData.Count == 1)
				{
					chromData = chunkData[0];
				}
				else
				{
					// Traces from each chunk are appended in chunk order, so the combined trace
					// index matches the order of the settings and of the retention time list.
					var data = new ChromatogramData(chunkData.Sum(item => item.Length));
					chromData = new WrappedChromatogramData(data);
					int position = 0;
					foreach (var chunk in chunkData)
					{
						for (int index = 0; index < chunk.Length; ++index)
						{
							chromData.IntensitiesArray[index + position] = chunk.IntensitiesArray[index];
							chromData.PositionsArray[index + position] = chunk.PositionsArray[index];
							chromData.ScanNumbersArray[index + position] = chunk.ScanNumbersArray[index];
						}

						position += chunk.Length;
					}
				}
			}

			return chromData;
		}

		private static int GetExtractionChunkSize(RunHeader runHeader, int extractionStartNumber, int extractionEndNumber)
		{
			int firstScan = extractionStartNumber < 0 ? runHeader.FirstSpectrum : extractionStartNumber;
			int lastScan = extractionEndNumber < 0 ? runHeader.LastSpectrum : extractionEndNumber;
			int scanSpan = lastScan - firstScan;
			if (scanSpan > 400000)
			{
				return 25;
			}

			if (scanSpan > 300000)
			{
				return 50;
			}

			if (scanSpan > 200000)
			{
				return 75;
			}

			return 100;
		}

		private static void PrepareBulkExtractionParameters(
			RawFileAdapter rawFile,
			IEnumerable<SignalSettings> signalSettings,
			out List<Tuple<double?, double?>> retentionTimes,
			out List<IChromatogramSettings> chromatogramSettings,
			out int startScanNumber,
			out int endScanNumber)
		{
			retentionTimes = new List<Tuple<double?, double?>>();
			chromatogramSettings = new List<IChromatogramSettings>();

			double? smallestRetentionTimeStart = null;
			double? largestRetentionTimeEnd = null;

			// Go through all the masses. In a multi-mass bulk extraction, it is required that all masses are extracted using the same algorithm version.
			// Start and end time are the minimum and maximum across all masses to be extracted.
			int algorithmVersion = 0;
			foreach (var setting in signalSettings)
			{
				double? startTime;
				double? endTime;
				var brimerelSetting = setting.ConvertInput(out startTime, out endTime, out algorithmVersion);
				chromatogramSettings.Add(brimerelSetting);

				// A null start time is kept as the smallest start once stored. In that case the
				// bulk start becomes -1, which means from the first scan.
				if ((chromatogramSettings.Count == 1) || (smallestRetentionTimeStart != null && (startTime == null || smallestRetentionTimeStart.Value > startTime.Value)))
				{
					smallestRetentionTimeStart = startTime;
				}

				// A null end time is likewise kept as the largest end once stored, which means up to
				// the last scan.
				if ((chromatogramSettings.Count == 1) || (largestRetentionTimeEnd != null && (endTime == null || largestRetentionTimeEnd.Value < endTime.Value)))
				{
					largestRetentionTimeEnd = endTime;
				}

				retentionTimes.Add(Tuple.Create(startTime, endTime));
			}

			startScanNumber = FindStartIndexPrimitive(rawFile, smallestRetentionTimeStart, algorithmVersion);
			endScanNumber = FindEndIndexPrimitive(rawFile, largestRetentionTimeEnd, algorithmVersion);
		}

		private static double CountScanInfoTICs(IRawData rawFile, string strFilter, out double retentionTime)
		{
			double rtnTotal = 0.0;

			int intScanNum;
			int intEndScanNum;
			ScanStatistics scanInfo;
			string strScanFilter;
			double tic;
			double startTime;
			double latestTime = 0.0;

			// Scans are counted from 1 regardless of FirstSpectrum. An empty filter matches every
			// scan.
			for (intScanNum = 1, intEndScanNum = rawFile.RunHeader.LastSpectrum; intScanNum <= intEndScanNum; intScanNum++)
			{
				scanInfo = rawFile.GetScanStatsForScanNumber(intScanNum);
				strScanFilter = scanInfo.ScanType;

				if (string.IsNullOrEmpty(strFilter) || string.Compare(strScanFilter, strFilter, StringComparison.InvariantCultureIgnoreCase) == 0)
				{
					tic = scanInfo.TIC;
					startTime = scanInfo.StartTime;
					rtnTotal += tic;

					// latestTime starts at 0, so with no matching scans the returned time is 0 and
					// the total is 0.
					if (startTime > latestTime)
					{
						latestTime = startTime;
					}
				}
			}

			retentionTime = latestTime;

			return rtnTotal;
		}

		private static int FindStartIndex(RawFileAdapter rawData, IChromatogramSettings brimerelSettings, double? startTime, int algorithmVersion)
		{
			if (startTime == null)
			{
				return -1;
			}

			CheckAlgorithmVersion(algorithmVersion);

			// we need to increase the retention time a little bit to avoid floating point issues
			double adaptedStartTime = startTime.Value;
			adaptedStartTime += IndexSearchEpsilon;

			// note that a request data outside of the boundaries
			// will return the first resp. last spectrum
			// limit start time to spectrum range
			var runHeader = rawData.RunHeader;
			if (adaptedStartTime < runHeader.StartTime)
			{
				adaptedStartTime = runHeader.StartTime;
			}

			if (adaptedStartTime > runHeader.EndTime)
			{
				adaptedStartTime = runHeader.EndTime;
			}

			var retVal = rawData.ScanNumberFromRetentionTime(adaptedStartTime);
			if (retVal == -1)
			{
				return -1;
			}

			if (string.IsNullOrEmpty(brimerelSettings.Filter))
			{
				return retVal;
			}

			// scan number is 1 based
			// scan start index is zero based
			// we extend the first scan num by one index
			retVal++;
			// we need to find the scan in this range
			var prevScanIndex = rawData.DataStream.GetPrevScanIndex(retVal, ScanFilter.FromString(brimerelSettings.Filter));
			return prevScanIndex;
		}

		private static int FindEndIndex(RawFileAdapter rawData, IChromatogramSettings brimerelSettings, double? endTime, int algorithmVersion)
		{
			if (endTime == null)
			{
				return -1;
			}

			CheckAlgorithmVersion(algorithmVersion);

			// we need to decrease the endTime a little bit to avoid floating point issues
			double adaptedEndTime = endTime.Value;
			adaptedEndTime -= IndexSearchEpsilon;

			// note that a request data outside of the boundaries
			// will return the first resp. last spectrum
			var runHeader = rawData.RunHeader;
			if (adaptedEndTime < runHeader.StartTime)
			{
				adaptedEndTime = runHeader.StartTime;
			}

			if (adaptedEndTime > runHeader.EndTime)
			{
				adaptedEndTime = runHeader.EndTime;
			}

			var retVal = rawData.ScanNumberFromRetentionTime(adaptedEndTime);
			if (retVal == -1)
			{
				return -1;
			}

			if (string.IsNullOrEmpty(brimerelSettings.Filter))
			{
				return retVal;
			}

			// scan number is 1 based
			// scan end index is zero based
			// we shrink the last range one less to extend the range
			--retVal;
			// we need to find the scan in this range
			var nextScanIndex = rawData.DataStream.GetNextScanIndex(retVal, ScanFilter.FromString(brimerelSettings.Filter));
			return nextScanIndex;
		}

		private static void CheckAlgorithmVersion(int algorithmVersion)
		{
			// Only algorithm version 0 is supported. Any other version means the signal was
			// defined for code this build cannot honour.
			if (algorithmVersion != 0)
			{
				throw new RawDataException(
					 string.Format(
					 CultureInfo.InvariantCulture,
					 ErrorMessages.MS_CodeTooOldForSignal,
					 algorithmVersion));
			}
		}

		/// <summary>
		/// Returns a ScanNumber that corresponds to the retention time
		/// </summary>
		/// <param name="rawFile">raw file connection to be accessed exclusively by the calling thread</param>
		/// <param name="time">the retention time</param>
		/// <param name="algorithmVersion">The algorithm version.</param>
		/// <returns>returns the corresponding ScanNumber</returns>
		private static int FindStartIndexPrimitive(RawFileAdapter rawFile, double? time, int algorithmVersion)
		{
			if (time == null)
			{
				return -1;
			}

			CheckAlgorithmVersion(algorithmVersion);

			int retVal;
			using (new PerformanceTimer(nameof(FindStartIndexPrimitive), string.Empty, s_PerformanceLog))
			{
				// note that a request data outside of the boundaries
				// will return the first resp. last spectrum
				// limit time to spectrum range
				var runHeader = rawFile.RunHeader;
				// A start after the end of the run gives LastSpectrum + 1 instead of being clamped
				// to the last scan. Clamping would wrongly make an empty range valid.
				if (time.Value > runHeader.EndTime)
				{
					// Bulk call is passing big end time, if end was just out of range, code was adjusting it giving wrong result.
					// Returning LastScan+1 here marks the range as invalid.
					retVal = runHeader.LastSpectrum + 1;
				}
				else
				{
					retVal = rawFile.ScanNumberFromRetentionTime(time.Value);
				}
			}
			return retVal;
		}

		/// <summary>
		/// Returns a ScanNumber that corresponds to the retention time
		/// </summary>
		/// <param name="rawFile">raw file connection to be accessed exclusively by the calling thread</param>
		/// <param name="time"> </param>
		/// <param name="algorithmVersion">The algorithm version.</param>
		/// <returns>returns the corresponding ScanNumber</returns>
		private static int FindEndIndexPrimitive(RawFileAdapter rawFile, double? time, int algorithmVersion)
		{
			if (time == null)
			{
				return -1;
			}

			CheckAlgorithmVersion(algorithmVersion);

			int retVal;
			using (new PerformanceTimer(nameof(FindEndIndexPrimitive), string.Empty, s_PerformanceLog))
			{
				// note that a request data outside of the boundaries
				// will return the first resp. last spectrum
				// limit time to spectrum range
				var runHeader = rawFile.RunHeader;
				// An end before the start of the run gives FirstSpectrum - 1 for the same reason,
				// so start > end marks the range as empty.
				if (time.Value < runHeader.StartTime)
				{
					retVal = runHeader.FirstSpectrum - 1;
				}
				else
				{
					retVal = rawFile.ScanNumberFromRetentionTime(time.Value);
				}
			}
			return retVal;
		}

		/// <summary>
		/// Extracts the average scan for the given scan numbers..
		/// </summary>
		/// <param name="rawFile">The raw file.</param>
		/// <param name="scanNumberRange">The scan number range.</param>
		/// <param name="deviceId">The device identifier.</param>
		/// <param name="filter">The filter.</param>
		/// <param name="massOptions">The mass options.</param>
		/// <param name="delayTime">the delay time</param>
		/// <returns>Average Scan</returns>
		public static Scan ExtractAverageScan(
			IRawData rawFile, IRange<int> scanNumberRange, DeviceIdentification deviceId,
			string filter, MassOptions massOptions, double delayTime)
		{
			SelectInstrument(rawFile, deviceId);

			Scan scan = null;
			using (new PerformanceTimer(nameof(ExtractAverageScan), "ByScanNumberRange", s_PerformanceLog))
			{
				// Both ends must lie within FirstSpectrum..LastSpectrum, or
				// ArgumentOutOfRangeException is thrown before any scan is read.
				CheckRange(scanNumberRange.Minimum, "scanNumberRange", rawFile.RunHeader.FirstSpectrum, rawFile.RunHeader.LastSpectrum);
				CheckRange(scanNumberRange.Maximum, "scanNumberRange", rawFile.RunHeader.FirstSpectrum, rawFile.RunHeader.LastSpectrum);

				IList<ScanStatistics> scanstatsFromFile = ExtractScanStatistics(rawFile, Enumerable.Range(scanNumberRange.Minimum,
					scanNumberRange.Maximum - scanNumberRange.Minimum + 1), deviceId);
				// ExtractScanStatistics builds a List, so this cast relies on that concrete type.
				var scanStatistics = scanstatsFromFile as List<ScanStatistics>;
				var matches = GetMatchedStatistics(scanStatistics, filter, massOptions);

				if (matches.Any())
				{
					scan = ExtractAverageScan(rawFile, matches, delayTime);
				}
			}
			return scan;
		}

		/// <summary>
		/// Extracts an average scan from all scans indicated.
		/// In .net Version 2.0 this was formerly known as ExtractSummedScan
		/// </summary>
		/// <param name="rawFile">The raw file.</param>
		/// <param name="scanNumbers">The list of scan numbers.</param>
		/// <param name="deviceId">The device identifier.</param>
		/// <param name="delayTime">the delay time</param>
		/// <returns>Average Scan</returns>
		public static Scan ExtractAverageScan(IRawData rawFile,
			IEnumerable<int> scanNumbers, DeviceIdentification deviceId, double delayTime)
		{
			SelectInstrument(rawFile, deviceId);

			Scan scan = null;
			using (new PerformanceTimer(nameof(ExtractAverageScan), "ByScanNumbers", s_PerformanceLog))
			{
				var scanstatsFromFile = ExtractScanStatistics(rawFile, scanNumbers, deviceId);
				var scanStatistics = scanstatsFromFile as List<ScanStatistics>;
				// An empty scan list gives a null scan rather than an exception.
				if (scanStatistics != null && scanStatistics.Any())
				{
					scan = ExtractAverageScan(rawFile, scanStatistics, delayTime);
				}
			}
			return scan;
		}

		/// <summary>
		/// Extracts multiple scans specified by scanNumbers.
		/// </summary>
		/// <param name="rawFile">The raw file.</param>
		/// <param name="scanNumbers">The scan numbers.</param>
		/// <param name="deviceId">The device identifier.</param>
		/// <param name="extractOption">The extract option.</param>
		/// <returns>References to an extracted scans.</returns>
		public static IList<Scan> ExtractScans(IRawData rawFile,
			IEnumerable<int> scanNumbers, DeviceIdentification deviceId, ExtractScanOptions extractOption)
		{
			SelectInstrument(rawFile, deviceId);
			List<Scan> scans = new List<Scan>();
			using (new PerformanceTimer(nameof(ExtractScans), string.Empty, s_PerformanceLog))
			{
				foreach (int scanNumber in scanNumbers)
				{
					CheckRange(scanNumber, "scanNumber", rawFile.RunHeader.FirstSpectrum, rawFile.RunHeader.LastSpectrum);

					Scan scan = FromFile(rawFile, scanNumber, extractOption);
					if (scan == null)
					{
						throw new RawDataException(string.Format(ErrorMessages.MS_CouldNotExtractScan, scanNumber));
					}

					scans.Add(scan);
				}
			}
			return scans;
		}

		/// <summary>
		/// Extracts all the scans in the given range which matches given scan filter
		/// </summary>
		/// <param name="rawFile">The raw file.</param>
		/// <param name="scanFilter">The scan filter.</param>
		/// <param name="deviceId">The device identifier.</param>
		/// <param name="extractOption">The extract option.</param>
		/// <returns>References to an extracted scans.</returns>
		public static List<Scan> ExtractScansByFilter(
			IRawData rawFile,
			string scanFilter,
			DeviceIdentification deviceId,
			ExtractScanOptions extractOption)
		{
			List<Scan> scans = new List<Scan>();

			SelectInstrument(rawFile, deviceId);

			ChromatogramTraceSettings setting = new ChromatogramTraceSettings(TraceType.TIC);
			setting.Filter = scanFilter;

			using (new PerformanceTimer(nameof(ExtractScansByFilter), string.Empty, s_PerformanceLog))
			{
				var data = rawFile.GetChromatogramData(new[] { setting }, -1, -1);

				int[] scanNumbers = data.ScanNumbersArray[0];

				for (int index = 0; index < scanNumbers.Length; index++)
				{
					Scan scan = FromFile(rawFile, scanNumbers[index], extractOption);
					if (scan != null)
					{
						scans.Add(scan);
					}
				}
			}
			return scans;
		}

		/// <summary>
		/// Extracts the first scan from file with highest scan number within search range specified
		/// </summary>
		/// <param name="rawFile">The raw file.</param>
		/// <param name="filter">The brimerel filter to match.</param>
		/// <param name="searchRange">The search range.</param>
		/// <param name="deviceIdentification">The device identification.</param>
		/// <param name="extractScanOptions">The extract scan options.</param>
		/// <returns>
		/// Extracted Scan reference
		/// </returns>
		public static Scan ExtractLatestScan(
			IRawData rawFile,
			string filter,
			double searchRange,
			DeviceIdentification deviceIdentification,
			ExtractScanOptions extractScanOptions)
		{
			SelectInstrument(rawFile, deviceIdentification);

			Scan scan;
			using (new PerformanceTimer(nameof(ExtractLatestScan), string.Empty, s_PerformanceLog))
			{
				var runHeader = rawFile.RunHeader;

				searchRange = Math.Abs(searchRange);
				// The search window is capped at 1/6 of a time unit, however large the requested
				// range is.
				searchRange = Math.Min(1.0 / 6.0, searchRange);
				var time = runHeader.EndTime;
				// The upper limit of EndTime + 1 only keeps the final scan from being excluded.
				// The search starts at the end of the run and moves backwards.
				scan = ExtractNearestScan(rawFile, filter, time, runHeader.EndTime - searchRange, runHeader.EndTime + 1, deviceIdentification, extractScanOptions);
			}

			return scan;
		}

		/// <summary>
		/// Tries peeking the scanner and if it matches the given scan filter, then extracts the nearest scan
		/// </summary>
		/// <param name="rawFile">The raw file.</param>
		/// <param name="scanFilter">The scan filter.</param>
		/// <param name="time">Retention time.</param>
		/// <param name="lowerLimit">The lower limit.</param>
		/// <param name="upperLimit">The upper limit.</param>
		/// <param name="deviceId">The device identifier.</param>
		/// <param name="extractScanOptions">The extract scan options.</param>
		/// <returns> Extracted Scan</returns>
		public static Scan ExtractNearestScan(IRawData rawFile,
			string scanFilter,
			double time,
			double lowerLimit,
			double upperLimit,
			DeviceIdentification deviceId,
			ExtractScanOptions extractScanOptions)
		{
			Scan scan;

			SelectInstrument(rawFile, deviceId);

			using (new PerformanceTimer(nameof(ExtractNearestScan), string.Empty, s_PerformanceLog))
			{
				var runHeader = rawFile.RunHeader;
				if (time < runHeader.StartTime)
				{
					time = runHeader.StartTime;
				}

				if (time > runHeader.EndTime)
				{
					time = runHeader.EndTime;
				}

				// The time is clamped to the run first, so only the caller's limits can reject it
				// here.
				if (time < lowerLimit || time > upperLimit)
				{
					scan = null;
				}
				else
				{
					var scanDefinition = ScanDefinition.FromString(scanFilter);
					var dframe = rawFile.ScanNumberFromRetentionTime(time);
					//Since the retention time may fall before the beginning of the scan +DF/2, ScanNumberFromRetentionTime
					//may return the scan before. To work around this problem we need to always select the
					//scan before if there is one.
					int dsearch1 = dframe;
					int dsearch2 = dsearch1 + 1;

					ScanStatistics info1;
					ScanStatistics info2;

					// a) Validity check (important!)
					bool peeked1 = PeekScan(rawFile, dsearch1, lowerLimit, upperLimit, out info1);

					// b) Complex search
					bool peeked2 = PeekScan(rawFile, dsearch2, lowerLimit, upperLimit, out info2);
					// Walks outwards from the two scans next to the target time, each step taking
					// whichever candidate is closer, until a scan matches the filter. Scans
					// outside the limits stop the walk in that direction.
					while (true)
					{
						//if both are valid, then pick the one that is closer to our search time, otherwise pick any valid one, or return nada if none are valid
						ScanStatistics bestMatch = null;
						if (peeked1 && peeked2)
						{
							//if 2 is closer to our time, return 2, otherwise return 1, or break to return nada
							if (Math.Abs(info2.StartTime - time) > Math.Abs(info1.StartTime - time))
							{
								bestMatch = info1;
								dsearch1--;
								peeked1 = PeekScan(rawFile, dsearch1, lowerLimit, upperLimit, out info1);
							}
							else
							{
								bestMatch = info2;
								dsearch2++;
								peeked2 = PeekScan(rawFile, dsearch2, lowerLimit, upperLimit, out info2);
							}
						}
						else if (peeked1)
						{
							bestMatch = info1;
							dsearch1--;
							peeked1 = PeekScan(rawFile, dsearch1, lowerLimit, upperLimit, out info1);
						}
						else if (dsearch2 <= runHeader.LastSpectrum)
						{
							bestMatch = info2;
							dsearch2++;
							peeked2 = PeekScan(rawFile, dsearch2, lowerLimit, upperLimit, out info2);
						}

						if (bestMatch != null)
						{
							if (scanDefinition.MatchToScanType(bestMatch.ScanType))
							{
								scan = FromFile(rawFile, bestMatch.ScanNumber, extractScanOptions);
								break;
							}
						}
						else
						{
							scan = null;
							break;
						}
					}
				}
			}
			return scan;
		}

		/// <summary>
		/// Gets the scan statistics.
		/// </summary>
		/// <param name="rawFile">The raw file.</param>
		/// <param name="scanNumbers">The list of scan numbers.</param>
		/// <param name="deviceId">The device identifier.</param>
		/// <returns> Scan Statistics of the scans</returns>
		public static IList<ScanStatistics> ExtractScanStatistics(
			IRawData rawFile, IEnumerable<int> scanNumbers, DeviceIdentification deviceId)
		{
			SelectInstrument(rawFile, deviceId);
			List<ScanStatistics> statsForScans = new List<ScanStatistics>();
			using (new PerformanceTimer(nameof(ExtractScanStatistics), string.Empty, s_PerformanceLog))
			{
				foreach (int scanNumber in scanNumbers)
				{
					CheckRange(scanNumber, "scanNumber", rawFile.RunHeader.FirstSpectrum, rawFile.RunHeader.LastSpectrum);

					var statsForScan = rawFile.GetScanStatsForScanNumber(scanNumber);
					if (statsForScan == null)
					{
						throw new RawDataException(
							string.Format(
							ErrorMessages.MS_CouldNotExtractScan, scanNumber));
					}

					statsForScans.Add(statsForScan);
				}
			}
			return statsForScans;
		}

		/// <summary>
		/// Peeks the scan.
		/// </summary>
		/// <param name="rawFile">The raw file.</param>
		/// <param name="scanNumber"> </param>
		/// <param name="lowerLimit">The lower limit.</param>
		/// <param name="upperLimit">The upper limit.</param>
		/// <param name="stats">The stats.</param>
		/// <returns></returns>
		private static bool PeekScan(IRawData rawFile, int scanNumber, double lowerLimit, double upperLimit, out ScanStatistics stats)
		{
			var runHeader = rawFile.RunHeader;
			if (scanNumber >= runHeader.FirstSpectrum && scanNumber <= runHeader.LastSpectrum)
			{
				stats = rawFile.GetScanStatsForScanNumber(scanNumber);
				// Scans within the run but outside the time limits are treated like missing scans.
				if (stats.StartTime >= lowerLimit && stats.StartTime <= upperLimit)
				{
					return true;
				}
				stats = null;
				return false;
			}
			stats = null;
			return false;
		}

		/// <summary>
		/// Create a Scan instance from RawFile at scanNumber
		/// Exception is thrown if scanNumber is out of range.
		///</summary>
		/// <param name="rawFile">The raw file.</param>
		/// <param name="scanNumber">The scan number which will be extracted. must be vaild numer between FirstSpectrum and LastSpectrum</param>
		/// <param name="extractOption">The extract option.</param>
		/// <returns>
		/// Scan reference
		/// </returns>
		private static Scan FromFile(IRawData rawFile, int scanNumber, ExtractScanOptions extractOption)
		{
			ScanStatistics stats = rawFile.GetScanStatsForScanNumber(scanNumber);
			if (stats == null)
			{
				return null;
			}

			CentroidStream centStream = new CentroidStream();

			// Centroid stream (or profile data) is only supported by MS based devices.
			if (rawFile.SelectedInstrument.DeviceType == Device.MS)
			{
				bool acquireCentroid = extractOption == ExtractScanOptions.PreferCentroidStream ||
									   extractOption == ExtractScanOptions.Both;

				if (acquireCentroid)
				{
					centStream = rawFile.GetCentroidStream(scanNumber, rawFile.IncludeReferenceAndExceptionData);
				}
			}

			// If centroid retrieved then we do not need the actual scan data too. 
			// Just get any cheap data which we need later to create a Scan.
			bool bGetCentroidScan = centStream != null && centStream.Masses != null;

			SegmentedScan segScan = null;

			// Scan data extraction required only when,
			// 1. Explicit request.
			// OR
			// 2. Not MS device
			// OR
			// 3. Empty Centroid stream i.e. scan coming for some other MS product family e.g. Q-Tof
			bool bGetSegScan = extractOption == ExtractScanOptions.ForceSegmentedScan ||
				extractOption == ExtractScanOptions.Both ||
				!bGetCentroidScan;

			if (bGetSegScan)
			{
				// A null second argument is passed as it stands; its meaning depends on the
				// library.
				segScan = rawFile.GetSegmentedScanFromScanNumber(scanNumber, null);
			}

			// Create scan from file info
			Scan scan = new Scan();
			scan.SegmentedScan = segScan;
			scan.CentroidScan = centStream;
			scan.ScanStatistics = stats;
			scan.ScanType = stats.ScanType;
			switch (rawFile.RunHeader.ToleranceUnit)
			{
				case ToleranceUnits.amu: scan.ToleranceUnit = ToleranceMode.Amu; break;
				case ToleranceUnits.mmu: scan.ToleranceUnit = ToleranceMode.Mmu; break;
				case ToleranceUnits.ppm: scan.ToleranceUnit = ToleranceMode.Ppm; break;
				default: scan.ToleranceUnit = ToleranceMode.None; break;
			}
			scan.MassResolution = rawFile.RunHeader.MassResolution;
			return scan;
		}

		public static TuneLogEntry[] GetTuneData(IRawData rawFile, DeviceIdentification deviceId, out CmHeaderItem[] headers)
		{
			if (rawFile == null)
			{
				throw new ArgumentNullException("rawFile");
			}

			if (deviceId == null)
			{
				throw new ArgumentNullException("deviceId");
			}

			SelectInstrument(rawFile, deviceId);

			TuneLogEntry[] tuneDatas;
			using (new PerformanceTimer(nameof(GetTuneData), string.Empty, s_PerformanceLog))
			{
				headers = rawFile.GetTuneDataHeaderInformation().ConvertOutput();

				var count = rawFile.GetTuneDataCount();
				tuneDatas = new TuneLogEntry[count];

				for (int i = 0; i < count; i++)
				{
					var values = rawFile.GetTuneDataValues(i, true);
					var mappedValues = values.ConvertOutput();
					tuneDatas[i] = mappedValues;
				}
			}
			return tuneDatas;
		}

		public static StatusLogEntry[] GetStatusLog(IRawData rawFile, DeviceIdentification deviceId, out CmHeaderItem[] headers)
		{
			if (rawFile == null)
			{
				throw new ArgumentNullException("rawFile");
			}

			if (deviceId == null)
			{
				throw new ArgumentNullException("deviceId");
			}

			SelectInstrument(rawFile, deviceId);

			StatusLogEntry[] statusLog;
			using (new PerformanceTimer(nameof(GetStatusLog), string.Empty, s_PerformanceLog))
			{
				headers = rawFile.GetStatusLogHeaderInformation().ConvertOutput();

				var count = rawFile.GetStatusLogEntriesCount();
				statusLog = new StatusLogEntry[count];

				for (int i = 0; i < count; ++i)
				{
					var values = rawFile.GetStatusLogValues(i, true);
					var mappedValues = values.ConvertOutput();
					statusLog[i] = mappedValues;
				}
			}
			return statusLog;
		}

		/// <summary>
		/// Selects the instrument.
		/// </summary>
		/// <param name="rawFile">The raw file.</param>
		/// <param name="deviceId">The device identifier.</param>
		/// <exception cref="RawDataException">Thrown in case selected instrument can not be found</exception>
		public static void SelectInstrument(
			IRawData rawFile, DeviceIdentification deviceId)
		{
			var instrumentType = deviceId.DeviceType.ConvertDeviceType();
			int selectedInstrumentIndex = deviceId.Index;

			int firstInstrumentIndex = 1;

			using (new PerformanceTimer(nameof(SelectInstrument), string.Empty, s_PerformanceLog))
			{
				int instrumentCount = rawFile.GetInstrumentCountOfType(instrumentType);
				int lastInstrumentIndex = instrumentCount;

				// Device indices are 1-based within each device type. An index above the count of
				// that type throws before selection is attempted.
				CheckRange(deviceId.Index, "deviceId", firstInstrumentIndex, lastInstrumentIndex);

				rawFile.SelectInstrument(instrumentType, selectedInstrumentIndex);

				var instrumentSelection = rawFile.SelectedInstrument;
				// The selection is read back to confirm that the library really switched to this
				// device.
				if ((instrumentSelection == null)
					|| instrumentSelection.DeviceType != instrumentType
					|| instrumentSelection.InstrumentIndex != selectedInstrumentIndex)
				{
					throw new RawDataException(ErrorMessages.MS_CouldNotSelectInstrument);
				}
			}
		}

		/// <summary>
		/// Checks whether value is a valid index, otherwise it throws an exception.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="name"></param>
		/// <param name="minValue"></param>
		/// <param name="maxValue"></param>
		public static void CheckRange(int value, string name, int minValue, int maxValue)
		{
			if (value < minValue)
			{
				throw new ArgumentOutOfRangeException(name, value,
					string.Format(ErrorMessages.MS_MinIndex, name, minValue));
			}

			if (value > maxValue)
			{
				throw new ArgumentOutOfRangeException(name, value,
					string.Format(ErrorMessages.MS_MaxIndex, name, maxValue));
			}
		}

		/// <summary>
		/// Gets the general information.
		/// </summary>
		/// <param name="rawFile">The RawFile.</param>
		/// <param name="devices">All devices</param>
		/// <param name="sampleInformation">The sample information.</param>
		/// <param name="msDeviceInformation">The MS device information.</param>
		public static void GetGeneralInformation(IRawData rawFile,
			out List<DeviceIdentification> devices,
			out CmSampleInformation sampleInformation,
			out InstrumentInformation msDeviceInformation)
		{
			using (new PerformanceTimer(nameof(GetGeneralInformation), string.Empty, s_PerformanceLog))
			{
				sampleInformation = rawFile.SampleInformation.ConvertOutput();

				// Get devices
				int instrumentCount = rawFile.InstrumentCount;
				Device[] deviceTypes = new Device[instrumentCount];
				for (int deviceIndex = 0; deviceIndex < instrumentCount; deviceIndex++)
				{
					deviceTypes[deviceIndex] = rawFile.GetInstrumentType(deviceIndex);
				}

				// Six slots, one per Device enum value, each starting at 1.
				int[] deviceIndexs = new int[] { 1, 1, 1, 1, 1, 1 };
				devices = new List<DeviceIdentification>();
				for (int i = 0; i < instrumentCount; i++)
				{
					var deviceType = deviceTypes[i];
					// Counts devices per type so each gets a 1-based index within its own type;
					// the first MS device becomes MS 1, the second MS 2, and so on. The six slots
					// are indexed by the Device enum value, so a type whose value is 6 or more
					// overflows the array.
					int id = deviceIndexs[(int)deviceType]++;
					DeviceIdentification device
						= new DeviceIdentification(deviceType.ConvertOutput(), id);
					devices.Add(device);
				}

				// Get device information (only takes MS into account, as MSQ raw data is still supported)
				int? validMsDetector = FindValidMSDetector(rawFile);
				if (validMsDetector != null)
				{
					DeviceIdentification msDevice =
						new DeviceIdentification((int)Device.MS, validMsDetector.Value);
					msDeviceInformation = GetSingleInstrumentInformation(rawFile, msDevice);
				}
				else
				{
					msDeviceInformation = null;
				}
			}
		}

		/// <summary>
		/// Gets the slim file information.
		/// Used by Creator Utilities
		/// </summary>
		/// <param name="rawFile">The raw file.</param>
		/// <param name="msDevice">The MS device.</param>
		public static void GetSlimFileInformation(IRawData rawFile,
			out DeviceIdentification msDevice)
		{
			msDevice = null;
			int? validMsDetector = FindValidMSDetector(rawFile);
			if (validMsDetector != null)
			{
				msDevice = new DeviceIdentification((int)Device.MS, validMsDetector.Value);
			}
		}

		public static string[] GetAutoFilters(IRawData rawFile, DeviceIdentification deviceIdentification)
		{
			SelectInstrument(rawFile, deviceIdentification);
			string[] filterList;
			using (new PerformanceTimer(nameof(rawFile.GetAutoFilters), string.Empty, s_PerformanceLog))
			{
				filterList = rawFile.GetAutoFilters();
			}

			if (filterList != null)
			{
				return filterList;
			}

			return new string[0];
		}

		/// <summary>
		/// Gets the single instrument information.
		/// </summary>
		/// <param name="rawFile">The raw file.</param>
		/// <param name="deviceIdentification">The device identification.</param>
		/// <returns></returns>
		public static InstrumentInformation GetSingleInstrumentInformation(IRawData rawFile,
			DeviceIdentification deviceIdentification)
		{
			SelectInstrument(rawFile, deviceIdentification);
			using (new PerformanceTimer(nameof(GetSingleInstrumentInformation), string.Empty, s_PerformanceLog))
			{
				InstrumentData instrumentData = rawFile.GetInstrumentData();
				CmInstrumentData mappedInstrumentData = instrumentData.ConvertOutput();
				InstrumentInformation deviceInformation
					= new InstrumentInformation(deviceIdentification, mappedInstrumentData);

				var runHeader = rawFile.RunHeader;
				deviceInformation.RunHeader = runHeader.ConvertOutput();

				string[] autoFilters = null;
				// Auto filters and retention times are read only when the run holds at least one
				// scan. Otherwise both are left empty.
				if (runHeader.LastSpectrum >= runHeader.FirstSpectrum)
				{
					using (new PerformanceTimer(nameof(rawFile.GetAutoFilters), string.Empty, s_PerformanceLog))
					{
						autoFilters = rawFile.GetAutoFilters();
					}
				}

				if (autoFilters == null)
				{
					autoFilters = new string[] { };
				}

				deviceInformation.AutoFilters = (from filter in autoFilters
												 select filter).ToList();

				// retention times
				double[] retentionTimes;
				if (runHeader.LastSpectrum >= runHeader.FirstSpectrum)
				{
					// There is one retention time per scan. For example, scans 1 to 5 give 5
					// entries.
					retentionTimes = new double[runHeader.LastSpectrum - runHeader.FirstSpectrum + 1];
					int index = 0;
					for (int i = runHeader.FirstSpectrum; i <= runHeader.LastSpectrum; i++)
					{
						retentionTimes[index] = rawFile.RetentionTimeFromScanNumber(i);
						index++;
					}
				}
				else
				{
					retentionTimes = new double[] { };
				}

				deviceInformation.RetentionTimes = retentionTimes;

				// IsMCA reselects this same device, so the selection state stays unchanged.
				deviceInformation.IsMCA = IsMCA(rawFile, deviceIdentification);

				return deviceInformation;
			}
		}

		/// <summary>
		/// Searches all the MS detectors for a valid one.
		/// </summary>
		/// <param name="rawFile">The raw file.</param>
		/// <returns>The detector number of index-1 which is valid. Returns 1 in case there is no valid one at all.</returns>
		public static int? FindValidMSDetector(IRawData rawFile)
		{
			bool foundValidDetector;
			long detectorCount;
			int detectorIndex;

			using (new PerformanceTimer(nameof(FindValidMSDetector), string.Empty, s_PerformanceLog))
			{
				detectorCount = rawFile.GetInstrumentCountOfType(Device.MS);

				// No MS detector at all
				if (detectorCount <= 0)
				{
					return null;
				}

				// Check the data only for existence, not content
				foundValidDetector = false;
				for (detectorIndex = 1; detectorIndex <= detectorCount; detectorIndex++)
				{
					// This loop leaves the last MS detector it checked selected. Callers select a
					// device again before they read.
					rawFile.SelectInstrument(Device.MS, detectorIndex);

					if (ContainsValidRawData(rawFile))
					{
						foundValidDetector = true;
						break;
					}
				}
			}

			if (!foundValidDetector)
			{
				// No valid detector were found, as none had valid ms data. Return default 1.
				return 1;
			}

			return detectorIndex;
		}

		/// <summary>
		/// Determines whether a RAW file contains any valid MS data
		/// </summary>
		/// <param name="rawFile"></param>
		/// <returns>true if the file holds valid raw data, false otherwise</returns>
		private static bool ContainsValidRawData(IRawData rawFile)
		{
			var runHeader = rawFile.RunHeader;

			// starline instruments do not have MS devices
			// if none found, report it as no MS data, then
			// user can create empty methods for starline
			if (runHeader.FirstSpectrum > 1 || runHeader.LastSpectrum < 1)
			{
				return false;
			}
			if (runHeader.StartTime >= 0
				&& runHeader.EndTime > 0
				&& runHeader.StartTime <= runHeader.EndTime)
			{
				double dMinMass = runHeader.LowMass;
				double dMaxMass = runHeader.HighMass;
				string[] autoFilters;
				using (new PerformanceTimer(nameof(rawFile.GetAutoFilters), string.Empty, s_PerformanceLog))
				{
					autoFilters = rawFile.GetAutoFilters();
				}

				// The detector also needs a non-negative, ordered mass range and at least one auto
				// filter.
				return (dMinMass >= 0
					&& dMaxMass >= 0
					&& dMinMass <= dMaxMass
					&& autoFilters != null
					&& autoFilters.Length > 0);
			}

			return false;
		}

		public static RawFileAdapter OpenFile(string absoluteFilePath)
		{
			RawFile dataStream;
			using (new PerformanceTimer(nameof(OpenFile), absoluteFilePath, s_PerformanceLog))
			{
				try
				{
					dataStream = new RawFile(absoluteFilePath);
				}
				catch (Exception exc)
				{
					s_Log.Fatal(string.Empty, exc);
					throw new RawDataException(exc.Message);
				}

				if (dataStream.IsError || !dataStream.IsOpen)
				{
					var lastErrorCode = dataStream.ErrorCode;
					// Error code 50 gets its own message, the file-from-the-future resource; it is
					// thrown before the stream is closed.
					if (lastErrorCode == 50)
					{
						throw new RawDataException(String.Format(
							Properties.Resources.ERR_CANNOT_OPEN_MS_FILE_FUTURE,
							absoluteFilePath));
					}

					string lastErrorMessage = dataStream.ErrorMessage;
					// The message is read before Close, because the error state may not survive
					// closing.
					dataStream.Close();

					s_Log.ErrorFormat("failed to open raw file {0}. Code:{1} Message:{2}", absoluteFilePath, lastErrorCode, lastErrorMessage);
					throw new RawDataException(
						string.Format(Properties.Resources.ERR_CANNOT_OPEN_MS_FILE, absoluteFilePath, lastErrorCode));
				}
			}

			return new RawFileAdapter { DataStream = dataStream };
		}

		public static void RefreshViewOfFile(IRawData rawFile)
		{
			if (rawFile == null)
			{
				throw new ArgumentNullException("rawFile");
			}
			using (new PerformanceTimer(nameof(rawFile.RefreshViewOfFile), string.Empty, s_PerformanceLog))
			{
				rawFile.RefreshViewOfFile();
			}
		}

		/// <summary>
		/// Gets the matched statistics.
		/// </summary>
		/// <param name="scanStatistics">The scan statistics.</param>
		/// <param name="filter">The filter.</param>
		/// <param name="options">The options.</param>
		/// <returns></returns>
		private static List<ScanStatistics> GetMatchedStatistics(List<ScanStatistics> scanStatistics, string filter, MassOptions options)
		{
			if (string.IsNullOrEmpty(filter))
			{
				return scanStatistics;
			}

			var matches = new List<ScanStatistics>();

			// Master filter, to which we will match mask filters i.e. e.g. an entire partial match of filter " - c ESI Full ms [500.0000-1800.0000]" including filter with it will be an acceptable match.
			ScanDefinition masterFilter = ScanDefinition.FromString(filter);

			foreach (var entry in scanStatistics)
			{
				if (entry != null)
				{
					var toMatch = ScanDefinition.FromString(entry.ScanType);

					// A scan matches on an exact case-insensitive text match, or on a partial
					// match between the parsed filters.
					if (string.Equals(filter, entry.ScanType, StringComparison.OrdinalIgnoreCase) ||
						PartialMatch(masterFilter, toMatch, options))
					{
						matches.Add(entry);
					}
				}
			}

			return matches;
		}

		/// <summary>
		/// Partially matches the specified filter, masking the getCorrectClientFilter from the other list of filters to create a filter.
		/// Coming filter works as a master filter and mask is applied to that.
		/// If less filters are specified, then only correct filter (in numerical order) are used to do the partial match.
		/// </summary>
		/// <param name="filter">The filter.</param>
		/// <param name="otherFilter">The other filter.</param>
		/// <param name="options">The options.</param>
		/// <returns>Boolean indicating if it match or not</returns>
		private static bool PartialMatch(ScanDefinition filter, ScanDefinition otherFilter, MassOptions options)
		{
			if (filter == null || otherFilter == null)
			{
				return false;
			}

			var filterStrings = filter.ToTokens();
			var otherFilterStrings = otherFilter.ToTokens();

			// Whichever filter has fewer tokens acts as the mask, so a short filter can match a
			// longer, more specific one.
			if (filterStrings.Length >= otherFilterStrings.Length)
			{
				// Try to match otherFilter (as the "mask") to a filter from the master filter
				return otherFilter.Match(filter, options);
			}
			else
			{
				return filter.Match(otherFilter, options);
			}
		}

		/// <summary>
		/// Extracts the average scan.
		/// </summary>
		/// <param name="rawFile">The raw file.</param>
		/// <param name="scanStatistics">The scan statistics.</param>
		/// <param name="delayTime">the delay time</param>
		/// <returns></returns>
		private static Scan ExtractAverageScan(IRawData rawFile, List<ScanStatistics> scanStatistics, double delayTime)
		{
			// Reference and exception data are switched on for this raw file before averaging, and
			// the setting stays on afterwards.
			rawFile.IncludeReferenceAndExceptionData = true;
			// The Boolean and the 20 are passed as they stand to ScanAverager.FromFile.
			IScanAverage summer = ScanAverager.FromFile(rawFile, false, 20);
			summer.FtOptions = new FtAverageOptions
			{
				MaxChargeDeterminations = 500,
				MergeInParallel = false,
				MaxScansMerged = 10,
				MergeTaskBatching = 2
			};
			foreach (ScanStatistics scanStatistic in scanStatistics)
			{
				// This shifts StartTime on the caller's statistics objects. Calling again with the
				// same objects subtracts the delay a second time.
				scanStatistic.StartTime -= delayTime;
			}
			Scan scan = summer.AverageSpectra(scanStatistics);
			return scan;
		}
	}
}
