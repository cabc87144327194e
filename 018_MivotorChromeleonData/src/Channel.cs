using System;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Channel
    /// </summary>
    public class Channel : IChannel
    {
        #region MS Special Channels...
        /// <summary>
        /// Specifies if a channel is TIC.
        /// </summary>
        public const string MS_TIC_NAME = "TIC";
        /// <summary>
        /// Specifies if a channel is Quantitation.
        /// </summary>
        public const string MS_QUAN_NAME = "MS_Quantitation";
        #endregion

        #region Members...
        private string m_ChannelName;
        private Guid? m_ComponentCopiedId;
        private Guid? m_TraceId;
        private ISignalExtractionParameters m_SignalExtractionParameters;
        #endregion

        #region Constructors...
        /// <summary>
        /// Initializes a new instance of the <see cref="Channel"/> class.
        /// </summary>
        public Channel()
            : this(string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Channel"/> class.
        /// </summary>
        /// <param name="channelName">Name of the channel.</param>
        public Channel(string channelName)
            : this(channelName, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Channel"/> class.
        /// </summary>
        /// <param name="channelName">Name of the channel.</param>
        /// <param name="signalExtractionParameters">The workspace extraction parameters.</param>
        public Channel(string channelName, ISignalExtractionParameters signalExtractionParameters)
        {
            // The name is stored as given and may be null. The parameterless constructor passes an
            // empty string instead.
            m_ChannelName = channelName;
            m_SignalExtractionParameters = signalExtractionParameters;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Channel"/> class.
        /// </summary>
        /// <param name="componentCopyId">The component copied id.</param>
        /// <param name="traceId">The trace id.</param>
        /// <param name="signalExtractionParameters">The raw data extraction parameters.</param>
        public Channel(Guid componentCopyId, Guid traceId, ISignalExtractionParameters signalExtractionParameters)
        {
            // ChannelName stays null on this path. ToString then returns null, and GetHashCode
            // uses 0 for the name part.
            m_ComponentCopiedId = componentCopyId;
            m_TraceId = traceId;
            m_SignalExtractionParameters = signalExtractionParameters;
        }
        #endregion

        #region Properties...

        /// <summary>
        /// Gets the MS_ total ion current channel.
        /// </summary>
        /// <value>The MS total ion current channel.</value>
        public static Channel MS_TIC_Channel
        {
            get
            {
                // Each read builds a new Channel, so changes made to the returned object do not
                // show up in later reads.
                return new Channel(MS_TIC_NAME,
                    new SignalExtractionParameters(
                        new MSSignalExtractionParameters(MSTraceType.TotalIonCurrent)));
            }
        }

        /// <summary>
        /// Gets the MS_ quantitation channel.
        /// </summary>
        /// <value>The MS quantitation channel.</value>
        public static Channel MS_QUAN_Channel
        {
            get
            {
                // Built with the same total-ion trace type as MS_TIC_Channel. It differs from that
                // channel only by name.
                return new Channel(MS_QUAN_NAME,
                    new SignalExtractionParameters(
                        new MSSignalExtractionParameters(MSTraceType.TotalIonCurrent)));
            }
        }

        /// <summary>
        /// Gets or sets the name of the channel.
        /// </summary>
        /// <value>The name of the channel.</value>
        public string ChannelName
        {
            get { return m_ChannelName; }
            set { m_ChannelName = value; }
        }

        /// <summary>
        /// Gets or sets the component copied id.
        /// </summary>
        /// <value>The component copied id.</value>
        public Guid? ComponentCopiedId
        {
            get { return m_ComponentCopiedId; }
            set { m_ComponentCopiedId = value; }
        }

        /// <summary>
        /// Gets or sets the trace id.
        /// </summary>
        /// <value>The trace id.</value>
        public Guid? TraceId
        {
            get { return m_TraceId; }
            set { m_TraceId = value; }
        }

        /// <summary>
        /// Gets or sets the workspace extraction parameters.
        /// </summary>
        /// <value>The workspace extraction parameters.</value>
        public ISignalExtractionParameters SignalExtractionParameters
        {
            get { return m_SignalExtractionParameters; }
            set { m_SignalExtractionParameters = value; }
        }

        /// <summary>
        /// Gets MS extraction parameters if the result channel is MS type.
        /// Otherwise, null is returned.
        /// </summary>
        /// <value>The MS signal extraction parameters.</value>
        public IMSSignalExtractionParameters MSSignalExtractionParameters
        {
            get
            {
                // A channel without extraction parameters gives null here instead of throwing.
                if (m_SignalExtractionParameters != null)
                    return m_SignalExtractionParameters.MSSignalExtractionParameters;

                return null;
            }
        }

        /// <summary>
        /// Gets the smoothing parameters.
        /// </summary>
        /// <value>The smoothing parameters.</value>
        public ISmoothingParameters SmoothingParameters
        {
            get
            {
                if (m_SignalExtractionParameters != null)
                    return m_SignalExtractionParameters.SmoothingParameters;

                return null;
            }
        }
        #endregion

        #region Operators...

        /// <summary>
        /// Equalses the specified a.
        /// </summary>
        /// <param name="a">A.</param>
        /// <param name="b">The b.</param>
        /// <returns></returns>
        public static bool Equals(IChannel a, IChannel b)
        {
            // This also covers two null references, which count as equal.
            if (ReferenceEquals(a, b))
                return true; // point to same object OR both references are null references
            if ((a == null) || (b == null))
                return false; // one is null but not both
            // Only names are compared, ignoring case with invariant culture, so "tic" equals
            // "TIC". ComponentCopiedId and TraceId are not considered here.
            return string.Equals(a.ChannelName, b.ChannelName, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <param name="a">A.</param>
        /// <param name="b">The b.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator ==(Channel a, Channel b)
        {
            // This binds to the static Equals(IChannel, IChannel) above. As a result, == and !=
            // compare names only, unlike the Equals(object) override.
            return Equals(a, b);
        }

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="a">A.</param>
        /// <param name="b">The b.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator !=(Channel a, Channel b)
        {
            return !Equals(a, b);
        }

        /// <summary>
        /// Determines whether the specified object is equal to this instance.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>
        /// <see langword="true"/> if the current object is equal to the obj parameter; otherwise, <see langword="false"/>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            Channel c = obj as Channel;
            // The cast selects the Channel == operator. It returns true when c is null, which
            // happens when obj is not a Channel.
            if (c == null)
                return false;

            // Guid? does not convert to IChannel, so these calls resolve to object.Equals(object,
            // object). Two null ids count as equal there.
            return string.Equals(ChannelName, c.ChannelName, StringComparison.InvariantCultureIgnoreCase) &&
                   Equals(ComponentCopiedId, c.ComponentCopiedId) && Equals(TraceId, c.TraceId)
                ;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            // The case-insensitive comparer matches the name comparison in Equals, so "TIC" and
            // "tic" with the same ids hash alike. A null id hashes the same as Guid.Empty; Equals
            // still tells those apart.
            return (ChannelName != null ? StringComparer.InvariantCultureIgnoreCase.GetHashCode(ChannelName) : 0)
                   ^ (ComponentCopiedId ?? Guid.Empty).GetHashCode()
                   ^ (TraceId ?? Guid.Empty).GetHashCode()
                ;
        }

        /// <summary>
        /// Returns a <see cref="string"/> that represents the current <see cref="object"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="string"/> that represents the current <see cref="object"/>.
        /// </returns>
        /// <filterpriority>2</filterpriority>
        public override string ToString()
        {
            return ChannelName;
        }
        #endregion
    }
}
