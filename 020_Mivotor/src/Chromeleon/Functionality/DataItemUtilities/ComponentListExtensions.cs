using System;
using System.Linq;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities
{
    /// <summary>
    /// Finds components of a processing method.
    /// </summary>
    public static class ComponentListExtensions
    {
        /// <summary>
        /// The component of that name (and relative id, when one is given), preferably one of the
        /// channel; null when none has the name.
        /// </summary>
        public static IComponent FindPeakIdentification(this IComponentList components, int? relativeId, string name, IChannel channel)
        {
            if (components == null)
                throw new ArgumentNullException("components");

            Func<IComponent, bool> matches = c => StringComparer.InvariantCultureIgnoreCase.Equals(c.Name, name) &&
                                                  (!relativeId.HasValue || c.RelativeId == relativeId.Value);
            IComponent result = null;
            if (channel != null && !string.IsNullOrEmpty(channel.ChannelName))
                result = components.GetComponentsOfChannel(channel.ChannelName).FirstOrDefault(matches);
            return result ?? components.FirstOrDefault(matches);
        }
    }
}
