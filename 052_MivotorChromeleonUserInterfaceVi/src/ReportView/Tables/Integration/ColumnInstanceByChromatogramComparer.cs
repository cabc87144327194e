/*
 * Orders column instances so that groupable columns cluster by injection and then by channel.
 * Compare returns 0 whenever either instance is not groupable, so such pairs count as ties.
 * Otherwise it compares injections through a ChromatogramReferenceComparer built from the
 * injection-to-index map, then the rank of each description's channel mode, and, for rank 0 modes,
 * the channels themselves.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
	internal class ColumnInstanceByChromatogramComparer : IComparer<ColumnInstance>
	{
		private readonly ChromatogramReferenceComparer m_ChromatogramComparer;
		private readonly bool m_CanGroupColumnsOfAnyChannelMode;

		public ColumnInstanceByChromatogramComparer(IDictionary<IInjection, int> injectionToIndex, bool canGroupColumnsOfAnyChannelMode)
		{
			m_ChromatogramComparer = new ChromatogramReferenceComparer(injectionToIndex);
			m_CanGroupColumnsOfAnyChannelMode = canGroupColumnsOfAnyChannelMode;
		}

		public int Compare(ColumnInstance x, ColumnInstance y)
		{
			if(!CanBeGroupedTogether(x, y, m_CanGroupColumnsOfAnyChannelMode))
			{
				return 0;
			}

			ChromatogramReference xRef = x.DefaultChromatogramReference;
			ChromatogramReference yRef = y.DefaultChromatogramReference;
			int comparison = m_ChromatogramComparer.CompareInjections(xRef, yRef);
			if(comparison != 0)
			{
				return comparison;
			}

			int xRank = GetChannelModeRank(x.Description.ChannelSelection.Mode);
			int yRank = GetChannelModeRank(y.Description.ChannelSelection.Mode);
			// Ranks lie between 0 and 4, so the difference cannot overflow; FirstChannel (1)
			// against ConsolidatedChannel (4) on the same injection gives Sign(-3) = -1, putting
			// the FirstChannel column first.
			comparison = Math.Sign(xRank - yRank);
			if(comparison != 0)
			{
				return comparison;
			}

			// Equal ranks of 0 let the channels decide the order; equal ranks above 0 count as
			// ties.
			if(xRank == 0)
			{
				return ChromatogramReferenceComparer.CompareChannels(xRef, yRef);
			}
			return 0;
		}

		private static int GetChannelModeRank(ColumnChannelSelectionMode mode)
		{
			//both, FixedChannel and SelectedChannel provide a chromatogram that will
			//have a generated name in most cases and can be both, selected or unselected
			switch(mode)
			{
			case ColumnChannelSelectionMode.SelectedChannel:
			case ColumnChannelSelectionMode.FixedChannel:
			case ColumnChannelSelectionMode.AllChannels:
				return 0;
			case ColumnChannelSelectionMode.FirstChannel:
				return 1;
			case ColumnChannelSelectionMode.QuantitationChannel:
				return 2;
			case ColumnChannelSelectionMode.ConsolidatedChannelOfDetector:
				return 3;
			case ColumnChannelSelectionMode.ConsolidatedChannel:
				return 4;
			default:
				// Compare reaches this only after both instances passed CanBeGrouped; without the
				// flag, only ranks for AllChannels and FixedChannel are ever requested.
				throw new ArgumentOutOfRangeException("mode");
			}
		}

		/// <summary>
		/// The channel mode is read from the description, while the injection mode is read from the
		/// instance itself; a FirstInjectionWithIdentifiedPeak injection mode blocks grouping even
		/// when the flag allows any channel mode.
		/// </summary>
		private static bool CanBeGrouped(ColumnInstance column, bool canGroupColumnsOfAnyChannelMode)
		{
			ColumnChannelSelectionMode channelMode = column.Description.ChannelSelection.Mode;
			return (channelMode == ColumnChannelSelectionMode.AllChannels || channelMode == ColumnChannelSelectionMode.FixedChannel || canGroupColumnsOfAnyChannelMode) &&
				(column.InjectionSelection.Mode != ColumnInjectionSelectionMode.FirstInjectionWithIdentifiedPeak);
		}

		public static bool CanBeGroupedTogether(ColumnInstance x, ColumnInstance y, bool canGroupColumnsOfAnyChannelMode)
		{
			return CanBeGrouped(x, canGroupColumnsOfAnyChannelMode) && CanBeGrouped(y, canGroupColumnsOfAnyChannelMode);
		}
	}
}
