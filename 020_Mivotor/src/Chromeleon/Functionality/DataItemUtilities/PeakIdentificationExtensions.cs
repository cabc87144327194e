using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities
{
	public static class PeakIdentificationExtensions
	{
		/// <summary>
		///     Gets the peak identification that should always be used for the specified calculation channel and whose name matches
		///     the name of this
		///     item.
		/// </summary>
		/// <param name="item">Peak identification item.</param>
		/// <param name="channel">Channel in which the item is calculated.</param>
		/// <param name="resolveAmbiguityByItem">
		///     <c>True</c> to resolve ambiguity by the specified <paramref name="item" />, <c>false</c> to resolve ambiguity by
		///     the channel's name.
		/// </param>
		/// <returns>Matching item</returns>
		public static IPeakIdentification[] GetInstancesForChannel(this IPeakIdentification item,
		                                                           IChannel channel,
		                                                           bool resolveAmbiguityByItem = true)
		{
			return item.GetInstancesForChannel(channel, new PeakIdentificationMatchOptions
				{
					ResolveAmbiguityByItem = resolveAmbiguityByItem
				});
		}

		/// <summary>
		///     Gets the peak identifications that match the channel name, global channel or default channel redirection, in that
		///     order.
		///     Returns an array containing only the specified item if there is ambiguity and it is resolved via the channel name.
		/// </summary>
		/// <param name="item">Peak identification item.</param>
		/// <param name="channel">Channel in which the item is calculated.</param>
		/// <returns>Array of matching peak identification items (may be the specified item).</returns>
		public static IPeakIdentification[] GetInstancesForChannelOrDefaults(this IPeakIdentification item,
		                                                                     IChannel channel)
		{
			return item.GetInstancesForChannel(channel, new PeakIdentificationMatchOptions
				{
					AllowChannelRedirection = true
				});
		}

		/// <summary>
		///     Gets the peak identifications that match the channel name, global channel or default channel redirection, in that
		///     order.
		///     Always returns all items of the item's level (including children) that match the specified name and are flagged as
		///     being internal standard.
		/// </summary>
		/// <param name="item">Peak identification item.</param>
		/// <param name="channel">Channel in which the item is calculated.</param>
		/// <returns>Array of matching peak identification items.</returns>
		public static IPeakIdentification[] GetIstdInstancesForChannelOrDefaults(this IPeakIdentification item,
		                                                                         IChannel channel)
		{
			return item.GetInstancesForChannel(channel, new PeakIdentificationMatchOptions
				{
					AllowChannelRedirection = true,
					LimitToInternalStandards = true,
				});
		}

		/// <summary>
		/// Defaults are all false, so options left unset disable ambiguity resolution by item,
		/// redirection and the internal-standard filter.
		/// </summary>
		private class PeakIdentificationMatchOptions
		{
			public bool ResolveAmbiguityByItem { get; set; }
			public bool AllowChannelRedirection { get; set; }
			public bool LimitToInternalStandards { get; set; }
		}

		private static IPeakIdentification[] GetInstancesForChannel(this IPeakIdentification item,
		                                                            IChannel channel,
		                                                            PeakIdentificationMatchOptions options)
		{
			if (item == null)
				throw new ArgumentNullException("item");
			if (channel == null)
				throw new ArgumentNullException("channel");
			// Any channel derived from a component is matched as the MS quantitation channel,
			// whatever its own name.
			var specificChannelName = GetSpecificChannelName(channel);

			// if requested, we can use the fact that the item might already exist in the specified channel.
			if (options.ResolveAmbiguityByItem && item.HasChannel(specificChannelName))
				return new[] { item };

			// The candidate sequence is materialized once, because it is scanned several times
			// below.
			var quantCandidates = GetIdentificationsWithName(item, options.LimitToInternalStandards).ToArray();

			// (1) do we have an exact match (i.e. the channel name matches)? in this case
			//     we don't need any redirection logic.
			var exactMatches = quantCandidates.Where(c => c.HasChannel(specificChannelName));
			var chromMatches = exactMatches.ToArray();
			if (chromMatches.Length > 0)
				return chromMatches;

			// (2) if ambiguity is resolved by item name, we can use the item itself
			//     if it resides in "All channels".
			if (options.ResolveAmbiguityByItem && item.HasChannel("All_Channels"))
				return new[] { item };

			// (3) look for candidates in "All channels"
			var globalMatches =
				quantCandidates.Where(c => c.HasChannel("All_Channels")).ToArray();
			if (globalMatches.Length > 0)
				return globalMatches;

			// (4) if redirection is allowed, return all candidates with the same name.
			if (options.AllowChannelRedirection)
				return quantCandidates;

			// nothing found
			return new IPeakIdentification[0];
		}

		private static string GetSpecificChannelName(IChannel channel)
		{
			// Must stay in line with the delay-time and component lookups, which treat copied-id
			// channels as MS quantitation.
			return channel.ComponentCopiedId != null
				     ? "MS_Quantitation"
				     : channel.ChannelName;
		}

		private static IEnumerable<IPeakIdentification> GetIdentificationsWithName(
			IPeakIdentification identification, bool limitToInternalStandards)
		{
			// if we have direct parent head of the "Peak identification list" (which usually is a tree of components
			// on multiple levels, and available in ICalculationContext.Components), we can find all siblings with the
			// same name by looking in it...
			if (identification == null)
				yield break;
			var parent = identification.Parent;
			// Without a parent no siblings can be searched, so the item alone is the only
			// candidate.
			if (parent == null)
			{
				// we are an orphan, maybe in a peak calculator where a subset of items is passed to 
				// the calculation context but there is no parent... because we are in a peak calculator,
				// assume user has a subset-of-one only
				if (limitToInternalStandards && !identification.IsInternalStandard())
					yield break;
				yield return identification;
				yield break;
			}

			// The item itself is found again in its parent, so it appears among its own candidates
			// when it passes the filter.
			var name = identification.Name.Value;
			// there might be multiple matches since channels may (but shouldn't) overlap for assigned items
			// across logical levels...
			foreach (IPeakIdentification candidate in parent)
			{
				// Names compare case-insensitively, so "Caffeine" and "caffeine" are treated as
				// the same identification.
				if (candidate.HasName(name) && (!limitToInternalStandards || candidate.IsInternalStandard()))
					yield return candidate;
			}
		}

		private static bool IsInternalStandard(this IPeakIdentification identification)
		{
			var component = identification as IComponent;
			// Only components can be internal standards; any other identification type is treated
			// as not one.
			return component != null && component.StandardMethod.IsISTDComponent;
		}

		private static bool HasName(this IPeakIdentification identification, string name)
		{
			return string.Equals(identification.Name.Value, name, StringComparison.InvariantCultureIgnoreCase);
		}

		private static bool HasChannel(this IPeakIdentification identification, string channelName)
		{
			return string.Equals(identification.Channel.Value, channelName, StringComparison.InvariantCultureIgnoreCase);
		}

		/// <summary>
		///     Gets the <see cref="IChannel" /> instance for MS quantification or <c>null</c> if the MS quantification channel
		///     is disabled for the specified <see cref="IPeakIdentification" />.
		/// </summary>
		/// <param name="identification">Identification item.</param>
		/// <returns><see cref="IChannel" /> instance or <c>null</c></returns>
		public static IChannel GetMSQuantitationChannelIfEnabled(this IPeakIdentification identification)
		{
			if (identification == null)
				throw new ArgumentNullException("identification");
			var component = identification as IComponent;
			if (component != null)
			{
				// Components assigned to a specific non-MS channel never get a quantitation
				// channel.
				bool hasDefaultChannel = component.HasChannel("All_Channels") ||
				                         component.HasChannel("MS_Quantitation");
				// Traces are only built after the quantification mass trace check, so a missing
				// trace returns null instead of an empty channel.
				if (hasDefaultChannel && ComponentTraces.HasQuantificationMassTraceSpecified(component))
				{
					var traces = ComponentTraces.CreateComponentMassTraces(component);
					return traces.QuantificationChannel;
				}
			}
			return null;
		}
	}
}
