using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities
{
	public static class ProcessingMethodExtensions
	{
		public static double GetDelayTime(this IProcessingMethod processingMethod, IMSRawItem msRawItem)
		{
			if (processingMethod == null)
				throw new ArgumentNullException("processingMethod");
			if (msRawItem == null)
				return 0;
			var metadata = msRawItem.Metadata;
			if (metadata == null)
				return 0;

			// Only the detector device is passed, so raw MS items always resolve by device, never
			// by channel name.
			return processingMethod.GetDelayTime(null, metadata.DetectorDevice);
		}

		public static double GetDelayTime(this IProcessingMethod processingMethod, ISpectralField spectralField)
		{
			if (processingMethod == null)
				throw new ArgumentNullException("processingMethod");
			if (spectralField == null)
				return 0;
			var metadata = spectralField.Metadata;
			if (metadata == null)
				return 0;

			return processingMethod.GetDelayTime(null, metadata.DetectorDevice);
		}

		public static double GetDelayTime(this IProcessingMethod processingMethod, ISignalReader signalReader)
		{
			if (processingMethod == null)
				throw new ArgumentNullException("processingMethod");
			if (signalReader == null)
				return 0;

			// Both reader and signal use the private overload, which considers the channel name
			// before falling back to the device.
			return GetDelayTime(processingMethod, signalReader.Metadata);
		}

		public static double GetDelayTime(this IProcessingMethod processingMethod, ISignal signal)
		{
			if (processingMethod == null)
				throw new ArgumentNullException("processingMethod");
			if (signal == null)
				return 0;

			return GetDelayTime(processingMethod, signal.Metadata);
		}

		/// <summary>
		///     Gets the delay time for a signal.
		/// </summary>
		/// <param name="processingMethod">Processing method</param>
		/// <param name="metadata">Signal metadata</param>
		/// <returns>Delay time in minutes</returns>
		private static double GetDelayTime(IProcessingMethod processingMethod, ISignalMetadata metadata)
		{
			// A missing metadata object yields zero delay rather than an exception, matching the
			// null-source overloads above.
			if (metadata != null)
			{
				// in calculations, the channel name defines the detector
				string channelName = metadata.ChannelName;
				// for "derived" signals (e.g. quantitation traces), we should not use the channel name!
				if (metadata.ComponentCopiedId.HasValue || string.Equals(channelName, "MS_Quantitation", 
				                                                  StringComparison.InvariantCultureIgnoreCase))
					channelName = null;
				// A cleared channel name makes the lookup fall through to the detector device, so
				// derived traces take their source detector's delay.
				return processingMethod.GetDelayTime(channelName, metadata.DetectorDevice);
			}
			return 0;
		}

		/// <summary>
		///     Gets the delay time for the specified instrument identifiers.
		/// </summary>
		/// <param name="processingMethod">Processing method.</param>
		/// <param name="channelName">Channel name.</param>
		/// <param name="detectorDevice">Detector device name.</param>
		/// <returns>Delay time in minutes.</returns>
		private static double GetDelayTime(this IProcessingMethod processingMethod, string channelName, string detectorDevice)
		{
			// Only the second and third detectors carry delay settings; the primary detector, or
			// any unmatched name, gets zero.
			var settings = processingMethod.DelayTimeSettings;

			StringComparer comparer = StringComparer.InvariantCultureIgnoreCase;
			// the specified signal might be derived from another! therefore, the
			// channel takes precedence over the detector device (= primary channel name) if it is specified!
			if (!string.IsNullOrEmpty(channelName))
			{
				// Second detector is checked before third, so if both settings name the same
				// detector the second one's delay wins.
				if (comparer.Equals(settings.SecondDetector.Value, channelName))
					return settings.SecondDetectorDelayTime.Value ?? 0;
				if (comparer.Equals(settings.ThirdDetector.Value, channelName))
					return settings.ThirdDetectorDelayTime.Value ?? 0;
			}
			if (!string.IsNullOrEmpty(detectorDevice))
			{
				if (comparer.Equals(settings.SecondDetector.Value, detectorDevice))
					return settings.SecondDetectorDelayTime.Value ?? 0;
				if (comparer.Equals(settings.ThirdDetector.Value, detectorDevice))
					return settings.ThirdDetectorDelayTime.Value ?? 0;
			}

			return 0;
		}

		public static ComponentTraces GetMSComponentTraces(this IComponent component)
		{
			if (component == null)
				throw new ArgumentNullException("component");
			return ComponentTraces.CreateComponentMassTraces(component);
		}

		public static IList<IComponent> GetComponentsOfChannel(this IProcessingMethod processingMethod, IChannel channel)
		{
			if (processingMethod == null)
				throw new ArgumentNullException("processingMethod");
			return GetComponentsOfChannel(processingMethod.Components.ToList(), channel);
		}

		public static IList<IComponent> GetComponentsOfChannel(this IList<IComponent> components, IChannel channel)
		{
			if (components == null)
				throw new ArgumentNullException("components");
			if (channel == null)
				throw new ArgumentNullException("channel");
			// A copied component id marks a channel derived from one component, so the result
			// holds at most that component.
			if (channel.ComponentCopiedId != null)
			{
				// this is a MS quantification/mass trace channel.
				Guid searchedComponentGuid = channel.ComponentCopiedId.Value;
				// Only the first component with the copied id is used; duplicates of the id are
				// ignored.
				var c = components.FirstOrDefault(comp => comp.CopiedId == searchedComponentGuid);
				if (c != null)
				{
					// the channel is either "All_Channels" or "MS_Quantitation", or it
					// matches a confirmation trace, which means it isn't derived via peak 
					// identification list lookup but directly linked..
					if (c.HasChannel("All_Channels") ||
					    c.HasChannel("MS_Quantitation") ||
					    channel.IsConfirmationTrace(c))
						return new List<IComponent> { c };
				}
				// A derived channel never falls back to the name-based list lookup, even when no
				// component qualifies.
				return Enumerable.Empty<IComponent>().ToList();
			}
			// Ordinary channels resolve through the identification list by channel name.
			return PeakIdentificationList<IComponent>.GetItemsOfChannel(components, channel.ChannelName);
		}

		private static bool HasChannel(this IPeakIdentification identification, string channelName)
		{
			return string.Equals(channelName, identification.Channel.Value, StringComparison.OrdinalIgnoreCase);
		}

		private static bool IsConfirmationTrace(this IChannel channel, IComponent component)
		{
			var extSettings = component.MassTraceExtractionSettings;
			// A channel without a trace id matches no trace, so it is not a confirmation trace.
			var settings = extSettings.MassTraceSettingsList.FirstOrDefault(t =>
			{
				Guid traceId = t.Id;
				Guid? channelTraceId = channel.TraceId;
				return channelTraceId != null && traceId == channelTraceId.GetValueOrDefault();
			});
			// A trace that is the quantification peak is excluded; only the other listed traces
			// count as confirmation traces.
			return settings != null && extSettings.QuanPeak != settings;
		}

		/// <summary>
		///     Gets the <see cref="IPeak" /> used for quantification.
		/// </summary>
		/// <param name="component">Component whose MS peak should be found.</param>
		/// <param name="injection">Injection in which the peak should be searched.</param>
		/// <returns>Instance of the peak or <c>null</c> if no appropriate peak was found.</returns>
		public static IPeak GetMSQuantificationPeak(this IComponent component, IInjection injection)
		{
			if (component == null)
				throw new ArgumentNullException("component");
			if (injection == null)
				throw new ArgumentNullException("injection");
			var traces = ComponentTraces.CreateComponentMassTraces(component);
			// Without a quantification channel there is no chromatogram to search, so null is
			// returned.
			if (traces.QuantificationChannel != null)
			{
				IChromatogram chromatogram = injection.TryGetChromatogram(traces.QuantificationChannel);
				if (chromatogram == null)
					return null;
				return chromatogram.Peaks.FindPeakByName((string)component.Name);
			}
			return null;
		}

		public static IComponent TryGetMSPeakComponent(IProcessingMethod processingMethod, string componentName)
		{
			// Names compare case-insensitively, so several components may share one name.
			var components = processingMethod.Components
				.Where(p => string.Equals(p.Name.Value, componentName, StringComparison.InvariantCultureIgnoreCase))
				.ToList();
			// Components linked to the MS quantification channel are preferred; otherwise the
			// first with a quantification mass trace is taken, or null.
			return components.GetComponentsOfChannel(Channel.MS_QUAN_Channel).FirstOrDefault() ??
				components.FirstOrDefault(ComponentTraces.HasQuantificationMassTraceSpecified);
		}

		public static Version GetEffectiveAlgorithmVersion(this IProcessingMethod method,
		                                                   DetectionAlgorithmMode mode)
		{
			if (method == null)
				throw new ArgumentNullException("method");
			Version methodVersion = method.AlgorithmVersions[mode];
			Version latestSupported = KnownAlgorithmVersions.GetLatest(mode);
			// A method saved with a newer version than this build knows is capped; older versions
			// are kept. For example 3.2 with latest 3.0 gives 3.0, and 2.5 gives 2.5.
			return methodVersion <= latestSupported ? methodVersion : latestSupported;
		}
	}
}
