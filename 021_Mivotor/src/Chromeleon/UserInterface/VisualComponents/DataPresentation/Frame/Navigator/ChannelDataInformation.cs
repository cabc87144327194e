/*
 * Pairs a sorted channel list with the injection it was built for. A small extension finds a
 * channel's position in a channel sequence by Channel.Equals. The static factory builds the list
 * through ChannelData.GetChannelDataList, so its entries follow that method's order, with
 * evaluation channels first.
 */
using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
    internal static class ChannelList_Extensions
    {
		/// <summary>
		/// Returns the zero-based position of the first element equal to the channel under
		/// Channel.Equals, or -1 if none matches. It stops enumerating at the first match.
		/// </summary>
		public static int IndexOfChannel(this IEnumerable<IChannel> channelList, IChannel channel)
        {
			int index = -1;
			foreach (var c in channelList)
			{
				++index;
				if (Channel.Equals(c, channel))
                {
					return index;
                }
            }
			return -1; 
        }
	}

	public class ChannelDataInformation
	{
		#region Public Properties

		public List<ChannelData> ChannelDataList { get; private set; }

		public IInjection Injection { get; private set; }

		#endregion

		#region Constructors

		/// <summary>
		/// Stores both references as given, without copying the list.
		/// </summary>
		public ChannelDataInformation(List<ChannelData> channelDataList, IInjection injection)
		{
			ChannelDataList = channelDataList;
			Injection = injection;
		}

		#endregion

        #region Static Create/Update Functions

        public static ChannelDataInformation GetChannelDataInformation(IInjection injection, Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData.SignalExtractionParametersData signalExtractionParametersData)
        {
			var channelDataList = ChannelData.GetChannelDataList(injection, signalExtractionParametersData);

            return new ChannelDataInformation(channelDataList, injection);
        }

        #endregion
    }
}
