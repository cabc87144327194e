/*
 * View model contract for a column's fixed channel, holding the chosen channel and channel header
 * as MultiValue strings, a flag for whether the column needs a channel, and lists of special and
 * available channels.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.PropertyPages
{
	[SuppressMessage("ReSharper", "UnusedMember.Global")]
	public interface IFixedChannelOfColumnViewModel
	{
		MultiValue<string> FixedChannelOfColumn { get; set; }
		MultiValue<string> ChannelHeader { get; set; }
		bool ColumnRequiresChannel { get; }
		IEnumerable<SpecialItem> GetSpecialChannels();
		IEnumerable<string> GetAvailableChannels();
	}
}
