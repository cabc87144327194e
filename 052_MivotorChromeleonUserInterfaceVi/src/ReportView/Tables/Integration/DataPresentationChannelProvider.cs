namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
    using System.Collections.Generic;

    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.Functionality.DataItemUtilities;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;

    /// <summary>
    /// Provides channel data information from a data presentation environment and context helper.
    /// This provider is used by the integration report table.
    /// </summary>
    internal class DataPresentationChannelProvider : IChannelProvider
    {
        private DataPresentationContextHelper m_ContextHelper;
        private IDataPresentationEnvironment m_Environment;
        /// <summary>
        /// Built once on first use and kept for this instance's lifetime. Later changes in the
        /// environment are not picked up.
        /// </summary>
        private List<ChannelInfo> m_ChannelInfos;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataPresentationChannelProvider"/> class.
        /// </summary>
        /// <param name="contextHelper">The context helper with which channel data can be retrieved from injections.</param>
        /// <param name="environment">The channel data environment with which to retrieve the context helper and for which to retrieve the channel data information.</param>
        public DataPresentationChannelProvider(DataPresentationContextHelper contextHelper, IDataPresentationEnvironment environment)
        {
            if (contextHelper == null)
            {
                throw new System.ArgumentNullException("contextHelper");
            }
            if (environment == null)
            {
                throw new System.ArgumentNullException("environment");
            }
            m_ContextHelper = contextHelper;
            m_Environment = environment;
        }

        /// <summary>
        /// Gets all available channels in the injection.
        /// </summary>
        /// <param name="injection">The injection from which to get the channels.</param>
        /// <returns>The channels' info with their channel references with respect to the <paramref name="injection"/>.</returns>
        public IEnumerable<Pair<ChannelInfo, IChannel>> GetAvailableChannels(IInjection injection)
        {
            // This is an iterator, so the cache is built on the first MoveNext, not when the
            // method is called.
            this.AssureChannelInfosAvailable();
            foreach (var info in m_ChannelInfos)
            {
                // Only channels present in this injection are yielded, in the order of the cached
                // list.
                var channel = ChannelHelpers.TryGetChannel(injection, info.Name);
                if (null != channel) yield return Pair.Create(info, channel);
            }
        }

        /// <summary>
        /// Gets the names of the channels available in the context helper.
        /// </summary>
        public IEnumerable<ChannelInfo> GetAvailableChannels()
        {
            this.AssureChannelInfosAvailable();
            // Returns the cached list itself, not a copy.
            return m_ChannelInfos;
        }

        private void AssureChannelInfosAvailable()
        {
            if (m_ChannelInfos == null)
            {
                // Names are deduplicated with the default case-sensitive string comparer. The
                // first occurrence wins, so its device and evaluation flag are kept and the order
                // of first appearance is preserved.
                var seen = new HashSet<string>();
                m_ChannelInfos = new List<ChannelInfo>();
                foreach (var channelData in ChannelData.GetChannelDataListFromAllInjections(m_ContextHelper, m_Environment))
                {
                    if (seen.Add(channelData.Name))
                    {
                        // The ChannelInfo constructor throws on a null or empty name or a null
                        // device.
                        m_ChannelInfos.Add(new ChannelInfo(channelData.Name, channelData.Device, channelData.IsEvaluationChannel));
                    }
                }
            }
        }
    }
}
