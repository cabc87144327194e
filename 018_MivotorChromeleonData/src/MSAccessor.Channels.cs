using System.Linq;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Signals looked up by channel, and signals made elsewhere handed to the accessor (020's
    /// sieve signals, named after their channel's trace id).
    /// </summary>
    internal partial class MSAccessor
    {
        /// <summary>
        /// The stored or ghost signal of the channel's name; else the ghost named after the
        /// channel's trace id; null when there is none.
        /// </summary>
        public ISignal TryGetSignal(IMSRawItem rawItem, IChannel channel)
        {
            var raw = (MSRawItem)rawItem;
            ISignal signal = TryGetSignal(raw, channel.ChannelName);
            if (signal == null && channel.TraceId.HasValue)
            {
                string traceName = channel.TraceId.Value.ToString();
                signal = GetLoadedSignalsOf(raw).FirstOrDefault(ghost => ghost.Name == traceName);
            }
            return signal;
        }

        /// <summary>
        /// Keeps a ghost signal made outside the accessor with the raw item's other ghosts.
        /// </summary>
        public void AddGhostSignalToCache(IMSRawItem rawItem, GhostSignal signal)
        {
            AddGhost((MSRawItem)rawItem, signal);
        }
    }
}
