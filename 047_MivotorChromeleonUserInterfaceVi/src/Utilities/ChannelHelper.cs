using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Utilities
{
    /// <summary>
    /// Static helpers for channel names and their localized and invariant forms.
    /// </summary>
    public class ChannelHelper
    {
        /// <summary>
        /// Gets all available channel names using document as the source of data
        /// </summary>
        /// <param name="env"></param>
        /// <returns></returns>
        public static IEnumerable<string> GetAvailableInvariantChannelNames(IDataPresentationEnvironment env)
        {
            // A new context helper is built from env.Context on every call, and channels are
            // gathered from all injections.
            DataPresentationContextHelper contextHelper = new DataPresentationContextHelper(env.Context);
            // ToList returns a snapshot with one name per channel data entry. No deduplication is
            // done here.
            return ChannelData.GetChannelDataListFromAllInjections(contextHelper, env)
                .Select(data => data.Channel.ChannelName)
                .ToList();
        }

        /// <summary>
        /// Gets all available channel names from passed injections
        /// </summary>
        /// <param name="injections"></param>
        /// <returns></returns>
        public static IEnumerable<string> GetAvailableInvariantChannelNames(IEnumerable<Data.IInjection> injections)
        {
            // Same as the environment overload, but limited to the given injections.
            return ChannelData.GetChannelDataList(injections)
                .Select(data => data.Channel.ChannelName).ToList();
        }

        /// <summary>
        /// Tries to convert the passed channel name to its localized version. The original
        /// name is returned if localization is not possible.
        /// </summary>
        /// <param name="channelName">The non-null, non-empty channel name to check for localization.</param>
        /// <returns>The localized version if appropriate, otherwise the original name is returned.</returns>
        public static string TryGetChannelLocalizedName(string channelName)
        {
            // Pass-through. Behavior for names that cannot be localized is that of
            // ProcessingMethodUtilities.
            return ProcessingMethodUtilities.TryGetChannelLocalizedName(channelName);
        }

        /// <summary>
        /// Tries to convert the passed channel name to its invariant version. The original name
        /// is returned if localization is not possible.
        /// </summary>
        /// <param name="channelName">The non-null, non-empty channel name to check for localization.</param>
        /// <returns>The invariant version if appropriate, otherwise the original name is returned.</returns>
        public static string TryGetChannelInvariantName(string channelName)
        {
            // Pass-through. Behavior for names that cannot be converted is that of
            // ProcessingMethodUtilities.
            return ProcessingMethodUtilities.TryGetChannelInvariantName(channelName);
        }
    }
}
