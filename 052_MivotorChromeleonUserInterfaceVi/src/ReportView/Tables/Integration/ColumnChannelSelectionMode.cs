/*
 * Seven channel selection modes for a column; FirstChannel is 0 because no values are assigned.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
	internal enum ColumnChannelSelectionMode
	{
		FirstChannel,
		SelectedChannel,
		FixedChannel,
		AllChannels,
		ConsolidatedChannel,
		ConsolidatedChannelOfDetector,
		QuantitationChannel
	}
}
