/*
 * Lists an injection's channels through ChannelHelpers.GetAvailableChannels and wraps each one as
 * a ChannelInfo tied to that injection. The parameterless overload uses the injection captured at
 * construction, while the other uses its argument and returns the raw channel beside each
 * ChannelInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
	internal class InjectionChannelProvider : IChannelProvider
	{
		#region Construction

		/// <summary>
		/// Rejecting null here lets the parameterless overload use m_Injection without further
		/// checks.
		/// </summary>
		public InjectionChannelProvider(IInjection injection)
		{
			if (injection == null)
			{
				throw new ArgumentNullException("injection");
			}
			m_Injection = injection;
		}
		#endregion
		#region	Fileds

		private IInjection m_Injection;
		#endregion

		#region IChannelProvider Members
		/// <summary>
		/// The argument is used, not m_Injection; Select is deferred, so ChannelInfo objects are
		/// built afresh on each enumeration.
		/// </summary>
		public IEnumerable<Pair<ChannelInfo, IChannel>> GetAvailableChannels(IInjection injection)
		{
			return ChannelHelpers.GetAvailableChannels(injection).Select(channel => Pair.Create(new ChannelInfo(injection, channel), channel));
		}
		public IEnumerable<ChannelInfo> GetAvailableChannels()
		{
			return ChannelHelpers.GetAvailableChannels(m_Injection).Select(channel => new ChannelInfo(m_Injection, channel));
		}
		#endregion
	}
}
