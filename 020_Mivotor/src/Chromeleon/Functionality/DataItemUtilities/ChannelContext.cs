using System;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities
{
    /// <summary>
    /// Specifies the channels data context on ChromeleonBrowser item level.
    /// </summary>
    [Flags]
    public enum ChannelContext 
    {
        /// <summary>
        /// Data Context considers the evaluation channels only.
        /// </summary>
        /// <remarks>
        /// Evaluation channels excludes quantitation channels.
        /// </remarks>
        EvaluationChannelsOnly = 1,
	    /// <summary>
        /// Data Context considers the Ms channels only.
        /// </summary>
        MsChannelsOnly = 2,
        /// <summary>
        /// Data Context skips the Ms channels.
        /// </summary>
        SkipMsChannels = 4,
        /// <summary>
        /// Data Context ignores the quantitation channel.
        /// </summary>
        /// <remarks>
        /// When this flag is set the multi channel injection xml will not 
        /// contain floating dictionary for quantitation channel, Otherwise
        /// it will contain the quantitation channel along with other channels
        /// </remarks>
        IgnoreQuantitationChannel = 8,
        /// <summary>
        /// Data context contains all the channels in the datasource.
        /// </summary>
        All = ~(EvaluationChannelsOnly | MsChannelsOnly | SkipMsChannels | IgnoreQuantitationChannel),
	}
}
