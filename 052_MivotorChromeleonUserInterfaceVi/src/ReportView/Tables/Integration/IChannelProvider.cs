/*
 * Lists channels either for one injection, each ChannelInfo paired with that injection's IChannel,
 * or as bare ChannelInfo values without an injection.
 */
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
	using SharedClasses;

	internal interface IChannelProvider
	{
		IEnumerable<Pair<ChannelInfo, IChannel>> GetAvailableChannels(IInjection injection);
		IEnumerable<ChannelInfo> GetAvailableChannels();
	}
}
