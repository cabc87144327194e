using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.DataPointTransformations;
using Mivotor.Chromeleon.Evaluation.Chromatogram.Cache;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased.SignalProcessing;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased
{
	/// <summary>
	/// This class stores the intermediate result of Cobra, including what's used to generate the peaks and peak groups.  
	/// The result may also be cached.  The cached result, combine with a set of new smart detection parameters gives 
	/// Cobra enough information to recompute the peaks evaluation.
	/// </summary>
	internal class PeakDetectionResult
	{
		private readonly ChromatogramModel m_ChromatogramModel;
        private readonly DetectionParameterSignals m_DetectionParameterSignals;
		private readonly AlgorithmVersion<CobraFix> m_AlgorithmVersion;
        private readonly PeakGroupingRanges m_PeakGroupingRanges;

        /// <summary>
		/// The set of peaks found by the detection.
		/// </summary>
		public IList<IPeak> Peaks
		{
			get { return m_ChromatogramModel.Peaks; }
		}

		/// <summary>
		/// The set of baselines found by the detection.
		/// </summary>
		public BaselineList Baselines
		{
			get { return m_ChromatogramModel.Baselines; }
		}

		/// <summary>
        /// The noise estimation, based on curvature of the saved baselines.
        /// </summary>
        public NoiseEstimation BaselineCurvatureNoiseEstimation { get; internal set; }

        public DetectionParameterSignals DetectionParameterSignals
        {
            get { return m_DetectionParameterSignals; }
        }

		public ChromatogramModel ChromatogramModel
		{
			get { return m_ChromatogramModel; }
		}

        public LowCurvatureBaselines LowCurvatureBaselines { get; set; }

        public IList<double> ForcedBaselinePoints
        {
            get;
            private set;
        }

		/// <summary>
		/// The set of peak groups found by the detection.
		/// </summary>
		public PeakGroupList Groups
		{
			get { return m_Groups; }
		}

		/// <summary>
		/// The x value of the data point where noise determination (calculation of RMSE) started.
		/// </summary>
		public double NoiseDeterminationRangeStartTime { get; set; }

		/// <summary>
		/// The x value of the data point where noise determination (calculation of RMSE) ended.
		/// </summary>
		public double NoiseDeterminationRangeEndTime { get; set; }

		/// <summary>
		/// The noise level actually used for the peak search.
		/// </summary>
		public double NoiseLevelUsedForSearch { get; set; }

		/// <summary>
		/// The smoothing filter width actually used for the peak search.
		/// </summary>
		public double EffectiveSmoothingFilterWidth
        {
		    get { return m_DetectionParameterSignals.MinPeakArea.AbsoluteMinimumPeakWidth; }
            private set { m_DetectionParameterSignals.MinPeakArea.AbsoluteMinimumPeakWidth = value; }
        }

        /// <summary>
        /// Whether or not the smoothing filter (filter for the first derivative) required a resampled baseline
        /// or whether it could be applied directly to the original signal.
        /// </summary>
        public bool RequiresResampling => m_DerivativeParameters.RequiresResampling;

        public TangentialBaselineEstimator TangentialBaselineEstimator { get; internal set; }

        public PeakGroupingRanges PeakGroupingRanges => m_PeakGroupingRanges;

        /// <summary>
		/// Returns true if the processing method defines a component type for any component of the channel.
		/// </summary>
		public bool ProcessingMethodForcesPeakTypes { get; private set; }

		/// <summary>
		/// Returns the list of components of the channel.
		/// </summary>
		public IList<IComponent> ActiveComponents
		{
			get
			{
				return ProcessingMethodExtensions.GetComponentsOfChannel(m_ChromatogramModel.ProcessingMethod, m_ChromatogramModel.Channel).ToList<IComponent>();
			}
		}

        /// <summary>
        /// Returns the version number of the algorithm.
        /// </summary>
        public AlgorithmVersion<CobraFix> AlgorithmVersion => m_AlgorithmVersion;

		/// <summary>
		/// The set of peaks for which identification as a rider peak of its peak group is disabled.
		/// </summary>
		public HashSet<Peak> DisabledRiderIdentification => m_DisabledRiderIdentification;

        /// <summary>
        /// Private setter for just the sake of consistency in this class.
        /// </summary>
        public DerivativeParameters DerivativeParameters
        {
            get { return m_DerivativeParameters; }
            private set { m_DerivativeParameters = value; }
        }

        public IDerivatives Derivatives { get; set; }

        public ISignalReader RawSignal => m_ChromatogramModel.SignalReader;

        #region private list

        private DerivativeParameters m_DerivativeParameters;
		private PeakGroupList m_Groups;
		private readonly HashSet<Peak> m_DisabledRiderIdentification = new HashSet<Peak>();

        #endregion

        public PeakDetectionResult(ChromatogramModel model, IList<ISmartDetectionSetting> detectionSettings)
		{
			m_ChromatogramModel = model;

			// The field is assigned before the null check, but the constructor throws anyway, so a
			// null model never yields an instance.
			if (model == null)
			{
				throw new ArgumentNullException("model");
			}

			if (detectionSettings == null)
			{
				throw new ArgumentNullException("detectionSettings");
			}

			DetectionParametersLocation parameterLocation = DetectionParametersLocation.GetLocation(model);
			if (parameterLocation.Algorithm != DetectionAlgorithmMode.Smart)
			{
				throw new ArgumentException(Resources.ErrorCobraNotEnabled);
			}

			m_AlgorithmVersion = Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.AlgorithmVersion.GetCobraVersion(model.ProcessingMethod);
			ISmartDetection smartDetection = parameterLocation.GetSmartDetection(model.ProcessingMethod);
            m_DetectionParameterSignals = new DetectionParameterSignals();
			m_DetectionParameterSignals.SetFromDetectionSettings(m_AlgorithmVersion, model.SignalReader, smartDetection, detectionSettings);
            // PeakGroupingRanges is only built under this fix and stays null otherwise;
            // InitializeForcedBaselinePoints reads it only in that same case.
            if (m_AlgorithmVersion.Contains(CobraFix.CM7_12280_ConsiderPeakGroupEndMode))
            {
                m_PeakGroupingRanges = new PeakGroupingRanges(detectionSettings);
            }
			m_Groups = new PeakGroupList(this);

			// Peak types count as forced when any component of the channel has a known type; a
			// channel with no components gives false.
			ProcessingMethodForcesPeakTypes = ActiveComponents.Any(c => c.ComponentType != ComponentType.Unknown);
		}

		public PeakDetectionResult(ChromatogramModel model, IList<ISmartDetectionSetting> detectionSettings, PeakDetectionIntermediateResults source)
			: this(model, detectionSettings)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}

			NoiseDeterminationRangeStartTime = source.NoiseDeterminationRangeStartTime;
			NoiseDeterminationRangeEndTime = source.NoiseDeterminationRangeEndTime;
            // The cached noise estimates are added to the ones already set from the detection
            // settings rather than replacing them.
            DetectionParameterSignals.SignalNoise.Add(source.DetectionParameterSignals.SignalNoise);
		    BaselineCurvatureNoiseEstimation = source.BaselineCurvatureNoiseEstimation;
			m_DerivativeParameters = new DerivativeParameters(source.DerivativeParameters);
            // Derivatives are restored from the cached parameters without calling
            // ComputeDerivativeParameters, so the automatic parameter cache is not consulted here.
            Derivatives = DerivativeParameters.RestoreDerivatives(AlgorithmVersion, model.SignalReader, false, DetectionParameterSignals.NoiseLevel);
        }

		/// <summary>
		/// Removes peak, including the riders associated with it from the results set.
		/// </summary>
		/// <param name="peaks">List of peaks </param>
		public void RemoveMany(IList<Peak> peaks)
		{
			// Riders are removed before main peaks, because removing a main peak also removes its
			// riders, and those riders must no longer be in the group when that happens.
			foreach (Peak peak in peaks.Where(p=>p.IsRider))
			{
				Remove(peak);
			}

			foreach (Peak peak in peaks.Where(p=>!p.IsRider))
			{
				Remove(peak);
			}
		}

		/// <summary>
		/// Removes a peak from the results set.
		/// </summary>
		/// <param name="peak">The peak to remove</param>
		public void Remove(Peak peak)
		{
			// A main peak's riders are found through its group and removed first, so no rider is
			// left pointing at a removed main peak.
			if (!peak.IsRider)
			{
				// remove riders first
				PeakGroup group = Groups[peak];
			    // The riders are copied into a new list because removing them changes the group
			    // being enumerated.
			    List<Peak> riders = new List<Peak>(PeakListHelper.GetRiders<Peak>(group, peak));

                RemoveMany(riders);
			}

			Peaks.Remove(peak); // Result knows all final Peaks. This list is used for limit check and storing into digestions.
			Groups.Remove(peak); // WordWise knows all Peaks and therefore also peaks while detection.
		}

		/// <summary>
		/// Adds a peak to the results set.
		/// </summary>
		/// <param name="peak">The peak to add, must be a main peak</param>
		public void Add(Peak peak)
		{
			Peaks.Add (peak);
			Groups.CreateGroup (peak);
		}

        internal void Add(Peak peak, bool canMergeWithPreviousPeak, bool canMergeWithNextPeak) {
            Peaks.Add (peak);
            Groups.CreateGroup (peak, canMergeWithPreviousPeak, canMergeWithNextPeak);
	    }

		/// <summary>
		/// Makes a main peak a rider of another main peak.
		/// </summary>
		/// <param name="mainPeak">The main peak.</param>
		/// <param name="riderPeak">The rider peak.</param>
		public void ChangeToRider(Peak mainPeak, Peak riderPeak)
		{
			Groups.ChangeToRider(mainPeak, riderPeak);
		}

	    public void ComputeDerivativeParameters(Configuration configuration)
	    {
	        // A smoothing filter width of -1 means automatic, in which case the derived parameters
	        // are cached on the chromatogram model and reused while the cache is valid for this
	        // configuration, version and signal.
	        if (Accuracy.EpsilonEquals(DetectionParameterSignals.SmoothingFilterWidth, -1d)) // 'Auto' case
	        {
	            ISignalReader signal = RawSignal;
	            CobraCacheData cache = ChromatogramModel.CobraCacheData;
	            if (cache != null && cache.AreAutoDerivativeParametersValid(configuration, AlgorithmVersion.Version, signal))
	            {
	                m_DerivativeParameters = cache.AutoDerivativeParameters;
	            }
	            else
	            {
	                // A cache is created on first use so that the next run with the same inputs
	                // can skip recomputing the automatic parameters.
	                if (cache == null)
	                {
	                    cache = new CobraCacheData();
	                    ChromatogramModel.CobraCacheData = cache;
	                }
	                m_DerivativeParameters = new DerivativeParameters(-1d, AlgorithmVersion,
	                    configuration, signal);
	                cache.SetAutoDerivativeParameters(configuration, AlgorithmVersion.Version, signal,
	                    m_DerivativeParameters);
	            }
	        }
	        else
	        {
	            m_DerivativeParameters = new DerivativeParameters(DetectionParameterSignals.SmoothingFilterWidth,
	                AlgorithmVersion, configuration, RawSignal);
	        }
	        // Writes the effective width back into MinPeakArea.AbsoluteMinimumPeakWidth, which is
	        // where EffectiveSmoothingFilterWidth is stored.
	        EffectiveSmoothingFilterWidth = m_DerivativeParameters.EffectiveCurvatureFilterWidth;
	    }

        public void InitializeDerivatives(Configuration configuration)
        {
            ComputeDerivativeParameters(configuration);
            // Derivative parameters must be computed before the derivatives are restored from
            // them.
            Derivatives = DerivativeParameters.RestoreDerivatives(AlgorithmVersion, RawSignal, false, DetectionParameterSignals.NoiseLevel);
        }

        /// <summary>
        /// Adds the point at index when its x equals the setting time or detection is active there.
        /// Returns true only when the point lies inside the signal and was not added, which tells
        /// the caller to try the neighbouring point; an index out of range returns false.
        /// </summary>
        private bool AddForcedBaselinePointIfDetecting(IDataPointList signal, int index, double time, HashSet<double> forcedPoints)
        {
            if (index >= 0 && index < signal.Count)
            {
                DataPoint point = signal[index];
                double x = point.X;
                bool result = time == x || DetectionParameterSignals.IsDetecting.At(x);
                if (result)
                {
                    forcedPoints.Add(signal[index].X);
                }
                return !result;
            }
            return false;
        }


        public void InitializeForcedBaselinePoints(IEnumerable<ISmartDetectionSetting> sortedDetectionSettings)
        {
            IDataPointList signal = Derivatives.Signal;
            // A set, so a time forced by several settings is stored once; the result is sorted at
            // the end, which makes the set's own ordering irrelevant.
            HashSet<double> forcedPoints = new HashSet<double>();
            Grouping current = Grouping.Off;
            // Tracks the previous inhibit state so that only a change between enabled and disabled
            // adds a point; repeated settings with the same state add nothing.
            bool lastEnable = true;
            // With this fix grouping is taken from the PeakGroupingRanges built in the
            // constructor, so the GroupingOn and GroupingMode settings below are skipped and the
            // ranges are read after the loop instead.
            bool ignoreGroupingParameters = AlgorithmVersion.Contains(CobraFix.CM7_12280_ConsiderPeakGroupEndMode);
            foreach (ISmartDetectionSetting setting in sortedDetectionSettings)
            {
                switch (setting.ParameterName)
                {
                    case SmartDetectionParameterName.Manual:
                    {
                        forcedPoints.Add(GetRetentionTimeOnSignal(setting));
                    }
                    break;
                    case SmartDetectionParameterName.PeakDetection://ignore peak detection setting
                        break;
                    case SmartDetectionParameterName.Enable:
                        if (AlgorithmVersion.Contains(CobraFix.CM7_16199_RespectInhibitIntegrationWhenMergingPeaks))
                        {
                            // A parameter value below 0.5, or a missing value, counts as enabled;
                            // for example 1 means inhibited and 0 means enabled.
                            bool enable = (setting.ParameterValue.Value ?? 0d) < 0.5;
                            if(lastEnable != enable)
                            {
                                double value = setting.RetentionTime.Value ?? 0d;
                                if (AlgorithmVersion.Contains(CobraFix.CM7_20522_UsePeakCenterForSkimmingGroups))
                                {
                                    // Only times strictly inside the signal's x range are used, so
                                    // a change at or beyond the first or last point adds no forced
                                    // point.
                                    if(signal.Count > 0)
                                    {
                                        if(value > signal[0].X)
                                        {
                                            if (value < signal[signal.Count - 1].X)
                                            {
                                                if (enable) //disable to enable. disable is skimming, need to include peak center.
                                                {
                                                    int index = signal.IndexAtOrAfter(value);

                                                    // A second point is tried only when the first one
                                                    // did not match the setting time and the signal is
                                                    // not detecting there; this keeps the point next to
                                                    // the peak center in the baseline.
                                                    if(AddForcedBaselinePointIfDetecting(signal, index, value, forcedPoints))
                                                    {
                                                        AddForcedBaselinePointIfDetecting(signal, index + 1, value, forcedPoints);
                                                    }
                                                }
                                                else //enable to disable. enable is merge, need to include only point before preak center.
                                                {
                                                    int index = signal.IndexAtOrBefore(value);
                                                    if(AddForcedBaselinePointIfDetecting(signal, index, value, forcedPoints))
                                                    {
                                                        AddForcedBaselinePointIfDetecting(signal, index - 1, value, forcedPoints);
                                                    }
                                                }
                                            }
                                        }
                                    }

                                }
                                else
                                {
                                    // Without the peak center fix, a change to disabled snaps
                                    // forward to the point at or after the time and a change to
                                    // enabled snaps back to the point at or before it; -1 means
                                    // the time falls outside the signal.
                                    int index = GetIndex(signal, value, lastEnable);
                                    if (index != -1)
                                    {
                                        forcedPoints.Add(signal[index].X);
                                    }
                                }

                                lastEnable = enable;
                            }
                        }

                        break;
                    case SmartDetectionParameterName.GroupingOn:
                    {
                        if(!ignoreGroupingParameters)
                        {
                            // Turning grouping on ends a fixed grouping section, so its time
                            // becomes a forced baseline point; it ends an auto section without
                            // adding one.
                            if (current == Grouping.Fixed)
                            {
                                forcedPoints.Add(GetRetentionTimeOnSignal(setting));
                            }
                            current = Grouping.Off;
                        }
                    }
                    break;
                    case SmartDetectionParameterName.GroupingMode:
                    {
                        if(!ignoreGroupingParameters)
                        {
                            // A zero or missing value means Auto, anything else Fixed; a point is
                            // forced only when the mode enters or leaves Fixed, and a switch
                            // between Off and Auto adds none.
                            Grouping next = Accuracy.IsEpsilonZero(setting.ParameterValue.Value ?? 0d) ? Grouping.Auto : Grouping.Fixed;
                            if (((current != Grouping.Fixed) && (next == Grouping.Fixed)) || ((current == Grouping.Fixed) && (next != Grouping.Fixed)))
                            {
                                forcedPoints.Add(GetRetentionTimeOnSignal(setting));
                            }
                            current = next;
                        }
                    }
                    break;
                }
            }

            if(ignoreGroupingParameters)
            {
                foreach (PeakGroupingRange range in PeakGroupingRanges)
                {
                    if (range.StartMode == Grouping.Fixed)
                    {
                        // The start of a fixed range snaps forward (before is false) and the end
                        // snaps backward, so both points lie within the range; a time outside the
                        // signal gives -1 and is skipped.
                        int index = GetIndex(signal, range.StartTime, false);
                        if (index != -1)
                        {
                            forcedPoints.Add(signal[index].X);
                        }
                    }
                    if (range.EndMode == Grouping.Fixed)
                    {
                        int index = GetIndex(signal, range.EndTime, true);
                        if (index != -1)
                        {
                            forcedPoints.Add(signal[index].X);
                        }
                    }
                }
            }

            {
                List<double> sortedForcedPoints = new List<double>(forcedPoints);
                sortedForcedPoints.Sort();
                ForcedBaselinePoints = sortedForcedPoints;
            }
        }

        /// <summary>
        /// Returns -1 for an empty list, for a backward search before the first x, and for a
        /// forward search after the last x. Otherwise the result comes from IndexAtOrBefore or
        /// IndexAtOrAfter.
        /// </summary>
        internal static int GetIndex(IDataPointList points, double retentionTime, bool before)
        {
            if (points.Count > 0)
            {
                if (before && retentionTime >= points[0].X)
                {
                    return points.IndexAtOrBefore(retentionTime);
                }

                if (!before && retentionTime <= points[points.Count - 1].X)
                {
                    return points.IndexAtOrAfter(retentionTime);
                }
            }

            return -1;
        }

        private double GetRetentionTimeOnSignal(ISmartDetectionSetting setting)
        {
            double retentionTime = setting.RetentionTime.Value ?? 0d;
            // Snaps the setting time to the x of the nearest derivative signal point, so forced
            // points always match signal x values exactly; a missing time is read as 0.
            int index = DataPointListUtilities.IndexOfNearestPointAlongX(Derivatives.Signal, retentionTime);
            return Derivatives.Signal[index].X;
        }
	}
}
