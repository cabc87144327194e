/*
 * Holds the result of evaluating one chromatogram: peaks, baselines, manual and frozen component
 * assignments, five validity flags, the delay time and the blank-run injection time. A private
 * context object supplies the processing method, sample type, signal and raw signal reader. It is
 * either fixed at construction (StaticContext) or resolved from a chromatogram through a search
 * strategy on every access (ChromatogramModelContext). The chromatogram signal reader is held only
 * through a weak reference and, for chromatogram-backed models, is rebuilt from the raw reader
 * when it has been collected. Failures while reaching the context or building the reader are
 * stored in Error instead of being thrown. Serialization writes flags first and then writes peaks,
 * baselines, delay time and assignment lists depending on the manipulated, frozen and imported
 * state; reading mirrors this and can rebuild imported results through a ChromatogramUpdater.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Chromatogram.Cache;
using Mivotor.Chromeleon.Evaluation.Chromatogram.DependencyMonitoring;
using Mivotor.Chromeleon.Evaluation.Chromatogram.Implementation;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.RawData;
using Brimerel.ImportFramework.ResultsObjectModel;
using ISignal = Mivotor.Chromeleon.Data.ISignal;


namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
	/// <summary>
	/// Represents the result of processing a method on a chromatogram.
	/// This includes peaks, baselines, and manual component assigments.
	/// </summary>
	[CmDataContract(KnownTypes = "GetKnownTypes")]
	sealed internal class ChromatogramModel : ICmSerializable, ICmFormattedSerializable, ICmExtensibleDataObject, ICloneable
	{
		#region initialize
		/// <summary>
		/// Creates an empty model whose static context has no processing method, unknown sample
		/// type and no reader, so RawSignalReader and SignalMetadata yield null, and setting
		/// Chromatogram afterwards throws because a static context refuses redirection.
		/// </summary>
		public ChromatogramModel()
		{
			this.Initialize();

			m_Context = new StaticContext(null, SampleType.Unknown, null);
		}

		/// <summary>
		/// Builds a standalone model from a reader and a method; m_Chromatogram stays null, so the
		/// ChromatogramSignalReader getter will never rebuild a reader for this model.
		/// </summary>
		public ChromatogramModel(
			SampleType sampleType,
			ISignalReader signalReader,
			IProcessingMethod processingMethod)
		{
			if (signalReader == null)
			{
				throw new ArgumentNullException("signalReader");
			}

			if (processingMethod == null)
			{
				throw new ArgumentNullException("processingMethod");
			}

			// Initialize must run before any list is touched; every constructor calls it first so
			// Peaks, Baselines and both assignment lists are never null.
			this.Initialize();

			// The conversion can yield null, in which case delay time stays 0 and blank-run time
			// stays null, yet both validity flags below are still set to true.
			ChromatogramSignalReader chromSignalReader = ChromatogramSignalReader.ToChromatogramSignalReader(signalReader);
			// if this is a chromatogram signal we take the delay time and blank run injection time from it
			if (chromSignalReader != null)
			{
				m_DelayTime = chromSignalReader.DelayTime;
				m_BlankRunInjectionTime = chromSignalReader.BlankRunInjectionTime;
			}

			this.DelayTimeIsValid = true;
			this.BlankRunInjectionTimeIsValid = true;

			// The StaticContext keeps a strong reference to the reader, so the weak reference
			// stored on the next line stays reachable for as long as this context is in use.
			m_Context = new StaticContext(processingMethod, sampleType, chromSignalReader);
			this.ChromatogramSignalReader = chromSignalReader;
		}

		/// <summary>
		/// Chromatogram-backed model: method, sample type, signal and raw reader are looked up
		/// through the strategy on each access; a null strategy makes the context constructor
		/// throw, while a null chromatogram is not checked here.
		/// </summary>
		public ChromatogramModel(
			IUpdatableChromatogram chromatogram,
			IContextSearchStrategy contextSearchStrategy)
		{
			this.Initialize();

			m_Chromatogram = chromatogram;
			m_Context = new ChromatogramModelContext(chromatogram, contextSearchStrategy);
		}

		/// <summary>
		/// Same as the previous constructor, but the model starts with the given error already
		/// recorded in Error.
		/// </summary>
		public ChromatogramModel(
			IUpdatableChromatogram chromatogram,
			IContextSearchStrategy navigationStrategy,
			Exception error)
		{
			this.Initialize();

			m_Chromatogram = chromatogram;
			m_Context = new ChromatogramModelContext(chromatogram, navigationStrategy);
			this.Error = error;
		}

		/// <summary>
		/// Copy constructor: the peak, baseline and assignment lists are cloned, while the context
		/// object is shared by reference. Chromatogram, the weak reader reference,
		/// CobraIntermediateResults, CobraCacheData, BacklinkToData and
		/// AdditionalChromatogramValues are not copied, so the copy's Chromatogram is null while
		/// its context still resolves through the source's chromatogram.
		/// </summary>
		public ChromatogramModel(ChromatogramModel source, bool cloneComponentAssignments)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}

			this.Initialize();

			this.Baselines.AddMany(source.Baselines.CreateClones());
			this.Peaks.AddMany(source.Peaks.CreateClones());

			// When assignments are not kept, invalidation clears them on the freshly cloned peaks;
			// it must run after the peaks were added on the line above or it would clear nothing.
			if (cloneComponentAssignments)
			{
				this.ComponentAssignmentsAreValid = source.ComponentAssignmentsAreValid;
			}
			else
			{
				this.InvalidateComponentAssignments();
			}

			this.ManualComponentAssignments.AddMany(source.ManualComponentAssignments.CreateClones());
			this.FrozenComponentAssignments.AddMany(source.FrozenComponentAssignments.CreateClones());
			this.ManualAssignmentsHash = source.ManualAssignmentsHash;
			this.BlankRunInjectionTimeIsValid = source.BlankRunInjectionTimeIsValid;
			this.DelayTimeIsValid = source.DelayTimeIsValid;
			this.PrimaryResultsAreValid = source.PrimaryResultsAreValid;
			this.PeakListIsValid = source.PeakListIsValid;
			m_DelayTime = source.DelayTime;
			m_BlankRunInjectionTime = source.BlankRunInjectionTime;
			this.ManipulationInfo = source.ManipulationInfo;
			this.ManipulationHash = source.ManipulationHash;

			// BaselineOffsets is deep-copied through its copy constructor only when present;
			// otherwise it stays null.
			if (source.BaselineOffsets != null)
			{
				this.BaselineOffsets = new BaselineOffsets(source.BaselineOffsets);
			}

			m_HasFrozenResults = source.HasFrozenResults;
			m_Context = source.m_Context;
			// The error is carried over only when it is a PersistentException; any other error
			// becomes null in the copy.
			this.Error = source.Error as PersistentException;
			this.ImportType = source.ImportType;
			this.Imported = source.Imported;
		}

		#endregion

		#region properties

		// backlink from this readonly core object to the ChromatogramData object that it is part of.
		// used in ChromatogramData to get this object from a ChromatogramUpdater and similar scenarios
		internal ChromatogramData BacklinkToData { get; set; }

		internal BaselineOffsets BaselineOffsets { get; set; }

		internal Brimerel.ImportFramework.BaseImportFramework.Interfaces.IAdditionalValueCollection
			AdditionalChromatogramValues { get; set; }

		/// <summary>
		/// The setter stores the field first and then asks the context for a redirected copy; on a
		/// StaticContext that call throws InvalidOperationException with m_Chromatogram already
		/// changed.
		/// </summary>
		public IUpdatableChromatogram Chromatogram
		{
			get
			{
				return m_Chromatogram;
			}

			internal set
			{
				m_Chromatogram = value;
				m_Context = m_Context.CreateRedirectionToChromatogram(value);
			}
		}

		public string ChannelName
		{
			get
			{
				return this.Channel.ChannelName;
			}
		}

		/// <summary>
		/// Prefers the live signal; a StaticContext always reports a null Signal, so static models
		/// resolve the channel from signal metadata instead.
		/// </summary>
		public IChannel Channel
		{
			get
			{
				ISignal signal = m_Context.Signal;
				if (signal != null)
				{
					return ChromatogramHelper.GetChannel(signal, this.Chromatogram);
				}

				return ChromatogramHelper.GetChannel(m_Context.SignalMetadata, this.Chromatogram);
			}
		}

		/// <summary>
		/// Returns the cached reader if the weak reference still holds it; otherwise, for
		/// chromatogram-backed models only, it rebuilds one from the raw reader and caches it
		/// weakly again. Exceptions go to Error, and a null result with no earlier error records a
		/// missing-raw-signal error, so reading this property can change Error.
		/// </summary>
		public ChromatogramSignalReader ChromatogramSignalReader
		{
			get
			{
				ChromatogramSignalReader reader = m_WeakRefToSignalReader.Target as ChromatogramSignalReader;
				try
				{
					if (m_Chromatogram != null && reader == null)
					{
						ISignalReader rawSignalReader = this.RawSignalReader;
						if (rawSignalReader != null)
						{
							reader = this.CreateChromatogramSignalReader(rawSignalReader);
							m_WeakRefToSignalReader = new WeakReference(reader);
						}
					}
				}
				catch (Exception ex)
				{
					this.Error = ex;
				}

				if (reader == null && this.Error == null)
				{
					this.Error = new Exception(Resources.ErrorMissingRawSignal);
				}

				return reader;
			}

			set
			{
				// A new WeakReference is created every time, so assigning null simply drops the
				// cached reader.
				m_WeakRefToSignalReader = new WeakReference(value);
			}
		}

		// Implementation of Peaks and Baselines requires that a peak or baseline can access the
		// signal through this chromatogram model to perform invariants checking.
		// This signal reader is just used for property access purpuses and is completely released after this property access
		public void InvalidateSignalReader()
		{
			// After this, chromatogram-backed models rebuild the reader on the next access, while
			// static models get null from the getter and a missing-raw-signal error in Error.
			this.ChromatogramSignalReader = null;
		}

		public ISignalReader SignalReader
		{
			get
			{
				ChromatogramSignalReader signalReader = this.ChromatogramSignalReader;
				// Returns null when no reader could be obtained; otherwise it returns the
				// fast-access view of the chromatogram reader.
				return signalReader == null ? null : signalReader.ToFastAccess();
			}
		}

		public ISignalReader RawSignalReader
		{
			get
			{
				try
				{
					// Exceptions thrown by the context lookup are recorded in Error and turned
					// into a null result, so callers must handle null instead of catching.
					return m_Context.RawSignalReader;
				}
				catch (Exception ex)
				{
					this.Error = ex;
					return null;
				}
			}
		}

		public bool IsUsedAsFixedCalibrationInjection
		{
			get
			{
				// Stays false when there is no chromatogram or no injection.
				bool result = false;

				if (this.Chromatogram != null)
				{
					IInjection injection = this.Chromatogram.Injection;
					if (injection != null)
					{
						result = injection.IsFixedCalibrationInjection();
					}
				}

				return result;
			}
		}

		internal bool IsPeakDetectionInProgress { get; set; }



		/// <summary>
		/// The reader captures the blank-run signal and m_DelayTime at creation time; a later
		/// DelayTime change reaches readers only after the cached one is invalidated or collected.
		/// </summary>
		private ChromatogramSignalReader CreateChromatogramSignalReader(ISignalReader rawSignalReader)
		{
			return new ChromatogramSignalReader(rawSignalReader, GetBlankRunSignal(), m_DelayTime);
		}

		/// <summary>
		/// Fixed calibration injections take their blank run from the calibration's blank-run list
		/// at the stored injection time; all other models take it from the processing method.
		/// </summary>
		internal ISignal GetBlankRunSignal()
		{
			if (!this.IsUsedAsFixedCalibrationInjection)
			{
				return this.GetBlankRunSignalFromProcessingMethod();
			}
			else
			{
				return this.GetBlankRunSignalOfFixedCalibrationInjection(m_BlankRunInjectionTime);
			}
		}

		private ISignal GetBlankRunSignalFromProcessingMethod()
		{
			return ChromatogramHelper.GetBlankRunSignal(this.Chromatogram, this.ProcessingMethod);
		}

		/// <summary>
		/// Returns null when no injection time is stored or the calibration has no blank-run list;
		/// it relies on Chromatogram being non-null, which the fixed-calibration check in
		/// GetBlankRunSignal ensures.
		/// </summary>
		private ISignal GetBlankRunSignalOfFixedCalibrationInjection(DateTimeOffset? injectTime)
		{
			ISignal blankRunIsignal = null;

			if (injectTime.HasValue)
			{
				IInjectionList injectionList = m_Chromatogram.ProcessingMethod.Calibration.FixedInjectionBlankRunList;
				if (injectionList != null)
				{
					IInjection blankRunInjection = ChromatogramHelper.GetInjectionWithInjectTime(injectionList, injectTime.Value);
					blankRunIsignal = ChromatogramHelper.GetBlankRunSignal(m_Chromatogram, blankRunInjection);
				}
			}

			return blankRunIsignal;
		}

		public IProcessingMethod ProcessingMethod
		{
			get
			{
				return m_Context.ProcessingMethod;
			}
		}

		public PeakList Peaks
		{
			get
			{
				return m_Peaks;
			}
		}

		public BaselineList Baselines
		{
			get
			{
				return m_Baselines;
			}
		}

		public ManualComponentAssignmentList ManualComponentAssignments
		{
			get
			{
				return m_ManualComponentAssignments;
			}
		}

		public ManualComponentAssignmentList FrozenComponentAssignments
		{
			get
			{
				return m_FrozenComponentAssignments;
			}
		}

		public SampleType SampleType
		{
			get
			{
				return m_Context.InjectionType;
			}
		}

		/// <summary>
		/// Manipulated is derived only from the presence of ManipulationInfo; setting
		/// ManipulationInfo to null turns it off.
		/// </summary>
		public bool Manipulated
		{
			get
			{
				return (this.ManipulationInfo != null);
			}
		}

		public ManipulationInfo ManipulationInfo { get; set; }

		public bool ManuallyAssigned
		{
			get
			{
				// True as soon as the list holds one assignment; frozen assignments are not
				// counted.
				return m_ManualComponentAssignments.Count > 0;
			}
		}

		public DependencyHash ManualAssignmentsHash { get; set; }
		public DependencyHash ManipulationHash { get; set; }

		public bool PrimaryResultsAreValid
		{
			get
			{
				return m_PrimaryResultsAreValid;
			}
			set
			{
				m_PrimaryResultsAreValid = value;
			}
		}

		public bool PeakListIsValid
		{
			get
			{
				return m_PeakListIsValid;
			}
			set
			{
				m_PeakListIsValid = value;
			}
		}

		public bool ComponentAssignmentsAreValid
		{
			get
			{
				return m_ComponentAssignmentsAreValid;
			}
			set
			{
				m_ComponentAssignmentsAreValid = value;
			}
		}

		public bool DelayTimeIsValid
		{
			get
			{
				return m_DelayTimeIsValid;
			}
			set
			{
				m_DelayTimeIsValid = value;
			}
		}

		public bool BlankRunInjectionTimeIsValid
		{
			get
			{
				return m_BlankInjectionTimeIsValid;
			}
			set
			{
				m_BlankInjectionTimeIsValid = value;
			}
		}

		/// <summary>
		/// The non-short-circuit AND over all five flags is true only when every flag is true;
		/// assigning IsValid sets all five to the same value.
		/// </summary>
		public bool IsValid
		{
			get
			{
				return (m_ComponentAssignmentsAreValid
					& m_PeakListIsValid
					& m_PrimaryResultsAreValid
					& m_DelayTimeIsValid
					& m_BlankInjectionTimeIsValid);
			}

			set
			{
				m_ComponentAssignmentsAreValid = value;
				m_PeakListIsValid = value;
				m_PrimaryResultsAreValid = value;
				m_DelayTimeIsValid = value;
				m_BlankInjectionTimeIsValid = value;
			}
		}

		public PeakDetectionIntermediateResults CobraIntermediateResults { get; set; }

		internal double DelayTime
		{
			get
			{
				return m_DelayTime;
			}
			set
			{
				m_DelayTime = value;
			}
		}

		internal DateTimeOffset? BlankRunInjectionTime
		{
			get
			{
				return m_BlankRunInjectionTime;
			}
			set
			{
				m_BlankRunInjectionTime = value;
			}
		}

		public bool HasFrozenResults
		{
			get
			{
				return m_HasFrozenResults;
			}
			set
			{
				m_HasFrozenResults = value;
			}
		}

		/// <summary>
		/// True for imported models that have frozen results, or whenever the owning sequence
		/// displays report results, regardless of the imported flag.
		/// </summary>
		public bool UsesImportedResults
		{
			get
			{
				return (this.Imported && m_HasFrozenResults) 
					|| this.IsSequenceDisplayingReportResults;
			}
		}

		/// <summary>
		/// Looks up the sequence on the chromatogram first and falls back to the signal parent's
		/// sequence; the result is false when neither is a Sequence or there is no chromatogram.
		/// </summary>
		public bool IsSequenceDisplayingReportResults
		{
			get
			{
				if (this.Chromatogram != null)
				{
					var sequence = this.Chromatogram.Sequence as Sequence;

					if (sequence == null && this.Chromatogram.Signal != null && this.Chromatogram.Signal.Parent != null)
					{
						sequence = this.Chromatogram.Signal.Parent.Sequence as Sequence;
					}

					if (sequence != null)
					{
						return sequence.Data.ExtensibleSequenceData.DisplayingImportedResults;
					}
				}

				return false;
			}
		}

		public bool Imported
		{
			get
			{
				return m_Imported;
			}

			set
			{
				m_Imported = value;
			}
		}

		public Exception Error { get; set; }

		public bool HasPersistentError
		{
			get
			{
				return (this.Error) is PersistentException;
			}
		}

		public string ImportType
		{
			get
			{
				return m_ImportType;
			}

			set
			{
				m_ImportType = value;
			}
		}

		public CobraCacheData CobraCacheData { get; set; }
		#endregion

		#region privates
		/// <summary>
		/// The lists receive this model as owner, which lets peaks and baselines reach the signal
		/// through it.
		/// </summary>
		private void Initialize()
		{
			m_Peaks = new PeakList(this);
			m_Baselines = new BaselineList(this);
			m_ManualComponentAssignments = new ManualComponentAssignmentList(this);
			m_FrozenComponentAssignments = new ManualComponentAssignmentList(this);
		}

		/// <summary>
		/// Starts as an empty weak reference, so the first getter call on a chromatogram-backed
		/// model always builds a reader.
		/// </summary>
		private WeakReference m_WeakRefToSignalReader = new WeakReference(null);
		private bool m_HasFrozenResults = false;
		/// <summary>
		/// All validity flags start false; the signal-reader constructor and deserialization are
		/// what set them.
		/// </summary>
		private bool m_PeakListIsValid = false;
		private bool m_PrimaryResultsAreValid = false;
		private bool m_ComponentAssignmentsAreValid = false;
		private bool m_DelayTimeIsValid = false;
		private bool m_BlankInjectionTimeIsValid = false;
		private PeakList m_Peaks;
		private BaselineList m_Baselines;
		private ManualComponentAssignmentList m_ManualComponentAssignments;
		private ManualComponentAssignmentList m_FrozenComponentAssignments;
		private IUpdatableChromatogram m_Chromatogram;
		private double m_DelayTime;
		private DateTimeOffset? m_BlankRunInjectionTime;
		private IChromatogramModelContext m_Context;
		private string m_ImportType;
		private bool m_Imported;
		#endregion

		#region public methods

		/// <summary>
		/// The main-peak navigation helpers below all delegate to the PeakList.
		/// </summary>
		public IPeak GetMainPeak(IPeak riderPeak)
		{
			return Peaks.GetMainPeak(riderPeak);
		}

		public IPeak GetPreviousMainPeak(IPeak peak)
		{
			return Peaks.GetPreviousMainPeak(peak);
		}

		public IPeak GetNextMainPeak(IPeak peak)
		{
			return Peaks.GetNextMainPeak(peak);
		}

		#region Debug Assertion

		/// <summary>
		/// Calls to these methods are removed unless DEBUG is defined, so they must not carry side
		/// effects that release builds rely on.
		/// </summary>
		[Conditional("DEBUG")]
		public void DebugAssertValidComponentAssignments()
		{
			foreach (Peak peak in this.Peaks)
			{
				//EvenInvisibleRiders/Peaks must have valid ComponentAssignments when VsvUxSelection is "Results"
				peak.DebugAssertHasValidComponentAssignments();
			}
		}

		[Conditional("DEBUG")]
		public void DebugAssertInvalidComponentAssignments()
		{
			foreach (Peak peak in this.Peaks)
			{
				peak.DebugAssertHasInvalidComponentAssignments();
			}
		}

		[Conditional("DEBUG")]
		public void DebugAssertValidPrimaryResults()
		{
			foreach (Peak peak in this.Peaks)
			{
				//EvenInvisibleRiders/Peaks must have valid PrimaryResults
				peak.DebugAssertHasValidPrimaryResults();
			}
		}

		[Conditional("DEBUG")]
		public void DebugAssertInvalidPrimaryResults()
		{
			foreach (Peak peak in this.Peaks)
			{
				peak.DebugAssertHasInvalidPrimaryResults();
			}
		}

		/// <summary>
		/// Calls to this method are removed unless PEAK_DETECTION_DEBUG is defined; its body is
		/// empty.
		/// </summary>
		[Conditional("PEAK_DETECTION_DEBUG")]
		internal void PeakDetectionDebugAssertValidPeakBaselineStructure()
		{
		}

		[Conditional("DEBUG")]
		internal void DebugAssertValidPeakBaselineStructure()
		{
		}

		#endregion

		/// <summary>
		/// Using raw data means the time axis of the signal reader bounds the peak checks, and
		/// getting the reader may record an error in Error.
		/// </summary>
		public void VerifyValidPeakBaselineStructure()
		{
			//Run VerifyValidPeakBaselineStructure() with raw data access, since it should be run only on critical locations
			this.VerifyValidPeakBaselineStructure(true);
		}

		/// <summary>
		/// Internal helper implementation to guarantee non-degenerated baseline/peak tilings
		/// that are needed to work correctly and to display the data on the UI.
		/// 
		/// Nominatively this method checks:
		/// - Baselines/Peaks  are all disjunct and ordered
		/// - Baselines/Peaks  define a non-periodically overlapping chromatogram   
		/// </summary>
		/// <param name="enableRawDataAccess">
		/// Enables use of raw data for IsSignalBetween cheks on peaks.
		/// This feature is used to increase performance, if no access to real raw data is possible
		/// </param>
		private void VerifyValidPeakBaselineStructure(bool enableRawDataAccess)
		{
			//verification of baseline/peak lists
			BaselineListHelper.VerifySortedNonOverlappingBaselines(this.Baselines);
			// Main peaks and riders are checked as two separate sorted sequences, so riders may
			// overlap their main peaks but neither group may overlap within itself.
			this.VerifySortedNonOverlappingPeaksInTimeRange(this.Peaks.Where(p => !p.IsRider), enableRawDataAccess);
			this.VerifySortedNonOverlappingPeaksInTimeRange(this.Peaks.Where(p => p.IsRider), enableRawDataAccess);

			//verification of individual items
			foreach (Peak peak in this.Peaks)
			{
				double peakStartTime = peak.StartPoint.X;
				double peakEndTime = peak.EndPoint.X;

				// Per-peak invariants are checked before the rider and baseline tiling checks
				// below.
				peak.VerifyInvariants();

				//Rider Exclusion Region is given, since this rider has been verified to lie fully inside the region
				//- However only one main peak needs to build a main region for this rider 
				if (peak.IsRider)
				{
					// Every main peak must either contain the rider completely or lie completely
					// beside it, with touching ends allowed. For example, a rider at 2.0–2.5 is
					// contained by a main peak at 1.0–3.0, but a main peak at 2.4–4.0 overlaps it
					// partly and throws.
					IPeak containingMainPeak = null;
					foreach (var currentPeak in this.Peaks.Where(p => !p.IsRider))
					{
						if (Accuracy.LessOrEqual(currentPeak.StartPoint.X, peak.StartPoint.X)
							&& Accuracy.LessOrEqual(peak.EndPoint.X, currentPeak.EndPoint.X))
						{
							containingMainPeak = currentPeak;
						}
						else if (Accuracy.LessOrEqual(peak.EndPoint.X, currentPeak.StartPoint.X)
						   || Accuracy.LessOrEqual(currentPeak.EndPoint.X, peak.StartPoint.X))
						{
							//currentPeak is completly outside peak region
							continue;
						}
						else
						{
							throw VerificationFailedException.ForPeak(peak,
								Resources.ErrorRiderOutsideOfMainPeak);
						}
					}

					// No main peak contained the rider, for example a rider placed in a gap
					// between main peaks.
					if (containingMainPeak == null)
					{
						throw VerificationFailedException.ForPeak(peak,
							Resources.ErrorRiderOutsideOfMainPeak);
					}
				}


				//at least for one baseline b: [baselineMin <= peakMinTime] and [peakMaxTime <= baselineMax]
				// - i.e. all baselines are either outside of peak or completly cover the peaks tilings
				bool hasCoverage = false;
				// Every baseline is scanned: any point strictly inside the peak's open time range
				// throws, even on baselines that do not cover the peak. Coverage needs one
				// baseline with a point at or before the start and one at or after the end.
				// Example: for a peak at 1.0–2.0, points 0.5, 1.0, 2.0, 3.0 cover it, while points
				// 0.5, 1.5, 3.0 throw at 1.5.
				foreach (Baseline b in this.Baselines)
				{
					bool minFits = false;
					bool maxFits = false;

					foreach (DataPoint point in b)
					{
						double baselineTime = point.X;
						if (!Accuracy.IsOutsideOpenRange(baselineTime, peakStartTime, peakEndTime))
						{
							//internal baseline points are inside peak, which violates tiling invariant
							throw VerificationFailedException.ForPeak(peak,
								Resources.ErrorPeakNotCoveredCompletelyByBaseline);
						}

						// we use a very tight accuracy here to replicate the former tilings behaviour
						if (baselineTime <= peakStartTime + 1e-12)
						{
							minFits = true;
						}

						if (baselineTime >= peakEndTime - 1e-12)
						{
							maxFits = true;
						}
					}

					if (minFits && maxFits)
					{
						hasCoverage = true;
					}
				}

				// The peak lies in a region where no baseline reaches both its start and its end.
				if (!hasCoverage)
				{
					throw VerificationFailedException.ForPeak(peak,
						Resources.ErrorBaselineMissingForPeak);
				}
			}
		}

		private void VerifySortedNonOverlappingPeaksInTimeRange(IEnumerable<IPeak> peaks, bool enableRawDataAccess)
		{
			// Without raw data access or a reader, the bounds stay infinite and only ordering and
			// overlap are checked.
			double timeRangeMin = double.NegativeInfinity;
			double timeRangeMax = double.PositiveInfinity;

			if (enableRawDataAccess)
			{
				ChromatogramSignalReader sr = this.ChromatogramSignalReader;
				if (sr != null)
				{
					IAxis timeAxis = sr.TimeAxis;
					timeRangeMin = timeAxis.Min;
					timeRangeMax = timeAxis.Max;
				}
			}

			peaks.VerifySortedNonOverlappingPeaksInRange(timeRangeMin, timeRangeMax);
		}

		
		#endregion


		#region ICmSerializable Members
		/// <summary>
		/// Built once on first use and reused afterwards; ReadFromXml calls GetKnownTypes so that
		/// this field is filled before it is handed to the reader.
		/// </summary>
		static private List<Type> m_KnownTypeList;
		static private IEnumerable<Type> GetKnownTypes()
		{
			if (m_KnownTypeList == null)
			{
				m_KnownTypeList = new List<Type>();
				m_KnownTypeList.Add(typeof(Peak));
				m_KnownTypeList.Add(typeof(Baseline));
				m_KnownTypeList.Add(typeof(ManualComponentAssignment));
				m_KnownTypeList.Add(typeof(RiderBaseline));
				m_KnownTypeList.Add(typeof(EnumSerializationAdapter<PeakTypes>));
				m_KnownTypeList.Add(typeof(EnumSerializationAdapter<RiderBaselineType>));
				m_KnownTypeList.Add(typeof(DataPoint));
				m_KnownTypeList.Add(typeof(BaselineOffsets));
			}

			return m_KnownTypeList;
		}

		/// <summary>
		/// These key strings are what is stored, so changing one stops older stored data from being
		/// read back under that member.
		/// </summary>
		private const string FrozenId = "HasFrozenResults";
		private const string ManipulatedId = "Manipulated";
		private const string ManipulationInfoId = "ManipulationInfo";
		private const string HasManualAssignmentsId = "HasManualAssignments";
		private const string PeaksId = "Peaks";
		private const string BaselinesId = "Baselines";
		private const string DelayTimeId = "DelayTime";
		private const string ManualComponentAssignmentsId = "ManualComponentAssignments";
		private const string FrozenComponentAssignmentsId = "FrozenComponentAssignments";
		private const string BlankRunInjectionTimeId = "BlankRunInjectionTime";
		private const string BlankRunInjectionTimeOffsetId = "BlankRunInjectionTimeOffset";
		private const string ChromatogramModelId = "ChromatogramModel";
		private const string BaselineOffsetsId = "BaselineOffsets";
		private const string ImportTypeId = "ImportType";
		private const string ImportedId = "Imported";
		private const string UsesImportedResultsId = "UseImportedResults";

		
		/// <summary>
		/// Turns a failed read of a required member into a CmSerializationException naming that
		/// member.
		/// </summary>
		static void ThrowSerializationExceptionIfNot(bool value, string memberName)
		{
			if (!value)
			{
				string errorMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.ErrorCantDeserializeMember, memberName);
				throw new CmSerializationException(errorMessage);
			}
		}

		/// <summary>
		/// An InitializationScope is opened only when a chromatogram is attached and is disposed in
		/// finally on every path. The imported flag is read first, with false as default. Imported
		/// models attached to a chromatogram that use imported results, frozen results or report
		/// display are read, emptied and rebuilt through the imported-model builder. All paths end
		/// by recomputing the manipulation and manual-assignment hashes.
		/// </summary>
		void ICmSerializable.ReadFrom(ICmSerializationSource source)
		{
			InitializationScope scope = null;
			if (Chromatogram != null)
			{
				scope = new InitializationScope(Chromatogram);
			}

			try
			{
				m_ImportType = string.Empty;
				m_Imported = false;

                source.ReadBoolean(ImportedId, out m_Imported, false);

				if (m_Imported)
				{
					source.ReadString(ImportTypeId, out m_ImportType, false);

					bool usesImportedResults;
					source.ReadBoolean(UsesImportedResultsId, out usesImportedResults, false);

					bool frozenResults;
					source.ReadBoolean(FrozenId, out frozenResults, false);

					// Manipulation info is read here so the rebuild decision can run, and it is
					// read again inside ReadFromCm7Xml.
					this.ReadManipulationInfo(source);

					var isSequenceDisplayingReportResults = this.IsSequenceDisplayingReportResults;

					if (this.Chromatogram != null 
                        && (usesImportedResults || isSequenceDisplayingReportResults || frozenResults))
					{
						this.ReadFromCm7Xml(source);

						// clear any pre-computed data as based on imported data need to be recalculated
						ClearPeaksAndBaselines();
						// Clearing happens before the update so that the updater recomputes peaks
						// and baselines from the imported data instead of reusing what was just
						// read.
						this.IsValid = false;

						var updater = new ChromatogramUpdater(
							this.Chromatogram,
							ignored => ChromatogramUpdater
								.CreateImportedChromatogramModelBuilder(this));

						updater.UpdateThisModelOnly();

						// When the sequence displays report results, the rebuilt data is kept;
						// otherwise ClearComputedData invalidates or clears it according to the
						// manipulated and frozen state.
						if (!isSequenceDisplayingReportResults)
						{
							this.ClearComputedData();
						}
					}
					else
					{
						this.ReadFromCm7Xml(source);
					}
				}
				else
				{
					this.ReadFromCm7Xml(source);
				}

				this.ManipulationHash = DependencyHashProvider.GetManipulatedPeakListHash(this);
				this.ManualAssignmentsHash = DependencyHashProvider.GetManualAssignmentsHash(this);
			}
			finally
			{
				if (scope != null)
				{
					((IDisposable)scope).Dispose();
				}
			}
		}

		/// <summary>
		/// HasManualAssignments and Manipulated are required members, while the frozen flag is
		/// optional with false as default. All validity flags are reset before reading. Peaks,
		/// baselines, delay time and blank-run time are read only for manipulated or frozen models,
		/// and this order mirrors WriteTo.
		/// </summary>
		private void ReadFromCm7Xml(ICmSerializationSource source)
		{
			this.ReadManipulationInfo(source);
			this.BaselineOffsets = source.ReadKnownObject<BaselineOffsets>(BaselineOffsetsId, false);

			bool manualAssignments = true; ;
			bool peaksAlreadyImported = false;
			ThrowSerializationExceptionIfNot(source.ReadBoolean(HasManualAssignmentsId, out manualAssignments, true), HasManualAssignmentsId);
			m_HasFrozenResults = false;
			source.ReadBoolean(FrozenId, out m_HasFrozenResults, false);
			IsValid = false;
			if (this.Manipulated || m_HasFrozenResults)
			{
				ThrowSerializationExceptionIfNot(source.ReadDouble(DelayTimeId, out m_DelayTime, true), DelayTimeId);
				peaksAlreadyImported = true;
				m_BlankRunInjectionTime = null;
				DateTimeOffset offsetTime = default(DateTimeOffset);
				DateTime rawTime;
				// Both keys written as null mean no time; otherwise the offset form is preferred
				// and the plain DateTime form is converted with a range check. If neither can be
				// read, the value stays null.
				if (source.IsNull(BlankRunInjectionTimeOffsetId, false) && source.IsNull(BlankRunInjectionTimeId, false))
				{
					// value exactly null
					m_BlankRunInjectionTime = null;
				}
				else if (source.ReadDateTimeOffset(BlankRunInjectionTimeOffsetId, ref offsetTime, false))
				{
					m_BlankRunInjectionTime = offsetTime;
				}
				else if (source.ReadDateTime(BlankRunInjectionTimeId, out rawTime, false))
				{
					m_BlankRunInjectionTime = TypeSystemUtilities.CreateOffsetWithRangeCheck(rawTime);
				}

				if (m_HasFrozenResults)
				{
					// The define makes the peak reader also load primary results, and it is
					// removed right after so that later members are not affected.
					source.Conditions.AddDefine("SerializePrimaryResults", true);
				}
				List<IPeak> peakList = source.ReadKnownObject<List<IPeak>>(PeaksId, true);
				m_Peaks.ReplaceItems(peakList);
				if (m_HasFrozenResults)
				{
					source.Conditions.RemoveDefine("SerializePrimaryResults");

					// All over an empty list yields true, so a frozen model without peaks counts
					// as having valid primary results.
					m_PrimaryResultsAreValid = peakList.All(p => ((Peak)p).HasValidPrimaryResults);
				}

				List<IBaseline> baselineList = source.ReadKnownObject<List<IBaseline>>(BaselinesId, true);
				m_Baselines.ReplaceItems(baselineList);

				PeakListIsValid = true;
			}

			if (manualAssignments)
			{
				// The delay time was already read when peaks were; otherwise it is read here as an
				// optional member.
				if (!peaksAlreadyImported)
				{
					// while this reading has been introduced in cm7, it is also possible to load cm6 results
					source.ReadDouble(DelayTimeId, out m_DelayTime, false);
				}

				List<IManualComponentAssignment> assignmentList = source.ReadKnownObject<List<IManualComponentAssignment>>(ManualComponentAssignmentsId, true);
				m_ManualComponentAssignments.ReplaceItems(assignmentList);
			}

			if (m_HasFrozenResults)
			{
				List<IManualComponentAssignment> frozenList = source.ReadKnownObject<List<IManualComponentAssignment>>(FrozenComponentAssignmentsId, true);
				m_FrozenComponentAssignments.ReplaceItems(frozenList);
			}
		}

		/// <summary>
		/// The manipulated flag is required and the info is optional; if the flag is set but no
		/// info is stored, an info without user or time is created so that Manipulated stays true.
		/// </summary>
		private void ReadManipulationInfo(ICmSerializationSource source)
		{
			bool manipulated;
			ThrowSerializationExceptionIfNot(source.ReadBoolean(ManipulatedId, out manipulated, true), ManipulatedId);
			this.ManipulationInfo = source.ReadKnownObject<ManipulationInfo>(ManipulationInfoId, false);
			if (manipulated && this.ManipulationInfo == null)
			{
				// to be compatible with version cm71 without a specific user
				this.ManipulationInfo = new ManipulationInfo(null, null);
			}
		}

		/// <summary>
		/// When this condition is defined with its own name as value, WriteTo leaves out the
		/// standalone delay time written for manual assignments; GetXml sets it when for71Hash is
		/// true.
		/// </summary>
		private static string Cm71HashConditionId = "CM71_HASH";

		/// <summary>
		/// Always writes the three flags first. Manipulated or frozen models also get the info,
		/// offsets, delay time, blank-run time, peaks and baselines, with peaks carrying primary
		/// results only when frozen. Assignment lists follow their flags, and the imported fields
		/// are written only for imported models.
		/// </summary>
		void ICmSerializable.WriteTo(ICmSerializationTarget target)
		{
			bool manualAssignments = this.ManualComponentAssignments.Count > 0;
			bool manipulated = this.Manipulated;
			bool frozenResults = this.HasFrozenResults;
			bool peaksAlreadySaved = false;

			target.WriteBoolean(ManipulatedId, manipulated);
			target.WriteBoolean(HasManualAssignmentsId, manualAssignments);
			target.WriteBoolean(FrozenId, this.HasFrozenResults);

			bool sequenceDisplayReportResults = IsSequenceDisplayingReportResults;

			if (manipulated || frozenResults)
			{
				target.WriteObject(ManipulationInfoId, this.ManipulationInfo);
				if (this.BaselineOffsets != null)
				{
					target.WriteObject(BaselineOffsetsId, this.BaselineOffsets);
				}
				target.WriteDouble(DelayTimeId, m_DelayTime);
				peaksAlreadySaved = true;
				// A missing time is written as null under both keys, and a present time in both
				// offset and plain DateTime form, which matches the fallback order in
				// ReadFromCm7Xml.
				if (!m_BlankRunInjectionTime.HasValue)
				{
					target.WriteNull(BlankRunInjectionTimeOffsetId);
					target.WriteNull(BlankRunInjectionTimeId);
				}
				else
				{
					target.WriteDateTimeOffset(BlankRunInjectionTimeOffsetId, m_BlankRunInjectionTime.Value);
					target.WriteDateTime(BlankRunInjectionTimeId, m_BlankRunInjectionTime.Value.DateTime);
				}

				// Peaks and baselines are stored unless the model is not frozen and the sequence
				// displays report results; in that case empty lists are written instead.
				if (frozenResults || (!sequenceDisplayReportResults))
				{
					if (frozenResults)
					{
						target.Conditions.AddDefine("SerializePrimaryResults", true);
						ChromatogramHelper.WriteEnumerable<IPeak>(target, PeaksId, this.Peaks);
						target.Conditions.RemoveDefine("SerializePrimaryResults");
					}
					else
					{
						ChromatogramHelper.WriteEnumerable<IPeak>(target, PeaksId, this.Peaks);
					}

					ChromatogramHelper.WriteEnumerable<IBaseline>(target, BaselinesId, this.Baselines);
				}
				else
				{
					// this results in all fields  which are impacted by processing methods to be recalculated on evaluation
					// since they are always imported at this point, there is really no additional overhead added by loading this field
					// the reportresult calculation service can not handle this case correctly at this point in time

					// empty arrays are used to indicate that these attribute should 
					// not be loaded from results and rather be recalcuated
					ChromatogramHelper.WriteEnumerable<IPeak>(target, PeaksId, Enumerable.Empty<IPeak>());
					ChromatogramHelper.WriteEnumerable<IBaseline>(target, BaselinesId, Enumerable.Empty<IBaseline>());
				}
			}

			if (manualAssignments)
			{
				// The standalone delay time is skipped when it was already written with the peaks,
				// or when the hash condition holds its own name as value.
				if (!peaksAlreadySaved && Cm71HashConditionId.Equals(target.Conditions.GetDefinedValue(Cm71HashConditionId)) == false)
				{
					// when peaks are saved already that parameter is already saved as well
					// the same is true for the hash calculation
					target.WriteDouble(DelayTimeId, m_DelayTime);
				}
				ChromatogramHelper.WriteEnumerable<IManualComponentAssignment>(target, ManualComponentAssignmentsId, this.ManualComponentAssignments);
			}
			if (frozenResults)
			{
				ChromatogramHelper.WriteEnumerable<IManualComponentAssignment>(target, FrozenComponentAssignmentsId, this.FrozenComponentAssignments);
			}

			if (this.Imported)
			{
				target.WriteBoolean(ImportedId, this.Imported);
				target.WriteObject(ImportTypeId, m_ImportType);
				// The stored flag is the sequence display state, not UsesImportedResults; ReadFrom
				// reads it back as one of the triggers for rebuilding.
				target.WriteBoolean(UsesImportedResultsId, sequenceDisplayReportResults);
			}
		}

		/// <summary>
		/// Gets an XML that serialized this model in CM7 format.
		/// </summary>
		/// <returns>The serialized XML (for debug purposes).</returns>
		internal string GetXml(bool for71Hash = false)
		{
			// The model is written as a single object under ChromatogramModelId, so ReadFromXml
			// can read it back under that same key.
			var writer = new CmDataWriter();
			if (for71Hash)
			{
				writer.Conditions.AddDefine(Cm71HashConditionId, Cm71HashConditionId);
			}

			writer.Target.WriteObject(ChromatogramModelId, this);
			return writer.XmlDocument.OuterXml;
		}

		/// <summary>
		/// Init a CM7 chromatogram model from a xml string.
		/// </summary>
		/// <param name="xml">The string.</param>
		internal void ReadFromXml(string xml)
		{
			// The reader fills this existing instance; if it returns any other object, this is
			// reported as a deserialization failure.
			var xmlDoc = new System.Xml.XmlDocument();
			xmlDoc.LoadXml(xml);

			// m_KnownTypeList is filled by GetKnownTypes before it is passed to the reader.
			GetKnownTypes();
			var reader = new CmDataReader(xmlDoc, m_KnownTypeList);
			ThrowSerializationExceptionIfNot(
				this == reader.Source.ReadObject<ChromatogramModel>(ChromatogramModelId, this, true),
				ChromatogramModelId);
		}

		# endregion

		#region ICloneable Members

		/// <summary>
		/// Clones do not keep component assignments: the copied peaks lose them and
		/// ComponentAssignmentsAreValid becomes false.
		/// </summary>
		public object Clone()
		{
			return new ChromatogramModel(this, false);
		}

		#endregion


		#region ICmFormattedSerializable Members

		public override string ToString()
		{
			string description;

			if (this.Chromatogram != null)
			{
				// Uses the chromatogram URL when attached; otherwise the channel name comes from
				// the signal or its metadata.
				description = this.Chromatogram.Url.ToString();
			}
			else
			{
				description = this.ChannelName;
			}

			return string.Format(
				System.Globalization.CultureInfo.CurrentCulture,
				"ChromatogramModel('{0}')",
				description);
		}

		public void WriteTo(ICmFormattedSerializationTarget target)
		{
			// The retention-time format and the unit defines must be in place before the peaks are
			// written and are removed again afterwards.
			this.AddDefines(target);

			var subTarget = target.AddSubObject(
				Resources.XML_CHROMATOGRAM_DISPLAY_NAME,
				"Chromatogram");

			// A persistent error replaces the whole result output with the error message.
			if (this.HasPersistentError)
			{
				subTarget.WriteProperty(
					Resources.XML_CHROMATOGRAM_ERROR_DISPLAY_NAME,
					this.Error.Message);
			}
			else
			{
				subTarget.WriteObject(
					Resources.XML_CHROMATOGRAM_PEAKS_DISPLAY_NAME,
					this.Peaks);
				subTarget.WriteObject(
					Resources.XML_CHROMATOGRAM_BASELINES_DISPLAY_NAME,
					this.Baselines);
				subTarget.WriteObject(
					Resources.XML_CHROMATOGRAM_MANUAL_ASSIGNMENTS_DISPLAY_NAME,
					this.ManualComponentAssignments);
			}

			RemoveDefines(target);
		}

		private void AddDefines(
			ICmFormattedSerializationTarget target)
		{
			// RawSignalReader records failures in Error and returns null, which the helpers below
			// turn into default format and empty units.
			var rawSignalReader = this.RawSignalReader;
			target.Conditions.AddDefine(
				"Chm_RT_Format",
				GetPreferredRetentionTimeFormat(rawSignalReader));
			target.Conditions.AddDefine(
				"Chm_RT_Unit",
				GetTimeUnit(rawSignalReader));
			target.Conditions.AddDefine(
				"Chm_Signal_Unit",
				GetSignalUnit(rawSignalReader));
		}

		private static void RemoveDefines(
			ICmFormattedSerializationTarget target)
		{
			target.Conditions.RemoveDefine("Chm_RT_Format");
			target.Conditions.RemoveDefine("Chm_RT_Unit");
			target.Conditions.RemoveDefine("Chm_Signal_Unit");
		}

		private static string GetTimeUnit(ISignalReader signalReader)
		{
			if (signalReader == null)
			{
				return string.Empty;
			}

			return signalReader.TimeAxis.Unit;
		}

		private static string GetSignalUnit(ISignalReader signalReader)
		{
			if (signalReader == null)
			{
				return string.Empty;
			}

			return signalReader.SignalAxis.Unit;
		}

		private static string GetPreferredRetentionTimeFormat(ISignalReader signalReader)
		{
			if (signalReader == null)
			{
				// Without a reader the format falls back to five fixed decimals; otherwise it is
				// derived from the reader's smallest time step.
				return "F5";
			}

			return signalReader.StepMin.GetPreferredRetentionTimeFormat();
		}

		#endregion

		#region ICmExtensibleDataObject Members

		CmExtensionDataObject ICmExtensibleDataObject.ExtensionData { get; set; }

		#endregion

		/// <summary>
		/// Only the lists are emptied; callers must reset the validity flags themselves.
		/// </summary>
		internal void ClearPeaksAndBaselines()
		{
			this.Peaks.Clear();
			this.Baselines.Clear();
		}

		/// <summary>
		/// Clears the assignments on every peak and marks them invalid, leaving manual and frozen
		/// assignment lists untouched.
		/// </summary>
		internal void InvalidateComponentAssignments()
		{
			this.Peaks.ClearComponentAssignments();
			this.ComponentAssignmentsAreValid = false;
		}

		/// <summary>
		/// Clears primary results on every peak and marks them invalid.
		/// </summary>
		internal void InvalidatePrimaryResults()
		{
			this.Peaks.ClearPrimaryResults();
			this.PrimaryResultsAreValid = false;
		}

		public DateTimeOffset? GetManipulationDateTime()
		{
			// Both manipulation getters return null when there is no ManipulationInfo.
			DateTimeOffset? result = default(DateTimeOffset?);

			var manipulationInfo = this.ManipulationInfo;
			if (manipulationInfo != null)
			{
				result = manipulationInfo.DateTime;
			}

			return result;
		}

		public IIdentity GetManipulationUser()
		{
			IIdentity result = null;

			var manipulationInfo = this.ManipulationInfo;
			if (manipulationInfo != null)
			{
				result = manipulationInfo.Operator;
			}

			return result;
		}

		/// <summary>
		/// returns wether this chromatogram is able to compute retention times, or if there is
		/// not sufficient information to do so.
		/// </summary>
		public bool IsIntegratable()
		{
			// frozen results need a signal; but not necessarily an evaluated signal
			// non-frozen results need an evaluated signal unless frozen results are selected in the UI
			if ((this.ProcessingMethod != null || m_HasFrozenResults) && this.m_Context.SignalMetadata != null)
			{
				// A result needs either a processing method or frozen results, plus signal
				// metadata; it then depends only on whether the signal is evaluated, and is false
				// otherwise.
				return this.m_Context.SignalMetadata.IsEvaluated;
			}

			return false;
		}

		/// <summary>
		/// stores optional additional values from CM6 imports 
		/// </summary>
		private Brimerel.ImportFramework.BaseImportFramework.AdditionalValueMetaDataCollection
			AdditionalValueMetaDataCollection { get; set; }

		/// <summary>
		/// Metadata is loaded lazily; if the model does not use imported results, the collection
		/// stays null, null is returned, and loading is tried again on every call. Passing
		/// ImportCategory.Any returns all entries.
		/// </summary>
		public IEnumerable<Brimerel.ImportFramework.BaseImportFramework.Interfaces.IAdditionalValueMetaData>
			GetImportedVariablesMetaData(Brimerel.ImportFramework.BaseImportFramework.ImportCategory category)
		{
			if (this.AdditionalValueMetaDataCollection == null)
			{
				this.LoadAdditionalValuesMetaData();
			}

			return this.AdditionalValueMetaDataCollection == null
				? null
				: this.AdditionalValueMetaDataCollection.MetaData.Where(
					i => i.Category == category || category == Brimerel.ImportFramework.BaseImportFramework.ImportCategory.Any);
		}

		/// <summary>
		/// gets the chromatogram import data of a chromatogram that is part of an imported
		/// injection.
		/// </summary>
		/// <returns>the chromatogram import data or null, if not available.</returns>
		public IChromatogramImportData FindChromatogramImportData()
		{
			// Requires a chromatogram with a parent signal that is listed in its injection's
			// signals. The import data is deserialized from the injection, and a chromatogram
			// matches when its URI's last segment, with only %20 decoded to a space, equals
			// ChannelName.Extension; for example channel "Ch A" with extension "x" matches the
			// segment "Ch%20A.x". The first match is returned.
			if (this.Chromatogram != null && this.Chromatogram.Parent != null)
			{
				var injection = this.Chromatogram.Injection;
				var signal = this.Chromatogram.Parent;
				if (injection != null && signal != null)
				{
					var channelNo = injection.Signals.IndexOf(signal);

					if (channelNo >= 0)
					{
						var data = ImportedResultsHelper.DeserialiseInjectionResults(injection);

						if (data != null)
						{
							var data2 = data.Chromatograms
								.Where(p2 => p2.ChromUri.Segments.Last().Replace(
									"%20", " ").Equals(
									string.Format("{0}.{1}", this.ChannelName, this.Chromatogram.Extension)))
								.ToArray();

							return data2.FirstOrDefault();
						}
					}
				}
			}

			return null;
		}

		private void LoadAdditionalValuesMetaData()
		{
			// The collection is created before the data lookup, so once imported results are used
			// it is non-null even when no import data is found.
			if (this.UsesImportedResults)
			{
				this.AdditionalValueMetaDataCollection =
					new Brimerel.ImportFramework.BaseImportFramework.AdditionalValueMetaDataCollection();

				var data = this.FindChromatogramImportData();

				if (data != null)
				{
					var collection = data.ChromResults.AdditionalMetaData;

					if (collection != null)
					{
						foreach (var metaData in collection.MetaData)
						{
							this.AdditionalValueMetaDataCollection.Add(metaData);
						}
					}
				}
			}
		}

		/// <summary>
		/// invalidates primary results and component assignments of manipulated results, or
		/// clears peaks and baselines otherwise, unless frozen results are present.
		/// </summary>
		internal void ClearComputedData()
		{
			// Frozen results are left untouched; manipulated results keep their peaks and
			// baselines but lose their computed values; all other results are cleared and fully
			// invalidated.
			if (!this.HasFrozenResults)
			{
				if (this.Manipulated)
				{
					this.InvalidatePrimaryResults();
					this.InvalidateComponentAssignments();
				}
				else
				{
					this.ClearPeaksAndBaselines();
					this.IsValid = false;
				}
			}
		}


		/// <summary>
		/// Abstracts where the model gets its method, sample type and signal from, so that static
		/// and chromatogram-backed models share the rest of the code.
		/// </summary>
		private interface IChromatogramModelContext
		{
			SampleType InjectionType { get; }
			IProcessingMethod ProcessingMethod { get; }
			ISignal Signal { get; }
			ISignalReader RawSignalReader { get; }
			ISignalMetadata SignalMetadata { get; }
			IChromatogramModelContext CreateRedirectionToChromatogram(IChromatogram chromatogram);
		}

		/// <summary>
		/// Keeps fixed values given at construction; Signal is always null, and a raw reader and
		/// metadata exist only when a chromatogram signal reader was supplied.
		/// </summary>
		private class StaticContext : IChromatogramModelContext
		{
			public SampleType InjectionType { get; private set; }
			public IProcessingMethod ProcessingMethod { get; private set; }
			private ChromatogramSignalReader SignalReader { get; set; }

			public ISignalReader RawSignalReader
			{
				get
				{
					return this.SignalReader == null ? null : this.SignalReader.RawSignalReader;
				}
			}

			public StaticContext(
				IProcessingMethod processingMethod,
				SampleType injectionType,
				ChromatogramSignalReader reader)
			{
				this.ProcessingMethod = processingMethod;
				this.InjectionType = injectionType;
				this.SignalReader = reader;
			}

			public IChromatogramModelContext CreateRedirectionToChromatogram(IChromatogram chromatogram)
			{
				throw new InvalidOperationException(
					"this is a static chromatogram model, that can't be redirected to a new chromatogram");
			}

			public ISignal Signal
			{
				get { return null; }
			}

			public ISignalMetadata SignalMetadata
			{
				get { return this.SignalReader == null ? null : this.SignalReader.Metadata; }
			}
		}

		// A SignalReader must be availible throughout the whole lifetime of this chromatogram model.
		// Since we only hold a soft reference on the signal reader it's vital that it is always
		// possible to obtain a fresh signal reader if the ChromatogramSignalReader property is null.
		// Any other property that refers to the signal reader (reading any of curve points) must
		// use the ChromatogramSignalReader property or provide a similar fallback implementation.
		// Especiallay non-readonly properties should NOT use the weakreffrered ChromatogramSignalReader instance,
		// since these references has to live throughout the whole lifetime of the chromatogram model.
		private class ChromatogramModelContext : IChromatogramModelContext
		{
			/// <summary>
			/// The chromatogram is fixed per context; redirecting creates a new context that keeps
			/// the same search strategy.
			/// </summary>
			private readonly IChromatogram m_Chromatogram;
			private readonly IContextSearchStrategy m_SearchStrategy;

			public ChromatogramModelContext(
				IChromatogram chromatogram,
				IContextSearchStrategy searchStrategy)
			{
				if (searchStrategy == null) throw new ArgumentNullException("searchStrategy");
				m_Chromatogram = chromatogram;
				m_SearchStrategy = searchStrategy;
			}

			private IChromatogram Chromatogram
			{
				get { return m_Chromatogram; }
			}

			private IContextSearchStrategy SearchStrategy
			{
				get { return m_SearchStrategy; }
			}

			public IProcessingMethod ProcessingMethod
			{
				get { return this.Chromatogram.ProcessingMethod; }
			}

			public SampleType InjectionType
			{
				get
				{
					SampleType sampleType = SampleType.Unknown;

					var injection = this.Chromatogram.Injection;
					if (injection != null)
					{
						// Converts the injection type's stored value through int into SampleType,
						// so both enumerations need matching numeric values; without an injection
						// the result is Unknown.
						sampleType = (SampleType)(int)injection.Type.Value.Value;
					}

					return sampleType;
				}
			}

			public ISignalReader RawSignalReader
			{
				// Each access asks the search strategy again; nothing is cached here, which is why
				// the model keeps its own weak reference to the chromatogram reader.
				get { return this.SearchStrategy.FindRawSignalReader(this.Chromatogram); }
			}

			public IChromatogramModelContext CreateRedirectionToChromatogram(IChromatogram chromatogram)
			{
				return new ChromatogramModelContext(chromatogram, this.SearchStrategy);
			}

			public ISignal Signal
			{
				get { return this.SearchStrategy.FindSignal(this.Chromatogram); }
			}

			public ISignalMetadata SignalMetadata 
			{
				get 
				{
					// SignalMetadata repeats the signal lookup on every access and is null when no
					// signal is found.
					var signal = this.Signal;
					return signal == null ? null : signal.Metadata; 
				}
			}
		}
	}
}
