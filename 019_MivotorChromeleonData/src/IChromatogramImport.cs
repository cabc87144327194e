/*
 * Declares two contracts for bringing in externally evaluated chromatogram results.
 * IChromatogramImportData collects baselines, peaks, groups, calibration results, additional
 * metadata, version strings and a chromatogram URI. IChromatogramImport extends it with factories
 * for rider baselines, peak descriptions and calibration results. It also adds Commit, Fail with
 * an exception, and a switch for using Chromeleon processing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Brimerel.ImportFramework.BaseImportFramework.Interfaces;
using Brimerel.ImportFramework.BaseImportFramework;

namespace Mivotor.Chromeleon.Data
{
	public interface IChromatogramImport : IChromatogramImportData, IDisposable
	{
		/// <summary>
		/// Three overloads: one with no arguments, one taking start and end points, and one for a
		/// typed rider with a slope at each end.
		/// </summary>
		IRiderBaseline CreateRiderBaseline();
		IRiderBaseline CreateRiderBaseline(DataPoint start, DataPoint end);
		IRiderBaseline CreateRiderBaseline(RiderBaselineType type, DataPoint start, double startSlope, DataPoint end, double endSlope);

		IImportedPeakDescription CreatePeakDescription(DataPoint start, DataPoint end);
		void Commit();
		void Fail(Exception ex);
		void UseChromeleonProcessing(bool bUse);

		IChromatogramImportData ChromData { get; }
		IImportedCalibrationResult CreateCalibrationResult();
	}

	public interface IChromatogramImportData
	{
		/// <summary>
		/// A baseline can be given as a full point sequence or as start and end points, and
		/// RemoveBaseline accepts both of the same forms.
		/// </summary>
		void AddBaseline(IEnumerable<DataPoint> points);
		void AddBaseline(DataPoint startTime, DataPoint endTime);
		void AddPeak(IImportedPeakDescription description);
		void RemoveBaseline(IEnumerable<DataPoint> points);
		void RemoveBaseline(DataPoint startTime, DataPoint endTime);
		void RemovePeak(IImportedPeakDescription description);

		/// <summary>
		/// Gets the collection of values that were determined by evaluating the chromatogram.
		/// Chromaleon extracts specific metadata from the immported chromatogram and stores
		/// them in the data system as additional result values.
		/// </summary>
		IAdditionalValueMetaDataCollection AdditionalValueMetaData { get; }
		
		string ImporterVersion { get; set; }
		string FrameworkVersion { get; set; }
		Uri ChromUri { get; set; }
		IImportedChromResults ChromResults { get; }
		void AddGroup(string name, string calibrationReference);
		string AddCalibrationResult(IImportedCalibrationResult result);
	}
}
