/*
 * States that all channels apply, or lists the channel names that do.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
	public interface IChannelRestriction: INotifyPropertyChanged
	{
		bool AllChannels { get; set; }
		IList<string> ChannelList { get; }
	}
}
