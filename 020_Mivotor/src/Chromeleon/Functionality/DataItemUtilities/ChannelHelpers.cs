using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities
{
	/// <summary>Provides common utilities to work with channels.</summary>
	public class ChannelHelpers
	{
		#region Methods

		/// <summary>Returns the names of all available channels within an injection.</summary>
		/// <param name="injection">An injection.</param>
		/// <returns>The names of all available channels within an injection.</returns>
		/// <exception cref="System.ArgumentNullException">
		/// <para><paramref name="injection"/> is <see langword="null"/>.</para>
		/// </exception>
		public static IList<string> GetAvailableChannelNames(IInjection injection)
		{
			// The MS channel step in the called overload adds only TIC, never MS_Quantitation.
			return GetAvailableChannelNames(injection, false, false);
		}

		public static IList<string> GetAvailableChannelNames(IInjection injection, bool evaluationChannelsOnly, bool onlyMs)
		{
			if (injection == null)
				throw new ArgumentNullException("injection");

			var channels = new System.Collections.Generic.List<string>();

			// Add Analog channels
			foreach (var s in injection.Signals)
			{
				// Each metadata test is guarded separately, so a signal whose Metadata is null
				// passes every filter and is listed even when only evaluated or MS channels are
				// asked for.
				if ((evaluationChannelsOnly && (s.Metadata != null && !s.Metadata.IsEvaluated)) || (onlyMs && (s.Metadata != null && s.Metadata.MSSignalExtractionParameters == null)) || (s.Metadata != null && s.Metadata.ComponentCopiedId.HasValue) || (s.Metadata != null && IsServiceLevelSignal(s.Metadata) && Mivotor.Chromeleon.Common.UserProfiles.UserProfiles.ServiceMode == false))
					continue;

				channels.Add(s.Name);
			}

			// Add MS TIC channel
			if (injection.HasMsData())
				AddMsChannelIfNotAlreadyExist(channels);

			return channels;
		}

		/// <summary>Returns the names of all available channels within an injection using a channel context.</summary>
		/// <param name="injection">An injection.</param>
		/// <param name="context">The channel defintion type for the resulting channel list.</param>
		/// <exception cref="System.ArgumentNullException">
		/// <para><paramref name="injection"/> is <see langword="null"/>.</para>
		/// </exception>
		public static IList<string> GetAvailableChannelNames(IInjection injection, ChannelContext context)
		{
			if (injection == null)
				throw new ArgumentNullException("injection");

			// The flags are tested independently. MsChannelsOnly combined with SkipMsChannels
			// drops every analog signal and also the TIC, so the result is empty.
			var onlyEval = (context & ChannelContext.EvaluationChannelsOnly) == ChannelContext.EvaluationChannelsOnly;
			var onlyMs = (context & ChannelContext.MsChannelsOnly) == ChannelContext.MsChannelsOnly;
			var noMs = (context & ChannelContext.SkipMsChannels) == ChannelContext.SkipMsChannels;
			var noMsQuant = (context & ChannelContext.IgnoreQuantitationChannel) == ChannelContext.IgnoreQuantitationChannel;

			var channels = new System.Collections.Generic.List<string>();

			// Add Analog channels
			foreach (var s in injection.Signals)
			{
				// This overload reads Metadata with no null guard, unlike the bool overload above.
				if ((onlyEval && !s.Metadata.IsEvaluated) || (noMs && s.Metadata.MSSignalExtractionParameters != null) || (onlyMs && s.Metadata.MSSignalExtractionParameters == null) || (s.Metadata.ComponentCopiedId.HasValue) || (IsServiceLevelSignal(s.Metadata) && Mivotor.Chromeleon.Common.UserProfiles.UserProfiles.ServiceMode == false))
					continue;

				channels.Add(s.Name);
			}

			// Add MS TIC channel
			if (!noMs && injection.HasMsData())
				AddMsChannelIfNotAlreadyExist(channels, !noMsQuant);

			return channels;
		}

		/// <summary>Returns the of all available channels within an injection as IChannel instances.</summary>
		/// <param name="injection">An injection.</param>
		/// <returns>The channels of all available channels within an injection.</returns>
		/// <exception cref="System.ArgumentNullException">
		/// <para><paramref name="injection"/> is <see langword="null"/>.</para>
		/// </exception>
		public static IList<IChannel> GetAvailableChannels(IInjection injection)
		{
			if (injection == null)
				throw new ArgumentNullException("injection");

			var channels = new System.Collections.Generic.List<IChannel>();

			Mivotor.Chromeleon.RawData.ISignalMetadata md;
			Mivotor.Chromeleon.RawData.ISignalExtractionParameters msp;

			// Add Analog channels
			foreach (var s in injection.Signals)
			{
				md = s.Metadata;
				if (md.ComponentCopiedId.HasValue || (IsServiceLevelSignal(md) && Mivotor.Chromeleon.Common.UserProfiles.UserProfiles.ServiceMode == false))
					continue;

				msp = TryGetSignalExtractionParameters(md);
				channels.Add(new Channel(s.Name, msp));
			}

			// Add MS TIC channel
			if (injection.HasMsData())
				AddMsChannelIfNotAlreadyExist(channels);

			return channels;
		}

		/// <summary>Returns the of all available channels within an injection as IChannel instances.</summary>
		/// <param name="injection">An injection.</param>
		/// <returns>The channels of all available channels within an injection.</returns>
		/// <exception cref="System.ArgumentNullException">
		/// <para><paramref name="injection"/> is <see langword="null"/>.</para>
		/// </exception>
		public static IList<IChannel> GetAvailableEvaluationChannels(IInjection injection)
		{
			if (injection == null)
				throw new ArgumentNullException("injection");

			var channels = new System.Collections.Generic.List<IChannel>();

			Mivotor.Chromeleon.RawData.ISignalMetadata md;
			Mivotor.Chromeleon.RawData.ISignalExtractionParameters msp;

			// Add Analog channels
			foreach (var s in injection.Signals)
			{
				md = s.Metadata;
				if (!md.IsEvaluated || md.ComponentCopiedId.HasValue || (IsServiceLevelSignal(md) && Mivotor.Chromeleon.Common.UserProfiles.UserProfiles.ServiceMode == false))
					continue;

				msp = TryGetSignalExtractionParameters(md);
				channels.Add(new Channel(s.Name, msp));
			}

			// Add MS TIC channel
			if (injection.HasMsData())
				AddMsChannelIfNotAlreadyExist(channels);

			return channels;
		}

		/// <summary>Returns the of all available channels within an injection as IChannel instances.</summary>
		/// <param name="injection">An injection.</param>
		/// <param name="detectorDevice">A detector device that limit retrievals to detector channels of this device.</param>
		/// <returns>The channels of all available channels within an injection.</returns>
		/// <exception cref="System.ArgumentNullException">
		/// <para><paramref name="injection"/> is null or <paramref name="detectorDevice"/>  is <see langword="null"/></para>
		/// </exception>
		public static IList<IChannel> GetAvailableEvaluationChannels(IInjection injection, string detectorDevice)
		{
			if (injection == null)
				throw new ArgumentNullException("injection");

			if (detectorDevice == null)
				throw new ArgumentNullException("device must not be null");

			var channels = new System.Collections.Generic.List<IChannel>();

			Mivotor.Chromeleon.RawData.ISignalMetadata md;
			Mivotor.Chromeleon.RawData.ISignalExtractionParameters msp;

			// Add Analog channels
			foreach (var s in injection.Signals)
			{
				md = s.Metadata;
				if (!md.IsEvaluated || md.ComponentCopiedId.HasValue || (IsServiceLevelSignal(md) && Mivotor.Chromeleon.Common.UserProfiles.UserProfiles.ServiceMode == false))
					continue;

				// Device names match ignoring case under the current culture.
				if (!string.Equals(md.DetectorDevice, detectorDevice, StringComparison.CurrentCultureIgnoreCase)) continue;

				msp = TryGetSignalExtractionParameters(md);
				channels.Add(new Channel(s.Name, msp));
			}

			// Add MS TIC channel from MsRaw (msRaw is only saved for autosampler timeout which might not be the case)
			if (injection.HasMsData())
			{
				// Only the first MS raw item's detector is compared, so the TIC is added only if
				// that item belongs to the requested device.
				var msItem = injection.MSRawItems.FirstOrDefault();
				var mshMetadata = msItem != null ? msItem.Metadata : null;
				if (mshMetadata != null && string.Equals(mshMetadata.DetectorDevice, detectorDevice, StringComparison.CurrentCultureIgnoreCase))
					AddMsChannelIfNotAlreadyExist(channels);
			}

			return channels;
		}

		/// <summary>Returns the names of all available channels within a collection of injections using a channel context.</summary>
		/// <param name="injections">A collection of injections.</param>
		/// <param name="context">The channel defintion type for the channel lists.</param>
		/// <exception cref="System.ArgumentNullException">
		/// <para><paramref name="injections"/> is <see langword="null"/>.</para>
		/// </exception>
		public static IList<string> GetAvailableChannelNames(System.Collections.Generic.IEnumerable<IInjection> injections, ChannelContext context)
		{
			// The set ignores case, so "uv" and "UV" from different injections collapse to the
			// first spelling seen. The order of the result comes from the set, not from the
			// injections.
			var set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

			foreach (var injection in injections)
			{
				// Each injection goes through the null check of the single-injection overload, so
				// a null element throws ArgumentNullException.
				set.UnionWith(GetAvailableChannelNames(injection, context));
			}

			return set.ToList();
		}

		/// <summary>Returns a list of channel names from a collection of injections.</summary>
		/// <param name="injections">A collection of <see cref="IInjection"/></param>
		/// <param name="evaluationChannelOnly">Indicated whether to retrieve only evaluation channel names.</param>
		/// <exception cref="System.ArgumentNullException">
		/// <para><paramref name="injections"/> is <see langword="null"/>.</para>
		/// </exception>
		public static IList<string> GetChannelNameList(System.Collections.Generic.IEnumerable<IInjection> injections, bool evaluationChannelOnly)
		{
			if (injections == null)
				throw new ArgumentNullException("injections");

			var channelNameList = new List<string>();

			var hasMsData = false;

			foreach (var injection in injections)
			{
				foreach (var s in injection.Signals)
				{
					AddChannelIfNotAlreadyExist(channelNameList, s, evaluationChannelOnly);
				}

				// Once one injection reports MS data, the rest are not asked again. A single TIC
				// entry is added after the loop.
				if (hasMsData == false)
					hasMsData = injection.HasMsData();
			}

			if (hasMsData)
				AddMsChannelIfNotAlreadyExist(channelNameList);

			return channelNameList;
		}

		/// <summary>Returns a list of detector devices from a collection of injections.</summary>
		/// <param name="injections">A collection of <see cref="IInjection"/></param>
		/// <param name="detectorDeviceWithEvaluationChannelOnly">Indicated whether to retrieve only those detector devices from evaluation signal. If this parameter is false, it need to open raw files.</param>
		/// <exception cref="System.ArgumentNullException">
		/// <para><paramref name="injections"/> is <see langword="null"/>.</para>
		/// </exception>
		public static IList<string> GetDetectorDeviceList(System.Collections.Generic.IEnumerable<IInjection> injections, bool detectorDeviceWithEvaluationChannelOnly)
		{
			if (injections == null)
				throw new ArgumentNullException("injections");

			var detectorsList = new List<string>();
			// Signal, spectral field and MS raw item names are tracked in separate lists, so the
			// same name in two kinds does not stop the second kind's detector from being
			// collected.
			var filteredChannelNameList = new List<string>();
			var filteredMsItemsList = new List<string>();
			var filteredSpectralFieldList = new List<string>();

			// One scope covers all injections, so every raw-file read done while reading metadata
			// happens inside it.
			using (new Mivotor.Chromeleon.Data.RawFileOperationScope())
			{
				foreach (var injection in injections)
				{
					foreach (var s in injection.Signals)
					{
						AddDetectorIfNotAlreadyExist(filteredChannelNameList, detectorsList, s, detectorDeviceWithEvaluationChannelOnly);
					}

					foreach (var spectralField in injection.SpectralFields)
					{
						AddDetectorIfNotAlreadyExist(filteredSpectralFieldList, detectorsList, spectralField);
					}

					foreach (var msRawItem in injection.MSRawItems)
					{
						AddDetectorIfNotAlreadyExist(filteredMsItemsList, detectorsList, msRawItem);
					}
				}
			}

			return detectorsList;
		}

		/// <summary>Returns a list of IChannel instances from a collection of injections.</summary>
		/// <param name="injections">A collection of <see cref="IInjection"/></param>
		/// <param name="evaluationChannelOnly">Indicated whether to retrieve only evaluation channels.</param>
		/// <exception cref="System.ArgumentNullException">
		/// <para><paramref name="injections"/> is <see langword="null"/>.</para>
		/// </exception>
		public static IList<IChannel> GetChannelList(System.Collections.Generic.IEnumerable<IInjection> injections, bool evaluationChannelOnly)
		{
			if (injections == null)
				throw new ArgumentNullException("injections");

			// Channel order doesn't matter but there can be duplicates
			var channelDict = new Dictionary<string, IChannel>(StringComparer.InvariantCultureIgnoreCase);

			var hasMsData = false;
			var hasMsQuanChannel = false;

			// Any exception while walking the injections ends collection. Whatever was gathered so
			// far is returned, and the MS channels are then left out because the step that adds
			// them is skipped.
			try
			{
				foreach (var injection in injections)
				{
					foreach (var s in injection.Signals)
					{
						AddChannelIfNotAlreadyExist(channelDict, s, evaluationChannelOnly);
					}

					if (hasMsData == false && injection.HasMsData())
						hasMsData = true;

					// The component-trace check runs only once MS data has been seen, and it stops
					// being called after it first returns true.
					if (hasMsData && hasMsQuanChannel == false)
						hasMsQuanChannel = HasComponentTracesSpecified(injection);
				}

				if (hasMsData)
				{
					AddMsChannelIfNotAlreadyExist(channelDict);

					if (hasMsQuanChannel)
						AddMsChannelIfNotAlreadyExist(channelDict, Channel.MS_QUAN_Channel);
				}
			}
			catch
			{ }

			return new System.Collections.Generic.List<IChannel>(channelDict.Values);
		}

		/// <summary>Attempts to create a <see cref="IChannel"/> object from the specified channel name.</summary>
		/// <param name="injection">An injection.</param>
		/// <param name="channelName">Represents the name of a channel.</param>
		/// <returns>an <see cref="IChannel"/> object (not null) if it succeeds.</returns>
		/// <exception cref="System.ArgumentNullException">
		/// <para><paramref name="injection"/> or <paramref name="channelName"/> is <see langword="null"/>.</para>
		/// </exception>
		public static IChannel TryGetChannel(IInjection injection, string channelName)
		{
			if (injection == null)
				throw new ArgumentNullException("injection");

			if (channelName == null)
				throw new ArgumentNullException("channelName");

			// An empty name returns null here, whereas the collection overload throws for an empty
			// name.
			if (channelName == String.Empty)
				return null;

			// Macros are resolved first. The returned channel carries the resolved name, not the
			// one passed in.
			channelName = injection.TryResolveMacro(channelName);

			// First try to match with analog channel names.
			var ch = injection.Signals.FirstOrDefault(item => string.Equals(item.Name, channelName, StringComparison.InvariantCultureIgnoreCase));
			if (ch != null)
			{
				return new Channel(channelName, TryGetSignalExtractionParameters(ch.Metadata));
			}

			// Then try to match MS TIC.
			var mshRawItem = injection.MSRawItems.FirstOrDefault();
			// "TIC" and "MS_Quantitation" are recognized only when the injection has at least one
			// MS raw item. Only the first raw item is searched for other names.
			if (mshRawItem != null)
			{
				if (string.Equals(channelName, "TIC", StringComparison.InvariantCultureIgnoreCase))
				{
					return Channel.MS_TIC_Channel;
				}

				if (string.Equals(channelName, "MS_Quantitation", StringComparison.InvariantCultureIgnoreCase))
				{
					return Channel.MS_QUAN_Channel;
				}

				ch = mshRawItem.TryGetSignal(channelName);
				if (ch != null)
				{
					return new Channel(channelName, TryGetSignalExtractionParameters(ch.Metadata));
				}
			}

			return null;
		}

		/// <summary>Attempts to create a <see cref="IChannel"/> object from the specified channel name.</summary>
		/// <param name="injections">A collection of <see cref="IInjection"/></param>
		/// <param name="channelName">Represents the name of a channel.</param>
		/// <returns>an <see cref="IChannel"/> object (not null) if it succeeds.</returns>
		/// <exception cref="System.ArgumentNullException">
		/// <para><paramref name="injections"/> or <paramref name="channelName"/> is <see langword="null"/>.</para>
		/// </exception>
		public static IChannel TryGetChannel(System.Collections.Generic.IEnumerable<IInjection> injections, string channelName)
		{
			if (injections == null)
				throw new ArgumentNullException("injections");

			if (string.IsNullOrEmpty(channelName))
				throw new ArgumentNullException("channelName");

			// The first injection that resolves the name wins, and later injections are not
			// consulted.
			foreach (var injection in injections)
			{
				var ch = TryGetChannel(injection, channelName);
				if (ch != null)
					return ch;
			}

			return null;
		}

		/// <summary>Get a channel from the chromatogram. This method only exists for backward compatibility.</summary>
		public static IChannel GetChannel(IChromatogram chromatogram)
		{
			if (chromatogram == null)
				throw new ArgumentNullException("chromatogram");

			return chromatogram.Channel;
		}

		/// <summary>
		/// Returns all the <see cref="Mivotor.Chromeleon.Data.IChannel"/> instance representing MS quantitation channels in current injection.
		/// </summary>
		/// <param name="injection">An <see cref="Mivotor.Chromeleon.Data.IInjection"/> instance</param>
		/// <returns>All the IChannel representing MS quantitation channels.</returns>
		/// <remarks>The method returns non-NULL, if injection has component traces specified and quantitation is enabled for it.</remarks>
		public static IEnumerable<IChannel> GetChannelsOfMsQuantitationChannels(IInjection injection)
		{
			// The method is an iterator, so nothing here runs, and no error from a null injection
			// appears, until the result is enumerated.
			var method = injection.TryGetProcessingMethod();
			if (method == null)
				yield break;

			var channels = new HashSet<IChannel>();
			foreach (var component in method.Components)
			{
				var channel = component.GetMSQuantitationChannelIfEnabled();
				// The set drops a channel equal to one already yielded, so a channel shared by
				// several components is returned once.
				if (channel == null || channels.Add(channel) == false) continue;

				yield return channel;
			}

			yield break;
		}

		private static void AddChannelIfNotAlreadyExist(System.Collections.Generic.List<string> channels, ISignal signal, bool evaluationChannelOnly)
		{
			var name = signal.Name;

			// The duplicate check ignores case under the current culture, while the dictionary
			// overload below uses the invariant culture.
			if (channels.Contains(name, StringComparer.CurrentCultureIgnoreCase)) return;

			// An exception from reading metadata skips only this signal; the rest continue.
			try
			{
				var md = signal.Metadata;

				if (md == null) return;

				if (md.ComponentCopiedId.HasValue) return;
				if (evaluationChannelOnly && md.IsEvaluated == false) return;
				if (IsServiceLevelSignal(md) && Mivotor.Chromeleon.Common.UserProfiles.UserProfiles.ServiceMode == false) return;

				channels.Add(name);
			}
			catch
			{ }
		}

		private static void AddChannelIfNotAlreadyExist(System.Collections.Generic.Dictionary<string, IChannel> dict, ISignal signal, bool evaluationChannelOnly)
		{
			var name = signal.Name;

			// Once a name is present, later signals with that name are not examined, so the first
			// injection's extraction parameters are kept.
			if (dict.ContainsKey(name) == true) return;

			try
			{
				var md = signal.Metadata;

				if (md == null) return;

				if (md.ComponentCopiedId.HasValue) return;
				if (evaluationChannelOnly && md.IsEvaluated == false) return;
				if (IsServiceLevelSignal(md) && Mivotor.Chromeleon.Common.UserProfiles.UserProfiles.ServiceMode == false) return;

				var channel = new Channel(name, TryGetSignalExtractionParameters(md));
				dict.Add(name, channel);
			}
			catch
			{ }
		}

		/// <summary>Returns True is the specified signal is set as a service level  signal.</summary>
		/// <param name="signalMetadata">Signal metadata</param>
		/// <returns>True if the signal is set as service level signal.</returns>
		public static bool IsServiceLevelSignal(Mivotor.Chromeleon.RawData.ISignalMetadata signalMetadata)
		{
			return false;
		}

		private static Mivotor.Chromeleon.RawData.ISignalExtractionParameters TryGetSignalExtractionParameters(Mivotor.Chromeleon.RawData.ISignalMetadata signalMetadata)
		{
			// A new object is built only when at least one of the two parameter sets exists. With
			// both null the channel carries null.
			if (signalMetadata != null && (signalMetadata.MSSignalExtractionParameters != null || signalMetadata.SmoothingParameters != null))
			{
				return new Mivotor.Chromeleon.RawData.SignalExtractionParameters { MSSignalExtractionParameters = signalMetadata.MSSignalExtractionParameters, SmoothingParameters = signalMetadata.SmoothingParameters };
			}

			return null;
		}

		/// <summary>Add Ms channels tic and MS_Quantitation to channelNames.</summary>
		public static void AddMsChannelIfNotAlreadyExist(System.Collections.Generic.List<string> channelNames, bool addQuantitation = false)
		{
			// MS_Quantitation is inserted at index 0 before TIC is, so TIC always ends up ahead of
			// it. For example, ["UV"] with addQuantitation true becomes ["TIC", "MS_Quantitation",
			// "UV"]. Each name is added only if no case-insensitive match is already present.
			if (addQuantitation == true && channelNames.Any(channel => String.Equals(channel, "MS_Quantitation", StringComparison.InvariantCultureIgnoreCase)) == false)
				channelNames.Insert(0, "MS_Quantitation");

			if (channelNames.Any(channel => String.Equals(channel, "TIC", StringComparison.InvariantCultureIgnoreCase)) == false)
				channelNames.Insert(0, "TIC");
		}

		private static void AddMsChannelIfNotAlreadyExist(System.Collections.Generic.List<IChannel> channels)
		{
			// Unlike the string-list overload, this appends TIC at the end and never adds an
			// MS_Quantitation entry.
			if (channels.Any(channel => String.Equals(channel.ChannelName, "TIC", StringComparison.InvariantCultureIgnoreCase)) == false)
				channels.Add(Channel.MS_TIC_Channel);
		}

		/// <summary>Add Ms channel tic to channelDict.</summary>
		private static void AddMsChannelIfNotAlreadyExist(System.Collections.Generic.Dictionary<string, IChannel> dict)
		{
			if (dict.ContainsKey("TIC") == false)
				dict.Add("TIC", Channel.MS_TIC_Channel);
		}

		private static void AddMsChannelIfNotAlreadyExist(System.Collections.Generic.Dictionary<string, IChannel> dict, IChannel channel)
		{
			// A null channel is ignored, so a missing MS quantitation channel adds nothing.
			if (channel == null) return;

			if (dict.ContainsKey(channel.ChannelName) == false)
				dict.Add(channel.ChannelName, channel);
		}

		private static void AddDetectorIfNotAlreadyExist(List<string> channels, System.Collections.Generic.List<string> detectors, ISignal signal, bool evaluationChannelOnly)
		{
			var name = signal.Name;

			// A signal name seen before is skipped before its detector is read, so a later signal
			// with the same name never contributes a different detector.
			if (channels.Contains(name, StringComparer.InvariantCultureIgnoreCase)) return;

			try
			{
				var md = signal.Metadata;

				if (md == null) return;

				if (md.ComponentCopiedId.HasValue) return;
				if (evaluationChannelOnly && md.IsEvaluated == false) return;
				if (IsServiceLevelSignal(md) && Mivotor.Chromeleon.Common.UserProfiles.UserProfiles.ServiceMode == false) return;

				// The name is recorded before the detector is read, so the name stays marked as
				// seen even if reading the detector throws.
				channels.Add(name);
				var detector = md.DetectorDevice;
				// Detectors are compared ignoring case, and the first spelling is kept.
				if (!detectors.Contains(detector, StringComparer.InvariantCultureIgnoreCase)) detectors.Add(detector);

			}
			catch
			{ }
		}

		private static void AddDetectorIfNotAlreadyExist(List<string> spectralFields, System.Collections.Generic.List<string> detectors, ISpectralField spectralField)
		{
			var name = spectralField.Name;

			if (spectralFields.Contains(name, StringComparer.InvariantCultureIgnoreCase)) return;

			try
			{
				var md = spectralField.Metadata;

				if (md == null) return;

				// Spectral fields have no evaluation, copied-component or service filters; any
				// field with metadata contributes its detector.
				spectralFields.Add(name);
				var detector = md.DetectorDevice;

				if (!detectors.Contains(detector, StringComparer.InvariantCultureIgnoreCase)) detectors.Add(detector);
			}
			catch
			{ }
		}

		private static void AddDetectorIfNotAlreadyExist(List<string> msRawItems, System.Collections.Generic.List<string> detectors, IMSRawItem msRawItem)
		{
			var name = msRawItem.Name;

			if (msRawItems.Contains(name, StringComparer.InvariantCultureIgnoreCase)) return;

			try
			{
				var md = msRawItem.Metadata;

				if (md == null) return;

				// MS raw items are filtered only by having metadata.
				msRawItems.Add(name);
				var detector = md.DetectorDevice;

				if (!detectors.Contains(detector, StringComparer.InvariantCultureIgnoreCase)) detectors.Add(detector);
			}
			catch
			{ }
		}

		/// <summary>Checks whether injection has processing method assigned and atleast has one component.</summary>
		/// <param name="injection">An <see cref="Mivotor.Chromeleon.Data.IInjection"/> instance</param>
		/// <returns>True is injection has component traces specified else false.</returns>
		private static bool HasComponentTracesSpecified(IInjection injection)
		{
			if (injection != null)
			{
				var method = injection.TryGetProcessingMethod();
				if (method != null)
				{
					// True as soon as any component of the processing method has mass traces; no
					// method means false.
					if (method.Components.Any(component => ComponentTraces.HasAnyComponentMassTracesSpecified(component)))
						return true;
				}
			}

			return false;
		}

		/// <summary>Returns true if the signal is a component trace channel.</summary>
		/// <param name="signal">A signal.</param>
		/// <returns>True if the signal is a component trace channel. Othrwise False.</returns>
		public static bool IsComponentTrace(ISignal signal)
		{
			bool isTrace = false;
			if (signal != null)
			{
				var md = signal.Metadata;
				if (md != null)
				{
					// A null signal or null metadata counts as not being a component trace.
					isTrace = md.ComponentCopiedId.HasValue;
				}
			}

			return isTrace;
		}

		/// <summary>Returns True is the specified signal is set as a service level  signal.</summary>
		/// <param name="signal">A signal.</param>
		public static bool IsServiceLevelSignal(ISignal signal)
		{
			var md = signal.Metadata;

			return (md != null) && ChannelHelpers.IsServiceLevelSignal(md);
		}

		/// <summary>
		/// Format MassTolerance into a string with units displayed.
		/// </summary>
		/// <param name="massTolerance">The massTolerance to be displayed.</param>
		/// <returns>A string shows the value and unit of the mass tolerance parameter.</returns>
		public static string GetTolerantMassWithUnitString(IMassTolerance massTolerance)
		{
			if (massTolerance == null)
				throw new ArgumentNullException("massTolerance");

			// The value is formatted with the invariant culture and followed by the localized unit
			// text. For example, a tolerance of 5 renders as "5 " followed by that text.
			return string.Format(CultureInfo.InvariantCulture, "{0} " + massTolerance.Unit.ToLocalizedString(), massTolerance.Tolerance.Value);
		}

		/// <summary>
		/// The channel display name. If name is "MS_Quantitation" and "TIC", the channels should be
		/// localized to "MS Quantitation" and "MS TIC", then display on UI.
		/// </summary>
		/// <param name="channelName">The channel name.</param>
		/// <returns></returns>
		public static string GetChannelDisplayName(string channelName)
		{
			string targetChannelName;

			// Matching here ignores case under the invariant culture, so "tic" also maps to the
			// TIC display name. Any other name, including null, is returned unchanged.
			if (string.Equals(channelName, "MS_Quantitation", StringComparison.InvariantCultureIgnoreCase))
			{
				targetChannelName = Mivotor.Chromeleon.Data.ProcessingMethod.MsQuanChannelDisplayName;
			}
			else if (string.Equals(channelName, "TIC", StringComparison.InvariantCultureIgnoreCase))
			{
				targetChannelName = Mivotor.Chromeleon.Data.ProcessingMethod.TicChannelDisplayName;
			}
			else
			{
				targetChannelName = channelName;
			}

			return targetChannelName;
		}

		/// <summary>
		/// The channel name. If name is "MS Quantitation" and "MS TIC",the channels should be
		/// revert to "MS_Quantitation" and "TIC".
		/// </summary>
		/// <param name="channelDisplayName">The localized channel name shown on UI.</param>
		/// <returns>The non-localized channel name.</returns>
		public static string GetChannelName(string channelDisplayName)
		{
			string targetChannelName;

			// The reverse lookup compares under the current culture, because display names are
			// localized text. A name that equals neither display name passes through unchanged.
			if (string.Equals(channelDisplayName, Mivotor.Chromeleon.Data.ProcessingMethod.MsQuanChannelDisplayName, StringComparison.CurrentCultureIgnoreCase))
			{
				targetChannelName = "MS_Quantitation";
			}
			else if (string.Equals(channelDisplayName, Mivotor.Chromeleon.Data.ProcessingMethod.TicChannelDisplayName, StringComparison.CurrentCultureIgnoreCase))
			{
				targetChannelName = "TIC";
			}
			else
			{
				targetChannelName = channelDisplayName;
			}

			return targetChannelName;
		}

		/// <summary>
		/// Get a list of channel display names.
		/// </summary>
		/// <param name="channelNames">The channel names. They are non-localized values.
		/// This method will localize the "MS_Quantitation" and "TIC" to "MS Quantitation" adn "MS TIC" accordingly.</param>
		/// <returns>The list of channel display names.</returns>
		public static IList<string> GetChannelDisplayNameList(IEnumerable<string> channelNames)
		{
			var channelDisplayNameList = new List<string>();

			// A null sequence yields an empty list rather than an exception. The output keeps
			// input order and length.
			if (channelNames != null)
			{
				foreach (var channelName in channelNames)
				{
					var channelDisplayName = ChannelHelpers.GetChannelDisplayName(channelName);
					channelDisplayNameList.Add(channelDisplayName);
				}
			}

			return channelDisplayNameList;
		}

		/// <summary>
		/// Get a list of channel names from a list of channel display names.
		/// </summary>
		/// <param name="channelDisplayNames">The channel display names. They may be localized values.
		/// This method will revert the "MS Quantitation" and "MS TIC" to "MS_Quantitation" and "TIC" accordingly.</param>
		/// <returns>The channel names.</returns>
		public static IList<string> GetChannelNameList(IEnumerable<string> channelDisplayNames)
		{
			var channelNameList = new List<string>();

			// A null sequence yields an empty list. Each entry maps one to one, in order.
			if (channelDisplayNames != null)
			{
				foreach (var channelDisplayName in channelDisplayNames)
				{
					var channelName = ChannelHelpers.GetChannelName(channelDisplayName);
					channelNameList.Add(channelName);
				}
			}

			return channelNameList;
		}

		#endregion
	}
}
