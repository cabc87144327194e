/*
 * Implements IChannelProvider with no channels: both overloads return an empty array and ignore
 * any injection passed in.
 */
using Mivotor.Chromeleon.Data;
using System.Collections.Generic;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
	internal class NullChannelProvider : IChannelProvider
	{
		#region	IChannelProvider Members
		/// <summary>
		/// A new zero-length array is built on every call, so callers can enumerate the result
		/// without a null check.
		/// </summary>
		public IEnumerable<Pair<ChannelInfo, IChannel>> GetAvailableChannels(IInjection injection)
		{
			return new Pair<ChannelInfo, IChannel>[0];
		}
		public IEnumerable<ChannelInfo> GetAvailableChannels()
		{
			return new ChannelInfo[0];
		}
		#endregion
	}
}
