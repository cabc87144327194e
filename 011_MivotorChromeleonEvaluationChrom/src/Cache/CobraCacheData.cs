using System;
using System.IO;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Chromatogram.DependencyMonitoring;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.Cache
{
	/// <summary>
	/// Caches automatically chosen derivative parameters and baseline noise range for one signal,
	/// keyed by Cobra version and signal properties.
	/// </summary>
	internal class CobraCacheData
	{
		#region private properties
		private Version CobraVersion { get; set; }
		private double DelayTime { get; set; }
		private byte[] BlankRunHash { get; set; }
		private double LastDataPointTime { get; set; }
		#endregion

		/// <summary>
		/// Returns true, iff the specified signal corresponds to DelayTime, BlankRunHash, FirstDataPointTime and LastDataPointTime
		/// </summary>
		/// <param name="signalReader">The signal to check</param>
		/// <returns>True, iff signal corresponds to this object</returns>
		private bool IsSignalValid(ISignalReader signalReader)
		{
			// The signal matches only if delay time, blank run hash and the first and last data
			// point times all agree, with floating values compared within an epsilon.
			return Accuracy.EpsilonEquals(GetDelayTime(signalReader), DelayTime)
						 && ArrayEquals(BlankRunHash, GetBlankRunHash(signalReader))
						 && Accuracy.EpsilonEquals(LastDataPointTime, GetLastDataPointTime(signalReader))
						 && Accuracy.EpsilonEquals(FirstDataPointTime, GetFirstDataPointTime(signalReader));
		}

		#region tools

		//System.Linq.Enumerable.SequenceEqual doesn't work for arrays that first have to be cast to byte[], since the
		//byte[] type is only known at run time, therefore I implemented ArrayEquals.
		private static bool ArrayEquals(byte[] array1, byte[] array2)
		{
			// Two null hashes count as equal, so signals without a blank run match each other.
			if (array1 == null && array2 == null) return true;
			if (array1 == null || array2 == null) return false;

			if (array1.Length != array2.Length) return false;
			for (int i = 0; i < array1.Length; i++)
			{
				if (array1[i] != array2[i]) return false;
			}
			return true;
		}

		private static double GetDelayTime(ISignalReader signalReader)
		{
			var chromatogramReader = signalReader as ChromatogramSignalReader;
			
			// workaround for Peak Mapper
			return chromatogramReader == null ? 0 : chromatogramReader.DelayTime;
		}

		private static byte[] GetBlankRunHash(ISignalReader signalReader)
		{
			var chromatogramReader = signalReader as ChromatogramSignalReader;
			if (chromatogramReader != null)
			{
				// The blank run hash uses the initial hash algorithm version so that stored hashes
				// stay comparable.
				var hashWriter = new HashWriter(DependencyHashProvider.InitialHashAlgorithmVersion);
				DependencyHashProvider.WriteSignalHash(hashWriter, chromatogramReader.BlankRunSignal);
				var hash = hashWriter.GetHash();

				return hash.Bytes;
			}

			return null;
		}

		private static double GetLastDataPointTime(ISignalReader signalReader)
		{
			// An empty or null signal reports time 0 for its first and last points.
			if (signalReader != null && signalReader.Count > 0)
			{
				return signalReader[(signalReader.Count - 1)].X;
			}

			return 0;
		}

		private static double GetFirstDataPointTime(ISignalReader signalReader)
		{
			if (signalReader != null && signalReader.Count > 0)
			{
				return signalReader[0].X;
			}

			return 0;
		}

		private void SetSignalData(ISignalReader reader)
		{
			DelayTime = GetDelayTime(reader);
			BlankRunHash = GetBlankRunHash(reader);
			LastDataPointTime = GetLastDataPointTime(reader);
			FirstDataPointTime = GetFirstDataPointTime(reader);
		}
		#endregion

		#region baseline noise range properties

		#region non-deserialized caching properties
		private int SavitzkyGolayMaximumNumberOfPoints { get; set; }
		private double SavitzkyGolayWidthFactorCurvature { get; set; }
		private double SavitzkyGolayWidthFactorSlope { get; set; }
		private double SavitzkyGolayWidthFactorSmooth { get; set; }
		private int SavitzkyGolayPolynomialDegree { get; set; }
		#endregion

		#region auto derivative parameters

		/// <summary>
		/// Stores auto derivative parameters that were automatically chosen for a certain algorithmVersion and signal
		/// </summary>
		public DerivativeParameters AutoDerivativeParameters { get; private set; }

		#endregion

		#region baseline noise range properties

		public double FirstDataPointTime { get; private set; }

		#endregion

		#region auto derivative parameters

		/// <summary>
		/// True, iff AutoDerivativeParameters, CobraVersion, FirstDataPointTime, LastDataPointTime match the parameters, and
		/// SavitzkyGolayWidthFactorSmooth, SavitzkyGolayWidthFactorSlope, SavitzkyGolayWidthFactorCurvature 
		/// and SavitzkyGolayMaximumNumberOfPoints match the corresponding values in configuration
		/// </summary>
		/// <param name="configuration">The configuration to check for validity</param>
		/// <param name="algorithmVersion">The algorithmVersion to check for validity</param>
		/// <param name="signalReader">The signalReader specifying the signal to check</param>
		/// <returns>True, iff AutoDerivativeParameters, CobraVersion, FirstDataPointTime, LastDataPointTime, SavitzkyGolayWidthFactorSmooth,
		/// SavitzkyGolayWidthFactorSlope, SavitzkyGolayWidthFactorCurvature and SavitzkyGolayMaximumNumberOfPoints are valid for 
		/// the provided parameters</returns>
		public bool AreAutoDerivativeParametersValid(Configuration configuration, Version algorithmVersion, ISignalReader signalReader)
		{
			// Besides the signal and version, the Savitzky-Golay settings must match exactly for
			// integers and within epsilon for factors, otherwise the cached parameters are stale.
			return AutoDerivativeParameters != null
						 && CobraVersion != null
						 && IsSignalValid(signalReader)
						 && configuration.SavitzkyGolayMaximumNumberOfPoints == SavitzkyGolayMaximumNumberOfPoints
						 && configuration.SavitzkyGolayPolynomialDegree == SavitzkyGolayPolynomialDegree
						 && Accuracy.EpsilonEquals(configuration.SavitzkyGolayWidthFactorCurvature, SavitzkyGolayWidthFactorCurvature)
						 && Accuracy.EpsilonEquals(configuration.SavitzkyGolayWidthFactorSlope, SavitzkyGolayWidthFactorSlope)
						 && Accuracy.EpsilonEquals(configuration.SavitzkyGolayWidthFactorSmooth, SavitzkyGolayWidthFactorSmooth)
						 && algorithmVersion.Equals(CobraVersion);
		}

		/// <summary>
		/// Stores the specified automatically chosen DerivativeParameters as well as the CobraVersion in this CacheEntry.
		/// </summary>
		/// <param name="configuration">This configuration specifies the derivative configuration in effect when the automatically chosen derivef parameters have been retrieved.</param>
		/// <param name="cobraVersion">The cobra version to store in the CacheData</param>
		/// <param name="signalReader">The signal reader specifiyng the signal for which the derivative parameters have been chosen</param>
		/// <param name="derivativeParameters">The derivative parameters to store in the CacheData</param>
		public void SetAutoDerivativeParameters(Configuration configuration, Version cobraVersion, ISignalReader signalReader, DerivativeParameters derivativeParameters)
		{
			// A new version or signal makes the noise range stale, because it belongs to the old
			// key.
			if (CobraVersion != cobraVersion)
			{
				CobraVersion = cobraVersion;
				InvalidateAutoBaselineNoiseRange();
			}

			// The stored signal data is replaced only when it differs, and the dependent range is
			// dropped along with it.
			if (!IsSignalValid(signalReader))
			{
				SetSignalData(signalReader);
				InvalidateAutoBaselineNoiseRange();
			}

			AutoDerivativeParameters = derivativeParameters;

			// cache some values
			SavitzkyGolayWidthFactorSmooth = configuration.SavitzkyGolayWidthFactorSmooth;
			SavitzkyGolayWidthFactorSlope = configuration.SavitzkyGolayWidthFactorSlope;
			SavitzkyGolayWidthFactorCurvature = configuration.SavitzkyGolayWidthFactorCurvature;
			SavitzkyGolayMaximumNumberOfPoints = configuration.SavitzkyGolayMaximumNumberOfPoints;
			SavitzkyGolayPolynomialDegree = configuration.SavitzkyGolayPolynomialDegree;
		}

		public void InvalidateAutoDerivativeParameters()
		{
			AutoDerivativeParameters = null;
		}

		#endregion

		#region baseline noise range properties

		#region properties that are not deserialized, but stored for caching
		private double EffectiveSmoothingFilterWidth { get; set; }
		private double SearchRank { get; set; }
		#endregion

		/// <summary>
		/// Time range selected for baseline noise estimation, look in curvature based documentation for definition of the rule.
		/// Could be null, if it is not valid for certain reason. Use IsValid to check it, if AutoBaselineNoiseRangeStart could be used safely.
		/// </summary>
		public double? AutoBaselineNoiseRangeStart { get; private set; }

		/// <summary>
		/// Time range selected for baseline noise estimation, look in curvature based documentation for definition of the rule.
		/// Could be null, if it is not valid for certain reason. Use IsValid to check it, if AutoBaselineNoiseRangeEnd could be used safely.
		/// </summary>
		public double? AutoBaselineNoiseRangeEnd { get; private set; }

		/// <summary>
		/// The noise level, which was used for search of the points satisfying AutoBaselineNoiseRange criteria.
		/// Stored to prevent data inconsistency, because the parameter depend on it.
		/// </summary>
		public double NoiseLevelUsedForSearch { get; private set; }

		#endregion

		#region protocol implementation
		/// <summary>
		/// True if CobraVersion and EffectiveSmoothLength are the same as the current ones.
		/// It is enough to check, because all other values depends on signal only, which
		/// is checked in another check and will reset those values, if the signal is not the same.
		/// </summary>
		/// <param name="algorithmVersion">The algorithmVersion to check</param>
		/// <param name="effectiveSmoothingFilterWidth">The current effectiveSmoothingFilterWidth</param>
		/// <param name="searchRank">The search rank to check.</param>
		/// <param name="signalReader">The signalReader specifying the signal to check</param>
		/// <returns>True, iff noise level and Cobra version are still actual</returns>
		public bool IsAutoBaselineNoiseRangeValid(Version algorithmVersion, double effectiveSmoothingFilterWidth, double searchRank, ISignalReader signalReader)
		{
			// The range stays valid only for the same version, signal, filter width and search
			// rank.
			return AutoBaselineNoiseRangeStart != null
				&& AutoBaselineNoiseRangeEnd != null
				&& algorithmVersion == CobraVersion
				&& IsSignalValid(signalReader)
				&& Accuracy.EpsilonEquals(effectiveSmoothingFilterWidth, EffectiveSmoothingFilterWidth)
				&& Accuracy.EpsilonEquals(searchRank, SearchRank);
		}

		/// <summary>
		/// Stores the auto baseline noise range in the cache.
		/// </summary>
		/// <param name="cobraVersion"></param>
		/// <param name="effectiveSmoothingFilterWidth">Region of effective smoothing - width in seconds of Savitzky-Golay filter for smoothing data</param>
		/// <param name="searchRank">The search rank</param>
		/// <param name="signalReader">The current signalReader specifying the signal for which the current range is estimated</param>
		/// <param name="rangeStartTime">time of begin of the auto baseline noise range</param>
		/// <param name="rangeEndTime">time of end of the auto baseline noise range</param>
		/// <param name="noiseLevelUsedForSearch">the curvature noise level, is needed to validate the baseline values</param>
		public void SetAutoBaselineNoiseRange(Version cobraVersion, double effectiveSmoothingFilterWidth, double searchRank, ISignalReader signalReader
			, double rangeStartTime, double rangeEndTime, double noiseLevelUsedForSearch)
		{
			// Mirrors SetAutoDerivativeParameters: when the shared key changes, the derivative
			// parameters that depend on it are dropped.
			if (CobraVersion != cobraVersion)
			{
				CobraVersion = cobraVersion;
				InvalidateAutoDerivativeParameters();
			}

			if (!IsSignalValid(signalReader))
			{
				SetSignalData(signalReader);
				InvalidateAutoDerivativeParameters();
			}

			EffectiveSmoothingFilterWidth = effectiveSmoothingFilterWidth;
			SearchRank = searchRank;
			AutoBaselineNoiseRangeStart = rangeStartTime;
			AutoBaselineNoiseRangeEnd = rangeEndTime;
			NoiseLevelUsedForSearch = noiseLevelUsedForSearch;
		}

		public void InvalidateAutoBaselineNoiseRange()
		{
			AutoBaselineNoiseRangeStart = null;
			AutoBaselineNoiseRangeEnd = null;
			// NoiseLevelUsedForSearch is reset to 0 along with the range, since it only has
			// meaning together with it.
			NoiseLevelUsedForSearch = 0;
		}
		#endregion
		#endregion

		#region Serialization

		/// <summary>
		/// The write order must match ReadFrom exactly: general dependencies, derivative
		/// parameters, then noise range.
		/// </summary>
		internal void WriteTo(BinaryWriter writer, Version formatVersion)
		{
			WriteGeneralDependencies(writer, formatVersion);

			// derivative parameters
			WriteAutoDerivativeParameters(writer);

			// baseline noise range parameters
			WriteAutoBaselineNoiseRange(writer);
		}

		internal void ReadFrom(BinaryReader reader, Version formatVersion)
		{
			ReadGeneralDependencies(reader, formatVersion);

			// derivative parameters
			ReadAutoDerivativeParameters(reader);

			// baseline noise range paramaters
			ReadAutoBaselineNoiseRange(reader);
		}

		private void WriteGeneralDependencies(BinaryWriter writer, Version formatVersion)
		{
			//cobra version
			BinaryChromatogramSerialization.WriteVersion(writer, CobraVersion);

			// delay time
			writer.Write(DelayTime);

			// hash of blank run
			if (BlankRunHash == null || BlankRunHash.Length == 0)
			{
				// Both a null hash and an empty hash are written as length 0, and they read back
				// as null.
				BinaryChromatogramSerialization.Write7BitEncodedInt(writer, 0);
			}
			else
			{
				BinaryChromatogramSerialization.Write7BitEncodedInt(writer, BlankRunHash.Length);
				writer.Write(BlankRunHash);
			}

			// Older formats have no first data point time, and the same version check guards the
			// read.
			if (formatVersion >= ChromatogramCacheData.FormatWithFullTimeRangeInCobraCacheData)
			{
				// fist data point time
				writer.Write(FirstDataPointTime);
			}

			// last data point time
			writer.Write(LastDataPointTime);

		}

		private void ReadGeneralDependencies(BinaryReader reader, Version formatVersion)
		{
			CobraVersion = BinaryChromatogramSerialization.ReadVersion(reader);

			DelayTime = reader.ReadDouble();

			var reservedArrayLength = BinaryChromatogramSerialization.Read7BitEncodedInt(reader);
			// Length 0 reads back as null, so an empty hash does not survive a round trip as an
			// empty array.
			BlankRunHash = reservedArrayLength != 0
				? reader.ReadBytes(reservedArrayLength)
				: null;

			// For older formats FirstDataPointTime keeps its current value, so signal checks may
			// fail until it is set again.
			if (formatVersion >= ChromatogramCacheData.FormatWithFullTimeRangeInCobraCacheData)
			{
				FirstDataPointTime = reader.ReadDouble();
			}

			LastDataPointTime = reader.ReadDouble();
		}

		private void WriteAutoDerivativeParameters(BinaryWriter writer)
		{
			// The boolean flag tells the reader whether the Savitzky-Golay settings and parameters
			// follow.
			writer.Write(AutoDerivativeParameters != null);

			if (AutoDerivativeParameters != null)
			{
				// Field order must match ReadAutoDerivativeParameters: degree, maximum points,
				// then smooth, slope and curvature factors.
				writer.Write(SavitzkyGolayPolynomialDegree);
				writer.Write(SavitzkyGolayMaximumNumberOfPoints);
				writer.Write(SavitzkyGolayWidthFactorSmooth);
				writer.Write(SavitzkyGolayWidthFactorSlope);
				writer.Write(SavitzkyGolayWidthFactorCurvature);
				AutoDerivativeParameters.WriteTo(writer);
			}
		}

		private void ReadAutoDerivativeParameters(BinaryReader reader)
		{
			var autoDerivativeParametersValid = reader.ReadBoolean();
			if (autoDerivativeParametersValid)
			{
				SavitzkyGolayPolynomialDegree = reader.ReadInt32();
				SavitzkyGolayMaximumNumberOfPoints = reader.ReadInt32();
				SavitzkyGolayWidthFactorSmooth = reader.ReadDouble();
				SavitzkyGolayWidthFactorSlope = reader.ReadDouble();
				SavitzkyGolayWidthFactorCurvature = reader.ReadDouble();
				AutoDerivativeParameters = new DerivativeParameters();
				AutoDerivativeParameters.ReadFrom(reader);
			}
		}

		private void WriteAutoBaselineNoiseRange(BinaryWriter writer)
		{
			// The range is written only when both ends are set, and NoiseLevelUsedForSearch is
			// stored with it.
			var autoNoiseRangeIsValid = AutoBaselineNoiseRangeStart != null && AutoBaselineNoiseRangeEnd != null;
			writer.Write(autoNoiseRangeIsValid);
			if (autoNoiseRangeIsValid)
			{
				writer.Write(EffectiveSmoothingFilterWidth);
				writer.Write(SearchRank);
				writer.Write(AutoBaselineNoiseRangeStart.Value);
				writer.Write(AutoBaselineNoiseRangeEnd.Value);
				writer.Write(NoiseLevelUsedForSearch);
			}
		}

		private void ReadAutoBaselineNoiseRange(BinaryReader reader)
		{
			var autoBaselineNoiseRangeIsValid = reader.ReadBoolean();
			if (autoBaselineNoiseRangeIsValid)
			{
				EffectiveSmoothingFilterWidth = reader.ReadDouble();
				SearchRank = reader.ReadDouble();
				AutoBaselineNoiseRangeStart = reader.ReadDouble();
				AutoBaselineNoiseRangeEnd = reader.ReadDouble();
				NoiseLevelUsedForSearch = reader.ReadDouble();
			}
		}

		#endregion
	}
}
