/*
 * SelectedChannel is the default, 0; UnknownEnumValue is last, at 6.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables
{
	public enum TableChannelSelectionMode
	{
		SelectedChannel = 0,
		AllChannels,
		FixedChannel,
		MultipleFixedChannels,
		ChannelsOfDetectors,
		AllQuantitationChannels,
		UnknownEnumValue
	}
}
