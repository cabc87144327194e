/*
 * Identifies a signal by an injection and a channel, and resolves the matching chromatogram
 * lazily, at most once per instance. Equality uses the injection reference together with channel
 * equality, so references built by different constructors can compare equal. Static helpers
 * collect the distinct processing methods and build a reference from the current presentation
 * context. The MS_Quantitation channel is resolved per component, because it stands for all MS
 * data on the injection.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    /// <summary>
    /// Stores a signal or chromatogram or references a signal by name. If created
    /// with a signal name, the signal from the sample with the specified name is referenced.
    /// If either a signal or a chromatogram is passed in, the referenced signal is
    /// assumed to be on the same sample as the specified signal or chromatogram.
    /// The same structure can be used both for referencing signals on the same injection and
    /// on a different injection.
    /// </summary>
    public class ChromatogramReference
    {
        #region Constructors
        /// <summary>
        /// A null channel becomes an empty Channel, so m_Channel is never null. The chromatogram is
        /// looked up later, on first access.
        /// </summary>
        public ChromatogramReference(IInjection injection, IChannel channel = null)
        {
            m_Injection = injection;
            m_Channel = channel ?? new Channel();
        }

        /// <summary>
        /// The name is looked up on the injection first. If there is no injection, the name is
        /// empty, or no channel matches, a new Channel is built from the name.
        /// </summary>
        public ChromatogramReference(IInjection injection, string channelName)
        {
            m_Injection = injection;
            if (injection != null && !string.IsNullOrEmpty(channelName))
                m_Channel = injection.TryGetChannel(channelName);
            m_Channel = m_Channel ?? new Channel(channelName);
        }

        /// <summary>
        /// The chromatogram is marked as known even when it is null, so the Chromatogram getter
        /// never searches for one. A null argument gives a null injection and an empty channel.
        /// </summary>
        public ChromatogramReference(IChromatogram chromatogram)
        {
            if (chromatogram != null)
            {
                m_Injection = chromatogram.Injection;
                m_Channel = ChannelHelpers.GetChannel(chromatogram);
                m_Chromatogram = chromatogram;
            }
            else
                m_Channel = new Channel();
            m_ChromatogramIsKnown = true;
        }
        #endregion

        #region Members
        #region Fields
        private readonly IInjection m_Injection;
        private readonly IChannel m_Channel;

        private IChromatogram m_Chromatogram;
        /// <summary>
        /// This is set to true after a lookup even when the lookup found nothing, so a missing
        /// signal is not searched for again.
        /// </summary>
        private bool m_ChromatogramIsKnown;
        #endregion

        #region Properties
        public IInjection Injection
        {
            get { return m_Injection; }
        }

        public string ChannelName
        {
            get { return m_Channel.ChannelName; }
        }

        public bool IsMsQuantitation
        {
            // The match ignores case, so "ms_quantitation" also counts.
            get { return String.Equals(ChannelName, "MS_Quantitation", StringComparison.InvariantCultureIgnoreCase); }
        }

        public IChromatogram Chromatogram
        {
            get
            {
                // The first access resolves the signal through the injection and caches its
                // chromatogram. A null result is cached as well.
                if (!m_ChromatogramIsKnown)
                {
                    var signal = Injection.TryGetSignal(m_Channel);
                    m_Chromatogram = signal != null ? signal.Chromatogram : null;
                    m_ChromatogramIsKnown = true;
                }

                return m_Chromatogram;
            }
        }

        public IProcessingMethod ProcessingMethod
        {
            get
            {
                IProcessingMethod processingMethod = null;

                // The chromatogram's method takes priority. The injection's method is used only
                // when no chromatogram resolves, and the result is null when neither exists.
                if (Chromatogram != null)
                    processingMethod = Chromatogram.ProcessingMethod;
                else if (Injection != null)
                    processingMethod = Injection.ProcessingMethod;

                return processingMethod;
            }
        }

        public string DetectorDevice
        {
            get
            {
                string detectorDevice = null;
                var chromatogram = Chromatogram;

                // The result is null when there is no chromatogram or it has no signal reader.
                if (chromatogram != null)
                {
                    var signalReader = chromatogram.SignalReader;

                    if (signalReader != null)
                        detectorDevice = signalReader.DetectorDevice;
                }

                return detectorDevice;
            }
        }

        public IChannel Channel
        {
            get { return m_Channel; }
        }
        #endregion
        #endregion

        #region Methods
        public override bool Equals(object obj)
        {
            var otherRef = obj as ChromatogramReference;
            // Injection is an interface type, so == compares it by reference. The channels are
            // compared with Equals.
            return (otherRef != null) && (otherRef.Injection == Injection) && HasSameChannelAs(otherRef);
        }

        public override int GetHashCode()
        {
            // The hash combines the same two parts that Equals uses: the channel hash, XORed with
            // the injection hash when an injection is present.
            var hash = m_Channel.GetHashCode();
            if (Injection != null)
                hash ^= Injection.GetHashCode();
            return hash;
        }

        public static bool operator ==(ChromatogramReference ref1, ChromatogramReference ref2)
        {
            // Object.Equals handles nulls: two nulls are equal, and one null is unequal to a
            // non-null reference.
            return Object.Equals(ref1, ref2);
        }

        public static bool operator !=(ChromatogramReference ref1, ChromatogramReference ref2)
        {
            return !(ref1 == ref2);
        }

        public static IEnumerable<IProcessingMethod> GetProcessingMethods(IEnumerable<ChromatogramReference> chromatogramReferences)
        {
            if (chromatogramReferences != null)
            {
                // Each non-null method is yielded once, in the order first seen. Because this is
                // an iterator, nothing runs until the result is enumerated, and a null input
                // yields nothing.
                var distinctProcessingMethods = new HashSet<IProcessingMethod>();
                foreach (var reference in chromatogramReferences)
                {
                    var processingMethod = reference.ProcessingMethod;

                    if (processingMethod != null && distinctProcessingMethods.Add(processingMethod))
                        yield return processingMethod;
                }
            }
        }

        /// <summary>
        /// The order of preference is the current chromatogram, then the current sample and channel
        /// together, then an empty reference.
        /// </summary>
        public static ChromatogramReference CreateCurrent(DataPresentationContextHelper contextHelper)
        {
            if (contextHelper != null)
            {
                var chromatogram = contextHelper.CurrentChromatogram;

                if (chromatogram != null)
                    return new ChromatogramReference(chromatogram);

                var injection = contextHelper.CurrentSample;
                var channel = contextHelper.CurrentChannel;
                if (injection != null && channel != null)
                    return new ChromatogramReference(injection, channel);
            }

            // The cast selects the chromatogram constructor, so the fallback is marked known with
            // a null chromatogram and is never searched.
            return new ChromatogramReference((IChromatogram)null);
        }

        public bool HasSameChannelAs(ChromatogramReference other)
        {
            return (other != null) && Channel.Equals(other.Channel);
        }

        public bool HasSameDetectorAs(ChromatogramReference other)
        {
            // The match uses the current culture and ignores case. Two references that both lack a
            // detector compare equal here.
            return (other != null) && string.Equals(DetectorDevice, other.DetectorDevice, StringComparison.CurrentCultureIgnoreCase);
        }

        public override string ToString()
        {
            return String.Format("ChromatogramReference({0};{1})", Injection, Channel);
        }

        public IChromatogram TryGetChromatogram(IComponent component)
        {
            IChromatogram chromatogram = null;

            if (IsMsQuantitation)
            {
                // MS Quantitation is a channel that collects together
                // all MS data on this injection. To get the relevant
                // chromatogram we need to find out what MS_Quantitation
                // means for this component.
                if (component != null)
                {
                    // A null component, or a channel that is not enabled, leaves the result null.
                    var channel = component.GetMSQuantitationChannelIfEnabled();
                    if (channel != null)
                        chromatogram = Injection.TryGetChromatogram(channel);
                }
            }
            else
                chromatogram = Chromatogram;

            return chromatogram;
        }

        public ChromatogramReference GetSignalOnSameInjection([SuppressMessage("Microsoft.Design", "CA1303:Do not pass literals as localized parameters", MessageId = "channelName", Justification = "")] string channelName)
        {
            // The same name, ignoring case, returns this instance. Otherwise a new reference is
            // made on the same injection through the name-lookup constructor.
            return (!String.Equals(ChannelName, channelName, StringComparison.InvariantCultureIgnoreCase)) ? new ChromatogramReference(Injection, channelName) : this;
        }
        #endregion
    }
}
