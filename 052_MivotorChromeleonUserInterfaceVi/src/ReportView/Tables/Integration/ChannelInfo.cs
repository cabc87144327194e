namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
    using System;

    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.Functionality.DataItemUtilities;

    /// <summary>
    /// Describes a channel with its name, the device that may generate the channel's signal, and whether it's an evaluation channel.
    /// </summary>
    internal class ChannelInfo
    {
        /// <summary>
        /// All fields are set only in the constructors.
        /// </summary>
        private readonly string m_Name;
        private readonly string m_DetectorDevice;
        private readonly bool m_IsEvaluationChannel;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelInfo"/> class.
        /// </summary>
        /// <param name="name">The name of the channel.</param>
        /// <param name="detector">The detector which generates the signal of this channel.</param>
        /// <param name="isEvaluation">Indicates whether the channel is an evaluation channel.</param>
        public ChannelInfo(string name, string detector, bool isEvaluation)
        {
            // The name must be non-empty. The detector may be empty but not null.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("name must not be null or empty", "name");
            }
            if (detector == null)
            {
                throw new ArgumentNullException("detector");
            }
            m_Name = name;
            m_DetectorDevice = detector;
            m_IsEvaluationChannel = isEvaluation;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelInfo"/> class.
        /// </summary>
        /// <param name="injection">The injection to that the channel <paramref name="channel"/> belong.</param>
        /// <param name="channel">The reference channel from which to take the name, and the detector, and whether it shall be an evaluation channel.</param>
        public ChannelInfo(IInjection injection, IChannel channel)
        {
            // Injection and channel are required. The name always comes from the channel.
            if (injection == null)
            {
                throw new ArgumentNullException("injection");
            }
            if (channel == null)
            {
                throw new ArgumentNullException("channel");
            }
            m_Name = channel.ChannelName;
            // When no signal is found, DetectorDevice stays null and IsEvaluationChannel stays
            // false. The other constructor never allows a null detector.
            var signal = InjectionExtensions.TryGetSignal(injection, channel);
            if (signal != null)
            {
                m_DetectorDevice = signal.Metadata.DetectorDevice;
                m_IsEvaluationChannel = signal.Metadata.IsEvaluated;
            }
        }

        /// <summary>
        /// Gets the name of the channel.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
        }

        /// <summary>
        /// The name of the device that may generate the signal of the channel.
        /// </summary>
        public string DetectorDevice
        {
            get { return m_DetectorDevice; }
        }

        /// <summary>
        /// A value that indicates whether the channel is an evaluation channel.
        /// </summary>
        public bool IsEvaluationChannel
        {
            get { return m_IsEvaluationChannel; }
        }
    }
}
