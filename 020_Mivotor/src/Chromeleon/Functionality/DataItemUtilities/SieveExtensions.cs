/*
 * Extension methods that tie injections, processing methods and channels to Sieve data. A frame
 * becomes a processing-method component, and an injection's Sieve parameters come either from its
 * processing method (global) or from its own SieveSettings, as UseGlobalSieveParameters chooses.
 * Results are stored as a protobuf blob in a custom raw item named "SieveResults" and mirrored in
 * SieveResultsCache. They count as current when the parameters' signature key equals the saved
 * ResultParameterKey. Aligned and reference channels are recognised by fixed trace ids, and
 * GetSieveSignal builds ghost signals for them from the stored results.
 */
using System;
using System.IO;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Utilities;
using log4net;
using Brimerel.Chromeleon.SieveData;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities
{
	public static class SieveExtensions
	{
		/// <summary>
		/// Every catch block below logs through this logger before it either rethrows or returns a
		/// fallback value.
		/// </summary>
		static readonly ILog s_Logger = LogManager.GetLogger(typeof(SieveExtensions));

		// Component for Sieve usage.

		public static Data.IComponent CreateComponent(this Frame frame, IProcessingMethod processingMethod)
		{
			if (frame == null)
			{
				throw new ArgumentNullException("frame");
			}
			if (processingMethod == null)
			{
				throw new ArgumentNullException("processingMethod");
			}

			// The component takes its name from frame.ToString() and copies the frame's charge,
			// formula, weight and retention time. It then gets one mass trace for the frame's mass
			// range.
			IComponent component = processingMethod.Components.CreateComponent(frame.ToString());

			component.Charge.Value = frame.Charge;
			component.ChemicalFormula.Value = frame.Composition;
			component.MolecularWeight.Value = frame.MolecularWeight;
			component.Retention.Time.Value = frame.RetentionTime;
			component.Retention.Interpretation = RetentionInterpretation.AbsoluteTime;

			// The width is half the frame's time span: a frame running from 2.0 to 6.0 gives a
			// width of 2.0.
			component.Window.Width.Value = (frame.TimeStop - frame.TimeStart) / 2;
			component.Window.Interpretation = WindowInterpretation.Absolute;
			component.Window.ComponentMatch = ComponentMatch.MSCorrelation;

			// Detection and smoothing use the processing method defaults, and only signal
			// extraction is customised for the frame.
			var massTraceSettings = new MassTraceSettings(processingMethod)
			{
				UseDefaultDetection = true,
				UseDefaultSmoothing = true,
			};
			var signalExtraction = new MsSignalExtraction(massTraceSettings.SignalExtraction)
			{
				TraceType = RawData.MSTraceType.MolecularInClassifiedMz,
			};
			signalExtraction.ProductMassRanges.Add(new MsMassRange(frame.MassStart, frame.MassStop));
			massTraceSettings.SignalExtraction = signalExtraction;

			// The same settings object is added to the list and also set as QuanPeak, so the
			// quantitation peak is this frame's trace.
			component.MassTraceExtractionSettings.MassTraceSettingsList.Add(massTraceSettings);
			component.MassTraceExtractionSettings.QuanPeak = massTraceSettings;

			return component;
		}

		// AUTOQuan Parameters functionality.

		public static bool GetUseGlobalSieveParameters(this IInjection injection)
		{
			if (injection == null)
			{
				throw new ArgumentNullException("injection");
			}

			try
			{
				// Anything that is not an Injection, or that lacks data or extensible data, reads
				// as false.
				var result = injection as Injection;
				return result != null && result.Data != null && result.Data.ExtensibleInjectionData != null &&
					result.Data.ExtensibleInjectionData.SieveSettings.UseGlobalSieveParameters;
			}
			catch (Exception ex)
			{
				s_Logger.Error(ex);
				throw ex;
			}
		}

		/// <summary>
		/// The flag is written and the injection marked changed only when the value actually
		/// differs. Switching to local mode seeds the local parameters with a new SieveParameters
		/// built from the method's global ones, so the injection starts from the values it was
		/// using.
		/// </summary>
		public static void SetUseGlobalSieveParameters(this IInjection injection, bool value)
		{
			if (injection == null)
			{
				throw new ArgumentNullException("injection");
			}

			try
			{
				var result = injection as Injection;
				if (result != null && result.Data != null && result.Data.ExtensibleInjectionData != null)
				{
					var sieveSettings = result.Data.ExtensibleInjectionData.SieveSettings;
					// Setting the same value does nothing, so existing local parameters are left
					// untouched and nothing is marked changed.
					if (sieveSettings.UseGlobalSieveParameters != value)
					{
						sieveSettings.UseGlobalSieveParameters = value;

						if (!value)
						{
							// This is tricky. Since SieveSettings is a child of Injection, the SIP parameters
							// *can only exist* if the Injection is already saved. So we can safely create a
							// derived version of those parameters at this point (which will record injection
							// specific link state), without having to worry about whether or not the client
							// context will ultimately discard current Sieve parameter changes.

							IProcessingMethod processingMethod = injection.ProcessingMethod;
							if (processingMethod != null)
							{
								SieveParameters globalParameters = processingMethod.GetSieveParameters();
								if (globalParameters != null)
								{
									sieveSettings.SieveParameters = new SieveParameters(globalParameters);
								}
							}
						}

						result.SetChanged();
					}
				}
			}
			catch (Exception ex)
			{
				s_Logger.Error(ex);
				throw ex;
			}
		}

		/// <summary>
		/// The flag decides between global and local parameters. Before they are returned, they are
		/// stamped with this injection and the shared InjectionProvider so linked injections can be
		/// resolved. The result is null when no parameters exist, when the global mode has no
		/// processing method, or when the injection has no extensible data.
		/// </summary>
		public static SieveParameters GetSieveParameters(this IInjection injection)
		{
			if (injection == null)
			{
				throw new ArgumentNullException("injection");
			}

			try
			{
				var result = injection as Injection;
				if (result != null && result.Data != null && result.Data.ExtensibleInjectionData != null)
				{
					SieveParameters parameters;
					var sieveSettings = result.Data.ExtensibleInjectionData.SieveSettings;
					if (sieveSettings.UseGlobalSieveParameters)
					{
						IProcessingMethod processingMethod = injection.ProcessingMethod;
						parameters = processingMethod != null ? processingMethod.GetSieveParameters() : null;
					}
					else
					{
						parameters = sieveSettings.SieveParameters;
					}
					if (parameters != null)
					{
						parameters.InjectionProvider = InjectionProvider.Instance;
						parameters.TargetInjection = injection;
						return parameters;
					}
				}

				return null;
			}
			catch (Exception ex)
			{
				s_Logger.Error(ex);
				throw ex;
			}
		}

		public static void SetSieveParameters(this IInjection injection, SieveParameters sieveParameters)
		{
			if (injection == null)
			{
				throw new ArgumentNullException("injection");
			}
			if (sieveParameters == null)
			{
				throw new ArgumentNullException("sieveParameters");
			}

			try
			{
				var result = injection as Injection;
				if (result != null && result.Data != null && result.Data.ExtensibleInjectionData != null)
				{
					var sieveSettings = result.Data.ExtensibleInjectionData.SieveSettings;
					// In global mode the processing method's own parameters are overwritten
					// through Replace, and the injection itself is not marked changed.
					if (sieveSettings.UseGlobalSieveParameters)
					{
						// This is tricky. Since SieveSettings is a child of Injection, the SIP parameters
						// *can only exist* if the Injection is already saved. This means that we can safely
						// create a derived version of those parameters that records injection-specific
						// link state. So this code will update the processing method-based parameters and
						// create new parameters that are scoped to the desired injection.

						IProcessingMethod processingMethod = injection.ProcessingMethod;
						if (processingMethod == null)
						{
							// Global mode without a processing method has nowhere to put the
							// parameters, so the call fails instead of dropping them.
							throw new InvalidOperationException();
						}
						SieveParameters globalParameters = processingMethod.GetSieveParameters();
						if (globalParameters != null)
						{
							globalParameters.Replace(sieveParameters);
							globalParameters.InjectionProvider = InjectionProvider.Instance;
							globalParameters.TargetInjection = injection;
						}
					}
					else
					{
						// In local mode the passed parameters become the injection's own, and the
						// injection is marked changed.
						sieveSettings.SieveParameters = sieveParameters;
						sieveSettings.SieveParameters.InjectionProvider = InjectionProvider.Instance;
						sieveSettings.SieveParameters.TargetInjection = injection;
						result.SetChanged();
					}
				}
			}
			catch (Exception ex)
			{
				s_Logger.Error(ex);
				throw ex;
			}
		}

		// AUTOQuan Results functionality.

		static readonly string s_DefaultCustomRawItemName = "SieveResults";

		/// <summary>
		/// The result is true only when a raw item named SieveResults exists and has a file. Errors
		/// are logged and read as false instead of being thrown.
		/// </summary>
		public static bool HasSieveResults(this IInjection injection)
		{
			if (injection == null)
			{
				throw new ArgumentNullException("injection");
			}

			try
			{
				var item = injection.GetCustomRawItem();
				return item != null && item.HasFile;
			}
			catch (Exception exception)
			{
				s_Logger.Error(exception);
			}

			return false;
		}

		/// <summary>
		/// Results are valid when the signature key of the parameters now in force equals the key
		/// that SetSieveResults saved. Changing the parameters after a run therefore makes this
		/// false.
		/// </summary>
		public static bool HasValidSieveResults(this IInjection injection)
		{
			if (injection == null)
			{
				throw new ArgumentNullException("injection");
			}

			try
			{
				var result = injection as Injection;
				if (result != null && result.Data != null && result.Data.ExtensibleInjectionData != null)
				{
					var sieveSettings = result.Data.ExtensibleInjectionData.SieveSettings;
					// Unlike GetSieveParameters, global mode with no processing method falls back
					// to the local parameters here.
					var parameters = sieveSettings.UseGlobalSieveParameters && injection.ProcessingMethod != null ?
							injection.ProcessingMethod.GetSieveParameters() :
							sieveSettings.SieveParameters;
					if (parameters != null)
					{
						parameters.InjectionProvider = InjectionProvider.Instance;
						parameters.TargetInjection = injection;
						return parameters.CreateSignatureKey() == sieveSettings.ResultParameterKey;
					}
				}

				return false;
			}
			catch (Exception exception)
			{
				s_Logger.Error(exception);
			}

			return false;
		}

		/// <summary>
		/// The return value says whether a results item with a file was found. fileExists is
		/// checked against the store only when the data source is a DataItem with a
		/// DbConnectionAdapter; otherwise it stays false while the method still returns true.
		/// </summary>
		public static bool TryCheckSieveResultsFile(this IInjection injection, out bool fileExists)
		{
			if (injection == null)
			{
				throw new ArgumentNullException("injection");
			}

			fileExists = false;

			try
			{
				var item = injection.GetCustomRawItem() as CustomRawItem;
				if (item != null && item.HasFile)
				{
					var fileId = item.FileId;
					var dataItem = item.GetCurrentRawFileDataSource() as DataItem;
					if (dataItem != null && dataItem.ConnectionAdapter != null)
					{
						var adapter = dataItem.ConnectionAdapter as DbConnectionAdapter;
						if (adapter != null)
						{
							fileExists = CustomRawItemMapper.CheckFileExists(item, fileId, adapter);
						}
					}
					return true;
				}
			}
			catch (Exception ex)
			{
				s_Logger.Error(ex);
			}

			return false;
		}

		/// <summary>
		/// The cache is checked first. On a miss, the item's binary data is written into a memory
		/// stream and deserialised from it. With cache false a freshly read result is not stored,
		/// but a cached one is still returned. The result is null when there is no cached entry and
		/// no item with a file.
		/// </summary>
		public static SieveResults GetSieveResults(this IInjection injection, bool cache = true)
		{
			if (injection == null)
			{
				throw new ArgumentNullException("injection");
			}

			try
			{
				var results = SieveResultsCache.Get(injection);
				if (results == null)
				{
					var item = injection.GetCustomRawItem();
					if (item != null && item.HasFile)
				{
					using (var stream = new MemoryStream())
					using (var writer = new BinaryWriter(stream))
					{
						item.WriteBinaryDataTo(writer);

						results = SieveResults.DeserializeUsingProtoBuf(stream);
						if (cache)
						{
							SieveResultsCache.Set(injection, results);
						}
					}
				}
			}
				return results;
			}
			catch (Exception ex)
			{
				s_Logger.Error(ex);
				throw ex;
			}
		}

		/// <summary>
		/// The results are cached first. Then their ParameterKey is saved as ResultParameterKey, so
		/// HasValidSieveResults can match it, and the injection is marked changed. Finally the
		/// serialised bytes are written to the raw item.
		/// </summary>
		public static void SetSieveResults(this IInjection injection, SieveResults sieveResults, bool cache = true)
		{
			if (injection == null)
			{
				throw new ArgumentNullException("injection");
			}
			if (sieveResults == null)
			{
				throw new ArgumentNullException("sieveResults");
			}

			try
			{
				// Cache the results immediately.
				if (cache)
				{
					SieveResultsCache.Set(injection, sieveResults);
				}

				// Update parameter signature.
				var result = injection as Injection;
				if (result.Data != null && result.Data.ExtensibleInjectionData != null)
				{
					var sieveSettings = result.Data.ExtensibleInjectionData.SieveSettings;
					sieveSettings.ResultParameterKey = sieveResults.ParameterKey;
				}
				result.SetChanged();

				// Update/create the associated custom raw item.
				using (var stream = SieveResults.SerializeUsingProtoBuf(sieveResults))
				{
					var item = injection.GetCustomRawItem() as CustomRawItem;
					if (item == null)
					{
						// A new item gets the fixed name so that GetCustomRawItem finds it on
						// later calls.
						item = new CustomRawItem(stream, s_DefaultCustomRawItemName, injection);
					}
					else
					{
						// An existing item is marked changed and its data is replaced from the
						// serialised stream.
						item.SetChanged();

						using (var reader = new BinaryReader(stream))
						{
							item.ReadBinaryDataFrom(reader);
						}
					}
				}
			}
			catch (Exception ex)
			{
				s_Logger.Error(ex);
				throw ex;
			}
		}

		/// <summary>
		/// The reference injection is resolved through the effective Sieve parameters. The result
		/// is null when there are none.
		/// </summary>
		public static IInjection GetReferenceInjection(this IInjection injection)
		{
			if (injection == null)
			{
				throw new ArgumentNullException("injection");
			}

			var sieveParameters = injection.GetSieveParameters();
			if (sieveParameters != null)
			{
				sieveParameters.InjectionProvider = InjectionProvider.Instance;
				return sieveParameters.ReferenceInjection;
			}

			return null;
		}

		// AUTOQuan Aligned chromatogram functionality.

		static readonly string s_AlignedChromatogramName = "Aligned TIC";
		/// <summary>
		/// The id is generated once, when the class is first used. So a channel is recognised only
		/// while the same program run that created it is still going.
		/// </summary>
		static readonly Guid s_AlignedTraceId = Guid.NewGuid();

		public static IChannel CreateSieveAlignedChannel()
		{
			return CreateSieveChannel(s_AlignedTraceId, s_AlignedChromatogramName);
		}

		// AUTOQuan Reference chromatogram functionality.

		static readonly string s_ReferenceChromatogramName = "Reference TIC";
		static readonly Guid s_ReferenceTraceId = Guid.NewGuid();

		public static IChannel CreateSieveReferenceChannel()
		{
			return CreateSieveChannel(s_ReferenceTraceId, s_ReferenceChromatogramName);
		}

		// AUTOQuan magic channel functionality.

		public static ISignal GetSieveSignal(this IInjection injection, IChannel channel)
		{
			if (injection == null)
			{
				throw new ArgumentNullException("injection");
			}

			//  HACK: Since ChromeleonDataModel really only supports 1:1 MS-RAW ratio, we always get the
			//        first MS-RAW item id here and map it to the incoming channel.
			if (injection.MSRawItems == null || injection.MSRawItems.Count == 0)
			{
				return null;
			}

			var msRawItem = injection.MSRawItems[0];
			// A ghost signal already cached for this raw item and channel is reused. Only on a
			// miss are results loaded and a new signal built.
			var signal = ItemCache.Current.MSAccessor.TryGetSignal(msRawItem, channel) as GhostSignal;
			if (signal == null)
			{
				var results = injection.GetSieveResults();
				if (results != null)
				{
					// The reference trace id selects the reference reader; any other channel, the
					// aligned one included, uses the normal reader.
					var reader = (channel.TraceId == s_ReferenceTraceId) ?
						results.CreateReferenceSignalReader(channel) : results.CreateSignalReader(channel);
					if (reader != null)
					{
						var traceName = channel.TraceId.Value.ToString();
						signal = new GhostSignal(ItemCache.Current.MSAccessor, traceName, reader, msRawItem);

						// The chromatogram and the signal are linked both ways, and the signal is
						// then cached for later calls. The method returns null when there are no
						// raw items, no results or no reader.
						var chromatogram = ItemCache.CreateItem(typeof(IChromatogram), reader.ChannelName) as IChromatogramInternal;
						chromatogram.Context = signal;
						signal.Chromatogram = chromatogram as IChromatogram;

						ItemCache.Current.MSAccessor.AddGhostSignalToCache(msRawItem, signal);
					}
				}
			}

			return signal;
		}

		// AUTOQuan magic channel utility functions.

		static IChannel CreateSieveChannel(Guid traceId, string channelName)
		{
			// Both channels are total-ion extractions with a fresh channel id, so only the trace
			// id and the name tell aligned from reference.
			var signalExtraction = new MsSignalExtraction(RawData.MSTraceType.TotalIon);
			var parameters = MsSignalExtractionHelper.CreateParameters(signalExtraction);
			var extractionParameters = new RawData.SignalExtractionParameters(parameters);

			var channel = new Channel(Guid.NewGuid(), traceId, extractionParameters)
			{
				ChannelName = channelName
			};

			return channel;
		}

		// AUTOQuan utility methods.

		public static bool IsSieveAlignedChannel(this IChannel channel)
		{
			if (channel == null)
			{
				throw new ArgumentNullException("channel");
			}

			// Both the name and the trace id must match, so a renamed channel, or one built with
			// another id, is not treated as the aligned channel.
			return (channel.ChannelName == s_AlignedChromatogramName) && (channel.TraceId == s_AlignedTraceId);
		}

		public static bool IsSieveReferenceChannel(this IChannel channel)
		{
			if (channel == null)
			{
				throw new ArgumentNullException("channel");
			}

			return (channel.ChannelName == s_ReferenceChromatogramName) && (channel.TraceId == s_ReferenceTraceId);
		}

		public static void ClearCachedSieveResults(this ISequence sequence)
		{
			if (sequence == null)
			{
				throw new ArgumentNullException("sequence");
			}

			// This removes only the cached results of each injection in the sequence; the stored
			// raw items stay as they are.
			SieveResultsCache.Clear(sequence);
		}

		/// <summary>
		/// Returns the first custom raw item child matching <see cref="s_DefaultCustomRawItemName"/>.
		/// </summary>
		/// <param name="injection">The injection.</param>
		/// <returns>Null or the matching custom raw item child.</returns>
		static ICustomRawItem GetCustomRawItem(this IInjection injection)
		{
			// The name must match exactly; when several items share the name, the first one is
			// returned.
			return injection.Children.CustomRawItems.FirstOrDefault(item => item.Name == s_DefaultCustomRawItemName);
		}

		/// <summary>
		/// Injection links in Sieve parameters are resolved from the current item cache at the
		/// current version first, then straight from the data store behind the vault URI. Deleted
		/// or recycled injections, or a missing ItemCache.Current, give null.
		/// </summary>
		class InjectionProvider : IInjectionProvider
		{
			public readonly static InjectionProvider Instance = new InjectionProvider();

			public IInjection GetInjection(Uri dataVaultUri, Guid injectionId)
			{
				if (dataVaultUri == null)
				{
					throw new ArgumentNullException("dataVaultUri");
				}
				// An empty id is rejected as an invalid argument rather than looked up.
				if (injectionId == Guid.Empty)
				{
					throw new ArgumentException("injectionId");
				}

				if (ItemCache.Current != null)
				{
					// First, attempt to fetch injection from active cache using exact version signature.
					IInjection injection = ItemCache.Current.GetCachedItem(injectionId, DataItem.CurrentVersionTransactionNumber) as IInjection;
					DataSource dataSource;
					if (injection == null && ItemCache.TryGetItem(dataVaultUri, out dataSource) && dataSource != null)
					{
						// Second, attempt to fetch injection item directly from data store.
						var dataModel = dataSource.ConnectionAdapter as DbConnectionAdapter;
						var itemMapper = dataModel.ItemAdapter(typeof(IInjection));
						injection = itemMapper.GetItem(injectionId, DataItem.CurrentVersionTransactionNumber) as IInjection;
					}
					if (injection != null && !injection.Deleted && !RecycleBin.IsInRecycleBin(injection))
					{
						return injection;
					}
				}

				return null;
			}
		}
	}
}
